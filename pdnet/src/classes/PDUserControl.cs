namespace pd.net.classes
{
	/// <summary>
	/// Base of the panel's controls.
	/// </summary>
	public class PDUserControl : System.Web.UI.UserControl
	{
		protected string GetImageUrl(string strImage)
		{
			return "~/theme/images/" + strImage;
		}

		protected void RedirectToClientDefaultPage()
		{
			Response.Redirect("~/Default.aspx", true);
		}
	}
}
