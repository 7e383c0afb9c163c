/*
 * Reads the search fields into a SearchOptions, checks them with the engine, and starts a search
 * whose progress, report and end come back through three delegates. Each of those handlers updates
 * the UI through BeginInvoke on the control's dispatcher. The settings are loaded once, during
 * static initialisation, and that load also gives the engine its size limit and skipped
 * extensions. SaveSettings writes the current values back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml: the search fields, and the settings that the engine runs with
    /// </summary>
    public partial class SearchControl : UserControl
    {
        /// <summary>
        /// This must stay above CurrentSetting, because static fields initialise in textual order
        /// and LoadSettings reads this path.
        /// </summary>
        private static readonly string SettingsFilePath = Path.Combine(AppInfo.GetAppDataFolder(), "settings.xml");

        /// <summary>
        /// Because this runs during static initialisation, the engine limits are set before any
        /// SearchControl is constructed.
        /// </summary>
        internal static Settings CurrentSetting = LoadSettings();

        internal static SearchControl Instance;

        public SearchControl()
        {
            InitializeComponent();
            // Instance points to the most recently constructed control.
            Instance = this;
        }

        /// <summary>
        /// loads the settings file and applies it to the engine
        /// </summary>
        private static Settings LoadSettings()
        {
            Settings setting = Settings.Load(SettingsFilePath);
            SearchEngine.MaxFileSizeToIndexInKB = setting.MaxFileSizeToIndexInKB;
            SearchEngine.SetExclusions(setting.SkipExtensions);
            return setting;
        }

        internal void SaveSettings()
        {
            CurrentSetting.Save(SettingsFilePath);
        }

        private void OnSearchClick(object sender, RoutedEventArgs e)
        {
            SearchOptions options = new SearchOptions();
            options.SetSearchText(SearchTextBox.Text);
            options.SetFolderPath(FolderBox.Text);
            options.SetFileFilter(FileFilterBox.Text);
            options.SetMatchCase(MatchCaseCheckBox.IsChecked == true);
            options.SetWholeWord(WholeWordCheckBox.IsChecked == true);
            options.SetUseRegex(RegexCheckBox.IsChecked == true);
            options.SetIncludeSubfolders(SubfoldersCheckBox.IsChecked == true);

            IList<Exception> errors = SearchEngine.ValidateSearchTerms(options);
            // Only the first validation error is shown, and the search is not started.
            if (errors.Count > 0)
            {
                AppInfo.ShowMessage(errors[0].Message, MessageBoxImage.Warning, MessageBoxButton.OK);
                return;
            }

            // The button stays disabled until EndSearch re-enables it.
            SearchButton.IsEnabled = false;
            SearchEngine.StartSearch(options, new ReadyCheck(EndSearch), new ResultWriter(ShowResult), new DateSource(ShowStatus));
        }

        /// <summary>
        /// Handler when progress is reported.
        /// </summary>
        private void ShowStatus(string message, int progressPercentage, int numFilesIndexed)
        {
            // BeginInvoke queues the update and returns at once. Only the message is shown; the
            // percentage and file count are ignored.
            this.Dispatcher.BeginInvoke(new Action(() => this.StatusText.Text = message));
        }

        /// <summary>
        /// Handler for the search's report: its errors are shown, its hits go to the left tab control
        /// </summary>
        private void ShowResult(SearchReport report)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.StatusText.Text = SearchHelpers.FormatTimings(report);

                StringBuilder builder = new StringBuilder();
                foreach (Exception error in report.GetErrors())
                {
                    builder.AppendLine(error.Message);
                }
                foreach (var entry in report.GetFileErrors())
                {
                    builder.AppendLine(string.Format("{0} : {1}", entry.Item1, entry.Item2.Message));
                }
                // The file errors alone are enough to show the warning.
                if (builder.Length > 0)
                {
                    AppInfo.ShowMessage(builder.ToString(), MessageBoxImage.Warning, MessageBoxButton.OK);
                }

                // A run-level error means no result tab is added, but file errors alone still let
                // the tab be added.
                if (report.GetErrors().Count == 0)
                {
                    MainWindow.Instance.TabControlLeft.AddResultTab(report);
                }
            }));
        }

        /// <summary>
        /// Handler when the search run ends
        /// </summary>
        private void EndSearch(Dictionary<string, Exception> chokedFileAndExceptions)
        {
            // The error dictionary is not used here.
            this.Dispatcher.BeginInvoke(new Action(() => this.SearchButton.IsEnabled = true));
        }
    }
}
