/*
 * Each test runs the built tool as a separate process with a flag string, with IVI_CONFIG_STORE
 * pointing at a temporary file of its own, and keeps its standard output. It then checks the exit
 * code and output text, or reads the saved XML store to count entries of one name in one section.
 * Some tests run the tool several times on the same file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// Runs the built tool as a user does, on a store file of its own for each test.
/// </summary>
public class ConfigStoreMgrTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a fresh GUID path; the file does
	/// not exist until a run saves it.
	/// </summary>
	private string store = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
	private string output;

	private int Run(string flags)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ConfigStoreMgr.dll") + " " + flags);
		start.RedirectStandardOutput = true;
		// MasterLocation reads this variable, so the tool opens this test's file and not
		// IviConfigurationStore.xml in the working folder.
		start.Environment["IVI_CONFIG_STORE"] = store;
		using (Process tool = Process.Start(start))
		{
			// Reading all output before waiting keeps the child from blocking on a full pipe.
			output = tool.StandardOutput.ReadToEnd();
			tool.WaitForExit();
			return tool.ExitCode;
		}
	}

	/// <summary>
	/// How many entries of that name the section of the store file holds.
	/// </summary>
	private int Count(string section, string name)
	{
		// The section is named after the store's collection property, and each child entry is
		// matched on its Name element; loading throws if no run has written the file.
		return XDocument.Load(store).Root.Element(section).Elements().Count(e => (string)e.Element("Name") == name);
	}

	[Fact]
	public void NoFlagsExitsWithoutOpeningTheStore()
	{
		Assert.Equal(0, Run(""));
		Assert.Contains("No operations selected. Exiting.", output);
		Assert.DoesNotContain("Action Log:", output);
	}

	[Fact]
	public void BadFlagAfterGoodOnesWritesNothing()
	{
		// -m is valid, yet no file is written, so the bad flag stops the run before anything is
		// saved.
		Assert.Equal(1, Run("-m -q"));
		Assert.Contains("Illegal option flag. Exiting.", output);
		Assert.False(File.Exists(store));
	}

	[Fact]
	public void ModuleInstallsWithSampleSessionAndRemoves()
	{
		Assert.Equal(0, Run("-m"));
		Assert.Equal(1, Count("SoftwareModules", "AGN8241A"));
		// A module install also adds its simulated sample session.
		Assert.Equal(1, Count("DriverSessions", "AGN8241A_Sample"));
		Assert.Equal(0, Run("-mx"));
		Assert.Equal(0, Count("SoftwareModules", "AGN8241A"));
		Assert.Equal(0, Count("DriverSessions", "AGN8241A_Sample"));
	}

	[Fact]
	public void AssetInstallsAndItsRemovalTakesSessionsAndNames()
	{
		Assert.Equal(0, Run("-h"));
		Assert.Equal(1, Count("HardwareAssets", "AGN8241A_Asset"));
		Assert.Equal(0, Run("-m -l"));
		Assert.Equal(0, Run("-hx"));
		Assert.Equal(0, Count("HardwareAssets", "AGN8241A_Asset"));
		Assert.Equal(0, Count("DriverSessions", "AGN8241A_Session"));
		Assert.Equal(0, Count("LogicalNames", "AGN8241A"));
		// Removing the asset drops the session and logical name bound to it, but the module stays.
		Assert.Equal(1, Count("SoftwareModules", "AGN8241A"));
	}

	[Fact]
	public void SessionInstallsWithAssetAndItsRemovalTakesNames()
	{
		Assert.Equal(0, Run("-m -s"));
		Assert.Equal(1, Count("DriverSessions", "AGN8241A_Session"));
		Assert.Equal(1, Count("HardwareAssets", "AGN8241A_Asset"));
		Assert.Equal(0, Run("-l"));
		Assert.Equal(0, Run("-sx"));
		Assert.Equal(0, Count("DriverSessions", "AGN8241A_Session"));
		Assert.Equal(0, Count("LogicalNames", "AGN8241A"));
	}

	[Fact]
	public void LogicalNameInstallsRewritesAndRemoves()
	{
		Assert.Equal(0, Run("-m -l"));
		Assert.Equal(0, Run("-l"));
		Assert.Contains("already present", output);
		Assert.Equal(1, Count("LogicalNames", "AGN8241A"));
		// Removal and re-adding in one run leave exactly one entry.
		Assert.Equal(0, Run("-lx -l"));
		Assert.Contains("Removed IviLogicalName AGN8241A", output);
		Assert.Contains("Added IviLogicalName AGN8241A", output);
		Assert.Equal(1, Count("LogicalNames", "AGN8241A"));
		Assert.Equal(0, Run("-lx"));
		Assert.Equal(0, Count("LogicalNames", "AGN8241A"));
	}

	[Fact]
	public void SessionBeforeModuleFailsAndWritesNothing()
	{
		// With no module in the store, the run exits with 2 and the store file is never created.
		Assert.Equal(2, Run("-s"));
		Assert.Contains("Exception: ", output);
		Assert.Contains("Action Log:", output);
		Assert.False(File.Exists(store));
	}

	[Fact]
	public void StoreThatIsNotXmlFails()
	{
		File.WriteAllText(store, "not a store");
		Assert.Equal(2, Run("-m"));
		Assert.Contains("Exception: ", output);
		// A failed read leaves the file's text unchanged.
		Assert.Equal("not a store", File.ReadAllText(store));
	}
}
