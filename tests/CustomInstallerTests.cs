/*
 * Drives CustomInstaller through install, uninstall and rollback against a temporarily replaced
 * Visual Studio 2010 EnvironmentDirectory registry value. It then checks the add-in file in the
 * user's Documents folder and the extension manifest under that directory. Each step uses a fresh
 * installer but the same saved-state table, as the command-line host does across runs, so
 * Uninstall and Rollback depend only on what Install recorded.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Xml.Linq;
using AssemblyInfoDialog.Installer.Code;
using Microsoft.Win32;
using Xunit;

namespace AssemblyInfoDialog.Tests
{
	public class CustomInstallerTests
	{
		private const string VisualStudioKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS";
		private const string AddInName = "Elvetro.Utils.VisualStudio.AssemblyInfoDialog.addin";

		// The runner shadow-copies assemblies, so Location is not the output folder.
		private static readonly string InstallerPath = new Uri(typeof(CustomInstaller).Assembly.CodeBase).LocalPath;

		// Context is set as examples/InstallerHost sets it.
		private static CustomInstaller CreateInstaller()
		{
			var installer = new CustomInstaller { Context = new InstallContext() };
			installer.Context.Parameters["AssemblyPath"] = InstallerPath;
			installer.Context.Parameters["M"] = "Elvetro";
			installer.Context.Parameters["P"] = "AssemblyInfoDialog";
			return installer;
		}

		/// <summary>
		/// A null value deletes the entry, without failing if it is absent, so restoring a machine
		/// that had no value leaves none rather than storing null.
		/// </summary>
		private static void SetEnvironmentDirectory(RegistryKey key, object directory)
		{
			if (directory == null)
			{
				key.DeleteValue("EnvironmentDirectory", false);
			}
			else
			{
				key.SetValue("EnvironmentDirectory", directory);
			}
		}

		private static void WithEnvironmentDirectory(string directory, Action action)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(VisualStudioKey))
			{
				// The old value is restored in finally, so a failed assertion inside the action
				// does not leave the test directory registered.
				object previous = key.GetValue("EnvironmentDirectory");
				SetEnvironmentDirectory(key, directory);
				try
				{
					action();
				}
				finally
				{
					SetEnvironmentDirectory(key, previous);
				}
			}
		}

		private static string AddInsFile()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2010\Addins", AddInName);
		}

		[Fact]
		public void InstallCopiesBothFilesAndUninstallRemovesThem()
		{
			string environmentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			WithEnvironmentDirectory(environmentDirectory, () =>
			{
				var savedState = new Hashtable();
				CreateInstaller().Install(savedState);

				string outputDirectory = Path.GetDirectoryName(InstallerPath);
				XNamespace ns = "http://schemas.microsoft.com/AutomationExtensibility";
				string assembly = XDocument.Parse(File.ReadAllText(AddInsFile())).Root.Element(ns + "Addin").Element(ns + "Assembly").Value;
				Assert.Equal(Path.Combine(outputDirectory, "Elvetro.Utils.VisualStudio.AssemblyInfoDialog.dll"), assembly);
				// The path is Extensions, then the same names as the M and P parameters, then
				// version 1.0.
				string manifest = Path.Combine(environmentDirectory, @"Extensions\Elvetro\AssemblyInfoDialog\", "1.0", "extension.vsixmanifest");
				Assert.True(File.Exists(manifest));

				CreateInstaller().Uninstall(savedState);

				Assert.False(File.Exists(AddInsFile()));
				Assert.False(File.Exists(manifest));
			});
		}

		[Fact]
		public void RollbackWithoutVisualStudioRemovesTheAddIn()
		{
			WithEnvironmentDirectory(null, () =>
			{
				var savedState = new Hashtable();
				// With no EnvironmentDirectory, Install throws after the add-in file exists and
				// before it records productExtensionDirectory, and Rollback must still remove the
				// add-in from that partial state.
				Assert.Throws<InvalidOperationException>(() => CreateInstaller().Install(savedState));

				Assert.True(File.Exists(AddInsFile()));
				Assert.False(savedState.Contains("productExtensionDirectory"));

				CreateInstaller().Rollback(savedState);

				Assert.False(File.Exists(AddInsFile()));
			});
		}
	}
}
