/*
 * Debug aid that writes to debug output every public type, across all loaded assemblies, that the
 * selected hierarchy item's object is an instance of.
 */
using System.Diagnostics;
using System.Reflection;
using EnvDTE;
using VSLangProj;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal static class DebugHelper {
        /// <summary>
        /// Conditional means calls are compiled away unless DEBUG is defined where they are made.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IdentifyInternalObjectTypes(UIHierarchyItem item) {
            if (item == null || item.Object == null) {
                return;
            }

            var allAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in allAssemblies) {
                IdentifyInternalObjectTypes(item, assembly);
            }
        }

        [Conditional("DEBUG")]
        public static void IdentifyInternalObjectTypes(UIHierarchyItem item, Assembly assemblyToCheck) {
            // Dynamic assemblies are skipped because GetExportedTypes does not support them.
            if (assemblyToCheck.IsDynamic) {
                return;
            }

            var exportedTypes = assemblyToCheck.GetExportedTypes();
            foreach (var exportedType in exportedTypes) {
                if (exportedType.IsInstanceOfType(item.Object)) {
                    Debug.WriteLine(exportedType.FullName);
                }
            }
        }
    }
}
