/*
 * Holds one DataTable of services, which Services.RetrieveServiceStats fills, and counts running
 * and stopped rows in it with DataTable.Select filters.
 */
namespace pd.net.classes
{
	using System;
	using System.Data;

	/// <summary>
	/// A snapshot of the installed services, one row each, and the counts the panel shows.
	/// </summary>
	public class clsServiceStats
	{
		public DataTable Services = new DataTable("Services");

		/// <summary>
		/// Adds the columns in the exact order in which Services passes a row's values. The last
		/// three are typed, so the Select filters compare real booleans.
		/// </summary>
		public clsServiceStats()
		{
			foreach (string column in new string[] { "ServiceName", "DisplayName", "Description", "StartMode", "State", "StartName", "PathName" })
			{
				Services.Columns.Add(column, typeof(string));
			}
			Services.Columns.Add("ProcessID", typeof(int));
			Services.Columns.Add("Running", typeof(bool));
			Services.Columns.Add("IsFireDaemon", typeof(bool));
		}

		public DataTable BlankServiceTable
		{
			// Clone copies the columns only, without the rows.
			get { return Services.Clone(); }
		}

		public int FDServicesRunning
		{
			get { return Services.Select("IsFireDaemon = true AND Running = true").Length; }
		}

		public int FDServicesStopped
		{
			get { return Services.Select("IsFireDaemon = true AND Running = false").Length; }
		}

		public int ServiceRunning
		{
			get { return Services.Select("Running = true").Length; }
		}

		public int ServiceStopped
		{
			get { return Services.Select("Running = false").Length; }
		}
	}
}
