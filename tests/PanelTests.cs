/*
 * Exercises the panel's pages over HTTP with one Browser per test on the shared Panel fixture:
 * signing in, listing and sorting the services, viewing one, editing its parameters, and starting
 * or stopping it. The helpers scrape the service grid's HTML with patterns. Grid commands are
 * posted back by a row's index in the list as currently shown, so they depend on the current sort.
 * State changes to services or to the table carry over to later tests, because the fixture is
 * shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The panel's jobs over HTTP, as a user in a browser does them, from the sign-in on.
[Collection("panel")]
public class PanelTests
{
	private readonly Panel panel;
	private readonly Browser browser;

	public PanelTests(Panel panel)
	{
		this.panel = panel;
		browser = new Browser(panel);
	}

	private string[] ListedServices()
	{
		// Captures the word cell just before a cell that starts with an image, one per row, in
		// page order.
		return Regex.Matches(browser.Html, "</td><td>[^<]*</td><td>(\\w+)</td><td><img").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
	}

	private string StateOf(string service)
	{
		// Reads the alt text of the image in the cell after the service's name, which is the state
		// the grid shows.
		return Regex.Match(browser.Html, "<td>" + service + "</td><td><img [^>]*alt=\"(\\w+)\"").Groups[1].Value;
	}

	private string ButtonImage(string button)
	{
		// Returns the src of a toolbar image button, which tells whether the button is shown live
		// or dead.
		return Regex.Match(browser.Html, "name=\"pdBody\\$" + button + "\" [^>]*src=\"([^\"]*)\"").Groups[1].Value;
	}

	private void Select(string service)
	{
		browser.Get("Default.aspx");
		// Loads the list first so that the row index matches the page being posted back.
		browser.PostBack("pdServiceList$gvSvcList", "Select$" + Array.IndexOf(ListedServices(), service));
	}

	// Start, stop or restart through the toolbar: the wait block, then ?now=1, then the result.
	private string Act(string button, string page)
	{
		browser.Click("pdBody$" + button);
		Assert.True(browser.At(page), browser.Url.ToString());
		Assert.Contains("divWait", browser.Html);
		return browser.Follow("Continue");
	}

	[Fact]
	public void SignInAndSignOut()
	{
		browser.Get("Default.aspx");
		Assert.True(browser.At("Login.aspx"));
		browser.SignIn("admin", "secret");
		Assert.True(browser.At("Default.aspx"));
		Assert.Contains("Print Spooler", browser.Html);
		browser.Click("pdBody$ibtnLogOff");
		browser.Get("Default.aspx");
		Assert.True(browser.At("Login.aspx"));
	}

	[Fact]
	public void AWrongPasswordOrAnEmptyFieldIsRefused()
	{
		browser.SignIn("admin", "wrong");
		Assert.True(browser.At("Login.aspx"));
		Assert.Contains("wrong password", browser.Html);
		browser.SignIn("admin", "");
		Assert.True(browser.At("Login.aspx"));
		browser.Get("Default.aspx");
		Assert.True(browser.At("Login.aspx"));
	}

	[Fact]
	public void ASessionThatIsGoneLandsOnTheSignIn()
	{
		browser.SignIn("admin", "secret");
		// Expiring the session cookie drops the session while the forms cookie stays, so the check
		// covers a user whose session alone is gone.
		browser.Cookies.GetCookies(browser.Url)["ASP.NET_SessionId"].Expired = true;
		browser.Get("Default.aspx");
		Assert.True(browser.At("Login.aspx"));
	}

	[Fact]
	public void TheListIsSortedAndSelectSetsTheToolbar()
	{
		browser.SignIn("admin", "secret");
		// The first order matches display-name order (FireDaemon Service:Backup, FireDaemon
		// Service:WebApp, Print Spooler, Windows Time). The first Sort by ServiceName ascends, and
		// a second one on the same column descends.
		Assert.Equal(new[] { "Backup", "WebApp", "Spooler", "W32Time" }, ListedServices());
		Assert.Contains("src=\"theme/images/logo-fd-18x18.gif\"", browser.Html);
		Assert.Contains("src=\"theme/images/state-Stopped.gif\"", browser.Html);
		browser.PostBack("pdServiceList$gvSvcList", "Sort$ServiceName");
		Assert.Equal(new[] { "Backup", "Spooler", "W32Time", "WebApp" }, ListedServices());
		browser.PostBack("pdServiceList$gvSvcList", "Sort$ServiceName");
		Assert.Equal(new[] { "WebApp", "W32Time", "Spooler", "Backup" }, ListedServices());

		Select("W32Time");
		Assert.True(browser.At("Default.aspx"));
		Assert.Contains("PanelDaemon - Windows Time</title>", browser.Html);
		// W32Time is stopped in the table, so the toolbar offers start and shows restart as dead.
		Assert.EndsWith("button_start.gif", ButtonImage("ibtnSvcStopStart"));
		Assert.EndsWith("button_restart_dead.gif", ButtonImage("ibtnSvcRestart"));
	}

	[Fact]
	public void TheAdminSeesTheCountsAndTheServiceLinks()
	{
		browser.SignIn("admin", "secret");
		Assert.Matches("FDServicesRunning\">\\d</span>", browser.Html);
		Assert.Contains("href=\"Administrate/Default.aspx\"", browser.Html);
		Assert.Contains("<a href=\"ViewService.aspx?ServiceName=Backup\">Backup</a>", browser.Html);
		// Only wrapped services get a link to their view page.
		Assert.DoesNotContain("ServiceName=Spooler", browser.Html);
	}

	[Fact]
	public void ViewAServiceAndEditItsParameters()
	{
		browser.SignIn("admin", "secret");
		browser.Get("ViewService.aspx?ServiceName=WebApp");
		Assert.True(browser.At("ViewService.aspx"));
		Assert.Contains("Wrapped web application", browser.Html);
		Assert.Contains("(Process ID: ", browser.Html);
		// A new value on each run, so the check cannot pass on a registry value left by an earlier
		// run.
		string value = "-port " + Guid.NewGuid();
		browser.Post("pdViewService$tbxServiceParams", value, "pdViewService$btnServiceParamsUpdate", "Update");
		Assert.Contains("Parameters updated", browser.Html);
		browser.PostBack("pdViewService$lbReloadCache", "");
		// Without ServiceName, the page shows the service viewed before, now with the saved value.
		browser.Get("ViewService.aspx");
		Assert.Contains("value=\"" + value + "\"", browser.Html);

		Select("Spooler");
		browser.PostBack("pdServiceList$gvSvcList", "View$" + Array.IndexOf(ListedServices(), "Spooler"));
		Assert.True(browser.At("ViewService.aspx"));
		Assert.Contains("Print Spooler", browser.Html);
		// Spooler is not wrapped, so its page has no parameters box.
		Assert.DoesNotContain("tbxServiceParams", browser.Html);
	}

	[Fact]
	public void AServiceThatIsNotInTheTableLeadsBackToTheList()
	{
		browser.SignIn("admin", "secret");
		browser.Get("ViewService.aspx?ServiceName=NoSuchService");
		Assert.True(browser.At("Default.aspx"));

		browser.Get("ViewService.aspx?ServiceName=W32Time");
		string services = File.ReadAllText(panel.Table);
		try
		{
			// Removes W32Time from the table, so that after a cache reload, viewing it leads back
			// to the list. The finally block restores the table and reloads from another service
			// so that later tests see all four.
			File.WriteAllText(panel.Table, Regex.Replace(services, "<service Name=.W32Time.[^>]*/>", ""));
			browser.PostBack("pdViewService$lbReloadCache", "");
			browser.Get("ViewService.aspx");
			Assert.True(browser.At("Default.aspx"));
		}
		finally
		{
			File.WriteAllText(panel.Table, services);
			browser.Get("ViewService.aspx?ServiceName=Spooler");
			browser.PostBack("pdViewService$lbReloadCache", "");
		}
	}

	[Fact]
	public void StartStopAndRestartTheSelectedService()
	{
		browser.SignIn("admin", "secret");
		Select("W32Time");
		Assert.Contains("divSuccess", Act("ibtnSvcStopStart", "StartService.aspx"));
		browser.Follow("Continue");
		Assert.True(browser.At("ViewService.aspx"));
		Assert.Contains(">Running</span>", browser.Html);
		Assert.EndsWith("button_stop.gif", ButtonImage("ibtnSvcStopStart"));

		Assert.Contains("divSuccess", Act("ibtnSvcRestart", "RestartService.aspx"));
		Assert.Contains("divSuccess", Act("ibtnSvcStopStart", "StopService.aspx"));
		browser.Get("Default.aspx");
		Assert.Equal("Stopped", StateOf("W32Time"));
		// Restart on a stopped service stays on its view page, with no wait block.
		browser.Click("pdBody$ibtnSvcRestart");
		Assert.True(browser.At("ViewService.aspx"));

		// Calls the stop page directly on a stopped service; Win32_Service returns a nonzero code,
		// so StopService gives false and the page reports failure.
		browser.Get("StopService.aspx?now=1");
		Assert.Contains("divFailure", browser.Html);
	}

	[Fact]
	public void StartAllAndStopAllTheWrappedServices()
	{
		browser.SignIn("admin", "secret");
		browser.Click("pdBody$ibtnSvcStopAll");
		// Only the two wrapped services, WebApp and Backup, are counted, whatever state Spooler is
		// in.
		Assert.Contains("FDServicesRunning\">0</span>", browser.Html);
		Assert.Contains("FDServicesStopped\">2</span>", browser.Html);
		browser.Click("pdBody$ibtnSvcStartAll");
		Assert.Contains("FDServicesRunning\">2</span>", browser.Html);
		Assert.Contains("FDServicesStopped\">0</span>", browser.Html);
		Assert.Equal("Running", StateOf("Backup"));
	}

	[Fact]
	public void TheFilterShowsTheWrappedServicesOnly()
	{
		browser.SignIn("admin", "secret");
		browser.Click("pdBody$ibtnFilter");
		Assert.Equal(new[] { "Backup", "WebApp" }, ListedServices());
		Assert.EndsWith("button_filter.gif", ButtonImage("ibtnFilter"));
		browser.Click("pdBody$ibtnFilter");
		Assert.Equal(4, ListedServices().Length);
	}

	[Fact]
	public void TheListButtonForgetsTheSelection()
	{
		browser.SignIn("admin", "secret");
		Select("Spooler");
		Assert.Contains("PanelDaemon - Print Spooler</title>", browser.Html);
		browser.Click("pdBody$ibtnSvcList");
		Assert.Contains(">PanelDaemon</title>", browser.Html);
		Assert.EndsWith("button_start_dead.gif", ButtonImage("ibtnSvcStopStart"));
		Assert.DoesNotContain("class=\"selected\"", browser.Html);
	}

	[Fact]
	public void AboutAndRemoteDesktop()
	{
		browser.SignIn("admin", "secret");
		browser.Click("pdBody$ibtnAbout");
		Assert.True(browser.At("About.aspx"));
		Assert.Contains("<h2>About</h2>", browser.Html);
		browser.Click("pdBody$ibtnRDP");
		Assert.True(browser.At("TSWeb/default.htm"));
		Assert.Contains("Remote desktop", browser.Html);
	}
}
