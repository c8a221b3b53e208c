/*
 * Removes the account whose e-mail UserList stored in Session["__AdminUser"]. Page_Load sends the
 * browser home when that value is missing or the query string carries "done"; otherwise it shows
 * the name with only the wait panel visible. OK reads the XML user store, removes the first row
 * whose UserEmail matches, rewrites the file, and leaves exactly one of the wait, success and
 * failure panels showing. Cancel returns home.
 */
namespace pd.net.Administrate.theme
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using pd.net.classes;
	using System.IO;

	public class DeleteUser : pd.net.classes.PDUserControl
	{
		protected System.Web.UI.WebControls.Image imgTopLeft;
		protected System.Web.UI.WebControls.Image imgTopRight;
		protected System.Web.UI.WebControls.Image imgBodyGradient;
		protected System.Web.UI.WebControls.Label lblUserName;
		protected System.Web.UI.WebControls.Button btnOk;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divWait;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSuccess;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divFailure;
		protected System.Web.UI.WebControls.Image imgBottomLeft;
		protected System.Web.UI.WebControls.Image imgSpacer;
		protected System.Web.UI.WebControls.Image imgBottomRight;

		protected new System.Web.Profile.DefaultProfile Profile 
		{
			get {return (System.Web.Profile.DefaultProfile)base.Context.Profile; } 
		}

		protected new ASP.global_asax ApplicationInstance 
		{
			get {return (ASP.global_asax)base.Context.ApplicationInstance; } 
		}

		#region Web Form Designer generated code
		private void Page_Load(object sender, System.EventArgs e)
		{

			// See if this request is coming after a Save post back, or no user was picked in the list
			// If so, send the user back to the home page
			if (Request.QueryString["done"] != null || Session["__AdminUser"] == null)
			{
				// Passing true ends the request here, so the label below is never set from a
				// missing session value.
				Response.Redirect("Default.aspx", true);	
				return;		
			}

			// Only the wait panel shows at first; btnOk_Click swaps it for the success or failure
			// panel.
			divWait.Visible = true;
			divFailure.Visible = false;
			divSuccess.Visible = false;

			lblUserName.Text = Session["__AdminUser"].ToString();

		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{  
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("Default.aspx", true);
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{			
			DataSet ds = new DataSet();
			ds.Clear();

            // Relative to this page, ../Users.config is tried first, then Users.config in the same
            // folder. With neither present, the failure panel is shown and nothing is read.
            string strFileName = Server.MapPath("../Users.config"); // default file save location for binaries folder 
            if (!File.Exists(strFileName))
            {
                if (File.Exists(Server.MapPath("Users.config")))    // 2nd file save location for source code folder
                    strFileName = Server.MapPath("Users.config");
                else
                {
                    divFailure.Visible = true;
                    divSuccess.Visible = false;
                    divWait.Visible = false;

                    return;
                }

            }

            FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
			StreamReader sReader = new StreamReader(fs);
			ds.ReadXml(sReader);
			fs.Close();

			bool gotRecord = false;
			// The match is an exact, case-sensitive string compare on the e-mail. The loop breaks
			// right after Remove because changing Rows invalidates the foreach enumerator.
			foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
			{
                if (Session["__AdminUser"].ToString() == dr["UserEmail"].ToString())
                {
                    try
                    {
                        ds.Tables[0].Rows.Remove(dr);
                        gotRecord = true;
                        break;
                    }
                    catch
                    {
                        divFailure.Visible = true;
                        divSuccess.Visible = false;
                        divWait.Visible = false;

                        return;
                    }
                }
			}


			// With no matching row the file is left untouched and the failure panel is shown.
			if (gotRecord)
			{
				try
				{
					// FileMode.Create truncates the file before the remaining rows are written.
					// Any exception in the write is caught and only switches to the failure panel.
					fs = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite); // create or overwrite configuration file for writing
					StreamWriter sWriter = new StreamWriter(fs);					
					ds.WriteXml(sWriter);
					sWriter.Close();
					fs.Close();
				}
				catch
				{
					divFailure.Visible = true;
					divSuccess.Visible = false;
					divWait.Visible = false;

					return;
				}

				// Success is shown only after the write and both Close calls finish without an
				// exception.
				divWait.Visible = false;
				divFailure.Visible = false;
				divSuccess.Visible = true;

			}
			else
			{			
				divFailure.Visible = true;
				divSuccess.Visible = false;
				divWait.Visible = false;
                return;
			}		
		}
	}




}
