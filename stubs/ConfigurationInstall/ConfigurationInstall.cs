// Stand-in for the framework's System.Configuration.Install, whose Mono build raises no install
// events and misreads /KEY=value arguments. Only what InstallPanelDaemon and stubs/InstallUtil call.
namespace System.Configuration.Install
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;

	public delegate void InstallEventHandler(object sender, InstallEventArgs e);

	public class InstallEventArgs : EventArgs
	{
		public InstallEventArgs(IDictionary savedState)
		{
			SavedState = savedState;
		}

		public IDictionary SavedState { get; private set; }
	}

	public class InstallException : SystemException
	{
		public InstallException(string message) : base(message)
		{
		}
	}

	public class InstallContext
	{
		// Parameters from /KEY=value (or -KEY=value) arguments: keys case-insensitive, values as given.
		public InstallContext(string logFilePath, string[] commandLine)
		{
			Parameters = new StringDictionary();
			foreach (string arg in commandLine)
			{
				string option = arg.TrimStart('/', '-');
				int equals = option.IndexOf('=');
				if (equals == -1)
				{
					Parameters[option] = "";
				}
				else
				{
					Parameters[option.Substring(0, equals)] = option.Substring(equals + 1);
				}
			}
		}

		public StringDictionary Parameters { get; private set; }
	}

	public class Installer : Component
	{
		public InstallContext Context { get; set; }

		public event InstallEventHandler AfterInstall;
		public event InstallEventHandler AfterRollback;

		/// <summary>
		/// Raises only AfterInstall here. The framework's Installer also raises BeforeInstall and
		/// runs each installer in its Installers collection.
		/// </summary>
		public virtual void Install(IDictionary stateSaver)
		{
			if (AfterInstall != null)
			{
				AfterInstall(this, new InstallEventArgs(stateSaver));
			}
		}

		/// <summary>
		/// Does nothing here, while the framework's Commit raises Committing and Committed.
		/// </summary>
		public virtual void Commit(IDictionary savedState)
		{
		}

		public virtual void Rollback(IDictionary savedState)
		{
			if (AfterRollback != null)
			{
				AfterRollback(this, new InstallEventArgs(savedState));
			}
		}
	}
}
