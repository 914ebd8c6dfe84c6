namespace SOLNOTEC.Support
{
  /// <summary>
  /// The driver's texts: log lines, reports, and the strings of the units' protocol (paths, keys,
  /// values and page patterns), which the device stand-in answers the same way.
  /// </summary>
  public static class Messages
  {
    // ---- Dataprobe unit: log lines and reports

    /// <summary>Manufacturer name.</summary>
    public const string eoManufacturer = "Dataprobe";
    /// <summary>Unit description: name, model, address, outlet count, stale marker.</summary>
    public const string evUnit = "{0} ({1}) at {2}, {3} outlets{4}";
    /// <summary>Stale marker of the unit description.</summary>
    public const string ifStale = " (unavailable)";
    /// <summary>Identity refreshed: address and MAC follow.</summary>
    public const string ecStart = "DataprobeUnit.updateIdentity ";
    /// <summary>Login details set: address and user follow.</summary>
    public const string efLogin = "DataprobeUnit.setLogin ";
    /// <summary>Refresh asked: address follows.</summary>
    public const string eeRefresh = "DataprobeUnit.Refresh ";
    /// <summary>Polled: address follows.</summary>
    public const string eePolling = "DataprobeUnit.pollingUpdate ";
    /// <summary>Read: address, force.</summary>
    public const string fcRefresh = "DataprobeUnit.readUnit {0} force:{1}";
    /// <summary>Phase of a failed read.</summary>
    public const string eeException = "DataprobeUnit.readUnit";
    /// <summary>Identify: address follows.</summary>
    public const string fhIdentity = "DataprobeUnit.identify ";
    /// <summary>Rejection check: address and reason follow.</summary>
    public const string fqContact = "DataprobeUnit.reportRejection ";
    /// <summary>Gone stale: address and reason follow.</summary>
    public const string frStale = "DataprobeUnit.markStale ";
    /// <summary>Switch: address, outlet number, on.</summary>
    public const string fsSwitch = "DataprobeUnit.switchOutlet {0} outlet:{1} on:{2}";
    /// <summary>Phase of a failed switch.</summary>
    public const string ftException = "DataprobeUnit.switchOutlet";
    /// <summary>Login: address, API generation.</summary>
    public const string fuLogin = "DataprobeUnit.login {0} api:{1}";
    /// <summary>PDU read: address follows.</summary>
    public const string fyStatus = "DataprobeUnit.readPdu ";
    /// <summary>PDU switch: address, outlet number, on.</summary>
    public const string hiSwitch = "DataprobeUnit.switchPdu {0} outlet:{1} on:{2}";
    /// <summary>CDU read: address follows.</summary>
    public const string hoStatus = "DataprobeUnit.readCdu ";
    /// <summary>CDU switch: address, outlet number, on.</summary>
    public const string hfSwitch = "DataprobeUnit.switchCdu {0} outlet:{1} on:{2}";
    /// <summary>CDU request: address, group, switch code.</summary>
    public const string hgGroup = "DataprobeUnit.queryCdu {0} group:{1} switch:{2}";
    /// <summary>Refused switch: unit name, outlet number, reason.</summary>
    public const string hmRejected = "{0} refused to switch outlet {1}: {2}";
    /// <summary>Failure reason: the login was refused.</summary>
    public const string fjRejected = "login refused";
    /// <summary>Failure reason: nothing answered over HTTP.</summary>
    public const string fxNoHttp = "no HTTP answer";
    /// <summary>Default name of the three-channel input.</summary>
    public const string fmInput = "Input";
    /// <summary>Default name of a three-channel group: its number.</summary>
    public const string fnGroup = "Group {0}";
    /// <summary>Default name of a PDU outlet: its number.</summary>
    public const string foOutlet = "Outlet {0}";
    /// <summary>Default name of a whole-unit output.</summary>
    public const string fpUnit = "Unit";

    // ---- Dataprobe unit: protocol

    /// <summary>Base path of the JSON services.</summary>
    public const string fiPost = "services/";
    /// <summary>Action name of a JSON session.</summary>
    public const string fiLogin = "login";
    /// <summary>v2 login.</summary>
    public const string fv = "v2/login";
    /// <summary>v1 login.</summary>
    public const string fw = "v1/login";
    /// <summary>v2 system information.</summary>
    public const string fzSystemInfo = "v2/system";
    /// <summary>v2 network settings.</summary>
    public const string gaNetworkSettings = "v2/network";
    /// <summary>v2 outlet configuration.</summary>
    public const string ggOutlet = "v2/outlets";
    /// <summary>v1 status.</summary>
    public const string fdStatus = "v1/status";
    /// <summary>v2 switch.</summary>
    public const string hfSetValue = "v2/switch";
    /// <summary>v1 switch.</summary>
    public const string heSetValue = "v1/switch";
    /// <summary>The v1 value request.</summary>
    public const string fgGetValue = "outputState";
    /// <summary>The outlet key: its number.</summary>
    public const string gaReceiver = "outlet{0}";
    /// <summary>The affirmative flag value.</summary>
    public const string gaAffirmative = "true";
    /// <summary>The switch action.</summary>
    public const string hjAction = "setState";
    /// <summary>The on state.</summary>
    public const string hkOn = "on";
    /// <summary>The off state.</summary>
    public const string hlOff = "off";
    /// <summary>Action name of a status page session.</summary>
    public const string hqConfigurePage = "status";
    /// <summary>Status page request: group part, switch code (0 off, 1 on, 2 read).</summary>
    public const string hrParameters = "status.cgi?{0}switch={1}";
    /// <summary>Group part of the status page request: the group.</summary>
    public const string hpGroup = "group={0}&";
    /// <summary>User part of the status page request.</summary>
    public const string htUsername = "&user=";
    /// <summary>Password part of the status page request.</summary>
    public const string huPassword = "&pass=";
    /// <summary>Status page: group 1 the comma-separated states.</summary>
    public const string hsSummary = "<span id=\"summary\">([^<]*)</span>";
    /// <summary>Status page: group 1 the unit's name.</summary>
    public const string hrIdentity = "<span id=\"identity\">([^<]*)</span>";
    /// <summary>The status page itself, shown also to a refused login.</summary>
    public const string huPage = "<title>ePowerCDU status</title>";

    // ---- Licence files

    /// <summary>Ensure directories.</summary>
    public const string doDirs = "SOLNOTECLicenseFiles.ensureDirs";
    /// <summary>Clear: folder follows.</summary>
    public const string dpClear = "SOLNOTECLicenseFiles.clearFolder ";
    /// <summary>Phase of a failed clear.</summary>
    public const string dpClearFailed = "SOLNOTECLicenseFiles.clearFolder failed";
    /// <summary>Entry name: product, id and version follow.</summary>
    public const string dfBundle = "SOLNOTECLicenseFiles.entryName ";
    /// <summary>Version token.</summary>
    public const string fsVersion = "SOLNOTECLicenseFiles.fileVersion";
    /// <summary>Id token.</summary>
    public const string fsId = "SOLNOTECLicenseFiles.fileId";
    /// <summary>Key token.</summary>
    public const string fsKey = "SOLNOTECLicenseFiles.fileKey";
    /// <summary>Site name.</summary>
    public const string fsSite = "SOLNOTECLicenseFiles.siteName";
    /// <summary>Write flag: folder and name follow.</summary>
    public const string fwWrite = "SOLNOTECLicenseFiles.writeFlag ";
    /// <summary>Write: folder and name follow.</summary>
    public const string fqWrite = "SOLNOTECLicenseFiles.doWrite ";
    /// <summary>Phase of a failed write.</summary>
    public const string fqWriteFailed = "SOLNOTECLicenseFiles.doWrite failed";
    /// <summary>Delete: folder and name follow.</summary>
    public const string goDelete = "SOLNOTECLicenseFiles.delete ";
    /// <summary>Phase of a failed delete.</summary>
    public const string goDeleteFailed = "SOLNOTECLicenseFiles.delete failed";
    /// <summary>Parse: name follows.</summary>
    public const string grName = "SOLNOTECLicenseFiles.parse ";
    /// <summary>List: folder follows.</summary>
    public const string gvList = "SOLNOTECLicenseFiles.list ";
    /// <summary>Phase of a failed list.</summary>
    public const string boList = "SOLNOTECLicenseFiles.list failed";
    /// <summary>Driver version.</summary>
    public const string goVersion = "SOLNOTECLicenseFiles.driverVersion";
    /// <summary>Development flag.</summary>
    public const string ghDevelopment = "SOLNOTECLicenseFiles.isDevelopment";
    /// <summary>Flag check: folder and item follow.</summary>
    public const string hlExists = "SOLNOTECLicenseFiles.flagExists ";
    /// <summary>Phase of a failed flag check.</summary>
    public const string hlExistsFailed = "SOLNOTECLicenseFiles.flagExists failed";

    // ---- Log switch

    /// <summary>Switch disposed.</summary>
    public const string fjStop = "SOLNOTECDebugSwitch.Dispose";
    /// <summary>Switch started: module follows.</summary>
    public const string fkStart = "SOLNOTECDebugSwitch.Start ";
    /// <summary>Switch reconciled with its flags.</summary>
    public const string fmStopIfOff = "SOLNOTECDebugSwitch.reconcile";

    // ---- Control system version

    /// <summary>Version asked.</summary>
    public const string flVersion = "SOLNOTECHomeVersion.version";
    /// <summary>Version compared: major, minor.</summary>
    public const string fmVersionAtLeast = "SOLNOTECHomeVersion.atLeast {0}.{1}";
    /// <summary>Version query: attempt number.</summary>
    public const string fnAttempt = "SOLNOTECHomeVersion.read attempt {0}";
    /// <summary>Version answer: sent, matched.</summary>
    public const string foParse = "SOLNOTECHomeVersion.read sent:{0} matched:{1}";
    /// <summary>Phase of a failed version read.</summary>
    public const string fpParse = "SOLNOTECHomeVersion.read";
    /// <summary>Version line search.</summary>
    public const string fqTail = "SOLNOTECHomeVersion.findVersion";
  }
}
