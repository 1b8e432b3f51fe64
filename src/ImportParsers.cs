/*
 * Turns the text lines of four timesheet formats into rows of five values: date as dd.MM.yyyy,
 * start, end, pause and a status string. Parse picks a parser by format, and SplitLines gives it
 * the line sequence. The Extract helpers find a pattern anywhere in a string, check it with
 * DateTime.TryParse and reformat it, returning an empty string when either step fails. The BMAS,
 * StempelUhr and TimeCalc parsers carry state from line to line (an open block, header column
 * indexes, a first-line header check), so lines must arrive in file order.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace TimeCalc.Classes;

/// <summary>
/// Pure (UI-agnostic) parsers for the supported import formats.
/// Each Parse* returns rows in column order: Datum, Start, Ende, Pause, Status.
/// </summary>
internal static class ImportParsers
{
    /// <summary>
    /// The patterns are not anchored, so the first match anywhere in the text is used; a match such
    /// as 31.02.2024 passes here but fails TryParse, giving an empty string.
    /// </summary>
    private static readonly Regex rgxDate = new(@"([012]?[0-9]|3[01])\.(0?[1-9]|1[012])\.(\d){2,4}", RegexOptions.Compiled);
    private static readonly Regex rgxIsoDate = new(@"\d{2,4}-(0?[1-9]|1[012])-(3[01]|[012]?[0-9])", RegexOptions.Compiled);
    private static readonly Regex rgxTime = new(@"([01]?[0-9]|2[0-3]):([0-5]?[0-9])", RegexOptions.Compiled);

    /// <summary>
    /// A format with no case here yields an empty list instead of throwing.
    /// </summary>
    public static List<object[]> Parse(ImportFormat format, IEnumerable<string> lines) => format switch
    {
        ImportFormat.BMAS => ParseBMAS(lines),
        ImportFormat.FlexLog => ParseFlexLog(lines),
        ImportFormat.StempelUhr => ParseStempelUhr(lines),
        ImportFormat.TimeCalc => ParseTimeCalc(lines),
        _ => [],
    };

    /// <summary>
    /// Null gives one empty line; "a\r\nb\rc" gives a, b, c. A trailing newline leaves an empty
    /// last line, which every parser skips as blank.
    /// </summary>
    public static IEnumerable<string> SplitLines(string text) =>
        (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');

    private static string ExtractDate(string text)
    {
        Match m = rgxDate.Match(text ?? "");
        // For example, "Datum: 3.4.2024" becomes "03.04.2024".
        return m.Success && DateTime.TryParse(m.Value, ClsUtilities.DeCulture, DateTimeStyles.None, out DateTime d)
            ? d.ToString("dd.MM.yyyy") : "";
    }

    private static string ExtractIsoDate(string text)
    {
        Match m = rgxIsoDate.Match(text ?? "");
        return m.Success && DateTime.TryParse(m.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
            ? d.ToString("dd.MM.yyyy") : "";
    }

    private static string ExtractTime(string text)
    {
        Match m = rgxTime.Match(text ?? "");
        // For example, "ab 7:5 Uhr" becomes "07:05".
        return m.Success && DateTime.TryParse(m.Value, ClsUtilities.DeCulture, DateTimeStyles.None, out DateTime d)
            ? d.ToString("HH:mm") : "";
    }

    /// <summary>Empty pause counts as <c>00:00</c>.</summary>
    private static string PauseOrZero(string pause) => pause.Length > 0 ? pause : "00:00";

    /// <summary>BMAS "arbeitszeitnachweis" print.</summary>
    public static List<object[]> ParseBMAS(IEnumerable<string> lines)
    {
        List<object[]> rows = [];
        string d = "", s = "", e = "";
        // A Datum line opens a block, and only the Pausendauer line emits a row and closes it, so
        // start or end lines outside a block are ignored.
        bool active = false;
        foreach (string line in lines)
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;
            if (line.Contains("Datum:"))
            {
                active = true;
                d = ExtractDate(line);
                // Clears the times so a day without Arbeitsbeginn or Arbeitsende gets empty
                // strings, not the previous day's values.
                s = e = "";
            }
            else if (active && line.Contains("Arbeitsbeginn:"))
                s = ExtractTime(line);
            else if (active && line.Contains("Arbeitsende:"))
                e = ExtractTime(line);
            else if (active && line.Contains("Pausendauer:"))
            {
                // A block that never reaches a Pausendauer line produces no row, and the status is
                // always "1".
                rows.Add([d, s, e, PauseOrZero(ExtractTime(line)), "1"]);
                active = false;
            }
        }
        return rows;
    }

    /// <summary>FlexLog daily report - semicolon separated print format.</summary>
    public static List<object[]> ParseFlexLog(IEnumerable<string> lines)
    {
        List<object[]> rows = [];
        char[] seps = [';', '/', '\t'];
        foreach (string s in lines)
        {
            // Only lines whose text before the first semicolon is exactly a German weekday name
            // are read.
            if (string.IsNullOrWhiteSpace(s) || s.IndexOf(';') < 0 || s[..s.IndexOf(';')] is not ("Montag" or "Dienstag" or "Mittwoch" or "Donnerstag" or "Freitag" or "Samstag" or "Sonntag"))
                continue;
            // Slashes and tabs also split, so the indexes below count those pieces too; parts[7]
            // needs at least eight of them.
            string[] parts = s.Split(seps, StringSplitOptions.TrimEntries);
            if (parts.Length < 8)
                continue;
            string start = ExtractTime(parts[2]), end = ExtractTime(parts[3]);
            if (start.Length == 0 || end.Length == 0)
                continue;
            // Rewrites a duration like "1 Std 30Min" to "1:30" so the time pattern can read it;
            // minutes alone, like "45Min", are read as "0 Std 45Min".
            string pause = parts[7].Contains("Min") && !parts[7].Contains("Std") ? "0 Std " + parts[7] : parts[7];
            // "1 Std 30Min" becomes "1:30" and then "01:30"; "45Min" becomes "0:45" and then
            // "00:45".
            pause = ExtractTime(pause.Replace(" Std ", ":").Replace("Min", ""));
            rows.Add([ExtractDate(parts[1]), start, end, PauseOrZero(pause), "1"]);
        }
        return rows;
    }

    /// <summary>StempelUhr CSV - header line identifies the columns by name.</summary>
    public static List<object[]> ParseStempelUhr(IEnumerable<string> lines)
    {
        List<object[]> rows = [];
        // The indexes stay at -1 until a header line is seen, so data before it is skipped; a
        // later header replaces them.
        int startColumn = -1, endColumn = -1, pauseColumn = -1;
        foreach (string line in lines)
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;
            string[] cells = line.Split(';', StringSplitOptions.TrimEntries);
            if (line.Contains("Start Datum/Uhrzeit") && line.Contains("End Datum/Uhrzeit") && line.Contains("Pause"))
            {
                startColumn = Array.IndexOf(cells, "Start Datum/Uhrzeit");
                endColumn = Array.IndexOf(cells, "End Datum/Uhrzeit");
                pauseColumn = Array.IndexOf(cells, "Pause");
                continue;
            }
            if (startColumn < 0 || endColumn < 0 || pauseColumn < 0)
                continue;
            // Skips rows too short to reach every named column rather than indexing past the end.
            if (cells.Length <= Math.Max(startColumn, Math.Max(endColumn, pauseColumn)))
                continue;
            // A cell holding a date and a time separated by spaces gives the time from its last
            // word and the date from its first, and the date is taken from the start cell only.
            string[] startWords = cells[startColumn].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string[] endWords = cells[endColumn].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string start = startWords.Length > 0 ? ExtractTime(startWords[^1]) : "";
            string end = endWords.Length > 0 ? ExtractTime(endWords[^1]) : "";
            if (start.Length == 0 || end.Length == 0)
                continue;
            string date = startWords.Length > 0 ? ExtractIsoDate(startWords[0]) : "";
            rows.Add([date, start, end, PauseOrZero(ExtractTime(cells[pauseColumn])), "1"]);
        }
        return rows;
    }

    /// <summary>TimeCalc export - a ";Notiz;" header marks the localized layout.</summary>
    public static List<object[]> ParseTimeCalc(IEnumerable<string> lines)
    {
        List<object[]> rows = [];
        // Only the first non-blank line is tested as a header; if it contains none of the markers,
        // it is parsed as data.
        bool first = true, localized = false;
        foreach (string line in lines)
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;
            if (first)
            {
                first = false;
                localized = line.Contains(";Notiz;");
                if (localized || line.Contains("von") || line.Contains("Datum"))
                    continue; // header line
            }
            // Cells may be split on semicolons or tabs and lose surrounding quotes.
            string[] cells = line.Split([';', '\t']).Select(t => t.Trim().Trim('"')).ToArray();
            if (cells.All(string.IsNullOrEmpty))
                continue;
            if (localized)
            {
                // layout: Von;Bis;Pause;Status;Datum
                if (cells.Length >= 5 && DateTime.TryParse(cells[4], ClsUtilities.DeCulture, DateTimeStyles.None, out DateTime d))
                    rows.Add([d.ToString("dd.MM.yyyy"), PadTime(cells[0]), PadTime(cells[1]), PadTime(cells[2]), cells[3]]);
            }
            else if (cells.Length >= 2)
                rows.Add(cells.Take(5).ToArray<object>());
        }
        return rows;
    }

    /// <summary>
    /// Pads each side of the first colon to two digits, so "8:5" becomes "08:05"; longer parts stay
    /// unchanged, and text without a colon is returned as is.
    /// </summary>
    private static string PadTime(string t)
    {
        int idx = t.IndexOf(':');
        return idx >= 0 ? t[..idx].PadLeft(2, '0') + ":" + t[(idx + 1)..].PadLeft(2, '0') : t;
    }
}

/// <summary>
/// Chooses the parser that Parse dispatches to.
/// </summary>
public enum ImportFormat
{
    BMAS,       // BMAS arbeitszeitnachweis print
    FlexLog,    // FlexLog daily report
    StempelUhr, // StempelUhr CSV
    TimeCalc,   // TimeCalc export
}
