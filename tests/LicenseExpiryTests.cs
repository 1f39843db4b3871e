/*
 * Checks feature expiry lookup on a parsed licence and the perpetual threshold.
 */
using System.Collections.Generic;

namespace BridaTro.Contracts.Tests;

public class LicenseExpiryTests
{
    [Fact]
    public void ExpiryOf_GivesLicensedFeatureExpiry_AndNullOtherwise()
    {
        var info = LicenseCanonical.Parse(LicenseCanonical.Serialize(new LicensePayload
        {
            Features = new Dictionary<string, long> { ["CAM"] = 1800000000000, ["SOP"] = LicenseLimits.PerpetualExpiry },
        }));

        // A feature key equal to the enum member's name gives its stored expiry, while SOLID has
        // no key and gives null.
        Assert.Equal(1800000000000, info.ExpiryOf(PluginFeature.CAM));
        Assert.Equal(LicenseLimits.PerpetualExpiry, info.ExpiryOf(PluginFeature.SOP));
        Assert.Null(info.ExpiryOf(PluginFeature.SOLID));
    }

    [Fact]
    public void IsPerpetual_FromTheYear3000On()
    {
        // PerpetualExpiry itself and every larger value count as perpetual; one millisecond less
        // does not.
        Assert.True(LicenseLimits.IsPerpetual(LicenseLimits.PerpetualExpiry));
        Assert.True(LicenseLimits.IsPerpetual(long.MaxValue));
        Assert.False(LicenseLimits.IsPerpetual(LicenseLimits.PerpetualExpiry - 1));
    }
}
