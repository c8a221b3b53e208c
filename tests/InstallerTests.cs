/*
 * Runs InstallUtil.exe under mono against InstallerLibrary.dll in a fresh temporary folder that
 * holds copies of the repository's web.config and Users.config. The tests check what the installer
 * writes into those files and what it leaves unchanged on failure. xUnit builds a new instance for
 * each test, so every test starts from unmodified templates, and Dispose deletes the folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Security;
using pd.net.classes;
using Xunit;

// Through the InstallUtil stand-in as start.sh runs it, on copies of the repo's two templates.
public class InstallerTests : IDisposable
{
	private readonly string site = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
	private string error;

	public InstallerTests()
	{
		Directory.CreateDirectory(site);
		foreach (string file in new[] { "web.config", "Users.config" })
		{
			File.Copy(Path.Combine(Repo.Root, "pdnet", "src", file), Path.Combine(site, file));
		}
		foreach (string file in new[] { "InstallerLibrary.dll", "Stubs.ConfigurationInstall.dll" })
		{
			File.Copy(Path.Combine(Repo.Bin, file), Path.Combine(site, file));
		}
	}

	public void Dispose()
	{
		Directory.Delete(site, true);
	}

	private int Install(string options)
	{
		// The assembly path goes last because InstallUtil.exe takes its final argument as the
		// assembly.
		using (var process = Repo.Start("mono", "\"" + Path.Combine(Repo.Bin, "InstallUtil.exe") + "\" " + options + " \"" + Path.Combine(site, "InstallerLibrary.dll") + "\"", "MONO_IOMAP", "all"))
		{
			// Reading standard error to its end before WaitForExit keeps a full pipe from blocking
			// the child. The text is kept for the tests that check the failure message.
			error = process.StandardError.ReadToEnd();
			process.WaitForExit();
			return process.ExitCode;
		}
	}

	private string Read(string file)
	{
		return File.ReadAllText(Path.Combine(site, file));
	}

	[Fact]
	public void AFullRunFillsBothFiles()
	{
		// Each value is quoted with spaces around it. The checks show that the names and the admin
		// password are stored trimmed, while the sign-in password keeps its spaces, as Verify with
		// " pass " passes and with "pass" fails.
		Assert.Equal(0, Install("\"/AUTHUSER= admin \" \"/AUTHPASS= pass \" \"/ADMINUSER= Administrator \" \"/ADMINPASS= secret \" /FILTERING=1"));
		string web = Read("web.config");
		Assert.Contains("userName=\"Administrator\" password=\"secret\"", web);
		Assert.Contains("value=\"enabled\"", web);
		string users = Read("Users.config");
		Assert.Contains("<UserEmail>admin</UserEmail>", users);
		string stored = Regex.Match(users, "<UserPassword>([^<]*)</UserPassword>").Groups[1].Value;
		Assert.NotEqual(FormsAuthentication.HashPasswordForStoringInConfigFile(" pass ", "SHA1"), stored);
		Assert.True(PasswordHash.Verify(" pass ", stored));
		Assert.False(PasswordHash.Verify("pass", stored));
	}

	[Fact]
	public void FilteringIsEnabledByOneOnly()
	{
		// A FILTERING value other than 1, or none at all, leaves filtering disabled. The template
		// is copied back between the two runs so the second run starts clean.
		Assert.Equal(0, Install("/AUTHUSER=a /AUTHPASS=b /ADMINUSER=c /ADMINPASS=d /FILTERING=yes"));
		Assert.Contains("value=\"disabled\"", Read("web.config"));
		File.Copy(Path.Combine(Repo.Root, "pdnet", "src", "web.config"), Path.Combine(site, "web.config"), true);
		Assert.Equal(0, Install("/AUTHUSER=a /AUTHPASS=b /ADMINUSER=c /ADMINPASS=d"));
		Assert.Contains("value=\"disabled\"", Read("web.config"));
	}

	[Fact]
	public void AMissingParameterFailsAndChangesNothing()
	{
		string web = Read("web.config"), users = Read("Users.config");
		// ADMINUSER is left out here.
		Assert.NotEqual(0, Install("/AUTHUSER=a /AUTHPASS=b /ADMINPASS=d"));
		Assert.Contains("You must enter the system's administrator account!", error);
		Assert.Equal(web, Read("web.config"));
		Assert.Equal(users, Read("Users.config"));
	}

	[Fact]
	public void AMissingUsersConfigFailsBeforeWebConfigChanges()
	{
		string web = Read("web.config");
		File.Delete(Path.Combine(site, "Users.config"));
		Assert.NotEqual(0, Install("/AUTHUSER=a /AUTHPASS=b /ADMINUSER=c /ADMINPASS=d"));
		Assert.Contains("Could not find your users.config file", error);
		Assert.Equal(web, Read("web.config"));
	}
}
