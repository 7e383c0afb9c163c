/*
 * Hosts a tab strip that shows either search-result tabs or file-preview tabs. It keeps a static
 * table, shared by every instance, that maps a file plus its search settings to the preview tab
 * showing it. OpenFileTab looks a key up in that table and either reuses the matching tab or
 * builds a new one, and the close handlers drop table entries so the table follows the visible
 * tabs. A static one-second timer on the UI dispatcher walks the same table, compares each file's
 * write time to the time stored with its tab, and asks once per batch whether to reload changed
 * files. One static lock guards every access to the table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using System.Windows.Threading;

namespace InstantTextFinder
{
    public partial class MyTabControl : UserControl
    {
        /// <summary>
        /// Set by the most recent AddResultTab or OpenFileTab call; the close handlers and the
        /// title logic only touch the shared table in PreviewMode.
        /// </summary>
        private enum TabMode
        {
            SearchResultMode = 0,
            PreviewMode = 1
        }

        /// <summary>
        /// Tab whose header context menu opened last, set by OnTabContextOpening; the close,
        /// copy-path and open-folder handlers all act on it.
        /// </summary>
        TabItem rClickedTab;
        TabMode _mode;
						
		/// <summary>
		/// Shared by every instance and created in the static constructor, so it ticks on the
		/// dispatcher of the thread that first touches this type.
		/// </summary>
		private static DispatcherTimer _timer = new DispatcherTimer();
		/// <summary>
		/// Guards s_openedTabData, which the timer tick, OpenFileTab and the lookup and removal
		/// helpers all read or change.
		/// </summary>
		private static object _openedTabDicLock = new object();
		static MyTabControl()
		{
			// Skipped in the designer, so rendering the control at design time starts no timer.
			if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				_timer.Tick += delegate
                    {
                        try
                        {
                        // The tick only checks files while the main window is active and the user
                        // has turned monitoring on; otherwise it does nothing and the timer keeps
                        // running.
                        if (MainWindow.Instance != null &&
                            MainWindow.Instance.IsActive &&
                            SearchControl.CurrentSetting.MonitorOpenedFileChange)
                        {						
							try
							{
								// Stopped while working because the MessageBox below runs its own
								// message loop; without this, further ticks could fire while the
								// prompt is still open and show it again.
								_timer.Stop();

								// Keyed by full path, ignoring case, because one file can be open
								// in several tabs under different search options; each key gathers
								// all such tabs, so the prompt lists the file once.
								Dictionary<string, List<DocumentTab>> changedFiles_fullPath_openedTabList = new Dictionary<string, List<DocumentTab>>(StringComparer.CurrentCultureIgnoreCase);

								lock (_openedTabDicLock)
								{									
									foreach (var entry in s_openedTabData)
									{
										try
										{
											// Refresh drops the cached FileInfo data, so
											// LastWriteTimeUtc reflects the disk now rather than
											// the moment the tab was opened.
											entry.Key.GetFileInfo().Refresh();
											// Only a write time newer than the one stored with the
											// tab counts as a change; equal or older times are
											// ignored.
											if (entry.Key.GetFileInfo().LastWriteTimeUtc > entry.Value.LastWriteUtc)
											{
												// changed file
												// file changed can be found from different tabs, so store it as a list
												if (!changedFiles_fullPath_openedTabList.ContainsKey(entry.Key.GetFileInfo().FullName))
												{
													changedFiles_fullPath_openedTabList.Add(entry.Key.GetFileInfo().FullName, new List<DocumentTab>());
												}
												changedFiles_fullPath_openedTabList[entry.Key.GetFileInfo().FullName].Add(entry.Value);
											}
										}
										catch (Exception)
										{
											// skip file (ex: no permission!)
										}
									}									
								}

								// UI part: out of lock
								if (changedFiles_fullPath_openedTabList.Count > 0)
								{
									// create message
									StringBuilder builder = new StringBuilder();
									builder.AppendLine(Resources3.MonitorOpenedFileChangeMsgHeader);
									builder.AppendLine();

									foreach (var fullpath in changedFiles_fullPath_openedTabList.Keys)
									{
										builder.AppendLine(fullpath);
									}

									builder.AppendLine();
									builder.AppendLine(Resources3.MonitorOpenedFileChangeMsgFooter);

									// Yes is the default button, and the single answer applies to
									// every listed file.
									MessageBoxResult btn = MessageBox.Show(builder.ToString(), Resources3.FileModificationNotification, 
										MessageBoxButton.YesNo, 
										System.Windows.MessageBoxImage.Question,
										System.Windows.MessageBoxResult.Yes);

									// reload/update
									foreach (var fullpath in changedFiles_fullPath_openedTabList.Keys)
									{
										var listTabs = changedFiles_fullPath_openedTabList[fullpath];
										foreach (var tabinfo in listTabs)
										{
											// reload only if user approves!
											if (btn == System.Windows.MessageBoxResult.Yes)
											{
												// Each tab reloads from the same path, so a file
												// open in two tabs is read twice.
												tabinfo.Editor.Load(fullpath);
											}

											// even not modify based on user request, we update last update time so that we don't ask again.
											tabinfo.LastWriteUtc = DateTime.UtcNow;
										}
									}									
								}
							}
							finally
							{
								// Restarted in finally so that an exception from a reload or the
								// dialog cannot leave monitoring stopped.
								_timer.Start();
							}
						}
                        }
                        catch (Exception exc)
                        {
                            // Any failure in the tick is shown to the user instead of escaping
                            // into the dispatcher loop.
                            MessageBox.Show(exc.Message);
                        }
					};
				_timer.Interval = new TimeSpan(0, 0, 1);
				_timer.Start();
			}
		}
        
		#region helper class
        /// <summary>
        /// Record kept per preview tab in s_openedTabData: the tab itself, its editor for
        /// reloading, and the file write time last seen or accepted.
        /// </summary>
        private sealed class DocumentTab
        {
            internal TabItem Tab;
            internal TextEditor Editor;
            /// <summary>
            /// Compared against the file's current write time on each tick; it is set to the file
            /// time when the tab opens and to the current clock after each prompt.
            /// </summary>
            internal DateTime LastWriteUtc;
        }

        private sealed partial class DocumentKey
        {
            private FileInfo _fileInfo;
            private SearchOptions _searchOptions;

            public DocumentKey(FileInfo a_fileInfo, SearchOptions a_searchOptions)
            {
                this.SetFileInfo(a_fileInfo);
                this.SetSearchOptions(a_searchOptions);
            }

            internal FileInfo GetFileInfo()
            {
                return this._fileInfo;
            }

            private void SetFileInfo(FileInfo value)
            {
                this._fileInfo = value;
            }

            internal SearchOptions GetSearchOptions()
            {
                return this._searchOptions;
            }

            private void SetSearchOptions(SearchOptions value)
            {
                this._searchOptions = value;
            }

            /// <summary>
            /// Equality is taken from the hash value alone, so two keys built for the same path and
            /// the same search settings are treated as one tab.
            /// </summary>
            public override bool Equals(object obj)
            {
                return this.GetHashCode() == obj.GetHashCode();
            }

            /// <summary>
            /// The match-case flag toggles bit 0 and whole word toggles bit 1. For example, the
            /// same file and search text opened with match case on and then off give hashes that
            /// differ in the lowest bit, and so get separate tabs.
            /// </summary>
            public override int GetHashCode()
            {
                // (1) two results matching new instances should be considered the same even if new, (2) different case insensitive should result in different key
                return (this.GetFileInfo().FullName.ToLower().GetHashCode() ^ GetSearchOptions().GetSearchText().GetHashCode() ^ (GetSearchOptions().GetMatchCase() ? 1 : 0) ^ (GetSearchOptions().GetWholeWord() ? 2 : 0));
            }
        }
		#endregion helper class

		/// <summary>
		/// Static, so tabs opened from any instance share one table; every access goes through
		/// _openedTabDicLock.
		/// </summary>
		private static Dictionary<DocumentKey, DocumentTab> s_openedTabData = new Dictionary<DocumentKey, DocumentTab>();

        public MyTabControl()
        {
            InitializeComponent();
        }       

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// Result tabs have no table entries, so only preview tabs drive the window title.
			if (this._mode == TabMode.PreviewMode)
			{
				string title_mainwindow = null;
				if (Tabs.Items.Count == 0)
				{
					// add default
					title_mainwindow = AppInfo.GetProductName();
				}
				else
				{
					// find if current tab is opened file.
					var cur = GetFileInfoAndSearchHistory(Tabs.SelectedItem as TabItem);
					// A selected tab with no table entry leaves title_mainwindow null, and the
					// current title stays as it is.
					if (cur != null)
					{
						title_mainwindow = string.Format(StringResources.TitleFormatWithVersionIndicator, cur.GetFileInfo().FullName, AppInfo.GetAboutText());
					}
				}

				// update title
				if (!string.IsNullOrEmpty(title_mainwindow))
				{
					MainWindow.Instance.Title = title_mainwindow;
				}
			}
        }

        internal void OnCloseTabClick(object sender, RoutedEventArgs e)
        {
            if (this.rClickedTab != null)
            {
				// remove from dictionary
				if (this._mode == TabMode.PreviewMode)
				{
					// The table entry is dropped so that the timer stops checking the file once
					// its tab is gone.
					this.RemoveItemFromOpenedTabData(this.rClickedTab);
				}	

				// separate UI and data model
				this.Tabs.Items.Remove(this.rClickedTab);
			}
        }

        internal void OnCloseOtherTabsClick(object sender, RoutedEventArgs e)
        {
			if (this.rClickedTab != null)
			{
				// get all tab instanecs except current one
				List<TabItem> all = new List<TabItem>();
				foreach (var obj in this.Tabs.Items)
				{
                    if (obj == this.rClickedTab)
                    {
                        continue;
                    }
                    TabItem tab = obj as TabItem;
					if (tab != null)
					{
						// remove from dictionary
						if (this._mode == TabMode.PreviewMode)
						{
							this.RemoveItemFromOpenedTabData(tab);
						}	
						
						// otherwise, error of collection modified (enumeration operation r might not execute) occurs.
						all.Add(tab);
					}
				}

				// can remove all tabs except current one
				foreach (TabItem tab in all)
				{
					// separate UI and data model
					this.Tabs.Items.Remove(tab);

					// Preview content also gets ClearTagReferenceToAllowReleasingResources called
					// after removal; result tabs are only removed.
					if (this._mode == TabMode.PreviewMode)
					{
						PreviewTextControl old = tab.Content as PreviewTextControl;
						if (old != null)
						{
							old.ClearTagReferenceToAllowReleasingResources();
						}
					}
				}
			}
        }

        private void OnTabContextOpening(object sender, ContextMenuEventArgs e)
        {
            // Attached to each tab's ContextMenuOpening, so sender is the tab whose header menu is
            // opening; the menu handlers read this field later.
            rClickedTab = sender as TabItem;
        }

        /// <summary>
        /// Adds the close-this-tab and close-other-tabs items that result tabs and preview tabs
        /// share.
        /// </summary>
        private void AddWellknownContextMenu(ContextMenu contextMenu)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Header = StringResources.RemoveContextMenuItemHeader;
            menuItem.Click += OnCloseTabClick;
            contextMenu.Items.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Header = StringResources.RemoveAllTabsContextMenuHeader;
            menuItem.Click += OnCloseOtherTabsClick;
            contextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// UI operation for resulting tab
        /// </summary>
        /// <param name="report"></param>
        internal void AddResultTab(SearchReport report)
        {
            this._mode = TabMode.SearchResultMode;

            // name will be from the params
            // header of tab will be the content which can be revealed by clicking
            ResultControl control = new ResultControl();
            control.DisplayResult(report);

            StackPanel stackPanel = new StackPanel();

            stackPanel.ContextMenu = new ContextMenu();
            AddWellknownContextMenu(stackPanel.ContextMenu);

            TextBlock label = new TextBlock();
            // The header shows the search text and how many items the report holds.
            label.Text = string.Format(StringResources.SearchResultTabFormat, report.GetSearchOptions().GetSearchText(), report.GetResultItemCount());
            stackPanel.Children.Add(label);

            TabItem tab = new TabItem();
            tab.Header = stackPanel;
            tab.Content = control;

            tab.ContextMenuOpening += OnTabContextOpening;

            // add tab
            this.Tabs.Items.Add(tab);
            // focus on newly added
            this.Tabs.SelectedItem = tab;
        }

        private void OnCopyPathToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tabs without a table entry, such as result tabs, return null, and nothing is
                // copied.
                DocumentKey cur = GetFileInfoAndSearchHistory(rClickedTab);
                if (cur != null)
                {
                    // Clipboard access can throw while another process holds the clipboard; the
                    // catch reports the message instead.
                    Clipboard.SetText(cur.GetFileInfo().FullName);
                }
            }
            catch (Exception exc)
            {
                AppInfo.ShowMessage(string.Format(StringResources.CannotSetPathToClipboardMessageFormat, exc.Message), MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        private void OnOpenContainingDir(object sender, RoutedEventArgs e)
        {
			DocumentKey cur = GetFileInfoAndSearchHistory(rClickedTab);
			if (cur != null)
			{
				Process proc = new Process();
				// process can find the way to parent dir
				proc.StartInfo.FileName = cur.GetFileInfo().DirectoryName;
				proc.Start();
			}
        }

        /// <summary>
        /// Preview-only items, copy path and open containing folder, placed after a separator below
        /// the shared items.
        /// </summary>
        private void AddWellknownContextMenuForPreview(ContextMenu contextMenu)
        {
            contextMenu.Items.Add(new Separator());

            MenuItem menuItem = new MenuItem();
            menuItem.Header = StringResources.CopyPathContextMenuItemHeader;
            menuItem.Click += OnCopyPathToClipboard;
            contextMenu.Items.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Header = StringResources.OpenContainingDirectoryContextMenuHeader;
            menuItem.Click += OnOpenContainingDir;
            contextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// UI operation for previewing tab
        /// </summary>
        /// <param name="searchOptions"></param>
        /// <param name="resultHit"></param>
        /// <param name="lineNumberFirstHit"></param>
        internal void OpenFileTab(SearchOptions searchOptions, ValidationGroup resultHit, int lineNumberFirstHit)
        {
            this._mode = TabMode.PreviewMode;

            DocumentTab openedTab;
            // The result group's title is used as the file path.
            FileInfo fileInfo = new FileInfo(resultHit.GetTitle());
            DocumentKey key = new DocumentKey(fileInfo, searchOptions);
			// Lookup and insert happen under one lock, so the timer never enumerates the table
			// mid-change and the same key is never added twice.
			lock (_openedTabDicLock)
			{
				// A tab already open for the same file and search settings is reused; only the
				// scrolling and selection below apply to it.
				if (!s_openedTabData.TryGetValue(key, out openedTab))
				{
					PreviewTextControl preview = new PreviewTextControl();
					preview.LoadFileMetaDataPreview(resultHit, searchOptions, lineNumberFirstHit, EditorNavigation.LoadMode.FocusOnMatch);

					StackPanel stackPanel = new StackPanel();

					// if this tab gets removed, dictionary will be removed so that memory will be released
					stackPanel.ContextMenu = new ContextMenu();
					AddWellknownContextMenu(stackPanel.ContextMenu);
					AddWellknownContextMenuForPreview(stackPanel.ContextMenu);

					TextBlock label = new TextBlock();
					label.Text = string.Format(StringResources.PreviewFileTabFormat, fileInfo.Name, searchOptions.GetSearchText());
					stackPanel.Children.Add(label);

					TabItem tab = new TabItem();
					tab.Content = preview;
					tab.Header = stackPanel;

					// if this tab gets removed, dictionary will be removed so that memory will be released
					tab.ContextMenuOpening += OnTabContextOpening;

					// add tab
					this.Tabs.Items.Add(tab);

					openedTab = new DocumentTab();
					openedTab.Tab = tab;
					openedTab.Editor = preview.textEditor;
					// Starting point for change monitoring: only writes after this time trigger
					// the reload prompt.
					openedTab.LastWriteUtc = fileInfo.LastWriteTimeUtc;
					s_openedTabData.Add(key, openedTab);
				}
			}

            // Runs for new and reused tabs alike, moving the editor to lineNumberFirstHit.
            EditorNavigation.ScrollToLine(lineNumberFirstHit, openedTab.Editor, EditorNavigation.LoadMode.FocusOnMatch);

            // focus on newly added
            this.Tabs.SelectedItem = openedTab.Tab;
        }

        /// <summary>
        /// Remove item from tab
        /// </summary>
        /// <param name="tabItem"></param>
        private void RemoveItemFromOpenedTabData(TabItem tabItem)
        {
			// Uses a linear scan by tab reference, because the table is keyed by file and search
			// settings, not by tab.
			lock (_openedTabDicLock)
			{
				foreach (var entry in s_openedTabData)
				{
					if (entry.Value.Tab == tabItem)
					{
						s_openedTabData.Remove(entry.Key);
						// Returning right after Remove ends the foreach, so the changed dictionary
						// is never enumerated again; at most one entry is removed.
						return;
					}
				}
			}
        }

        /// <summary>
        /// Get file info and search options from tab item
        /// </summary>
        /// <param name="tabItem"></param>
        /// <returns></returns>
        private DocumentKey GetFileInfoAndSearchHistory(TabItem tabItem)
        {
			// A null tab returns null without taking the lock.
			if (tabItem != null)
			{
				lock (_openedTabDicLock)
				{
					foreach (var entry in s_openedTabData)
					{
						if (entry.Value.Tab == tabItem)
						{
							return entry.Key;
						}
					}
				}
			}

			return null;
		}

        /// <summary>
        /// UI theme
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="pszSubAppName"></param>
        /// <param name="pszSubIdList"></param>
        /// <returns>0 for success, non-zero for failure</returns>
        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = CharSet.Unicode)]
        public static extern int /* HRESULT */ SetWindowTheme(System.IntPtr /* HWND */ hwnd /* in */, String pszSubAppName /* in, optional */, String pszSubIdList /* in, optional */);
    }
}
