/*
 * Finds a built assembly for a project file by reading its MSBuild XML: the assembly name combined
 * with each output folder gives candidate paths, and the first existing file wins.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal class RetrieveAssemblyFilePathFromProjectFile : IAssemblyFilePathStrategy {
        private readonly FileInfo _projectFile;

        public RetrieveAssemblyFilePathFromProjectFile(string projectFile) {
            _projectFile = new FileInfo(projectFile);
        }

        public string GetFilePath() {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XDocument projectFile;
            using (var reader = XmlReader.Create(_projectFile.FullName, settings)) {
                projectFile = XDocument.Load(reader);
            }

            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";

            // Only the first PropertyGroup is searched for AssemblyName, and elements match only
            // in the MSBuild 2003 namespace.
            var assemblyNode = projectFile.Root.Element(ns + "PropertyGroup").Element(ns + "AssemblyName");
            var assemblyName = assemblyNode.Value;

            var outputFolders = projectFile.Root.Elements(ns + "PropertyGroup")
                .Elements(ns + "OutputPath")
                .Select(x => x.Value);

            // For each OutputPath in document order, .dll is tried before .exe. For example,
            // OutputPath bin\Debug\ and name App give ProjectDir\bin\Debug\App.dll, then App.exe.
            // The result is null if none exist.
            return outputFolders.SelectMany(x => new[] {
                    Path.Combine(_projectFile.DirectoryName, x, assemblyName + ".dll"),
                    Path.Combine(_projectFile.DirectoryName, x, assemblyName + ".exe")
                })
                .FirstOrDefault(File.Exists);
        }
    }
}
