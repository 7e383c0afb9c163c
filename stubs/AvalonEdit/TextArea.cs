// Stand-in for AvalonEdit (not served by the registry): only the members Instant Text Finder calls; the document model is real, drawing is plain.
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing {
	/// <summary>The element inside the editor that holds the TextView</summary>
	public class TextArea : Decorator {
		internal TextArea(){
			TextView=new TextView();
			Child=TextView;
		}
		/// <summary>The editor's document</summary>
		public TextDocument Document => TextView.Document;
		/// <summary>The view that draws the text</summary>
		public TextView TextView { get; }
	}
}
