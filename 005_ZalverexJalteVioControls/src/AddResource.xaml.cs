/*
 * Lets the user file one picture, given by a main-file path and a thumbnail path, into the
 * customer resource XML under a chosen category. The three-argument constructor first runs the
 * default one, which fills the category list, and then keeps the title and both paths. On OK the
 * XML file is created with an empty root if it does not exist yet, and then loaded. Both files are
 * copied into the category's folder under names built from the current time. A Resource entry
 * pointing at the copies is then appended, and the file is saved.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml;

using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Core;

namespace Zalverex.JalteVio.Controls {
    /// <summary>
    /// AddResource.xaml 的交互逻辑
    /// </summary>
    public partial class AddResource : Window {
        private string _title;
        /// <summary>
        /// Both source paths are set only by the three-argument constructor and are read when OK
        /// copies the files.
        /// </summary>
        private string _thumbPath;
        private string _filePath;

        /// <summary>
        /// AddRsource default constructor
        /// </summary>
        public AddResource() {
            InitializeComponent();

            this.cmbCategory.ItemsSource = ResourceCategory.LoadCategoryData();
            // Each item's ID becomes the selected value and is written later as the CategoryId
            // attribute; selecting index 0 gives OK a category whenever the list is not empty.
            this.cmbCategory.SelectedValuePath = "ID";
            this.cmbCategory.DisplayMemberPath = "Name";
            this.cmbCategory.SelectedIndex = 0;
            this.cmbCategory.SelectionChanged += new SelectionChangedEventHandler(cmbCategory_SelectionChanged);
        }

        /// <summary>
        /// AddRsource The constructor which has some parameters
        /// </summary>
        public AddResource(string title, string thumb, string filePath)
            : this() {
            // This runs after the chained this() call, so the text box and the category list
            // already exist when the title is shown.
            this.txtTitle.Text = this._title = title;
            this._thumbPath = thumb;
            this._filePath = filePath;
        }


        private void cmbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }

        /// <summary>
        /// addAddResource  into customer resource
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnOK_Click(object sender, RoutedEventArgs e) {
            XmlDocument _xmlDoc = new XmlDocument();
            // With no resolver, loading the file does not fetch external entities or DTDs.
            _xmlDoc.XmlResolver = null;
            string xmlFile = JalteVioCommon.CustomerResourceFilePath;
            // On first use a document with a declaration and an empty Resources root is written,
            // so the Load below always finds a root element to append to.
            if (!File.Exists(xmlFile)) {
                XmlDeclaration xmldecl = _xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                _xmlDoc.AppendChild(xmldecl);

                XmlElement root = _xmlDoc.CreateElement("", "Resources", "");
                root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                root.SetAttribute("Name", "My Resources");
                _xmlDoc.AppendChild(root);

                _xmlDoc.Save(xmlFile);
            }

            _xmlDoc.Load(xmlFile);

            CategoryData category = this.cmbCategory.SelectedItem as CategoryData;
            // Root path and FolderPath are joined by plain concatenation, so any separator between
            // them has to come from the two values.
            string distFilePath = JalteVioCommon.CustomerResourceRootPath + category.FolderPath;

            try {
                // The name is the current time down to ten-thousandths of a second, 18 digits,
                // plus the original extension. A source "pic.png" becomes "<18 digits>.png", and
                // its thumbnail "t.jpg" becomes "<18 digits>thumb.jpg".
                string source = distFilePath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + System.IO.Path.GetExtension(this._filePath);
                string thumb = distFilePath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "thumb" + System.IO.Path.GetExtension(this._thumbPath);

                // File.Copy does not overwrite, so an existing target throws into the catch before
                // the XML is touched. If the thumbnail copy fails, the main copy stays on disk
                // with no entry.
                File.Copy(this._filePath, source);
                File.Copy(this._thumbPath, thumb);

                XmlNode root = _xmlDoc.DocumentElement;
                XmlElement el = _xmlDoc.CreateElement("Resource");
                el.SetAttribute("Id", Guid.NewGuid().ToString());
                el.SetAttribute("Type", "Picture");
                el.SetAttribute("CategoryId", this.cmbCategory.SelectedValue.ToString());

                XmlElement e2 = _xmlDoc.CreateElement("Title");
                e2.InnerText = this.txtTitle.Text.Trim();
                el.AppendChild(e2);
                XmlElement e3 = _xmlDoc.CreateElement("Source");
                // Source and Thumbnail hold the full paths of the copies, not the original paths.
                e3.InnerText = source;
                el.AppendChild(e3);
                XmlElement e4 = _xmlDoc.CreateElement("Thumbnail");
                e4.InnerText = thumb;
                el.AppendChild(e4);
                XmlElement e5 = _xmlDoc.CreateElement("Keywords");
                e5.InnerText = this.txtKeywords.Text.Trim();
                el.AppendChild(e5);

                root.AppendChild(el);
                _xmlDoc.Save(xmlFile);

            } catch (Exception ex) {
                QMessageBox.Show(ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The dialog closes once the entry is saved; errors from copying or saving are shown and keep it open.
            this.Close();
        }

        /// <summary>
        /// close the AddResource
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
