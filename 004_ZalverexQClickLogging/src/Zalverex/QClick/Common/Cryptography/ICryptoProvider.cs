namespace Zalverex.QClick.Common.Cryptography
{
    /// <summary>
    /// An encryption algorithm holding its key; KeyFile loads the key into it.
    /// </summary>
    public interface ICryptoProvider
    {
        byte[] Key { get; set; }
        byte[] IV { get; set; }

        byte[] Encrypt(byte[] data);
        byte[] Decrypt(byte[] data);
    }
}
