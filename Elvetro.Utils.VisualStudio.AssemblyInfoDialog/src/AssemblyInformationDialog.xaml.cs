/*
 * WPF window that shows the collected assembly rows through data binding and displays this
 * component's own version. It opens hyperlinks with the default handler and hides the title bar's
 * system menu once the native window exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace Elvetro.Utils.VisualStudio.AssemblyInfoDialog {
    /// <summary>
    /// Interaction logic for AssemblyInformationDialog.xaml
    /// </summary>
    public partial class AssemblyInformationDialog : Window {
        internal AssemblyInformationDialog(IEnumerable<AssemblyInformation> assemblyInformation) {
            InitializeComponent();

            DataContext = assemblyInformation;
            Version.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
        }

        [DllImport("user32.dll")] private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")] private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e) {
            Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Runs after the Win32 handle has been created, which the style change needs; clearing
        /// WS_SYSMENU removes the window menu and the close button.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            const int GWL_STYLE = -16;
            const uint WS_SYSMENU = 0x80000;

            var hWnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);

            base.OnSourceInitialized(e);
        }
    }
}
