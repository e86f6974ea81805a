/*
 * Chooses how an item path is turned into an assembly file path, judging only by its extension.
 * Project files get a strategy that reads the project XML, and .exe and .dll paths are passed
 * through unchanged. Anything else, including a path with no extension, raises
 * MissingAssemblyFilePathStrategyException.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal static class AssemblyFilePathStrategy {
        public static IAssemblyFilePathStrategy Create(string itemPath) {
            var extension = Path.GetExtension(itemPath);

            if (!string.IsNullOrEmpty(extension)) {
                const RegexOptions options = RegexOptions.IgnoreCase;

                // Matching is case-insensitive and anchored, so ".CSPROJ" matches as well as
                // .fsproj and .vbproj, and ".csprojx" does not.
                if (Regex.IsMatch(extension, @"^\.(?:cs|fs|vb)proj$", options)) {
                    return new RetrieveAssemblyFilePathFromProjectFile(itemPath);
                }

                if (Regex.IsMatch(extension, @"^\.(?:exe|dll)$", options)) {
                    return new ReturnAssemblyFilePathDirectly(itemPath);
                }
            }

            throw new MissingAssemblyFilePathStrategyException(itemPath);
        }
    }
}
