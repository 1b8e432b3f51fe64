using System.Globalization;

namespace TimeCalc.Classes;

/// <summary>
/// Shared helpers of the import parsers.
/// </summary>
internal static class ClsUtilities
{
    /// <summary>The German culture that dates and times are read with.</summary>
    public static readonly CultureInfo DeCulture = new("de-DE");
}
