/*
 * Checks the exact signed bytes that LicenseCanonical.Serialize writes and that Parse reads them
 * back, including the schema-version rule for nextCheckBy and the failures on bad bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace BridaTro.Contracts.Tests;

public class LicenseCanonicalTests
{
    /// <summary>
    /// Fixture whose licence id holds a quote, a backslash, a newline and a U+0001 control
    /// character to exercise escaping, whose Fingerprint is null, and whose feature keys "cam" and
    /// "CAM" differ only in case.
    /// </summary>
    private static LicensePayload Payload(int schemaVersion) => new()
    {
        LicenseId = "L\"1\\\n\u0001",
        Fingerprint = null!,
        IssuedAt = 1700000000000,
        Features = new Dictionary<string, long> { ["SOP"] = 5, ["cam"] = 7, ["CAM"] = LicenseLimits.PerpetualExpiry },
        LastOnlineAt = 1700000001000,
        NextCheckBy = 1700000002000,
        SchemaVersion = schemaVersion,
    };

    [Fact]
    public void Serialize_ThenParse_GivesBackTheLicense()
    {
        var info = LicenseCanonical.Parse(LicenseCanonical.Serialize(Payload(2)));

        Assert.Equal("L\"1\\\n\u0001", info.LicenseId);
        // The null Fingerprint comes back as an empty string, matching the "fingerprint":"" in the
        // expected bytes below.
        Assert.Equal("", info.Fingerprint);
        Assert.Equal(1700000000000, info.IssuedAt);
        Assert.Equal(1700000001000, info.LastOnlineAt);
        Assert.Equal(1700000002000, info.NextCheckBy);
        Assert.Equal(2, info.SchemaVersion);
        // A count of three shows "cam" and "CAM" survive as separate keys.
        Assert.Equal(3, info.Features.Count);
        Assert.Equal(7, info.Features["cam"]);
    }

    [Theory]
    [InlineData(1, "")]
    [InlineData(2, "\"nextCheckBy\":1700000002000,")]
    public void Serialize_WritesFixedBytes_WithNextCheckByFromVersion2(int schemaVersion, string nextCheckBy)
    {
        string expected = "{\"licenseId\":\"L\\\"1\\\\\\n\\u0001\",\"fingerprint\":\"\",\"issuedAt\":1700000000000,"
            + "\"features\":{\"CAM\":32503680000000,\"SOP\":5,\"cam\":7},\"lastOnlineAt\":1700000001000,"
            + nextCheckBy + "\"schemaVersion\":" + schemaVersion + "}";

        byte[] bytes = LicenseCanonical.Serialize(Payload(schemaVersion));

        Assert.Equal(expected, Encoding.UTF8.GetString(bytes));
        // Version 1 bytes carry no nextCheckBy, so Parse gives 0 for it.
        Assert.Equal(schemaVersion == 1 ? 0 : 1700000002000, LicenseCanonical.Parse(bytes).NextCheckBy);
    }

    [Fact]
    public void Parse_Throws_OnMalformedBytesAndJsonNull()
    {
        Assert.ThrowsAny<JsonException>(() => LicenseCanonical.Parse(Encoding.UTF8.GetBytes("{\"licenseId\":")));
        // The JSON literal null parses yet yields no object, which Parse reports as
        // FormatException.
        Assert.Throws<FormatException>(() => LicenseCanonical.Parse(Encoding.UTF8.GetBytes("null")));
    }
}
