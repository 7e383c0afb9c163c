using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for InitializationWindow.xaml
    /// </summary>
    public partial class InitializationWindow : Window
    {
        #region variables
        /// <summary>
        /// Only ShowErrors sets this, so the window refuses to close until initialization has
        /// reported that it has finished.
        /// </summary>
        bool _allowClose = false;
		
		/// <summary>
		/// variable corresponding to a different thread running in the background to initialize the search functionality
		/// </summary>
		volatile bool _finishedLoading = false;

        List<string> _filesFoundDuringInitializing;
        DateTime _lastIndexTimestamp;
        #endregion variables

        /// <summary>
        /// Constructor
        /// </summary>
        public InitializationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get files found during light initializing
        /// This is to pass the information to the UI thread for updating info during heavy initializing
        /// </summary>
        /// <returns></returns>
        internal List<string> GetPendingFiles()
        {
            // Null until SetPendingFiles has been called; OnWindowLoaded passes this value on as
            // it is.
            return _filesFoundDuringInitializing;
        }

        /// <summary>
        /// Set files found during light initializing.
        /// This is to pass the information to the UI thread for updating info during heavy initializing.
        /// </summary>
        /// <param name="files"></param>
        internal void SetPendingFiles(List<string> files)
        {
            this._filesFoundDuringInitializing = files;
        }

        /// <summary>
        /// Get last index timestamp
        /// </summary>
        /// <returns></returns>
        internal DateTime GetLastChecked()
        {
            return this._lastIndexTimestamp;
        }

        /// <summary>
        /// Set last index timestamp
        /// </summary>
        /// <param name="ts"></param>
        internal void SetLastChecked(DateTime ts)
        {
            this._lastIndexTimestamp = ts;
        }

        /// <summary>
        /// Do we need to close progress window? That's only after finishing loading everything.
        /// </summary>
        /// <returns></returns>
        internal bool IsLoadComplete()
        {
            // May be read from another thread; the field is volatile so a caller polling from
            // there sees the write made on the UI thread in ShowErrors.
            return _finishedLoading;
        }

        /// <summary>
        /// Handler when progress is reported.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="progressPercentage"></param>
        /// <param name="numFilesIndexed"></param>
        internal void ShowStatus(string message, int progressPercentage, int numFilesIndexed)
        {
            // Can be called from a worker thread; the text is set through the dispatcher because
            // WPF controls may only be touched on the thread that owns them.
            this.StatusText.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    // support formatted text
                    this.StatusText.Text = message;
                }));
        }

        /// <summary>
        /// Handler when finishing initializing
        /// </summary>
        /// <param name="chokedFileAndExceptions"></param>
        internal void ShowErrors(Dictionary<string, System.Exception> chokedFileAndExceptions)
        {
            // Queued to the UI thread. The dictionary must not be null; an empty one shows no
            // warning and only updates the status text.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    // update UI
                    this.StatusText.Text = StringResources.ReindexingComplete;

                    // report any choked files and/or exceptions
                    if (chokedFileAndExceptions.Count > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.AppendLine(StringResources.MsgBoxStructuredErrorMessage);
                        builder.AppendLine();
                        foreach (var entry in chokedFileAndExceptions)
                        {
                            // One line per entry: the key, then the message of its exception.
                            builder.AppendLine(string.Format("{0} : {1}", entry.Key, entry.Value.Message));
                        }

                        AppInfo.ShowMessage(builder.ToString(), MessageBoxImage.Warning, MessageBoxButton.OK);
                    }

                    // Both flags are set last, after the status text and any warning, so closing
                    // stays blocked until this point.
                    _finishedLoading = true;
                    _allowClose = true;
                }));
        }

        /// <summary>
        /// Window loaded event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // GetPendingFiles is read when the window loads, so SetPendingFiles must be called
            // before that for the list to reach StartBatchSearch.
            Title = AppInfo.GetProductName();

            // run search initialization on a different thread so that we will not block UI thread
            // and this window can show progress
            SearchEngine.StartBatchSearch(GetPendingFiles(),
                new ReadyCheck(ShowErrors),
                new ListSource(SetPendingFiles),
                new DateSource(ShowStatus));
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Cancels a Close() call from code as well as from the user until _allowClose is set.
            e.Cancel = !_allowClose;
        }
    }
}
