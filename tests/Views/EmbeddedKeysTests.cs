using System.Security.Cryptography;
using AthleticsManager.App.Infrastructure;

namespace AthleticsManager.Tests.Views;

public class EmbeddedKeysTests
{
    /// <summary>The start reads both keys from the App's resources; only their public halves are there.</summary>
    [Fact]
    public void EmbeddedKeys_LoadAndArePublicOnly()
    {
        foreach (var key in new[] { EmbeddedKeys.License(), EmbeddedKeys.Release() })
        {
            using (key)
            {
                Assert.Equal(3072, key.KeySize);
                Assert.NotEmpty(key.ExportParameters(false).Modulus!);
                Assert.ThrowsAny<CryptographicException>(() => key.ExportParameters(true));
            }
        }
    }
}
