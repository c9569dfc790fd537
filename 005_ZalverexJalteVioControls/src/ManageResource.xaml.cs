/*
 * Manages resource categories in three places at once: the category index XML under the
 * application's Demo_Material folder, the matching folders under the customer resource root, and
 * the Resource entries in the customer resource file. The constructor fills a tree view with the
 * subtree of the top-level node whose Id is "2" and fills a combo box with category data. The
 * create, rename and delete handlers each load the index from disk, change it, save it and then
 * rebuild the controls. While the combo is refilled its SelectionChanged handler is detached and
 * then reattached, and afterwards CategoryChanged is raised so listeners can reload. Import
 * unpacks a package into a temporary folder and then either hands it to another dialog or imports
 * it directly, depending on the package's root Name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// ManageResource.xaml 的交互逻辑
    /// </summary>
    public partial class ManageResource : Window
    {
        /// <summary>
        /// Full path of the folder being renamed, set inside btnNew_Click's matching loop and read
        /// after that loop, both to rewrite resource paths and to delete the old folder; the field
        /// keeps its value between clicks.
        /// </summary>
        private string editFolder;
        /// <summary>
        /// 传递值
        /// </summary>
        public event EventHandler CategoryChanging;

        /// <summary>
        /// 返回值
        /// </summary>
        public event EventHandler CategoryChanged;

        /// <summary>
        /// 管理目录
        /// </summary>
        public ManageResource()
        {
            // Must run first, because both binding calls below use the named controls it creates.
            InitializeComponent();

            //绑定左树目录
            BindResourceTree();
            //绑定右下拉框
            BindResourceCategory();
        }

        #region 私有函数

        //绑定目录树
        private void BindResourceTree()
        {
            // Clearing first keeps repeated calls after each edit from adding the tree a second
            // time.
            tvwResourceCategory.Items.Clear();

            XmlDocument xmldom = new XmlDocument();
            string fullname = AppDomain.CurrentDomain.BaseDirectory + "Demo_Material\\CategoryIndex.xml";
            xmldom.Load(fullname);

            //遍历文件夹 
            foreach (XmlNode xmlNode in xmldom.DocumentElement.ChildNodes)
            {
                // Only the top-level node with Id "2" is shown, so other top-level categories
                // never appear in the tree; a node without an Id attribute throws here.
                if (xmlNode.Attributes["Id"].Value == "2")
                {
                    TreeViewItem tvi = new TreeViewItem();
                    tvi.Header = xmlNode.Attributes["Name"].Value;
                    // Expanding each item keeps the whole hierarchy visible without clicks.
                    tvi.ExpandSubtree();
                    tvwResourceCategory.Items.Add(tvi);                        //将节点添加到根节点下

                    LoadToTreeView(tvi, xmlNode);                              //递归调用
                }
            }
        }

        //递归载入树目录 
        private void LoadToTreeView(TreeViewItem item, XmlNode xmlNode)
        {
            // Depth-first: each child becomes an item under its parent, and that child's own
            // children are added before the next sibling, so the tree nesting matches the XML
            // nesting exactly.
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                TreeViewItem treeItem = new TreeViewItem();
                treeItem.Header = node.Attributes["Name"].Value;
                treeItem.ExpandSubtree();

                item.Items.Add(treeItem);

                LoadToTreeView(treeItem, node);
            }
        }

        //绑定下来框目录
        private void BindResourceCategory()
        {
            // The items are CategoryData objects, which is why the handlers cast SelectedItem to
            // that type to read FolderPath.
            cmbCurrentCategory.ItemsSource = ResourceCategory.LoadCategoryData();
            cmbCurrentCategory.SelectedValuePath = "ID";
            cmbCurrentCategory.DisplayMemberPath = "Name";

            // Every handler reads SelectedValue and SelectedItem without a null check, so binding
            // always leaves the first entry selected.
            cmbCurrentCategory.SelectedIndex = 0;
        }

        #endregion

        #region 控件事件

        //创建资源类目
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // The new category is appended as a child of the index node whose Id equals this
            // value.
            string parentId = cmbCurrentCategory.SelectedValue.ToString();
            // FolderPath is relative; each handler prefixes it with CustomerResourceRootPath to
            // get the real folder.
            string parentFolder = (cmbCurrentCategory.SelectedItem as CategoryData).FolderPath;

            string createTitle = txtCreate.Text.Trim();
            // A fresh GUID as Id keeps the new category from colliding with existing Ids, which
            // later lookups and CategoryId matches depend on.
            string id = System.Guid.NewGuid().ToString();

            //加载资源目录
            XmlDocument xmldom = new XmlDocument();
            string fullname = AppDomain.CurrentDomain.BaseDirectory + "Demo_Material\\CategoryIndex.xml";
            xmldom.Load(fullname);

            XmlNode xroot = xmldom.DocumentElement;

            //创建新接点 并赋值
            XmlElement element = xmldom.CreateElement("Category");
            element.SetAttribute("Id", id);
            element.SetAttribute("Name", createTitle);
            element.SetAttribute("IsDelete", "True");

            //插入新节点          
            foreach (XmlNode parentNode in xroot.ChildNodes)
            {
                // The search runs only inside the Id "2" subtree, so a parent outside it gets no
                // new node or folder, but the file is still saved below.
                if (parentNode.Attributes["Id"].Value == "2")
                {
                    // Example: parent folder "Images" and title "Icons" give "Images\Icons", which
                    // InsertNewNode creates under the customer resource root once it finds the
                    // parent.
                    this.InsertNewNode(parentNode, parentId, element, parentFolder + "\\" + createTitle);
                }
            }

            //保存XML文件
            xmldom.Save(fullname);

            //刷新界面
            this.BindResourceTree();
            // Detaching stops the enable/disable handler from running while the list is replaced
            // and the selection is restored, so the button states stay as they were.
            cmbCurrentCategory.SelectionChanged -= cmbCurrentCategory_SelectionChanged;
            this.BindResourceCategory();
            // Rebinding resets the selection to the first entry, so the parent is selected again
            // by its ID.
            cmbCurrentCategory.SelectedValue = parentId;
            cmbCurrentCategory.SelectionChanged += cmbCurrentCategory_SelectionChanged;

            if (CategoryChanged != null)
            {
                CategoryChanged(this, EventArgs.Empty);
            }

        }

        //修改资源类目
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            string curid = string.Empty;
            string fid = string.Empty;

            // Raised before anything on disk changes, so listeners can react before folders move.
            if (CategoryChanging != null)
            {
                CategoryChanging(this, EventArgs.Empty);
            }

            //获取要修改的类别名及类别ID
            string newTitle = txtNew.Text.Trim();
            curid = cmbCurrentCategory.SelectedValue.ToString();
            string curFolder = (cmbCurrentCategory.SelectedItem as CategoryData).FolderPath;

            //编辑目录名称
            string editIndex = AppDomain.CurrentDomain.BaseDirectory + "Demo_Material\\CategoryIndex.xml";

            //编辑客户资源目录
            string cusResource = Zalverex.JalteVio.Common.JalteVioCommon.CustomerResourceFilePath;

            XDocument xdom = XDocument.Load(editIndex);

            // Excluding Id "2" means the root can never be renamed, even if it is selected; the
            // query is lazy and only runs in the foreach.
            var selected =
                from target in xdom.Root.Descendants("Category")  //迭代器
                where target.Attribute("Id").Value.Equals(curid) && target.Attribute("Id").Value != "2"
                select target;

            foreach (XElement elementIndex in selected)
            {
                //修改索引xml
                var effacer =
                    from target in elementIndex.DescendantsAndSelf("Category")
                    select target;


                // The sequence is the selected category plus all nested ones; only the selected
                // one gets the new name and a folder move, and nested folders move along because
                // they sit inside it.
                foreach (XElement element in effacer)
                {
                    if (element.Attribute("Id").Value == curid)
                    {
                        string curName = element.Attribute("Name").Value;
                        element.Attribute("Name").Value = newTitle;

                        // Cuts the old name off the end of the folder path and appends the new
                        // one, e.g. "Images\Icons", name "Icons", title "Logos" gives
                        // "Images\Logos"; this assumes FolderPath ends with the category name.
                        fid = curFolder.Substring(0, curFolder.Length - curName.Length) + newTitle;

                        //客户目录文件
                        editFolder = JalteVioCommon.CustomerResourceRootPath + curFolder;
                        // If the move fails, a warning is shown, CategoryChanged is raised and the
                        // method returns before either XML is saved, so the in-memory name change
                        // is dropped.
                        try
                        {
                            Directory.Move(editFolder, JalteVioCommon.CustomerResourceRootPath + fid);
                        }
                        catch
                        {
                            QMessageBox.Show("Rename failed",
                             "Warning",
                             MessageBoxButton.OK,
                             MessageBoxImage.Warning);

                            if (CategoryChanged != null)
                            {
                                CategoryChanged(this, EventArgs.Empty);
                            }
                            return;
                        }
                    }
                }

                //修改资源目录
                XDocument cusdom = XDocument.Load(cusResource);
                // Enumerating the query again covers every category in the renamed subtree,
                // because resources of nested categories also have paths under the moved folder.
                foreach (XElement element in effacer)
                {
                    ReNameResource(cusdom.Root, element.Attribute("Id").Value, editFolder, JalteVioCommon.CustomerResourceRootPath + fid);
                }

                cusdom.Save(cusResource);
            }

            // The index is saved only after all customer resource paths have been rewritten and
            // saved.
            xdom.Save(editIndex);

            //刷新界面
            this.BindResourceTree();
            cmbCurrentCategory.SelectionChanged -= cmbCurrentCategory_SelectionChanged;
            this.BindResourceCategory();
            cmbCurrentCategory.SelectedValue = curid;
            cmbCurrentCategory.SelectionChanged += cmbCurrentCategory_SelectionChanged;

            if (CategoryChanged != null)
            {
                CategoryChanged(this, EventArgs.Empty);
            }

            //删除原来目录
            try
            {
                // After a successful move the old folder normally no longer exists; any error from
                // this removal is ignored.
                if (Directory.Exists(editFolder))
                {
                    Directory.Delete(editFolder, true);
                }

            }
            catch
            {

            }
        }

        //删除资源类目
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string delFolder = (cmbCurrentCategory.SelectedItem as CategoryData).FolderPath;
            string delId = cmbCurrentCategory.SelectedValue.ToString();

            //编辑Xml
            string editIndex = System.AppDomain.CurrentDomain.BaseDirectory + "Demo_Material\\CategoryIndex.xml";

            //编辑客户资源目录
            string cusResource = Zalverex.JalteVio.Common.JalteVioCommon.CustomerResourceFilePath;

            XDocument xdom = XDocument.Load(editIndex);
            // First throws if no category matches, for example when the selection is the root Id
            // "2"; the result is a lazy sequence of the chosen category and all its nested
            // categories.
            var delTarget = xdom.Root.Descendants("Category")
                .Where(target => (target.Attribute("Id").Value.Equals(delId) && target.Attribute("Id").Value != "2"))
                .First()
                .DescendantsAndSelf("Category")
                .Select(target => target);

            //修改客户资源文件
            XDocument cusdom = XDocument.Load(cusResource);
            // Resource entries and files are removed for each category in the subtree, not only
            // for the selected one.
            foreach (XElement element in delTarget)
            {
                this.DeleteResource(cusdom.Root, element.Attribute("Id").Value);
            }

            // Each pass targets the same selected folder; the recursive delete on the first pass
            // also removes nested category folders, and any exception is ignored.
            foreach (XElement element in delTarget)
            {
                try
                {
                    Directory.Delete(JalteVioCommon.CustomerResourceRootPath + delFolder, true);
                }
                catch
                {

                }
            }

            //保存xml
            cusdom.Save(cusResource);

            // Removes every element in the sequence from its parent, so the category and its
            // descendants leave the index before it is saved.
            delTarget.Remove();
            xdom.Save(editIndex);  

            //刷新界面
            this.BindResourceTree();
            cmbCurrentCategory.SelectionChanged -= cmbCurrentCategory_SelectionChanged;
            this.BindResourceCategory();
            // The selection is not restored here, so the combo stays on its first entry after a
            // delete.
            cmbCurrentCategory.SelectionChanged += cmbCurrentCategory_SelectionChanged;

            if (CategoryChanged != null)
            {
                CategoryChanged(this, EventArgs.Empty);
            }
        }


        #region
        //载入类别
        private void InsertNewNode(XmlNode node, string pid, XmlElement element, string path)
        {
            // Depth-first search for the node whose Id equals pid; the root passed in can match
            // itself, and a match appends the element and creates the folder, including any
            // missing parent folders.
            if (pid == node.Attributes["Id"].Value)
            {
                node.AppendChild(element);
                Directory.CreateDirectory(JalteVioCommon.CustomerResourceRootPath + path);
                return;
            }

            // A match stops only the branch it is in; sibling branches are still searched by the
            // callers' loops.
            foreach (XmlNode cnode in node.ChildNodes)
            {
                InsertNewNode(cnode, pid, element, path);
            }
        }

        //删除资源文件及目录
        private void DeleteResource(XElement element, string categoryId)
        {
            // Finds Resource elements at any depth whose CategoryId equals the given Id; an
            // element without that attribute throws.
            var chosetarget = element.Descendants("Resource")
                    .Where(elementList => (elementList.Attribute("CategoryId").Value.Equals(categoryId)));

            foreach (XElement e in chosetarget)
            {
                try
                {
                    // If deleting the source throws, the thumbnail is not tried; errors are
                    // ignored.
                    File.Delete(e.Element("Source").Value);
                    File.Delete(e.Element("Thumbnail").Value);
                }
                catch
                {

                }
            }
            // Entries are removed from the document even when deleting their files failed.
            chosetarget.Remove();
        }

        //文件重命名
        private void ReNameResource(XElement element, string categoryId, string oldPath, string newPath)
        {
            var target = element.Descendants("Resource")
                    .Where(elementList => (elementList.Attribute("CategoryId").Value.Equals(categoryId)));

            foreach (XElement e in target)
            {
                string source = e.Element("Source").Value;
                string thumbnail = e.Element("Thumbnail").Value;

                // Replace changes every occurrence of the old folder path, e.g.
                // "Root\Images\Icons\a.png" becomes "Root\Images\Logos\a.png" when only the last
                // segment changed.
                e.Element("Source").Value = source.Replace(oldPath, newPath);
                e.Element("Thumbnail").Value = thumbnail.Replace(oldPath, newPath);
            }
        }
        #endregion

        private void cmbCurrentCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The root category with Id "2" cannot be renamed or deleted, so both buttons are
            // disabled while it is selected.
            if (cmbCurrentCategory.SelectedValue.ToString() == "2")
            {
                btnNew.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
            else
            {
                btnNew.IsEnabled = true;
                btnDelete.IsEnabled = true;
            }
        }

        #region
        //导入资源
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            string curCategory = cmbCurrentCategory.SelectedValue.ToString();

            // The selected ID is passed in so the same category can be selected again after
            // import.
            this.OpenResourcePackage(curCategory);
        }

        //导出资源
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            this.ExportResource();
        }

        //导入资源包函数
        private void OpenResourcePackage(string pId)
        {
            OpenFileDialog openpkg = new OpenFileDialog();
            openpkg.Filter = "Zalverex Resources Package (*.qrp)|*.qrp";

            // ShowDialog returns a nullable bool that is cast directly; the extension is checked
            // again even though the filter only offers .qrp files.
            if ((bool)openpkg.ShowDialog() && System.IO.Path.GetExtension(openpkg.FileName).ToLower() == ".qrp")
            {
                // A fixed folder name, so each import reuses and replaces the same extraction
                // location.
                String extractFolder = System.IO.Path.GetTempPath() + "Zalverex-Resource-Package";

                //清缓存文件
                try
                {
                    // The folder is cleared only if it already exists; when it is missing, nothing
                    // is created here before extraction.
                    if (Directory.Exists(extractFolder))
                    {
                        Directory.Delete(extractFolder, true);
                        Directory.CreateDirectory(extractFolder);
                    }
                }
                catch
                {

                }

                //解压文件
                ZipHelper.UnZipFile(openpkg.FileName, extractFolder, false);

                //读取文件内容
                XDocument xdom = XDocument.Load(extractFolder + "\\ResourcesIndex.xml");

                // The root Name attribute picks the path: any value other than "resources"
                // (case-insensitive) goes through the ImportResource dialog, while "resources" is
                // imported directly as a full package.
                if (xdom.Root.Attribute("Name").Value.ToLower() != "resources")
                {
                    ImportResource impWindow = new ImportResource();
                    impWindow.ZipPath = extractFolder;
                    impWindow.XDoc = xdom;
                    impWindow.DefaultPackageName = System.IO.Path.GetFileNameWithoutExtension(openpkg.FileName);
                    // Modal, so the combo is refreshed only after the import dialog closes; the
                    // tree is not rebound on this path.
                    impWindow.ShowDialog();

                    //刷新目录界面
                    cmbCurrentCategory.SelectionChanged -= cmbCurrentCategory_SelectionChanged;
                    this.BindResourceCategory();
                    cmbCurrentCategory.SelectedValue = pId;
                    cmbCurrentCategory.SelectionChanged += cmbCurrentCategory_SelectionChanged;

                    if (CategoryChanged != null)
                    {
                        CategoryChanged(this, EventArgs.Empty);
                    }
                }
                else //完整包处理
                {
                    ResourceImpAndExp rImpExp = new ResourceImpAndExp(openpkg.FileName);
                    // Returns whether the full-package import worked, which decides between
                    // refreshing the controls and showing a warning.
                    if (rImpExp.ImportSysResource(xdom, extractFolder))
                    {
                        QMessageBox.Show("Import successfully",
                        "Information",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);

                        //刷新目录界面
                        cmbCurrentCategory.SelectionChanged -= cmbCurrentCategory_SelectionChanged;
                        this.BindResourceCategory();
                        cmbCurrentCategory.SelectedValue = pId;
                        cmbCurrentCategory.SelectionChanged += cmbCurrentCategory_SelectionChanged;

                        if (CategoryChanged != null)
                        {
                            CategoryChanged(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        QMessageBox.Show("Import failed ",
                         "Warning",
                         MessageBoxButton.OK,
                         MessageBoxImage.Warning);
                    }
                }
            }
        }

        //导出资源包函数
        private void ExportResource()
        {
            // All export work happens inside this modal window; nothing here is refreshed
            // afterwards.
            ExportResource expWindow = new ExportResource();

            expWindow.ShowDialog();
        }
        #endregion
        #endregion       
    }
}
