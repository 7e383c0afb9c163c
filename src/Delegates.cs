using System;
using System.Collections.Generic;

/// <summary>
/// progress of a run: message, percent done, files indexed
/// </summary>
internal delegate void DateSource(string message,int progressPercentage,int numFilesIndexed);

/// <summary>
/// end of a run, with the files that failed
/// </summary>
internal delegate void ReadyCheck(Dictionary<string,Exception> errors);

/// <summary>
/// files found before the heavy part of a reindex
/// </summary>
internal delegate void ListSource(List<string> files);

/// <summary>
/// a search's result
/// </summary>
internal delegate void ResultWriter(SearchReport report);
