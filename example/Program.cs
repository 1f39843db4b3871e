/*
 * Does with this library what a plug-in does: fingerprints this machine from its four raw
 * identifiers, matches that against a stored fingerprint, and verifies a licence token, printing
 * each licensed feature's expiry when the token verifies.
 */
using System;

namespace BridaTro.Contracts.Example;

/// <summary>
/// Cách dùng: <c>CPU BOARD DISK MAC [fingerprint-đã-lưu] [token]</c>.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.Error.WriteLine("usage: CPU BOARD DISK MAC [stored-fingerprint] [token]");
            return 2;
        }

        var current = MachineFingerprint.FromComponents(args[0], args[1], args[2], args[3]);
        Console.WriteLine($"fingerprint: {current}");

        if (args.Length > 4)
        {
            var m = FingerprintMatcher.Match(args[4], current.Format());
            Console.WriteLine($"match: matched {m.Matched}, committed {m.Committed}, required {m.Required}, {(m.Accepted ? "accepted" : "refused")}");
        }

        if (args.Length > 5)
        {
            if (!LicenseVerifier.TryVerify(args[5], out var info))
            {
                Console.WriteLine("token: refused");
                return 0;
            }
            Console.WriteLine($"token: verified, licence {info.LicenseId}");
            foreach (PluginFeature feature in Enum.GetValues(typeof(PluginFeature)))
            {
                long? expiry = info.ExpiryOf(feature);
                string text = expiry is null ? "not licensed"
                    : LicenseLimits.IsPerpetual(expiry.Value) ? "perpetual"
                    : DateTimeOffset.FromUnixTimeMilliseconds(expiry.Value).ToString("yyyy-MM-dd");
                Console.WriteLine($"  {feature}: {text}");
            }
        }
        return 0;
    }
}
