/*
 * Maps a selected item to an assembly file path; callers treat null or empty as none found.
 */
namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal interface IAssemblyFilePathStrategy {
        string GetFilePath();
    }
}
