// Stand-in for the IVI Configuration Server, the IVI Foundation's Windows COM server from the
// IVI Shared Components. It holds only the members ConfigStoreUtility calls, and keeps the
// configuration store in a plain XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Ivi.ConfigServer.Interop
{
	/// <summary>
	/// An entry of the store, known by its name.
	/// </summary>
	public class IviEntry
	{
		public string Name { get; set; }
	}

	public class IviSoftwareModule : IviEntry
	{
		public string Prefix { get; set; }
		public string ProgID { get; set; }
	}

	public class IviHardwareAsset : IviEntry
	{
		public string IOResourceDescriptor { get; set; }
	}

	public class IviDriverSession : IviEntry
	{
		public IviSoftwareModule SoftwareModule { get; set; }
		public IviHardwareAsset HardwareAsset { get; set; }
		public bool Simulate { get; set; }
	}

	public class IviLogicalName : IviEntry
	{
		public IviDriverSession Session { get; set; }
	}

	/// <summary>
	/// The entries of one kind.
	/// </summary>
	public class IviCollection<T> : List<T> where T : IviEntry
	{
		/// <summary>
		/// The entry of that name; a name that is not there throws, as the server does.
		/// </summary>
		public T this[string name]
		{
			get { return Find(e => e.Name == name) ?? throw new ArgumentException("No entry named " + name + " in the store"); }
		}

		public void Remove(string name)
		{
			RemoveAll(e => e.Name == name);
		}
	}

	/// <summary>
	/// The configuration store, read from and written to an XML file.
	/// </summary>
	public class IviConfigStore
	{
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(IviConfigStore));

		public IviCollection<IviSoftwareModule> SoftwareModules { get; set; } = new IviCollection<IviSoftwareModule>();
		public IviCollection<IviHardwareAsset> HardwareAssets { get; set; } = new IviCollection<IviHardwareAsset>();
		public IviCollection<IviDriverSession> DriverSessions { get; set; } = new IviCollection<IviDriverSession>();
		public IviCollection<IviLogicalName> LogicalNames { get; set; } = new IviCollection<IviLogicalName>();

		/// <summary>
		/// The file named by IVI_CONFIG_STORE, else IviConfigurationStore.xml in the working folder.
		/// </summary>
		public string MasterLocation
		{
			get { return Environment.GetEnvironmentVariable("IVI_CONFIG_STORE") ?? "IviConfigurationStore.xml"; }
		}

		/// <summary>
		/// Reads the store from the file; a missing file is an empty store.
		/// </summary>
		public void Deserialize(string location)
		{
			if (!File.Exists(location))
			{
				return;
			}
			using (FileStream file = File.OpenRead(location))
			{
				IviConfigStore read = (IviConfigStore)serializer.Deserialize(file);
				SoftwareModules = read.SoftwareModules;
				HardwareAssets = read.HardwareAssets;
				DriverSessions = read.DriverSessions;
				LogicalNames = read.LogicalNames;
			}
		}

		public void Serialize(string location)
		{
			using (FileStream file = File.Create(location))
			{
				serializer.Serialize(file, this);
			}
		}
	}
}
