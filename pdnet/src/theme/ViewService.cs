/*
 * Shows one Windows service's details in a user control and lets an administrator edit the
 * registry start parameters of services flagged IsFireDaemon. Page_Load takes the service table
 * from the application cache (filling it from Services.RetrieveServiceStats for two minutes when
 * absent), finds the service name in the query string or session, checks it against the user's
 * allowed services and fills the labels from the matching row. A name arriving in the query string
 * is first written into session, with a ListSelection, and the page redirects to itself so the
 * second load follows the session path. The reload link and the update button act on the same
 * cache entry and registry key.
 */
namespace pd.net.theme
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Xml.XPath;
	using pd.net.classes;
	using System.Management;
	using System.Security.Principal;
	using Microsoft.Win32;

	public class ViewService : pd.net.classes.PDUserControl
	{
	protected System.Web.UI.WebControls.Image imgTopLeft;
	protected System.Web.UI.WebControls.Image imgTopRight;
	protected System.Web.UI.WebControls.Image imgBodyGradient;
	protected System.Web.UI.WebControls.Image imgSvcLogo;
	protected System.Web.UI.WebControls.Label txtDisplayName;
	protected System.Web.UI.WebControls.Label txtServiceName;
	protected System.Web.UI.WebControls.Image imgState;
	protected System.Web.UI.WebControls.Label txtState;
	protected System.Web.UI.WebControls.Label lblProcessID;
	protected System.Web.UI.WebControls.Label txtStartMode;
	protected System.Web.UI.WebControls.Label txtUser;
	protected System.Web.UI.WebControls.Label txtDescription;
	protected System.Web.UI.HtmlControls.HtmlGenericControl divServiceParamsLeft;
	protected System.Web.UI.WebControls.TextBox tbxServiceParams;
	protected System.Web.UI.WebControls.Button btnServiceParamsUpdate;
	protected System.Web.UI.WebControls.Label lbUpdateResult;
	protected System.Web.UI.HtmlControls.HtmlGenericControl divServiceParamsRight;
		protected System.Web.UI.WebControls.LinkButton lbReloadCache;
		protected System.Web.UI.WebControls.Image imgBottomLeft;
		protected System.Web.UI.WebControls.Image imgSpacer;
		protected System.Web.UI.WebControls.Image imgBottomRight;

		/// <summary>
		/// Services does the lookups; clsSvcstat is replaced on every load by the cached or freshly
		/// fetched table.
		/// </summary>
		protected Services clsSvc = new Services();
		protected clsServiceStats clsSvcstat = new clsServiceStats();


		#region Web Form Designer generated code
		private void Page_Load(object sender, System.EventArgs e)
		{
			// see if servicestats already in cache
			// if not, retrieve it and add to Cache
			if(HttpContext.Current.Cache["ServiceStats"] == null)
			{
				clsSvcstat = clsSvc.RetrieveServiceStats();

				HttpContext.Current.Cache.Insert("ServiceStats", clsSvcstat, null, DateTime.Now.AddMinutes(2), System.Web.Caching.Cache.NoSlidingExpiration);
			}
			else
			{
				// The entry can expire between the null check and this read, so a null falls back
				// to a fresh fetch, which is not cached here.
				clsSvcstat = (clsServiceStats) HttpContext.Current.Cache["ServiceStats"] ?? clsSvc.RetrieveServiceStats();
			}

			string strServiceName = "";

			// are we coming from an external link?  try to get ServiceName param
			if(Request.QueryString["ServiceName"] == null )
			{
				// nope, try to get it from Session, which is how PD itself provides it
				if(Session["__ServiceName"] == null)
				{
					// Neither the query string nor session names a service, so there is nothing to
					// show.
					Response.Redirect("Default.aspx", true);
					return;
				}
				strServiceName = Session["__ServiceName"].ToString();
			}
			else
			{
				// yep, get it from query string and set Session variables so app operates as expected
				strServiceName = Request.QueryString["ServiceName"];

				DataView dv;
				dv = new DataView(clsSvcstat.Services);
				// Single quotes are doubled for the RowFilter expression, e.g. O'Brien becomes
				// ServiceName = 'O''Brien'.
				dv.RowFilter = ( "ServiceName = '" + strServiceName.Replace("'", "''") + "'" );
				// no such service: back to the list, keeping the service picked before
				if (dv.Count == 0)
				{
					Response.Redirect("Default.aspx", true);
					return;
				}
				Session.Add("__ServiceName", strServiceName);
				DataRowView drv = dv[0];

				Session.Add("__ServiceFriendlyName", drv["DisplayName"].ToString());

				ListSelection objList = new ListSelection();
				// The ListSelection stored in session records the filter flag, the row's index in
				// the Services table (0 when no row matches) and the current running state.
				objList.FilterIsOn = (bool)Session["__Filter"];

				System.Int32 counter = 0;
				DataRow[] rw = ( clsSvcstat.Services.Select("ServiceName = '" + strServiceName.Replace("'", "''") + "'") );
				if(rw != null && rw.Length != 0)
					counter = clsSvcstat.Services.Rows.IndexOf(rw[0]);

				objList.ListItem = counter;

				objList.ServiceStatus = clsSvc.ServiceStatus(strServiceName);
				Session["__SelectedService"] = objList;	

				// The redirect drops the query string, so the reloaded page reads the name set
				// into session above.
				Response.Redirect("~/ViewService.aspx", true); 	// reload the page and pick it up from Session
				return;
		}
			
			// Authorize User for this service
			if (Session["ServicesText"].ToString() != "*")
			{
			if (!IsInArray(strServiceName, (string[])Session["Services"]))
			{	
					Response.Redirect("Default.aspx", true); 
				return;
			}
			}

			DataView dvService;
			dvService = new DataView(clsSvcstat.Services);
			dvService.RowFilter = ("ServiceName = '" + strServiceName.Replace("'", "''") + "'");
			// the service is gone since it was picked
			if (dvService.Count == 0)
			{
				// The name can be stale: it came from session and the cached table may have been
				// refreshed since.
				Response.Redirect("Default.aspx", true);
				return;
			}
			DataRowView drService = dvService[0];
			
			txtDescription.Text		= drService["Description"].ToString();			
			txtDisplayName.Text		= drService["DisplayName"].ToString();
			txtServiceName.Text		= drService["ServiceName"].ToString();
			txtStartMode.Text		= drService["StartMode"].ToString();
			txtState.Text			= drService["State"].ToString();
			txtUser.Text			= drService["StartName"].ToString();

			// Running and IsFireDaemon are read as booleans and pick the state icon and the logo.
			if ((bool)drService["Running"] == true)
			{
			lblProcessID.Text		= "(Process ID: " + drService["ProcessID"].ToString() + ")";
			lblProcessID.Visible	= true;
				imgState.ImageUrl	= GetImageUrl("state-Running.gif");
			}
			else
			{
				// show service is not running
				lblProcessID.Visible	= false;		
				imgState.ImageUrl		= GetImageUrl("state-Stopped.gif");
			}

			if((bool) drService["IsFireDaemon"] == true)
			{
				imgSvcLogo.ImageUrl = GetImageUrl("logo-fd-18x18.gif");
			}
			else
			{
				imgSvcLogo.ImageUrl = GetImageUrl("logo-service-18x18.gif");
			}

			// controls are cleared once written to; reset on each page load
			lbUpdateResult.Text = "";

			// populate service parameters on first page load only
			if(!Page.IsPostBack)
			{
				// Only services flagged IsFireDaemon get the parameters editor; on postback the
				// box keeps what the user typed.
				if ((bool)drService["IsFireDaemon"] == true)
				{
					divServiceParamsLeft.Visible = true;
					divServiceParamsRight.Visible = true;
					btnServiceParamsUpdate.Enabled = true;
					
					try
					{
						object objValue;
						// The key path uses the service name just copied into txtServiceName; if
						// the key or value is missing the exception is swallowed and the box stays
						// as it was.
						using (RegistryKey oParams = Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Services\" + txtServiceName.Text + @"\Parameters" ))
							objValue = oParams.GetValue( "ServiceParams" );

						if (objValue != null)
							tbxServiceParams.Text = objValue.ToString();
						else
							tbxServiceParams.Text = "";

					}
					catch (Exception)
					{
					}

				}
				else
				{
					divServiceParamsLeft.Visible = false;
					divServiceParamsRight.Visible = false;
					tbxServiceParams.Text = "";			// clear out any existing text
					btnServiceParamsUpdate.Enabled = false;
				}
			}
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load and Click handlers are
			// attached before those events fire.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.lbReloadCache.Click += new System.EventHandler(this.lbReloadCache_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Click handlers run after Page_Load, so this request still shows the table loaded
		/// earlier; the refreshed one appears on the next request.
		/// </summary>
		private void lbReloadCache_Click(object sender, System.EventArgs e)
		{
			clsSvcstat = clsSvc.RetrieveServiceStats();
			HttpContext.Current.Cache.Remove("ServiceStats");
			HttpContext.Current.Cache.Insert("ServiceStats", clsSvcstat, null, DateTime.Now.AddMinutes(2), System.Web.Caching.Cache.NoSlidingExpiration);
		}

		/// <summary>
		/// Comparison is ordinal and case-sensitive; an empty array gives false.
		/// </summary>
		protected bool IsInArray(string item, string[] array)
		{
			foreach(string Item in array)
			{
				if(Item == item)
				{
					return true;
				}
			}
			return false;
		}

		protected void btnServiceParamsUpdate_Click(object sender, System.EventArgs e)
		{	
			try
			{
				// The key is opened writable and the text is stored as a string value; any
				// failure, including a missing key, ends in the error message.
				using (RegistryKey oParams = Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Services\" + txtServiceName.Text + @"\Parameters", true ))
					oParams.SetValue( "ServiceParams", tbxServiceParams.Text, RegistryValueKind.String );
				lbUpdateResult.Text = "Parameters updated";
			}
			catch (Exception)
			{
				lbUpdateResult.Text = "Parameters updating error";
			}

		}


    /// <summary>
    /// Profile and ApplicationInstance are typed views of the same context objects, cast to the
    /// default profile and the application class.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile 
    { 
			get {return (System.Web.Profile.DefaultProfile)base.Context.Profile; }
		} 

		protected new ASP.global_asax ApplicationInstance 
		{
			get {return (ASP.global_asax)base.Context.ApplicationInstance; } 
		}
	}
}
