/*
 * Exception raised when no path strategy fits an item's extension. The constructors that take a
 * path build the message from it, and the protected constructor supports deserialization of this
 * serializable type.
 */
using System;
using System.Runtime.Serialization;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    [Serializable]
    internal class MissingAssemblyFilePathStrategyException : Exception {
        public MissingAssemblyFilePathStrategyException() {
        }

        public MissingAssemblyFilePathStrategyException(string itemPath) : base(FormatMessage(itemPath)) {
        }

        public MissingAssemblyFilePathStrategyException(string itemPath, Exception inner) : base(FormatMessage(itemPath), inner) {
        }

        protected MissingAssemblyFilePathStrategyException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        /// <summary>
        /// Produces, for example, "No AssemblyFilePathStrategy found for 'readme.txt'".
        /// </summary>
        private static string FormatMessage(string itemPath) {
            return string.Format("No AssemblyFilePathStrategy found for '{0}'", itemPath);
        }
    }
}
