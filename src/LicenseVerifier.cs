/*
 * Turns a token string into a LicenseInfo only when its ECDSA P-256 signature over the raw payload
 * bytes verifies against the embedded public key. TryVerify decodes, verifies, then parses, and
 * each stage returns false on failure. A forged or damaged token therefore never reaches the JSON
 * reader. Expiry dates are not checked here either.
 */
using System;
using System.Security.Cryptography;

namespace BridaTro.Contracts;

/// <summary>
/// Xác thực chữ ký license. Không throw: mọi lỗi (token rỗng, base64 hỏng, chữ ký sai,
/// payload hỏng) đều trả false → caller coi là "không có license hợp lệ".
///
/// Chữ ký được kiểm trên đúng byte payload trong token; <see cref="LicenseCanonical.Serialize"/>
/// chỉ dùng khi phát hành.
/// </summary>
public static class LicenseVerifier
{
    /// <summary>Tên thuật toán ký.</summary>
    public const string Algorithm = "ECDSA_P256_SHA256_P1363";

    /// <summary>Tách token, kiểm chữ ký rồi đọc payload. Không kiểm fingerprint máy.</summary>
    public static bool TryVerify(string token, out LicenseInfo info)
    {
        // info is null whenever the method returns false; the null-forgiving operator only
        // silences the nullable warning.
        info = null!;

        if (!LicenseToken.TryDecode(token, out byte[] payload, out byte[] signature))
            return false;

        // Kiểm chữ ký trước, đọc byte sau — một license giả không bao giờ được parse.
        if (!VerifySignature(payload, signature))
            return false;

        try
        {
            info = LicenseCanonical.Parse(payload);
        }
        catch
        {
            info = null!;
            return false;
        }
        return true;
    }

    private static bool VerifySignature(byte[] payload, byte[] signature)
    {
        try
        {
            // The public key is rebuilt from its two base64 coordinates on every call, and any
            // error while importing it is reported as false.
            var pub = new ECParameters
            {
                Curve = ECCurve.NamedCurves.nistP256,
                Q = new ECPoint
                {
                    X = Convert.FromBase64String(LicenseKeys.PublicKeyX),
                    Y = Convert.FromBase64String(LicenseKeys.PublicKeyY),
                },
            };
            using (var ecdsa = ECDsa.Create())
            {
                ecdsa.ImportParameters(pub);
                // VerifyData hashes the payload with SHA-256 and, by default, expects the IEEE
                // P1363 signature form (r then s, 64 bytes for P-256). A signature of any other
                // shape simply returns false.
                return ecdsa.VerifyData(payload, signature, HashAlgorithmName.SHA256);
            }
        }
        catch
        {
            return false;
        }
    }
}

/// <summary>
/// Toạ độ X/Y (base64) của khoá công khai P-256. Khoá riêng không nằm ở đây.
/// </summary>
internal static class LicenseKeys
{
    public const string PublicKeyX = "y/BUrlcVPMmQOI3fvZei9x+SwYMtKH1F4M+WOToMqto=";
    public const string PublicKeyY = "aFttSOPjeBVfSARp1g/v9PdJwgeZ2rMADKIe6SZVfF0=";
}
