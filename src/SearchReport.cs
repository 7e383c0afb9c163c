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
	private TimeSpan stepTime1;
	private TimeSpan stepTime2;
	private TimeSpan stepTime3;
	private TimeSpan stepTime4;
	private TimeSpan stepTime5;
	private TimeSpan stepTime6;
	private TimeSpan stepTime7;
	private Dictionary<string,SearchItem> itemMap;
	private Dictionary<string,SearchItem> secondaryItemMap;

	internal SearchReport(){
		SetValidationGroups(new List<ValidationGroup>());
		SetFileErrors(new List<Tuple<string,Exception>>());
		SetErrors(new List<Exception>());
	}
}

/// <summary>
/// ValidationGroup
/// </summary>
internal sealed class ValidationGroup {
	private string title;
	private int entryCount;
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
		SetEntryCount(GetEntryCount()+1);
		if(!GetMessages().ContainsKey(lineNumber)){
			GetMessages().Add(lineNumber,message);
		}
	}
}
