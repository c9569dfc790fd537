/*
 * Holds one network device's name, addresses, model, account and password values for binding. Only
 * IsConnected raises PropertyChanged, so bindings to the other properties do not see later
 * changes.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main
{
    public class NetDeviceItem : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string URL { get; set; }
        public string IP { get; set; }
        private bool _isConnected = false;
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }
        public ZalverexDeviceModel DevicModel { get; set; }
        public string AccountName { get; set; }
        public string Password { get; set; }
        public string CryptedPassword { get; set; }

        /// <summary>
        /// Hashes the ASCII bytes of the password with MD5 and returns the 16-byte digest as 24
        /// Base64 characters; null gives null, and non-ASCII characters are encoded as '?' before
        /// hashing.
        /// </summary>
        public static string encryptMd5(String password)
        {
            if (password == null)
                return null;
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] digest = md5.ComputeHash(Encoding.ASCII.GetBytes(password));
            return Convert.ToBase64String(digest);
        }

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
