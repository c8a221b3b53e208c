/*
 * Reads every Win32_Service instance through WMI (Windows Management Instrumentation) into a fresh
 * clsServiceStats table, and starts, stops or restarts one service by name. Each call opens its
 * own WMI objects, so nothing is cached between calls and every list is a new snapshot.
 */
namespace pd.net.classes
{
	using System;
	using System.Data;
	using System.Management;

	/// <summary>
	/// Reads and controls the machine's services through Win32_Service.
	/// </summary>
	public class Services
	{
		public clsServiceStats RetrieveServiceStats()
		{
			clsServiceStats clsSvcstat = new clsServiceStats();
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Service");
			foreach (ManagementObject mo in searcher.Get())
			{
				string pathName = Convert.ToString(mo["PathName"]);
				// The values must follow the column order that clsServiceStats adds. A service
				// counts as wrapped when its executable path contains FireDaemon.exe.
				clsSvcstat.Services.Rows.Add(mo["Name"], mo["DisplayName"], mo["Description"], mo["StartMode"], mo["State"], mo["StartName"], pathName,
					Convert.ToInt32(mo["ProcessId"]), Convert.ToBoolean(mo["Started"]), pathName.IndexOf("FireDaemon.exe") != -1);
			}
			return clsSvcstat;
		}

		public DataTable GetServiceList()
		{
			return RetrieveServiceStats().Services;
		}

		public bool ServiceStatus(string strServiceName)
		{
			return Convert.ToBoolean(GetService(strServiceName)["Started"]);
		}

		public bool StartService(string strServiceName)
		{
			return Convert.ToUInt32(GetService(strServiceName).InvokeMethod("StartService", null)) == 0;
		}

		public bool StopService(string strServiceName)
		{
			return Convert.ToUInt32(GetService(strServiceName).InvokeMethod("StopService", null)) == 0;
		}

		public bool RestartService(string strServiceName)
		{
			// The && short-circuits, so when the stop fails the start is never tried and the
			// result is false; restarting a stopped service therefore fails.
			return StopService(strServiceName) && StartService(strServiceName);
		}

		private ManagementObject GetService(string strServiceName)
		{
			return new ManagementObject("Win32_Service.Name='" + strServiceName + "'");
		}
	}
}
