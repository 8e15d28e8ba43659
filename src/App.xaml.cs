using System.Windows;

namespace Lormemex
{
    public partial class App : Application
    {
        /// <summary>
        /// Translation keeps a language change in memory only; it reaches disk here.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Lormemex.Properties.Settings.Default.Save();
        }
    }
}
