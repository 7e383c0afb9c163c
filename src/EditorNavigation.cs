/*
 * Editor helpers built on AvalonEdit for showing search results: scrolling to a line, colouring
 * matches and folding result sections. SearchHighlighter and SearchFoldingStrategy share a
 * SearchTerm array in which index i describes document line i+1. A line number of -1 marks a
 * header line, and -2 marks the line that closes a section. The highlighter paints header lines
 * light cyan and highlights each match found by SearchHelpers.FindMatchPositions on other lines.
 * The folding strategy folds from each header down to the next closing marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Rendering;

/// <summary>
/// Folder watcher registry
/// </summary>
internal sealed class WatcherRegistry {
	public WatcherRegistry() {
	}

	/// <summary>
	/// .NET FrameworkのSystem.IO.FileSystemWatcherクラスは、指定したディレクトリとファイルの変更を詳細に監視できる。
	/// </summary>
	private static Dictionary<string, Tuple<FileSystemWatcher, FileSystemWatcher>> watchers = new Dictionary<string, Tuple<FileSystemWatcher, FileSystemWatcher>>(StringComparer.InvariantCultureIgnoreCase);

	/// <summary>
	/// 監視フォルダリスト
	/// </summary>
	private static HashSet<string> watchPathList = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

	/// <summary>
	/// 監視フォルダ以下のファイル検索結果を再問合せフォルダリスト
	/// </summary>
	private static HashSet<string> dirtyPathList = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
}

/// <summary>
/// SearchItem
/// </summary>
internal sealed partial class SearchItem {
	private int _watchProcessId;
	private long _id;
	private string _watchPath;
	public SearchItem(){
		// A new item starts with no watch path.
		SetWatchPath(null);
	}

	internal void SetWatchPath(string value){
		_watchPath=value;
	}
}

/// <summary>
/// EditorNavigation
/// </summary>
internal sealed partial class EditorNavigation {
	public EditorNavigation() {
	}

	/// <summary>
	/// LoadMode: where ScrollToLine puts the line
	/// </summary>
	internal enum LoadMode {
		Top,
		Center,
		FocusOnMatch
	}

	/// <summary>
	/// ScrollToLine
	/// </summary>
	internal static void ScrollToLine(int lineNumber,TextEditor editor,LoadMode mode){
		TextDocument document=editor.TextArea.Document;
		if(document!=null){
			if(lineNumber<1){
				lineNumber=1;
			}
			if(lineNumber>document.LineCount){
				lineNumber=document.LineCount;
			}
			// LineTop gives the Y of the line's top edge in document coordinates, which
			// ScrollToVerticalOffset takes directly.
			Point position=editor.TextArea.TextView.GetVisualPosition(new TextViewPosition(lineNumber,1),VisualYPosition.LineTop);
			double offset=0d;
			if(mode==LoadMode.Top){
				offset=position.Y;
			}
			// Center and FocusOnMatch behave the same: the line's top lands half the editor height
			// below the viewport top, so Y 900 in a 400-high editor scrolls to 700.
			if(mode==LoadMode.Center || mode==LoadMode.FocusOnMatch){
				offset=position.Y-editor.ActualHeight/2d;
			}
			// The offset is clamped at 0 because lines near the top of the document cannot be
			// centred.
			editor.ScrollToVerticalOffset(Math.Max(0d,offset));
		}
	}

	/// <summary>
	/// SearchTerm
	/// </summary>
	internal sealed partial class SearchTerm {
		private string text;
		private int lineNumber;

		internal SearchTerm(string text,int lineNumber){
			SetText(text);
			SetLineNumber(lineNumber);
		}

		internal string GetText(){
			return text;
		}

		internal void SetText(string value){
			text=value;
		}

		internal int GetLineNumber(){
			return lineNumber;
		}

		internal void SetLineNumber(int value){
			lineNumber=value;
		}
	}

	/// <summary>
	/// SearchHighlighter
	/// </summary>
	public sealed partial class SearchHighlighter : DocumentColorizingTransformer {
		private SearchOptions options;
		private SearchTerm[] terms;
		private TextEditor editor;
		private Color highlightColor;

		public SearchHighlighter(SearchOptions options,SearchTerm[] terms,TextEditor editor){
			this.options=options;
			this.terms=terms;
			this.editor=editor;
			// Each highlighter starts with yellow; SetHighlightColor changes the colour used for
			// ranges painted afterwards.
			SetHighlightColor(HighlightColor);
		}

		internal static readonly Color HighlightColor=Colors.Yellow;
		internal static readonly Color ForegroundColor=Colors.Black;
		internal static readonly Color MismatchColor=Color.FromRgb(255,102,102);

		internal Color GetHighlightColor(){
			return highlightColor;
		}

		internal void SetHighlightColor(Color value){
			highlightColor=value;
		}

		/// <summary>
		/// ColorizeRange: a background over the document range
		/// </summary>
		private void ColorizeRange(int start,int end,Color color){
			// A fresh SolidColorBrush is created for every coloured range.
			ChangeLinePart(start,end,element=>element.TextRunProperties.SetBackgroundBrush(new SolidColorBrush(color)));
		}

		protected override void ColorizeLine(DocumentLine line){
			// While the search control's evaluation mode is on, every line is left uncoloured.
			if(InstantTextFinder.SearchControl.CurrentSetting.EvaluationMode){
				return;
			}
			int lineOffset=line.Offset;
			string text=CurrentContext.Document.GetText(line);
			int length=options.GetSearchText().Length;
			// Lines beyond the end of the term array get no colouring.
			if(terms!=null && terms.Length<=line.LineNumber-1){
				return;
			}
			// A header line (-1) is coloured across its whole length, and match highlighting is
			// skipped for it.
			if(terms!=null && terms[line.LineNumber-1].GetLineNumber()==-1){
				ColorizeRange(line.Offset,line.Offset+line.Length,Colors.LightCyan);
				return;
			}
			// The highlight length is the search text's length. For the text "ab" found at
			// positions 0 and 5 on a line starting at offset 100, offsets 100–102 and 105–107 are
			// coloured.
			foreach(int position in SearchHelpers.FindMatchPositions(text,options.GetSearchText(),options.GetMatchCase(),options.GetWholeWord())){
				ColorizeRange(lineOffset+position,lineOffset+position+length,GetHighlightColor());
			}
		}
	}

	/// <summary>
	/// SearchFoldingStrategy
	/// </summary>
	internal sealed class SearchFoldingStrategy : AbstractFoldingStrategy {
		private SearchTerm[] terms;

		public SearchFoldingStrategy(SearchTerm[] terms){
			this.terms=terms;
		}

		public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document,out int firstErrorOffset){
			// -1 means no error, since folding is computed from the term markers alone.
			firstErrorOffset=-1;
			var foldings=new List<NewFolding>();
			int headerIndex=0;
			for(int index=0;index<terms.Length;index++){
				// Only the latest header is remembered, so a -2 marker with no earlier header
				// folds from the top of the document.
				if(terms[index].GetLineNumber()==-1){
					headerIndex=index;
				}
				if(terms[index].GetLineNumber()==-2){
					foldings.Add(new NewFolding(Math.Max(document.GetOffset(headerIndex+2,0)-2,1),document.GetOffset(index+2,0)-2));
				}
			}
			return foldings;
		}
	}
}
