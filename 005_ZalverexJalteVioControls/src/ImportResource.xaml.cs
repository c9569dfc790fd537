/*
 * Imports a resource package into a new folder under a chosen customer category. The caller sets
 * ZipPath, XDoc and DefaultPackageName before showing the window, and on load the default name
 * goes into the text box. OK checks the trimmed package name and refuses one that already exists
 * as a folder. It then creates that folder and passes the category, zip path and name to
 * ResourceImpAndExp.ImportCustomerResource together with XDoc. The dialog closes after either
 * result of the import.
 */
using Zalverex.JalteVio.Common;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using System.Xml.Linq;

namespace Zalverex.JalteVio.Controls {
    /// <summary>
    /// ImportResource.xaml 的交互逻辑
    /// </summary>
    public partial class ImportResource : Window {
        /// <summary>
        /// These three fields are filled only through the public properties below and are read on
        /// load and on OK.
        /// </summary>
        private string zipPath;
        private XDocument xDoc;
        private string defaultPackageName;

        public string ZipPath {
            get { return zipPath; }
            set { zipPath = value; }
        }
        public XDocument XDoc {
            get { return xDoc; }
            set { xDoc = value; }
        }
        public string DefaultPackageName {
            get { return defaultPackageName; }
            set { defaultPackageName = value; }
        }

        public ImportResource() {
            InitializeComponent();

            BindResourceCategory();
        }

        /// <summary>
        /// Bind resource category
        /// </summary>
        private void BindResourceCategory() {
            this.cmbCategory.ItemsSource = ResourceCategory.LoadCategoryData();
            this.cmbCategory.SelectedValuePath = "ID";
            this.cmbCategory.DisplayMemberPath = "Name";
            this.cmbCategory.SelectedIndex = 0;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Loaded fires when the window is shown, so a default name set after construction but
            // before showing still appears.
            this.txtPackageName.Text = defaultPackageName;
        }

        #region Events
        private void btnOK_Click(object sender, RoutedEventArgs e) {

            string rootPath = JalteVioCommon.CustomerResourceRootPath;
            string distPath = rootPath + ((CategoryData)(cmbCategory.SelectedItem)).FolderPath;

            // The trimmed name becomes a new folder under the category, so it must be a plain
            // folder name. An empty name points at the category folder itself and gets the same
            // warning if that folder exists.
            if (this.txtPackageName.Text.Trim().IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                QMessageBox.Show("this package name is invalid", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The folder is created here before the import runs and stays whatever the import
            // returns.
            if (Directory.Exists(distPath + "\\" + this.txtPackageName.Text.Trim())) {
                QMessageBox.Show("this package name has existed", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            } else {
                Directory.CreateDirectory(distPath + "\\" + this.txtPackageName.Text.Trim());
            }

            // The same trimmed name is passed on, so the importer targets the folder just created.
            ResourceImpAndExp impAndExp = new ResourceImpAndExp((CategoryData)this.cmbCategory.SelectedItem, zipPath, this.txtPackageName.Text.Trim());

            if (impAndExp.ImportCustomerResource(xDoc)) {
                QMessageBox.Show("Import successfully", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            } else {
                QMessageBox.Show("Import failed ", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Unlike the early returns for a bad name, both import outcomes close the dialog.
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        #endregion
    }
}
