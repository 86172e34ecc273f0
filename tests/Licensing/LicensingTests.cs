/*
 * Checks the licensing pieces against one RSA key pair and a fixed clock: the evaluator's verdict
 * for each kind of license change, the deadline warning, product-key normalization and
 * signed-envelope tamper detection. Each test builds its own document, signs it with the shared
 * private key and checks it with the matching public key.
 */
using System.Security.Cryptography;
using System.Text;
using AthleticsManager.Licensing;

namespace AthleticsManager.Tests.Licensing;

public class LicensingTests
{
    /// <summary>
    /// Generated once for the whole class, so every test signs and verifies with the same pair.
    /// </summary>
    private static readonly (string Public, string Private) Keys = RsaKeys.Generate();
    /// <summary>
    /// A fixed instant keeps every deadline below an exact number of days from it.
    /// </summary>
    private static readonly DateTimeOffset Now = new(2025, 6, 1, 12, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Only board and disk vary between machines; the processor is the same for every fingerprint.
    /// </summary>
    private static MachineFingerprint Pc(string board, string disk) => new MachineFingerprint()
        .With(MachineFingerprint.BaseBoard, board).With(MachineFingerprint.SystemDisk, disk)
        .With(MachineFingerprint.Processor, "Intel 1");

    [Theory]
    [InlineData(null, LicenseState.NotActivated)]
    [InlineData("", LicenseState.Active)]
    [InlineData("other", LicenseState.OtherMachine)]
    [InlineData("expired", LicenseState.KeyExpired)]
    [InlineData("offline", LicenseState.OfflineExpired)]
    [InlineData("rolledBack", LicenseState.ClockRolledBack)]
    [InlineData("forged", LicenseState.Invalid)]
    public void Evaluate_GivesEachState(string? change, LicenseState expected)
    {
        var doc = new LicenseDocument
        {
            KeyId = "K1", Type = KeyType.Subscription, Owner = "ДЮСШ", IssuedAt = Now.AddDays(-1),
            KeyExpiresAt = change == "expired" ? Now : Now.AddDays(30),
            OfflineDays = change == "offline" ? 1 : 20,
            Machine = change == "other" ? Pc("B2", "D2") : Pc("B1", "D1"),
        };
        // The forged case signs with a fresh 2048-bit key, so the signature cannot match the
        // shared public key.
        using var key = change == "forged" ? RSA.Create(2048) : RsaKeys.Import(Keys.Private);
        // A null change leaves no envelope at all, which the evaluator reports as NotActivated.
        var envelope = change is null ? null : SignedEnvelope.Sign(doc.ToBytes(), key);
        using var publicKey = RsaKeys.Import(Keys.Public);

        // The last argument is two hours after Now only in the rolledBack case and three hours
        // before it otherwise.
        var check = new LicenseEvaluator(publicKey)
            .Evaluate(envelope, Pc("B1", "D1"), Now, change == "rolledBack" ? Now.AddHours(2) : Now.AddHours(-3));

        Assert.Equal(expected, check.State);
        // Issued a day ago with 20 offline days gives Now+19, which is earlier than the key expiry
        // at Now+30, so that is the nearest deadline.
        if (expected == LicenseState.Active)
            Assert.Equal(Now.AddDays(19), check.NearestDeadline);
    }

    [Fact]
    public void Warning_NamesTheNearestDeadlineWithinFourteenDays()
    {
        // The offline deadline falls at Now+2 days (issued −10, plus 12), ahead of the key expiry
        // at Now+20.
        var doc = new LicenseDocument { IssuedAt = Now.AddDays(-10), OfflineDays = 12, KeyExpiresAt = Now.AddDays(20) };

        // Checked an hour later, the offline deadline is still counted as 2 days away.
        var warning = LicenseWarning.For(doc, Now.AddHours(1), includeOffline: true);

        Assert.Equal(LicenseDeadline.OfflineExpires, warning!.Kind);
        Assert.Equal(2, warning.DaysLeft);
        Assert.True(warning.Urgent);
        // Without the offline deadline only the key expiry 20 days out remains, which is beyond
        // the fourteen-day window.
        Assert.Null(LicenseWarning.For(doc, Now, includeOffline: false));
    }

    /// <summary>
    /// Spaces and tabs are dropped, letters are upper-cased and the groups are rejoined with
    /// hyphens. A key with a 0 or only three groups is refused.
    /// </summary>
    [Theory]
    [InlineData(" abcde fghjk-mnpqr\tstuvw ", "ABCDE-FGHJK-MNPQR-STUVW")]
    [InlineData("ABCDE-FGHJK-MNPQR-STUV0", null)]
    [InlineData("ABCDE-FGHJK-MNPQR", null)]
    public void ProductKey_NormalizesOrRefuses(string input, string? expected) =>
        Assert.Equal(expected, ProductKey.Normalize(input));

    [Fact]
    public void Envelope_OpensSignedAndRefusesTampered()
    {
        using var key = RsaKeys.Import(Keys.Private);
        var envelope = SignedEnvelope.Sign(Encoding.UTF8.GetBytes("{\"a\":1}"), key);
        // Changes only the first character, always to a different letter.
        var tampered = (envelope[0] == 'A' ? 'B' : 'A') + envelope[1..];

        Assert.Equal("{\"a\":1}", Encoding.UTF8.GetString(SignedEnvelope.Open(envelope, key)!));
        Assert.Null(SignedEnvelope.Open(tampered, key));
    }
}
