using System.Windows;

namespace MyAPP
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MyAPP.MainWindow.Instance.Show();
        }
    }
}
