/*
 * Tests pd.net.classes.Services against a four-service XML table that the constructor writes to a
 * temporary file and names in SERVICES_XML. xUnit makes a new instance for each test, so each test
 * starts from the same table and Dispose deletes that test's file. The tests check the stats table
 * and its counts, then how start, stop, restart and status calls change them.
 */
using System;
using System.IO;
using pd.net.classes;
using Xunit;

// Through pd.net.classes.Services as the controls call it, on a service table the test writes.
public class ServiceTableTests : IDisposable
{
	/// <summary>
	/// GetTempFileName creates an empty, uniquely named file, and the constructor then overwrites
	/// it with the table.
	/// </summary>
	private readonly string table = Path.GetTempFileName();
	private readonly Services services = new Services();

	public ServiceTableTests()
	{
		// Web and Batch run FireDaemon.exe and Batch is expected to count as FireDaemon. The
		// expected counts are therefore FireDaemon running 1 (Web), stopped 1 (Batch), and all
		// running 2 (Web, Spooler), stopped 2 (Batch, Time).
		File.WriteAllText(table, @"<services>
  <service Name='Web' DisplayName='FireDaemon Service:Web' Description='d' StartMode='Auto' State='Running' StartName='LocalSystem' ProcessId='1000' PathName='C:\FD\FireDaemon.exe' />
  <service Name='Batch' DisplayName='FireDaemon Service:Batch' Description='d' StartMode='Manual' State='Stopped' StartName='LocalSystem' ProcessId='0' PathName='C:\FD\FireDaemon.exe' />
  <service Name='Spooler' DisplayName='Print Spooler' Description='Queues print jobs' StartMode='Auto' State='Running' StartName='LocalSystem' ProcessId='840' PathName='C:\Windows\spoolsv.exe' />
  <service Name='Time' DisplayName='Windows Time' Description='d' StartMode='Manual' State='Stopped' StartName='LocalService' ProcessId='0' PathName='C:\Windows\svchost.exe' />
</services>");
		// This is a process-wide variable, set only after the file holds its contents.
		Environment.SetEnvironmentVariable("SERVICES_XML", table);
	}

	public void Dispose()
	{
		File.Delete(table);
	}

	/// <summary>
	/// Comparing the four counts as one array makes a failure show all of them together, in the
	/// order of the parameters.
	/// </summary>
	private static void AssertCounts(clsServiceStats stats, int fdRunning, int fdStopped, int running, int stopped)
	{
		Assert.Equal(new[] { fdRunning, fdStopped, running, stopped },
			new[] { stats.FDServicesRunning, stats.FDServicesStopped, stats.ServiceRunning, stats.ServiceStopped });
	}

	[Fact]
	public void TheTableHoldsEveryServiceWithItsColumnsAndCounts()
	{
		clsServiceStats stats = services.RetrieveServiceStats();
		Assert.Equal(4, stats.Services.Rows.Count);
		System.Data.DataRow spooler = stats.Services.Select("ServiceName = 'Spooler'")[0];
		Assert.Equal("Print Spooler", spooler["DisplayName"]);
		Assert.Equal("Queues print jobs", spooler["Description"]);
		Assert.Equal("Auto", spooler["StartMode"]);
		Assert.Equal("Running", spooler["State"]);
		Assert.Equal("LocalSystem", spooler["StartName"]);
		Assert.Equal(840, spooler["ProcessID"]);
		Assert.Equal(true, spooler["Running"]);
		Assert.Equal(false, spooler["IsFireDaemon"]);
		Assert.Equal(true, stats.Services.Select("ServiceName = 'Batch'")[0]["IsFireDaemon"]);
		AssertCounts(stats, 1, 1, 2, 2);
		// The blank table has the same columns as Services but no rows.
		Assert.Equal(0, stats.BlankServiceTable.Rows.Count);
		Assert.Equal(stats.Services.Columns.Count, stats.BlankServiceTable.Columns.Count);
		Assert.Equal(4, services.GetServiceList().Rows.Count);
	}

	[Fact]
	public void StartThenStopChangesTheStatusAndTheCounts()
	{
		Assert.True(services.StartService("Batch"));
		Assert.True(services.ServiceStatus("Batch"));
		clsServiceStats stats = services.RetrieveServiceStats();
		AssertCounts(stats, 2, 0, 3, 1);
		// Starting Batch should give it a nonzero ProcessID that no other service in the table
		// shares.
		int pid = (int)stats.Services.Select("ServiceName = 'Batch'")[0]["ProcessID"];
		Assert.NotEqual(0, pid);
		Assert.Empty(stats.Services.Select("ServiceName <> 'Batch' AND ProcessID = " + pid));

		Assert.True(services.StopService("Batch"));
		Assert.False(services.ServiceStatus("Batch"));
		stats = services.RetrieveServiceStats();
		AssertCounts(stats, 1, 1, 2, 2);
		// After Batch stops, its ProcessID goes back to 0, as it was in the table.
		Assert.Equal(0, stats.Services.Select("ServiceName = 'Batch'")[0]["ProcessID"]);
	}

	[Fact]
	public void ARunningServiceRestarts()
	{
		Assert.True(services.RestartService("Spooler"));
		Assert.True(services.ServiceStatus("Spooler"));
		// A restart should leave the counts as they were in the table, with Spooler still running.
		AssertCounts(services.RetrieveServiceStats(), 1, 1, 2, 2);
	}

	[Fact]
	public void StartingARunningOrUnknownServiceFails()
	{
		// Web is already running and Time already stopped, so each of these calls must fail. The
		// unchanged counts show that a failed call leaves the table as it was.
		Assert.False(services.StartService("Web"));
		Assert.False(services.StartService("NoSuchService"));
		Assert.False(services.StopService("Time"));
		Assert.False(services.RestartService("Time"));
		Assert.False(services.ServiceStatus("NoSuchService"));
		AssertCounts(services.RetrieveServiceStats(), 1, 1, 2, 2);
	}
}
