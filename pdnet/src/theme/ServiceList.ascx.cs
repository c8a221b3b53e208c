using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using pd.net.classes;

namespace pd.net.theme {
    public class ServiceList : PDUserControl {
        protected System.Web.UI.WebControls.Image		imgTopLeft;
        protected System.Web.UI.WebControls.Image		imgTopRight;
        protected System.Web.UI.WebControls.Image		imgBodyGradient;
        protected GridView								gvSvcList;
        protected System.Web.UI.WebControls.Image		imgBottomLeft;
        protected System.Web.UI.WebControls.Image		imgSpacer;
        protected System.Web.UI.WebControls.Image		imgBottomRight;

        //	is used so often, let's shortcut it	
        protected Services		clsSvc			= new Services();
        protected clsServiceStats	clsSvcstat	= new clsServiceStats();

        // Accessors get a strongly typed reference to certain frequently accessed references.
        protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }


        /// <summary>
        /// Service data is shared by every user through the application cache, so one fetch serves
        /// all sessions until the entry expires.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
            //	go retrieve data and save it, or use what's in the cache
            if (System.Web.HttpContext.Current.Cache["ServiceStats"] == null) {
                clsSvcstat		= clsSvc.RetrieveServiceStats();
                // Absolute expiry two minutes from now with no sliding window; reads do not extend
                // the entry's life.
                System.Web.HttpContext.Current.Cache.Insert("ServiceStats", clsSvcstat, null, System.DateTime.Now.AddMinutes(2), System.TimeSpan.Zero);
            } else {
                clsSvcstat		= (clsServiceStats)System.Web.HttpContext.Current.Cache["ServiceStats"] ?? clsSvc.RetrieveServiceStats();
            }

            // The grid is rebound on every load, postbacks included, so it always reflects the
            // cached data and the current session sort and filter.
            BindGrid();
        } // end of function Page_Load



        /// <summary>
        /// Builds a DataView from the cached service table, sorted and filtered by session state,
        /// and binds it to the grid. GetServiceNameFromIndex and GetServiceFriendlyNameFromIndex
        /// repeat the same sort and filter, so a row index only maps to the same service while all
        /// three stay identical.
        /// </summary>
        private void BindGrid() {

            //	assure SortExpression is set
            try {
                // Sort defaults to DisplayName ascending when the session holds no value yet.
                if(Session["__SortExpression"] == null) { Session["__SortExpression"] = "DisplayName"; }
            } catch {
                Session["__SortExpression"] = "DisplayName";
            }

            //	assure SortDirection is set
            try {
                if(Session["__SortDirection"] == null) { Session["__SortDirection"] = "ASC"; }
            } catch {
                Session["__SortDirection"] = "ASC";
            }

            StringBuilder			sbFilter		= new StringBuilder();
            bool					bFilter;

            //	get a usable variables that contains whether to filter or not
            try {
                // The filter flag is created as false on first use; a value that cannot be cast to
                // bool also counts as false.
                if(Session["__Filter"] == null) {
                    Session.Add("__Filter", false);
                    bFilter = false;
                } else {
                    // When the flag is on, only rows whose IsFireDaemon column is true are kept.
                    if((bool)Session["__Filter"] == true) { sbFilter.Append("IsFireDaemon = true"); }
                    bFilter = (bool)Session["__Filter"];
                }
            } catch {
                bFilter = false;
            }

            //	if the services text isn't indicating all services?
            if(Session["ServicesText"].ToString() != "*") {
                if(bFilter == true) {
                    // The name list is joined to the IsFireDaemon clause with AND, or stands alone
                    // when the flag is off.
                    sbFilter.Append(" AND (");
                } else {
                    sbFilter.Append("(");
                }

                bool	bFirst		= true;
                // Names are joined with OR inside one pair of brackets, e.g. {"A","B"} gives
                // (ServiceName = 'A' OR ServiceName = 'B').
                foreach(string ServiceName in (string[])Session["Services"]) {
                    if(bFirst == false) { sbFilter.Append(" OR "); }
                    sbFilter.Append("ServiceName = '");
                    // A single quote is doubled so the name stays inside the filter literal, e.g.
                    // O'Neil becomes 'O''Neil'.
                    sbFilter.Append(ServiceName.Replace("'", "''"));
                    sbFilter.Append("'");
    
                    if(bFirst == true) { bFirst = false; }
                }
                sbFilter.Append(")");
            }

            //	SET THE PROPER LIST ITEM TO SELECTED, IF A SELECTION EXISTS
            if(Session["__SelectedService"] != null && ((ListSelection)Session["__SelectedService"]).FilterIsOn == (bool)Session["__Filter"]) {
                gvSvcList.SelectedIndex = ((ListSelection)Session["__SelectedService"]).ListItem;
            }			

            //	ok, we have set the state and filter info we need, so make a dataview out of these services
            DataView	dv				= new DataView(clsSvcstat.Services);
            // Sort string is column plus direction, e.g. "DisplayName ASC".
            dv.Sort			= Session["__SortExpression"].ToString() + " " + Session["__SortDirection"].ToString();
            dv.RowFilter	= sbFilter.ToString();

            //	...and bind the grid
            gvSvcList.DataSource		= dv;
            gvSvcList.DataBind();

        } // end of function BindGrid



        /// <summary>
        /// Maps a grid row index back to a service name by rebuilding the view exactly as BindGrid
        /// does. An index outside the filtered view throws.
        /// </summary>
        private string GetServiceNameFromIndex(int ItemIndex) {

            //	assure SortExpression is set
            try {
                if(Session["__SortExpression"] == null) { Session["__SortExpression"] = "DisplayName"; }
            } catch {
                Session["__SortExpression"] = "DisplayName";
            }

            //	assure SortDirection is set
            try {
                if(Session["__SortDirection"] == null) { Session["__SortDirection"] = "ASC"; }
            } catch {
                Session["__SortDirection"] = "ASC";
            }

            StringBuilder			sbFilter		= new StringBuilder();
            bool					bFilter;

            //	get a usable variables that contains whether to filter or not
            try {
                if(Session["__Filter"] == null) {
                    Session.Add("__Filter", false);
                    bFilter = false;
                } else {
                    if((bool)Session["__Filter"] == true) { sbFilter.Append("IsFireDaemon = true"); }
                    bFilter = (bool)Session["__Filter"];
                }
            } catch {
                bFilter = false;
            }

            //	if the services text isn't indicating all services?
            if(Session["ServicesText"].ToString() != "*") {
                if(bFilter == true) {
                    sbFilter.Append(" AND (");
                } else {
                    sbFilter.Append("(");
                }

                bool	bFirst		= true;
                foreach(string ServiceName in (string[])Session["Services"]) {
                    if(bFirst == false) { sbFilter.Append(" OR "); }
                    sbFilter.Append("ServiceName = '");
                    sbFilter.Append(ServiceName.Replace("'", "''"));
                    sbFilter.Append("'");
    
                    if(bFirst == true) { bFirst = false; }
                }
                sbFilter.Append(")");
            }

            //	SET THE PROPER LIST ITEM TO SELECTED, IF A SELECTION EXISTS
            if(Session["__SelectedService"] != null && ((ListSelection)Session["__SelectedService"]).FilterIsOn == (bool)Session["__Filter"]) {
                gvSvcList.SelectedIndex = ((ListSelection)Session["__SelectedService"]).ListItem;
            }			

            //	ok, we have set the state and filter info we need, so make a dataview out of these services
            DataView	dv				= new DataView(clsSvcstat.Services);
            dv.Sort			= Session["__SortExpression"].ToString() + " " + Session["__SortDirection"].ToString();
            dv.RowFilter	= sbFilter.ToString();

            //	now that we have sorted and filtered the list... Return the service name
            return dv[ItemIndex]["ServiceName"].ToString();
        } // end of function GetServiceNameFromIndex



        /// <summary>
        /// Same as GetServiceNameFromIndex but returns the DisplayName column.
        /// </summary>
        private string GetServiceFriendlyNameFromIndex(int ItemIndex) {

            //	assure SortExpression is set
            try {
                if(Session["__SortExpression"] == null) { Session["__SortExpression"] = "DisplayName"; }
            } catch {
                Session["__SortExpression"] = "DisplayName";
            }

            //	assure SortDirection is set
            try {
                if(Session["__SortDirection"] == null) { Session["__SortDirection"] = "ASC"; }
            } catch {
                Session["__SortDirection"] = "ASC";
            }

            StringBuilder			sbFilter		= new StringBuilder();
            bool					bFilter;

            //	get a usable variables that contains whether to filter or not
            try {
                if(Session["__Filter"] == null) {
                    Session.Add("__Filter", false);
                    bFilter = false;
                } else {
                    if((bool)Session["__Filter"] == true) { sbFilter.Append("IsFireDaemon = true"); }
                    bFilter = (bool)Session["__Filter"];
                }
            } catch {
                bFilter = false;
            }

            //	if the services text isn't indicating all services?
            if(Session["ServicesText"].ToString() != "*") {
                if(bFilter == true) {
                    sbFilter.Append(" AND (");
                } else {
                    sbFilter.Append("(");
                }

                bool	bFirst		= true;
                foreach(string ServiceName in (string[])Session["Services"]) {
                    if(bFirst == false) { sbFilter.Append(" OR "); }
                    sbFilter.Append("ServiceName = '");
                    sbFilter.Append(ServiceName.Replace("'", "''"));
                    sbFilter.Append("'");
    
                    if(bFirst == true) { bFirst = false; }
                }
                sbFilter.Append(")");
            }

            //	SET THE PROPER LIST ITEM TO SELECTED, IF A SELECTION EXISTS
            if(Session["__SelectedService"] != null && ((ListSelection)Session["__SelectedService"]).FilterIsOn == (bool)Session["__Filter"]) {
                gvSvcList.SelectedIndex = ((ListSelection)Session["__SelectedService"]).ListItem;
            }			

            //	ok, we have set the state and filter info we need, so make a dataview out of these services
            DataView	dv				= new DataView(clsSvcstat.Services);
            dv.Sort			= Session["__SortExpression"].ToString() + " " + Session["__SortDirection"].ToString();
            dv.RowFilter	= sbFilter.ToString();

            //	now that we have sorted and filtered the list... Return the service display name
            return dv[ItemIndex]["DisplayName"].ToString();
        } // end of function GetServiceFriendlyNameFromIndex



        /// <summary>
        /// Rows whose value contains FireDaemon.exe get the FireDaemon icon, all others the generic
        /// service icon. The match is case sensitive.
        /// </summary>
        protected string GetServiceImage(object oInput) {
            string				sServiceName	= oInput.ToString();

            if(sServiceName.IndexOf("FireDaemon.exe") != -1) {
                return "logo-fd-18x18.gif";
            } else {
                return "logo-service-18x18.gif";
            }
            
        } // end of function GetServiceImage



        /// <summary>
        /// A process id of 0 is shown as an empty cell. The value must be a boxed int or the cast
        /// throws.
        /// </summary>
        protected string CleanProcessID(object oProcessID) {
            if((int)oProcessID == 0) {
                return "";
            } else {
                return oProcessID.ToString();
            }
        } // end of function CleanProcessID



        protected void gvSvcList_RowCommand(object sender, GridViewCommandEventArgs e) {
            if(e.CommandName == "Select") {
                ListSelection		lsTmp		= new ListSelection();
                lsTmp.FilterIsOn				= (bool)Session["__Filter"];
                lsTmp.ListItem					= Convert.ToInt32(e.CommandArgument);
                // The grid's data key for the row holds the service state as text that parses to
                // true or false.
                lsTmp.ServiceStatus				= bool.Parse(gvSvcList.DataKeys[Convert.ToInt32(e.CommandArgument)].Value.ToString());
                Session["__SelectedService"]	= lsTmp;
                // Session.Add replaces any existing value under the same key, so repeated
                // selections overwrite the previous name.
                Session.Add("__ServiceName", GetServiceNameFromIndex(Convert.ToInt32(e.CommandArgument)));
                Session.Add("__ServiceFriendlyName", GetServiceFriendlyNameFromIndex(Convert.ToInt32(e.CommandArgument)));

                //	which REDIRECT do they want?
                RedirectToClientDefaultPage();
            }

            if(e.CommandName == "View") {
                Session.Add("__ServiceName", GetServiceNameFromIndex(Convert.ToInt32(e.CommandArgument)));
                Session.Add("__ServiceFriendlyName", GetServiceFriendlyNameFromIndex(Convert.ToInt32(e.CommandArgument)));

                ListSelection		lsTmp		= new ListSelection();
                lsTmp.FilterIsOn				= (bool)Session["__Filter"];
                lsTmp.ListItem					= Convert.ToInt32(e.CommandArgument);
                lsTmp.ServiceStatus				= bool.Parse(gvSvcList.DataKeys[Convert.ToInt32(e.CommandArgument)].Value.ToString());
                Session["__SelectedService"]	= lsTmp;

                // The true argument ends the response here, so nothing after the redirect runs.
                Response.Redirect("~/ViewService.aspx", true);
            }

        } // end of subroutine gvSvcList_RowCommand



        /// <summary>
        /// Clicking the same column again flips between ASC and DESC; clicking a new column starts
        /// at ASC.
        /// </summary>
        protected void gvSvcList_Sorting(object sender, GridViewSortEventArgs e) {

            //	if we came from the same place as last time
            if(Session["__SortExpression"].ToString() == e.SortExpression) {

                //	then switch up/down (or) down/up
                if(Session["__SortDirection"].ToString() == "ASC") {
                    Session["__SortDirection"]  = "DESC";
                } else {
                    Session["__SortDirection"]  = "ASC";
                }
            } else { // otherwise start things off anew
                Session["__SortExpression"]		= e.SortExpression;
                Session["__SortDirection"]		= "ASC";
            }

            BindGrid();
        } // end of subroutine gvSvcList_Sorting



        /// <summary>
        /// Each row's link stores its own row index as the command argument, which RowCommand maps
        /// back to a service.
        /// </summary>
        protected void gvSvcList_RowCreated(object sender, GridViewRowEventArgs e) {
            //  If this is a data row.
            if(e.Row.RowType == DataControlRowType.DataRow) {
                LinkButton	lbSelect		= (LinkButton)e.Row.Cells[6].Controls[0];
                lbSelect.CommandArgument	= System.Convert.ToString(e.Row.RowIndex);

                LinkButton	lbView			= (LinkButton)e.Row.Cells[6].Controls[0];
                lbView.CommandArgument		= System.Convert.ToString(e.Row.RowIndex);
            }
        } // end of subroutine gvSvcList_RowCreated



        /// <summary>
        /// Builds the state icon file name from the state value, e.g. state 4 gives state-4.gif.
        /// </summary>
        protected string MakeUrl(object oState) {
            return GetImageUrl("state-" + oState.ToString() + ".gif");
        }
    }
}
