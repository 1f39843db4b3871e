/*
 * Represents a machine as four hashed hardware tokens and converts between that form and the
 * colon-separated stored string. FromComponents hashes the raw identifiers of the running machine.
 * TryParse rebuilds a value from a stored string without rehashing. FingerprintMatcher then
 * compares the two slot by slot, with empty slots staying "" throughout.
 */
using System.Security.Cryptography;
using System.Text;

namespace BridaTro.Contracts;

/// <summary>
/// Fingerprint máy — CHUỖI THUẦN, lưu vào license và dùng để so khớp.
///
/// <para>Lưu <b>token</b> 8 ký tự hex, không lưu định danh phần cứng thô:
/// <code>v1:token:token:token:token</code></para>
///
/// Mỗi thành phần là 4 byte đầu của <c>SHA256("v1|" + slot + "|" + value)</c> dạng hex. Tên slot
/// nằm trong hash để cùng một giá trị ở hai slot khác nhau không cho cùng token. Thành phần rỗng
/// được giữ là "" — unknown khác mọi giá trị máy thật.
/// </summary>
public sealed class MachineFingerprint
{
    public const string Version = "v1";

    /// <summary>
    /// The constructor is private, so instances only come from FromComponents, TryParse or Empty.
    /// </summary>
    private MachineFingerprint(string cpu, string board, string disk, string mac)
    {
        Cpu = cpu; Board = board; Disk = disk; Mac = mac;
    }

    public string Cpu { get; }
    public string Board { get; }
    public string Disk { get; }
    public string Mac { get; }

    /// <summary>Số thành phần thu được (không rỗng).</summary>
    public int ComponentCount => (Cpu.Length > 0 ? 1 : 0) + (Board.Length > 0 ? 1 : 0)
                               + (Disk.Length > 0 ? 1 : 0) + (Mac.Length > 0 ? 1 : 0);

    /// <summary>Dựng từ các mã định danh thô của máy.</summary>
    public static MachineFingerprint FromComponents(string cpu, string board, string disk, string mac)
        => new(Token("CPU", cpu), Token("BOARD", board), Token("DISK", disk), Token("MAC", mac));

    /// <summary>Dạng hiển thị và chuỗi lưu trữ.</summary>
    public string Format() => string.Join(":", new[] { Version, Cpu, Board, Disk, Mac });
    public override string ToString() => Format();

    /// <summary>
    /// Phân tích strict. Chuỗi lưu trữ là tài liệu unsigned nên không được tin định dạng:
    /// sai phiên bản hoặc số phần thì trả false thay vì tự hiểu theo cách rộng nhất.
    /// </summary>
    public static bool TryParse(string? s, out MachineFingerprint fingerprint)
    {
        // On failure the out value is Empty, never null.
        fingerprint = Empty;
        if (string.IsNullOrEmpty(s)) return false;
        string[] parts = s!.Split(':');
        // Split keeps empty pieces, so "v1::::" parses to four empty slots, while extra or missing
        // colons fail.
        if (parts.Length != 5 || parts[0] != Version) return false;
        // Slot contents are not checked to be 8-character hex; any text between the colons is kept
        // and compared as given.
        fingerprint = new MachineFingerprint(parts[1], parts[2], parts[3], parts[4]);
        return true;
    }

    /// <summary>"" khi mã gốc rỗng — không hash thành giá trị cố định dùng chung rồi trùng mọi máy.</summary>
    private static string Token(string slot, string value)
    {
        if (string.IsNullOrEmpty(value)) return "";
        using var sha = SHA256.Create();
        // The version and slot name are hashed together with the value, separated by '|'.
        byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(Version + "|" + slot + "|" + value));
        var sb = new StringBuilder(8);
        // Only the first 4 digest bytes are kept, giving 8 lowercase hex characters per slot.
        for (int i = 0; i < 4; i++) sb.Append(digest[i].ToString("x2"));
        return sb.ToString();
    }

    /// <summary>
    /// All four slots are empty, so ComponentCount is 0 and FingerprintMatcher treats it as
    /// committing nothing.
    /// </summary>
    public static readonly MachineFingerprint Empty = new("", "", "", "");
}
