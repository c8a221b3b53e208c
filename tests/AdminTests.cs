/*
 * Drives user administration through a signed-in admin Browser on the shared Panel fixture,
 * adding, listing, editing and deleting users in Users.config. Each change is checked by signing
 * in as that user in a fresh Browser. All tests share one site and one Users.config, so added
 * users remain for later tests, and each test uses its own user name. Grid commands are posted
 * back by a row's position in the user list as the page shows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Security;
using Xunit;

// User administration over HTTP, from the admin's sign-in on.
[Collection("panel")]
public class AdminTests
{
	private readonly Panel panel;
	private readonly Browser admin;

	public AdminTests(Panel panel)
	{
		this.panel = panel;
		admin = new Browser(panel);
		// xUnit builds a new instance for each test, so this sign-in runs once per test, with the
		// credentials that Panel gave start.sh.
		admin.SignIn("admin", "secret");
	}

	private string[] Users()
	{
		admin.Get("Administrate/Default.aspx");
		// Takes the first cell of each table row, the user name, in page order. That order gives
		// the index the grid commands use.
		return Regex.Matches(admin.Html, "<tr>\\s*<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
	}

	private void Open(string command, string user)
	{
		// A grid command argument is "command$rowIndex"; a user who is not listed gives index -1.
		admin.PostBack("pdUserList$gvSvcList", command + "$" + Array.IndexOf(Users(), user));
	}

	private void AddUser(string user, string password, string repeat, params string[] services)
	{
		admin.Get("Administrate/AddUser.aspx");
		var fields = new System.Collections.Generic.List<string> { "pdAddUser$txtUserEmail", user, "pdAddUser$txtPassword", password,
			"pdAddUser$txtPasswordRpt", repeat, "pdAddUser$cbUser", "on", "pdAddUser$rbServices", "chosen", "pdAddUser$btnAdd", "Add" };
		// The radio button's postback comes before the final post, so the final post carries the
		// hidden fields of the page that this postback returned.
		admin.PostBack("pdAddUser$rbServices$1", "");
		foreach (string service in services)
		{
			// A list box with several picks sends its name once per value, which Browser.Post
			// allows.
			fields.AddRange(new[] { "pdAddUser$lbServices", service });
		}
		admin.Post(fields.ToArray());
	}

	// Whether Users.config holds the plain SHA1 of the password.
	private bool StoredAsSha1(string password)
	{
		return File.ReadAllText(Path.Combine(panel.Site, "Users.config")).Contains(FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1"));
	}

	private Browser SignIn(string user, string password)
	{
		Browser browser = new Browser(panel);
		browser.SignIn(user, password);
		return browser;
	}

	[Fact]
	public void TheUserListIsSortedByUserEmail()
	{
		AddUser("zoe", "pass1", "pass1", "Spooler");
		AddUser("ann", "pass1", "pass1", "Spooler");
		admin.Get("Default.aspx");
		admin.Follow("Users");
		Assert.True(admin.At("Administrate/Default.aspx"));
		string[] users = Users();
		// The list must equal itself sorted by ordinal order, so zoe, though added before ann,
		// must come after it.
		Assert.Equal(users.OrderBy(u => u, StringComparer.Ordinal), users);
		Assert.Contains("zoe", users);
	}

	[Fact]
	public void AnAddedUserSignsInAndSeesOnlyItsServices()
	{
		AddUser("carl", "pw1234", "pw1234", "Spooler", "Backup");
		Assert.True(admin.At("Administrate/Default.aspx"));
		// The services cell shows Backup before Spooler, although they were posted in the other
		// order.
		Assert.Contains("<td>carl</td><td>User</td><td>Backup Spooler</td>", admin.Html);
		Assert.False(StoredAsSha1("pw1234"));
		Browser carl = SignIn("carl", "pw1234");
		Assert.True(carl.At("Default.aspx"));
		Assert.Equal(new[] { "Backup", "Spooler" }, Regex.Matches(carl.Html, "</td><td>(\\w+)</td><td><img").Cast<Match>().Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void AUserWithoutTheAdminRoleSeesNoCountsAndNoAdministration()
	{
		AddUser("finn", "pw1234", "pw1234", "Spooler");
		Browser finn = SignIn("finn", "pw1234");
		Assert.True(finn.At("Default.aspx"));
		Assert.DoesNotContain("FDServicesRunning", finn.Html);
		finn.Get("Administrate/Default.aspx");
		// A user without the admin role is sent to the sign-in page instead of the administration
		// list.
		Assert.True(finn.At("Login.aspx"));
	}

	[Fact]
	public void AnAddWhoseRepeatDiffersChangesNothing()
	{
		string users = File.ReadAllText(Path.Combine(panel.Site, "Users.config"));
		AddUser("gus", "pw1234", "pw9999", "Spooler");
		Assert.True(admin.At("Administrate/AddUser.aspx"));
		Assert.Contains("The passwords differ.", admin.Html);
		// The whole file is compared, so any write, even a rewrite with the same content in
		// another layout, fails this test.
		Assert.Equal(users, File.ReadAllText(Path.Combine(panel.Site, "Users.config")));
	}

	[Fact]
	public void EditAUserKeepingOrChangingThePassword()
	{
		AddUser("dora", "first1", "first1", "WebApp");
		Open("Edit", "dora");
		Assert.True(admin.At("Administrate/EditUser.aspx"));
		Assert.Contains("name=\"pdEditUser$cbUser\" checked=\"checked\"", admin.Html);
		Assert.DoesNotContain("name=\"pdEditUser$cbAdmin\" checked", admin.Html);
		Assert.Contains("value=\"chosen\" checked=\"checked\"", admin.Html);
		Assert.Contains("<option selected=\"selected\" value=\"WebApp\">", admin.Html);

		admin.Post("pdEditUser$txtUserEmail", "dora", "pdEditUser$cbUser", "on", "pdEditUser$rbServices", "chosen",
			"pdEditUser$lbServices", "W32Time", "pdEditUser$btnAdd", "Save");
		Assert.Contains("divSuccess", admin.Html);
		Users();
		Assert.Contains("<td>dora</td><td>User</td><td>W32Time</td>", admin.Html);
		// Saving without password fields keeps the old password.
		Assert.True(SignIn("dora", "first1").At("Default.aspx"));

		Open("Edit", "dora");
		admin.Post("pdEditUser$txtUserEmail", "dora", "pdEditUser$txtPassword", "new1", "pdEditUser$txtPasswordRpt", "new1",
			"pdEditUser$cbUser", "on", "pdEditUser$rbServices", "chosen", "pdEditUser$lbServices", "W32Time", "pdEditUser$btnAdd", "Save");
		Assert.True(SignIn("dora", "first1").At("Login.aspx"));
		Assert.True(SignIn("dora", "new1").At("Default.aspx"));
		Assert.False(StoredAsSha1("new1"));
	}

	[Fact]
	public void EditOrDeleteWithNoUserPickedLeadsBackToTheList()
	{
		admin.Get("Administrate/EditUser.aspx");
		Assert.True(admin.At("Administrate/Default.aspx"));
		admin.Get("Administrate/DeleteUser.aspx");
		Assert.True(admin.At("Administrate/Default.aspx"));
	}

	[Fact]
	public void AUserStoredWithTheFormerSha1HashStillSignsIn()
	{
		string file = Path.Combine(panel.Site, "Users.config");
		// Inserts a row whose password is a bare SHA1 digest. Having no colons, it splits into one
		// part, so Verify takes its SHA1 branch.
		File.WriteAllText(file, File.ReadAllText(file).Replace("</NewDataSet>", "<User><UserEmail>ivy</UserEmail><UserPassword>"
			+ FormsAuthentication.HashPasswordForStoringInConfigFile("old123", "SHA1") + "</UserPassword><Roles>User</Roles><Services>*</Services></User></NewDataSet>"));
		Assert.True(SignIn("ivy", "old123").At("Default.aspx"));
		Assert.True(SignIn("ivy", "old1234").At("Login.aspx"));
	}

	[Fact]
	public void AddWritesTheUsersConfigOfTheAdministrateFolderWhenTheRootHasNone()
	{
		string root = Path.Combine(panel.Site, "Users.config"), other = Path.Combine(panel.Site, "Administrate", "Users.config");
		// Leaves only the Administrate copy. The finally block moves it back so later tests find
		// the root file again.
		File.Move(root, other);
		try
		{
			AddUser("hal", "pw1234", "pw1234", "Spooler");
			Assert.True(admin.At("Administrate/Default.aspx"));
			Assert.Contains("<UserEmail>hal</UserEmail>", File.ReadAllText(other));
		}
		finally
		{
			File.Move(other, root);
		}
	}

	[Fact]
	public void DeleteAUserOrCancel()
	{
		AddUser("eve", "pw1234", "pw1234", "Spooler");
		Open("Delete", "eve");
		Assert.True(admin.At("Administrate/DeleteUser.aspx"));
		Assert.Contains(">eve</span>", admin.Html);
		admin.Post("pdDeleteUser$btnCancel", "Cancel");
		Assert.True(admin.At("Administrate/Default.aspx"));
		Assert.Contains("eve", Users());

		Open("Delete", "eve");
		admin.Post("pdDeleteUser$btnOk", "OK");
		Assert.Contains("divSuccess", admin.Html);
		Assert.DoesNotContain("eve", Users());
		Assert.True(SignIn("eve", "pw1234").At("Login.aspx"));
	}
}
