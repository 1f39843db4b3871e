/*
 * Checks the token form that MachineFingerprint.FromComponents gives and the strict parsing of a
 * stored fingerprint string.
 */
namespace BridaTro.Contracts.Tests;

public class MachineFingerprintTests
{
    [Fact]
    public void FromComponents_GivesVersionAndFourHashedTokens()
    {
        var fp = MachineFingerprint.FromComponents("BFEBFBFF000906EA", "BOARD-1", "DISK-1", "00:11:22:33:44:55");

        // Format gives "v1", then four eight-hex-digit tokens, colon-separated in CPU, board,
        // disk, MAC order.
        Assert.Equal("v1:c454a1ec:4d723716:d6296e6f:2a8068f3", fp.Format());
    }

    [Fact]
    public void FromComponents_KeepsEmptySlots_AndHashesTheSlotName()
    {
        // A null MAC is treated like an empty one: both slots stay empty and only two components
        // count.
        var fp = MachineFingerprint.FromComponents("SAME", "SAME", "", null!);

        Assert.Equal("", fp.Disk);
        Assert.Equal("", fp.Mac);
        Assert.Equal(2, fp.ComponentCount);
        // Identical raw CPU and board values still give different tokens, so each hash also covers
        // the slot name.
        Assert.NotEqual(fp.Cpu, fp.Board);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("v2:a:b:c:d")]
    [InlineData("v1:a:b:c")]
    [InlineData("v1:a:b:c:d:e")]
    public void TryParse_Refuses_WrongVersionOrPartCount(string? s)
    {
        // On failure the output is the shared Empty instance, not null.
        Assert.False(MachineFingerprint.TryParse(s, out var fp));
        Assert.Same(MachineFingerprint.Empty, fp);
    }

    [Fact]
    public void TryParse_KeepsEmptySlots()
    {
        // Empty slots between colons are kept, ComponentCount counts only the filled ones, and
        // Format gives back the same string.
        Assert.True(MachineFingerprint.TryParse("v1:a:::d", out var fp));
        Assert.Equal(2, fp.ComponentCount);
        Assert.Equal("v1:a:::d", fp.Format());
    }
}
