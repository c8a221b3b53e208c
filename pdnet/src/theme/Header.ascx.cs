using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ServiceProcess;

namespace pd.net.theme {
    /// <summary>
    /// Page header that sets the browser title and signs out a user whose session has expired.
    /// </summary>
    public class Header : System.Web.UI.UserControl {
        protected HtmlGenericControl		cTitle;

        // Accessors get a strongly typed reference to certain frequently accessed references.
        protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }

        public string pageTitle {
            set { cTitle.InnerText = value; }
        }
        
        private void Page_Load(object sender, System.EventArgs e) {
            // A missing ServicesText is taken to mean the session has timed out. Signing out and
            // reloading the same path sends the user back through forms authentication.
            if(Session["ServicesText"] == null) {	// unable to find session vars - assume session has timed out
                FormsAuthentication.SignOut();
                Response.Redirect(HttpContext.Current.Request.Path, true);
            }
            // Once a service has been picked, its display name is added to the title.
            if(Session["__ServiceFriendlyName"] != null) {
                cTitle.InnerText			= "PanelDaemon - " + Session["__ServiceFriendlyName"].ToString();
            } else {
                cTitle.InnerText			= "PanelDaemon";
            }
        } // end of function Page_Load
        
        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
        	base.OnInit(e);
        }
        
        private void InitializeComponent() {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
