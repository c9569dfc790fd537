// Stand-in for the MindFusion diagramming library for WPF: XML persistence. The file holds the
// diagram's own settings and one <Item Class="..."> element per item, in z-order; each item writes
// and reads its values as child elements through XmlPersistContext (SaveToXml/LoadFromXml).
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace MindFusion.Diagramming.Wpf
{
    public class XmlPersistContext
    {
        private readonly XmlDocument _document;

        internal XmlPersistContext(XmlDocument document, string fileName)
        {
            _document = document;
            BaseURI = Path.GetFullPath(fileName);
        }

        /// <summary>Full path of the file being saved or loaded.</summary>
        public string BaseURI { get; }

        /// <summary>Resolves a path relative to the folder of the file; rooted paths stay as they are.</summary>
        public string FromRelativePath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path)) return path;
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(BaseURI), path));
        }

        public void WriteString(string value, string name, XmlElement parent)
        {
            if (value == null) return;
            XmlElement element = _document.CreateElement(name);
            element.InnerText = value;
            parent.AppendChild(element);
        }

        public void WriteBool(bool value, string name, XmlElement parent) => WriteString(value ? "true" : "false", name, parent);

        public void WriteDouble(double value, string name, XmlElement parent) => WriteString(value.ToString("R", CultureInfo.InvariantCulture), name, parent);

        public void WriteColor(Color value, string name, XmlElement parent) => WriteString(value.ToString(CultureInfo.InvariantCulture), name, parent);

        internal void WriteRect(Rect value, string name, XmlElement parent) => WriteString(value.ToString(CultureInfo.InvariantCulture), name, parent);

        /// <summary>The text of the child element, or an empty string when there is none.</summary>
        public string ReadString(string name, XmlElement parent) => parent[name]?.InnerText ?? string.Empty;

        public bool ReadBool(string name, XmlElement parent) => ReadString(name, parent) == "true";

        public double ReadDouble(string name, XmlElement parent)
        {
            double value;
            return double.TryParse(ReadString(name, parent), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public Color ReadColor(string name, XmlElement parent)
        {
            string text = ReadString(name, parent);
            return text.Length == 0 ? Colors.Transparent : (Color)ColorConverter.ConvertFromString(text);
        }

        public Shape ReadShape(string name, XmlElement parent) => Shape.FromId(ReadString(name, parent));

        internal Rect ReadRect(string name, XmlElement parent)
        {
            string text = ReadString(name, parent);
            return text.Length == 0 ? Rect.Empty : Rect.Parse(text);
        }
    }

    public partial class Diagram
    {
        /// <summary>
        /// Only Bounds, a solid BackBrush colour and ShowGrid are written for the diagram itself
        /// before each item's own values; the library's SaveToXml stores many more diagram
        /// settings, and here a background brush that is not a SolidColorBrush is left out of the
        /// file.
        /// </summary>
        public void SaveToXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Diagram");
            document.AppendChild(root);
            XmlPersistContext context = new XmlPersistContext(document, fileName);
            context.WriteRect(Bounds, "Bounds", root);
            if (BackBrush is SolidColorBrush back)
            {
                context.WriteColor(back.Color, "BackBrush", root);
            }
            context.WriteBool(ShowGrid, "ShowGrid", root);
            XmlElement items = document.CreateElement("Items");
            root.AppendChild(items);
            foreach (DiagramItem item in Items)
            {
                XmlElement element = document.CreateElement("Item");
                element.SetAttribute("Class", GetClassName(item.GetType()));
                item.SaveToXml(element, context);
                items.AppendChild(element);
            }
            document.Save(fileName);
        }

        /// <summary>Replaces the diagram's items with those in the file; the undo history starts empty.</summary>
        public void LoadFromXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            XmlPersistContext context = new XmlPersistContext(document, fileName);
            ClearAll();
            if (root["Bounds"] != null) Bounds = context.ReadRect("Bounds", root);
            if (root["BackBrush"] != null) BackBrush = new SolidColorBrush(context.ReadColor("BackBrush", root));
            ShowGrid = context.ReadBool("ShowGrid", root);
            XmlElement items = root["Items"];
            if (items == null) return;
            foreach (XmlNode node in items.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                Type type = element == null ? null : GetClass(element.GetAttribute("Class"));
                if (type == null || !typeof(DiagramItem).IsAssignableFrom(type)) continue;
                DiagramItem item = (DiagramItem)Activator.CreateInstance(type);
                item.LoadFromXml(element, context);
                AddItem(item, false);
            }
        }
    }
}
