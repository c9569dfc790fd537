/*
 * Flattens the category tree in Demo_Material\CategoryIndex.xml, under the application base
 * folder, into a list of CategoryData in depth-first pre-order. Both public loaders read the file
 * afresh and pass a start node to BindCategoryData. BindCategoryData recurses with a depth counter
 * and the parent's folder path, so each entry gets an indented display name and a backslash-joined
 * folder path.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Zalverex.JalteVio.Controls
{
    public static class ResourceCategory
    {
        /// <summary>
        /// Only top-level children whose Id is "2" are flattened, each starting at depth 0 with an
        /// empty folder path; the root and all other branches are left out.
        /// </summary>
        public static List<CategoryData> LoadCategoryData()
        {
            XmlDocument document = new XmlDocument();
            string categoryPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\CategoryIndex.xml";
            document.Load(categoryPath);

            List<CategoryData> categoryDatas = new List<CategoryData>();

            int cNum = 0;
            string folderPath = string.Empty;

            foreach (XmlNode childNode in document.DocumentElement.ChildNodes)
            {
                if (childNode.Attributes["Id"].Value == "2")
                {
                    BindCategoryData(childNode, categoryDatas, cNum, folderPath);
                }
            }

            return categoryDatas;
        }
        /// <summary>
        /// Starts at the document element itself, so the root becomes the first entry at depth 0.
        /// </summary>
        public static List<CategoryData> LoadAllCategoryData()
        {
            XmlDocument document = new XmlDocument();
            string categoryPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\CategoryIndex.xml";
            document.Load(categoryPath);

            List<CategoryData> categoryDatas = new List<CategoryData>();

            string folderPath = string.Empty;
            int cNum = 0;

            BindCategoryData(document.DocumentElement, categoryDatas, cNum, folderPath);

            return categoryDatas;
        }
        /// <summary>
        /// Every child node is recursed into, so each must carry Name, Id and IsDelete attributes,
        /// and IsDelete must parse as a Boolean such as "True". An Id of "0" adds no folder level:
        /// under a root with Id 0, children "Images" then "Cats" get FolderPath "\Images" and
        /// "\Images\Cats", and "Cats" at depth 2 gets the Name "      Cats".
        /// </summary>
        private static void BindCategoryData(XmlNode root, List<CategoryData> categoryDatas, int num, string folderPath)
        {
            int cNum = num;

            CategoryData categoryData = new CategoryData();
            categoryData.Name = GetBlank(cNum) + root.Attributes["Name"].Value;
            categoryData.ID = root.Attributes["Id"].Value;
            categoryData.IsDelete = Convert.ToBoolean(root.Attributes["IsDelete"].Value);

            if (categoryData.ID == "0")
            {
                categoryData.FolderPath = folderPath;
            }
            else
            {
                categoryData.FolderPath = folderPath + @"\" + root.Attributes["Name"].Value;
            }

            categoryDatas.Add(categoryData);

            foreach (var node in root.ChildNodes)
            {
                BindCategoryData((XmlNode)node, categoryDatas, cNum + 1, categoryData.FolderPath);
            }
        }

        /// <summary>
        /// Three spaces per level; zero or a negative depth gives an empty string.
        /// </summary>
        private static string GetBlank(int n)
        {
            string result = "";
            for (int i = 0; i < n; i++)
            {
                result += "   ";
            }
            return result;
        }
    }

    public class ResourceData
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Source { get; set; }
        public string Thumbnail { get; set; }
        public string Keywords { get; set; }
        public bool IsBrowseFolder { get; set; }
        public bool IsDelete { get; set; }
    }
}
