/*
 * Lets the user edit three settings: the largest file size to index in KB, the file extensions to
 * skip, and whether opened files are watched for changes. OnWindowLoaded fills the fields from
 * SearchControl.CurrentSetting. OnApply checks all input before writing anything, pushes a changed
 * size or extension list into SearchEngine, saves the settings and closes. IsContentsSame decides
 * whether the extension list really changed, ignoring order and case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for PreferenceWindow.xaml
    /// </summary>
    public partial class PreferenceWindow : Window
    {                
        // This constructor is necessary for xaml loading
        public PreferenceWindow()
        {
            InitializeComponent();            
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnApply(object sender, RoutedEventArgs e)
        {
            Settings setting = SearchControl.CurrentSetting;

            int num;
            // Rejects text that is not a number and sizes of zero or below; for example "0" or
            // "abc" stops here with the settings untouched.
            if (!int.TryParse(MaxSizeBox.Text, out num) || num <= 0)
            {
                AppInfo.ShowMessage(Resources3.MaxFileSizeToIndexErrorMessage, MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }

            // validate if an array of string 
            string skipFileExtensionList = SkipExtensionsBox.Text.Trim();
            // An empty box stays an empty string, which clears all skipped extensions.
            string skipExtensions = string.Empty;
            if (!string.IsNullOrEmpty(skipFileExtensionList))
            {
                string[] skipExtensions_from_user;
                bool isValid = SearchHelpers.ParseExtensionFilter(skipFileExtensionList, out skipExtensions_from_user);
                if (!isValid)
                {
                    AppInfo.ShowMessage(Resources3.InvalidSkipFileExtensions, MessageBoxImage.Error, MessageBoxButton.OK);
                    return;
                }
                // Parsing can succeed yet produce no list; that case gets its own message.
                if (skipExtensions_from_user == null)
                {
                    AppInfo.ShowMessage(Resources3.NoSkipExtensionsFilePath, MessageBoxImage.Error, MessageBoxButton.OK);
                    return;
                }
                skipExtensions = string.Join(StringResources.SkipExtensionsSeparator, skipExtensions_from_user);
            }

            // Assignments start only after every check has passed, so an Apply that fails
            // validation changes nothing.
            setting.MonitorOpenedFileChange = MonitorCheckBox.IsChecked.Value;
			
			// if changed, update related params
			if (setting.MaxFileSizeToIndexInKB != num)
			{
				setting.MaxFileSizeToIndexInKB = num;
				// The engine is only updated when the size actually changed.
				SearchEngine.MaxFileSizeToIndexInKB = setting.MaxFileSizeToIndexInKB;
			}
            
            // Compares the stored list with the raw text the user typed, so changing only the
            // order or letter case neither rewrites the setting nor resets the engine's
            // exclusions.
            if (!IsContentsSame(setting.SkipExtensions, skipFileExtensionList))
            {
                setting.SkipExtensions = skipExtensions;
                SearchEngine.SetExclusions(setting.SkipExtensions);
            }

            // write permanently
            SearchControl.Instance.SaveSettings();

            this.Close();
        }

        private bool IsContentsSame(string text0, string text1)
        {
            string[] text0_list;
            // The parse result is ignored here; each text is judged by whatever list the call
            // leaves in the out value.
            SearchHelpers.ParseExtensionFilter(text0, out text0_list);

			string[] text1_list;
			SearchHelpers.ParseExtensionFilter(text1, out text1_list);

			if (text0_list == null && text1_list == null) // ""
			{
				return true;
			}
			
			if (text0_list == null || text1_list == null)
			{
				return false;
			}

			if (text0_list.Length != text1_list.Length)
			{
				return false;
			}

			// Copies are sorted so that the pairwise loop below ignores order; equal lengths were
			// already checked above.
			List<string> text0_sorted = new List<string>(text0_list);
			text0_sorted.Sort();

			List<string> text1_sorted = new List<string>(text1_list);
			text1_sorted.Sort();

			for (int i = 0; i < text0_sorted.Count; ++i)
			{
				// Entries are compared ignoring case, so for example TXT and txt count as the same
				// extension.
				if (!text0_sorted[i].Equals(text1_sorted[i], StringComparison.InvariantCultureIgnoreCase))
				{
					return false;
				}
			}

			// text 0 and text1 match
			return true;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // update UI
            Settings setting = SearchControl.CurrentSetting;
            
            MaxSizeBox.Text = setting.MaxFileSizeToIndexInKB.ToString();
            SkipExtensionsBox.Text = setting.SkipExtensions;
            MonitorCheckBox.IsChecked = setting.MonitorOpenedFileChange;
        }
    }
}
