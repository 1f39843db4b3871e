/*
 * Shared expiry and offline constants, all expressed in epoch milliseconds.
 */
namespace BridaTro.Contracts;

/// <summary>
/// Hằng số dùng chung khi phát hành và kiểm tra license.
/// </summary>
public static class LicenseLimits
{
    /// <summary>Ngưỡng mốc hết hạn năm 3000 (epoch ms = Jan 1, 3000 00:00 UTC) dùng cho vĩnh viễn.</summary>
    public const long PerpetualExpiry = 32503680000000;

    /// <summary>Thời gian ngoại tuyến cho phép: 10 ngày.</summary>
    public const long OfflineGraceMs = 10L * 24 * 3600 * 1000;

    /// <summary>
    /// Uses &gt;= so any later expiry, not only the exact constant, counts as perpetual.
    /// </summary>
    public static bool IsPerpetual(long expiry) => expiry >= PerpetualExpiry;
}
