/*
 * Decides whether the current machine is close enough to the fingerprint stored in a license by
 * counting slot-by-slot token matches. Only slots that are non-empty in the stored fingerprint
 * count toward the total. RequiredMatches turns that total into a threshold, and the counts and
 * verdict come back as a FingerprintMatch. The string overload parses both sides first and rejects
 * an unparsable stored value outright.
 */
namespace BridaTro.Contracts;

/// <summary>
/// Kết quả so khớp máy chạy với fingerprint đã gắn vào license.
/// </summary>
/// <param name="Matched">Số thành phần khớp.</param>
/// <param name="Committed">Số thành phần có giá trị trong fingerprint đã lưu (mẫu số).</param>
/// <param name="Required">Ngưỡng cần đạt, lưu cùng kết quả để không phải suy lại.</param>
/// <param name="Accepted">Chấp nhận hay không.</param>
public readonly struct FingerprintMatch
{
    public FingerprintMatch(int matched, int committed, int required, bool accepted)
    {
        Matched = matched;
        Committed = committed;
        Required = required;
        Accepted = accepted;
    }

    public int Matched { get; }
    public int Committed { get; }
    public int Required { get; }
    public bool Accepted { get; }
}

/// <summary>
/// So khớp máy chạy với fingerprint trong license — cơ chế chống copy.
///
/// Rule: mẫu số là số slot không rỗng trong fingerprint đã lưu; dưới 3 slot thì phải khớp hết,
/// từ 3 slot trở lên được lệch một slot. Slot mà máy hiện tại thiếu tính là lệch.
/// </summary>
public static class FingerprintMatcher
{
    /// <summary>
    /// Số khớp tối thiểu để chấp nhận: dưới 3 thành phần thì phải khớp toàn bộ, từ 3 trở lên
    /// được tha đúng một thành phần lệch.
    /// </summary>
    public static int RequiredMatches(int committed)
        => committed < 3 ? committed : committed - 1;

    /// <summary>
    /// Each CompareSlot call adds 1 to committed for a non-empty stored slot and bumps matched when
    /// the tokens are equal. For example, if CPU, board and disk are stored, MAC is empty, and only
    /// the disk differs, then committed is 3, matched is 2, required is 2, and the result is
    /// accepted.
    /// </summary>
    public static FingerprintMatch Match(MachineFingerprint stored, MachineFingerprint current)
    {
        int committed = 0, matched = 0;
        committed += CompareSlot(stored.Cpu, current.Cpu, ref matched);
        committed += CompareSlot(stored.Board, current.Board, ref matched);
        committed += CompareSlot(stored.Disk, current.Disk, ref matched);
        committed += CompareSlot(stored.Mac, current.Mac, ref matched);

        int required = RequiredMatches(committed);
        // The committed >= 1 guard rejects an all-empty stored fingerprint, which would otherwise
        // pass with 0 of 0.
        bool accepted = committed >= 1 && matched >= required;
        return new FingerprintMatch(matched, committed, required, accepted);
    }

    public static FingerprintMatch Match(string storedFingerprint, string currentFingerprint)
    {
        // Chuỗi lưu trữ là tài liệu unsigned → phân tích strict trước khi tin.
        if (!MachineFingerprint.TryParse(storedFingerprint, out var stored))
            return new FingerprintMatch(0, 0, 0, false);

        // A failed parse leaves current as Empty, so with two committed slots matched stays 0
        // against a required 2.
        MachineFingerprint.TryParse(currentFingerprint, out var current); // chuỗi hỏng → coi như rỗng, sẽ tự lệch
        return Match(stored, current);
    }

    /// <summary>Lưu trữ rỗng → bỏ qua (không tính vào mẫu số); lưu trữ có giá trị → phải khớp, kể cả máy thu về rỗng.</summary>
    private static int CompareSlot(string stored, string current, ref int matched)
    {
        // An empty current slot never equals a non-empty stored token, so missing hardware on this
        // machine counts against the match.
        if (stored.Length == 0) return 0;
        if (stored == current) matched++;
        return 1;
    }
}
