/*
 * Checks that a trial licence file from LicenseInfo.CreateTrialFile loads back with thirty trial
 * days, a 32-character uppercase hex activation key and an empty licensee. It also checks that an
 * install date more than thirty days back or in the future makes GetRemainingTrialDays return -1,
 * and that Settings values survive a Save and Load. Each test instance uses its own temporary XML
 * path, which Dispose deletes.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using InstantTextFinder;
using Xunit;

/// <summary>
/// The trial licence file and the settings file, as the program writes and reads them.
/// </summary>
public sealed class LicenseAndSettingsTests : IDisposable {
	/// <summary>
	/// The GUID in the name keeps test instances from reading or deleting each other's files.
	/// </summary>
	private readonly string path=Path.Combine(Path.GetTempPath(),"itf-"+Guid.NewGuid().ToString("N")+".xml");

	public void Dispose(){
		File.Delete(path);
	}

	[Fact]
	public void NewTrialFileLoadsAsThirtyDayTrialWithActivationKey(){
		LicenseInfo.CreateTrialFile(path);
		LicenseInfo license=LicenseInfo.Load(path);
		Assert.Equal(30,license.GetRemainingTrialDays());
		Assert.Matches("^[0-9A-F]{32}$",license.GetActivationKey());
		Assert.Equal(string.Empty,license.LicensedTo);
	}

	[Theory]
	[InlineData(-31)]
	[InlineData(5)]
	public void ExpiredOrFutureInstallDateEndsTheTrial(int days){
		LicenseInfo.CreateTrialFile(path);
		LicenseInfo license=LicenseInfo.Load(path);
		license.InstalledDate=DateTime.Now.AddDays(days);
		// The altered InstalledDate is written back with a plain XmlSerializer, so Load sees the
		// moved date.
		using(FileStream stream=File.Create(path)){
			new XmlSerializer(typeof(LicenseInfo)).Serialize(stream,license);
		}
		Assert.Equal(-1,LicenseInfo.Load(path).GetRemainingTrialDays());
	}

	[Fact]
	public void SavedSettingsLoadWithTheirValues(){
		var settings=new Settings();
		settings.MaxFileSizeToIndexInKB=77;
		settings.SkipExtensions=".bak;.log";
		settings.MonitorOpenedFileChange=false;
		settings.EvaluationMode=true;
		settings.Save(path);
		Settings loaded=Settings.Load(path);
		Assert.Equal(77,loaded.MaxFileSizeToIndexInKB);
		Assert.Equal(".bak;.log",loaded.SkipExtensions);
		Assert.False(loaded.MonitorOpenedFileChange);
		Assert.True(loaded.EvaluationMode);
	}
}
