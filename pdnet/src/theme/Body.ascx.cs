/*
 * Builds a page header control with a toolbar of image buttons and a bound list of services. Each
 * load takes service statistics from the application cache, refilling it on a miss with an
 * absolute two-minute expiry. It then sets toolbar images from session state for the selected
 * service and the filter flag, and binds a repeater to the services this user may see. Click
 * handlers either redirect to per-service action pages or start or stop services in bulk, re-cache
 * fresh statistics and redirect. Load runs before click events, so every handler works on the
 * snapshot that Page_Load put in clsSvcstat.
 */
using System.Web;
using System.Web.SessionState;
using System;
using System.ComponentModel;
using System.Data;
using System.Web.Profile;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using pd.net.classes;

namespace pd.net.theme
{
  public class Body : PDUserControl
  {
    protected bool bEnableStopStart = false;
    protected bool bEnableRestart = false;

    protected System.Web.UI.WebControls.Image imgLogoarea;
    protected System.Web.UI.WebControls.Image divider1;
    protected System.Web.UI.WebControls.Image topbackground;
    protected System.Web.UI.WebControls.ImageButton ibtnSvcList;
    protected System.Web.UI.WebControls.Image divider2;
    protected System.Web.UI.WebControls.ImageButton ibtnSvcStopStart;
    protected System.Web.UI.WebControls.ImageButton ibtnSvcRestart;
    protected System.Web.UI.WebControls.Image divider3;
    protected System.Web.UI.WebControls.ImageButton ibtnSvcStartAll;
    protected System.Web.UI.WebControls.ImageButton ibtnSvcStopAll;
    protected System.Web.UI.WebControls.Image divider4;
    protected System.Web.UI.WebControls.ImageButton ibtnFilter;
    protected System.Web.UI.WebControls.Image divider5;
    protected System.Web.UI.WebControls.ImageButton ibtnLogOff;
    protected System.Web.UI.WebControls.Image divider6;
    protected System.Web.UI.WebControls.ImageButton ibtnAbout;
    protected System.Web.UI.WebControls.ImageButton ibtnRDP;
    protected System.Web.UI.WebControls.Image divider7;
    protected System.Web.UI.WebControls.Repeater rptSvcs;
    protected System.Web.UI.WebControls.Label FDServicesRunning;
    protected System.Web.UI.WebControls.Label ServicesRunning;
    protected System.Web.UI.WebControls.Label FDServicesStopped;
    protected System.Web.UI.WebControls.Label ServicesStopped;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divServiceInfo;

    /// <summary>
    /// Reads and writes bEnableStopStart; nothing else in this class reads it.
    /// </summary>
    protected bool ShowStart
    {
      set
      {
        bEnableStopStart = value;
      }
      get
      {
        return bEnableStopStart;
      }
    }
    /// <summary>
    /// Shared by Page_Load and the bulk handlers; clsSvcstat's initial instance is replaced on
    /// every load by the cached or freshly retrieved statistics.
    /// </summary>
    protected Services clsSvc = new Services();
    protected clsServiceStats clsSvcstat = new clsServiceStats();

    /// <summary>
    /// Typed views over the current context, cast on each access.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
    protected global::ASP.global_asax ApplicationInstance { get { return (global::ASP.global_asax)this.Context.ApplicationInstance; } }

    /// <summary>
    /// Handlers are wired before base.OnInit, so Page_Load is attached before the Load event fires
    /// and the clicks before postback events are raised.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }
    /// <summary>
    /// Returns an empty string here; subclasses may override it.
    /// </summary>
    virtual protected string sBaseURL()
    {
      return "";
    }
    /// <summary>
    /// Linear scan with ordinal, case-sensitive string equality; a null array throws when the
    /// foreach starts.
    /// </summary>
    protected bool IsInArray(string item, string[] array)
    {
      foreach (string sVal in array)
      {
        if (sVal == item)
        {
          return true;
        }
      }
      return false;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      // The cache entry has an absolute expiry and no sliding window, so statistics are at most
      // about two minutes old unless a bulk action refreshes them.
      if (Context.Cache["ServiceStats"] == null)
      {
        clsSvcstat = clsSvc.RetrieveServiceStats();

        Context.Cache.Insert("ServiceStats", clsSvcstat, null,
        DateTime.Now.AddMinutes(2), TimeSpan.Zero);

      }
      else
      {
        // If the entry expired between the check and this read, the fallback retrieves fresh stats
        // but does not put them back in the cache.
        clsSvcstat = (clsServiceStats)Context.Cache["ServiceStats"] ?? clsSvc.RetrieveServiceStats();
      }

      // Only users in the Admin role see the running and stopped counters panel.
      if (HttpContext.Current.User.IsInRole("Admin"))
      {
        divServiceInfo.Visible = true;
        Trace.Write("PD Debug", "Showing Service Stats.");
      }
      else
      {
        divServiceInfo.Visible = false;
        Trace.Write("PD Debug", "Hiding Service Stats - not admin user.");
      }

      ibtnSvcList.ImageUrl = GetImageUrl("button_list.gif");
      ibtnAbout.ImageUrl = GetImageUrl("button_about.gif");
      ibtnLogOff.ImageUrl = GetImageUrl("button_logoff.gif");
      ibtnSvcStartAll.ImageUrl = GetImageUrl("button_startall.gif");
      ibtnSvcStopAll.ImageUrl = GetImageUrl("button_stopall.gif");

      // The selected-service session object drives the stop/start and restart images: no selection
      // shows both as dead, a running service shows restart and stop, and a stopped one shows dead
      // restart and start.
      if (Session["__SelectedService"] == null)
      {
        // Nothing selected
        ibtnSvcRestart.ImageUrl = GetImageUrl("button_restart_dead.gif");
        ibtnSvcStopStart.ImageUrl = GetImageUrl("button_start_dead.gif");
        Trace.Write("PD Debug",GetImageUrl("button_start_dead.gif"));
      }
      else
      {
        // It's okay to access this variable
        Trace.Write("PD Debug", GetImageUrl("button_start_dead.gif"));
        ListSelection oSvc = (ListSelection)Session["__SelectedService"];
        if (oSvc.ServiceStatus)
        {
          // Any running service can be stopped or restarted.
          ibtnSvcRestart.ImageUrl = GetImageUrl("button_restart.gif");
          ibtnSvcStopStart.ImageUrl = GetImageUrl("button_stop.gif");
        }
        else
        {
          ibtnSvcRestart.ImageUrl = GetImageUrl("button_restart_dead.gif");
          ibtnSvcStopStart.ImageUrl = GetImageUrl("button_start.gif");
        }
      }

      // Seeds the filter flag as false on first load, so later reads and the toggle handler find a
      // bool; here it only picks the filter button image.
      if (Session["__Filter"] == null)
      {
        ibtnFilter.ImageUrl = GetImageUrl("button_filter_off.gif");
        Session["__Filter"] = false;
      }
      else
      {
        if ((bool)Session["__Filter"])
          ibtnFilter.ImageUrl = GetImageUrl("button_filter.gif");
        else
          ibtnFilter.ImageUrl = GetImageUrl("button_filter_off.gif");
      }

      // Filter out all of the FireDaemon services
      DataTable theTable = clsSvcstat.BlankServiceTable;
      // Rows are copied by ItemArray below, so this blank table must have the same column order as
      // Services.
      theTable.Rows.Clear();

      // Both session keys must be set before this control loads; ToString on a missing
      // ServicesText throws, and a missing Services array throws inside IsInArray when
      // ServicesText is not "*".
      string sval = Session["ServicesText"].ToString();
      string[] aSVCS = (string[])Session["Services"];
      Trace.Write("PD Debug", String.Format("svc = {0}", sval));
      foreach (DataRow dr in clsSvcstat.Services.Rows)
      {
        // With "*" only rows with IsFireDaemon true are shown; otherwise a row is shown when its
        // name is in the user's array, whatever its flag. For example, with array {"A"}, rows A
        // and B give a list with only A.
        if (sval != "*")
        { 
          if (IsInArray(dr["ServiceName"].ToString(), aSVCS))
          {
            Trace.Write("PD Debug", String.Format("Service: {0} is in the service list.", dr["ServiceName"]));
            theTable.Rows.Add(dr.ItemArray);
          }
        }
        else if ((bool)dr["IsFireDaemon"])
        {
          theTable.Rows.Add(dr.ItemArray);
        }
      }

      rptSvcs.DataSource = theTable;
      rptSvcs.DataBind();
      // The counters come from the whole statistics object, not from the filtered table.
      FDServicesRunning.Text = clsSvcstat.FDServicesRunning.ToString();
      FDServicesStopped.Text = clsSvcstat.FDServicesStopped.ToString();
      ServicesRunning.Text = clsSvcstat.ServiceRunning.ToString();
      ServicesStopped.Text = clsSvcstat.ServiceStopped.ToString();
    }
    /// <summary>
    /// Called per row to strip the fixed prefix: "FireDaemon Service: Foo" becomes " Foo", keeping
    /// the space after the colon; other names come back unchanged.
    /// </summary>
    protected string TrimFDText(object oService)
    {
      string svcName = oService.ToString();
      if (svcName.StartsWith("FireDaemon Service:"))
      {
        int sIndex = svcName.IndexOf(":");
        svcName = svcName.Substring(sIndex + 1);
      }
      return svcName;
    }
    #region Button Click Area

    /// <summary>
    /// The selection object gates the action, but the live status is queried by the separate
    /// __ServiceName key, so both keys must be set together.
    /// </summary>
    private void ibtnSvcStopStart_Click(object sender, ImageClickEventArgs e)
    {
      if (Session["__SelectedService"] != null)
      {
        Services oService = new Services();
        if (oService.ServiceStatus(Session["__ServiceName"].ToString()))
        {
          // Passing true ends the response, so nothing after the redirect runs.
          Response.Redirect("~/StopService.aspx", true);
        }
        else
        {
          Response.Redirect("~/StartService.aspx", true);
        }
      }
    }
    /// <summary>
    /// A running service goes to the restart page; a stopped one goes to its view page instead.
    /// </summary>
    private void ibtnSvcRestart_Click(object sender, ImageClickEventArgs e)
    {
      if (Session["__SelectedService"] != null)
      {
        Services oService = new Services();
        if (oService.ServiceStatus(Session["__ServiceName"].ToString()))
        {
          Response.Redirect("~/RestartService.aspx", true);
        }
        else
        {
          Response.Redirect("~/ViewService.aspx", true);
        }
      }
    }
    
    /// <summary>
    /// A missing flag is only set to false rather than toggled; after that each click flips it, and
    /// the redirect makes the next Page_Load draw the matching image.
    /// </summary>
    protected void ibtnFilter_Click(object sender, ImageClickEventArgs e)
    {
      // Toggle the filter, then refresh the page.
      if (Session["__Filter"] == null)
      {
        Session.Add("__Filter", false);
      }
      else
      {
        if ((bool)Session["__Filter"])
          Session["__Filter"] = false;
        else
          Session["__Filter"] = true;
      }
      RedirectToClientDefaultPage();
    }

    protected void ibtnLogOff_Click(object sender, ImageClickEventArgs e)
    {
      // Clears the forms-authentication ticket before sending the client to the default page.
      FormsAuthentication.SignOut();
      RedirectToClientDefaultPage();
    }

    /// <summary>
    /// clsSvcstat here is the cached snapshot, because Page_Load runs before click handlers and
    /// assigns it from cache; the row filter already restricts to stopped FireDaemon services.
    /// </summary>
    protected void ibtnSvcStartAll_Click(object sender, ImageClickEventArgs e)
    {
      // Start each service that is in PD or is in the User's array if "*" isn't default.

      DataView dv = new DataView(clsSvcstat.Services);
      // The DataView sees the snapshot rows, so a service started elsewhere since caching can
      // still pass this filter.
      dv.RowFilter = "IsFireDaemon = true AND Running = false";

      // Same visibility rule as Page_Load: non-"*" users only act on names in their own array.
      string sval = Session["ServicesText"].ToString();
      string[] aSVCS = (string[])Session["Services"];

      foreach (DataRowView dr in dv)
      {
        bool ok = false;
       
        if (sval != "*")
        { 
          if (IsInArray(dr["ServiceName"].ToString(), aSVCS))
          {
            ok = true;
          }
        }
        else
        {
          ok = (bool)dr["IsFireDaemon"];
        }

        if (ok)
        {
          clsSvc.StartService(dr["ServiceName"].ToString());
        }
      }
      // Update Service Stats
      clsSvcstat = clsSvc.RetrieveServiceStats();
      // Refreshes and re-caches straight away so the redirected page shows the new states instead
      // of the old snapshot for up to two minutes.
      Context.Cache.Insert("ServiceStats", clsSvcstat, null,
      DateTime.Now.AddMinutes(2), TimeSpan.Zero);

      RedirectToClientDefaultPage();
    }

    protected void ibtnSvcStopAll_Click(object sender, ImageClickEventArgs e)
    {
      // Stop each service that is in the PD list 

      DataView dv = new DataView(clsSvcstat.Services);
      // Selects flagged services the snapshot shows as running, the mirror of the start-all
      // filter.
      dv.RowFilter = "IsFireDaemon = true AND Running = true";

      
      string sval = Session["ServicesText"].ToString();
      string[] aSVCS = (string[])Session["Services"];

      foreach (DataRowView dr in dv)
      {
        bool ok = false;

        if (sval != "*")
        {
          if (IsInArray(dr["ServiceName"].ToString(), aSVCS))
          {
            ok = true;
          }
        }
        else
        {
          ok = (bool)dr["IsFireDaemon"];
        }

        if (ok)
          clsSvc.StopService(dr["ServiceName"].ToString());
      }

      // Update Service Stats
      clsSvcstat = clsSvc.RetrieveServiceStats();
      // Re-caches the post-action statistics for the same reason as start-all.
      Context.Cache.Insert("ServiceStats", clsSvcstat, null,
      DateTime.Now.AddMinutes(2), TimeSpan.Zero);

      RedirectToClientDefaultPage();

    }

    /// <summary>
    /// Dropping the selection and name keys sends Page_Load down its no-selection branch, showing
    /// both per-service buttons as dead.
    /// </summary>
    protected void ibtnSvcList_Click(object sender, ImageClickEventArgs e)
    {
      try
      {
        Session.Remove("__SelectedService");
      }
      catch
      {

      }
      try
      {
        Session.Remove("__ServiceName");
      }
      catch
      {

      }
      try
      {
        Session.Remove("__ServiceFriendlyName");
      }
      catch
      {

      }

      RedirectToClientDefaultPage();
    }
    #endregion
    #region Web Form Designer generated code

    
    /// <summary>
    /// Maps each toolbar button to its handler and attaches Page_Load to Load.
    /// </summary>
    private void InitializeComponent()
    {
      this.ibtnSvcList.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnSvcList_Click);
      this.ibtnSvcStopStart.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnSvcStopStart_Click);
      this.ibtnSvcRestart.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnSvcRestart_Click);
      this.ibtnSvcStartAll.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnSvcStartAll_Click);
      this.ibtnSvcStopAll.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnSvcStopAll_Click);
      this.ibtnFilter.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnFilter_Click);
      this.ibtnLogOff.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnLogOff_Click);
      this.ibtnAbout.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnAbout_Click);
      this.ibtnRDP.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnRDP_Click);
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Used per repeater row to link to the service's view page, with the name passed as the
    /// ServiceName query value.
    /// </summary>
    protected string MakeLink(object oService)
    {
      return String.Format("~/ViewService.aspx?ServiceName={0}", oService);
    }

    /// <summary>
    /// Builds a state icon name from the row value, for example 4 gives "state-4.gif", resolved
    /// through GetImageUrl.
    /// </summary>
    protected string MakeUrl(object oState)
    {
      return GetImageUrl("state-" + oState.ToString() + ".gif");
    }



    private void ibtnAbout_Click(object sender, ImageClickEventArgs e)
    {
      Response.Redirect("~/About.aspx", true);
    }

    /// <summary>
    /// Sends the client to a static page under TSWeb and ends the response.
    /// </summary>
    private void ibtnRDP_Click(object sender, ImageClickEventArgs e)
    {
      Response.Redirect("~/TSWeb/default.htm",true);
    }
  }
}
