/*
 * Static lookup tables: Lookups holds a case-sensitive count map and a case-insensitive name set,
 * and TermStatistics.TermCounts holds the per-term counts refilled by SearchEngine.LoadTermCounts.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Lookups
/// </summary>
internal static class Lookups {
	private static SearchReport report;
	private static Dictionary<string,int> counts;
	private static HashSet<string> names;

	static Lookups(){
		counts=new Dictionary<string,int>(StringComparer.InvariantCulture);
		names=new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
	}
}

/// <summary>
/// TermStatistics
/// </summary>
internal static class TermStatistics {
	internal static Dictionary<string,int> TermCounts=new Dictionary<string,int>(StringComparer.InvariantCultureIgnoreCase);
}
