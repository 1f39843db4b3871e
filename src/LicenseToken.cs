/*
 * Packs signed payload bytes and the signature into one string as two base64url pieces joined by a
 * dot, and splits such a string back apart without throwing. Assemble serves the issuing side.
 * TryDecode feeds LicenseVerifier, which checks the signature on exactly the bytes recovered here.
 */
using System;

namespace BridaTro.Contracts;

/// <summary>
/// License là hai mảnh base64url ghép qua dấu chấm — KHÔNG phải JSON đầy đủ.
///
/// Tách để chữ ký được kiểm trên đúng mảng byte payload nhận được, thay vì parse rồi
/// re-serialize: mọi khác biệt về thứ tự khoá, khoảng trắng hay ký tự thoát đều làm chữ ký
/// không khớp dù dữ liệu đúng.
/// </summary>
public static class LicenseToken
{
    /// <summary>Dấu phân tách. Không xuất hiện trong base64url nên parse đơn giản bằng IndexOf.</summary>
    public const char Separator = '.';

    /// <summary>Ghép <paramref name="payload"/> và <paramref name="signature"/> thành chuỗi license.</summary>
    public static string Assemble(byte[] payload, byte[] signature)
        => Base64Url.Encode(payload) + Separator + Base64Url.Encode(signature);

    /// <summary>
    /// Tách chuỗi license thành payload và signature. Trả về false khi không đúng dạng
    /// <c>a.b</c> hoặc một mảnh không phải base64url hợp lệ — không throw, để caller đi tiếp nhánh "không có license".
    /// </summary>
    public static bool TryDecode(string token, out byte[] payload, out byte[] signature)
    {
        // Both outputs are set to empty arrays first, so callers get non-null arrays even when the
        // method returns false.
        payload = Array.Empty<byte>();
        signature = Array.Empty<byte>();

        if (string.IsNullOrEmpty(token)) return false;
        int sep = token.IndexOf(Separator);
        // sep <= 0 catches both a missing dot and an empty first piece, and the upper bound
        // catches a trailing dot. Only the first dot splits the string, so a second dot lands in
        // the signature piece and fails decoding there.
        if (sep <= 0 || sep >= token.Length - 1) return false;   // thiếu một trong hai mảnh

        try
        {
            payload = Base64Url.Decode(token.Substring(0, sep));
            signature = Base64Url.Decode(token.Substring(sep + 1));
        }
        catch
        {
            return false;
        }
        return true;
    }
}
