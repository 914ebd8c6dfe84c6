namespace SOLNOTEC.Devices
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Text;

    /// <summary>
    /// DataprobeFound
    /// </summary>
    public class DataprobeFound
    {
        /// <summary>Gets the type value</summary>
        public DataprobeKind Kind { get; private set; }
        /// <summary>Gets the type but as an integer value</summary>
        public int KindCode { get; private set; }
        /// <summary>Gets the Name value</summary>
        public string Name { get; private set; } = string.Empty;
        /// <summary>Gets the Address value</summary>
        public string Address { get; private set; } = string.Empty;
        /// <summary>Gets the port value</summary>
        public int HttpPort { get; private set; } = 80;
        /// <summary>Gets the MAC address value</summary>
        public string MAC { get; private set; } = string.Empty;
        /// <summary>Gets the Version value</summary>
        public string Version { get; private set; } = string.Empty;
        /// <summary>Gets the important info about the unit</summary>
        public string Model => modelName(Kind);
        /// <summary>Gets the isSupported flag</summary>
        public bool isSupported => isOutletKind(Kind);

        /// <summary>
        /// Override string converision
        /// </summary>
        /// <returns>Human readable string</returns>
        public override string ToString() => $"{Model} name:{Name} at ip:{Address} port:{HttpPort} MAC:{MAC} Version:{Version}";

        /// <summary>The expected length of a short type hello response</summary>
        public const int shortLength = (0x01 + 0x15 + 0x04 + 0x02 + 0x06);
        /// <summary>The expected length of a long type hello response</summary>
        public const int longLength = (0x01 + 0x15 + 0x04 + 0x02 + 0x06 + 0x15);

        /// <summary>
        /// Parses the response buffer. Test shortLength or longLength to check if length is valid.
        /// </summary>
        /// <param name="data">Buffer with response from udp with Dataprobe discovery broadcast.</param>
        /// <param name="from">UDP refernce of who sent the request.</param>
        /// <returns>DataprobeFound or null for invalid packet. </returns>
        public static DataprobeFound Parse(byte[] data, IPEndPoint from)
        {
            // DATAPROBE PDUs
            //
            //       Function - inbound: "HELLO"
            // 1 byte type (*see diff kinds below) +
            // 21 byte name of unit +
            // 4 byte IP address +
            // 2 byte UDP port number +
            // 6 bytes MAC address +
            // 21 bytes Version (optional)
            if (data == null || (data.Length != shortLength && data.Length != longLength))
            {
                return null;
            }

            // Layout offsets: kind 0x00, name 0x01..0x15, IP 0x16..0x19, port 0x1A..0x1B, MAC
            // 0x1C..0x21, then version from shortLength.
            DataprobeFound found = new DataprobeFound();

            found.KindCode = data[0x00];
            // Unknown kind codes fall back to 0, while KindCode keeps the raw byte for logging.
            found.Kind = (DataprobeKind)(Enum.IsDefined(typeof(DataprobeKind), found.KindCode) ? found.KindCode : 0x00);

            found.Name = getString(data, 0x01, 0x15);

            string ip = $"{data[0x16]}.{data[0x17]}.{data[0x18]}.{data[0x19]}";
            // A unit reporting the all-ones address is given the sender's address instead, so it
            // can still be reached.
            found.Address = (ip == "255.255.255.255" && from != null) ? from.Address.ToString() : ip;

            // The byte order of the port is not fixed, so both readings are built: bytes 0x50 0x00
            // give 80 little-endian and 20480 big-endian.
            int port0 = (data[0x1A] | (data[0x1B] << 0x08));
            int port1 = (data[0x1A] << 0x08 | data[0x1B]);
            // A reading of 80 or 443 wins in either order; otherwise the little-endian value is
            // used, and zero falls back to 80.
            found.HttpPort = (port0 == 80 || port0 == 443) ? port0
                           : (port1 == 80 || port1 == 443) ? port1
                           : port0 != 0x00 ? port0
                           : 80;

            found.MAC = string.Join(":", data.Skip(0x1C).Take(0x06).Select(p => p.ToString("X2")));
            if (data.Length == longLength)
            {
                found.Version = getString(data, shortLength, 0x15);
            }
            return found;
        }
        static string getString(byte[] data, int offset, int length)
        {
            int len = 0;
            // Stops at the first NUL, at the field length, or at the buffer end, whichever comes
            // first.
            for (; (len < length) && (((offset + len) < data.Length) && (data[offset + len] != 0x00)); len++) { }
            return Encoding.ASCII.GetString(data, offset, len).Trim();
        }
        /// <summary>
        /// Returns true if Kind value is iBootPDU or iPIO types with outlets.
        /// </summary>
        public static bool isOutletKind(DataprobeKind kind) => kind == DataprobeKind.iBootPDU
                                                            || kind == DataprobeKind.iPIO16
                                                            || kind == DataprobeKind.iBootPoEP
                                                            || kind == DataprobeKind.iBootPoEWiFi
                                                            || kind == DataprobeKind.iBootG2Plus
                                                            || kind == DataprobeKind.iBootG2S;

        /// <summary>IP Power units with 3 outlet channels</summary>
        public static bool isThreeChannel(DataprobeKind kind) => kind == DataprobeKind.iBootG2Plus
                                                              || kind == DataprobeKind.iBootG2S;
        /// <summary>
        /// Creates human readable name for kind. For examples, 'iBootPDU' is returned for when kind is iBootPDU type.
        /// </summary>
        public static string modelName(DataprobeKind kind)
        {
            switch (kind)
            {
                case DataprobeKind.iBoot: return "iBoot";
                case DataprobeKind.iPIO8: return "iPIO 8";
                case DataprobeKind.iBootG2Plus: return "iBootG2+";
                case DataprobeKind.iBootG2: return "iBootG2";
                case DataprobeKind.iPIO2: return "iPIO 2";
                case DataprobeKind.iPIO16: return "iPIO 16";
                case DataprobeKind.iBootWiFi: return "iBoot WiFi";
                case DataprobeKind.iBootPDU: return "iBootPDU";
                case DataprobeKind.iBootG2S: return "iBootG2S";
                case DataprobeKind.iBootPoE: return "iBootPoE";
                case DataprobeKind.iBootPoEP: return "iBootPoEP";
                case DataprobeKind.iBootPoEWiFi: return "iBootPoEWiFi";
                default: return "iBoot";
            }
        }
    }
}
