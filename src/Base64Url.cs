/*
 * Converts bytes to and from the URL-safe base64 alphabet without padding, so each token piece can
 * sit on either side of a dot. Decode reverses the character swaps and restores the padding before
 * the standard decoder runs.
 */
using System;

namespace BridaTro.Contracts;

/// <summary>
/// Mã hoá Base64url (RFC 4648 §5) không padding — dùng để ghép token license.
///
/// Viết một bản duy nhất trong tầng dùng chung để nơi phát hành và nơi xác thực không bao giờ
/// lệch nhau về ký tự padding hay cách thay thế.
/// </summary>
internal static class Base64Url
{
    /// <summary>Mã hoá, bỏ ký tự '=' đệm và đổi '+' → '-', '/' → '_' theo bảng base64url.</summary>
    public static string Encode(byte[] data)
        => Convert.ToBase64String(data)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');

    /// <summary>Giải mã; chấp nhận chuỗi đã bỏ padding hoặc chưa bỏ.</summary>
    public static byte[] Decode(string s)
    {
        string padded = s.Replace('-', '+').Replace('_', '/');
        // Unpadded output only ever leaves a remainder of 0, 2 or 3, so a remainder of 1 is
        // rejected; for example, a 5-character piece throws.
        switch (padded.Length % 4)
        {
            case 2: padded += "=="; break;
            case 3: padded += "="; break;
            case 0: break;
            default: throw new FormatException("Chuỗi base64url không hợp lệ (độ dài sai).");
        }
        // Characters outside the alphabet still make this call throw FormatException.
        return Convert.FromBase64String(padded);
    }
}
