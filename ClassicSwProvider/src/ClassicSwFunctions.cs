/*
 * Converts a hex-text parameter record between its string form and RENVARELData, and maps decoded
 * parameters to indexed output entries. DecodeRENVARELFile walks the string with a running
 * character offset. It reads a header, then the menu blocks with their 11-byte items, then the
 * 25-byte about records. EncodeRENVARELFile writes the same layout back from the object, so the
 * two must keep the same field order and scaling. LoadRules parses semicolon-separated rule lines
 * into the shared Globals.convertRules list, which Renvarel2Dcf reads, so rules have to be loaded
 * before converting anything other than index 1000. Renvarel2Dcf picks each rule's macro by a code
 * from Constants and computes the value with ConvertMacros.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ClassicSwProvider
{
    /// <summary>
    /// Both codecs read and write 16-bit fields as four hex digits with the low byte first, and
    /// 8-bit fields as two hex digits.
    /// </summary>
    public static class ClassicSwFunctions
    {
        /// <summary>
        /// To decode RENVAREL data. Decode data from RENVAREL data string into RENVARELData
        /// </summary>
        /// <param name="fileString">RENVAREL string to decode</param>
        /// <param name="renvarelData">Output data decoded</param>
        /// <returns>  Returns TRUE if RENVAREL file decoded. Otherwise FALSE</returns>
        public static bool DecodeRENVARELFile(string fileString, ref RENVARELData renvarelData)
        {
            // offset counts hex characters, two per byte, so it advances by 2 for a byte field and
            // by 4 for a 16-bit field.
            int offset = 0;

            try
            {
                // Initialize objects and load data into struct
                renvarelData.RENVARELElements = new List<RENVARELElement>();
                // Fresh lists replace anything already in renvarelData, so a reused object does
                // not pile up elements across calls.
                renvarelData.RENVARELAbouts = new List<RENVARELAbout>();

                // The two byte pairs are swapped before parsing because the low byte comes first:
                // "3412" becomes "1234", which is 4660.
                renvarelData.idController = Convert.ToInt32(fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2), 16);
                offset = offset + 4;

                renvarelData.numOfMenus = Convert.ToInt32(fileString.Substring(offset, 2), 16);
                offset = offset + 2;

                // Only this count decides how many menu blocks follow; numOfMenus is kept for
                // re-encoding but plays no part in reading. A count of 0 goes straight to the
                // about section.
                renvarelData.numOfAdjMenus = Convert.ToInt32(fileString.Substring(offset, 2), 16);
                offset = offset + 2;

                for (int i = 0; i < renvarelData.numOfAdjMenus; i++)
                {
                    // The file stores the menu number zero-based and the element keeps it
                    // one-based. EncodeRENVARELFile subtracts 1 again, so both sides must change
                    // together.
                    Byte menuNo = (Byte)(Convert.ToByte(fileString.Substring(offset, 2), 16) + 1);
                    offset = offset + 2;

                    // The menu id is a 16-bit field, as EncodeRENVARELFile writes it.
                    string menuId = Convert.ToInt32(fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2), 16).ToString();
                    offset = offset + 4;

                    // numOfItems decides how many 22-character items follow this 8-character menu
                    // header. It is also copied into every element, so the encoder can rebuild the
                    // header from the first element of the menu.
                    Byte numOfItems = Convert.ToByte(fileString.Substring(offset, 2), 16);
                    offset = offset + 2;


                    // itemQuantifier restarts at 0 for each menu and only advances in menu 12
                    // (stored as 11 in the file). That menu's items get subindexes "1", "2", "3"
                    // and so on, and items in other menus get "0".
                    Byte itemQuantifier = 0;
                    for (byte j = 0; j < numOfItems; j++)
                    {
                        // itemNumber is the zero-based position within the menu, unlike
                        // subindexValue, which starts at 1.
                        RENVARELElement renvarelElement = new RENVARELElement
                        {
                            menuNo = menuNo,
                            menuId = menuId,
                            nOfItems = numOfItems,
                            subindexValue = menuNo == 12 ? (++itemQuantifier).ToString() : "0",
                            indexValue = Convert.ToInt32(fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2), 16).ToString(),
                            itemNumber = j
                        };

                        // Each item takes 22 hex characters (11 bytes) in this order: index,
                        // format, value, auth code, min, max, step. EncodeRENVARELFile must write the
                        // same order.
                        offset = offset + 4;

                        renvarelElement.parameterFormat = Convert.ToByte(fileString.Substring(offset, 2), 16);
                        offset = offset + 2;

                        // Value, min and max are kept as swapped hex text until the format byte
                        // decides whether to parse them signed or unsigned.
                        string sparameterValue = fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2);
                        offset = offset + 4;

                        renvarelElement.authCode = Convert.ToByte(fileString.Substring(offset, 2), 16);
                        offset = offset + 2;

                        string sMinValue = fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2);
                        offset = offset + 4;

                        string sMaxValue = fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2);
                        offset = offset + 4;

                        // stepSize is parsed unsigned whatever the format, then scaled like the
                        // other values below.
                        renvarelElement.stepSize = Convert.ToInt32(fileString.Substring(offset + 2, 2) + fileString.Substring(offset, 2), 16);
                        offset = offset + 4;

                        // The flags are tested in the order 16, 32, 4, and a later match
                        // overwrites an earlier one. Flag 4 therefore wins over both, and 32 wins
                        // over 16. With none of them set the values stay unscaled. The encoder
                        // repeats the same precedence.
                        int divideValue = 1;

                        if ((renvarelElement.parameterFormat & 16) == 16)
                        {
                            divideValue = 10;
                        }

                        if ((renvarelElement.parameterFormat & 32) == 32)
                        {
                            divideValue = 100;
                        }

                        if ((renvarelElement.parameterFormat & 4) == 4)
                        {
                            divideValue = 16;
                        }

                        // With flag 64 the raw 16 bits are read as two's complement, so "FFFF"
                        // gives -1; without it the same text gives 65535.
                        if ((renvarelElement.parameterFormat & 64) == 64)
                        {
                            renvarelElement.parameterValue = Convert.ToInt16(sparameterValue, 16);
                            renvarelElement.minValue = Convert.ToInt16(sMinValue, 16);
                            renvarelElement.maxValue = Convert.ToInt16(sMaxValue, 16);
                        }
                        else
                        {
                            renvarelElement.parameterValue = Convert.ToUInt16(sparameterValue, 16);
                            renvarelElement.minValue = Convert.ToUInt16(sMinValue, 16);
                            renvarelElement.maxValue = Convert.ToUInt16(sMaxValue, 16);
                        }

                        // The division is done in float, so fractions survive. With flag 16 a raw
                        // value of 250 (00FA) becomes 25, and 255 becomes 25.5.
                        renvarelElement.parameterValue = renvarelElement.parameterValue / divideValue;
                        renvarelElement.minValue = renvarelElement.minValue / divideValue;
                        renvarelElement.maxValue = renvarelElement.maxValue / divideValue;
                        renvarelElement.stepSize = renvarelElement.stepSize / divideValue;

                        renvarelData.RENVARELElements.Add(renvarelElement);
                    }
                }

                // aboutMenuIndex and the about count follow directly after the last item of the
                // last menu, so any miscount above shifts these reads.
                renvarelData.aboutMenuIndex = Convert.ToByte(fileString.Substring(offset, 2), 16);
                offset = offset + 2;

                Byte numOfAbouts = Convert.ToByte(fileString.Substring(offset, 2), 16);
                offset = offset + 2;

                // Each about record is a fixed 25 bytes, 50 hex characters; any characters after
                // the last record are ignored.
                for (int i = 0; i < numOfAbouts; i++)
                {
                    string s = "";
                    for (int j = 0; j < 25; j++)
                    {
                        // Each byte value becomes the char with the same code, so bytes 0 to 255
                        // map one to one onto Latin-1 characters, which the encoder's Latin-1
                        // encoding reverses.
                        s = s + ((char)Convert.ToInt32(fileString.Substring(offset, 2), 16)).ToString();
                        offset = offset + 2;
                    }

                    // The first 6 characters form the key and the remaining 19 the value; padding
                    // spaces are kept, not trimmed.
                    RENVARELAbout renvarelAbout = new RENVARELAbout
                    {
                        key = s.Substring(0, 6),
                        value = s.Substring(6, s.Length - 6)
                    };

                    renvarelData.RENVARELAbouts.Add(renvarelAbout);
                }

                // Any truncated string, bad hex digit or overflow throws and ends up as false. In
                // that case renvarelData may already hold partly filled lists.
                return true;
            }
            catch
            {
                // A null fileString or a null renvarelData also ends here as false, since both are
                // first touched inside the try.
                return false;
            }
        }


        /// <summary>
        /// To build a RENVAREL data string from a RENVAREL struct
        /// </summary>
        /// <param name="renvarelData">RENVAREL data in structure format</param>
        /// <param name="fileString">RENVAREL data string output</param>
        /// <returns>Returns TRUE if the encode process carried out. Otherwise it returns FALSE</returns>
        public static bool EncodeRENVARELFile(RENVARELData renvarelData, ref string fileString)
        {
            try
            {
                // X4 gives four uppercase hex digits, and the swap puts the low byte first: 4660
                // gives "1234", written as "3412".
                string s = renvarelData.idController.ToString("X4");
                fileString = s.Substring(2) + s.Substring(0, 2);
                // The menu counts are written from the fields, not recounted from
                // RENVARELElements, so they must agree with the elements for the decoder to read
                // the result back.
                fileString = fileString + renvarelData.numOfMenus.ToString("X2");
                fileString = fileString + renvarelData.numOfAdjMenus.ToString("X2");

                // menu2Process holds the menuId of the previous element. "xx" cannot equal a
                // decimal id from the decoder, so the first element starts a header.
                string menu2Process = "xx";

                foreach (RENVARELElement renvarelElement in renvarelData.RENVARELElements)
                {
                    // A new menu header is written whenever menuId changes, so elements of one
                    // menu must be consecutive; a menu split into two runs gets two headers. The
                    // header takes nOfItems from the first element of the run rather than counting
                    // the run.
                    if (renvarelElement.menuId != menu2Process)
                    {
                        // Subtracting 1 restores the file's zero-based number, so menu 12 is
                        // written as "0B".
                        fileString = fileString + (renvarelElement.menuNo - 1).ToString("X2");

                        // menuId must parse as an integer; a non-numeric id throws, and the method
                        // returns false.
                        s = Int32.Parse(renvarelElement.menuId).ToString("X4");
                        fileString = fileString + s.Substring(2) + s.Substring(0, 2);

                        fileString = fileString + renvarelElement.nOfItems.ToString("X2");
                        menu2Process = renvarelElement.menuId;
                    }

                    int divideValue = 1;

                    if ((renvarelElement.parameterFormat & 16) == 16)
                    {
                        divideValue = 10;
                    }

                    if ((renvarelElement.parameterFormat & 32) == 32)
                    {
                        divideValue = 100;
                    }

                    if ((renvarelElement.parameterFormat & 4) == 4)
                    {
                        divideValue = 16;
                    }

                    // indexValue must hold a decimal number; it is written as a little-endian
                    // 16-bit field.
                    s = Int32.Parse(renvarelElement.indexValue).ToString("X4");
                    fileString = fileString + s.Substring(2) + s.Substring(0, 2);
                    fileString = fileString + renvarelElement.parameterFormat.ToString("X2");

                    // The value is multiplied back by the same divisor the decoder used, and
                    // written signed when format flag 64 is set, else unsigned, as the decoder
                    // reads it. The conversion rounds to the nearest integer and throws for a
                    // value outside 16 bits; the catch then returns false.
                    bool signedValue = (renvarelElement.parameterFormat & 64) == 64;
                    s = signedValue ? Convert.ToInt16(renvarelElement.parameterValue * divideValue).ToString("X4") : Convert.ToUInt16(renvarelElement.parameterValue * divideValue).ToString("X4");

                    // Example: with flag 16, 25.5 times 10 is 255, which is formatted "00FF" and
                    // written swapped as "FF00".
                    fileString = fileString + s.Substring(2) + s.Substring(0, 2);
                    fileString = fileString + renvarelElement.authCode.ToString("X2");

                    s = signedValue ? Convert.ToInt16(renvarelElement.minValue * divideValue).ToString("X4") : Convert.ToUInt16(renvarelElement.minValue * divideValue).ToString("X4");
                    fileString = fileString + s.Substring(2) + s.Substring(0, 2);

                    s = signedValue ? Convert.ToInt16(renvarelElement.maxValue * divideValue).ToString("X4") : Convert.ToUInt16(renvarelElement.maxValue * divideValue).ToString("X4");
                    fileString = fileString + s.Substring(2) + s.Substring(0, 2);

                    // stepSize is always written unsigned, matching the decoder, so a negative
                    // step throws and the method returns false.
                    s = Convert.ToUInt16(renvarelElement.stepSize * divideValue).ToString("X4");
                    fileString = fileString + s.Substring(2) + s.Substring(0, 2);
                }

                fileString = fileString + renvarelData.aboutMenuIndex.ToString("X2");
                // The about count comes from the list size, not from a stored field.
                fileString = fileString + renvarelData.RENVARELAbouts.Count.ToString("X2");

                foreach (RENVARELAbout renvarelAbout in renvarelData.RENVARELAbouts)
                {
                    // The key is padded to 6 characters to match the decoder's fixed key width.
                    // The value is written as it is, so its length is what keeps the 25-byte
                    // record size the decoder expects. Latin-1 writes each character as the one
                    // byte the decoder reads it from.
                    byte[] b = Encoding.GetEncoding(28591).GetBytes(renvarelAbout.key.PadRight(6) + renvarelAbout.value);
                    // BitConverter gives pairs such as "41-42"; removing the dashes leaves
                    // uppercase hex, two characters per byte.
                    fileString = fileString + BitConverter.ToString(b).Replace("-", "");
                }

                return true;
            }
            catch
            {
                // fileString is built up in place, so after a failure it holds whatever was
                // appended before the exception.
                return false;
            }
        }

        /// <summary>
        /// The text is split on Environment.NewLine, so it must use the running platform's line
        /// ending. Fields are not trimmed, so stray spaces make the exact string matches in
        /// Renvarel2Dcf fail.
        /// </summary>
        public static void LoadRules(string csvRules)
        {
            // Each rule line has the fields
            // indexValue;subindexValue;renvarelIndex;macroCode;controller. Lines starting with ";" are
            // comments. Rules are appended to the global list, so calling this twice duplicates
            // them.
            string[] rulesLines = csvRules.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string rulesRow in rulesLines)
            {
                // The split removes empty lines, so this first-character check never meets an
                // empty string.
                if (rulesRow.Substring(0, 1) != ";")
                {
                    // A line with fewer than five fields or a non-integer macro code throws out of
                    // this method, leaving the rules from earlier lines already added.
                    string[] ruleElements = rulesRow.Split(';');
                    ConvertRule cr = new ConvertRule
                    {
                        indexValue = ruleElements[0],
                        subindexValue = ruleElements[1],
                        renvarelIndex = ruleElements[2],
                        macroCode = Int32.Parse(ruleElements[3]),
                        controller = ruleElements[4]
                    };

                    Globals.convertRules.Add(cr);
                }
            }
        }

        /// <summary>
        /// Appends to outputList without clearing it, so outputList must be non-null, and entries
        /// already in it stay. Index 1000 entries are mapped by fixed code; every other entry is
        /// mapped through the rules in Globals.convertRules.
        /// </summary>
        public static void Renvarel2Dcf(List<RENVARELConvert> inputList, bool IsCANOpenCompatible, ref List<RENVARELConvert> outputList)
        { 
            // processedIndex1000 counts every menu 12 item of index 1000, including skipped ones.
            // emittedIndex1000 counts only the items that are emitted, so output subindexes stay
            // contiguous after a skip.
            int processedIndex1000 = 1;
            int emittedIndex1000 = 1;

            // These source values feed the macros. Each is looked up once over the whole input, so
            // its position in the list does not matter. Find gives null when the index is absent,
            // and with duplicates only the first match is used.
            RENVARELConvert id1065 = inputList.Find(x => x.index == "1065");
            RENVARELConvert id1045 = inputList.Find(x => x.index == "1045");
            RENVARELConvert id1018 = inputList.Find(x => x.index == "1018");
            RENVARELConvert id1174 = inputList.Find(x => x.index == "1174");
            RENVARELConvert id1798 = inputList.Find(x => x.index == "1798");
            RENVARELConvert id1111 = inputList.Find(x => x.index == "1111");

            foreach (RENVARELConvert convert2Process in inputList)
            {
                // Index 1000 entries outside menu 12 produce no output at all, and index 1000
                // never goes through the rules.
                if (convert2Process.index == "1000")
                {
                    if (convert2Process.menuNo == 12)
                    { 
                        // The counters run over all menu 12 items of index 1000 in the list, not
                        // per controller. Example for PMS items 1 to 12: items 1 to 9 get
                        // subindexes 0x01 to 0x09. Item 10 is skipped, item 11 becomes 0x0a and
                        // item 12 becomes 0x0b.
                        if (processedIndex1000 == 12 && convert2Process.controller == "IPM")
                        {
                            processedIndex1000++;
                            continue;
                        }

                        if (processedIndex1000 == 10 && convert2Process.controller == "PMS")
                        {
                            processedIndex1000++;
                            continue;
                        }

                        // A controller not named in the switch leaves indexValue empty, and the
                        // entry is still emitted with that empty index.
                        string indexValue = "";
                        switch (convert2Process.controller)
                        {
                            case "PAC":
                                indexValue = "0x3500";
                                break;
                            case "IPM":
                                indexValue = "0x3501";
                                break;
                            case "PMS":
                                indexValue = "0x3502";
                                break;
                            case "PPM":
                                indexValue = "0x3503";
                                break;

                        }
                        
                        // subIndex uses lowercase hex, so the tenth emitted item is "0x0a".
                        // controller and menuNo are not copied into the output entry.
                        RENVARELConvert c = new RENVARELConvert
                        {
                            index = indexValue,
                            subIndex = "0x" + emittedIndex1000.ToString("x2"),
                            value = convert2Process.value,
                            format = convert2Process.format
                        };

                        outputList.Add(c);
                        emittedIndex1000++;
                        processedIndex1000++;
                    }
                }
                else
                {
                    // A rule matches on the exact index string and on either the same controller
                    // or "ALL". Every matching rule emits its own output entry, in rule-list
                    // order, and an entry with no matching rule emits nothing.
                    List<ConvertRule> cRules = Globals.convertRules.FindAll(x => x.renvarelIndex == convert2Process.index && (x.controller == convert2Process.controller || x.controller == "ALL"));

                    if (Globals.convertRules.Count > 0)
                    {
                        foreach (ConvertRule convertRule in cRules)
                        {
                            // format defaults to 1. Only the copy cases below carry over the
                            // source format; every macro result and the +48 node number keep 1.
                            RENVARELConvert c = new RENVARELConvert
                            {
                                index = convertRule.indexValue,
                                subIndex = convertRule.subindexValue,
                                format = 1
                            };

                            switch (convertRule.macroCode)
                            {
                                case Constants.NO_MACRO:
                                    c.value = convert2Process.value;
                                    c.format = convert2Process.format;
                                    break;
                                case Constants.TRACTION_CREEP_TORQUE:
                                    // When a needed source index is missing, value stays at the
                                    // float default of 0, and the entry is still added.
                                    if (id1045 != null)
                                    {
                                        c.value = ConvertMacros.TractioncreepTorque(convert2Process.value, id1045.value);
                                    }
                                    break;
                                case Constants.HZ_TO_RPM:
                                    if (id1065 != null)
                                    {
                                        c.value = ConvertMacros.HzToRpm(convert2Process.value, id1065.value);
                                    }
                                    break;
                                case Constants.CTRLTYPE_TO_SS1:
                                    c.value = ConvertMacros.CtrlTypeToSS1(convert2Process.value);
                                    break;
                                case Constants.AC_SENSOR_TYPE:
                                    c.value = ConvertMacros.ACSensorType(convert2Process.value);
                                    break;
                                case Constants.DO_CHOPPING_VOLTAGE:
                                    if (id1018 != null)
                                    {
                                        c.value = ConvertMacros.DOChoppingVoltage(convert2Process.value, id1018.value);
                                    }
                                    break;
                                case Constants.PERCENT_TO_RPM:
                                    if (id1065 != null && id1174 != null)
                                    {
                                        c.value = ConvertMacros.PercentToRpm(convert2Process.value, id1065.value, id1174.value);
                                    }
                                    break;
                                case Constants.DM_SETTINGS_BACK:
                                    c.value = ConvertMacros.DMSettingsBack(convert2Process.value);
                                    break;
                                case Constants.PPM_PERCENT_TO_RPM:
                                    if (id1798 != null)
                                    {
                                        c.value = ConvertMacros.PPMPercentToRpm(convert2Process.value, id1798.value);
                                    }
                                    break;
                                case Constants.CTRLTYPE_CONVERT:
                                    if (id1045 != null)
                                    {
                                        c.value = ConvertMacros.CtrltypeConvert(convert2Process.value, id1045.value);
                                    }
                                    break;
                                case Constants.AC_AT_TYPE:
                                    c.value = ConvertMacros.ACATType(convert2Process.value);
                                    break;
                                case Constants.ACTIVATE_BCL:
                                    c.value = ConvertMacros.ActivateBCL(convert2Process.value);
                                    break;
                                case Constants.SPEED_LIMIT:
                                    c.value = ConvertMacros.SpeedLimit(convert2Process.value);
                                    break;
                                case Constants.BMF_CONFIG:
                                    c.value = ConvertMacros.BMFConfig(convert2Process.value);
                                    break;
                                case Constants.TRACTION_CREEP_SPEED:
                                    if (id1065 != null && id1174 != null)
                                    {
                                        // Here 1045 is optional and passed as null when absent,
                                        // while 1065 and 1174 are required.
                                        c.value = ConvertMacros.TractioncreepSpeed(convert2Process.value, id1045 != null ? id1045.value : (float?)null, id1065.value, id1174.value);
                                    }
                                    break;
                                case Constants.SCALING_FACTOR:
                                    c.value = ConvertMacros.ScalingFactor(convert2Process.value);
                                    break;
                                case Constants.NODE_NUMBER:
                                    // The +48 applies only when CANopen-compatible and 1111 is
                                    // present and not 4.
                                    if (IsCANOpenCompatible && id1111 != null && id1111.value != 4)
                                    {
                                        // Example: a node value of 5 becomes 53.
                                        c.value = convert2Process.value + 48;
                                    } else
                                    {
                                        c.value = convert2Process.value;
                                        c.format = convert2Process.format;
                                    }
                                    break;
                                // A macro code with no case here, such as 15, copies value and
                                // format unchanged, as NO_MACRO does.
                                default:
                                    c.value = convert2Process.value;
                                    c.format = convert2Process.format;
                                    break;
                            }

                            outputList.Add(c);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// These are the numbers used in the macroCode field of a rule line. There is no 15, so a rule
    /// using it falls to the default copy in Renvarel2Dcf.
    /// </summary>
    static class Constants
    {
        public const int NO_MACRO = 0;
        public const int TRACTION_CREEP_TORQUE = 1;
        public const int HZ_TO_RPM = 2;
        public const int CTRLTYPE_TO_SS1 = 3;
        public const int AC_SENSOR_TYPE = 4;
        public const int DO_CHOPPING_VOLTAGE = 5;
        public const int PERCENT_TO_RPM = 6;
        public const int DM_SETTINGS_BACK = 7;
        public const int PPM_PERCENT_TO_RPM = 8;
        public const int CTRLTYPE_CONVERT = 9;
        public const int AC_AT_TYPE = 10;
        public const int ACTIVATE_BCL = 11;
        public const int SPEED_LIMIT = 12;
        public const int BMF_CONFIG = 13;
        public const int TRACTION_CREEP_SPEED = 14;
        public const int SCALING_FACTOR = 16;
        public const int NODE_NUMBER = 17;
    }

    /// <summary>
    /// Each macro takes the source value and, where needed, the values of other indexes found by
    /// Renvarel2Dcf. The listed codes use exact float equality, so a fractional input matches none
    /// of them.
    /// </summary>
    class ConvertMacros
    {
        /// <summary>
        /// Passes input through when the 1045 value is at least 1, else returns 0.
        /// </summary>
        public static float TractioncreepTorque(float input, float id1045)
        {
            return id1045 >= 1f ? input : 0f;
        }

        /// <summary>
        /// Example: 50 with a 1065 value of 4 gives 1500. A 1065 value of 0 gives infinity or NaN
        /// under float division rather than an exception.
        /// </summary>
        public static float HzToRpm(float input, float id1065)
        {
            return input * 120 / id1065;
        }

        /// <summary>
        /// Returns 1 for 2, 3, 5, 7 or 9 and 0 for anything else.
        /// </summary>
        public static float CtrlTypeToSS1(float input)
        {
            var arr = new List<float>(new float[] { 2f, 3f, 5f, 7f, 9f });
            return arr.Contains(input) ? 1 : 0;
        }

        /// <summary>
        /// 0 maps to 3, and any other value maps to 2.
        /// </summary>
        public static float ACSensorType(float input)
        {
            return input == 0 ? 3 : 2;
        }

        /// <summary>
        /// Example: 50 with a 1018 value of 48 gives 24.
        /// </summary>
        public static float DOChoppingVoltage(float input, float id1018)
        {
            return input * id1018 / 100;
        }

        /// <summary>
        /// Example: input 10 with 1174 at 50 and 1065 at 4 gives 10 x 50 x 120 / 400 = 150.
        /// </summary>
        public static float PercentToRpm(float input, float id1065, float id1174)
        {
            return input * id1174 * 120 / (id1065 * 100);
        }

        /// <summary>
        /// 0, 1 and 2 pass through and 3 becomes 0. From 4 upward the value drops by 1, so 5 gives
        /// 4.
        /// </summary>
        public static float DMSettingsBack(float input)
        {
            if (input < 4)
            {
                return input == 3 ? 0 : input;
            }
            else
            {
                return input - 1;
            }
        }

        /// <summary>
        /// Example: 25 with a 1798 value of 2000 gives 500.
        /// </summary>
        public static float PPMPercentToRpm(float input, float id1798)
        {
            return input * id1798 / 100;
        }

        /// <summary>
        /// Mapping: 0 to 0, 1 to 1, 2 to 0, 3 to 1. 4 and 5 go to 3 when 1045 is 0, else 6. 6 and 7
        /// go to 4 when 1045 is 0, else 5. 8 and 9 go to 2. Any other value, including negatives,
        /// fractions and values above 9, is returned unchanged. The nested range tests only narrow
        /// which equality checks run.
        /// </summary>
        public static float CtrltypeConvert(float input, float id1045)
        {
            if (input <= 4f)
            {
                if (input <= 1f)
                {
                    if (input == 0f)
                    {
                        return 0f;
                    }
                    if (input == 1f)
                    {
                        return 1f;
                    }
                }
                else
                {
                    if (input == 2f)
                    {
                        return 0f;
                    }
                    if (input == 3f)
                    {
                        return 1f;
                    }
                    if (input == 4f)
                    {
                        return id1045 == 0f ? 3 : 6;
                    }
                }
            }
            else
            {
                if (input <= 6f)
                {
                    if (input == 5f)
                    {
                        return id1045 == 0f ? 3 : 6;
                    }
                    if (input == 6f)
                    {
                        return id1045 == 0f ? 4 : 5;
                    }
                }
                else
                {
                    if (input == 7f)
                    {
                        return id1045 == 0f ? 4 : 5;
                    }
                    if (input == 8f || input == 9f)
                    {
                        return 2f;
                    }
                }
            }
            return input;
        }

        /// <summary>
        /// 0 maps to 1, and any other value maps to 3.
        /// </summary>
        public static float ACATType(float input)
        {
            return input == 0 ? 1 : 3;
        }

        /// <summary>
        /// Returns 1 for 1, 2 or 3 and 0 for anything else.
        /// </summary>
        public static float ActivateBCL(float input)
        {
            var arr = new List<float>();
            arr.Add(1);
            arr.Add(2);
            arr.Add(3);

            return arr.Contains(input) ? 1 : 0;
        }

        /// <summary>
        /// Only 3 gives 1; every other value gives 0.
        /// </summary>
        public static float SpeedLimit(float input)
        {
            return input == 3 ? 1 : 0;
        }

        /// <summary>
        /// Example: 6 gives 2, and anything below 4 gives 0.
        /// </summary>
        public static float BMFConfig(float input)
        {
            return input >= 4f ? input - 4 : 0f;
        }

        /// <summary>
        /// Returns 0 when 1045 is present and non-zero. When 1045 is absent or zero, it computes
        /// the same value as PercentToRpm.
        /// </summary>
        public static float TractioncreepSpeed(float input, float? id1045, float id1065, float id1174)
        {
            if (id1045.HasValue && id1045.Value != 0f)
            {
                return 0f;
            }
            return PercentToRpm(input, id1065, id1174);
        }

        /// <summary>
        /// Example: 2.5 gives 25.
        /// </summary>
        public static float ScalingFactor(float input)
        {
            return input * 10;
        }
    }

    public static class Globals
    {
        /// <summary>
        /// This is shared mutable state filled by LoadRules. Renvarel2Dcf emits nothing for non-1000
        /// indexes until rules are loaded.
        /// </summary>
        public static List<ConvertRule> convertRules = new List<ConvertRule>();
    }

    /// <summary>
    /// One parsed rule line. renvarelIndex and controller select the input entries it applies to.
    /// indexValue and subindexValue are copied unchanged as the output index and subindex, and
    /// macroCode selects the case in Renvarel2Dcf.
    /// </summary>
    public class ConvertRule
    {
        public string indexValue;
        public string subindexValue;
        public string renvarelIndex;
        public int macroCode;
        public string controller;
    }

    #region Class: RENVARELData

    /// <summary>
    /// It recieves, as output data from the decode process.
    /// It is loaded as input, as input data for the encode process.
    /// </summary>
    public class RENVARELData
    {
        public int idController;
        /// <summary>
        /// Read and written as one byte, but not used to drive decoding.
        /// </summary>
        public int numOfMenus;
        /// <summary>
        /// Number of menu blocks in the string. The encoder writes it as given, so it must match
        /// the number of menu runs in RENVARELElements.
        /// </summary>
        public int numOfAdjMenus; 

        public List<RENVARELElement> RENVARELElements;
        public List<RENVARELAbout> RENVARELAbouts;
        /// <summary>
        /// Byte written just before the about records.
        /// </summary>
        public int aboutMenuIndex;
    }

    #endregion

    #region Class: RENVARELElement

    /// <summary>
    /// Element in RENVAREL file, which first defines a menu, with it's Menu Id and the total number of the menu items.
    /// Then define each parameter available in the menu.
    /// </summary>
    public class RENVARELElement
    {
        /// <summary>
        /// One-based, as set by the decoder; the value 12 selects the numbered subindexes.
        /// </summary>
        public Byte menuNo; 
        /// <summary>
        /// Decimal text of the 16-bit menu id. The encoder parses it back, so it must stay numeric,
        /// and a change of this value is what starts a new menu when encoding.
        /// </summary>
        public string menuId; 
        public Byte nOfItems; 
        /// <summary>
        /// Decimal text of the 16-bit parameter index.
        /// </summary>
        public string indexValue; 
        public string subindexValue;
        /// <summary>
        /// Bit flags: 4, 16 and 32 select the divisors 16, 10 and 100, and 64 selects signed
        /// values. The field is written back as one byte.
        /// </summary>
        public int parameterFormat;
        /// <summary>
        /// Already divided by the format's divisor; the encoder multiplies it back and rounds.
        /// </summary>
        public float parameterValue;
        public Byte authCode;
        public float minValue;
        public float maxValue;
        public float stepSize;
        public int itemNumber;
        /// <summary>
        /// Neither codec reads or writes this flag.
        /// </summary>
        public bool modified; // To know if any modification in the element has been done
    }

    #endregion

    #region Class: RENVARELAbout
    public class RENVARELAbout
    {
        /// <summary>
        /// The decoder gives exactly 6 characters, padding included.
        /// </summary>
        public string key; // Key for the info element (for instance ADFILE)
        /// <summary>
        /// 19 characters after decoding; its length sets the size of the encoded record.
        /// </summary>
        public string value; // Value for the info element
    }
    #endregion

    #region Class: RENVARELConvert

    /// <summary>
    /// It recieves, as source data from the discover data process.
    /// It is loaded as input, as target data for the convert process.
    /// </summary>
    public class RENVARELConvert
    {
        /// <summary>
        /// Compared as exact strings, such as "1000" or "1065", both in the fixed lookups and
        /// against a rule's renvarelIndex.
        /// </summary>
        public string index;
        public string subIndex;
        public float value;
        /// <summary>
        /// Matched against the controller names in Renvarel2Dcf and in the rules; it is not set on
        /// output entries.
        /// </summary>
        public string controller;
        /// <summary>
        /// Output entries get 1 or a copy of the source format.
        /// </summary>
        public int? format;
        /// <summary>
        /// Only read to pick out the index 1000 entries of menu 12.
        /// </summary>
        public byte menuNo;
    }

    #endregion
}
