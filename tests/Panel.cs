/*
 * Panel writes a four-service table, picks a free loopback port, runs start.sh with that table and
 * port, waits for its ready line, and kills it on Dispose. Browser is one HttpClient with its own
 * cookie jar that keeps the last response's URL and HTML, so each call works on the page the
 * previous call returned. The panel collection shares one Panel among its test classes, so the
 * table and Users.config carry changes from test to test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

// The panel deployed and served by start.sh on a free loopback port, with a service table the test
// writes; ended by the process id of start.sh.
public class Panel : IDisposable
{
	public readonly string Url;
	public readonly string Site = Path.Combine(Repo.Root, ".run", "site");
	public readonly string Table = Path.GetTempFileName();
	private readonly Process process;

	public Panel()
	{
		// WebApp and Backup run FireDaemon.exe, so they count as wrapped. Only WebApp has Params,
		// which the System.Management stub copies into the registry.
		File.WriteAllText(Table, @"<services>
  <service Name='WebApp' DisplayName='FireDaemon Service:WebApp' Description='Wrapped web application' StartMode='Auto' State='Running' StartName='LocalSystem' ProcessId='1204' PathName='C:\FD\FireDaemon.exe' Params='-port 8000' />
  <service Name='Backup' DisplayName='FireDaemon Service:Backup' Description='d' StartMode='Manual' State='Stopped' StartName='LocalSystem' ProcessId='0' PathName='C:\FD\FireDaemon.exe' />
  <service Name='Spooler' DisplayName='Print Spooler' Description='d' StartMode='Auto' State='Running' StartName='LocalSystem' ProcessId='840' PathName='C:\Windows\spoolsv.exe' />
  <service Name='W32Time' DisplayName='Windows Time' Description='d' StartMode='Manual' State='Stopped' StartName='LocalService' ProcessId='0' PathName='C:\Windows\svchost.exe' />
</services>");
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// Port 0 lets the system choose a free port; the listener is stopped at once so that
		// start.sh can bind the port.
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		process = Repo.Start("bash", "start.sh /AUTHUSER=admin /AUTHPASS=secret /ADMINUSER=Administrator /ADMINPASS=x", "SERVICES_XML", Table, "PORT", port.ToString());
		string line;
		// Reads standard output until the ready line; a null line means start.sh ended before it
		// printed that line.
		while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("The panel is at"))
		{
		}
		if (line == null)
		{
			throw new InvalidOperationException("start.sh failed: " + process.StandardError.ReadToEnd());
		}
	}

	public void Dispose()
	{
		// kill sends SIGTERM to start.sh by process id. The code waits for the exit before
		// deleting the table.
		Process.Start("kill", process.Id.ToString()).WaitForExit();
		process.WaitForExit();
		File.Delete(Table);
	}
}

[CollectionDefinition("panel")]
public class PanelCollection : ICollectionFixture<Panel>
{
}

// A user's browser: one session, its cookies, and the page it shows.
public class Browser
{
	public readonly CookieContainer Cookies = new CookieContainer();
	private readonly HttpClient client;
	private readonly string root;
	public Uri Url;
	public string Html;

	public Browser(Panel panel)
	{
		root = panel.Url;
		client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { Timeout = TimeSpan.FromMinutes(5) };
	}

	private string Send(HttpRequestMessage request)
	{
		// Task.Run keeps the blocking .Result off any synchronization context. RequestUri is the
		// last request's address after redirects, which At then compares.
		HttpResponseMessage response = System.Threading.Tasks.Task.Run(() => client.SendAsync(request)).Result;
		Url = response.RequestMessage.RequestUri;
		Html = response.Content.ReadAsStringAsync().Result;
		// Any status outside 2xx fails the test, with the page as the message.
		Assert.True(response.IsSuccessStatusCode, Html);
		return Html;
	}

	public string Get(string path)
	{
		return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(root), path)));
	}

	// Submits the page's form with its hidden fields and the given ones (a repeated name is sent
	// once per value).
	public string Post(params string[] fields)
	{
		var data = Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
			.Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value)).ToList();
		for (int i = 0; i < fields.Length; i += 2)
		{
			// A given field whose name starts with two underscores replaces the hidden field of
			// that name, as __EVENTTARGET must. Other names are added, so repeated names stay.
			data.RemoveAll(f => f.Key == fields[i] && fields[i].StartsWith("__"));
			data.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		}
		// The action is HTML-decoded and resolved against the current URL, so relative actions
		// also work in the Administrate folder.
		string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
		return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action)) { Content = new FormUrlEncodedContent(data) });
	}

	public string PostBack(string target, string argument)
	{
		return Post("__EVENTTARGET", target, "__EVENTARGUMENT", argument);
	}

	public string Click(string imageButton)
	{
		// An image button posts its click point as name.x and name.y.
		return Post(imageButton + ".x", "1", imageButton + ".y", "1");
	}

	public string SignIn(string user, string password)
	{
		Get("Default.aspx");
		return Post("pdLogin$txtUserEmail", user, "pdLogin$txtPassword", password, "pdLogin$btnLogin", "Sign in");
	}

	public bool At(string path)
	{
		// Compares the path only, so a query string such as ?ServiceName=WebApp is ignored.
		return Url.AbsolutePath == "/" + path;
	}

	// Follows a plain link of the page by its text.
	public string Follow(string text)
	{
		// The link text goes into the pattern unescaped. The href is resolved against the current
		// URL before its path and query go to Get.
		return Get(new Uri(Url, WebUtility.HtmlDecode(Regex.Match(Html, "<a [^>]*href=\"([^\"]*)\"[^>]*>" + text + "</a>").Groups[1].Value)).PathAndQuery.TrimStart('/'));
	}
}
