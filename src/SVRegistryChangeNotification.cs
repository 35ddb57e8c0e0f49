using System;
using System.Management;
using System.Windows;
namespace spacedeskVideoWallSettings
{
    // subscribe for WMI registry changes through WMI Query

    class SVRegistryChangeNotification
    {
        public SVSettings m_VideoWallSettings;

        private ManagementEventWatcher m_RegistryWatcher;

        public SVRegistryChangeNotification(SVSettings VideoWallSettings)
        {
            this.m_VideoWallSettings = VideoWallSettings;
        }

        public bool Subscribe()
        {
            try
            {
                // Create a watcher and listen for registry changes.
                string queryString = @"SELECT * FROM RegistryTreeChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'" +
                                "AND RootPath = 'SOFTWARE\\\\zenmelix'";

                // WQL needs each backslash escaped, so four in the C# literal become one path
                // separator. The tree event fires for a change anywhere below SOFTWARE\zenmelix,
                // which includes the spacedesk settings key.
                WqlEventQuery query = new WqlEventQuery(queryString);

                this.m_RegistryWatcher = new ManagementEventWatcher(query);

                // Start listening for events
                Console.WriteLine("Waiting for an event...");
                this.m_RegistryWatcher.EventArrived +=
                    new EventArrivedEventHandler(this.HandleEvent);
                this.m_RegistryWatcher.Start();
            }
            catch (ManagementException err)
            {
                Console.WriteLine("An error occurred: " + err.Message);
                // The watcher may already exist when Start fails. Clearing it here leaves
                // Unsubscribe with nothing to stop.
                if (this.m_RegistryWatcher != null)
                {
                    this.m_RegistryWatcher.Stop();
                    this.m_RegistryWatcher = null;
                }

                return false;
            }
            return true;
        }

        public void Unsubscribe()
        {
            try
            {
                // Calling this twice, or without a successful Subscribe, does nothing.
                if (this.m_RegistryWatcher != null)
                {
                    this.m_RegistryWatcher.Stop();
                    this.m_RegistryWatcher = null;
                }
            }
            catch
            {
                Console.WriteLine("SVRegistryChangeNotification.Unsubscribe exception!");
            }
        }

        // callback for registry events
        private void HandleEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // EventArrived is raised on a WMI thread, so Load is marshalled to the UI thread.
                // Invoke blocks this thread until Load returns. If the application is already
                // gone, the failure ends in the catch below.
                Console.WriteLine("Registry change event received.");
                // call settings load on gui thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.m_VideoWallSettings.Load();
                }
                );
            }
            catch
            {
                Console.WriteLine("SVRegistryChangeNotification.HandleEvent exception!");
            }
        }
    }
}
