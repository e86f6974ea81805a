/*
 * Copies an add-in descriptor and an extension manifest from the install folder into the IDE's
 * per-user and per-machine folders during setup, and removes them again on rollback or uninstall.
 * Install resolves the install folder from the AssemblyPath parameter, then handles the .addin
 * file and the .vsixmanifest file in that order. After each copy, Install records the destination
 * path in savedState. Cleanup reads those saved entries back, so Rollback and Uninstall depend on
 * the keys that Install stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace AssemblyInfoDialog.Installer.Code
{
	/// <summary>
	/// RunInstaller(true) marks the class so installer tooling creates it and calls Install,
	/// Rollback and Uninstall.
	/// </summary>
	[RunInstaller(true)]
	public class CustomInstaller : System.Configuration.Install.Installer
	{
		#region Constants

		/// <summary>
		/// Key for the saved .addin destination file path. Cleanup deletes that file.
		/// </summary>
		private const string AddInSavePath = "addInSavePath";
		/// <summary>
		/// Key for the saved product extension folder. Cleanup deletes that folder recursively.
		/// </summary>
		private const string ProductExtensionDirectory = "productExtensionDirectory";

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer Generated Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion

		public CustomInstaller()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each step throws InvalidOperationException when something is missing, so a failure stops
		/// the remaining steps.
		/// </summary>
		public override void Install(System.Collections.IDictionary savedState)
		{
			base.Install(savedState);

			try
			{
				// The folder is resolved once and shared by both steps. The .addin file is handled
				// first, so a missing manifest fails after the .addin entry has already been
				// saved.
				DirectoryInfo installationDirectory = CheckGetInstallationDirectory();
				HandleAddInFile(savedState, installationDirectory);
				HandleVsixFile(savedState, installationDirectory);
			}
			catch (Exception ex)
			{
				// The exception text is written to a fixed file before the rethrow, so the failure
				// still reaches the install framework.
				System.IO.File.WriteAllText("c:\\exception.txt", ex.ToString());
				throw;
			}
		}

		public override void Rollback(System.Collections.IDictionary savedState)
		{
			base.Rollback(savedState);
			// Cleanup removes whatever paths were recorded before the failure.
			Cleanup(savedState);
		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			base.Uninstall(savedState);
			Cleanup(savedState);
		}

		/// <summary>
		/// Gets the .vsix manifest file in the installation directory and copies it to the
		/// Visual Studio Extensions directory.
		/// </summary>
		/// <param name="savedState"></param>
		/// <param name="installationDirectory"></param>
		private void HandleVsixFile(System.Collections.IDictionary savedState, DirectoryInfo installationDirectory)
		{
			// Only the top folder is searched, and the first match is used if there are several.
			FileInfo[] vsixFileInfos = installationDirectory.GetFiles("*.vsixmanifest", SearchOption.TopDirectoryOnly);
			if (vsixFileInfos.Length == 0)
			{
				throw new InvalidOperationException(string.Format("No .vsixmanifest was file found at '{0}'.", installationDirectory.FullName));
			}

			XDocument document = XDocument.Load(vsixFileInfos[0].FullName);
			XNamespace ns = "http://schemas.microsoft.com/developer/vsx-schema/2010";
			// The version becomes a subfolder name. If either element is absent, Element returns
			// null and this chain throws.
			string vsixVersion = document.Root.Element(ns + "Identifier").Element(ns + "Version").Value;
			DirectoryInfo visualStudioEnvironmentDirectory;
			if (!TryGetVisualStudioEnvironmentDirectory(out visualStudioEnvironmentDirectory))
			{
				throw new InvalidOperationException("Visual Studio 2010 not installed.");
			}

			// CreateSubdirectory builds every missing level and leaves existing ones alone. For
			// example, M="Acme" and P="Tool" give EnvironmentDirectory\Extensions\Acme\Tool.
			DirectoryInfo productExtensionDirectoryInfo = visualStudioEnvironmentDirectory.CreateSubdirectory(string.Format(@"Extensions\{0}\{1}\", Context.Parameters["M"], Context.Parameters["P"]));
			// The folder is recorded before the copy, so Cleanup can still remove it if the copy
			// fails.
			savedState.Add(ProductExtensionDirectory, productExtensionDirectoryInfo.FullName);
			DirectoryInfo vsixVersionSubDirectory = productExtensionDirectoryInfo.CreateSubdirectory(vsixVersion);
			// CopyTo without an overwrite flag throws if the manifest already exists in the
			// version folder.
			vsixFileInfos[0].CopyTo(System.IO.Path.Combine(vsixVersionSubDirectory.FullName, vsixFileInfos[0].Name));
		}

		/// <summary>
		/// Gets the .addin file in the installation directory and copies it to the personal users
		/// Visual Studio Addins directory.
		/// </summary>
		/// <param name="savedState"></param>
		/// <param name="installationDirectory"></param>
		private static void HandleAddInFile(System.Collections.IDictionary savedState, DirectoryInfo installationDirectory)
		{
			FileInfo[] addInFileInfos = installationDirectory.GetFiles("*.addin", SearchOption.TopDirectoryOnly);
			if (addInFileInfos.Length == 0)
			{
				throw new InvalidOperationException(string.Format("No .addin file was found at '{0}'.", installationDirectory.FullName));
			}

			XDocument document = XDocument.Load(addInFileInfos[0].FullName);
			XNamespace ns = "http://schemas.microsoft.com/AutomationExtensibility";
			XElement assemblyElement = document.Root.Element(ns + "Addin").Element(ns + "Assembly");

			// The .addin element is created with the assembly name. Change that value to an explicit path.
			assemblyElement.Value = System.IO.Path.Combine(installationDirectory.FullName, assemblyElement.Value);

			// Save the .addin file to the visual studio Addins directory.

			string destinationAddInFile = System.IO.Path.Combine(CheckGetVisualStudioAddInsDirectory().FullName, addInFileInfos[0].Name);
			// Save writes the edited document to the destination, which holds the absolute
			// assembly path rather than the original file.
			document.Save(destinationAddInFile);
			// The path is recorded only after a successful save.
			savedState.Add(AddInSavePath, destinationAddInFile);
		}

		private DirectoryInfo CheckGetInstallationDirectory()
		{
			// AssemblyPath is taken as a file path, and its folder is the install folder. For
			// example, C:\App\Tool.dll gives C:\App.
			string installationDirectory = Context.Parameters["AssemblyPath"];
			if (string.IsNullOrEmpty(installationDirectory))
			{
				throw new InvalidOperationException("Unable to get value from Parameter 'AssemblyPath'");
			}

			// GetDirectoryName returns null for a root path such as C:\, which the next check
			// rejects.
			installationDirectory = System.IO.Path.GetDirectoryName(installationDirectory);
			if (string.IsNullOrEmpty(installationDirectory))
			{
				throw new InvalidOperationException(string.Format("Unable to get directory from value '{0}'", installationDirectory));
			}

			if (!Directory.Exists(installationDirectory))
			{
				throw new InvalidOperationException(string.Format("Directory '{0}' does not exist.", installationDirectory));
			}
			return new DirectoryInfo(installationDirectory);
		}

		private static DirectoryInfo CheckGetVisualStudioAddInsDirectory()
		{
			string myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (!Directory.Exists(myDocumentsPath))
			{
				throw new InvalidOperationException(string.Format("My Documents folder at '{0}' was not found.", myDocumentsPath));
			}
			// The Addins subfolder under My Documents is created if it is missing.
			return new DirectoryInfo(myDocumentsPath).CreateSubdirectory(@"Visual Studio 2010\Addins");
		}

		private static bool TryGetVisualStudioEnvironmentDirectory(out DirectoryInfo environmentDirectory)
		{
			// The out value stays null on every false return.
			environmentDirectory = null;
			string environmentDirectoryValue = null;
			try
			{
				// OpenSubKey returns null when the key is absent, and then the value stays null.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS"))
				{
					if (key != null)
					{
						environmentDirectoryValue = key.GetValue("EnvironmentDirectory").ToString();
					}
				}
			}
			catch
			{
				// Any failure while reading the key is reported as not installed instead of
				// propagating.
				return false;
			}

			if (string.IsNullOrEmpty(environmentDirectoryValue))
			{
				return false;
			}

			// A registry value that points to a missing folder also counts as not installed.
			if (!Directory.Exists(environmentDirectoryValue))
			{
				return false;
			}
			environmentDirectory = new DirectoryInfo(environmentDirectoryValue);
			return true;
		}

		/// <summary>
		/// Cleanup is best-effort. A null or empty saved path skips its step, and delete errors are
		/// swallowed so the second step still runs.
		/// </summary>
		private static void Cleanup(System.Collections.IDictionary savedState)
		{
			string destinationPath = (string)savedState[AddInSavePath];
			if (!string.IsNullOrEmpty(destinationPath))
			{
				if (File.Exists(destinationPath))
				{
					try
					{
						File.Delete(destinationPath);
					}
					catch
					{
					}
				}
			}

			string extensionDirectory = (string)savedState[ProductExtensionDirectory];
			if (!string.IsNullOrEmpty(extensionDirectory))
			{
				if (Directory.Exists(extensionDirectory))
				{
					try
					{
						// The recursive delete removes the version subfolders and the copied
						// manifest with the product folder.
						Directory.Delete(extensionDirectory, true);
					}
					catch
					{
					}
				}
			}
		}
	}
}
