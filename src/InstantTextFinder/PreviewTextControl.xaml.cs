using System.Windows.Controls;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for PreviewTextControl.xaml: a hit's file with the matches highlighted
    /// </summary>
    public partial class PreviewTextControl : UserControl
    {
        public PreviewTextControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// loads the hit's file, highlights the matches and scrolls to the line
        /// </summary>
        internal void LoadFileMetaDataPreview(ValidationGroup resultHit, SearchOptions searchOptions, int lineNumber, EditorNavigation.LoadMode mode)
        {
            textEditor.Load(resultHit.GetTitle());
            textEditor.TextArea.TextView.LineTransformers.Add(new EditorNavigation.SearchHighlighter(searchOptions, null, textEditor));
            EditorNavigation.ScrollToLine(lineNumber, textEditor, mode);
        }

        /// <summary>
        /// lets go of the document and the highlighter
        /// </summary>
        internal void ClearTagReferenceToAllowReleasingResources()
        {
            textEditor.TextArea.TextView.LineTransformers.Clear();
            textEditor.Document = null;
        }
    }
}
