/*
 * Shows every account from the XML user store in a grid sorted by a column and direction kept in
 * session, and hands a chosen row to the edit or delete page. The grid is rebound on every
 * request, including postbacks, from a fresh read of the file. A row's Edit or Delete command
 * stores the first cell's text in Session["__AdminUser"] and redirects. EditUser and DeleteUser
 * compare that value with UserEmail.
 */
namespace pd.net.theme.Administrate
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using pd.net.classes;
	using System.IO;

	public class UserList : pd.net.classes.PDUserControl
	{
		protected System.Web.UI.WebControls.Image imgTopLeft;
		protected System.Web.UI.WebControls.Image imgTopRight;
		protected System.Web.UI.WebControls.Image imgBodyGradient;
		protected System.Web.UI.WebControls.LinkButton btnAddUser;
		protected System.Web.UI.WebControls.GridView gvSvcList;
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

			// Cache-Control no-store keeps the browser from reusing a stored copy of the list
			// after users are added, edited or deleted.
			Response.Cache.SetNoStore();
			BindGrid();
		}

		private void BindGrid()
		{
			
			try
			{
				// Missing session values default to UserEmail ascending. The catch blocks set the
				// same defaults if reading the session throws.
				if (Session["__AdminSortExpression"] == null)
				{
					Session["__AdminSortExpression"]  = "UserEmail";
				}
			}
			catch
			{
				Session["__AdminSortExpression"]  = "UserEmail";
			}
			try
			{
				if (Session["__AdminSortDirection"] == null)
				{
					Session["__AdminSortDirection"]  = "ASC"; 
				}
			}
			catch
			{
				Session["__AdminSortDirection"]  = "ASC"; 
			}
			

			DataSet ds = new DataSet();

            // ../Users.config is tried first, then Users.config beside the page. With neither, the
            // current user is cleared and the browser goes to Default.aspx.
            string strFileName = Server.MapPath("../Users.config"); // default file save location for binaries folder 
            if (!File.Exists(strFileName)) 
            {
                if (File.Exists(Server.MapPath("Users.config")))    // 2nd file save location for source code folder
                    strFileName = Server.MapPath("Users.config");
                else
                {
                    // User list not found.
                    // Logout
                    System.Web.HttpContext.Current.User = null;
                    Response.Redirect("Default.aspx", true);

                    return;
                }

            }

            FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
			StreamReader sReader = new StreamReader(fs);
			ds.ReadXml(sReader);
			fs.Close();

			DataView dv = new DataView(ds.Tables[0]);
			// Builds a sort string such as "UserEmail ASC". The session expression must name a
			// column of Tables[0], or setting Sort throws.
			dv.Sort = Session["__AdminSortExpression"].ToString() + " " + Session["__AdminSortDirection"].ToString();
			
			gvSvcList.DataSource = dv;

			gvSvcList.DataBind();
		}

		#endregion

		protected void btnAddUser_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("AddUser.aspx", true);
		}

		protected void gvSvcList_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "Delete":
					// CommandArgument holds the row index as text. It indexes the grid as bound
					// during this request's Load, so it points into the sorted view.
					Session["__AdminUser"]  = gvSvcList.Rows[Int32.Parse(e.CommandArgument.ToString())].Cells[0].Text;
					Response.Redirect("DeleteUser.aspx", true);
					break;
				case "Edit":
					// Same lookup as Delete, so EditUser finds the user by the same first-cell
					// value.
					Session["__AdminUser"]  = gvSvcList.Rows[Int32.Parse(e.CommandArgument.ToString())].Cells[0].Text;
					Response.Redirect("EditUser.aspx", true);
					break;
			}
		} 
	}
}
