/*
 * Checks that LicenseVerifier refuses empty, garbage, forged and tampered tokens. The forged
 * signature comes from a throwaway P-256 key made here; no token in these tests verifies.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace BridaTro.Contracts.Tests;

public class LicenseVerifierTests
{
    [Theory]
    [InlineData("")]
    [InlineData("garbage")]
    public void TryVerify_Refuses_EmptyOrGarbageToken(string token)
    {
        Assert.False(LicenseVerifier.TryVerify(token, out var info));
        Assert.Null(info);
    }

    [Fact]
    public void TryVerify_Refuses_ForgedAndTamperedTokens()
    {
        byte[] payload = LicenseCanonical.Serialize(new LicensePayload
        {
            LicenseId = "forged",
            Features = new Dictionary<string, long> { ["CAM"] = LicenseLimits.PerpetualExpiry },
        });
        using var other = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        byte[] signature = other.SignData(payload, HashAlgorithmName.SHA256);
        string forged = LicenseToken.Assemble(payload, signature);

        Assert.False(LicenseVerifier.TryVerify(forged, out var info));
        Assert.Null(info);

        payload[payload.Length - 2] = (byte)'2';
        Assert.False(LicenseVerifier.TryVerify(LicenseToken.Assemble(payload, signature), out info));
        Assert.Null(info);
    }
}
