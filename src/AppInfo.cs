/*
 * Reads the application's identity from the entry assembly and the Windows Forms application
 * settings, and shows message boxes captioned with the product name. Error and about texts come
 * from format strings in Resources3. The about text reads the licence state from the main window's
 * License object. GetAppDataFolder builds a per-user path from local application data, company,
 * assembly name and major version, and creates the folder the first time it is needed. If creation
 * fails, it shows an error box and rethrows, so callers still get the exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;

/// <summary>
/// a class for application information and dialog
/// </summary>
internal static class AppInfo {
	/// <summary>
	/// GetProductName
	/// </summary>
	internal static string GetProductName(){
		return System.Windows.Forms.Application.ProductName;
	}

	/// <summary>
	/// ShowMessage
	/// </summary>
	internal static MessageBoxResult ShowMessage(string message,MessageBoxImage image,MessageBoxButton button){
		// Every box uses the product name as its caption, so callers pass only the body text, icon
		// and buttons.
		return MessageBox.Show(message,GetProductName(),button,image);
	}

	/// <summary>
	/// Show error message
	/// </summary>
	internal static void ShowException(Exception exception,bool outputStackTrace){
		// The format receives its arguments in this order: product name, company name, exception
		// message, then stack trace.
		string errorMessage=string.Format(Resources3.UnexpectedErrorFormat,
		                                  GetProductName(),
		                                  System.Windows.Forms.Application.CompanyName,
		                                  exception.Message,exception.StackTrace);
		ShowMessage(errorMessage,MessageBoxImage.Error,MessageBoxButton.OK);
	}

	/// <summary>
	/// GetAboutText
	/// </summary>
	internal static string GetAboutText(){
		var text=new StringBuilder(GetProductName());
		// When no licensee name is recorded, the about text shows the activation key in place of
		// the licensee.
		if(string.IsNullOrEmpty(InstantTextFinder.MainWindow.License.LicensedTo)){
			text.Append(string.Format(Resources3.LicenseKey_Format,InstantTextFinder.MainWindow.License.GetActivationKey()));
		}else{
			text.Append(string.Format(Resources3.LicensedTo_Format,InstantTextFinder.MainWindow.License.LicensedTo));
		}
		return text.ToString();
	}

	/// <summary>
	/// GetMajorVersion
	/// </summary>
	internal static int GetMajorVersion(){
		Assembly assembly=Assembly.GetEntryAssembly();
		if(assembly!=null){
			Version version=assembly.GetName().Version;
			return version.Major;
		}
		// GetEntryAssembly returns null when there is no managed entry point, such as when the
		// code is hosted by unmanaged code; the major version then falls back to 0.
		return 0;
	}

	/// <summary>
	/// GetVersionString
	/// </summary>
	internal static string GetVersionString(){
		Assembly assembly=Assembly.GetEntryAssembly();
		if(assembly!=null){
			Version version=assembly.GetName().Version;
			return string.Format(Resources2.GetString(-1558129839),version.Major,version.Minor);
		}
		return Resources2.GetString(-1558129821);
	}

	/// <summary>
	/// GetFullVersion
	/// </summary>
	internal static string GetFullVersion(this Assembly assembly){
		string result=string.Empty;
		try{
			Version version=assembly.GetName().Version;
			result=string.Format(Resources2.GetString(-1558129815),version.Major,version.Minor,version.Build,version.Revision);
		}
		catch{
		}
		// Any failure while reading the version is swallowed, and the result stays the empty
		// string.
		return result;
	}

	/// <summary>
	/// GetAppDataFolder
	/// </summary>
	internal static string GetAppDataFolder(){
		string folder=string.Empty;
		Assembly assembly=Assembly.GetEntryAssembly();
		if(assembly!=null){
			// The major version is the last path part, so each major version gets its own folder:
			// company C, assembly A, version 2.x gives LocalApplicationData\C\A\2.
			folder=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),GetCompanyName(assembly),assembly.GetName().Name,GetMajorVersion().ToString());
			if(!Directory.Exists(folder)){
				try{
					Directory.CreateDirectory(folder);
				}
				catch(Exception){
					ShowMessage(string.Format(Resources3.CannotCreateFolder_Format,folder),MessageBoxImage.Error,MessageBoxButton.OK);
					// Rethrowing after the message keeps the original exception and stack for the
					// caller.
					throw;
				}
			}
		}
		// Without an entry assembly no folder is built and the empty string comes back;
		// GetDatabasePath then combines the file name with that empty string.
		return folder;
	}

	/// <summary>
	/// GetCompanyName
	/// </summary>
	internal static string GetCompanyName(this Assembly assembly){
		string result=string.Empty;
		// With inherit set to true, ancestors are searched too. The first attribute found wins,
		// and with none the company is the empty string.
		object[] attributes=assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute),true);
		if(attributes!=null && attributes.Length>0){
			var company=attributes[0] as AssemblyCompanyAttribute;
			if(company!=null){
				result=company.Company;
			}
		}
		return result;
	}
}
