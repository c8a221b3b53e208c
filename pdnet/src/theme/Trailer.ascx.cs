using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace pd.net.theme {
    /// <summary>
    /// Trailer control with no logic of its own.
    /// </summary>
    public class theme_Trailer : System.Web.UI.UserControl {
        // Accessors get a strongly typed reference to certain frequently accessed references.
        protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
        

        /// <summary>
        /// Nothing is registered to call this handler, so it never runs.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
        } // end of function Page_Load
    }
}
