/*
 * Runs SearchEngine searches and reindex passes over small files that the tests write into a
 * temporary folder. The tests check which files and lines match under the case, whole-word, regex,
 * filter and subfolder options, which inputs give a single error, and how exclusions, the size
 * limit and changed or deleted files are handled. Each helper starts an asynchronous run and waits
 * up to thirty seconds for the completion callback. The constructor points the engine's static
 * database path, size limit and exclusions at the new folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>
/// The search and reindex runs, started as the program starts them, on folders that the tests write.
/// The engine keeps static state, so its tests share one collection.
/// </summary>
[Collection("engine")]
public sealed class SearchEngineTests : IDisposable {
	private readonly string folder=Path.Combine(Path.GetTempPath(),"itf-"+Guid.NewGuid().ToString("N"));

	public SearchEngineTests(){
		Directory.CreateDirectory(folder);
		// Keeping the index inside the test folder lets Dispose remove it along with the files.
		SearchEngine.DatabasePath=Path.Combine(folder,"index.sqlite");
		SearchEngine.MaxFileSizeToIndexInKB=1024;
		SearchEngine.SetExclusions(string.Empty);
	}

	public void Dispose(){
		Directory.Delete(folder,true);
	}

	private string Write(string name,string text){
		string path=Path.Combine(folder,"files",name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path,text);
		return path;
	}

	private SearchReport Search(string text,bool matchCase=false,bool wholeWord=false,bool useRegex=false,string filter="",bool subfolders=true){
		var options=new SearchOptions();
		options.SetSearchText(text);
		options.SetFolderPath(Path.Combine(folder,"files"));
		options.SetFileFilter(filter);
		options.SetMatchCase(matchCase);
		options.SetWholeWord(wholeWord);
		options.SetUseRegex(useRegex);
		options.SetIncludeSubfolders(subfolders);
		SearchReport report=null;
		var done=new ManualResetEventSlim();
		// The completion callback sets the event, the result callback hands over the report, and
		// progress reports are ignored.
		SearchEngine.StartSearch(options,errors=>done.Set(),result=>report=result,(message,percent,count)=>{});
		Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
		return report;
	}

	/// <summary>relative path: line numbers, per file</summary>
	private string Hits(SearchReport report){
		return string.Join(" ",report.GetValidationGroups().Select(group=>
			Path.GetRelativePath(Path.Combine(folder,"files"),group.GetTitle()).Replace('\\','/')+":"+string.Join(",",group.GetMessages().Keys)));
	}

	[Fact]
	public void SearchFindsTheHitsInTwoFilesAndNoneInTheThird(){
		Write("a.txt","hello world\nnothing\nHello again");
		Write("b.txt","say hello, hello");
		Write("c.txt","goodbye");
		SearchReport report=Search("hello");
		Assert.Empty(report.GetErrors());
		Assert.Equal("a.txt:1,3 b.txt:1",Hits(report));
		// The entry count counts hits, not lines: b.txt has two hits on one line, and with a.txt's
		// two lines that makes four result items.
		Assert.Equal(new[]{2,2},report.GetValidationGroups().Select(group=>group.GetEntryCount()));
		Assert.Equal(4,report.GetResultItemCount());
		Assert.Equal("say hello, hello",report.GetValidationGroups()[1].GetMessages()[1]);
	}

	[Theory]
	[InlineData("alpha",false,false,false,"",true,"a.txt:1,2 b.cs:1 sub/c.txt:1")]
	[InlineData("alpha",true,false,false,"",true,"a.txt:2 sub/c.txt:1")]
	[InlineData("alpha",false,true,false,"",true,"a.txt:1 b.cs:1 sub/c.txt:1")]
	[InlineData(@"alph\w*t\b",false,false,true,"",true,"a.txt:2")]
	[InlineData("alpha",false,false,false,"*.cs",true,"b.cs:1")]
	[InlineData("alpha",false,false,false,"",false,"a.txt:1,2 b.cs:1")]
	[InlineData("phab",false,false,false,"",true,"a.txt:2")]
	[InlineData("beta alpha",false,false,false,"",true,"")]
	public void SearchRules(string text,bool matchCase,bool wholeWord,bool useRegex,string filter,bool subfolders,string expected){
		// With the defaults, "phab" and "alpha" both match inside "alphabet". "beta alpha" matches
		// nothing because a.txt has the two words in the other order.
		Write("a.txt","Alpha beta\nalphabet");
		Write("b.cs","ALPHA");
		Write("sub/c.txt","alpha");
		Assert.Equal(expected,Hits(Search(text,matchCase,wholeWord,useRegex,filter,subfolders)));
	}

	[Theory]
	[InlineData("   ",false)]
	[InlineData("alpha",true)]
	[InlineData("(",false)]
	public void SearchReportsErrors(string text,bool missingFolder){
		Write("a.txt","alpha (");
		if(missingFolder){
			Directory.Delete(Path.Combine(folder,"files"),true);
		}
		SearchReport report=Search(text,useRegex:text=="(");
		Assert.Single(report.GetErrors());
		Assert.Empty(report.GetValidationGroups());
	}

	[Fact]
	public void SkipExtensionsAndSizeLimitAreHonoured(){
		Write("a.txt","needle");
		Write("b.log","needle");
		// At over 2 KB, big.txt exceeds the 1 KB limit set below, and b.log is excluded, so only
		// a.txt is left.
		Write("big.txt","needle"+new string(' ',2048));
		SearchEngine.SetExclusions("*.log");
		SearchEngine.MaxFileSizeToIndexInKB=1;
		Assert.Equal("a.txt:1",Hits(Search("needle")));
	}

	[Fact]
	public void ReindexFindsAndReindexesChangedAndDeletedFiles(){
		string changed=Write("a.txt","old words");
		string deleted=Write("b.txt","old words");
		Write("c.txt","old words");
		Assert.Equal("a.txt:1 b.txt:1 c.txt:1",Hits(Search("old")));
		File.WriteAllText(changed,"new words");
		// Moving the write time a minute ahead makes the rewrite show as a change even if the new
		// timestamp would otherwise equal the indexed one.
		File.SetLastWriteTimeUtc(changed,DateTime.UtcNow.AddMinutes(1));
		File.Delete(deleted);
		Assert.Equal(new[]{changed,deleted},Reindex().OrderBy(path=>path));
		// An immediate second pass finds nothing, so the first pass brought the index up to date.
		Assert.Empty(Reindex());
		Assert.Equal("a.txt:1",Hits(Search("new")));
	}

	private List<string> Reindex(){
		List<string> found=null;
		var done=new ManualResetEventSlim();
		SearchEngine.StartBatchSearch(null,errors=>done.Set(),files=>found=files,(message,percent,count)=>{});
		Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
		return found;
	}
}
