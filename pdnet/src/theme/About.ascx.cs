/*
 * A presentational user control with no logic of its own. OnInit registers an empty Page_Load
 * through InitializeComponent, and ASP.NET fills the protected Image fields from controls with
 * matching IDs in the markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace pd.net.theme {
    public class About : pd.net.classes.PDUserControl {
        protected System.Web.UI.WebControls.Image		imgTopLeft;
        protected System.Web.UI.WebControls.Image		imgTopRight;
        protected System.Web.UI.WebControls.Image		imgBodyGradient1;
        protected System.Web.UI.WebControls.Image		Image1;
        protected System.Web.UI.WebControls.Image		Image2;
        protected System.Web.UI.WebControls.Image		Image3;
        protected System.Web.UI.WebControls.Image		Image4;
        protected System.Web.UI.WebControls.Image		Image5;
        protected System.Web.UI.WebControls.Image		imgBodyGradient;
        protected System.Web.UI.WebControls.Image		imgBottomLeft;
        protected System.Web.UI.WebControls.Image		imgSpacer;
        protected System.Web.UI.WebControls.Image		imgBottomRight;

        // Accessors get a strongly typed reference to certain frequently accessed references.
        protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        /// <summary>
        /// This hides the inherited member by casting to the application's global_asax class. The
        /// cast throws if the running application object is of another type.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }

        private void Page_Load(object sender, System.EventArgs e) {
        } // end of function Page_Load

        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
        	// InitializeComponent runs first, so the Load handler is in place before base
        	// initialization and before the later Load event.
        	base.OnInit(e);
        }
        
        /// <summary>
        /// This is the only place Page_Load is attached. Without it the handler would never run.
        /// </summary>
        private void InitializeComponent() {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
