using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class MathLibrary
{
    public static System.Random randGen = new System.Random();

    public static bool IsCollidingRadius(float x1, float y1, float r1, float x2, float y2, float r2)
    {
        // Axis-aligned box test against r1 + r2 rather than true circle distance. Because the
        // comparison is strict, touching edges do not count.
        return x1 + r1 + r2 > x2 && x1 < x2 + r1 + r2 &&
            y1 + r1 + r2 > y2 && y1 < y2 + r1 + r2;
    }

    /// <summary>
    /// Both bounds are inclusive and reversed arguments are swapped, so (3, 1) yields 1, 2 or 3.
    /// </summary>
    public static int Randomize(int min, int max)
    {
        if (min > max)
        {
            int temp = min;
            min = max;
            max = temp;
        }
        return min + (MathLibrary.randGen.Next() % (Math.Abs(min - max) + 1));
    }

    /// <summary>
    /// max is exclusive, because NextDouble is below 1.
    /// </summary>
    public static float Randomize(float min, float max)
    {
        if (min > max)
        {
            float temp = min;
            min = max;
            max = temp;
        }
        return min + (float)(MathLibrary.randGen.NextDouble() * (max - min));
    }

    public static double Randomize(double min, double max)
    {
        if (min > max)
        {
            double temp = min;
            min = max;
            max = temp;
        }
        return min + (MathLibrary.randGen.NextDouble() * (max - min));
    }

    public static string ColorToHex(Color32 color)
    {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    public static Color HexToColor(string hex)
    {
        // Needs at least 6 hex digits after the prefixes are removed. Alpha is read only when
        // exactly 8 digits remain, otherwise it is 255. For example, "#FF8000" gives (255, 128, 0,
        // 255).
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
        byte a = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte c = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte d = 255;
        if (hex.Length == 8)
        {
            d = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        }
        return new Color32(a, b, c, d);
    }

    public static double GetNowInSeconds()
    {
        // Local-time seconds since 1 January of year 1, rounded to whole seconds.
        // ConvertSecondsToDateTime reverses it.
        return Math.Round(System.DateTime.Now.Subtract(new DateTime(1, 1, 1)).TotalSeconds);
    }

    public static DateTime ConvertSecondsToDateTime(double seconds)
    {
        DateTime start = new DateTime(1, 1, 1);
        return start.AddSeconds(seconds);
    }

    public static string GetMd5Hash(string input)
    {
        // Empty input returns "" instead of the hash of no bytes. Null input is not caught here
        // and reaches GetBytes.
        if (input == string.Empty)
        {
            return string.Empty;
        }

        MD5 md5Hasher = MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // Two lowercase hex digits per byte, giving 32 characters.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    /// <summary>
    /// Shifts a server time by the local-minus-system offset. Local 1000, system 900 and server
    /// 5000 give 5100.
    /// </summary>
    public static double AdjustToLocalTime(double localTime, double systemTime, double timeFromServerToConvert)
    {
        //localTime - systemTime = difference of milliseconds!
        double difference = localTime - systemTime;
        return (timeFromServerToConvert + difference);
    }
}
