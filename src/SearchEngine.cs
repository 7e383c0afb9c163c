using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// SearchEngine
/// </summary>
internal static partial class SearchEngine {
	/// <summary>
	/// progress handler
	/// </summary>
	private static event DateSource ProgressChanged;

	/// <summary>
	/// the largest file to index, in KB
	/// </summary>
	internal static int MaxFileSizeToIndexInKB;

	/// <summary>
	/// ErrorCount
	/// </summary>
	internal static int ErrorCount;

	/// <summary>
	/// sqlite index file name
	/// </summary>
	internal static string DatabasePath;

	/// <summary>
	/// TokenRegex
	/// </summary>
	internal static readonly Regex TokenRegex;

	/// <summary>
	/// ResultHandler
	/// </summary>
	internal static ReadyCheck ResultHandler;

	/// <summary>
	/// Exclusions
	/// </summary>
	internal static HashSet<string> Exclusions;

	/// <summary>
	/// lock object for the sqlite database
	/// </summary>
	internal static object dbLock;

	/// <summary>
	/// busy flag
	/// </summary>
	private static bool busy;

	/// <summary>
	/// constructor initialize
	/// </summary>
	static SearchEngine() {
		ErrorCount=0;
		DatabasePath=string.Empty;
		// The pattern is built once here and shared by every search thread.
		TokenRegex=new Regex(Resources2.GetString(-1558126942));
		Exclusions=new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
		dbLock=new object();
		SetBusy(false);
	}

	/// <summary>
	/// Return sqlite Connection String (DataSource=file name)
	/// </summary>
	internal static string GetConnectionString(){
		return Resources2.GetString(-1558126850)+GetDatabasePath();
	}

	/// <summary>
	/// Return sqlite index file name
	/// </summary>
	public static string GetDatabasePath(){
		// The path is resolved on first use and cached, and whitespace counts as unset. If the
		// data folder is empty, the bare file name is used relative to the current directory.
		if (string.IsNullOrWhiteSpace(DatabasePath)){
			DatabasePath=Path.Combine(AppInfo.GetAppDataFolder(),Resources2.GetString(-1558126957));
		}
		return DatabasePath;
	}

	/// <summary>
	/// IsBusy
	/// </summary>
	internal static bool IsBusy(){
		return busy;
	}

	/// <summary>
	/// SetBusy
	/// </summary>
	internal static void SetBusy(bool value){
		busy=value;
	}

	/// <summary>
	/// ParseExclusions
	/// </summary>
	internal static HashSet<string> ParseExclusions(string value){
		// Returns an empty set, never null, when the value is blank, invalid, or has no extension
		// list.
		var results=new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
		string[] items;
		if(!string.IsNullOrWhiteSpace(value) && SearchHelpers.ParseExtensionFilter(value,out items) && items!=null){
			foreach(var item in items){
				results.Add(item);
			}
		}
		return results;
	}

	/// <summary>
	/// SetExclusions
	/// </summary>
	internal static void SetExclusions(string value){
		// The whole set is replaced, and code that already holds the old set keeps it.
		Exclusions=ParseExclusions(value);
	}

	/// <summary>
	/// StartSearch
	/// </summary>
	internal static void StartSearch(SearchOptions options,ReadyCheck readyCheck,ResultWriter callback,DateSource progress){
		// Each call starts a new thread. ResultHandler and ProgressChanged are static, so a later
		// search replaces the handlers of one still running.
		SearchStartInfo info=new SearchStartInfo();
		info.Options=options;
		info.Callback=callback;
		ResultHandler=readyCheck;
		ProgressChanged=progress;
		new Thread(info.Run).Start();
	}

	/// <summary>
	/// ValidateSearchTerms
	/// </summary>
	internal static IList<Exception> ValidateSearchTerms(SearchOptions options){
		var errors=new List<Exception>();
		// Blank pieces are dropped, and only an empty term list is reported. A null search text
		// makes Regex.Split throw.
		string[] parts=Regex.Split(options.GetSearchText(),Resources2.GetString(-1558132588));
		var terms=new List<string>();
		foreach(var part in parts){
			if(!string.IsNullOrWhiteSpace(part)){
				terms.Add(part);
			}
		}
		if(terms.Count==0){
			errors.Add(new ArgumentException(Resources2.GetString(-1558126928)));
		}
		return errors;
	}

	/// <summary>
	/// StartBatchSearch
	/// </summary>
	internal static void StartBatchSearch(List<string> files,ReadyCheck readyCheck,ListSource filesFound,DateSource progress){
		BatchStartInfo info=new BatchStartInfo();
		info.Files=files;
		info.FilesFound=filesFound;
		info.Progress=progress;
		// Progress is shared through the static event, so batch and normal searches overwrite each
		// other's handler.
		ProgressChanged=info.Progress;
		ResultHandler=readyCheck;
		new Thread(info.Run).Start();
	}

	/// <summary>
	/// LoadTermCounts
	/// </summary>
	private static void LoadTermCounts(){
		RaiseProgress(Resources2.GetString(-1558130317),0,0);
		try{
			DataTable table=null;
			// Only the query holds dbLock, and the rows are copied into TermCounts after it is
			// released.
			lock(dbLock){
				using(var connection=new SQLiteConnection(GetConnectionString())){
					connection.Open();
					using(var command=new SQLiteCommand(connection)){
						// 200 is the only format argument of the query text.
						command.CommandText=string.Format(Resources2.GetString(-1558130407),200);
						table=SearchHelpers.QueryTable(command);
					}
				}
			}
			// The counts are cleared even after a failed query, because QueryTable then returns an
			// empty table.
			TermStatistics.TermCounts.Clear();
			if(table!=null){
				foreach(DataRow row in table.Rows){
					// For duplicate terms, including ones that differ only in case, the first row
					// wins. Column 1 must hold an SQLite integer. Any other type throws and ends
					// the loop, leaving the rows added before it.
					if(!TermStatistics.TermCounts.ContainsKey(row[0].ToString())){
						TermStatistics.TermCounts.Add(row[0].ToString(),(int)(long)row[1]);
					}
				}
			}
		}
		catch(Exception){
		}
	}

	/// <summary>
	/// RaiseProgress
	/// </summary>
	internal static void RaiseProgress(string message,int progressPercentage,int numFilesIndexed){
		// Progress is optional. The handler runs on whichever thread calls this, including the
		// search threads.
		if(ProgressChanged!=null){
			ProgressChanged(message,progressPercentage,numFilesIndexed);
		}
	}

	/// <summary>
	/// SearchStartInfo
	/// </summary>
	private sealed partial class SearchStartInfo {
		public SearchOptions Options;
		public ResultWriter Callback;
	}

	/// <summary>
	/// BatchStartInfo
	/// </summary>
	private sealed partial class BatchStartInfo {
		public List<string> Files;
		public ListSource FilesFound;
		public DateSource Progress;
	}
}
