/*
 * Turns an AssemblyName into labelled rows for the dialog: identity fields, key data as hex, and
 * the file location taken from its code base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal static class AssemblyInformationCollector {
        /// <summary>
        /// Iterator: nothing is read until the caller enumerates, and each enumeration builds the
        /// rows again.
        /// </summary>
        public static IEnumerable<AssemblyInformation> Collect(AssemblyName assembly) {
            yield return new AssemblyInformation("Name", assembly.Name);
            yield return new AssemblyInformation("Full Name", assembly.FullName);
            yield return new AssemblyInformation("Version", assembly.Version.ToString());
            yield return new AssemblyInformation("Public Key Token", FormatBytes(assembly.GetPublicKeyToken()));
            yield return new AssemblyInformation("Public Key", FormatBytes(assembly.GetPublicKey()));

            var fileInfo = GetFileInfo(assembly);
            yield return new AssemblyInformation("File Path", fileInfo.FullName);
            yield return new AssemblyInformation("Directory", fileInfo.DirectoryName);
        }

        private static FileInfo GetFileInfo(AssemblyName assembly) {
            // CodeBase is a URI string, and LocalPath converts it back into a file system path.
            var uri = new Uri(assembly.CodeBase);
            return new FileInfo(uri.LocalPath);
        }

        /// <summary>
        /// Joins lowercase two-digit hex with no separator, so {0x0A, 0xFF} becomes "0aff"; null or
        /// empty input shows "&lt;n/a&gt;".
        /// </summary>
        private static string FormatBytes(byte[] bytes) {
            return bytes == null || bytes.Length == 0
                ? "<n/a>"
                : string.Join(string.Empty, bytes.Select(x => x.ToString("x2")));
        }
    }
}
