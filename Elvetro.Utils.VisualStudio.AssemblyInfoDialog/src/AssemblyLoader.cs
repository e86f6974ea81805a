/*
 * Reads an assembly's name and metadata from a file; any failure, such as a missing or unmanaged
 * file, yields null.
 */
using System.Reflection;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal static class AssemblyLoader {
        public static AssemblyName Load(string assemblyFilePath) {
            try {
                return AssemblyName.GetAssemblyName(assemblyFilePath);
            }
            catch {
                return null;
            }
        }
    }
}
