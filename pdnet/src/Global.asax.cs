namespace ASP
{
	using System;
	using System.Security.Principal;
	using System.Web;
	using System.Web.Security;

	/// <summary>
	/// The panel's application: gives the signed-in user the roles that the sign-in put in the
	/// forms ticket.
	/// </summary>
	public class global_asax : HttpApplication
	{
		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
			if (Context.User != null && Context.User.Identity is FormsIdentity)
			{
				FormsIdentity identity = (FormsIdentity)Context.User.Identity;
				Context.User = new GenericPrincipal(identity, identity.Ticket.UserData.Split(' '));
			}
		}
	}
}
