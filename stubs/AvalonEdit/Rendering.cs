// Stand-in for AvalonEdit (not served by the registry): only the members Instant Text Finder calls; the document model is real, drawing is plain.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering {
	/// <summary>Which y coordinate GetVisualPosition returns</summary>
	public enum VisualYPosition { LineTop }

	/// <summary>What a transformer sees while it colorizes</summary>
	public interface ITextRunConstructionContext {
		/// <summary>The document being drawn</summary>
		TextDocument Document { get; }
	}

	/// <summary>Draws the document's lines with the backgrounds set by the line transformers</summary>
	public class TextView : FrameworkElement, ITextRunConstructionContext {
		TextDocument document;
		internal ScrollViewer ScrollOwner;
		internal TextView(){
			var transformers=new ObservableCollection<DocumentColorizingTransformer>();
			transformers.CollectionChanged+=(sender,e)=>Redraw();
			LineTransformers=transformers;
		}
		/// <summary>The shown document (may be null)</summary>
		public TextDocument Document {
			get{ return document; }
			internal set{
				if(document!=null) document.TextChanged-=OnTextChanged;
				document=value;
				if(document!=null) document.TextChanged+=OnTextChanged;
				Redraw();
			}
		}
		/// <summary>Transformers that colorize each drawn line</summary>
		public IList<DocumentColorizingTransformer> LineTransformers { get; }
		/// <summary>Top left of a position, computed from the font</summary>
		public Point GetVisualPosition(TextViewPosition position,VisualYPosition yPositionOption){
			return new Point((position.Column-1)*CharacterWidth,(position.Line-1)*LineHeight);
		}
		internal double LineHeight => TextElement.GetFontFamily(this).LineSpacing*TextElement.GetFontSize(this);
		internal double CharacterWidth => Format("x").WidthIncludingTrailingWhitespace;
		/// <summary>Widest line x number of lines</summary>
		protected override Size MeasureOverride(Size availableSize){
			if(document==null) return new Size();
			int widest=0;
			for(int number=1;number<=document.LineCount;number++) widest=Math.Max(widest,document.GetLineByNumber(number).Length);
			return new Size(widest*CharacterWidth,document.LineCount*LineHeight);
		}
		/// <summary>Draws the backgrounds and text of the lines in the viewport</summary>
		protected override void OnRender(DrawingContext drawingContext){
			drawingContext.DrawRectangle(Brushes.Transparent,null,new Rect(RenderSize));
			if(document==null) return;
			double lineHeight=LineHeight,characterWidth=CharacterWidth;
			int first=1,last=document.LineCount;
			if(ScrollOwner!=null){
				first=Math.Max(first,(int)(ScrollOwner.VerticalOffset/lineHeight)+1);
				last=Math.Min(last,(int)((ScrollOwner.VerticalOffset+ScrollOwner.ViewportHeight)/lineHeight)+1);
			}
			for(int number=first;number<=last;number++){
				DocumentLine line=document.GetLineByNumber(number);
				double y=(number-1)*lineHeight;
				foreach(DocumentColorizingTransformer transformer in LineTransformers){
					foreach(var span in transformer.ColorizeSpans(this,line)){
						int start=Math.Max(span.Start,line.Offset),end=Math.Min(span.End,line.EndOffset);
						if(end>start) drawingContext.DrawRectangle(span.Brush,null,new Rect((start-line.Offset)*characterWidth,y,(end-start)*characterWidth,lineHeight));
					}
				}
				if(line.Length>0) drawingContext.DrawText(Format(document.GetText(line)),new Point(0,y));
			}
		}
		/// <summary>Black text in the inherited font</summary>
		FormattedText Format(string text){
			var typeface=new Typeface(TextElement.GetFontFamily(this),TextElement.GetFontStyle(this),TextElement.GetFontWeight(this),TextElement.GetFontStretch(this));
			return new FormattedText(text,CultureInfo.CurrentCulture,FlowDirection.LeftToRight,typeface,TextElement.GetFontSize(this),Brushes.Black,VisualTreeHelper.GetDpi(this).PixelsPerDip);
		}
		void OnTextChanged(object sender,EventArgs e)=>Redraw();
		void Redraw(){
			InvalidateMeasure();
			InvalidateVisual();
		}
	}

	/// <summary>Base of transformers that colorize one document line at a time</summary>
	public abstract class DocumentColorizingTransformer {
		List<(int Start,int End,Brush Brush)> spans;
		/// <summary>The TextView while it colorizes</summary>
		protected ITextRunConstructionContext CurrentContext { get; private set; }
		/// <summary>Colorizes one line, calling ChangeLinePart</summary>
		protected abstract void ColorizeLine(DocumentLine line);
		/// <summary>Runs the action on an element for a range of document offsets and records its background</summary>
		protected void ChangeLinePart(int startOffset,int endOffset,Action<VisualLineElement> action){
			var element=new VisualLineElement();
			action(element);
			Brush brush=element.TextRunProperties.BackgroundBrush;
			if(brush!=null) spans?.Add((startOffset,endOffset,brush));
		}
		/// <summary>Colorizes one line and returns its background spans</summary>
		internal List<(int Start,int End,Brush Brush)> ColorizeSpans(ITextRunConstructionContext context,DocumentLine line){
			spans=new List<(int Start,int End,Brush Brush)>();
			CurrentContext=context;
			ColorizeLine(line);
			CurrentContext=null;
			return spans;
		}
	}

	/// <summary>A part of a line that a transformer changes</summary>
	public class VisualLineElement {
		internal VisualLineElement(){}
		/// <summary>The properties the transformer sets</summary>
		public VisualLineElementTextRunProperties TextRunProperties { get; } = new VisualLineElementTextRunProperties();
	}

	/// <summary>Drawing properties of a VisualLineElement</summary>
	public class VisualLineElementTextRunProperties {
		internal VisualLineElementTextRunProperties(){}
		/// <summary>The background brush, for the renderer</summary>
		internal Brush BackgroundBrush { get; private set; }
		/// <summary>Sets the background brush</summary>
		public void SetBackgroundBrush(Brush brush){
			BackgroundBrush=brush;
		}
	}
}
