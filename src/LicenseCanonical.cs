/*
 * Builds the exact bytes that are signed when a license is issued, and reads signed bytes back
 * into a LicenseInfo. Serialize writes JSON by hand with a fixed key order, invariant-culture
 * numbers and ordinally sorted feature keys, so equal payloads give equal bytes. Parse relies on
 * the JsonPropertyName attributes of LicensePayload, so the hand-written key names must stay
 * identical to those attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace BridaTro.Contracts;

/// <summary>
/// Mã hoá license ra UTF-8 theo thứ tự khoá cố định — một byte cũng không được lệch giữa các
/// lần phát hành, vì chữ ký là trên đúng mảng byte này.
///
/// Tự ghi tay thay vì dùng JsonSerializer phía ghi để thứ tự thuộc tính không phụ thuộc runtime.
/// Khoá trong <c>features</c> được sắp theo so sánh Ordinal, không theo thứ tự văn hoá.
/// </summary>
public static class LicenseCanonical
{
    /// <summary>Ghi payload — chỉ có <c>nextCheckBy</c> khi SchemaVersion từ 2 trở lên.</summary>
    public static byte[] Serialize(LicensePayload payload)
    {
        if (payload == null) throw new ArgumentNullException(nameof(payload));

        var sb = new StringBuilder(256);
        sb.Append('{');
        // Null strings are written as empty strings, so null and "" produce identical signed
        // bytes.
        AppendKey(sb, "licenseId"); AppendString(sb, payload.LicenseId ?? ""); sb.Append(',');
        AppendKey(sb, "fingerprint"); AppendString(sb, payload.Fingerprint ?? ""); sb.Append(',');
        AppendKey(sb, "issuedAt"); sb.Append(Long(payload.IssuedAt)); sb.Append(',');
        AppendKey(sb, "features"); AppendFeatures(sb, payload.Features); sb.Append(',');
        AppendKey(sb, "lastOnlineAt"); sb.Append(Long(payload.LastOnlineAt)); sb.Append(',');
        // Version 1 output leaves nextCheckBy out entirely, and Parse then reads it back as 0.
        if (payload.SchemaVersion >= 2)
        {
            AppendKey(sb, "nextCheckBy"); sb.Append(Long(payload.NextCheckBy)); sb.Append(',');
        }
        // schemaVersion is always written last with no trailing comma, which closes the object
        // correctly whether or not nextCheckBy was written.
        AppendKey(sb, "schemaVersion"); sb.Append(payload.SchemaVersion.ToString(NumberFormatInfo.InvariantInfo));
        sb.Append('}');

        return Encoding.UTF8.GetBytes(sb.ToString());
    }

    /// <summary>Đọc lại payload đã ký. Throw nếu byte hỏng.</summary>
    public static LicenseInfo Parse(byte[] payloadBytes)
    {
        // A JSON literal null deserializes to null and is turned into FormatException. Malformed
        // JSON throws JsonException, which TryVerify catches.
        var p = JsonSerializer.Deserialize<LicensePayload>(payloadBytes)
                ?? throw new FormatException("Payload license rỗng.");
        // A null features value becomes an empty dictionary and null strings become "", so
        // LicenseInfo never holds null in those members.
        return new LicenseInfo(p.LicenseId ?? "", p.Fingerprint ?? "", p.IssuedAt, p.Features ?? new Dictionary<string, long>(), p.LastOnlineAt, p.SchemaVersion, p.NextCheckBy);
    }

    private static string Long(long v) => v.ToString(NumberFormatInfo.InvariantInfo);

    private static void AppendKey(StringBuilder sb, string key) { AppendString(sb, key); sb.Append(':'); }

    private static void AppendFeatures(StringBuilder sb, Dictionary<string, long> features)
    {
        sb.Append('{');
        if (features != null && features.Count > 0)
        {
            bool first = true;
            // Ordinal ordering keeps the bytes the same across cultures; for example, keys SOP and
            // CAM are always written as CAM, then SOP.
            foreach (string name in features.Keys.OrderBy(k => k, StringComparer.Ordinal))
            {
                if (!first) sb.Append(',');
                first = false;
                AppendString(sb, name);
                sb.Append(':');
                sb.Append(Long(features[name]));
            }
        }
        sb.Append('}');
    }

    private static void AppendString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
