// Stand-in for AvalonEdit (not served by the registry): only the members Instant Text Finder calls; the document model is real, drawing is plain.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit {
	/// <summary>A read-only text viewer: a ScrollViewer around a TextArea</summary>
	public class TextEditor : ScrollViewer {
		/// <summary>Creates the editor with an empty document</summary>
		public TextEditor(){
			TextArea=new TextArea();
			TextArea.TextView.ScrollOwner=this;
			Content=TextArea;
			HorizontalScrollBarVisibility=ScrollBarVisibility.Auto;
			VerticalScrollBarVisibility=ScrollBarVisibility.Auto;
			FontFamily=new FontFamily("Consolas, Courier New");
			ScrollChanged+=(sender,e)=>TextArea.TextView.InvalidateVisual();
			Document=new TextDocument();
		}
		/// <summary>The shown document (may be null)</summary>
		public TextDocument Document {
			get{ return TextArea.TextView.Document; }
			set{ TextArea.TextView.Document=value; }
		}
		/// <summary>The text area</summary>
		public TextArea TextArea { get; }
		/// <summary>Plain flag; the stand-in never edits</summary>
		public bool IsReadOnly { get; set; }
		/// <summary>Loads a file, detecting the encoding from a BOM, UTF-8 otherwise</summary>
		public void Load(string fileName){
			string text=File.ReadAllText(fileName,new UTF8Encoding(false));
			if(Document==null) Document=new TextDocument();
			Document.Text=text;
		}
		/// <summary>Line and column under a point relative to the editor</summary>
		public TextViewPosition? GetPositionFromPoint(Point point){
			if(Document==null) return null;
			int line=(int)Math.Floor((point.Y+VerticalOffset)/TextArea.TextView.LineHeight)+1;
			if(line<1||line>Document.LineCount) return null;
			int column=(int)Math.Floor((point.X+HorizontalOffset)/TextArea.TextView.CharacterWidth)+1;
			return new TextViewPosition(line,Math.Max(column,1));
		}
	}

	/// <summary>A 1-based line and column</summary>
	public struct TextViewPosition {
		/// <summary>Creates a position</summary>
		public TextViewPosition(int line,int column){
			Line=line;
			Column=column;
		}
		/// <summary>1-based line</summary>
		public int Line { get; }
		/// <summary>1-based column</summary>
		public int Column { get; }
	}
}
