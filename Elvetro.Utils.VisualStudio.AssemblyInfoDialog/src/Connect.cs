using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using VSLangProj;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    public class Connect : IDTExtensibility2 {
        private DTE2 _applicationObject;
        /// <summary>
        /// OnStartupComplete adds each button's events here, which keeps them alive; disconnecting
        /// clears it.
        /// </summary>
        private readonly IList<CommandBarEvents> _handlers;

        /// <summary>Implements the constructor for the Add-in object.</summary>
        public Connect() {
            _handlers = new List<CommandBarEvents>();
        }

        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        /// <param name='application'>Root object of the host application.</param>
        /// <param name='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param name='addInInst'>Object representing this Add-in.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom) {
            // The host object must be kept because later clicks read the Solution Explorer
            // selection through it.
            _applicationObject = (DTE2) application;
        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param name='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom) {
            _handlers.Clear();
        }

        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref Array custom) {}

        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref Array custom) {
            var commandBars = (CommandBars) _applicationObject.CommandBars;
            foreach (var commandBarName in new[] { "Project", "Reference Item" }) {
                var button = (CommandBarButton) commandBars[commandBarName].Controls.Add(MsoControlType.msoControlButton, Temporary: true);
                button.Caption = "Assembly Information";
                var handler = (CommandBarEvents) _applicationObject.Events.CommandBarEvents[button];
                handler.Click += AssemblyInformationButtonClicked;
                _handlers.Add(handler);
            }
        }

        /// <summary>
        /// Does nothing when the selection is not a project or reference, and no dialog opens when
        /// loading fails.
        /// </summary>
        private void AssemblyInformationButtonClicked(object commandbarcontrol, ref bool handled, ref bool canceldefault) {
            string itemPath;
            if (TryGetSelectedItemPath(out itemPath)) {
                IEnumerable<AssemblyInformation> assemblyInformation = CheckLoadAssemblyInformation(itemPath);
                if (assemblyInformation != null) {
                    new AssemblyInformationDialog(assemblyInformation).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns null once an error message has been shown, and otherwise the rows to display.
        /// </summary>
        private static IEnumerable<AssemblyInformation> CheckLoadAssemblyInformation(string itemPath) {
            IAssemblyFilePathStrategy assemblyFilePathStrategy;
            try {
                assemblyFilePathStrategy = AssemblyFilePathStrategy.Create(itemPath);
            }
            catch (MissingAssemblyFilePathStrategyException) {
                return ShowMessage("Only C# project templates (.csproj) are currently supported. We're working on supporting VB projects (.vbproj).");
            }

            // A project that has not been built gives a null path, since no candidate output file
            // exists.
            string assemblyFilePath = assemblyFilePathStrategy.GetFilePath();
            if (string.IsNullOrEmpty(assemblyFilePath)) {
                return ShowMessage("No assembly file available for inspection. Have you built your project yet?");
            }

            AssemblyName assembly = AssemblyLoader.Load(assemblyFilePath);
            if (assembly == null) {
                return ShowMessage("We were unable to load assembly '{0}'.", assemblyFilePath);
            }

            return AssemblyInformationCollector.Collect(assembly);
        }

        /// <summary>
        /// Always returns null, so callers can report an error and stop in a single return
        /// statement.
        /// </summary>
        private static IEnumerable<AssemblyInformation> ShowMessage(string message, params object[] args) {
            const string title = "An error occured";
            MessageBox.Show(string.Format(message, args), title, MessageBoxButton.OK, MessageBoxImage.Hand);

            return null;
        }

        private bool TryGetSelectedItemPath(out string itemPath) {
            itemPath = null;

            var solutionExplorer = _applicationObject.ToolWindows.SolutionExplorer;
            if (solutionExplorer == null) {
                return false;
            }

            // Only the first selected item is inspected when several are selected.
            var selectedItems = solutionExplorer.SelectedItems as object[];
            if (selectedItems == null || selectedItems.Length == 0) {
                return false;
            }

            UIHierarchyItem item = selectedItems[0] as UIHierarchyItem;
            if (item == null) {
                return false;
            }

            DebugHelper.IdentifyInternalObjectTypes(item);

            // A project gives its project file path, a reference gives its resolved assembly path;
            // other node types leave the path null.
            var project = item.Object as Project;
            if (project != null) {
                itemPath = project.FullName;
            }
            else {
                var reference = item.Object as Reference;
                if (reference != null) {
                    itemPath = reference.Path;
                }
            }
                
            return itemPath != null;
        }

        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref Array custom) {
        }
    }
}
