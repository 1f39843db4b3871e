/*
 * Checks the tolerance rule of FingerprintMatcher: one differing slot out of three or more stored,
 * none below three, a missing slot on this machine as a miss, and the refusals of empty or
 * unparsable stored fingerprints.
 */
namespace BridaTro.Contracts.Tests;

public class FingerprintMatcherTests
{
    [Fact]
    public void Match_AcceptsThisMachine_WithOneChangedSlot()
    {
        string stored = MachineFingerprint.FromComponents("CPU", "BOARD", "DISK", "MAC-OLD").Format();
        string current = MachineFingerprint.FromComponents("CPU", "BOARD", "DISK", "MAC-NEW").Format();

        var m = FingerprintMatcher.Match(stored, current);

        Assert.Equal((3, 4, 3, true), (m.Matched, m.Committed, m.Required, m.Accepted));
    }

    [Theory]
    [InlineData("v1:a:b:c:d", "v1:a:b:x:y", 2, 4, 3, false)]
    [InlineData("v1:a:b:c:", "v1:a:b:x:d", 2, 3, 2, true)]
    [InlineData("v1:a:b:c:", "v1:a:x:y:d", 1, 3, 2, false)]
    [InlineData("v1:a:b::", "v1:a:b:x:y", 2, 2, 2, true)]
    [InlineData("v1:a:b::", "v1:a::c:d", 1, 2, 2, false)]
    [InlineData("v1:a:::", "broken", 0, 1, 1, false)]
    [InlineData("v1::::", "v1::::", 0, 0, 0, false)]
    [InlineData("v2:a:b:c:d", "v1:a:b:c:d", 0, 0, 0, false)]
    public void Match_AppliesTheToleranceRule(string stored, string current, int matched, int committed, int required, bool accepted)
    {
        var m = FingerprintMatcher.Match(stored, current);

        Assert.Equal((matched, committed, required, accepted), (m.Matched, m.Committed, m.Required, m.Accepted));
    }
}
