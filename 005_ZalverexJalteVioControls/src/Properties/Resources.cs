/*
 * Gives each drawing tool's cursor file as a byte array. Every access to a property reads the
 * embedded resource again into a new array, so callers never share one buffer.
 */
using System.IO;

namespace Zalverex.JalteVio.Controls.Properties
{
    /// <summary>
    /// Cursor files of the drawing tools, embedded from the part's Resources folder.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] Pen
        {
            get { return Read("Pen.cur"); }
        }

        internal static byte[] Highlighter
        {
            get { return Read("Highlighter.cur"); }
        }

        internal static byte[] Eraser
        {
            get { return Read("Eraser.cur"); }
        }

        internal static byte[] ObjectEraser
        {
            get { return Read("ObjectEraser.cur"); }
        }

        internal static byte[] Draw
        {
            get { return Read("Draw.cur"); }
        }

        private static byte[] Read(string name)
        {
            // The full manifest name is the namespace, the Resources folder and the file name. If
            // the name does not match, the stream is null and CopyTo throws.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Zalverex.JalteVio.Controls.Resources." + name))
            using (MemoryStream bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
