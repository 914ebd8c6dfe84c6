/*
 * Unit tests of the driver's rules, each run against a bare Platform or a static helper without a
 * control system. They cover log flag files switching the trace on and off, parsing discovery
 * replies, normalising and parsing license file names and flag files, comparing the console
 * version, building entity type definitions, and keeping modes in a list interlock. Several tests
 * use the real directories from SOLNOTECValues, so they delete their files before and after the
 * test to stay independent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.License;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.Support;
using Xunit;
using DriverPlatform = SOLNOTEC.SDK.Dataprobe.Platform.Platform;
using Files = SOLNOTEC.License.SOLNOTECLicenseFiles;
using ValueKind = Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValueType;

/// <summary>
/// One member declares a wire value and the other does not. This lets the tests check that a
/// declared value is used as is and that an undeclared name falls back to camel case.
/// </summary>
public enum RulesWire
{
    [EnumMember(Value = "wire-on")] On,
    StandBy,
}

static class Rules
{
    /// <summary>
    /// The platform is created with empty arguments and no Host configuration, so nothing is
    /// paired.
    /// </summary>
    public static DriverPlatform NewPlatform()
        => new DriverPlatform(new DriverControllerCreationArgs(), new DriverImplementationResources());
}

public class RulesLogSwitchTests
{
    /// <summary>
    /// Either the driver's own flag or the shared flag turns the trace on.
    /// </summary>
    static readonly string Own = Path.Combine(SOLNOTECValues.LOG_FLAG_DIR, "SOLNOTEC.Dataprobe");
    static readonly string Shared = Path.Combine(SOLNOTECValues.LOG_FLAG_DIR, SOLNOTECValues.SHARED_LOG_FLAG);

    /// <summary>
    /// File.Delete ignores a missing file, so Clear works whether or not the flags exist.
    /// </summary>
    static void Clear() { File.Delete(Own); File.Delete(Shared); }

    [Fact]
    public void FlagFilesSwitchTheDriverTrace()
    {
        Directory.CreateDirectory(SOLNOTECValues.LOG_FLAG_DIR);
        Clear();
        var platform = Rules.NewPlatform();
        try
        {
            // The trace starts off because Clear removed both flags before the platform was
            // created.
            Assert.False(platform.isTesting);
            Fixture.Printed();

            File.WriteAllText(Own, "");
            // The flag change is seen with a delay, so the test polls instead of checking once.
            Assert.True(Fixture.WaitFor(() => platform.isTesting, 5));
            Assert.Contains("Platform 1.0.0 logging on", Fixture.Printed());
            File.Delete(Own);
            Assert.True(Fixture.WaitFor(() => !platform.isTesting, 5));

            File.WriteAllText(Shared, "");
            Assert.True(Fixture.WaitFor(() => platform.isTesting, 5));

            // Both set: clearing one keeps the trace on.
            File.WriteAllText(Own, "");
            // The pause gives the platform time to see both flags set before Own is removed.
            // Without it, the write and the delete could both happen between checks.
            Thread.Sleep(1500);
            File.Delete(Own);
            // The trace must stay on for the whole 3 seconds while the shared flag remains.
            Assert.False(Fixture.WaitFor(() => !platform.isTesting, 3));

            File.Delete(Shared);
            Assert.True(Fixture.WaitFor(() => !platform.isTesting, 5));
        }
        finally
        {
            platform.Dispose();
            Clear();
        }
    }

    [Fact]
    public void DisposeStopsTheSwitch()
    {
        Directory.CreateDirectory(SOLNOTECValues.LOG_FLAG_DIR);
        Clear();
        var platform = Rules.NewPlatform();
        platform.Dispose();
        // The pause gives any pending work time to stop after Dispose, before the flag is written.
        Thread.Sleep(200);
        try
        {
            File.WriteAllText(Own, "");
            Assert.False(Fixture.WaitFor(() => platform.isTesting, 3));
        }
        finally { Clear(); }
    }
}

public class RulesDataprobeFoundTests
{
    static readonly byte[] Mac = { 0x00, 0x0D, 0xAD, 0x01, 0x02, 0xFF };

    /// <summary>
    /// Lays out a reply: byte 0 is the kind, bytes 1–21 the ASCII name, 22–25 the IPv4 address,
    /// 26–27 the port, 28–33 the MAC, and bytes from 34 the version when the length is at least 55.
    /// A name longer than 21 bytes would overwrite the address.
    /// </summary>
    static byte[] Reply(int length, int kind = 8, string name = "PDU-1", byte[] ip = null, byte p0 = 0x50, byte p1 = 0x00)
    {
        var data = new byte[length];
        data[0] = (byte)kind;
        Encoding.ASCII.GetBytes(name).CopyTo(data, 1);
        (ip ?? new byte[] { 192, 168, 1, 20 }).CopyTo(data, 22);
        (data[26], data[27]) = (p0, p1);
        Mac.CopyTo(data, 28);
        if (length >= 55)
            Encoding.ASCII.GetBytes("1.4.2").CopyTo(data, 34);
        return data;
    }

    [Fact]
    public void LongReplyIsParsedInFull()
    {
        // A name filling all 21 bytes must stop at the field, not run into the address.
        var found = DataprobeFound.Parse(Reply(55, name: "ABCDEFGHIJKLMNOPQRSTU"), null);
        Assert.Equal(DataprobeKind.iBootPDU, found.Kind);
        Assert.Equal("ABCDEFGHIJKLMNOPQRSTU", found.Name);
        Assert.Equal("192.168.1.20", found.Address);
        Assert.Equal(80, found.HttpPort);
        Assert.Equal("00:0D:AD:01:02:FF", found.MAC);
        Assert.Equal("1.4.2", found.Version);
    }

    [Fact]
    public void ShortReplyHasNoVersion()
    {
        var found = DataprobeFound.Parse(Reply(34), null);
        Assert.Equal("PDU-1", found.Name);
        Assert.Equal("00:0D:AD:01:02:FF", found.MAC);
        Assert.Equal(string.Empty, found.Version);
    }

    [Fact]
    public void OtherLengthsAndNullGiveNull()
    {
        Assert.Null(DataprobeFound.Parse(null, null));
        // The lengths 33 and 35 surround the short length of 34, and 54 and 56 surround the long
        // length of 55. Only those two lengths are accepted.
        foreach (int length in new[] { 0, 33, 35, 54, 56 })
            Assert.Null(DataprobeFound.Parse(new byte[length], null));
    }

    /// <summary>
    /// Either byte order gives the same port: 0x50,0x00 and 0x00,0x50 are both 80, and 0x90,0x1F
    /// gives 0x1F90 = 8080. Two zero bytes fall back to 80.
    /// </summary>
    [Theory]
    [InlineData(0x50, 0x00, 80)]
    [InlineData(0x00, 0x50, 80)]
    [InlineData(0x90, 0x1F, 8080)]
    [InlineData(0x00, 0x00, 80)]
    public void PortIsReadInEitherOrder(int p0, int p1, int port)
    {
        Assert.Equal(port, DataprobeFound.Parse(Reply(34, p0: (byte)p0, p1: (byte)p1), null).HttpPort);
    }

    [Fact]
    public void AllOnesAddressIsReplacedByTheSender()
    {
        var sender = new IPEndPoint(IPAddress.Parse("10.1.2.3"), 9100);
        byte[] allOnes = { 255, 255, 255, 255 };

        // An all-ones address is replaced by the sender's address only when a sender is given.
        Assert.Equal("10.1.2.3", DataprobeFound.Parse(Reply(34, ip: allOnes), sender).Address);
        Assert.Equal("255.255.255.255", DataprobeFound.Parse(Reply(34, ip: allOnes), null).Address);
        Assert.Equal("192.168.1.20", DataprobeFound.Parse(Reply(34), sender).Address);
    }

    [Fact]
    public void KindDecidesSupport()
    {
        // An unknown code maps to Unknown, but the raw 200 is kept in KindCode.
        var unknown = DataprobeFound.Parse(Reply(34, kind: 200), null);
        Assert.Equal(DataprobeKind.Unknown, unknown.Kind);
        Assert.Equal(200, unknown.KindCode);
        Assert.False(unknown.isSupported);

        Assert.True(DataprobeFound.Parse(Reply(34, kind: 8), null).isSupported);
        Assert.False(DataprobeFound.Parse(Reply(34, kind: 1), null).isSupported);
    }
}

public class RulesLicenseFilesTests
{
    [Fact]
    public void FileKeyKeepsHexAndDashesUpperCased()
    {
        // The key is trimmed and upper-cased. Anything over 64 characters, or containing a
        // character other than hex digits and dashes (such as G or an inner space), gives
        // FILE_BAD_KEY.
        Assert.Equal("AB-12-F0", Files.fileKey(" ab-12-f0 "));
        Assert.Equal(new string('A', 64), Files.fileKey(new string('a', 64)));
        Assert.Equal(SOLNOTECValues.FILE_BAD_KEY, Files.fileKey(new string('A', 65)));
        Assert.Equal(SOLNOTECValues.FILE_BAD_KEY, Files.fileKey("AB-12G"));
        Assert.Equal(SOLNOTECValues.FILE_BAD_KEY, Files.fileKey("AB 12"));
    }

    [Fact]
    public void FileIdAndVersionKeepTheirCharactersUpToTheirLength()
    {
        // fileId keeps only letters and digits and cuts the result to 32. fileVersion keeps digits
        // and dots and cuts to 16, so "1234567890.123456789" becomes "1234567890.12345".
        Assert.Equal("aZ09", Files.fileId("a-Z_0.9~"));
        Assert.Equal(new string('x', 32), Files.fileId(new string('x', 40)));
        Assert.Equal("1.2.3", Files.fileVersion("v1.2.3-b"));
        Assert.Equal("1234567890.12345", Files.fileVersion("1234567890.123456789"));
    }

    [Fact]
    public void EntryNamesParseBack()
    {
        // Parts are joined with ~ after normalising the key and the ID. An empty ID still gets its
        // field when a version follows, as in "AB~sku~~1.2".
        Assert.Equal("AB~sku", Files.entryName("sku", "ab"));
        Assert.Equal("AB~sku~id7", Files.entryName("sku", "ab", "id-7"));
        Assert.Equal("AB~sku~~1.2", Files.entryName("sku", "ab", "", "1.2"));
        Assert.Equal("AB~SITE", Files.siteName("ab"));

        // Names with two to four parts are entries, and missing trailing fields come back as "".
        var full = Files.parse(Files.entryName("sku", "ab", "id7", "1.2"));
        Assert.True(full.isEntry);
        Assert.Equal(("AB", "sku", "id7", "1.2"), (full.key, full.sku, full.id, full.version));

        var noId = Files.parse("AB~sku~~1.2");
        Assert.Equal(("", "1.2"), (noId.id, noId.version));
        var three = Files.parse("AB~sku~id7");
        Assert.Equal(("sku", "id7", ""), (three.sku, three.id, three.version));
        var two = Files.parse("AB~sku");
        Assert.Equal(("AB", "sku", ""), (two.key, two.sku, two.id));
    }

    [Theory]
    [InlineData("single")]
    [InlineData("a~b~c~d~e")]
    public void OtherNamesAreNotEntries(string name)
    {
        // One part or five parts is not an entry: the whole name lands in sku and the key is
        // empty.
        var parsed = Files.parse(name);
        Assert.False(parsed.isEntry);
        Assert.Equal(name, parsed.sku);
        Assert.Equal("", parsed.key);
    }

    [Fact]
    public void FlagsAreWrittenListedAndCleared()
    {
        string[] dirs = { SOLNOTECValues.USER_DIR, SOLNOTECValues.SYSTEM_DIR, SOLNOTECValues.LOG_FLAG_DIR };
        // The directories are deleted first so that ensureDirs is tested from scratch.
        foreach (var dir in dirs.Where(Directory.Exists))
            Directory.Delete(dir, true);
        Files.ensureDirs();
        Assert.All(dirs, dir => Assert.True(Directory.Exists(dir)));

        string user = dirs[0];
        Files.writeFlag(user, Files.entryName("sku", "ab", "id7", "1.2"));
        Files.writeFlag(user, Files.siteName("cd"));
        // writeFlag leaves an existing file's content unchanged.
        File.WriteAllText(Path.Combine(user, "CD~SITE"), "kept");
        Files.writeFlag(user, "CD~SITE");
        Assert.Equal("kept", File.ReadAllText(Path.Combine(user, "CD~SITE")));

        var listed = Files.list(user);
        // A site name parses as key CD and sku SITE, with an empty ID and version.
        Assert.Equal(new[] { "AB/sku/id7/1.2", "CD/SITE//" }, listed.Select(p => $"{p.key}/{p.sku}/{p.id}/{p.version}"));

        // The files are removed but the folder itself stays.
        Files.clearFolder(user);
        Assert.Empty(Directory.GetFiles(user));
        Assert.True(Directory.Exists(user));
    }

    [Fact]
    public void FlagExistsForItsOwnNameOrTheSharedFlag()
    {
        string dir = Path.Combine(Fixture.Root, "rules-flags");
        Directory.CreateDirectory(dir);
        try
        {
            Files.writeFlag(dir, "one");
            Assert.True(Files.flagExists(dir, "one"));
            Assert.False(Files.flagExists(dir, "two"));
            Files.writeFlag(dir, SOLNOTECValues.SHARED_LOG_FLAG);
            // Once the shared flag exists, any name counts as present.
            Assert.True(Files.flagExists(dir, "two"));
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void DevelopmentFlagFileSetsDevelopment()
    {
        string path = Path.Combine(SOLNOTECValues.DEVELOPMENT_DIR, SOLNOTECValues.AETHER_DEVELOPMENT_PATH);
        Directory.CreateDirectory(SOLNOTECValues.DEVELOPMENT_DIR);
        File.Delete(path);
        Assert.False(Files.isDevelopment());
        File.WriteAllText(path, "");
        try
        {
            Assert.True(Files.isDevelopment());
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void DriverVersionComesFromTheEmbeddedSummary()
    {
        // An assembly without the embedded summary gives "".
        Assert.Equal("1.0.0", Files.driverVersion(typeof(Files).Assembly));
        Assert.Equal("", Files.driverVersion(typeof(RulesLicenseFilesTests).Assembly));
    }
}

public class RulesHomeVersionTests
{
    [Fact]
    public void VersionIsReadFromTheConsole()
    {
        Assert.Equal("2.8001.00065", SOLNOTECHomeVersion.version());
        // The comparison is by major version, then minor: 2.8001 is equal and passes, 1.9999
        // passes on the lower major whatever its minor, and 2.8002 and 3.0 are higher and fail.
        Assert.True(SOLNOTECHomeVersion.atLeast(2, 8001));
        Assert.True(SOLNOTECHomeVersion.atLeast(1, 9999));
        Assert.False(SOLNOTECHomeVersion.atLeast(2, 8002));
        Assert.False(SOLNOTECHomeVersion.atLeast(3, 0));
    }
}

public class RulesEntityTypeTests
{
    [Fact]
    public void CreateRegistersTheTypeAndRemoveDropsIt()
    {
        using var platform = Rules.NewPlatform();
        var type = new SOLNOTECTypeDefinition<EntryUserManagementAccessType>(platform, "rules:Access");
        type.AddEnumAvailableValues<EntryUserManagementAccessType>();
        type.AddProperty<EntryUserManagementSchedule>("schedule");
        type.AddProperty<bool?>("enabled");
        type.Create();

        // The enum becomes a String type with camel-cased values and labels taken from the member
        // names. An object property gets a type reference and no inline definition, while a
        // nullable bool gets an inline Boolean definition and no reference.
        var definition = platform.Entity.TypeReferences["rules:Access"].Definition;
        Assert.Equal(ValueKind.String, definition.ValueType);
        Assert.Equal(new[] { "unlimited", "expireAfterArrivalTime", "scheduled" }, definition.AvailableValues.Select(p => p.Value));
        Assert.Equal("ExpireAfterArrivalTime", definition.AvailableValues[1].Label.Text);
        Assert.Equal("entryUserManagement:Schedule", definition.Properties["schedule"].TypeReference);
        Assert.Null(definition.Properties["schedule"].TypeDefinition);
        Assert.Null(definition.Properties["enabled"].TypeReference);
        Assert.Equal(ValueKind.Boolean, definition.Properties["enabled"].TypeDefinition.ValueType);

        type.Remove();
        Assert.False(platform.Entity.TypeReferences.ContainsKey("rules:Access"));
    }

    [Fact]
    public void DeclaredWireValueIsUsedAsIs()
    {
        Assert.Equal("wire-on", SOLNOTECEntityConvert.wireValue(typeof(RulesWire), "On"));
        // A member without EnumMember gets null from wireValue. The definition then uses the
        // camel-cased name "standBy", and the declared member uses its wire value as both value
        // and label.
        Assert.Null(SOLNOTECEntityConvert.wireValue(typeof(RulesWire), "StandBy"));

        using var platform = Rules.NewPlatform();
        var type = new SOLNOTECTypeDefinition<RulesWire>(platform, "rules:Wire");
        type.AddEnumAvailableValues<RulesWire>();
        type.Create();
        var values = platform.Entity.TypeReferences["rules:Wire"].Definition.AvailableValues;
        Assert.Equal(new[] { "wire-on", "standBy" }, values.Select(p => p.Value));
        Assert.Equal("wire-on", values[0].Label.Text);
    }

    static (ValueKind, ValueKind, string, string) Describe(Type type)
    {
        SOLNOTECEntityConvert.describe(type, out var value, out var item, out var reference, out var itemReference);
        return (value, item, reference, itemReference);
    }

    [Fact]
    public void DescribeMapsTypes()
    {
        const string schedule = "entryUserManagement:Schedule";
        // An object type's reference lands on the value side when it stands alone, and on the item
        // side when it sits inside a collection.
        Assert.Equal((ValueKind.String, ValueKind.None, null, null), Describe(typeof(EntryUserManagementAccessType)));
        Assert.Equal((ValueKind.Collection, ValueKind.String, null, null), Describe(typeof(ICollection<DayOfWeek>)));
        Assert.Equal((ValueKind.Collection, ValueKind.Object, null, schedule), Describe(typeof(EntryUserManagementSchedule[])));
        Assert.Equal((ValueKind.Object, ValueKind.None, schedule, null), Describe(typeof(EntryUserManagementSchedule)));
        Assert.Equal(ValueKind.Boolean, Describe(typeof(bool?)).Item1);
    }

    /// <summary>
    /// Words are joined, the first starting lower case and the later ones upper case, so "Expire
    /// After arrival" becomes "expireAfterArrival". Null gives "".
    /// </summary>
    [Theory]
    [InlineData("Expire After arrival", "expireAfterArrival")]
    [InlineData("ExpireAfterArrival", "expireAfterArrival")]
    [InlineData(null, "")]
    public void CamelCaseJoinsWords(string text, string expected)
    {
        Assert.Equal(expected, SOLNOTECEntityConvert.camelCase(text));
    }
}

public class RulesInterlockTests
{
    [Fact]
    public void ModeIsKeptWhenTheListIsFull()
    {
        using var platform = Rules.NewPlatform();
        // The list holds at most 2 modes, so "c" is rejected after "a" and "b" and Current stays
        // "b". The already known "a" is still accepted.
        var device = new CPLLCSDKDeviceListInterlock(platform, new SOLNOTECListButtonsDevice { Name = "Modes", coverType = "cover" }, "item", 2);
        Assert.Equal("", device.Current);

        device.setMode("a");
        Assert.Equal("a", device.Current);
        device.setMode("b");
        Assert.Equal("b", device.Current);
        device.setMode("c");
        Assert.Equal("b", device.Current);
        device.setMode("a");
        Assert.Equal("a", device.Current);
    }
}
