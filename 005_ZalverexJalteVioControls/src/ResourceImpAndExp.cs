/*
 * Moves resource packages between disk folders and the XML indexes that describe them. Each
 * constructor stores the target category and paths and loads the flattened category list. That
 * list maps folder paths to category IDs on import and IDs back to relative paths on export.
 * Export copies a category folder to a temp folder, writes a ResourcesIndex.xml with relative
 * category and file paths, and zips it. Custom import copies an unpacked folder under the chosen
 * category, registers its folders as new categories, reloads the list, then appends the resources
 * with fresh IDs. System import copies into Demo_Material and appends only resources whose IDs are
 * new.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace Zalverex.JalteVio.Controls
{
    public class ResourceImpAndExp
    {
        /// <summary>
        /// Selected category: the export source or the import parent; the single-argument
        /// constructor leaves it unset.
        /// </summary>
        private CategoryData categoryData;
        /// <summary>
        /// For export this is the zip file to write; for custom import it is the folder that
        /// CopyDir copies from.
        /// </summary>
        private string zipPath;
        /// <summary>
        /// Name of the folder created under the parent category on custom import.
        /// </summary>
        private string newFolderName;
        /// <summary>
        /// Flattened categories with their FolderPath values; UpdateCategoryIndex replaces the list
        /// after writing new categories.
        /// </summary>
        private List<CategoryData> categoryList;

        /// <summary>
        /// Prefixed to system resource paths on export before relatedPath is stripped off; see
        /// CopyRIndex.
        /// </summary>
        private const string sysRRoot = @"\Resources\";

        /// <summary>
        /// 用于资源包导出的构造函数
        /// </summary>
        /// <param name="categoryData"></param>
        /// <param name="zipPath"></param>
        public ResourceImpAndExp(CategoryData categoryData, string zipPath)
        {
            this.categoryData = categoryData;
            this.zipPath = zipPath;
            categoryList = ResourceCategory.LoadAllCategoryData();
        }
        /// <summary>
        /// 用于资源包导出的构造函数(全部导出)
        /// </summary>
        /// <param name="zipPath"></param>
        public ResourceImpAndExp(string zipPath)
        {
            this.zipPath = zipPath;
            categoryList = ResourceCategory.LoadAllCategoryData();
        }
        /// <summary>
        /// 用于资源包导入的构造函数
        /// </summary>
        /// <param name="categoryData"></param>
        /// <param name="zipPath"></param>
        /// <param name="newFolderName"></param>
        public ResourceImpAndExp(CategoryData categoryData, string zipPath, string newFolderName)
        {
            this.categoryData = categoryData;
            this.zipPath = zipPath;
            this.newFolderName = newFolderName;
            categoryList = ResourceCategory.LoadAllCategoryData();
        }
        /// <summary>
        /// 导入自定义资源
        /// </summary>
        /// <param name="xDoc"></param>
        /// <returns></returns>
        public bool ImportCustomerResource(XDocument xDoc)
        {
            // Example: parent FolderPath "\Images" and newFolderName "Pack" give relatedPath
            // "\Images\Pack", and a package resource with CategoryId "\Cats" is then looked up as
            // "\Images\Pack\Cats".
            string resourceRoot = JalteVioCommon.CustomerResourceRootPath + categoryData.FolderPath + @"\" + newFolderName;

            string relatedPath = categoryData.FolderPath + @"\" + newFolderName;

            try
            {
                //将资源文件夹解压到指定目录
                CopyDir(zipPath, resourceRoot);
                //解压完毕之后删除多余的ResourceIndex.xml文件
                if (File.Exists(resourceRoot + @"\ResourcesIndex.xml"))
                {
                    // Removes the package's own index so it is not left among the copied resource
                    // files; a failed delete is ignored.
                    try
                    {
                        File.Delete(resourceRoot + @"\ResourcesIndex.xml");
                    }
                    catch
                    {

                    }
                }
                // UpdateCategoryIndex must run before the lookups below, because it reloads
                // categoryList with the folders just copied.
                string rIndexPath = JalteVioCommon.CustomerResourceFilePath;
                //1.然后待解压文件夹内的CategoryIndex.xml更新到整个CategoryIndex.xml
                UpdateCategoryIndex(categoryData.ID, resourceRoot);
                //2.然后将其中的ResourcesIndex.xml更新到原来的Index中
                XDocument xd = XDocument.Load(rIndexPath);
                // The package elements are edited in place by UpdateCustomerRIndex before being
                // added to the customer index.
                foreach (XElement element in xDoc.Root.Elements("Resource"))
                {
                    string cId = GetCategoryIdByPath(relatedPath + element.Attribute("CategoryId").Value);
                    UpdateCustomerRIndex(xd.Root, element, cId, resourceRoot);
                }
                xd.Save(rIndexPath);

                return true;
            }
            catch
            {
                // Any exception makes the import return false; files already copied and index
                // files already saved stay as they are.
                return false;
            }
        }

        /// <summary>
        /// Descendants does not include the root element, so a parentId carried only by the root
        /// makes First throw, which the caller turns into false.
        /// </summary>
        private void UpdateCategoryIndex(string parentId, string importedPath)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\CategoryIndex.xml";

            XDocument xd = XDocument.Load(path);

            XElement target = xd.Root.Descendants("Category").Where(m => m.Attribute("Id").Value.Equals(parentId)).First();

            WriteIndex(target, importedPath);

            //更新完xml文件之后在进行界面的更新
            xd.Save(path);
            // Reloads every category, so later path lookups also find the new folders.
            categoryList.Clear();
            categoryList = ResourceCategory.LoadAllCategoryData();
        }

        /// <summary>
        /// Adds one Category for the folder and recurses into each subfolder, so the XML nesting
        /// mirrors the directory tree. New categories get GUID ids and IsDelete "True", which
        /// ExportResource reads as marking a customer category.
        /// </summary>
        private void WriteIndex(XElement element, string folderPath)
        {
            DirectoryInfo folder = new DirectoryInfo(folderPath);
            string name = folder.Name;
            XElement newElement = new XElement("Category");
            newElement.SetAttributeValue("Id", Guid.NewGuid().ToString());
            newElement.SetAttributeValue("Name", name);
            newElement.SetAttributeValue("IsDelete", "True");
            element.Add(newElement);

            foreach (DirectoryInfo childFolder in folder.GetDirectories())
            {
                WriteIndex(newElement, childFolder.FullName);
            }

        }

        /// <summary>
        /// 导入系统资源
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="tempPath"></param>
        /// <returns></returns>
        public bool ImportSysResource(XDocument xDoc, string tempPath)
        {
            string rIndexPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\SystemResourcesIndex.xml";//系统资源的Index文件路径

            // This read sits outside the try block, so a package root without RelatedPath throws
            // instead of returning false.
            string relatedPath = xDoc.Root.Attribute("RelatedPath").Value;

            try
            {
                string materialRoot = AppDomain.CurrentDomain.BaseDirectory + "Demo_Material";
                string destDir = materialRoot + relatedPath;
                // Rejects a RelatedPath that resolves outside Demo_Material, for example one that
                // climbs out with "..".
                if (!IsInsideFolder(materialRoot, destDir))
                {
                    return false;
                }
                CopyDir(tempPath, destDir);
                
                XDocument xd = XDocument.Load(rIndexPath);

                foreach (XElement element in xDoc.Root.Elements("Resource"))
                {
                    string id = element.Attribute("Id").Value;

                    // categoryList is not reloaded in this method, so only categories already
                    // present are found; an unmatched path yields an empty id.
                    string cId = GetCategoryIdByPath(relatedPath + element.Attribute("CategoryId").Value);

                    UpdateSystemRIndex(xd.Root, element, id, cId);

                }

                xd.Save(rIndexPath);

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Both paths are made absolute and stripped of trailing separators. The path passes if it
        /// equals the base or starts with the base plus a separator, ignoring case:
        /// "C:\App\Demo_Material\Images" passes, "C:\App\Demo_MaterialX" does not.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return fullPath.Equals(fullBase, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns the ID of the first category whose FolderPath matches exactly and
        /// case-sensitively, or an empty string when none does.
        /// </summary>
        private string GetCategoryIdByPath(string path)
        {
            string result = string.Empty;

            foreach (CategoryData categoryData in categoryList)
            {
                if (categoryData.FolderPath == path)
                {
                    result = categoryData.ID;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks only the direct Resource children of root.
        /// </summary>
        private bool IsExistResourceId(XElement root, string id)
        {
            bool result = false;
            foreach (XElement element in root.Elements("Resource"))
            {
                if (element.Attribute("Id").Value == id)
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// An Id already in the index is skipped, so re-importing the same system package adds no
        /// duplicates; otherwise the package's own Id is kept.
        /// </summary>
        private void UpdateSystemRIndex(XElement root, XElement newElement, string id, string cId)
        {
            if (!IsExistResourceId(root, id))
            {
                newElement.Attribute("CategoryId").Value = cId;
                root.Add(newElement);
            }
        }
        /// <summary>
        /// Always adds the resource under a new GUID Id, so repeated imports add copies. Source and
        /// Thumbnail become importPath + "\" + their package-relative value, which makes them
        /// absolute.
        /// </summary>
        private void UpdateCustomerRIndex(XElement root, XElement newElement, string cId, string importPath)
        {
            newElement.Attribute("Id").Value = Guid.NewGuid().ToString();
            newElement.Attribute("CategoryId").Value = cId;

            string newSource = importPath + "\\" + newElement.Element("Source").Value;
            string newThumbnail = importPath + "\\" + newElement.Element("Thumbnail").Value;
            newElement.Element("Source").Value = newSource;
            newElement.Element("Thumbnail").Value = newThumbnail;

            root.Add(newElement);
        }

        /// <summary>
        /// 导出资源
        /// </summary>
        public bool ExportResource()
        {
            // IsDelete true selects the customer root and customer index; otherwise the system
            // material folder and system index are used. Exceptions are not caught, so the method
            // either throws or returns true.
            CategoryData cData = categoryData;
            string originalPath = string.Empty;
            string originalRIndexPath = string.Empty;

            string CIndexPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\CategoryIndex.xml";

            if (cData.IsDelete)
            {
                originalPath = JalteVioCommon.CustomerResourceRootPath + cData.FolderPath;
                originalRIndexPath = JalteVioCommon.CustomerResourceFilePath;
            }
            else
            {
                originalPath = AppDomain.CurrentDomain.BaseDirectory + "Demo_Material" + cData.FolderPath;
                originalRIndexPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\SystemResourcesIndex.xml";
            }

            // The fixed temp folder is deleted and recreated first, so no files from an earlier
            // export end up in the zip.
            string tempPath = System.IO.Path.GetTempPath() + @"Zalverex-Resource-Package";
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }
            Directory.CreateDirectory(tempPath);
            //1.将整个文件夹复制到临时区
            CopyDir(originalPath, tempPath);

            // Index files copied along with the folder are removed, because the package gets its
            // own ResourcesIndex.xml instead.
            if (File.Exists(tempPath + @"\CustomerResourcesIndex.xml"))
            {
                File.Delete(tempPath + @"\CustomerResourcesIndex.xml");
            }
            if (File.Exists(tempPath + @"\SystemResourcesIndex.xml"))
            {
                File.Delete(tempPath + @"\SystemResourcesIndex.xml");
            }
            //2.根据模板来新建一个ResourcesIndex文件
            CreateResourcesIndex(tempPath + @"\ResourcesIndex.xml", cData.FolderPath);

            //3.(不能通过文件夹读取，因为这样是没办法获取搜索关键字和name之类的属性的),只能够根据分类ID将这个分类下的关键字加入到ResourcesIndex文件中
            //(写入的时候分两种情况，一种是自定义的资源,一种是系统资源)
            //4.首先根据被选区的分类ID得到xml中相应的那个元素,写入ResourceIndex.xml，然后再进行递归
            WriteResourcesIndex(originalRIndexPath,tempPath + @"\ResourcesIndex.xml", CIndexPath, cData.ID, originalPath,cData.FolderPath);
            
            //4.然后打包整个临时文件夹

            ZipHelper.ZipFolder(tempPath, zipPath);

            return true;
        }
        /// <summary>
        /// Writes an empty Resources root whose RelatedPath is the exported category's FolderPath,
        /// which ImportSysResource later reads back. An existing file is kept unchanged.
        /// </summary>
        private void CreateResourcesIndex(string path, string attribute1)
        {
            if (!File.Exists(path))
            {
                XmlDocument document = new XmlDocument();

                XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                document.AppendChild(declaration);

                XmlElement root = document.CreateElement("", "Resources", "");
                root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                root.SetAttribute("Name", "My Resources");
                root.SetAttribute("RelatedPath", attribute1);

                document.AppendChild(root);

                document.Save(path);

            }
        }
        /// <summary>
        /// Finds the selected category anywhere below the root of CategoryIndex.xml, then visits it
        /// and all its subcategories, copying each one's resources from the source index into the
        /// new one. First throws if the id is absent.
        /// </summary>
        private void WriteResourcesIndex(string oldPath, string newPath, string categoryPath, string selectedCategoryId, string prefixPath, string relatedPath)
        {
            XDocument cDocument = XDocument.Load(categoryPath);
            //用来写入ResourcesIndex的IEnumerable
            var subEnumerable = from x in cDocument.Root.Descendants("Category")
                                where x.Attribute("Id").Value.Equals(selectedCategoryId)
                                select x;
            var element = subEnumerable.First();
            var targetEnumerable = from x in element.DescendantsAndSelf("Category")
                                   select x;

            string categoryName = element.Attribute("Name").Value;

            XDocument oldXDoc = XDocument.Load(oldPath);
            XDocument newXDoc = XDocument.Load(newPath);
            foreach (XElement newEle in targetEnumerable)
            {
                string categoryId = newEle.Attribute("Id").Value;
                //写入Resources xml
                CopyRIndex(oldXDoc.Root, categoryId, newXDoc.Root, prefixPath, relatedPath);
            }

            newXDoc.Save(newPath);

        }
        /// <summary>
        /// Matching resources are edited in the loaded source document, which is never saved, and
        /// then added to element2. CategoryId becomes the folder path relative to the exported
        /// category. Whether Source contains prefixPath decides how both paths are rewritten.
        /// Customer entries lose prefixPath + "\". System entries get "\Resources\" prepended and
        /// relatedPath + "\" removed, so with relatedPath "\Resources\Images", "Images\cat.png"
        /// becomes "cat.png".
        /// </summary>
        private void CopyRIndex(XElement element1, string id, XElement element2, string prefixPath, string relatedPath)
        {
            var targetEnumerable = from x in element1.Descendants("Resource")
                                   where x.Attribute("CategoryId").Value.Equals(id)
                                   select x;
            foreach (XElement element in targetEnumerable)
            {
                element.Attribute("CategoryId").Value = this.GetFolderPath(id, relatedPath);

                string source = element.Element("Source").Value;
                string thumbnail = element.Element("Thumbnail").Value;
                if (source.Contains(prefixPath))
                {
                    //要计算source和prefix的差集
                    element.Element("Source").Value = element.Element("Source").Value.Replace(prefixPath + "\\", "");
                    element.Element("Thumbnail").Value = element.Element("Thumbnail").Value.Replace(prefixPath + "\\", "");
                }
                else
                {
                    element.Element("Source").Value = (sysRRoot + element.Element("Source").Value).Replace(relatedPath + "\\", "");
                    element.Element("Thumbnail").Value = (sysRRoot + element.Element("Thumbnail").Value).Replace(relatedPath + "\\", "");
                }
                
                element2.Add(element);
            }
        }
        /// <summary>
        /// Cuts relatedPath's length off the front of the matching FolderPath: "\Images\Cats" with
        /// relatedPath "\Images" gives "\Cats", the form ImportCustomerResource appends to its own
        /// relatedPath. An unknown id gives an empty string.
        /// </summary>
        private string GetFolderPath(string id, string relatedPath)
        {
            string result = string.Empty;

            foreach (CategoryData categoryData in categoryList)
            {
                if (categoryData.ID == id)
                {
                    result = categoryData.FolderPath.Remove(0, relatedPath.Length);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// File.Copy runs without overwrite, so a file already at the destination throws
        /// IOException and stops the copy partway.
        /// </summary>
        private void CopyDir(string sourceDir, string destDir)
        {
            //这里完成的功能是将整个文件夹原样复制到一个文件夹下

            DirectoryInfo di = new DirectoryInfo(sourceDir);


            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            //遍历d1下所有的文件，进行复制
            foreach (FileInfo currentFile in di.GetFiles())
            {
                File.Copy(currentFile.FullName, destDir + @"\" + currentFile.Name);
            }
            //遍历d1下所有的子目录，递归调用
            foreach (DirectoryInfo currentFolder in di.GetDirectories())
            {
                Directory.CreateDirectory(destDir + @"\" + currentFolder.Name);
                CopyDir(currentFolder.FullName, destDir + @"\" + currentFolder.Name);
            }
        }
    }
}
