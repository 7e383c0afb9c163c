/// <summary>
/// SearchOptions
/// </summary>
internal sealed class SearchOptions {
	/// <summary>
	/// The text to search for; the highlighter measures highlight length from it, and
	/// FindMatchPositions escapes it.
	/// </summary>
	private string searchText;
	private string folderPath;
	private string fileFilter;
	/// <summary>
	/// matchCase and wholeWord are passed into SearchHelpers.FindMatchPositions by
	/// SearchHighlighter.
	/// </summary>
	private bool matchCase;
	private bool wholeWord;
	private bool useRegex;
	private bool includeSubfolders;

	/// <summary>
	/// A new instance leaves the text, folder and filter null and every flag false, so callers must
	/// set what they rely on.
	/// </summary>
	public SearchOptions() {
	}

	internal string GetSearchText(){
		return searchText;
	}

	internal void SetSearchText(string value){
		searchText=value;
	}

	internal string GetFolderPath(){
		return folderPath;
	}

	internal void SetFolderPath(string value){
		folderPath=value;
	}

	internal string GetFileFilter(){
		return fileFilter;
	}

	internal void SetFileFilter(string value){
		fileFilter=value;
	}

	internal bool GetMatchCase(){
		return matchCase;
	}

	internal void SetMatchCase(bool value){
		matchCase=value;
	}

	internal bool GetWholeWord(){
		return wholeWord;
	}

	internal void SetWholeWord(bool value){
		wholeWord=value;
	}

	internal bool GetUseRegex(){
		return useRegex;
	}

	internal void SetUseRegex(bool value){
		useRegex=value;
	}

	internal bool GetIncludeSubfolders(){
		return includeSubfolders;
	}

	internal void SetIncludeSubfolders(bool value){
		includeSubfolders=value;
	}
}
