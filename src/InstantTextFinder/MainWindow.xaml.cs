/*
 * Main application window. On construction it registers itself as the application's main window
 * and makes sure a licence file exists in the app data folder. It loads that file into the shared
 * License field and shows the trial dialog when no licensee is recorded. Only then does it build
 * its UI. Closing is refused while a search is busy; otherwise the search settings are saved.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace InstantTextFinder
{
	public sealed partial class MainWindow : Window
	{
		internal static LicenseInfo License;

		public MainWindow()
		{
			Application.Current.MainWindow = this;
			Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
			MainWindow.Instance = this;
			// A missing file is replaced by a new trial record, so Load below finds a file on
			// first start.
			if (!File.Exists(MainWindow.LicenseFilePath))
			{
				LicenseInfo.CreateTrialFile(MainWindow.LicenseFilePath);
			}
			MainWindow.License = LicenseInfo.Load(MainWindow.LicenseFilePath);
			if (string.IsNullOrEmpty(MainWindow.License.LicensedTo))
			{
				// ShowDialog blocks, so InitializeComponent runs only after the trial window
				// closes.
				new TrialWindow().ShowDialog();
			}
			this.InitializeComponent();
		}

		internal static MainWindow Instance = null;

		public static readonly string LicenseFilePath = Path.Combine(AppInfo.GetAppDataFolder(), Resources2.GetString(-1558130635));

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (SearchEngine.IsBusy())
			{
				AppInfo.ShowMessage("Unsaved search items exist! \n\nPlease save it before exiting.", MessageBoxImage.Asterisk, MessageBoxButton.OK);
				e.Cancel = true;
				return;
			}
			this.Search.SaveSettings();
		}

		private void Preferences_Click(object sender, RoutedEventArgs e)
		{
			new PreferenceWindow().ShowDialog();
		}

		private void Exit_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		private void About_Click(object sender, RoutedEventArgs e)
		{
			new About().ShowDialog();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			base.Title = AppInfo.GetAboutText();
		}
	}
}
