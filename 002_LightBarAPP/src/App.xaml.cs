using System.Windows;
using Microsoft.Win32;

namespace LightBarAPP
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Opens the light bar window of the project that MyAPP reads from the registry; the window starts hidden
        /// and waits for MyAPP's messages. A project without one ends the program.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ProjectID projectID = ProjectID.None;
            try
            {
                projectID = (ProjectID)(int)Utility.RegistrySoftwareKeyRead(RegistryHive.LocalMachine, "\\OEM\\MyApp", "ProjectID", 0);
            }
            catch
            {
            }

            switch (projectID)
            {
                case ProjectID.GK:
                    new MyLightBar().Show();
                    break;
                case ProjectID.GI:
                case ProjectID.GJ:
                    new ImageProjectionLight().Show();
                    break;
                default:
                    Shutdown();
                    break;
            }
        }
    }
}
