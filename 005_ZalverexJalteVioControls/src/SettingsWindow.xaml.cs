/*
 * Dialog that edits the saved capture settings in Settings.Default. The constructor fills a list
 * of five save formats and copies the stored values into the controls. OK parses the values,
 * writes them back and saves them, while Cancel closes without saving. Browse changes only the
 * location text box until OK is pressed.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Zalverex.JalteVio.Controls.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// SettingsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        private ObservableCollection<string> _fileFormats;
        /// <summary>
        /// Formats are listed without a leading dot.
        /// </summary>
        public ObservableCollection<string> FileFormats
        {
            get
            {
                return _fileFormats;
            }
            set
            {
                _fileFormats = value;
                RaisePropertyChanged("FileFormats");
            }
        }


        public SettingsWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            FileFormats = new ObservableCollection<String>();
            FileFormats.Add("png");
            FileFormats.Add("jpg");
            FileFormats.Add("gif");
            FileFormats.Add("bmp");
            FileFormats.Add("tif");

            Settings s = Settings.Default;

            tbAutoSaveInterval.Text = s.AutoSaveInterval.ToString();
            tbFilenameBase.Text = s.SaveBasename;
            tbSaveLocation.Text = s.SaveLocation;
            // The stored SaveFormat is selected only when it equals one of the listed strings,
            // such as "png"; otherwise nothing is selected.
            cmbSaveFormat.SelectedItem = s.SaveFormat;
            cbPlayShutterSound.IsChecked = s.PlayShutterSound;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Settings s = Settings.Default;
            // Empty or non-numeric text leaves the window open and nothing saved.
            int autoSaveInterval;
            // int.TryParse accepts surrounding spaces and a sign, so " 30" and "-5" both pass and
            // are stored; "12.5" fails.
            if (!int.TryParse(tbAutoSaveInterval.Text, out autoSaveInterval))
                return;
            s.AutoSaveInterval = autoSaveInterval;
            s.SaveBasename = tbFilenameBase.Text;
            s.SaveLocation = tbSaveLocation.Text;
            s.SaveFormat = cmbSaveFormat.SelectedValue.ToString();
            s.PlayShutterSound = cbPlayShutterSound.IsChecked.Value;
            // The values assigned above are held in memory until Save writes them to the settings
            // store.
            s.Save();
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Public Methods
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local so it cannot become null between the check and the
        /// call.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is a folder picker that is disposed when the using block ends.
            using (var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog())
            {
                // It opens in the saved location rather than the text box value.
                dlg.InitialDirectory = Settings.Default.SaveLocation;
                dlg.EnsurePathExists = true;
                dlg.IsFolderPicker = true;
                if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
                {

                    // The chosen folder goes only into the text box and is persisted when OK is
                    // pressed.
                    tbSaveLocation.Text = dlg.FileName;
                }
            }
        }
    }
}
