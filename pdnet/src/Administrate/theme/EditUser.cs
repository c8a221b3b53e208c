/*
 * Edits the account whose e-mail UserList stored in Session["__AdminUser"]. The first request
 * fills the services list box, then finds that user's row in the XML user store and copies its
 * e-mail, roles and services into the form; the password boxes stay empty. On save, btnAdd_Click
 * rereads the store, removes the old row while keeping its password hash, builds a new row from
 * the form and rewrites the whole file. It shows the success or failure panel. The admin check box
 * and the services radio list only change the list box's state.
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

	public class EditUser : pd.net.classes.PDUserControl
	{
		protected System.Web.UI.WebControls.Image imgTopLeft;
		protected System.Web.UI.WebControls.Image imgTopRight;
		protected System.Web.UI.WebControls.Image imgBodyGradient;
		protected System.Web.UI.WebControls.TextBox txtUserEmail;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.TextBox txtPasswordRpt;
		protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
		protected System.Web.UI.WebControls.CheckBox cbAdmin;
		protected System.Web.UI.WebControls.CheckBox cbUser;
		protected System.Web.UI.WebControls.RadioButtonList rbServices;
		protected System.Web.UI.WebControls.ListBox lbServices;
		protected System.Web.UI.WebControls.Button btnAdd;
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
				// Passing true ends the request, so nothing below runs without a session user.
				Response.Redirect("Default.aspx", true); 
				return;
			}

			
			// The form is filled only on the first request so postbacks keep the user's edits.
			if (!Page.IsPostBack) 
			{
                divWait.Visible = true;
                divSuccess.Visible = false;
                divFailure.Visible = false;

                Services clsSvc = new Services();
		
			// create a sorted list of the installed services for the list box
			System.Collections.SortedList list = new System.Collections.SortedList();
			DataView dv;  
			dv = new DataView(clsSvc.GetServiceList());
			foreach(DataRowView drv in dv)
			{
				list.Add(drv["DisplayName"], drv["ServiceName"]);
			}

			lbServices.DataSource = list;
			// This must run before the row loop below, which selects list items by value.
			lbServices.DataBind();

			// bind the text box controls to their corresponding data values
                DataSet ds = new DataSet();
                ds.Clear();


                // Relative to this page, ../Users.config is tried first, then Users.config beside
                // it. With neither, only the failure panel shows and the form stays unfilled.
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


                // The loop has no break, so every row with the session e-mail is applied in turn.
                // With no match, only the service list is filled.
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr["UserEmail"].ToString() == Session["__AdminUser"].ToString())
                    {
                        txtUserEmail.Text   = dr["UserEmail"].ToString();

                        // These are substring tests: "Admin User" checks both boxes, "Admin" only
                        // the admin box, and an empty Roles value neither.
                        if (dr["Roles"].ToString().IndexOf("Admin") != -1)
                            cbAdmin.Checked = true;

                        if (dr["Roles"].ToString().IndexOf("User") != -1)
                            cbUser.Checked = true;

                        // "*" selects option 0 and disables the list. Any other value selects
                        // option 1 and marks the listed services.
                        if (dr["Services"].ToString() == "*")
                        {
                            rbServices.SelectedIndex = 0;
                            lbServices.Enabled = false;
                        }
                        else
                        {
                            rbServices.SelectedIndex = 1;
                            string strServices = dr["Services"].ToString();
                            // A value without spaces is matched whole against item values.
                            // Otherwise it is split on single spaces, so "A C" gives ["A","C"],
                            // and each item whose value appears is selected. An empty Services
                            // value takes the first branch and selects only an item whose value is
                            // empty.
                            if (strServices.IndexOf(' ') == -1)
                            {
                                foreach (ListItem item in lbServices.Items)
                                {
                                    if (item.Value == strServices)
                                    {
                                        item.Selected = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                char[] delimiter = new char[1];
                                delimiter[0] = ' ';
                                string[] aServices = strServices.Split(delimiter);
                                foreach (ListItem item in lbServices.Items)
                                {
                                    if (IsInArray(item.Value, aServices))
                                        item.Selected = true;
                                }
                            }
                        }
                    }    
                }
            }
		}

		/// <summary>
		/// Linear, exact, case-sensitive search that returns false for an empty array.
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
			this.cbAdmin.CheckedChanged += new System.EventHandler(this.cbAdmin_CheckedChanged);
			this.rbServices.SelectedIndexChanged += new System.EventHandler(this.rbServices_SelectedIndexChanged);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			bool gotRecord = false;

			DataSet ds = new DataSet();

			//--- now write the users.config file back out with the edited account

			// first remove old record for this user
			ds.Clear();

            // Uses the same path lookup as Page_Load; with no store found, the failure panel is
            // shown and nothing changes.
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

            string _cPassword = "";

			// The old row is found by the session e-mail, not the text box, so the e-mail itself
			// can be changed. Its stored hash is copied to _cPassword before removal. The loop
			// breaks because removing from Rows invalidates the enumerator.
			foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
			{
                if (Session["__AdminUser"].ToString() == dr["UserEmail"].ToString())
                {
                    try
                    {
                        _cPassword = dr["UserPassword"].ToString();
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


			// Without a matching row nothing is written and the failure panel is shown.
			if (gotRecord)
			{
                // Same mapping as AddUser: Admin, User, "Admin User", or an empty string when
                // neither box is checked.
                string cRole = "";
                if (cbAdmin.Checked)
                    cRole = "Admin";
                if (cbUser.Checked)
                {
                    if (cbAdmin.Checked)
                        cRole = "Admin User";
                    else
                        cRole = "User";
                }

				System.Text.StringBuilder buffer = new System.Text.StringBuilder();
				// Admins or option 0 give "*"; otherwise the selected values are joined with
				// single spaces, as in AddUser.
				if (cbAdmin.Checked || rbServices.SelectedIndex == 0)
				{
					buffer.Append("*");
				}
				else
				{
					bool isFirst = true;
					foreach (ListItem item in lbServices.Items)
					{
						if (item.Selected == true)
						{
							if (!isFirst)
							{
								buffer.Append(" ");
							}
							buffer.Append(item.Value);
							if (isFirst)
							{
								isFirst = false;
							}
						}
					}
				}


                #region password field hashing

                // A new password replaces the kept hash only when it has more than three
                // characters. Empty or shorter input leaves the old hash in the new row.
                if (txtPassword.Text.Length > 3)
                    _cPassword = PasswordHash.Hash(txtPassword.Text);

                #endregion




				// then write back
				DataRow dNewRow = ds.Tables[0].NewRow();
				// The replacement row is appended at the end of the table; UserList sorts the rows
				// for display anyway.
				dNewRow["UserEmail"]   = txtUserEmail.Text;
                dNewRow["UserPassword"] = _cPassword;
                dNewRow["Roles"] = cRole;
				dNewRow["Services"] = buffer.ToString();
				ds.Tables[0].Rows.Add(dNewRow);
				ds.AcceptChanges();


				try
				{
					// FileMode.Create truncates the file and writes the whole DataSet, old row
					// removed and new row added.
					fs = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite); // create or overwrite configuration file for writing
					StreamWriter sWriter = new StreamWriter(fs);
					ds.WriteXml(sWriter);
					sWriter.Close();
					fs.Close();

					divWait.Visible = false;
					divSuccess.Visible = true;
					divFailure.Visible = false;

				}
				catch
				{
					// A failed write only switches panels. The old row is already gone from the
					// DataSet, but it is not written anywhere.
					divWait.Visible = false;
					divSuccess.Visible = false;
					divFailure.Visible = true;
				}

			}
			else
			{	
                divFailure.Visible = true;
                divSuccess.Visible = false;
                divWait.Visible = false;
                return;
			}

		}

		/// <summary>
		/// Unlike AddUser, the radio list stays enabled here; only its selection and the list box
		/// change.
		/// </summary>
		private void cbAdmin_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cbAdmin.Checked)
			{
				rbServices.SelectedIndex = 0;
				lbServices.Enabled = false;
			}
			else
			{
				rbServices.SelectedIndex = 1;
				lbServices.Enabled = true;
			}
		}

		private void rbServices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Option 0 is saved as "*", so the list box is disabled there.
			if (rbServices.SelectedIndex == 0)
			{
				lbServices.Enabled = false;
			}
			else
			{
				lbServices.Enabled = true;
			}
		}
	}
}
