using TimeCalc.Classes;

// Usage: <ImportFormat> <file>; prints each row with its fields joined by ';'.
ImportFormat format = Enum.Parse<ImportFormat>(args[0]);
string text = File.ReadAllText(args[1]);
foreach (object[] row in ImportParsers.Parse(format, ImportParsers.SplitLines(text)))
    Console.WriteLine(string.Join(';', row));
