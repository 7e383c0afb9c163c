using System.Windows;
using System.Windows.Threading;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for App.xaml: the main window behind its licence gate, then the start-up reindex
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            if (InstantTextFinder.MainWindow.License.GetRemainingTrialDays() < 0)
            {
                // the trial window has shut the application down
                return;
            }
            mainWindow.Show();
            InitializationWindow initializationWindow = new InitializationWindow();
            initializationWindow.Owner = mainWindow;
            initializationWindow.ShowDialog();
        }

        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            AppInfo.ShowException(e.Exception, true);
            e.Handled = true;
        }
    }
}
