/*
 * Adds one account to the XML user store. On the first request the services list box is filled
 * from the installed services. On postbacks, the admin check box and the services radio list
 * enable or disable that list box. When the Add button posts a valid form, the whole store is read
 * into a DataSet. A row holding the e-mail, the hashed password, a role string and a
 * space-separated services string is appended, the file is rewritten in full, and the browser is
 * sent to Default.aspx.
 */
namespace pd.net.Administrate.theme
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Xml.XPath;
	using pd.net.classes;

	public class AddUser : pd.net.classes.PDUserControl
	{
		protected System.Web.UI.WebControls.Image imgTopLeft;
		protected System.Web.UI.WebControls.Image imgTopRight;
		protected System.Web.UI.WebControls.Image imgBodyGradient;
		protected System.Web.UI.WebControls.TextBox txtUserEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.TextBox txtPasswordRpt;
		protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
		protected System.Web.UI.WebControls.CheckBox cbAdmin;
		protected System.Web.UI.WebControls.CheckBox cbUser;
		protected System.Web.UI.WebControls.RadioButtonList rbServices;
		protected System.Web.UI.WebControls.ListBox lbServices;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Image imgBottomLeft;
		protected System.Web.UI.WebControls.Image imgSpacer;
		protected System.Web.UI.WebControls.Image imgBottomRight;

		/// <summary>
		/// Hides the inherited Profile with a typed view; the explicit cast throws
		/// InvalidCastException if the context's profile is of another type.
		/// </summary>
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
			// The list is filled only on the first request, so postbacks keep the user's
			// selections instead of rebinding and clearing them.
			if (!Page.IsPostBack) 
			{
                Services clsSvc = new Services();
			
			// create a sorted list of the installed services for the list box
			System.Collections.SortedList list = new System.Collections.SortedList();
			DataView dv;  
			dv = new DataView(clsSvc.GetServiceList());
			foreach(DataRowView drv in dv)
			{
				// SortedList keys on DisplayName, which keeps the list in display-name order; two
				// services with the same display name would make Add throw an ArgumentException.
				list.Add(drv["DisplayName"], drv["ServiceName"]);
			}

			lbServices.DataSource = list;
			lbServices.DataBind();
			
		}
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
		
		private void cbAdmin_CheckedChanged(object sender, System.EventArgs e)
		{
			// An administrator is forced to option index 0, which btnAdd_Click saves as "*", with
			// both service controls locked. Clearing the box unlocks them and moves to index 1,
			// where services are picked from the list.
			if (cbAdmin.Checked)
			{
				rbServices.Enabled = false;
				rbServices.SelectedIndex = 0;
				lbServices.Enabled = false;
			}
			else
			{
				rbServices.Enabled = true;
				rbServices.SelectedIndex = 1;
				lbServices.Enabled = true;
			}
		}

		private void rbServices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 is saved as "*", so the list box has no effect there and is disabled.
			if (rbServices.SelectedIndex == 0)
			{
				lbServices.Enabled = false;
			}
			else
			{
				lbServices.Enabled = true;
			}
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Nothing is read or written unless every validator on the page passes.
			if (Page.IsValid) 
			{
				DataSet ds = new DataSet();
			
            // Tries Users.config at the application root first, then one beside this page. If
            // neither exists, the root path stays and the FileStream open below throws.
            string strFileName = Server.MapPath("~/Users.config"); // default file save location for binaries folder 
            if (!File.Exists(strFileName) && File.Exists(Server.MapPath("Users.config")))
                strFileName = Server.MapPath("Users.config"); // 2nd file save location for source code folder

            FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
				StreamReader sReader = new StreamReader(fs);
				// Tables[0] below assumes the file yields at least one table with UserEmail,
				// UserPassword, Roles and Services columns.
				ds.ReadXml(sReader);
				fs.Close();

                // The role string comes from the two check boxes: Admin alone gives "Admin", User
                // alone "User", both "Admin User", and neither an empty string. EditUser reads
                // these back by substring search.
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
				// Admins and option index 0 store "*". Otherwise the values of the selected items
				// are joined by single spaces, so selected A and C give "A C", and no selection
				// gives an empty string.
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

                // Only the result of PasswordHash.Hash goes into the row; the typed password is
                // not stored.
                string _cPassword = PasswordHash.Hash(txtPassword.Text);

                #endregion



                // Nothing here looks for an existing row with the same e-mail, so the new row is
                // added whatever the file already holds.
                DataRow dNewRow = ds.Tables[0].NewRow();
				dNewRow["UserEmail"]   = txtUserEmail.Text;
                dNewRow["UserPassword"] = _cPassword;
                dNewRow["Roles"] = cRole;
				dNewRow["Services"] = buffer.ToString();
				ds.Tables[0].Rows.Add(dNewRow);
				ds.AcceptChanges();

				
				// FileMode.Create truncates the file, and the full DataSet, with the old rows plus
				// the new one, replaces it.
				fs = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite); // create or overwrite configuration file for writing
					StreamWriter sWriter = new StreamWriter(fs);
					ds.WriteXml(sWriter);
					sWriter.Close();
					fs.Close();	
				// The redirect runs only after the writer and stream are closed, so the file is
				// complete before the request ends.
				Response.Redirect("Default.aspx");		
			}
		}
	}
}
