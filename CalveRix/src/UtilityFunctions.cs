using System;
using System.Globalization;
using System.Windows.Forms;

namespace CalveRix
{
    /// <summary>
    /// Static helpers: hex and number conversions, ini section names, redraw control.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// Result of DataTypeDecode: short type name ("u8", "s16", ...) and size in bytes.
        /// </summary>
        public class DataType
        {
            public string Name;
            public int Size;
        }

        /// <summary>
        /// Hex text ("0x2A06" or "2A06") to uint; 0 when the text is not hex.
        /// </summary>
        public static uint HexToUInt(string hex)
        {
            uint result;
            if (uint.TryParse(StripHexPrefix(hex), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Divisor from the format byte: 0x10 gives 10, 0x20 gives 100, 0x04 gives 16, else 1.
        /// When several flags are set the last check wins (same order as ClassicSwFunctions).
        /// </summary>
        public static int GetScalingFactor(int? parameterFormat)
        {
            int divideValue = 1;
            if (parameterFormat == null)
            {
                return divideValue;
            }
            if ((parameterFormat & 0x10) == 0x10)
            {
                divideValue = 10;
            }
            if ((parameterFormat & 0x20) == 0x20)
            {
                divideValue = 100;
            }
            if ((parameterFormat & 0x04) == 0x04)
            {
                divideValue = 16;
            }
            return divideValue;
        }

        /// <summary>
        /// Ini section name ("2000sub1") to index text ("0x2000").
        /// </summary>
        public static string GetIndex(string sectionName)
        {
            string name = (sectionName ?? string.Empty).Trim();
            return "0x" + (name.Length > 4 ? name.Substring(0, 4) : name);
        }

        /// <summary>
        /// Ini section name ("2000sub1") to subindex text ("0x01"); the number after "sub" is hex.
        /// "0x00" when the name has no valid sub part.
        /// </summary>
        public static string GetSubindex(string sectionName)
        {
            string name = (sectionName ?? string.Empty).Trim();
            int pos = name.IndexOf("sub", StringComparison.OrdinalIgnoreCase);
            if (pos < 0)
            {
                return "0x00";
            }
            uint sub;
            if (!uint.TryParse(name.Substring(pos + 3), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out sub))
            {
                return "0x00";
            }
            return "0x" + sub.ToString("X2");
        }

        /// <summary>
        /// Numeric value of an EDS text: hex ("0x..") or decimal; 0 when it is neither.
        /// </summary>
        public static decimal GetDecimalValue(string value)
        {
            string text = (value ?? string.Empty).Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                ulong hex;
                if (ulong.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex))
                {
                    return hex;
                }
                return 0;
            }
            decimal result;
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Stops the layout of a control before bulk changes (no WM_SETREDRAW under Mono).
        /// </summary>
        public static void SuspendRefresh(Control control)
        {
            control.SuspendLayout();
        }

        /// <summary>
        /// Resumes the layout of a control and redraws it.
        /// </summary>
        public static void ResumeRefresh(Control control)
        {
            control.ResumeLayout();
            control.Refresh();
        }

        /// <summary>
        /// The last length characters of a string (VB Right).
        /// </summary>
        public static string Right(string value, int length)
        {
            if (string.IsNullOrEmpty(value) || length <= 0)
            {
                return string.Empty;
            }
            return length >= value.Length ? value : value.Substring(value.Length - length);
        }

        /// <summary>
        /// Hex value text to an integer of the given data type ("s8".."u32" or an EDS DataType
        /// code): keeps the bits of the type's size and sign-extends signed types. 0 when the
        /// text is not hex.
        /// </summary>
        public static long ConvertSigned(string hexValue, string dataType)
        {
            ulong raw;
            if (!ulong.TryParse(StripHexPrefix(hexValue), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out raw))
            {
                return 0;
            }
            DataType type = DataTypeDecode(dataType);
            if (type.Size <= 0 || type.Size >= 8)
            {
                return (long)raw;
            }
            int bits = type.Size * 8;
            raw &= (1UL << bits) - 1;
            if (type.Name.StartsWith("s") && (raw & (1UL << (bits - 1))) != 0)
            {
                return (long)raw - (1L << bits);
            }
            return (long)raw;
        }

        /// <summary>
        /// EDS DataType code ("0x0003", "0x03") or short name ("s16") to short name and byte size.
        /// Unknown types keep their text with size 0.
        /// </summary>
        public static DataType DataTypeDecode(string dataType)
        {
            string text = (dataType ?? string.Empty).Trim().ToLowerInvariant();
            switch (text)
            {
                case "s8":
                    return new DataType { Name = "s8", Size = 1 };
                case "u8":
                    return new DataType { Name = "u8", Size = 1 };
                case "s16":
                    return new DataType { Name = "s16", Size = 2 };
                case "u16":
                    return new DataType { Name = "u16", Size = 2 };
                case "s32":
                    return new DataType { Name = "s32", Size = 4 };
                case "u32":
                    return new DataType { Name = "u32", Size = 4 };
            }
            uint code;
            if (text.StartsWith("0x") && uint.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
            {
                switch (code)
                {
                    case 0x01:
                        return new DataType { Name = "u8", Size = 1 };
                    case 0x02:
                        return new DataType { Name = "s8", Size = 1 };
                    case 0x03:
                        return new DataType { Name = "s16", Size = 2 };
                    case 0x04:
                        return new DataType { Name = "s32", Size = 4 };
                    case 0x05:
                        return new DataType { Name = "u8", Size = 1 };
                    case 0x06:
                        return new DataType { Name = "u16", Size = 2 };
                    case 0x07:
                        return new DataType { Name = "u32", Size = 4 };
                }
            }
            return new DataType { Name = dataType, Size = 0 };
        }

        private static string StripHexPrefix(string hex)
        {
            string text = (hex ?? string.Empty).Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            return text;
        }
    }
}
