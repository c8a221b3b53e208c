/*
 * Stops the service picked in the service list, over two requests. Without the "now" query key
 * only the wait panel is shown. With it, Services.StopService is called for
 * Session["__ServiceName"], and the success or failure panel is displayed. On success the
 * "ServiceStats" cache entry is rebuilt and the session's ListSelection is flagged as stopped. A
 * request carrying "done" goes straight back to ViewService.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.ServiceProcess;
using System.Web.Caching;
using pd.net.classes;

namespace pd.net.theme {
    public class StopService : pd.net.classes.PDUserControl {
        protected System.Web.UI.WebControls.Image		imgTopLeft;
        protected System.Web.UI.WebControls.Image		imgTopRight;
        protected System.Web.UI.WebControls.Image		imgBodyGradient;
        protected HtmlGenericControl					divWait;
        protected HtmlGenericControl					divSuccess;
        protected HtmlGenericControl					divFailure;
        protected System.Web.UI.WebControls.Image		imgBottomLeft;
        protected System.Web.UI.WebControls.Image		imgSpacer;
        protected System.Web.UI.WebControls.Image		imgBottomRight;

        // Accessors get a strongly typed reference to certain frequently accessed references.
        protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
        

        private void Page_Load(object sender, System.EventArgs e) {
            // Redirect with true ends processing immediately. This guard must stay ahead of the
            // "now" branch so a reload does not stop the service again.
            if(Request.QueryString["done"] != null) {	// this is a refresh
                Response.Redirect("ViewService.aspx", true);
            }

            if(Request.QueryString["now"] == null) {
                divWait.Visible			= true;
                divSuccess.Visible		= false;
                divFailure.Visible		= false;
            } else {
                Services			clsSvc		= new Services();

                divWait.Visible			= false;

                // If Session["__ServiceName"] is missing, ToString on null throws before
                // StopService runs.
                if(clsSvc.StopService(Session["__ServiceName"].ToString()) == true) {
                    divSuccess.Visible		= true;
                    divFailure.Visible		= false;

                    clsServiceStats		clsSvcstat	= clsSvc.RetrieveServiceStats();
                    // The fresh stats replace the cached copy so the service list reflects the
                    // stop right away. They expire 2 minutes from now with no sliding window.
                    HttpContext.Current.Cache.Remove("ServiceStats");
                    HttpContext.Current.Cache.Insert("ServiceStats", clsSvcstat, null, System.DateTime.Now.AddMinutes(2), System.TimeSpan.Zero);
                    ListSelection		lsTmp			= (ListSelection)Session["__SelectedService"];
                    // The selection is read into lsTmp before the key is removed. After the change
                    // it is stored back under the same key.
                    Session.Remove("__SelectedService");

                    // Stop records false, while Start and Restart record true.
                    lsTmp.ServiceStatus					= false;
                    Session["__SelectedService"]		= lsTmp;
                } else {
                    divSuccess.Visible		= false;
                    divFailure.Visible		= true;
                }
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
