/*
 * Collects the results of one search: its options, grouped validation messages, general and
 * per-file errors, and the time taken by each phase, which SearchHelpers.FormatTimings turns into
 * text. ValidationGroup counts every message it is given, but it keeps only the first message for
 * each line number, ordered by line. GetResultItemCount sums those counts across all groups. The
 * report constructor creates the three lists empty so callers can add to them at once; the options
 * and both item maps stay null until set.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// SearchReport
/// </summary>
internal sealed partial class SearchReport {
	private SearchOptions options;
	private IList<ValidationGroup> validationGroups;
	private IList<Exception> errors;
	private IList<Tuple<string,Exception>> fileErrors;
	private TimeSpan validateTime;
	private TimeSpan listTime;
	private TimeSpan indexTime;
	private TimeSpan queryTime;
	private TimeSpan scanTime;
	private TimeSpan readIndexTime;
	private TimeSpan totalTime;
	private Dictionary<string,SearchItem> itemMap;
	private Dictionary<string,SearchItem> secondaryItemMap;

	internal SearchReport(){
		SetValidationGroups(new List<ValidationGroup>());
		SetFileErrors(new List<Tuple<string,Exception>>());
		SetErrors(new List<Exception>());
	}

	internal SearchOptions GetSearchOptions(){
		return options;
	}

	internal void SetSearchOptions(SearchOptions value){
		options=value;
	}

	internal IList<ValidationGroup> GetValidationGroups(){
		return validationGroups;
	}

	internal void SetValidationGroups(IList<ValidationGroup> value){
		validationGroups=value;
	}

	internal IList<Exception> GetErrors(){
		return errors;
	}

	internal void SetErrors(IList<Exception> value){
		errors=value;
	}

	internal IList<Tuple<string,Exception>> GetFileErrors(){
		return fileErrors;
	}

	internal void SetFileErrors(IList<Tuple<string,Exception>> value){
		fileErrors=value;
	}

	internal TimeSpan GetValidateTime(){
		return validateTime;
	}

	internal void SetValidateTime(TimeSpan value){
		validateTime=value;
	}

	internal TimeSpan GetListTime(){
		return listTime;
	}

	internal void SetListTime(TimeSpan value){
		listTime=value;
	}

	internal TimeSpan GetIndexTime(){
		return indexTime;
	}

	internal void SetIndexTime(TimeSpan value){
		indexTime=value;
	}

	internal TimeSpan GetQueryTime(){
		return queryTime;
	}

	internal void SetQueryTime(TimeSpan value){
		queryTime=value;
	}

	internal TimeSpan GetScanTime(){
		return scanTime;
	}

	internal void SetScanTime(TimeSpan value){
		scanTime=value;
	}

	internal TimeSpan GetReadIndexTime(){
		return readIndexTime;
	}

	internal void SetReadIndexTime(TimeSpan value){
		readIndexTime=value;
	}

	internal TimeSpan GetTotalTime(){
		return totalTime;
	}

	internal void SetTotalTime(TimeSpan value){
		totalTime=value;
	}

	/// <summary>
	/// GetResultItemCount: the hits of all groups
	/// </summary>
	internal int GetResultItemCount(){
		int count=0;
		foreach(ValidationGroup group in GetValidationGroups()){
			count+=group.GetEntryCount();
		}
		return count;
	}
}

/// <summary>
/// ValidationGroup
/// </summary>
internal sealed class ValidationGroup {
	private string title;
	private int entryCount;
	/// <summary>
	/// A SortedDictionary keeps the messages ordered by line number when enumerated.
	/// </summary>
	private SortedDictionary<int,string> messages;

	internal ValidationGroup(string title){
		SetTitle(title);
		SetMessages(new SortedDictionary<int,string>());
	}

	internal string GetTitle(){
		return title;
	}

	private void SetTitle(string value){
		title=value;
	}

	internal int GetEntryCount(){
		return entryCount;
	}

	private void SetEntryCount(int value){
		entryCount=value;
	}

	internal SortedDictionary<int,string> GetMessages(){
		return messages;
	}

	private void SetMessages(SortedDictionary<int,string> value){
		messages=value;
	}

	internal void AddMessage(int lineNumber,string message){
		// The count rises before the duplicate check, so it can exceed GetMessages().Count.
		SetEntryCount(GetEntryCount()+1);
		// A later message for a line already present is dropped, and the first one stays.
		if(!GetMessages().ContainsKey(lineNumber)){
			GetMessages().Add(lineNumber,message);
		}
	}
}
