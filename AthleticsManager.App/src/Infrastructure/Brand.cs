using System;
using System.Globalization;
using System.IO;
using AthleticsManager.App.Resources;
using AthleticsManager.Reports;

namespace AthleticsManager.App.Infrastructure;

//app logo and app version as a footer of every printed form
public static class Brand
{
    //3 digits of the assembly version
    public static string Version => typeof(Brand).Assembly.GetName().Version?.ToString(3) ?? "";

    /// <summary>
    /// Read once on first use. Null when the resource is missing, so the footer is then printed
    /// without a logo.
    /// </summary>
    private static readonly Lazy<byte[]> FooterLogo = new(() =>
    {
        using var s = typeof(Brand).Assembly.GetManifestResourceStream("Brand.logo-footer.png");
        if (s == null) return null;
        using var ms = new MemoryStream();
        s.CopyTo(ms);
        return ms.ToArray();
    });

    /// <summary>
    /// The footer text is formatted with the current UI culture from the brand name and the
    /// three-part version.
    /// </summary>
    public static ReportBrand Footer() =>
        new(FooterLogo.Value, string.Format(CultureInfo.CurrentCulture, Strings.Brand_Footer, Strings.Brand_Name, Version));
}
