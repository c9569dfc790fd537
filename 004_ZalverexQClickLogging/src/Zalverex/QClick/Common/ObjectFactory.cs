using System;
using System.IO;
using System.Reflection;

namespace Zalverex.QClick.Common
{
    /// <summary>
    /// Creates objects named in configuration files by assembly and class name.
    /// </summary>
    public static class ObjectFactory
    {
        /// <summary>
        /// The assembly's file name, as configuration files name it (resolved beside the caller).
        /// </summary>
        public static string GetAssemblyName(object obj)
        {
            return Path.GetFileName(obj.GetType().Assembly.Location);
        }

        public static string GetClassName(object obj)
        {
            return obj.GetType().FullName;
        }

        /// <summary>
        /// sAssembly is an assembly file path or an assembly name; an assembly that is already
        /// loaded is used as is. Returns null when the class is not in the assembly.
        /// </summary>
        public static object CreateObject(string sAssembly, string sClass)
        {
            return LoadAssembly(sAssembly).CreateInstance(sClass);
        }

        static Assembly LoadAssembly(string sAssembly)
        {
            AssemblyName name = File.Exists(sAssembly)
                ? AssemblyName.GetAssemblyName(sAssembly)
                : new AssemblyName(Path.GetFileNameWithoutExtension(sAssembly));

            foreach (Assembly assem in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(assem.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
                    return assem;
            }

            return File.Exists(sAssembly) ? Assembly.LoadFrom(sAssembly) : Assembly.Load(name);
        }
    }
}
