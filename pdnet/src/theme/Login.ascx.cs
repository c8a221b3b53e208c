/*
 * Compares the typed name and password with each user row of Users.config. On a match it issues a
 * forms cookie that carries the row's roles, stores the row's services and the filtering setting
 * in session, and redirects.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace pd.net.theme {
    /// <summary>
    /// Sign-in: checks the user against Users.config and sets up the session the other controls read.
    /// </summary>
    public class Login : pd.net.classes.PDUserControl {
        protected TextBox		txtUserEmail;
        protected TextBox		txtPassword;
        protected Label			lblMessage;

        protected void btnLogin_Click(object sender, System.EventArgs e) {
            DataSet				ds			= new DataSet();
            ds.ReadXml(Server.MapPath("~/Users.config"));

            foreach(DataRow dr in ds.Tables[0].Rows) {
                // An empty name or password never matches, even a row with empty values. Verify
                // also accepts old SHA1 entries.
                if(txtUserEmail.Text != "" && txtPassword.Text != "" && dr["UserEmail"].ToString() == txtUserEmail.Text && pd.net.classes.PasswordHash.Verify(txtPassword.Text, dr["UserPassword"].ToString())) {
                    // The roles travel in the ticket; Global.asax hands them to the request's user.
                    FormsAuthenticationTicket	ticket	= new FormsAuthenticationTicket(1, txtUserEmail.Text, DateTime.Now, DateTime.Now.AddMinutes(30), false, dr["Roles"].ToString());
                    Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket)));

                    Session["ServicesText"]		= dr["Services"].ToString();
                    // The services are space separated, so "Backup Spooler" becomes two names.
                    Session["Services"]			= dr["Services"].ToString().Split(' ');
                    Session["__Filter"]			= ConfigurationManager.AppSettings["Filtering"] == "enabled";
                    Response.Redirect(FormsAuthentication.GetRedirectUrl(txtUserEmail.Text, false), true);
                }
            }
            // Redirect with true ends the response, so this line is reached only when no row
            // matched.
            lblMessage.Text = "Unknown user name or wrong password.";
        }
    }
}
