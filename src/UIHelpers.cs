using System;
using System.Globalization;

/// <summary>
/// Text helpers shared by the UI: short number display and the rich-text colour tags (each
/// closed with "</color>").
/// </summary>
public static class UIHelpers
{
    public static string goldColorString = "<color=#ffd700ff>";
    public static string silverColorString = "<color=#c0c0c0ff>";
    public static string bronzeColorString = "<color=#cd7f32ff>";
    public static string blueColorString = "<color=#40c4ffff>";
    public static string formulaColorString = "<color=#9e9e9eff>";

    /// <summary>
    /// Whole numbers with thousands separators below 10,000 ("1,234"), above that one decimal
    /// and a suffix: "12.3K", "4.5M", "6.7B".
    /// </summary>
    public static string NumberToDisplayString(double number)
    {
        double magnitude = Math.Abs(number);
        if (magnitude < 10000)
        {
            return Math.Round(number).ToString("#,0", CultureInfo.InvariantCulture);
        }
        if (magnitude < 1000000)
        {
            return (number / 1000).ToString("0.#", CultureInfo.InvariantCulture) + "K";
        }
        if (magnitude < 1000000000)
        {
            return (number / 1000000).ToString("0.#", CultureInfo.InvariantCulture) + "M";
        }
        return (number / 1000000000).ToString("0.#", CultureInfo.InvariantCulture) + "B";
    }
}
