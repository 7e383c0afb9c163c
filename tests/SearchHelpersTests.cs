using Xunit;

/// <summary>
/// The extension filter rules that the file filter and the skipped extensions rest on.
/// </summary>
public sealed class SearchHelpersTests {
	/// <summary>
	/// Entries are trimmed, lower-cased and sorted; "readme." adds the empty extension; a catch-all
	/// entry means no filter.
	/// </summary>
	[Theory]
	[InlineData("txt; *.CS ;readme.",true,"|.cs|.txt")]
	[InlineData("*.txt;*.*",true,null)]
	[InlineData("*",true,null)]
	[InlineData(".t*",false,null)]
	public void ParseExtensionFilterRules(string value,bool valid,string expected){
		string[] extensions;
		Assert.Equal(valid,SearchHelpers.ParseExtensionFilter(value,out extensions));
		Assert.Equal(expected,extensions==null?null:string.Join("|",extensions));
	}
}
