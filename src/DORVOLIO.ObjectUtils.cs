namespace DORVOLIO
{
    using System;
    using System.Globalization;
    using Newtonsoft.Json;

    /// <summary>
    /// Helpers for ticket text, numbers and JSON.
    /// </summary>
    public static class ObjectUtils
    {
        /// <summary>
        /// Adds the line to the ticket text, starting it on a new line when newLine is set.
        /// </summary>
        public static void AddNewLine(ref string text, string line, bool newLine)
        {
            text += (newLine ? Environment.NewLine : "") + line;
        }

        public static void AddNewBlankLine(ref string text)
        {
            text += Environment.NewLine;
        }

        /// <summary>
        /// The number with the given decimals, right-aligned in width characters: 21m.Format2Num(3, 0) is " 21".
        /// </summary>
        public static string Format2Num(this decimal value, int width, int decimals)
        {
            return value.ToString("F" + decimals, CultureInfo.InvariantCulture).PadLeft(width);
        }

        public static bool IsNum(this object value)
        {
            return double.TryParse(value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        public static string ObjectToJsonIndented(this object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.Indented);
        }
    }

    /// <summary>
    /// ANSI colours for the console log.
    /// </summary>
    public static class ConsoleColors
    {
        public const string Reset = "\u001b[0m";

        public static string Green(this string text) => $"\u001b[32m{text}{Reset}";
        public static string Orange(this string text) => $"\u001b[38;5;208m{text}{Reset}";
        public static string Bright(this string text) => $"\u001b[1m{text}{Reset}";
    }

    /// <summary>
    /// Writes what follows on the console in the style until it is disposed.
    /// </summary>
    public sealed class ColoredTextRegion : IDisposable
    {
        public static ColoredTextRegion Create(Func<string, string> style)
        {
            Console.Write(style("").Replace(ConsoleColors.Reset, ""));
            return new ColoredTextRegion();
        }

        public void Dispose() => Console.Write(ConsoleColors.Reset);
    }
}
