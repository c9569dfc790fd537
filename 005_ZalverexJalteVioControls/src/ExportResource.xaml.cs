/*
 * Exports one resource category to a .qrp package file. The category list comes from
 * LoadAllCategoryData. Browse stores the chosen save path and enables OK, and OK passes the
 * category and path to ResourceImpAndExp.ExportResource and reports the result.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls {
    /// <summary>
    /// ExportResource.xaml 的交互逻辑
    /// </summary>
    public partial class ExportResource : Window {
        public ExportResource() {
            InitializeComponent();

            BindResourceCategory();
        }

        /// <summary>
        /// Bind resource category
        /// </summary>
        private void BindResourceCategory() {
            this.cmbCategory.ItemsSource = ResourceCategory.LoadAllCategoryData();
            this.cmbCategory.SelectedValuePath = "ID";
            this.cmbCategory.DisplayMemberPath = "Name";
            this.cmbCategory.SelectedIndex = 0;
        }



        private void btnBrowse_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Zalverex Resources Package (*.qrp)|*.qrp";
            // ShowDialog returns a nullable bool that is true only when the user confirms a file,
            // so cancelling leaves the path and the OK button unchanged.
            if ((bool)sfd.ShowDialog()) {
                this.txtBrowse.Text = sfd.FileName;
                btnOK.IsEnabled = true;
            }
        }


        private void btnOK_Click(object sender, RoutedEventArgs e) {

            // Index 0 is treated as no choice, so the first entry of the loaded list can never be
            // exported itself.
            if (cmbCategory.SelectedIndex == 0) {
                QMessageBox.Show("Please select a resource category", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ResourceImpAndExp impAndExp = new ResourceImpAndExp(this.cmbCategory.SelectedItem as CategoryData, this.txtBrowse.Text);
            bool result = impAndExp.ExportResource();

            // Only success closes the dialog; after a failure it stays open so the user can retry.
            if (result) {
                QMessageBox.Show("Export successfully", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            } else {
                QMessageBox.Show("Export failed ", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }



        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
