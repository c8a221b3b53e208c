// Stand-in for the framework's InstallUtil.exe, which Mono ships without passing parameters:
// InstallUtil /KEY=value ... path/to/assembly.dll (the assembly last)
namespace InstallUtil
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Configuration.Install;
	using System.IO;
	using System.Linq;
	using System.Reflection;

	public static class Program
	{
		/// <summary>
		/// Always installs. Unlike the framework's InstallUtil, no /u option uninstalls; such an
		/// option just becomes a parameter.
		/// </summary>
		public static int Main(string[] args)
		{
			string assemblyPath = Path.GetFullPath(args[args.Length - 1]);
			string[] options = args.Take(args.Length - 1).Concat(new[] { "/assemblypath=" + assemblyPath }).ToArray();
			foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
			{
				RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
				if (!typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
				{
					continue;
				}
				Installer installer = (Installer)Activator.CreateInstance(type);
				installer.Context = new InstallContext(null, options);
				IDictionary state = new Hashtable();
				try
				{
					installer.Install(state);
					installer.Commit(state);
				}
				catch (Exception e)
				{
					installer.Rollback(state);
					Console.Error.WriteLine(e.Message);
					return 1;
				}
				Console.WriteLine(type.FullName + ": installed.");
			}
			return 0;
		}
	}
}
