/*
 * Finds Dataprobe units on the network and keeps a DataprobeUnit for each. Link optionally runs
 * Discover, which sends the HELLO request over UDP to the limited broadcast address, to the
 * directed broadcast of every up, non-loopback IPv4 subnet, and to any given addresses, then
 * collects parsed replies for a fixed number of seconds. Each supported reply, followed by each
 * given address that did not reply, goes through the private Link, which re-reads an existing unit
 * instead of adding a duplicate. Units is changed under _unitsLock, and a unit can drop itself
 * through unitRemove.
 */
namespace SOLNOTEC.Devices
{
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.Support;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Represents SOLNOTECDataprobe
    /// </summary>
    public class SOLNOTECDataprobe : SOLNOTECBaseActions
    {
        /// <summary>Gets the discoveryPort value</summary>
        public const int discoveryPort = 9100;
        /// <summary>Gets the discoveryRequest value</summary>
        public static readonly byte[] discoveryRequest = new byte[] { 0x1B, 0x48, 0x45, 0x4C, 0x4C, 0x4F, 0x1B };  // <ESC>HELLO<ESC>

        List<DataprobeUnit> _units = new List<DataprobeUnit>();
        bool _useDiscovery = true;
        /// <summary>
        /// Reply window for Discover in seconds; it is multiplied by 1000 for Thread.Sleep, so the
        /// value 3 blocks the caller for 3000 ms.
        /// </summary>
        int _discoverySeconds = 3;
        readonly object _unitsLock = new object();
        /// <summary>
        /// Addresses already reported as unsupported, so each address produces at most one such
        /// error for the life of this object; the set is locked on itself.
        /// </summary>
        readonly HashSet<string> _reportedUnsupported = new HashSet<string>();

        /// <summary>Gets the Units value</summary>
        public List<DataprobeUnit> Units { get => _units; private set => _units = value; }
        /// <summary>Gets or sets the useDiscovery value</summary>
        public bool useDiscovery { get => _useDiscovery; set => _useDiscovery = value; }
        /// <summary>Gets or sets the discoverySeconds value</summary>
        public int discoverySeconds { get => _discoverySeconds; set => _discoverySeconds = value; }

        /// <summary>
        /// SOLNOTECDataprobe
        /// </summary>
        public SOLNOTECDataprobe() : base() { }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Dispose)}");
        }

        /// <summary>
        /// Establish device connection
        /// </summary>
        /// <param name="addresses">List of ip addresses to send a unicast request to.</param>
        public void Link(IEnumerable<string> addresses = default)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Link)}");
            try
            {
                onBegin?.Invoke();

                List<string> unicasts = (addresses ?? Array.Empty<string>()).Distinct().Where(p => IPAddress.TryParse(p, out _)).ToList();
                // With discovery off, found is null for every address, so the supported-kind check
                // in the private Link never runs.
                List<DataprobeFound> discovereds = useDiscovery ? Discover(unicasts) : new List<DataprobeFound>();
                foreach (DataprobeFound found in discovereds) Link(found.Address, found);

                // Addresses that answered discovery were already linked with their reply above;
                // only the silent ones are linked here, without discovery data.
                foreach (string address in unicasts.Where(p => !discovereds.Any(f => f.Address == p))) Link(address, null);

                // Units also holds units from earlier calls, so this error fires only while the
                // list is still empty.
                if (Units.Count == 0) onError?.Invoke("No Units found");

                onEnd?.Invoke();
            }
            catch (Exception ex) { onException?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Link)}", ex); }
        }
        /// <summary>
        /// Matching is by exact address string. An existing unit is never replaced; it is only
        /// re-read with readUnit(true) when it has a login.
        /// </summary>
        void Link(string address, DataprobeFound found)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Link)} {address} {found}");

            DataprobeUnit unit = null;
            lock (_unitsLock) unit = Units.FirstOrDefault(u => u.Address == address);

            if (unit != null)
            {
                if (unit.hasLogin) unit.readUnit(true);
                return;
            }

            // A reply whose kind has no outlets is reported once per address and is not turned
            // into a unit.
            if (found != null && !found.isSupported)
            {
                LinkError(found.Model, address);
                return;
            }

            // Logging and exception callbacks are shared with this object, and the unit's state
            // changes are passed on as onUpdate.
            unit = new DataprobeUnit(this, address, found)
            {
                onConsole = this.onConsole,
                onException = this.onException,
                onStatesChanged = p => onUpdate?.Invoke(p),
            };
            // Lets the unit remove itself from Units, which also raises an unreachable error.
            unit.onForcedRemove = unitRemove;
            // Units is only changed under _unitsLock; readers that search it take the same lock.
            lock (_unitsLock) Units.Add(unit);
            onAdd?.Invoke(unit);
        }
        internal void unitRemove(DataprobeUnit p)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(unitRemove)} {p.Address}");
            // Removing a unit that is not in the list leaves the list as is, but the error below
            // is still raised.
            lock (_unitsLock) Units.Remove(p);
            onError?.Invoke($"{p.Name} at {p.Address} was removed because it is unreachable");
        }
        internal void LinkError(DataprobeUnit unit) => LinkError(unit.Model, unit.Address);
        void LinkError(string model, string address)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(LinkError)} {model} {address}");
            lock (_reportedUnsupported)
            {
                // HashSet.Add returns false for an address seen before, which suppresses the
                // repeat message.
                if (!_reportedUnsupported.Add(address)) return;
            }
            onError?.Invoke($"{model} at {address} is not supported");
        }
        /// <summary>
        /// Uses the plain-text overload, so refusals skip the per-address dedup and are raised
        /// every time.
        /// </summary>
        internal void reportRejection(DataprobeUnit unit) => LinkError($"{unit.Name} at {unit.Address} refused the login");
        internal void LinkError(string text)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(LinkError)} {text}");
            onError?.Invoke(text);
        }

        /// <summary>
        /// Discovery of any Dataprobe units on the network
        /// </summary>
        /// <param name="addresses">List of ip addresses to send a unicast request to.</param>
        /// <returns>List of DataprobeFound</returns>
        public List<DataprobeFound> Discover(IEnumerable<string> addresses = default)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Discover)} {discoverySeconds}");

            Dictionary<string, DataprobeFound> founds = new Dictionary<string, DataprobeFound>();

            try
            {
                // Binds the discovery port 9100 first and falls back to port 0, letting the system
                // pick a free port; the break after a successful pass means at most one socket
                // sends requests.
                foreach (int localPort in new int[] { discoveryPort, 0 })
                {
                    using (SOLNOTECUdp udp = new SOLNOTECUdp(
                        localAddress: IPAddress.Any.ToString(),
                        localPort: localPort,
                        isMulticast: false,
                        isBroadcast: false,
                        isDuplex: true,
                        useAnyPort: true)
                    {
                        onConsole = onConsole,
                        onException = onException,
                        traceRx = false,
                        onDataBytes = (from, data) =>
                        {
                            // The dictionary is locked because the final read below also takes
                            // this lock. Keying by Address keeps the last reply per unit, so
                            // repeated sends and overlapping broadcasts collapse into one entry.
                            DataprobeFound found = DataprobeFound.Parse(data, from);
                            if (found != null && found.isSupported)
                            {
                                lock (founds) founds[found.Address] = found;
                            }
                        }
                    })
                    {
                        udp.Start();
                        // A failed start moves on to the next port; if both fail, Discover returns
                        // an empty list.
                        if (!udp.IsRunning)
                        {
                            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Discover)} localPort {localPort} failed");
                            continue;
                        }
                        foreach (IPEndPoint remote in getBroadcastAll().Concat(getUnicastAll(addresses)))
                        {
                            udp.Send(discoveryRequest, remote);
                            // UDP datagrams can be lost, so every target gets the request twice;
                            // duplicate replies overwrite the same dictionary entry.
                            udp.Send(discoveryRequest, remote);  // second time
                        }
                        // Blocks the calling thread for the whole reply window before the socket
                        // is stopped.
                        Thread.Sleep(discoverySeconds * 1000);
                        udp.Stop();
                        break;
                    }
                }
            }
            catch (Exception ex) { onException?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Discover)}", ex); }

            List<DataprobeFound> discovereds;
            lock (founds) discovereds = founds.Values.OrderBy(p => p.Address).ToList();
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(Discover)} found={discovereds.Count}");
            return discovereds;
        }
        List<IPEndPoint> getUnicastAll(IEnumerable<string> addresses)
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(getUnicastAll)}");

            List<IPEndPoint> remotes = new List<IPEndPoint>();
            foreach (string address in addresses ?? Array.Empty<string>())
            {
                // Null or unparsable entries are skipped without error, and every target uses the
                // discovery port.
                if (IPAddress.TryParse(address ?? string.Empty, out IPAddress ipAddress))
                {
                    remotes.Add(new IPEndPoint(ipAddress, discoveryPort));
                }
            }
            return remotes;
        }
        List<IPEndPoint> getBroadcastAll()
        {
            onConsole?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(getBroadcastAll)}");

            List<IPEndPoint> remotes = new List<IPEndPoint>()
            {
                new IPEndPoint(IPAddress.Broadcast, discoveryPort),
            };

            try
            {
                // For each adapter that is up and not loopback, every IPv4 address that has a mask
                // yields its subnet's directed broadcast.
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up) continue;
                    if (adapter.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback) continue;

                    foreach (var ip in adapter.GetIPProperties().UnicastAddresses)
                    {
                        IPEndPoint end;
                        if ((ip.Address.AddressFamily == AddressFamily.InterNetwork) && (ip.IPv4Mask != null)) {

                            byte[] address = ip.Address.GetAddressBytes();
                            byte[] mask = ip.IPv4Mask.GetAddressBytes();
                            byte[] broadcast = new byte[4];

                            for (var i = 0; i < 4; i++)
                            {
                                broadcast[i] = (byte)(address[i] | ~mask[i]);
                            }

                            end = new IPEndPoint(new IPAddress(broadcast), discoveryPort);

                            // Two local addresses on the same subnet give the same broadcast,
                            // which is added only once.
                            if (!remotes.Any(p => p.Address.Equals(end.Address))) remotes.Add(end);
                        }
                    }
                }
            }
            catch (Exception ex) { onException?.Invoke($"{nameof(SOLNOTECDataprobe)}.{nameof(getBroadcastAll)}", ex); }
            // If enumerating adapters throws, the limited broadcast and any subnet broadcasts
            // collected so far are still returned.
            return remotes;
        }
    }
}
