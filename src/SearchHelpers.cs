/*
 * Shared helpers for the search engine: SQLite command wrappers, two-way text replacement using
 * resource-defined string pairs, regex match positions for highlighting, and parsing of
 * semicolon-separated extension filters. QueryTable and QueryScalarInt catch every exception, pass
 * its message to SearchEngine.RaiseProgress, and return a fallback value instead of throwing.
 * Callers therefore have to recognise an empty table or the sentinel number as failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// SearchHelpers
/// </summary>
internal static class SearchHelpers {
	private static StringBuilder builder=new StringBuilder();

	/// <summary>
	/// Reset
	/// </summary>
	internal static void Reset(){
	}

	/// <summary>
	/// FormatTimings
	/// </summary>
	internal static string FormatTimings(SearchReport report){
		string format=Resources2.GetString(-1558126782);
		object[] values=new object[7];
		// The resource format receives seven millisecond values in this order: query, scan, index,
		// total, validate, read-index, list; placeholders {0}–{6} follow that order.
		values[0]=report.GetQueryTime().TotalMilliseconds;
		values[1]=report.GetScanTime().TotalMilliseconds;
		values[2]=report.GetIndexTime().TotalMilliseconds;
		values[3]=report.GetTotalTime().TotalMilliseconds;
		values[4]=report.GetValidateTime().TotalMilliseconds;
		values[5]=report.GetReadIndexTime().TotalMilliseconds;
		values[6]=report.GetListTime().TotalMilliseconds;
		return string.Format(format,values);
	}

	/// <summary>
	/// ExecuteSql
	/// </summary>
	internal static void ExecuteSql(SQLiteConnection connection,string commandText){
		using(var command=new SQLiteCommand(connection)){
			command.CommandText=commandText;
			command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// RunCommand
	/// </summary>
	internal static void RunCommand(SQLiteCommand command){
		command.ExecuteNonQuery();
	}

	/// <summary>
	/// EncodeText
	/// </summary>
	internal static string EncodeText(string text){
		return text.Replace(Resources2.GetString(-1558126638),Resources2.GetString(-1558126630)).Replace(Resources2.GetString(-1558126623),Resources2.GetString(-1558126615));
	}

	/// <summary>
	/// DecodeText
	/// </summary>
	internal static string DecodeText(string text){
		// DecodeText applies the same two replacement pairs with each pair reversed, in the same
		// sequence as EncodeText.
		return text.Replace(Resources2.GetString(-1558126630),Resources2.GetString(-1558126638)).Replace(Resources2.GetString(-1558126615),Resources2.GetString(-1558126623));
	}

	/// <summary>
	/// FindMatchPositions
	/// </summary>
	internal static int[] FindMatchPositions(string line,string searchText,bool matchCase,bool wholeWord){
		RegexOptions options=matchCase?RegexOptions.None:RegexOptions.IgnoreCase;
		MatchCollection matches=null;
		// Escaping makes the search text match literally, even when it contains regex
		// metacharacters.
		searchText=Regex.Escape(searchText);
		string prefix,suffix;
		if(wholeWord){
			// In whole-word mode a boundary pattern is added only at an end whose character
			// matches the resource test. At any other end, no boundary is required.
			prefix=Regex.IsMatch(searchText.Substring(0,1),Resources2.GetString(-1558126608))?Resources2.GetString(-1558126593):string.Empty;
			suffix=Regex.IsMatch(searchText.Substring(searchText.Length-1,1),Resources2.GetString(-1558126608))?Resources2.GetString(-1558126593):string.Empty;
			matches=Regex.Matches(line,prefix+searchText+suffix,options);
		}else{
			matches=Regex.Matches(line,searchText,options);
		}
		var positions=new List<int>();
		// Only the match start indexes are returned; SearchHighlighter adds the search text's
		// length to each one itself.
		foreach(Match match in matches){
			positions.Add(match.Index);
		}
		return positions.ToArray();
	}

	/// <summary>
	/// EnsureTrailingSeparator
	/// </summary>
	internal static string EnsureTrailingSeparator(string path){
		// The platform separator is appended when it is absent, so C:\Data becomes C:\Data\; an
		// empty path throws on the index.
		if(path[path.Length-1]!=Path.DirectorySeparatorChar){
			path=string.Concat(path,Path.DirectorySeparatorChar);
		}
		return path;
	}

	/// <summary>
	/// ParseExtensionFilter
	/// </summary>
	internal static bool ParseExtensionFilter(string value,out string[] extensions){
		extensions=null;
		if(string.IsNullOrWhiteSpace(value)){
			// Blank input returns true with null extensions, meaning no filter.
			return true;
		}
		var set=new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
		string trimmed=value.Trim();
		// Entries are split on ';', then trimmed, lower-cased and de-duplicated
		// case-insensitively.
		string[] items=trimmed.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
		foreach(string item in items){
			string extension=null;
			string entry=item.Trim();
			// An entry without the resource separator gets it prepended. An entry containing it
			// keeps the text from its last occurrence. An entry ending in it becomes empty.
			int index=entry.LastIndexOf(Resources2.GetString(-1558126714));
			if(index==-1){
				extension=Resources2.GetString(-1558126714)+entry;
			}else if(index+1<entry.Length){
				extension=entry.Substring(index);
			}else if(index+1==entry.Length){
				extension=string.Empty;
			}
			if(extension!=null){
				set.Add(extension.Trim().ToLower());
			}
		}
		foreach(string extension in set){
			// If one particular extension is present, the whole filter is cancelled: the method
			// returns true with null.
			if(extension==Resources2.GetString(-1558126706)){
				extensions=null;
				return true;
			}
		}
		foreach(string extension in set){
			// Any extension containing the second resource string makes the filter invalid, and
			// the method returns false.
			if(extension.IndexOf(Resources2.GetString(-1558126699))!=-1){
				return false;
			}
		}
		var sorted=new List<string>(set);
		// Valid extensions come back sorted, so equal filters yield equal arrays.
		sorted.Sort();
		extensions=sorted.ToArray();
		return true;
	}

	/// <summary>
	/// ReportFailure
	/// </summary>
	internal static void ReportFailure(string message){
	}

	/// <summary>
	/// QueryTable
	/// </summary>
	internal static DataTable QueryTable(SQLiteCommand command){
		var result=new DataTable();
		// CaseSensitive makes the table's own string comparisons, such as Select filters,
		// case-sensitive.
		result.CaseSensitive=true;
		try{
			SQLiteDataReader reader=command.ExecuteReader();
			result.Load(reader);
			reader.Close();
		}
		catch(Exception exception){
			SearchEngine.RaiseProgress(exception.Message,0,0);
			ReportFailure(exception.ToString());
		}
		// After a failure, the caller receives the table as it stands, which may be empty.
		return result;
	}

	/// <summary>
	/// QueryScalarInt
	/// </summary>
	internal static int QueryScalarInt(SQLiteCommand command){
		// On failure the result is the sentinel short.MinValue (-32768). On success the scalar is
		// unboxed from long, because SQLite hands back integers as Int64.
		int result=short.MinValue;
		try{
			result=(int)(long)command.ExecuteScalar();
		}
		catch(Exception exception){
			SearchEngine.RaiseProgress(exception.Message,0,0);
			ReportFailure(exception.ToString());
		}
		return result;
	}
}
