/*
 * Runs the path lookup, assembly loading and row collection that the add-in chains, on real files
 * in fresh temporary folders. Each test builds its input on disk, such as a minimal project file
 * with one or more output folders, a copy of a real assembly, or a text file named like one. It
 * then checks the resulting rows, a null result or the exception thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elvetro.Utils.VisualStudio.AssemblyInfoDialog;
using Xunit;

namespace AssemblyInfoDialog.Tests {
    public class AssemblyInformationTests {
        // The calls Connect.CheckLoadAssemblyInformation makes, in its order.
        private static string GetFilePath(string itemPath) {
            return AssemblyFilePathStrategy.Create(itemPath).GetFilePath();
        }

        /// <summary>
        /// Keys are the row names, so a duplicate name from the collector would make ToDictionary
        /// throw.
        /// </summary>
        private static Dictionary<string, string> Rows(string itemPath) {
            var assembly = AssemblyLoader.Load(GetFilePath(itemPath));
            return AssemblyInformationCollector.Collect(assembly).ToDictionary(x => x.Name, x => x.Value);
        }

        /// <summary>
        /// Writes one PropertyGroup per output path, so the project can list several build outputs
        /// while AssemblyName stays Sample.
        /// </summary>
        private static string WriteProject(string directory, params string[] outputPaths) {
            var projectFile = Path.Combine(directory, "Sample.csproj");
            File.WriteAllText(projectFile, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">"
                + "<PropertyGroup><AssemblyName>Sample</AssemblyName></PropertyGroup>"
                + string.Concat(outputPaths.Select(x => "<PropertyGroup><OutputPath>" + x + "</OutputPath></PropertyGroup>"))
                + "</Project>");
            return projectFile;
        }

        private static string NewDirectory() {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void ProjectGivesTheRowsOfItsBuiltAssembly() {
            var directory = NewDirectory();
            // Only bin/Release holds Sample.dll, although the project lists bin/Debug first, so
            // the rows must point at the Release copy.
            var output = Directory.CreateDirectory(Path.Combine(directory, "bin/Release")).FullName;
            var dll = Path.Combine(output, "Sample.dll");
            File.Copy(typeof(AssemblyLoader).Assembly.Location, dll);
            var rows = Rows(WriteProject(directory, "bin/Debug/", "bin/Release/"));

            // The Name row is the assembly's own name, not the file name Sample.
            Assert.Equal("Elvetro.Utils.VisualStudio.AssemblyInfoDialog", rows["Name"]);
            Assert.Equal("1.0.0.0", rows["Version"]);
            Assert.Equal(dll, rows["File Path"]);
            Assert.Equal(output, rows["Directory"]);
        }

        [Fact]
        public void ReferenceShowsItsPublicKeyTokenOrNone() {
            Assert.Equal("8d05b1bb7a6fdb6c", Rows(typeof(FactAttribute).Assembly.Location)["Public Key Token"]);
            Assert.Equal("<n/a>", Rows(typeof(AssemblyLoader).Assembly.Location)["Public Key Token"]);
        }

        [Fact]
        public void UnsupportedUnbuiltAndUnloadableItemsGiveNoRows() {
            var directory = NewDirectory();
            var text = Path.Combine(directory, "notes.txt");
            var error = Assert.Throws<MissingAssemblyFilePathStrategyException>(() => AssemblyFilePathStrategy.Create(text));
            Assert.Contains(text, error.Message);

            // A project whose only output folder holds no built file gives a null path rather than
            // throwing.
            Assert.Null(GetFilePath(WriteProject(directory, "bin/Debug/")));

            var fake = Path.Combine(directory, "Fake.dll");
            File.WriteAllText(fake, "no assembly");
            Assert.Null(AssemblyLoader.Load(GetFilePath(fake)));
        }
    }
}
