using System;

namespace Agilent.API.N6030A.IviConfigStore
{
	class ConfigStoreMgr
	{
		/// <summary>
		/// Perform a series of configuration store operations identical to what is
		/// implemented by the Initialize() function of the C#, VB.NET, and VC++
		/// IVI-COM projects
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			int rc = 0;

            bool do_install_asset = false;
            bool do_install_module = false;
            bool do_install_session = false;
            bool do_install_labels = false;
            bool do_remove_asset = false;
            bool do_remove_module = false;
            bool do_remove_session = false;
            bool do_remove_labels = false;

            // With no arguments the tool exits with code 0, and the store is never opened.
            if ( args == null || args.Length == 0 )
            {
                System.Console.WriteLine( "No operations selected. Exiting." );
                return 0;
            }

            foreach (string arg in args)
            {
                // Flags accumulate across all arguments, and repeats are harmless. A removal flag
                // implies the removals of everything that depends on it: -hx also clears sessions
                // and labels, and -sx also clears labels. An install flag implies the installs it
                // depends on: -l pulls in sessions and assets, and -s pulls in assets.
                switch (arg)
                {
                    case "-m":
                        do_install_module = true;
                        break;
                    case "-mx":
                        do_remove_module = true;
                        break;
                    case "-h":
                        do_install_asset = true;
                        break;
                    case "-hx":
                        do_remove_asset = true;
                        do_remove_session = true;
                        do_remove_labels = true;
                        break;
                    case "-s":
                        do_install_session = true;
                        do_install_asset = true;
                        break;
                    case "-sx":
                        do_remove_session = true;
                        do_remove_labels = true;
                        break;
                    case "-l":
                        do_install_labels = true;
                        do_install_session = true;
                        do_install_asset = true;
                        break;
                    case "-lx":
                        do_remove_labels = true;
                        break;
                    // An unknown flag stops the tool with code 1 before the store is touched, even
                    // if valid flags came before it.
                    default:
                        System.Console.WriteLine( "Illegal option flag. Exiting." );
                        return 1;
                }
            }


			ConfigStoreUtility configStore = null;
			try
			{
				// Create an instance of the utility class for a model 8241A
				// mainframe.
				configStore = new ConfigStoreUtility("AGN8241A");

                // Uninstall the sections of IVI Configuration Store XML that may have changed
                if ( do_remove_labels )
                {
                    // Remove any logical name entries
                    configStore.RemoveLogicalNames();
                }
                // Removals run from dependents to dependencies: labels, then sessions, then
                // assets, then the module. This way no entry is removed while a later entry still
                // refers to it.
                if ( do_remove_session )
                {
                    // Remove any driver sessions programmed
                    configStore.RemoveDriverSessions();
                }
                if ( do_remove_asset )
                {
                    // Remove any hardware assets programmed
                    configStore.RemoveHardwareAssets();
                }
                if ( do_remove_module )
                {
                    // Remove any software modules programmed by this instrument
                    configStore.RemoveSoftwareModule();
                }

                // If we're doing any removals, write the changes out now
                if ( do_remove_labels || do_remove_session || do_remove_asset || do_remove_module )
                {
                    // Removals are committed before any install starts. Combining an "x" flag with
                    // its install flag, such as "-lx -l", therefore rewrites that section from a
                    // clean state.
                    configStore.Update();
                }

				// Perform a series of configuration store operations identical to what is
				// implemented by the Initialize() function of the C#, VB.NET, and VC++
				// IVI-COM projects
                if ( do_install_module )
                {
                    // Install the software module for this driver
                    configStore.AddSoftwareModule();

                    // Install a driver session to demonstrate where to bind
                    // this IVI component to an IVI specific driver and IO session.
                    configStore.AddSampleDriverSession();
                }

                // Installs run in the reverse order of removals: module, assets, sessions, labels.
                // Each entry is added after whatever it refers to.
                if ( do_install_asset )
                {
                    // Install the hardware assets, used as a place in the IVI software module
                    // hierarchy during validation.
                    configStore.AddHardwareAssets();
                }

                if ( do_install_session )
                {
                    // Bind the driver session to an IVI specific driver and provide an IO session.
                    configStore.AddDriverSessions();
                }

                if ( do_install_labels )
                {
                    // Install logical names which applications can open.
                    configStore.AddLogicalNames();
                }

                // If we're doing any installs, write the changes out now
                if ( do_install_module || do_install_asset || do_install_session || do_install_labels )
                {
                    // A second commit is done only if something was installed. When only removals
                    // are requested, the single Update above is the only write.
                    configStore.Update();
                }
			}
			catch (Exception exc)
			{
				showException(exc);
				// Exit codes are 0 for success, 1 for a bad flag and 2 for any store failure.
				rc = 2;
			}
			// show the action log
			if( configStore != null )
			{
				System.Console.WriteLine("Action Log:");
				foreach(string action in configStore.ActionLog)
				{
					System.Console.WriteLine(action);
				}
			}
			return rc;
		}

		private static void showException(Exception e)
		{
			System.Console.WriteLine("Exception: "+e.Message);
		}
	}
}
