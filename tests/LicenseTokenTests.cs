/*
 * Checks that LicenseToken joins two byte arrays into base64url pieces and splits them back, and
 * that every malformed token gives false without throwing.
 */
namespace BridaTro.Contracts.Tests;

public class LicenseTokenTests
{
    [Fact]
    public void Assemble_ThenTryDecode_GivesBackBothPieces()
    {
        byte[] payload = { 0xFB, 0xFF, 0x00, 0x7B };
        byte[] signature = { 0xFF, 0xEF, 0x10, 0x20, 0x30 };

        string token = LicenseToken.Assemble(payload, signature);

        Assert.Equal("-_8Aew._-8QIDA", token);
        Assert.True(LicenseToken.TryDecode(token, out var p, out var s));
        Assert.Equal(payload, p);
        Assert.Equal(signature, s);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("AAAA")]
    [InlineData(".AAAA")]
    [InlineData("AAAA.")]
    [InlineData("AAAAA.AAAA")]
    [InlineData("AAAA.AA*A")]
    public void TryDecode_Refuses_MalformedTokens(string? token)
    {
        Assert.False(LicenseToken.TryDecode(token!, out _, out _));
    }
}
