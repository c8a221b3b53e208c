// Stand-in for the framework's System.Management (Windows Management Instrumentation), which throws
// NotImplementedException under Mono on Linux. It serves only the Win32_Service class, read from the
// XML table named by the SERVICES_XML environment variable (see stubs/services.xml), and only the
// members that pd.net.classes.Services calls.
namespace System.Management
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Xml.Linq;
	using Microsoft.Win32;

	public class ManagementObjectSearcher
	{
		public ManagementObjectSearcher(string queryString)
		{
		}

		// Every Win32_Service in the table. A wrapped service keeps its parameters in the registry,
		// where the wrapper put them.
		public ManagementObjectCollection Get()
		{
			ManagementObjectCollection list = new ManagementObjectCollection();
			foreach (XElement service in ManagementObject.Load().Elements("service"))
			{
				if (service.Attribute("Params") != null)
				{
					RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + (string)service.Attribute("Name") + @"\Parameters");
					if (key.GetValue("ServiceParams") == null)
					{
						key.SetValue("ServiceParams", (string)service.Attribute("Params"));
					}
					key.Close();
				}
				list.Add(new ManagementObject(service));
			}
			return list;
		}
	}

	public class ManagementObjectCollection : Collection<ManagementObject>
	{
	}

	public class ManagementObject
	{
		private readonly string name;
		private readonly XElement service;

		// path: Win32_Service.Name='ServiceName'
		public ManagementObject(string path)
		{
			int start = path.IndexOf('\'') + 1;
			name = path.Substring(start, path.LastIndexOf('\'') - start);
			service = Find(Load(), name);
		}

		internal ManagementObject(XElement service)
		{
			this.service = service;
			name = (string)service.Attribute("Name");
		}

		// A property of Win32_Service; null where the service is not in the table.
		public object this[string propertyName]
		{
			get
			{
				if (service == null)
				{
					return null;
				}
				string state = (string)service.Attribute("State");
				switch (propertyName)
				{
					case "Started": return state == "Running";
					case "ProcessId": return (uint?)service.Attribute("ProcessId") ?? 0;
					default: return (string)service.Attribute(propertyName) ?? "";
				}
			}
		}

		// Win32_Service's StartService and StopService: 0 on success, else its error code.
		public object InvokeMethod(string methodName, object[] args)
		{
			XElement table = Load();
			XElement entry = Find(table, name);
			if (entry == null)
			{
				return 5u;		// Service Cannot Accept Control
			}
			bool running = (string)entry.Attribute("State") == "Running";
			if (methodName == "StartService")
			{
				if (running)
				{
					return 10u;	// Service Already Running
				}
				uint pid = 1000;
				while (table.Elements("service").Any(s => (uint?)s.Attribute("ProcessId") == pid))
				{
					pid++;
				}
				entry.SetAttributeValue("State", "Running");
				entry.SetAttributeValue("ProcessId", pid);
			}
			else
			{
				if (!running)
				{
					return 6u;	// Service Not Active
				}
				entry.SetAttributeValue("State", "Stopped");
				entry.SetAttributeValue("ProcessId", 0);
			}
			table.Save(Environment.GetEnvironmentVariable("SERVICES_XML"));
			return 0u;
		}

		internal static XElement Load()
		{
			return XElement.Load(Environment.GetEnvironmentVariable("SERVICES_XML"));
		}

		private static XElement Find(XElement table, string name)
		{
			return table.Elements("service").FirstOrDefault(s => (string)s.Attribute("Name") == name);
		}
	}
}
