/*
 * Read-only view of a payload whose signature has been checked, built by LicenseCanonical.Parse.
 * Times are held as Unix epoch milliseconds and exposed as DateTimeOffset through the Utc
 * properties. Features maps a feature name to its expiry.
 */
using System.Collections.Generic;

namespace BridaTro.Contracts;

/// <summary>
/// License đã qua kiểm chữ ký nhưng chưa kiểm máy. Mang fingerprint, lần xác thực
/// cuối và nextCheckBy (schema v2) vào vòng kiểm tiếp theo.
/// </summary>
public sealed class LicenseInfo
{
    /// <summary>
    /// nextCheckBy defaults to 0, matching the payload's meaning of no deadline for version 1.
    /// </summary>
    public LicenseInfo(string licenseId, string fingerprint, long issuedAt, IReadOnlyDictionary<string, long> features, long lastOnlineAt, int schemaVersion, long nextCheckBy = 0)
    {
        LicenseId = licenseId;
        Fingerprint = fingerprint;
        IssuedAt = issuedAt;
        Features = features;
        LastOnlineAt = lastOnlineAt;
        SchemaVersion = schemaVersion;
        NextCheckBy = nextCheckBy;
    }

    public string LicenseId { get; }
    public string Fingerprint { get; }
    public long IssuedAt { get; }
    /// <summary>Định danh chức năng → mốc hết hạn UTC (epoch ms, hoặc <see cref="LicenseLimits.PerpetualExpiry"/> = vĩnh viễn).</summary>
    public IReadOnlyDictionary<string, long> Features { get; }
    public long LastOnlineAt { get; }
    public int SchemaVersion { get; }
    /// <summary>v2: license-level check deadline. Absent from v1 tokens.</summary>
    public long NextCheckBy { get; }
    /// <summary>
    /// FromUnixTimeMilliseconds throws ArgumentOutOfRangeException for values outside the
    /// DateTimeOffset range, so a timestamp that is too large surfaces here rather than during
    /// parsing.
    /// </summary>
    public System.DateTimeOffset IssuedAtUtc => System.DateTimeOffset.FromUnixTimeMilliseconds(IssuedAt);
    public System.DateTimeOffset LastOnlineAtUtc => System.DateTimeOffset.FromUnixTimeMilliseconds(LastOnlineAt);

    /// <summary>Mốc hết hạn của một tính năng, hoặc null nếu license không bật tính năng đó.</summary>
    public long? ExpiryOf(PluginFeature feature)
        => Features.TryGetValue(feature.ToString(), out var ms) ? ms : (long?)null;
}
