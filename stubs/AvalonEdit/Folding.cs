// Stand-in for AvalonEdit (not served by the registry): only the members Instant Text Finder calls; the document model is real, drawing is plain.
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding {
	/// <summary>A folding range in document offsets</summary>
	public class NewFolding {
		/// <summary>Creates a folding</summary>
		public NewFolding(int startOffset,int endOffset){
			StartOffset=startOffset;
			EndOffset=endOffset;
		}
		/// <summary>Start offset</summary>
		public int StartOffset { get; }
		/// <summary>End offset</summary>
		public int EndOffset { get; }
	}

	/// <summary>Keeps the foldings of a text area (the stand-in does not draw them)</summary>
	public class FoldingManager {
		List<NewFolding> foldings=new List<NewFolding>();
		FoldingManager(){}
		/// <summary>Creates a folding manager for a text area</summary>
		public static FoldingManager Install(TextArea textArea){
			if(textArea==null) throw new ArgumentNullException(nameof(textArea));
			return new FoldingManager();
		}
		/// <summary>Replaces the kept foldings</summary>
		public void UpdateFoldings(IEnumerable<NewFolding> newFoldings,int firstErrorOffset){
			foldings=new List<NewFolding>(newFoldings);
		}
	}

	/// <summary>Base of strategies that compute foldings</summary>
	public abstract class AbstractFoldingStrategy {
		/// <summary>Computes the foldings of a document</summary>
		public abstract IEnumerable<NewFolding> CreateNewFoldings(TextDocument document,out int firstErrorOffset);
		/// <summary>Computes the foldings and hands them to the manager</summary>
		public void UpdateFoldings(FoldingManager manager,TextDocument document){
			IEnumerable<NewFolding> newFoldings=CreateNewFoldings(document,out int firstErrorOffset);
			manager.UpdateFoldings(newFoldings,firstErrorOffset);
		}
	}
}
