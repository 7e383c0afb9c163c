// Stand-in for AvalonEdit (not served by the registry): only the members Instant Text Finder calls; the document model is real, drawing is plain.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document {
	/// <summary>A text split into lines on "\r\n", "\n" and "\r"</summary>
	public class TextDocument {
		string text="";
		List<DocumentLine> lines=Split("");
		/// <summary>Raised after Text is set</summary>
		public event EventHandler TextChanged;
		/// <summary>The whole text; setting it re-splits the lines</summary>
		public string Text {
			get{ return text; }
			set{
				text=value??"";
				lines=Split(text);
				TextChanged?.Invoke(this,EventArgs.Empty);
			}
		}
		/// <summary>Number of lines (at least 1)</summary>
		public int LineCount => lines.Count;
		/// <summary>The line with the 1-based number</summary>
		public DocumentLine GetLineByNumber(int number){
			if(number<1||number>lines.Count) throw new ArgumentOutOfRangeException(nameof(number),number,"Value must be between 1 and "+lines.Count);
			return lines[number-1];
		}
		/// <summary>Offset of a 1-based line and column, clamped to the line</summary>
		public int GetOffset(int line,int column){
			DocumentLine documentLine=GetLineByNumber(line);
			if(column<=0) return documentLine.Offset;
			if(column>documentLine.Length) return documentLine.EndOffset;
			return documentLine.Offset+column-1;
		}
		/// <summary>Text of a line without its delimiter</summary>
		public string GetText(DocumentLine line){
			return text.Substring(line.Offset,line.Length);
		}
		/// <summary>Splits a text into lines</summary>
		static List<DocumentLine> Split(string s){
			var result=new List<DocumentLine>();
			int start=0;
			for(int i=0;i<s.Length;i++){
				if(s[i]!='\r'&&s[i]!='\n') continue;
				result.Add(new DocumentLine(start,i-start,result.Count+1));
				if(s[i]=='\r'&&i+1<s.Length&&s[i+1]=='\n') i++;
				start=i+1;
			}
			result.Add(new DocumentLine(start,s.Length-start,result.Count+1));
			return result;
		}
	}

	/// <summary>One line of a TextDocument</summary>
	public class DocumentLine {
		internal DocumentLine(int offset,int length,int lineNumber){
			Offset=offset;
			Length=length;
			LineNumber=lineNumber;
		}
		/// <summary>Offset of the first character</summary>
		public int Offset { get; }
		/// <summary>Length without the delimiter</summary>
		public int Length { get; }
		/// <summary>1-based line number</summary>
		public int LineNumber { get; }
		/// <summary>Offset after the last character, before the delimiter</summary>
		public int EndOffset => Offset+Length;
	}
}
