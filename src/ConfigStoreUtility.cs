using System.Collections.Generic;
using Ivi.ConfigServer.Interop;
using IviStore = Ivi.ConfigServer.Interop.IviConfigStore;

namespace Agilent.API.N6030A.IviConfigStore
{
	/// <summary>
	/// Adds and removes one instrument model's entries in the master IVI Configuration Store,
	/// and logs every action it takes.
	/// </summary>
	class ConfigStoreUtility
	{
		private IviStore store = new IviStore();
		private string model;
		private List<string> actionLog = new List<string>();

		/// <summary>
		/// Opens the master configuration store; entries are named from the model.
		/// </summary>
		public ConfigStoreUtility(string model)
		{
			this.model = model;
			store.Deserialize(store.MasterLocation);
		}

		/// <summary>
		/// One line for each add, skip, removal and save.
		/// </summary>
		public List<string> ActionLog
		{
			get { return actionLog; }
		}

		public void AddSoftwareModule()
		{
			Add(store.SoftwareModules, new IviSoftwareModule { Name = model, Prefix = model, ProgID = model + "." + model });
		}

		/// <summary>
		/// A simulated session bound to the software module, with no hardware asset.
		/// </summary>
		public void AddSampleDriverSession()
		{
			Add(store.DriverSessions, new IviDriverSession { Name = model + "_Sample", SoftwareModule = store.SoftwareModules[model], Simulate = true });
		}

		public void AddHardwareAssets()
		{
			Add(store.HardwareAssets, new IviHardwareAsset { Name = model + "_Asset", IOResourceDescriptor = "TCPIP0::localhost::inst0::INSTR" });
		}

		/// <summary>
		/// Binds the software module to the hardware asset; both must be in the store already.
		/// </summary>
		public void AddDriverSessions()
		{
			Add(store.DriverSessions, new IviDriverSession { Name = model + "_Session", SoftwareModule = store.SoftwareModules[model], HardwareAsset = store.HardwareAssets[model + "_Asset"] });
		}

		public void AddLogicalNames()
		{
			Add(store.LogicalNames, new IviLogicalName { Name = model, Session = store.DriverSessions[model + "_Session"] });
		}

		public void RemoveLogicalNames()
		{
			Remove(store.LogicalNames, model);
		}

		public void RemoveDriverSessions()
		{
			Remove(store.DriverSessions, model + "_Session");
		}

		public void RemoveHardwareAssets()
		{
			Remove(store.HardwareAssets, model + "_Asset");
		}

		/// <summary>
		/// Removes the sample driver session, then the software module.
		/// </summary>
		public void RemoveSoftwareModule()
		{
			Remove(store.DriverSessions, model + "_Sample");
			Remove(store.SoftwareModules, model);
		}

		/// <summary>
		/// Writes the store back to the master location.
		/// </summary>
		public void Update()
		{
			store.Serialize(store.MasterLocation);
			actionLog.Add("Saved " + store.MasterLocation);
		}

		/// <summary>
		/// Adds the entry unless one of its name is there; that one is left as it is.
		/// </summary>
		private void Add<T>(IviCollection<T> entries, T entry) where T : IviEntry
		{
			if (entries.Exists(e => e.Name == entry.Name))
			{
				actionLog.Add(typeof(T).Name + " " + entry.Name + " already present, left as it is");
				return;
			}
			entries.Add(entry);
			actionLog.Add("Added " + typeof(T).Name + " " + entry.Name);
		}

		/// <summary>
		/// Removes the entry of that name; an absent one is no error.
		/// </summary>
		private void Remove<T>(IviCollection<T> entries, string name) where T : IviEntry
		{
			if (!entries.Exists(e => e.Name == name))
			{
				actionLog.Add(typeof(T).Name + " " + name + " not present");
				return;
			}
			entries.Remove(name);
			actionLog.Add("Removed " + typeof(T).Name + " " + name);
		}
	}
}
