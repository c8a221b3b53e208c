/*
 * Finds the repository root and the test build folder, and starts a program with redirected output
 * and extra environment variables. Tests use it to run a built program from the root with their
 * own settings.
 */
using System;
using System.Diagnostics;
using System.IO;

// Where the repository and the built programs are, and how a test runs one of them.
static class Repo
{
	public static readonly string Root = FindRoot();
	public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

	private static string FindRoot()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		// Climbs one parent folder at a time from the test build folder until it finds the folder
		// holding pdnet.sln.
		while (!File.Exists(Path.Combine(dir, "pdnet.sln")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	public static Process Start(string file, string arguments, params string[] environment)
	{
		ProcessStartInfo info = new ProcessStartInfo(file, arguments)
		{
			UseShellExecute = false,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = Root,
		};
		// The environment values come in name-then-value pairs, such as "SERVICES_XML", path, so
		// the count must be even.
		for (int i = 0; i < environment.Length; i += 2)
		{
			info.EnvironmentVariables[environment[i]] = environment[i + 1];
		}
		return Process.Start(info);
	}
}
