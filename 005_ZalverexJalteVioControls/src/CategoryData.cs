/*
 * Plain settable record holding a category's ID, name, deletion flag and folder path.
 */
namespace Zalverex.JalteVio.Controls
{
    public class CategoryData
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsDelete { get; set; }
        public string FolderPath { get; set; }
    }
}
