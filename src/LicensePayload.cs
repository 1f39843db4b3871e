/*
 * Mutable data shape that LicenseCanonical both writes and reads. The JsonPropertyName values must
 * match the keys written by hand there; otherwise parsed fields quietly stay at their defaults.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BridaTro.Contracts;

/// <summary>
/// Nội dung license được ký.
/// </summary>
public sealed class LicensePayload
{
    [JsonPropertyName("licenseId")]   public string LicenseId { get; set; } = "";
    [JsonPropertyName("fingerprint")] public string Fingerprint { get; set; } = "";
    [JsonPropertyName("issuedAt")]    public long IssuedAt { get; set; }       // epoch ms UTC
    /// <summary>Feature → mốc hết hạn UTC (epoch ms). <see cref="LicenseLimits.PerpetualExpiry"/> = vĩnh viễn.</summary>
    [JsonPropertyName("features")]    public Dictionary<string, long> Features { get; set; } = new();
    [JsonPropertyName("lastOnlineAt")]  public long LastOnlineAt { get; set; }      // mốc xác thực thật cuối cùng — neo trong payload đã ký
    /// <summary>Mốc phải xác thực lại (epoch ms UTC), neo trong payload đã ký. 0 nghĩa là chưa có (v1).</summary>
    [JsonPropertyName("nextCheckBy")] public long NextCheckBy { get; set; }
    /// <summary>
    /// Defaults to 1, so a payload without schemaVersion parses as version 1 and has no
    /// nextCheckBy.
    /// </summary>
    [JsonPropertyName("schemaVersion")] public int SchemaVersion { get; set; } = 1;

    /// <summary>
    /// The parameterless constructor lets System.Text.Json create instances during Parse.
    /// </summary>
    public LicensePayload() { }
}
