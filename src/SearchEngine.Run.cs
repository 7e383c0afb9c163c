using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// SearchEngine: the index file and the search and reindex runs
/// </summary>
internal static partial class SearchEngine {
	/// <summary>
	/// index schema: the indexed files with their modified time, and their distinct lower-case terms
	/// </summary>
	private const string SchemaSql="CREATE TABLE IF NOT EXISTS files (id INTEGER PRIMARY KEY, path TEXT NOT NULL UNIQUE, modified INTEGER NOT NULL);"+
		"CREATE TABLE IF NOT EXISTS terms (file_id INTEGER NOT NULL, term TEXT NOT NULL, PRIMARY KEY (file_id, term));";

	/// <summary>
	/// OpenConnection: opens the index file, creating it when missing
	/// </summary>
	private static SQLiteConnection OpenConnection(){
		// Harmless on each open: both tables are created only when missing.
		var connection=new SQLiteConnection(GetConnectionString());
		connection.Open();
		SearchHelpers.ExecuteSql(connection,SchemaSql);
		return connection;
	}

	/// <summary>
	/// IsIndexable: not a skipped extension, not above the size limit
	/// </summary>
	private static bool IsIndexable(FileInfo file){
		// The limit is in KB, multiplied as a long; a limit of 1 lets files of up to 1024 bytes
		// through.
		return !Exclusions.Contains(file.Extension) && file.Length<=MaxFileSizeToIndexInKB*1024L;
	}

	/// <summary>
	/// ListFiles: the folder's files that the options and the limits let through
	/// </summary>
	private static List<string> ListFiles(SearchOptions options){
		string[] extensions;
		if(!SearchHelpers.ParseExtensionFilter(options.GetFileFilter(),out extensions)){
			throw new ArgumentException("The file filter is not valid: "+options.GetFileFilter());
		}
		var files=new List<string>();
		SearchOption depth=options.GetIncludeSubfolders()?SearchOption.AllDirectories:SearchOption.TopDirectoryOnly;
		// Full paths match those the index stores and the prefix check in Run. A missing folder
		// throws, ending the run with an error.
		foreach(string path in Directory.GetFiles(Path.GetFullPath(options.GetFolderPath()),"*",depth)){
			var file=new FileInfo(path);
			if(IsIndexable(file) && (extensions==null || Array.IndexOf(extensions,file.Extension.ToLower())>=0)){
				files.Add(path);
			}
		}
		// Ordinal order fixes the scan order, and so the order of the result groups.
		files.Sort(StringComparer.Ordinal);
		return files;
	}

	/// <summary>
	/// LoadIndexedFiles: path and modified time of every indexed file
	/// </summary>
	private static Dictionary<string,long> LoadIndexedFiles(SQLiteConnection connection){
		var files=new Dictionary<string,long>(StringComparer.Ordinal);
		using(var command=new SQLiteCommand(connection)){
			command.CommandText="SELECT path, modified FROM files";
			foreach(DataRow row in SearchHelpers.QueryTable(command).Rows){
				files[(string)row[0]]=(long)row[1];
			}
		}
		return files;
	}

	/// <summary>
	/// IsChanged: the file is gone or was written since it was indexed
	/// </summary>
	private static bool IsChanged(string path,long modified){
		// Any other write time counts, earlier or later; a missing file counts too, so its rows
		// get dropped.
		return !File.Exists(path) || File.GetLastWriteTimeUtc(path).Ticks!=modified;
	}

	/// <summary>
	/// IndexFiles: indexes the files that exist and may be indexed, drops the others
	/// </summary>
	private static void IndexFiles(SQLiteConnection connection,IList<string> files,Dictionary<string,Exception> errors){
		for(int index=0;index<files.Count;index++){
			string path=files[index];
			// Percent after this file, e.g. file 3 of 8 gives 37.
			RaiseProgress(path,(index+1)*100/files.Count,index+1);
			try{
				// One transaction per file: a failure rolls back only that file and the loop goes
				// on. A file that is gone, excluded or now too big keeps no rows.
				using(SQLiteTransaction transaction=connection.BeginTransaction()){
					using(var command=new SQLiteCommand(connection)){
						command.CommandText="DELETE FROM terms WHERE file_id IN (SELECT id FROM files WHERE path=@path); DELETE FROM files WHERE path=@path";
						command.Parameters.AddWithValue("@path",path);
						SearchHelpers.RunCommand(command);
					}
					var file=new FileInfo(path);
					if(file.Exists && IsIndexable(file)){
						IndexFile(connection,file);
					}
					transaction.Commit();
				}
			}
			catch(Exception exception){
				AddError(errors,path,exception);
			}
		}
	}

	/// <summary>
	/// GetTerms: the distinct lower-case TokenRegex terms of a text, as indexed and as searched for
	/// </summary>
	private static HashSet<string> GetTerms(string text){
		// Terms must be distinct, as (file_id, term) is the key of the terms table.
		var terms=new HashSet<string>(StringComparer.Ordinal);
		foreach(Match match in TokenRegex.Matches(text)){
			terms.Add(match.Value.ToLowerInvariant());
		}
		return terms;
	}

	/// <summary>
	/// IndexFile: stores the file and its distinct lower-case terms
	/// </summary>
	private static void IndexFile(SQLiteConnection connection,FileInfo file){
		HashSet<string> terms=GetTerms(File.ReadAllText(file.FullName));
		using(var command=new SQLiteCommand(connection)){
			command.CommandText="INSERT INTO files (path, modified) VALUES (@path, @modified); SELECT last_insert_rowid()";
			command.Parameters.AddWithValue("@path",file.FullName);
			command.Parameters.AddWithValue("@modified",file.LastWriteTimeUtc.Ticks);
			long id=(long)command.ExecuteScalar();
			command.CommandText="INSERT INTO terms (file_id, term) VALUES (@id, @term)";
			command.Parameters.Clear();
			command.Parameters.AddWithValue("@id",id);
			SQLiteParameter term=command.Parameters.AddWithValue("@term",string.Empty);
			foreach(string value in terms){
				term.Value=value;
				SearchHelpers.RunCommand(command);
			}
		}
	}

	/// <summary>
	/// FindCandidates: the indexed files whose terms contain each token of the search text
	/// </summary>
	private static HashSet<string> FindCandidates(SQLiteConnection connection,string searchText){
		var candidates=new HashSet<string>(StringComparer.Ordinal);
		using(var command=new SQLiteCommand(connection)){
			var sql=new StringBuilder("SELECT path FROM files");
			int number=0;
			// Each token adds an EXISTS with a substring test, all ANDed, so "phab" finds the term
			// "alphabet"; with no tokens every indexed file is a candidate. ScanFile applies the
			// exact rules.
			foreach(string token in GetTerms(searchText)){
				number++;
				sql.Append(number==1?" WHERE ":" AND ");
				sql.Append("EXISTS (SELECT 1 FROM terms WHERE file_id=files.id AND instr(term, @t"+number+")>0)");
				command.Parameters.AddWithValue("@t"+number,token);
			}
			command.CommandText=sql.ToString();
			foreach(DataRow row in SearchHelpers.QueryTable(command).Rows){
				candidates.Add((string)row[0]);
			}
		}
		return candidates;
	}

	/// <summary>
	/// ScanFile: one group per file with a line per match
	/// </summary>
	private static ValidationGroup ScanFile(string path,SearchOptions options,Regex regex){
		ValidationGroup group=null;
		string[] lines=File.ReadAllLines(path);
		for(int index=0;index<lines.Length;index++){
			// Regex searches ignore whole word and match within single lines.
			int count=regex!=null?regex.Matches(lines[index]).Count:SearchHelpers.FindMatchPositions(lines[index],options.GetSearchText(),options.GetMatchCase(),options.GetWholeWord()).Length;
			for(int match=0;match<count;match++){
				if(group==null){
					group=new ValidationGroup(path);
				}
				// A line with two matches is added twice under one line number.
				group.AddMessage(index+1,lines[index]);
			}
		}
		return group;
	}

	/// <summary>
	/// AddError: a file that failed
	/// </summary>
	private static void AddError(Dictionary<string,Exception> errors,string path,Exception exception){
		// A later error for a path replaces the earlier one, while ErrorCount counts both.
		errors[path]=exception;
		ErrorCount++;
	}

	/// <summary>
	/// SearchStartInfo
	/// </summary>
	private sealed partial class SearchStartInfo {
		/// <summary>
		/// Run: validate, list, bring the index up to date, find the candidates and scan them
		/// </summary>
		public void Run(){
			SetBusy(true);
			var report=new SearchReport();
			report.SetSearchOptions(Options);
			var errors=new Dictionary<string,Exception>(StringComparer.Ordinal);
			Stopwatch total=Stopwatch.StartNew();
			Stopwatch step=Stopwatch.StartNew();
			try{
				report.SetErrors(ValidateSearchTerms(Options));
				report.SetValidateTime(step.Elapsed);
				if(report.GetErrors().Count==0){
					Regex regex=Options.GetUseRegex()?new Regex(Options.GetSearchText(),Options.GetMatchCase()?RegexOptions.None:RegexOptions.IgnoreCase):null;
					step.Restart();
					List<string> files=ListFiles(Options);
					report.SetListTime(step.Elapsed);
					HashSet<string> candidates=null;
					// dbLock keeps search and reindex runs off the index at the same time;
					// scanning follows after it is released.
					lock(dbLock){
						using(SQLiteConnection connection=OpenConnection()){
							step.Restart();
							Dictionary<string,long> indexed=LoadIndexedFiles(connection);
							report.SetReadIndexTime(step.Elapsed);
							step.Restart();
							var pending=new List<string>();
							foreach(string path in files){
								long modified;
								if(!indexed.TryGetValue(path,out modified) || IsChanged(path,modified)){
									pending.Add(path);
								}
							}
							// Indexed files under the folder that are gone are added so their rows
							// go. The trailing separator keeps files2 from matching files.
							string folder=SearchHelpers.EnsureTrailingSeparator(Path.GetFullPath(Options.GetFolderPath()));
							foreach(string path in indexed.Keys){
								if(path.StartsWith(folder,StringComparison.Ordinal) && !File.Exists(path)){
									pending.Add(path);
								}
							}
							IndexFiles(connection,pending,errors);
							report.SetIndexTime(step.Elapsed);
							step.Restart();
							// Regex searches skip the index: candidates stay null and every listed
							// file is scanned.
							if(regex==null){
								candidates=FindCandidates(connection,Options.GetSearchText());
							}
							report.SetQueryTime(step.Elapsed);
						}
					}
					step.Restart();
					foreach(string path in files){
						if(candidates==null || candidates.Contains(path)){
							try{
								ValidationGroup group=ScanFile(path,Options,regex);
								if(group!=null){
									report.GetValidationGroups().Add(group);
								}
							}
							catch(Exception exception){
								AddError(errors,path,exception);
							}
						}
					}
					report.SetScanTime(step.Elapsed);
				}
			}
			catch(Exception exception){
				// A run-level error; the UI then adds no result tab.
				report.GetErrors().Add(exception);
			}
			finally{
				foreach(var entry in errors){
					report.GetFileErrors().Add(Tuple.Create(entry.Key,entry.Value));
				}
				report.SetTotalTime(total.Elapsed);
				SetBusy(false);
			}
			// The report goes out before the end signal, so a caller waiting on that signal can
			// read it.
			Callback(report);
			ResultHandler(errors);
		}
	}

	/// <summary>
	/// BatchStartInfo
	/// </summary>
	private sealed partial class BatchStartInfo {
		/// <summary>
		/// Run: reindex the given files, or with none given the indexed files changed or deleted since
		/// </summary>
		public void Run(){
			SetBusy(true);
			var errors=new Dictionary<string,Exception>(StringComparer.Ordinal);
			try{
				lock(dbLock){
					using(SQLiteConnection connection=OpenConnection()){
						// With no files given, every indexed file that changed or is gone is
						// reindexed, whatever its folder.
						if(Files==null){
							Files=new List<string>();
							foreach(var entry in LoadIndexedFiles(connection)){
								if(IsChanged(entry.Key,entry.Value)){
									Files.Add(entry.Key);
								}
							}
						}
						FilesFound(Files);
						IndexFiles(connection,Files,errors);
					}
				}
				LoadTermCounts();
			}
			catch(Exception exception){
				// A failure of the whole run is keyed by the database path.
				AddError(errors,GetDatabasePath(),exception);
			}
			finally{
				SetBusy(false);
			}
			ResultHandler(errors);
		}
	}
}
