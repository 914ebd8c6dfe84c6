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
    public const string manufacturer = "Dataprobe";
    /// <summary>Unit description: name, model, address, outlet count, stale marker.</summary>
    public const string unitDescription = "{0} ({1}) at {2}, {3} outlets{4}";
    /// <summary>Stale marker of the unit description.</summary>
    public const string staleMarker = " (unavailable)";
    /// <summary>Identity refreshed: address and MAC follow.</summary>
    public const string traceUpdateIdentity = "DataprobeUnit.updateIdentity ";
    /// <summary>Login details set: address and user follow.</summary>
    public const string traceSetLogin = "DataprobeUnit.setLogin ";
    /// <summary>Refresh asked: address follows.</summary>
    public const string traceRefresh = "DataprobeUnit.Refresh ";
    /// <summary>Polled: address follows.</summary>
    public const string tracePollingUpdate = "DataprobeUnit.pollingUpdate ";
    /// <summary>Read: address, force.</summary>
    public const string traceReadUnit = "DataprobeUnit.readUnit {0} force:{1}";
    /// <summary>Phase of a failed read.</summary>
    public const string readUnitFailed = "DataprobeUnit.readUnit";
    /// <summary>Identify: address follows.</summary>
    public const string traceIdentify = "DataprobeUnit.identify ";
    /// <summary>Rejection check: address and reason follow.</summary>
    public const string traceReportRejection = "DataprobeUnit.reportRejection ";
    /// <summary>Gone stale: address and reason follow.</summary>
    public const string traceMarkStale = "DataprobeUnit.markStale ";
    /// <summary>Switch: address, outlet number, on.</summary>
    public const string traceSwitchOutlet = "DataprobeUnit.switchOutlet {0} outlet:{1} on:{2}";
    /// <summary>Phase of a failed switch.</summary>
    public const string switchOutletFailed = "DataprobeUnit.switchOutlet";
    /// <summary>Login: address, API generation.</summary>
    public const string traceLogin = "DataprobeUnit.login {0} api:{1}";
    /// <summary>PDU read: address follows.</summary>
    public const string traceReadPdu = "DataprobeUnit.readPdu ";
    /// <summary>PDU switch: address, outlet number, on.</summary>
    public const string traceSwitchPdu = "DataprobeUnit.switchPdu {0} outlet:{1} on:{2}";
    /// <summary>CDU read: address follows.</summary>
    public const string traceReadCdu = "DataprobeUnit.readCdu ";
    /// <summary>CDU switch: address, outlet number, on.</summary>
    public const string traceSwitchCdu = "DataprobeUnit.switchCdu {0} outlet:{1} on:{2}";
    /// <summary>CDU request: address, group, switch code.</summary>
    public const string traceQueryCdu = "DataprobeUnit.queryCdu {0} group:{1} switch:{2}";
    /// <summary>Refused switch: unit name, outlet number, reason.</summary>
    public const string switchRefused = "{0} refused to switch outlet {1}: {2}";
    /// <summary>Failure reason: the login was refused.</summary>
    public const string loginRefused = "login refused";
    /// <summary>Failure reason: nothing answered over HTTP.</summary>
    public const string noHttpAnswer = "no HTTP answer";
    /// <summary>Default name of the three-channel input.</summary>
    public const string defaultInputName = "Input";
    /// <summary>Default name of a three-channel group: its number.</summary>
    public const string defaultGroupName = "Group {0}";
    /// <summary>Default name of a PDU outlet: its number.</summary>
    public const string defaultOutletName = "Outlet {0}";
    /// <summary>Default name of a whole-unit output.</summary>
    public const string defaultUnitName = "Unit";

    // ---- Dataprobe unit: protocol

    /// <summary>Base path of the JSON services.</summary>
    public const string servicesPath = "services/";
    /// <summary>Action name of a JSON session.</summary>
    public const string loginAction = "login";
    /// <summary>v2 login.</summary>
    public const string v2LoginPath = "v2/login";
    /// <summary>v1 login.</summary>
    public const string v1LoginPath = "v1/login";
    /// <summary>v2 system information.</summary>
    public const string v2SystemPath = "v2/system";
    /// <summary>v2 network settings.</summary>
    public const string v2NetworkPath = "v2/network";
    /// <summary>v2 outlet configuration.</summary>
    public const string v2OutletsPath = "v2/outlets";
    /// <summary>v1 status.</summary>
    public const string v1StatusPath = "v1/status";
    /// <summary>v2 switch.</summary>
    public const string v2SwitchPath = "v2/switch";
    /// <summary>v1 switch.</summary>
    public const string v1SwitchPath = "v1/switch";
    /// <summary>The v1 value request.</summary>
    public const string outputStateValue = "outputState";
    /// <summary>The outlet key: its number.</summary>
    public const string outletKey = "outlet{0}";
    /// <summary>The affirmative flag value.</summary>
    public const string affirmative = "true";
    /// <summary>The switch action.</summary>
    public const string setStateAction = "setState";
    /// <summary>The on state.</summary>
    public const string onState = "on";
    /// <summary>The off state.</summary>
    public const string offState = "off";
    /// <summary>Action name of a status page session.</summary>
    public const string statusAction = "status";
    /// <summary>Status page request: group part, switch code (0 off, 1 on, 2 read).</summary>
    public const string statusQuery = "status.cgi?{0}switch={1}";
    /// <summary>Group part of the status page request: the group.</summary>
    public const string statusGroup = "group={0}&";
    /// <summary>User part of the status page request.</summary>
    public const string statusUser = "&user=";
    /// <summary>Password part of the status page request.</summary>
    public const string statusPassword = "&pass=";
    /// <summary>Status page: group 1 the comma-separated states.</summary>
    public const string summaryPattern = "<span id=\"summary\">([^<]*)</span>";
    /// <summary>Status page: group 1 the unit's name.</summary>
    public const string identityPattern = "<span id=\"identity\">([^<]*)</span>";
    /// <summary>The status page itself, shown also to a refused login.</summary>
    public const string statusPagePattern = "<title>ePowerCDU status</title>";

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
    public const string traceSwitchDispose = "SOLNOTECDebugSwitch.Dispose";
    /// <summary>Switch started: module follows.</summary>
    public const string traceSwitchStart = "SOLNOTECDebugSwitch.Start ";
    /// <summary>Switch reconciled with its flags.</summary>
    public const string traceReconcile = "SOLNOTECDebugSwitch.reconcile";

    // ---- Control system version

    /// <summary>Version asked.</summary>
    public const string traceVersion = "SOLNOTECHomeVersion.version";
    /// <summary>Version compared: major, minor.</summary>
    public const string traceAtLeast = "SOLNOTECHomeVersion.atLeast {0}.{1}";
    /// <summary>Version query: attempt number.</summary>
    public const string traceReadAttempt = "SOLNOTECHomeVersion.read attempt {0}";
    /// <summary>Version answer: sent, matched.</summary>
    public const string traceReadAnswer = "SOLNOTECHomeVersion.read sent:{0} matched:{1}";
    /// <summary>Phase of a failed version read.</summary>
    public const string readVersionFailed = "SOLNOTECHomeVersion.read";
    /// <summary>Version line search.</summary>
    public const string traceFindVersion = "SOLNOTECHomeVersion.findVersion";
  }
}
