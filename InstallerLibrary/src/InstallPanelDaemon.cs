using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace InstallerLibrary
{
	[RunInstaller(true)]
	public class InstallPanelDaemon : Installer
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AfterRollback += new InstallEventHandler(this.InstallPanelDaemon_AfterRollback);
			this.AfterInstall += new InstallEventHandler(this.InstallPanelDaemon_AfterInstall);
		}
		#endregion

		public InstallPanelDaemon()
		{
			InitializeComponent();
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install (stateSaver);
		}

		public override void Commit(IDictionary savedState)
		{
			base.Commit (savedState);
		}

	
		private void InstallPanelDaemon_AfterInstall(object sender, InstallEventArgs e)
		{
			// Only a missing parameter is rejected. An empty value passes.
			if ( Context.Parameters["AUTHUSER"] == null ) {
				throw new InstallException("You must specify an Administrative User Name!");
			}

			if ( Context.Parameters["AUTHPASS"] == null ) {
				throw new InstallException("You must specify an Administrative Password!");
			}

			if ( Context.Parameters["ADMINUSER"] == null ) {
				throw new InstallException("You must enter the system's administrator account!");
			}

			if ( Context.Parameters["ADMINPASS"] == null ) {
				throw new InstallException("You must enter the system's administrator password!");
			}

			string filtering = "disabled";
			// Only the exact value "1" enables filtering. A missing or any other value leaves it
			// disabled.
			if ( Context.Parameters["FILTERING"] != null && Context.Parameters["FILTERING"] == "1" ) {
				filtering = "enabled";
			}

			//Get the directory of the executable file.
			string WEB_DIR = Path.GetDirectoryName(Context.Parameters["assemblypath"]);

			// Both files are checked before either is rewritten, so a missing users.config stops
			// the step before web.config changes.
			if ( ! File.Exists( WEB_DIR + "\\web.config" ) ) { 
				throw new InstallException( "Could not find your web.config file in " + WEB_DIR + ", please verify your installer" );
			}

			if ( ! File.Exists( WEB_DIR + "\\Users.config" ) ) { 
				throw new InstallException( "Could not find your users.config file in " + WEB_DIR + ", please verify your installer" );
			}

			// open the file and read the contents. Rewrite the file to the filesystem.
			// This replaces any {x} elements with values provided by the installer
			StreamReader strReader = new StreamReader(WEB_DIR + "\\web.config");
			string configtxt = strReader.ReadToEnd();
			strReader.Close();

			strReader = new StreamReader(WEB_DIR + "\\Users.config");
			string usertxt = strReader.ReadToEnd();
			strReader.Close();

			// \/ do NOT format anything on the following lines!!!
			StreamWriter strWriter = new StreamWriter(WEB_DIR + "\\web.config");
			// The whole web.config text is the format string: {0} becomes the admin user, {1} the
			// admin password and {2} the filtering value. Any other literal brace in the file must
			// be doubled, or String.Format throws.
			strWriter.Write(String.Format(configtxt, Context.Parameters["ADMINUSER"].ToString().Trim() ,Context.Parameters["ADMINPASS"].ToString().Trim(), filtering ));
			strWriter.Flush();
			strWriter.Close();
            // /\ do NOT format anything on the above lines!!!

			strWriter = new StreamWriter(WEB_DIR + "\\Users.config");
			// In users.config, {0} becomes the trimmed login user and {1} the salted hash of the
			// login password, which is hashed as given and not trimmed.
			strWriter.Write(String.Format(usertxt, Context.Parameters["AUTHUSER"].ToString().Trim() , pd.net.classes.PasswordHash.Hash(Context.Parameters["AUTHPASS"]) ));
			strWriter.Flush();
			strWriter.Close();

		}

		private void InstallPanelDaemon_AfterRollback(object sender, InstallEventArgs e)
		{
		}
	}
}
