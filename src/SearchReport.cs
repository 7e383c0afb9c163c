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

	internal TimeSpan GetStepTime1(){
		return stepTime1;
	}

	internal void SetStepTime1(TimeSpan value){
		stepTime1=value;
	}

	internal TimeSpan GetStepTime2(){
		return stepTime2;
	}

	internal void SetStepTime2(TimeSpan value){
		stepTime2=value;
	}

	internal TimeSpan GetStepTime3(){
		return stepTime3;
	}

	internal void SetStepTime3(TimeSpan value){
		stepTime3=value;
	}

	internal TimeSpan GetStepTime4(){
		return stepTime4;
	}

	internal void SetStepTime4(TimeSpan value){
		stepTime4=value;
	}

	internal TimeSpan GetStepTime5(){
		return stepTime5;
	}

	internal void SetStepTime5(TimeSpan value){
		stepTime5=value;
	}

	internal TimeSpan GetStepTime6(){
		return stepTime6;
	}

	internal void SetStepTime6(TimeSpan value){
		stepTime6=value;
	}

	internal TimeSpan GetStepTime7(){
		return stepTime7;
	}

	internal void SetStepTime7(TimeSpan value){
		stepTime7=value;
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
