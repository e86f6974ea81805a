/*
 * Immutable name and value pair that holds one row of assembly details for the dialog to display.
 */
namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    internal class AssemblyInformation {
        public AssemblyInformation(string name, string value) {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
