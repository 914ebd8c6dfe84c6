namespace SOLNOTEC.Devices
{
    /// <summary>
    /// The type byte of a discovery reply.
    /// </summary>
    public enum DataprobeKind
    {
        /// <summary>Not known (yet)</summary>
        Unknown = 0,
        /// <summary>iBoot</summary>
        iBoot = 1,
        /// <summary>iPIO 8</summary>
        iPIO8 = 2,
        /// <summary>iBoot G2+</summary>
        iBootG2Plus = 3,
        /// <summary>iBoot G2</summary>
        iBootG2 = 4,
        /// <summary>iPIO 2</summary>
        iPIO2 = 5,
        /// <summary>iPIO 16</summary>
        iPIO16 = 6,
        /// <summary>iBoot WiFi</summary>
        iBootWiFi = 7,
        /// <summary>iBoot PDU</summary>
        iBootPDU = 8,
        /// <summary>iBoot G2S</summary>
        iBootG2S = 9,
        /// <summary>iBoot PoE</summary>
        iBootPoE = 10,
        /// <summary>iBoot PoE+</summary>
        iBootPoEP = 11,
        /// <summary>iBoot PoE WiFi</summary>
        iBootPoEWiFi = 12,
        /// <summary>ePowerCDU with three channels (input and two groups): a three-channel outlet kind</summary>
        ePowerCDU3 = iBootG2Plus,
        /// <summary>ePowerCDU switched as a whole unit: an outlet kind with one output</summary>
        ePowerCDU4 = iBootPoEP,
    }
}
