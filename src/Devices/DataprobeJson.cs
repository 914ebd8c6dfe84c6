namespace SOLNOTEC.Devices
{
  using System.Collections.Generic;

  /// <summary>Login request (v1 and v2).</summary>
  public class LoginRequest
  {
    /// <summary>The login name.</summary>
    public string username;
    /// <summary>The password.</summary>
    public string password;
  }

  /// <summary>Login response: the session id (v1) or bearer token (v2).</summary>
  public class LoginResponse
  {
    /// <summary>The session id or token.</summary>
    public string jsessionid;
    /// <summary>"true" when the login was accepted.</summary>
    public string jsessionidIsValid;
  }

  /// <summary>v2 system information.</summary>
  public class SystemInfoResponse
  {
    /// <summary>The unit's names.</summary>
    public SystemName sys_name;
  }

  /// <summary>The unit's name and firmware.</summary>
  public class SystemName
  {
    /// <summary>The unit's name.</summary>
    public string unitName;
    /// <summary>The firmware version.</summary>
    public string rev_soft;
  }

  /// <summary>v2 network settings.</summary>
  public class NetworkSettingsResponse
  {
    /// <summary>The wired interface.</summary>
    public EthernetSettings eth;
  }

  /// <summary>The wired interface.</summary>
  public class EthernetSettings
  {
    /// <summary>The MAC address.</summary>
    public string mac;
  }

  /// <summary>v2 outlet configuration.</summary>
  public class OutletConfigResponse
  {
    /// <summary>The configuration.</summary>
    public SystemConfig sys_conf;
  }

  /// <summary>The outlet list.</summary>
  public class SystemConfig
  {
    /// <summary>The outlets in order.</summary>
    public List<OutletConfig> outletConfig;
  }

  /// <summary>One outlet.</summary>
  public class OutletConfig
  {
    /// <summary>The name.</summary>
    public string label;
    /// <summary>"on" or "off".</summary>
    public string state;
  }

  /// <summary>v1 status request.</summary>
  public class StatusRequest
  {
    /// <summary>The session id.</summary>
    public string jsessionid;
    /// <summary>The outlet numbers asked for.</summary>
    public List<string> deletedList;
    /// <summary>The locked outlets.</summary>
    public List<string> lockedList;
    /// <summary>The values asked for.</summary>
    public List<string> valueList;
  }

  /// <summary>v1 status response.</summary>
  public class StatusResponse
  {
    /// <summary>"true" when the session is valid.</summary>
    public string jsessionidIsValid;
    /// <summary>The state by outlet key.</summary>
    public Dictionary<string, string> outputState;
    /// <summary>The names.</summary>
    public StatusLabels secondParam;
  }

  /// <summary>The names of a v1 status response.</summary>
  public class StatusLabels
  {
    /// <summary>The name by outlet key.</summary>
    public Dictionary<string, string> label;
  }

  /// <summary>Switch request (v1 carries the session id, v2 the bearer token).</summary>
  public class SwitchRequest
  {
    /// <summary>The action.</summary>
    public string action;
    /// <summary>"on" or "off".</summary>
    public string state;
    /// <summary>The outlet keys.</summary>
    public List<string> outlet;
    /// <summary>The v1 session id.</summary>
    public string jsessionid;
  }

  /// <summary>Switch response.</summary>
  public class SwitchResponse
  {
    /// <summary>"true" when the switch was accepted.</summary>
    public string jsessionidIsValid;
    /// <summary>The reason of a refusal.</summary>
    public string validateResult;
  }
}
