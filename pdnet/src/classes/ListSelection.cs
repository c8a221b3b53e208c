namespace pd.net.classes
{
	/// <summary>
	/// The service row picked in the list, kept in session.
	/// </summary>
	public class ListSelection
	{
		public bool FilterIsOn;
		public int ListItem;
		public bool ServiceStatus;
	}
}
