/*
 * Maps fixed integer ids to the strings that other code reads: regex fragments, format strings, a
 * query, file names and labels.
 */
using System.Collections.Generic;

/// <summary>
/// Resources2: the fixed strings that the engine and the screens read by id
/// </summary>
internal static class Resources2 {
	/// <summary>
	/// The table is built once, when the type is first used.
	/// </summary>
	private static readonly Dictionary<int,string> strings=new Dictionary<int,string>{
		{-1558126593,@"\b"},
		{-1558126608,@"\w"},
		{-1558126615,"\"\""},
		{-1558126623,"\""},
		{-1558126630,"''"},
		{-1558126638,"'"},
		{-1558126699,"*"},
		{-1558126706,".*"},
		{-1558126714,"."},
		{-1558126782,"Query {0:0} ms, scan {1:0} ms, index {2:0} ms, total {3:0} ms (validate {4:0} ms, read index {5:0} ms, list {6:0} ms)"},
		{-1558126850,"Data Source="},
		{-1558126928,"Enter a text to search for."},
		{-1558126942,@"\w+"},
		{-1558126957,"index.sqlite"},
		{-1558129815,"{0}.{1}.{2}.{3}"},
		{-1558129821,"0.0"},
		{-1558129839,"{0}.{1}"},
		{-1558130317,"Loading term statistics..."},
		{-1558130407,"SELECT term, COUNT(*) FROM terms GROUP BY term ORDER BY COUNT(*) DESC LIMIT {0}"},
		{-1558130635,"license.xml"},
		{-1558132588,@"\s+"},
		{-1558133697,"http://www.vendor.example/store"},
		{-1558133709,"Exit"},
	};

	/// <summary>
	/// GetString
	/// </summary>
	internal static string GetString(int id){
		// An id that is not in the table throws KeyNotFoundException; there is no fallback.
		return strings[id];
	}
}
