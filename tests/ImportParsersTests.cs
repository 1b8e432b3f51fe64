/*
 * Checks the import parsers end to end: each test sends a format and raw text through Import,
 * which splits the text into lines and parses them, then compares the result with the expected
 * rows. Every expected row has five string cells: a dd.MM.yyyy date, start, end, pause, and a
 * fifth cell that is "1" unless a TimeCalc input supplies its own value. The tests share no state.
 */
namespace TimeCalc.Classes.Tests;

public class ImportParsersTests
{
    /// <summary>Runs an import as the program does: the file's text split into lines, then Parse.</summary>
    private static List<object[]> Import(ImportFormat format, string text) =>
        ImportParsers.Parse(format, ImportParsers.SplitLines(text));

    /// <summary>
    /// Turning the list into an array lets Assert.Equal compare row by row and cell by cell, so a
    /// missing, extra or reordered row fails.
    /// </summary>
    private static void AssertRows(List<object[]> rows, params object[][] expected) =>
        Assert.Equal(expected, rows.ToArray());

    [Fact]
    public void BMAS_GivesOneRowPerBlock() =>
        AssertRows(Import(ImportFormat.BMAS,
            "Arbeitszeitnachweis\nDatum: 04.03.2024\nArbeitsbeginn: 8:00\nArbeitsende: 16:30\nPausendauer: 00:30\n"),
            ["04.03.2024", "08:00", "16:30", "00:30", "1"]);

    /// <summary>
    /// The pause text is expected as hh:mm: "1 Std 15Min" gives 01:15 and "45Min" gives 00:45.
    /// </summary>
    [Fact]
    public void FlexLog_ReadsWeekdayRows() =>
        AssertRows(Import(ImportFormat.FlexLog,
            "Tag;Datum;Kommen;Gehen;Soll;Ist;Saldo;Pause\nMontag;04.03.2024;08:00;16:30;8:00;8:00;0:00;1 Std 15Min\n" +
            "Dienstag;05.03.2024;08:00;16:30;8:00;8:00;0:00;45Min\n"),
            ["04.03.2024", "08:00", "16:30", "01:15", "1"],
            ["05.03.2024", "08:00", "16:30", "00:45", "1"]);

    /// <summary>
    /// The header lists the columns in a different order, and each ISO timestamp is expected to
    /// split into a German date and a time.
    /// </summary>
    [Fact]
    public void StempelUhr_ReadsColumnsNamedInHeader() =>
        AssertRows(Import(ImportFormat.StempelUhr,
            "Id;Pause;End Datum/Uhrzeit;Start Datum/Uhrzeit\n1;00:45;2024-03-04 16:30;2024-03-04 08:00\n"),
            ["04.03.2024", "08:00", "16:30", "00:45", "1"]);

    /// <summary>
    /// With this header layout, the start "8:5" is expected to be padded to 08:05.
    /// </summary>
    [Fact]
    public void TimeCalc_ReadsLocalizedExport() =>
        AssertRows(Import(ImportFormat.TimeCalc,
            "Von;Bis;Pause;Status;Datum;Notiz;\n8:5;16:30;0:30;2;04.03.2024;Büro\n"),
            ["04.03.2024", "08:05", "16:30", "00:30", "2"]);

    /// <summary>
    /// 99 is not a named format, and Parse is expected to return an empty list for it.
    /// </summary>
    [Fact]
    public void Parse_UnknownFormatGivesNoRows() =>
        Assert.Empty(Import((ImportFormat)99, "Datum: 04.03.2024\nPausendauer: 00:30\n"));

    [Fact]
    public void SplitLines_AcceptsCrLfAndCr() =>
        Assert.Equal(["a", "b", "c"], ImportParsers.SplitLines("a\r\nb\rc"));

    /// <summary>
    /// 31 February does not exist, so the date cell is expected to be empty while the row is still
    /// produced, and an empty pause becomes 00:00.
    /// </summary>
    [Fact]
    public void ImpossibleDateAndEmptyPause_GiveEmptyDateAndZeroPause() =>
        AssertRows(Import(ImportFormat.BMAS,
            "Datum: 31.02.2024\nArbeitsbeginn: 08:00\nArbeitsende: 16:00\nPausendauer:\n"),
            ["", "08:00", "16:00", "00:00", "1"]);

    /// <summary>
    /// The first block has no pause line, so it yields no row, and the second Datum line is
    /// expected to clear the earlier start and end.
    /// </summary>
    [Fact]
    public void BMAS_BlockWithoutPauseGivesNoRowAndNewDateClearsTimes() =>
        AssertRows(Import(ImportFormat.BMAS,
            "Datum: 04.03.2024\nArbeitsbeginn: 08:00\nArbeitsende: 16:00\nDatum: 05.03.2024\nPausendauer: 00:30\n"),
            ["05.03.2024", "", "", "00:30", "1"]);

    /// <summary>
    /// "Summe" is not a weekday and Tuesday has no end time, so only Wednesday's row is expected.
    /// </summary>
    [Fact]
    public void FlexLog_SkipsNonWeekdayLinesAndRowsWithoutStartOrEnd() =>
        AssertRows(Import(ImportFormat.FlexLog,
            "Summe;04.03.2024;08:00;16:30;8:00;8:00;0:00;0 Std 30Min\n" +
            "Dienstag;05.03.2024;08:00;;8:00;0:00;0:00;0 Std 30Min\n" +
            "Mittwoch;06.03.2024;07:00;15:00;8:00;8:00;0:00;0 Std 30Min\n"),
            ["06.03.2024", "07:00", "15:00", "00:30", "1"]);

    /// <summary>
    /// The line before the header and the three-field row are both expected to be skipped.
    /// </summary>
    [Fact]
    public void StempelUhr_IgnoresLinesBeforeHeaderAndShortRows() =>
        AssertRows(Import(ImportFormat.StempelUhr,
            "0;2024-03-01 08:00;2024-03-01 16:00;00:30\n" +
            "Id;Start Datum/Uhrzeit;End Datum/Uhrzeit;Pause\n" +
            "1;2024-03-04 08:00;2024-03-04 16:00\n" +
            "2;2024-03-05 08:00;2024-03-05 16:00;00:30\n"),
            ["05.03.2024", "08:00", "16:00", "00:30", "1"]);

    [Fact]
    public void StempelUhr_ReadsThe31stAndRejectsImpossibleDates() =>
        AssertRows(Import(ImportFormat.StempelUhr,
            "Id;Start Datum/Uhrzeit;End Datum/Uhrzeit;Pause\n" +
            "1;2024-01-31 08:00;2024-01-31 16:00;00:30\n" +
            "2;2024-02-30 08:00;2024-02-30 16:00;00:30\n"),
            ["31.01.2024", "08:00", "16:00", "00:30", "1"],
            ["", "08:00", "16:00", "00:30", "1"]);

    /// <summary>
    /// Without the localized header, cells are expected in row order and unpadded, with the date's
    /// quotes removed and the sixth cell dropped.
    /// </summary>
    [Fact]
    public void TimeCalc_PlainLayoutKeepsCellsInRowOrderUnpadded() =>
        AssertRows(Import(ImportFormat.TimeCalc, "Datum;Start;Ende;Pause;Status\n\"04.03.2024\";8:5;16:30;0:30;2;x\n"),
            ["04.03.2024", "8:5", "16:30", "0:30", "2"]);
}
