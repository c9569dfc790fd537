using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalverex.QClick.Common
{
    /// <summary>
    /// Writes serializable objects to streams in binary form, one object after another.
    /// </summary>
    public static class FilePersistence
    {
        public static void Save(object obj, Stream stream)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }
    }
}
