// Stands in for the Windows Installer running the setup's custom action: it starts CustomInstaller
// with the parameters the setup passes and keeps the saved state between install and uninstall.
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AssemblyInfoDialog.Installer.Code;

namespace InstallerHost
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length != 3 || Array.IndexOf(new[] { "install", "uninstall", "rollback" }, args[0]) < 0)
			{
				Console.Error.WriteLine("usage: InstallerHost install|uninstall|rollback <Manufacturer> <Product>");
				return 2;
			}

			string assemblyPath = typeof(CustomInstaller).Assembly.Location;
			string stateFile = Path.ChangeExtension(assemblyPath, ".InstallState");
			var installer = new CustomInstaller { Context = new InstallContext() };
			// Mono's InstallContext parses command lines wrongly, so the parameters are set here.
			installer.Context.Parameters["AssemblyPath"] = assemblyPath;
			installer.Context.Parameters["M"] = args[1];
			installer.Context.Parameters["P"] = args[2];

			var formatter = new BinaryFormatter();
			IDictionary savedState;
			if (args[0] == "install")
			{
				savedState = new Hashtable();
				try
				{
					installer.Install(savedState);
				}
				finally
				{
					// A failed install keeps its state too, so that rollback can remove what it made.
					using (FileStream stream = File.Create(stateFile))
					{
						formatter.Serialize(stream, savedState);
					}
				}
			}
			else
			{
				using (FileStream stream = File.OpenRead(stateFile))
				{
					savedState = (IDictionary)formatter.Deserialize(stream);
				}
				if (args[0] == "uninstall")
				{
					installer.Uninstall(savedState);
				}
				else
				{
					installer.Rollback(savedState);
				}
				File.Delete(stateFile);
			}

			foreach (DictionaryEntry entry in savedState)
			{
				Console.WriteLine("{0} = {1}", entry.Key, entry.Value);
			}
			return 0;
		}
	}
}
