/*
 * XML node contract: append or fetch child elements by tag name, and read or write the node's
 * text.
 */
namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// XML数据接口
    /// </summary>
    public interface IXmlData
    {
        IXmlData AppendChildNode(string tagName);
        void AppendChildNode(string tagName, string text);
        IXmlData GetChildNode(string tagName);
        string Text
        {
            get;
            set;
        }
    }
}
