// Stand-in for the vendor's licence server, which this build cannot reach: it always refuses the key.

/// <summary>
/// LicenseServer
/// </summary>
internal static class LicenseServer {
	/// <summary>
	/// Register: asks the server to activate the key; answers why it was refused
	/// </summary>
	internal static string Register(string licensedTo,string emailAddress,string licenseKey){
		return "The licence server refused the key: no licence server is reachable from this build, so the licence stays a trial.";
	}
}
