/*
 * Strategy for items that already are an .exe or .dll: the path is returned unchanged, without
 * checking that the file exists.
 */
namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal class ReturnAssemblyFilePathDirectly : IAssemblyFilePathStrategy {
        private readonly string _assemblyPath;

        public ReturnAssemblyFilePathDirectly(string assemblyPath) {
            _assemblyPath = assemblyPath;
        }

        public string GetFilePath() {
            return _assemblyPath;
        }
    }
}
