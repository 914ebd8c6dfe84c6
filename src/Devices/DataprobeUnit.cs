namespace SOLNOTEC.Devices
{
  using System;
  using System.Collections.Generic;
  using SOLNOTEC.BaseClass;
  using SOLNOTEC.Support;

  /// <summary>
  /// A single Dataprobe network power unit.
  ///
  /// Once login details are supplied through <see cref="setLogin"/> the unit is
  /// polled for its outlet names and states and its outlets can be switched.
  /// The iBoot PDU is reached through its JSON login API, the ePowerCDU through
  /// its status page.
  /// </summary>
  public class DataprobeUnit : SOLNOTECBaseDevice
  {
    /// <summary>The minimum interval between unforced refreshes.</summary>
    public const int minRefreshSeconds = 20;

    /// <summary>HTTP timeout (seconds).</summary>
    public const int timeoutSeconds = 5;

    /// <summary>The service this unit belongs to.</summary>
    private SOLNOTECDataprobe owner;

    /// <summary>The hardware generation.</summary>
    private DataprobeKind kind = DataprobeKind.Unknown;

    /// <summary>Login API generation in use, 0 when none/unknown.</summary>
    private int apiVersion = 0;

    /// <summary>The unit has been read successfully.</summary>
    private bool linked = false;

    /// <summary>Login details were supplied.</summary>
    private bool loginSupplied = false;

    /// <summary>Raised when the unit's states change.</summary>
    internal Action<DataprobeUnit> onStatesChanged;

    /// <summary>Raised when the unit is removed because it is unreachable.</summary>
    internal Action<DataprobeUnit> onForcedRemove;

    /// <summary>The rejected login has been reported.</summary>
    private bool rejectionReported = false;

    /// <summary>The HTTP port.</summary>
    private int httpPort = 80;

    /// <summary>The outlets by position.</summary>
    private List<DataprobeOutlet> outlets = new List<DataprobeOutlet>();

    /// <summary>The login name.</summary>
    private string username = string.Empty;

    /// <summary>The password.</summary>
    private string password = string.Empty;

    /// <summary>Serialises requests to the unit.</summary>
    private readonly object requestLock = new object();

    /// <summary>The originally discovered name, kept when a later query reports nothing.</summary>
    private string discoveredName = string.Empty;

    /// <summary>The reason for the most recent failure.</summary>
    private string lastFailure = string.Empty;

    /// <summary>When the unit was last refreshed.</summary>
    private DateTime lastRefresh = DateTime.MinValue;

    /// <summary>
    /// Registers a unit found by discovery.
    /// </summary>
    /// <param name="owner">The service that owns it.</param>
    /// <param name="address">The IPv4 address.</param>
    /// <param name="found">What discovery learned.</param>
    internal DataprobeUnit(SOLNOTECDataprobe owner, string address, DataprobeFound found)
    {
      // The owner must be set before anything else, because a later read can call back into it to
      // drop a controller or report a rejection.
      setOwner(owner);
      Address = address;
      Manufacturer = Messages.manufacturer;
      // Polling starts at 60 seconds and is capped at 600; each poll goes through Refresh, so it
      // is still subject to the 20-second minimum interval.
      hasPolling = true;
      pollingSeconds = 60;
      pollingMax = 600;
      // A unit stays unavailable until a read succeeds, so a unit that has only been discovered is
      // never reported as live.
      isAvailable = false;

      // Discovery data is optional; without it the kind stays Unknown and is worked out by
      // identify on the first forced read.
      if (found != null)
      {
        setKind(found.Kind);
        MAC = found.MAC;
        FirmwareVersion = found.Version;
        setHttpPort(found.HttpPort);
        discoveredName = found.Name;
      }

      // This runs last so the ID and name can use the MAC, kind and discovered name set above.
      updateIdentity();
    }

    /// <summary>Gets the service this unit belongs to.</summary>
    public SOLNOTECDataprobe Owner
    {
      get
      {
        return owner;
      }
    }

    /// <summary>Sets the service this unit belongs to.</summary>
    /// <param name="value">The service this unit belongs to.</param>
    private void setOwner(SOLNOTECDataprobe value)
    {
      owner = value;
    }

    /// <summary>Gets the hardware generation.</summary>
    public DataprobeKind Kind
    {
      get
      {
        return kind;
      }
    }

    /// <summary>Sets the hardware generation.</summary>
    /// <param name="value">The hardware generation.</param>
    private void setKind(DataprobeKind value)
    {
      kind = value;
    }

    /// <summary>Gets the HTTP port.</summary>
    public int HttpPort
    {
      get
      {
        return httpPort;
      }
    }

    /// <summary>Sets the HTTP port.</summary>
    /// <param name="value">The new value.</param>
    private void setHttpPort(int value)
    {
      httpPort = value;
    }

    /// <summary>Gets the login API generation in use, 0 when none/unknown.</summary>
    public int ApiVersion
    {
      get
      {
        return apiVersion;
      }
    }

    /// <summary>Sets the login API generation in use.</summary>
    /// <param name="value">The login API generation in use.</param>
    private void setApiVersion(int value)
    {
      apiVersion = value;
    }

    /// <summary>Gets the outlets.</summary>
    public List<DataprobeOutlet> Outlets
    {
      get
      {
        return outlets;
      }
    }

    /// <summary>Sets the outlets.</summary>
    /// <param name="value">The outlets.</param>
    private void setOutlets(List<DataprobeOutlet> value)
    {
      outlets = value;
    }

    /// <summary>Gets the number of outlets.</summary>
    public int OutletCount
    {
      get
      {
        return Outlets.Count;
      }
    }

    /// <summary>Gets a value indicating whether isLinked is set.</summary>
    public bool isLinked
    {
      get
      {
        return linked;
      }
    }

    /// <summary>Sets the is Linked.</summary>
    /// <param name="value">The is Linked.</param>
    private void setLinked(bool value)
    {
      linked = value;
    }

    /// <summary>Gets the login name.</summary>
    public string Username
    {
      get
      {
        return username;
      }
    }

    /// <summary>Sets the login name.</summary>
    /// <param name="value">The login name.</param>
    private void setUsername(string value)
    {
      username = value;
    }

    /// <summary>Gets the password.</summary>
    public string Password
    {
      get
      {
        return password;
      }
    }

    /// <summary>Sets the password.</summary>
    /// <param name="value">The password.</param>
    private void setPassword(string value)
    {
      password = value;
    }

    /// <summary>Gets the value indicating whether login details were supplied.</summary>
    public bool hasLogin
    {
      get
      {
        return loginSupplied;
      }
    }

    /// <summary>Sets the value indicating whether login details were supplied.</summary>
    /// <param name="value">The value indicating whether login details were supplied.</param>
    private void setHasLogin(bool value)
    {
      loginSupplied = value;
    }

    /// <summary>Gets the outlet capacity of this hardware.</summary>
    public int MaxOutlets
    {
      get
      {
        // An Unknown kind is treated as the largest layout (8) until identify settles it.
        if (Kind == DataprobeKind.iBootPDU || Kind == DataprobeKind.Unknown)
          return 8;

        // The ePowerCDU reports 3 outputs on the three-channel model (input plus two groups) and 1
        // otherwise, the whole unit.
        return (DataprobeFound.isThreeChannel(Kind) ? 3 : 1);
      }
    }

    /// <summary>
    /// Determines whether the unit is an iBoot PDU.
    /// </summary>
    /// <returns>true if the condition is met; otherwise, false.</returns>
    private bool isIBoot()
    {
      return Kind == DataprobeKind.iBootPDU;
    }

    /// <summary>
    /// Refreshes the ID, model and name.
    /// </summary>
    private void updateIdentity()
    {
      onConsole?.Invoke(Messages.traceUpdateIdentity + Address + " " + MAC);
      ID = (MAC != string.Empty ? "DataprobePower-" + MAC.Replace(":", string.Empty) : "DataprobePower-" + System.Text.RegularExpressions.Regex.Replace(Address, @"[^0-9]", "-"));
      Model = DataprobeFound.modelName(Kind);
      // The discovered or reported name wins; otherwise the model plus address, so the name is
      // never empty.
      Name = discoveredName != string.Empty ? discoveredName : Model + " " + Address;
    }

    /// <summary>
    /// Describes the unit.
    /// </summary>
    /// <returns>The description.</returns>
    public override string ToString()
    {
      return string.Format(Messages.unitDescription, Name, Model, Address, OutletCount, isAvailable ? string.Empty : Messages.staleMarker);
    }

    /// <summary>
    /// Stores the login details and reads the unit.
    /// </summary>
    /// <param name="username">The login name.</param>
    /// <param name="password">The password.</param>
    /// <returns>true if the unit was read.</returns>
    public bool setLogin(string username, string password)
    {
      onConsole?.Invoke(Messages.traceSetLogin + Address + " " + username);
      // Trimming and null-coalescing happen before the comparison below, so " admin" and "admin"
      // count as the same login.
      username = username?.Trim() ?? string.Empty;
      password = password ?? string.Empty;

      // If the login is unchanged and the unit is already linked, this does an ordinary throttled
      // read instead of a forced one, so repeated setLogin calls do not flood the unit.
      if (hasLogin && username == Username && password == Password && isLinked)
        return readUnit(false);

      setUsername(username);
      setPassword(password);
      setHasLogin(true);
      // New credentials start a new rejection spell, so a fresh rejection is reported again.
      rejectionReported = false;

      if (isIBoot())
        setApiVersion(0);

      return readUnit(true);
    }

    /// <summary>
    /// Re-reads the unit on demand.
    /// </summary>
    public void Refresh()
    {
      onConsole?.Invoke(Messages.traceRefresh + Address);
      readUnit(false);
    }

    /// <summary>
    /// States are re-read by polling.
    /// </summary>
    public override void pollingUpdate()
    {
      onConsole?.Invoke(Messages.tracePollingUpdate + Address);
      Refresh();
    }

    /// <summary>
    /// Reads the hardware and updates the outlets.
    /// </summary>
    /// <param name="force">Whether to query even when recently refreshed.</param>
    /// <returns>true if the unit was read.</returns>
    internal bool readUnit(bool force)
    {
      onConsole?.Invoke(string.Format(Messages.traceReadUnit, Address, force));

      try
      {
        List<string> names;
        List<bool> states;
        bool changed;

        // All HTTP traffic for one unit goes through this lock; switchOutlet takes it too, so a
        // poll and a switch never share a session.
        lock (requestLock)
        {
          if (!hasLogin)
            return false;

          // Unforced reads within 20 seconds of the last attempt return the cached linked flag
          // without touching the network.
          if (!force && (DateTime.UtcNow - lastRefresh).TotalSeconds < minRefreshSeconds)
            return isLinked;

          // The stamp is taken before any request, so even a failed read holds off unforced
          // retries for the full interval.
          lastRefresh = DateTime.UtcNow;  // stamped even on failure to avoid a retry storm on a dead unit

          // Cleared here so a failure reason left over from an earlier attempt is never reported
          // for this one.
          lastFailure = string.Empty;

          if (Kind == DataprobeKind.Unknown)
          {
            if (!identify())
            {
              markStale();
              return false;
            }
          }

          // Kinds without outlets are handed back to the owner and never read here.
          if (!DataprobeFound.isOutletKind(Kind))
          {
            // A controller: no outlets on this unit.
            Owner.LinkError(this);
            return false;
          }

          bool read = (isIBoot() ? readPdu(out names, out states) : readCdu(out names, out states));

          // A read that reports no states counts as a failure, because the outlet list is built
          // from the states.
          if (!read || states.Count == 0)
          {
            markStale();
            return false;
          }

          // The outlet updates below stay inside the lock, so a concurrent read or switch never
          // changes or walks the outlet list while it is updated; only listeners are told outside it.
          setLinked(true);
          rejectionReported = false;
          // Going from unavailable to available counts as a change even if every outlet state is the
          // same.
          changed = !isAvailable;
          isAvailable = true;
          updateIdentity();

          // Outlets are only ever added, never removed; if the unit reports fewer states, the extra
          // outlets keep their last values.
          for (int position = 0; position < states.Count; position++)
          {
            // Names may be shorter than states or blank; either way a default label is used,
            // numbered from 1.
            string name = (position < names.Count && !string.IsNullOrEmpty(names[position]) ? names[position] : defaultName(position + 1));

            if (position >= Outlets.Count)
            {
              DataprobeOutlet fresh = new DataprobeOutlet(this, position + 1, name, states[position]);
              fresh.onConsole = onConsole;
              Outlets.Add(fresh);
              changed = true;
              continue;
            }

            if (Outlets[position].setIsOn(name, states[position]))
              changed = true;
          }
        }

        if (changed)
          onStatesChanged?.Invoke(this);

        return true;
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.readUnitFailed, ex);
      }

      return false;
    }

    /// <summary>
    /// Identifies the hardware family at first contact.
    /// </summary>
    /// <returns>true when the family was identified.</returns>
    private bool identify()
    {
      onConsole?.Invoke(Messages.traceIdentify + Address);

      List<string> names;
      List<bool> states;

      // The CDU status page is tried first; 3 states means the three-channel model and any other
      // non-zero count the four-channel one.
      if (readCdu(out names, out states) && states.Count > 0)
      {
        setKind(states.Count == 3 ? DataprobeKind.ePowerCDU3 : DataprobeKind.ePowerCDU4);
        return true;
      }

      // The CDU failure reason is kept so it can be restored if the PDU probe fails too.
      string cduFailure = lastFailure;

      setKind(DataprobeKind.iBootPDU);

      using (SOLNOTECHttp http = openHttp(Messages.servicesPath, Messages.loginAction))
      {
        if (login(http) != null)
          return true;
      }

      // A rejected PDU login still proves the unit is a PDU, so the kind is kept and identify
      // returns true; the read that follows then fails on the login and reports the rejection.
      if (lastFailure != Messages.loginRefused)
      {
        setKind(DataprobeKind.Unknown);
        lastFailure = cduFailure;
      }

      return (lastFailure == Messages.loginRefused);
    }

    /// <summary>
    /// The label for an outlet that never reported one.
    /// </summary>
    /// <param name="number">The outlet number.</param>
    /// <returns>The label.</returns>
    private string defaultName(int number)
    {
      if (DataprobeFound.isThreeChannel(Kind))
        return (number == 1 ? Messages.defaultInputName : string.Format(Messages.defaultGroupName, number - 1));

      if (Kind == DataprobeKind.iBootPDU)
        return string.Format(Messages.defaultOutletName, number);

      return Messages.defaultUnitName;
    }

    /// <summary>
    /// Reports a rejected login to the service, once per spell.
    /// </summary>
    private void reportRejection()
    {
      onConsole?.Invoke(Messages.traceReportRejection + Address + " " + lastFailure);

      // Only login rejections are reported, and only once until a successful read or new
      // credentials reset the flag.
      if (lastFailure != Messages.loginRefused || rejectionReported)
        return;

      rejectionReported = true;
      Owner.reportRejection(this);
    }

    /// <summary>
    /// Marks the unit and its outlets unavailable when it stops answering.
    /// </summary>
    private void markStale()
    {
      onConsole?.Invoke(Messages.traceMarkStale + Address + " " + lastFailure);

      reportRejection();

      bool was = isAvailable;

      isAvailable = false;

      foreach (DataprobeOutlet outlet in Outlets)
        outlet.isAvailable = false;

      // Listeners are only told when a linked unit goes from available to unavailable, so a unit
      // that never linked raises nothing.
      if (was && isLinked)
        onStatesChanged?.Invoke(this);
    }

    /// <summary>
    /// Switches an outlet and reflects the result immediately.
    /// </summary>
    /// <param name="outlet">The outlet.</param>
    /// <param name="on">The required state: true for on.</param>
    internal void switchOutlet(DataprobeOutlet outlet, bool on)
    {
      onConsole?.Invoke(string.Format(Messages.traceSwitchOutlet, Address, outlet.Number, on));

      try
      {
        // The outlet and listeners see the new state before the request; a failed request is
        // followed by a forced read, which puts the real state back.
        outlet.setIsOn(on);                 // optimistic
        onStatesChanged?.Invoke(this);

        bool ok;

        lock (requestLock)
        {
          lastFailure = string.Empty;
          ok = (isIBoot() ? switchPdu(outlet.Number, on) : switchCdu(outlet.Number, on));
        }

        if (!ok)
        {
          // A failed switch that was a login rejection is reported by the same once-per-spell rule
          // as a failed read.
          reportRejection();

          readUnit(true);  // authoritative read after a failed switch
        }
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.switchOutletFailed, ex);
      }
    }

    /// <summary>
    /// An HTTP session with the request timeout, for this unit's port.
    /// </summary>
    /// <param name="template">The local path.</param>
    /// <param name="action">The action name.</param>
    /// <returns>The session.</returns>
    private SOLNOTECHttp openHttp(string template, string action)
    {
      SOLNOTECHttp http = new SOLNOTECHttp(false, true);

      http.onConsole = onConsole;
      http.onException = onException;

      // The port is left out of the URL when it is 80.
      http.Link("http://" + Address + (HttpPort == 80 ? string.Empty : ":" + HttpPort) + "/" + template, timeoutSeconds, action);

      return http;
    }

    /// <summary>
    /// Authenticates with the first login API generation that succeeds, recording it.
    /// </summary>
    /// <param name="http">The connection to authenticate.</param>
    /// <returns>The credential, or null.</returns>
    private string login(SOLNOTECHttp http)
    {
      onConsole?.Invoke(string.Format(Messages.traceLogin, Address, ApiVersion));

      LoginRequest body = new LoginRequest()
      {
        username = Username,
        password = Password
      };

      // When v1 is already known only v1 is tried; otherwise v2 is tried first, falling back to
      // v1.
      foreach (int version in (ApiVersion == 1 ? new int[] { 1 } : new int[] { 2, 1 }))
      {
        LoginResponse result = http.postJSON<LoginResponse>(version == 2 ? Messages.v2LoginPath : Messages.v1LoginPath, body, 1);
        // No response at all is treated as BadGateway, so it ends the loop like a gateway error.
        System.Net.HttpStatusCode status = http.Response?.StatusCode ?? System.Net.HttpStatusCode.BadGateway;

        if (status == System.Net.HttpStatusCode.OK && result != null)
        {
          if (isAffirmative(result.jsessionidIsValid) && !string.IsNullOrEmpty(result.jsessionid))
          {
            setApiVersion(version);
            return result.jsessionid;
          }

          // An OK reply without a valid session means the credentials were refused; the other
          // generation is not tried.
          lastFailure = Messages.loginRefused;
          return null;
        }

        // A gateway error or timeout means nothing is answering, so there is no point trying the
        // other generation; any other status falls through to the next one.
        if (status == System.Net.HttpStatusCode.BadGateway || status == System.Net.HttpStatusCode.RequestTimeout)
        {
          lastFailure = Messages.noHttpAnswer;
          return null;
        }
      }

      lastFailure = Messages.noHttpAnswer;
      return null;
    }

    /// <summary>
    /// Authenticates and reads the iBoot PDU's outlet names and states.
    /// </summary>
    /// <param name="names">The outlet names.</param>
    /// <param name="states">The corresponding states.</param>
    /// <returns>true if the unit was read.</returns>
    private bool readPdu(out List<string> names, out List<bool> states)
    {
      onConsole?.Invoke(Messages.traceReadPdu + Address);

      names = new List<string>();
      states = new List<bool>();

      using (SOLNOTECHttp http = openHttp(Messages.servicesPath, Messages.loginAction))
      {
        string credential = login(http);

        if (credential == null)
          return false;

        // A v2 login uses bearer authentication and reads the name, firmware, MAC and outlets from
        // separate calls.
        if (ApiVersion == 2)
        {
          http.AddBearerAuthentication(credential);

          SystemInfoResponse systemInfo = http.getJSON<SystemInfoResponse>(Messages.v2SystemPath, 1);

          if (systemInfo?.sys_name != null)
          {
            if (!string.IsNullOrEmpty(systemInfo.sys_name.unitName))
              discoveredName = systemInfo.sys_name.unitName.Trim();

            if (!string.IsNullOrEmpty(systemInfo.sys_name.rev_soft))
              FirmwareVersion = systemInfo.sys_name.rev_soft.Trim();
          }

          // The MAC is only fetched when discovery did not supply one; it is normalised to lower
          // case with colons. The ID is rebuilt from it after the read.
          if (MAC == string.Empty)
          {
            string macaddr = http.getJSON<NetworkSettingsResponse>(Messages.v2NetworkPath, 1)?.eth?.mac;

            if (!string.IsNullOrEmpty(macaddr))
              MAC = macaddr.Trim().ToLower().Replace('-', ':');
          }

          List<OutletConfig> cfg = http.getJSON<OutletConfigResponse>(Messages.v2OutletsPath, 1)?.sys_conf?.outletConfig;

          if (cfg == null)
            return false;

          foreach (OutletConfig oc in cfg)
          {
            names.Add(oc.label?.Trim() ?? string.Empty);
            states.Add(isOn(oc.state));
          }

          return true;
        }

        // The v1 status request asks for 8 outlets first and then 4; the first reply with a valid
        // session is used.
        foreach (int count in new int[] { 8, 4 })
        {
          StatusRequest request = new StatusRequest()
          {
            jsessionid = credential,
            deletedList = new List<string>(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, count), (i) => i.ToString())),
            lockedList = new List<string>(),
            valueList = new List<string>() { Messages.outputStateValue }
          };

          StatusResponse feedback = http.postJSON<StatusResponse>(Messages.v1StatusPath, request, 1);

          if (feedback != null && isAffirmative(feedback.jsessionidIsValid) && feedback.outputState != null)
          {
            for (int position = 1; position <= count; position++)
            {
              string state;

              // Outlets are read in order and reading stops at the first missing position, so a
              // gap cuts off any later outlets.
              if (!feedback.outputState.TryGetValue(string.Format(Messages.outletKey, position), out state))
                break;

              string name = null;
              feedback.secondParam?.label?.TryGetValue(string.Format(Messages.outletKey, position), out name);
              names.Add(name?.Trim() ?? string.Empty);
              states.Add(isOn(state));
            }

            return (states.Count > 0);
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Switches an iBoot PDU outlet.
    /// </summary>
    /// <param name="number">The outlet number.</param>
    /// <param name="on">The requested state.</param>
    /// <returns>true if the unit accepted the switch.</returns>
    private bool switchPdu(int number, bool on)
    {
      onConsole?.Invoke(string.Format(Messages.traceSwitchPdu, Address, number, on));

      using (SOLNOTECHttp http = openHttp(Messages.servicesPath, Messages.loginAction))
      {
        string credential = login(http);

        if (credential == null)
          return false;

        SwitchRequest request = new SwitchRequest()
        {
          action = Messages.setStateAction,
          state = (on ? Messages.onState : Messages.offState),
          outlet = new List<string>() { string.Format(Messages.outletKey, number) }
        };

        SwitchResponse feedback;

        if (ApiVersion == 2)
        {
          http.AddBearerAuthentication(credential);

          feedback = http.postJSON<SwitchResponse>(Messages.v2SwitchPath, request, 1);
        }
        else
        {
          request.jsessionid = credential;

          feedback = http.postJSON<SwitchResponse>(Messages.v1SwitchPath, request, 1);
        }

        if (feedback != null && isAffirmative(feedback.jsessionidIsValid))
          return true;

        // Switch refusals are reported to the owner every time, separately from the once-per-spell
        // login rejection report.
        Owner.LinkError(string.Format(Messages.switchRefused, Name, number, feedback?.validateResult ?? string.Format(Messages.outletKey, http.Response?.StatusCode)));
        return false;
      }
    }

    /// <summary>
    /// Reads the ePowerCDU status page.
    /// </summary>
    /// <param name="names">The outlet names.</param>
    /// <param name="states">The corresponding states.</param>
    /// <returns>true if the unit was read.</returns>
    private bool readCdu(out List<string> names, out List<bool> states)
    {
      onConsole?.Invoke(Messages.traceReadCdu + Address);

      names = new List<string>();
      states = new List<bool>();

      string name;
      string summary;

      // Group 0 with mode 2 reads the whole unit without switching.
      if (!queryCdu(0, 2, out name, out summary))
        return false;

      if (!string.IsNullOrEmpty(name))
        discoveredName = name;

      // The summary is comma-separated, one entry per output; the CDU gives no names, so every
      // name is empty and defaults are used.
      foreach (string state in summary.Split(','))
      {
        names.Add(string.Empty);
        states.Add(isOn(state));
      }

      return true;
    }

    /// <summary>
    /// Switches an ePowerCDU output: the three-channel unit targets an input or a group, the four-channel unit targets the whole unit.
    /// </summary>
    /// <param name="number">The outlet number.</param>
    /// <param name="on">The requested state.</param>
    /// <returns>true if switched.</returns>
    private bool switchCdu(int number, bool on)
    {
      onConsole?.Invoke(string.Format(Messages.traceSwitchCdu, Address, number, on));

      string name;
      string summary;

      // The four-channel unit switches as a whole, so the outlet number is ignored and group 0 is
      // sent.
      return queryCdu(DataprobeFound.isThreeChannel(Kind) ? number : 0, (on ? 1 : 0), out name, out summary);
    }

    /// <summary>
    /// Requests the ePowerCDU status page, optionally switching.
    /// </summary>
    /// <param name="group">0 for the whole unit, otherwise three-channel group 1..3.</param>
    /// <param name="switched">1 to switch on, 0 to switch off, 2 to read only.</param>
    /// <param name="name">The identity label.</param>
    /// <param name="states">The per-output states.</param>
    /// <returns>true if read or switched.</returns>
    private bool queryCdu(int group, int switched, out string name, out string states)
    {
      onConsole?.Invoke(string.Format(Messages.traceQueryCdu, Address, group, switched));

      name = string.Empty;
      states = string.Empty;

      using (SOLNOTECHttp http = openHttp(string.Empty, Messages.statusAction))
      {
        // The credentials are URL-escaped into the query string, so reserved characters in them
        // cannot break the request.
        string body = string.Format(Messages.statusQuery, (group > 0 ? string.Format(Messages.statusGroup, group) : string.Empty), switched) + Messages.statusUser + Uri.EscapeDataString(Username) + Messages.statusPassword + Uri.EscapeDataString(Password);
        string page = http.getString(body, 1);
        System.Net.HttpStatusCode status = http.Response?.StatusCode ?? System.Net.HttpStatusCode.BadGateway;

        if (page == null || status == System.Net.HttpStatusCode.BadGateway || status == System.Net.HttpStatusCode.RequestTimeout)
        {
          lastFailure = Messages.noHttpAnswer;
          return false;
        }

        System.Text.RegularExpressions.Match summary = System.Text.RegularExpressions.Regex.Match(page, Messages.summaryPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

        if (!summary.Success)
        {
          // An OK page that matches the page pattern but has no summary is taken as a refused
          // login; anything else counts as unreachable.
          lastFailure = (status == System.Net.HttpStatusCode.OK && System.Text.RegularExpressions.Regex.IsMatch(page, Messages.statusPagePattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ? Messages.loginRefused : Messages.noHttpAnswer);
          return false;
        }

        System.Text.RegularExpressions.Match label = System.Text.RegularExpressions.Regex.Match(page, Messages.identityPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

        name = (label.Success ? label.Groups[1].Value : string.Empty);
        states = summary.Groups[1].Value;
        return true;
      }
    }

    /// <summary>
    /// True when a feedback flag carries the affirmative.
    /// </summary>
    /// <param name="value">The flag, exactly as decoded.</param>
    /// <returns>true for true.</returns>
    private static bool isAffirmative(string value)
    {
      // Null and surrounding whitespace are tolerated, and the comparison ignores case.
      return string.Equals(value?.Trim(), Messages.affirmative, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Interprets a reported outlet state.
    /// </summary>
    /// <param name="value">The reported value, exactly as decoded.</param>
    /// <returns>true for on.</returns>
    private static bool isOn(string value)
    {
      return (string.Equals(value?.Trim(), Messages.onState, StringComparison.OrdinalIgnoreCase));
    }
  }
}
