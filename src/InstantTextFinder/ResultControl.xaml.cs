/*
 * Shows a search report as one read-only text with a block per file, and lets the user filter it
 * and open hits. DisplayResult records every extension and file title as checked, then calls
 * SetFilter. SetFilter rebuilds three parallel sequences: the text lines, mTerms and mLineGroups,
 * so document line n always maps to index n-1. The filter window and a double-click both read this
 * state, so DisplayResult must run before either one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for ResultControl.xaml: the hits of a search, a block per file
    /// </summary>
    public partial class ResultControl : UserControl
    {
        SearchReport mReport;
        /// <summary>
        /// Extension to checked flag, with case-insensitive keys; the filter window receives this
        /// same dictionary.
        /// </summary>
        Dictionary<string, bool> mExts;
        Dictionary<string, bool> mHeaders;
        EditorNavigation.SearchTerm[] mTerms;
        /// <summary>
        /// The group that each shown line belongs to, index-aligned with mTerms.
        /// </summary>
        List<ValidationGroup> mLineGroups;
        FoldingManager mFoldingManager;
        FilterWindow mFilterWindow;

        public ResultControl()
        {
            InitializeComponent();
            // Installed once; every SetFilter call replaces the foldings through this manager.
            mFoldingManager = FoldingManager.Install(textEditor.TextArea);
        }

        /// <summary>
        /// shows every file of the report, with every extension and file checked in the filter
        /// </summary>
        internal void DisplayResult(SearchReport report)
        {
            mReport = report;
            // Because the comparer ignores case, ".txt" and ".TXT" share a single entry.
            mExts = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
            mHeaders = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ValidationGroup group in report.GetValidationGroups())
            {
                mExts[Path.GetExtension(group.GetTitle())] = true;
                mHeaders[group.GetTitle()] = true;
            }
            SetFilter(mExts, mHeaders);
        }

        /// <summary>
        /// shows only the files whose extension and header are checked:
        /// a header line (SearchTerm -1), a line per hit (SearchTerm = the file's line number), a closing line (SearchTerm -2)
        /// </summary>
        internal void SetFilter(Dictionary<string, bool> exts, Dictionary<string, bool> headers)
        {
            StringBuilder text = new StringBuilder();
            List<EditorNavigation.SearchTerm> terms = new List<EditorNavigation.SearchTerm>();
            mLineGroups = new List<ValidationGroup>();
            foreach (ValidationGroup group in mReport.GetValidationGroups())
            {
                // The indexers throw if a group's extension or title is missing, so the
                // dictionaries passed in must cover every group, as the ones built by
                // DisplayResult do.
                if (!exts[Path.GetExtension(group.GetTitle())] || !headers[group.GetTitle()])
                {
                    continue;
                }
                AddLine(text, terms, group, group.GetTitle(), -1);
                foreach (var message in group.GetMessages())
                {
                    // For example, a message with Key 12 and Value "foo" becomes the line "12:
                    // foo", with term line number 12.
                    AddLine(text, terms, group, string.Format("{0}: {1}", message.Key, message.Value), message.Key);
                }
                // A file with two hits takes four lines: header (-1), two hits, blank (-2).
                AddLine(text, terms, group, string.Empty, -2);
            }
            mTerms = terms.ToArray();
            // Clearing first keeps highlighters from piling up when the filter is applied again.
            textEditor.TextArea.TextView.LineTransformers.Clear();
            textEditor.TextArea.TextView.LineTransformers.Add(new EditorNavigation.SearchHighlighter(mReport.GetSearchOptions(), mTerms, textEditor));
            textEditor.Document.Text = text.ToString();
            // Runs after the text is set, so the fold offsets refer to the new document.
            new EditorNavigation.SearchFoldingStrategy(mTerms).UpdateFoldings(mFoldingManager, textEditor.Document);
        }

        private void AddLine(StringBuilder text, List<EditorNavigation.SearchTerm> terms, ValidationGroup group, string line, int lineNumber)
        {
            // The "\r\n" after every entry, including the last, leaves the document one empty line
            // longer than mTerms.
            text.Append(line).Append("\r\n");
            terms.Add(new EditorNavigation.SearchTerm(line, lineNumber));
            mLineGroups.Add(group);
        }

        private void OnFilterClick(object sender, RoutedEventArgs e)
        {
            // Created once and reused; each click reloads it with the current dictionaries.
            if (mFilterWindow == null)
            {
                mFilterWindow = new FilterWindow();
                mFilterWindow.Owner = MainWindow.Instance;
            }
            mFilterWindow.LoadFilters(this, mExts, mHeaders);
            mFilterWindow.Show();
        }

        /// <summary>
        /// opens the double-clicked hit in the right tab control
        /// </summary>
        private void OnEditorDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextViewPosition? position = textEditor.GetPositionFromPoint(e.GetPosition(textEditor));
            // Line <= mTerms.Length rejects the trailing empty line, and > 0 skips header and
            // closing lines.
            if (position.HasValue && position.Value.Line <= mTerms.Length && mTerms[position.Value.Line - 1].GetLineNumber() > 0)
            {
                int index = position.Value.Line - 1;
                MainWindow.Instance.TabControlRight.OpenFileTab(mReport.GetSearchOptions(), mLineGroups[index], mTerms[index].GetLineNumber());
            }
        }
    }
}
