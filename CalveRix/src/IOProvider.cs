using ClassicSwProvider;
using IniParser;
using IniParser.Model;
using IniParser.Parser;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace CalveRix
{
    static class IOProvider
    {

        /// <summary>
        /// Give back a .dcf or .renvarel file
        /// </summary>
        /// <param name="filename">path and filename</param>
        /// <returns>0 ok; 1 not ok</returns>
        public static int SelectFileToLoadFromDisk(ref string filename)
        {

            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                Filter = "RENVAREL files (*.dcf, *.renvarel)|*.dcf; *.renvarel|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            // Any dialog result other than OK returns 1 and leaves filename unchanged.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                filename = openFileDialog1.FileName;
                return 0;
            }

            return 1;
            
        }


        /// <summary>
        /// Load a .dcf or .renvarel file from disk
        /// </summary>
        /// <param name="dcfFile">Reference to Inifile</param>
        /// <param name="filename">path and filename</param>
        /// <param name="renvarelData">Reference to a renvarelData structure</param>
        /// <param name="version">Set to 1 if filetype is renvarel</param>
        /// <returns>
        /// Return 0 if everything is ok
        /// Return -3 corrupted file
        /// </returns>
        public static int LoadFileFromDisk(ref IniData dcfFile, string filename, ref bool corrupted, ref RENVARELData renvarelData, ref int version)
        {

            // The extension match ignores case, so ".RENVAREL" is read as a renvarel file too.
            if (Path.GetExtension(filename).ToLower() == ".renvarel")
            {
                version = 1; //renvarel
                
                // remove readonly attributes if set
                File.SetAttributes(filename, File.GetAttributes(filename) & ~FileAttributes.ReadOnly);

                // The read-only flag is cleared above because FileMode.Open with the default
                // access opens for read and write.
                FileStream fs = new FileStream(filename, FileMode.Open);

                int value;
                string renvarelFileString = "";
                int renvarelByteCounter = 0;

                // Each byte becomes two uppercase hex digits, so byte 10 becomes "0A". The string
                // is always twice the file length. The decoder expects this text form, not raw
                // bytes.
                while ((value = fs.ReadByte()) != -1)
                {
                    renvarelFileString += string.Format("{0:X2}", value);
                    renvarelByteCounter++;
                }

                fs.Close();

                // -3 is returned when decoding fails. renvarelData may already be partly filled.
                if (!ClassicSwFunctions.DecodeRENVARELFile(renvarelFileString, ref renvarelData))
                    return -3; //Cannot read file
            }
            else
            {
                version = 0; //dcf
                //copy dcf file and rename the comment until read renvarel comments
                string textFromFile = File.ReadAllText(filename, Encoding.UTF8);
                // The INI parser treats text after ';' as a comment, so ";RENVAREL" keys would be
                // dropped. Rewriting them to the DMCxyz marker keeps them as data. SaveFileToDisk
                // reverses this just before writing.
                textFromFile = textFromFile.Replace(";RENVAREL", "DMCxyz");


                IniDataParser parser = new IniDataParser();
                // Duplicate keys are allowed so files that repeat a key still parse instead of
                // failing.
                parser.Configuration.AllowDuplicateKeys = true;

                try
                {
                    dcfFile = parser.Parse(textFromFile);

                    //Check if the data of the dcf file are corrupted

                    var Hash = dcfFile["HASH"]["DMCxyz Hash"];
                    // The HASH section is removed before ToString so the text checked here matches
                    // the text SaveFileToDisk hashed, which was also built without the HASH
                    // section. Keep both sides in step, or every file reads as corrupted.
                    dcfFile.Sections.RemoveSection("HASH");
                    // Corruption is reported only through this flag. The method still returns 0,
                    // so callers must check the flag as well as the return code.
                    corrupted = !HashProvider.CheckDCFFile(dcfFile.ToString(), Hash);
                }
                catch
                {
                    // Any exception from parsing or from the hash lookup ends here as -3. On that
                    // path the corrupted flag and dcfFile may be left unchanged or partly set.
                    return -3;
                }

            }
            return 0;
        }



        /// <summary>
        /// Give back a .hex file
        /// </summary>
        /// <param name="filename">path and filename</param>
        /// <returns>0 ok; 1 not ok</returns>
        public static int SelectImageToLoadFromDisk(ref string filename)
        {

            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                Filter = "HEX files (*.hex)|*.hex;|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                filename = openFileDialog1.FileName;
                return 0;
            }

            return 1;
            
        }


        /// <summary>
        /// Chose a filename for saving
        /// </summary>
        /// <param name="fileName">path and filename</param>
        /// <param name="filterIndex">1 or 2</param>
        /// <returns>0 ok; 1 not ok</returns>
        public static int SetSaveFileName(ref string fileName, int filterIndex)
        {

            // filterIndex picks the preselected type: 1 for dcf, 2 for renvarel.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "dcf files (*.dcf)|*.dcf|renvarel files (*.renvarel)|*.renvarel|All files (*.*)|*.*",
                FilterIndex = filterIndex,
                RestoreDirectory = true,
                FileName = fileName
            };


            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                fileName = saveFileDialog.FileName;
                return 0;
            }
            return 1;

        }

        /// <summary>
        /// Save renvarel or dcf file to disk
        /// </summary>
        /// <param name="deviceNode">Reference to the deviceNode structure</param>
        /// <param name="filename">path and filename</param>
        /// <returns>0 ok; -1 not ok</returns>
        public static int SaveFileToDisk(DeviceNode deviceNode, string filename)
        {
            if (Path.GetExtension(filename).ToLower() == ".renvarel")
            {
                //Copy the values of deviceElements to renvarelData.

                foreach (var deviceElement in deviceNode.deviceElements)
                {
                    // Only elements already present in renvarelData are updated. Device elements
                    // with no match are not added.
                    var renvarelElement = deviceNode.renvarelData.RENVARELElements.Find(x => x.indexValue == deviceElement.IndexValue && x.subindexValue == deviceElement.SubIndexValue);
                    if (renvarelElement != null)
                    {
                        renvarelElement.parameterValue = deviceElement.ParameterValue;
                    }
                }
                
                String renvarelString = "";

                if (!ClassicSwFunctions.EncodeRENVARELFile(deviceNode.renvarelData, ref renvarelString))
                    return -1;  //Cannot write


                try
                {
                    // FileMode.Create overwrites an existing file. If an exception occurs, the
                    // stream is not closed.
                    FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);                    

                    for (int k = 0; k < renvarelString.Length; k += 2)
                    {
                        // This reverses the hex encoding, two characters per byte. The encoded
                        // string is expected to have an even length.
                        fs.WriteByte(Convert.ToByte(renvarelString.Substring(k, 2), 16));
                    }

                    fs.Close();
                }
                catch
                {
                    return -1; //Error code
                }
            }
            else
            {
                foreach (var deviceElement in deviceNode.deviceElements)
                {
                    // The first two characters are assumed to be a prefix. "0x2000" becomes
                    // section "2000". An IndexValue shorter than two characters throws.
                    var sectionName = deviceElement.IndexValue.Substring(2);
                    // The last two digits, with leading zeros cut, form the suffix. "0x01" gives
                    // "2000sub1". "0x00" gives an empty suffix, so the element maps to the plain
                    // index section. "0x10" gives "sub10".
                    var subIndexSuffix = deviceElement.SubIndexValue.Substring(deviceElement.SubIndexValue.Length - 2).TrimStart('0');
                    if (subIndexSuffix != String.Empty)
                        sectionName += "sub" + subIndexSuffix;
                    // The value is scaled, rounded to an int and written as uppercase hex. For
                    // example, 1.5 with a factor of 100 gives 150, written as "0x96". Values
                    // beyond the int range do not fit this cast.
                    var varValueString = "0x" + ((int)Math.Round(deviceElement.ParameterValue * UtilityFunctions.GetScalingFactor(deviceElement.ParameterFormat))).ToString("X");
                    deviceNode.dcfData[sectionName]["ParameterValue"] = varValueString;
                    if (deviceNode.dcfData[sectionName].ContainsKey("DMCxyz SCALING"))
                    {
                        // A decimal comma, as written under some cultures, is stored as a period.
                        deviceNode.dcfData[sectionName]["DMCxyz SCALING"] = deviceNode.dcfData[sectionName]["DMCxyz SCALING"].Replace(",", ".");
                    }
                }
                //Remove HASH section 
                deviceNode.dcfData.Sections.RemoveSection("HASH");

                
                // The hash is taken with the HASH section removed, while the marker is still in
                // DMCxyz form. That matches the state LoadFileFromDisk checks against.
                var hash = HashProvider.HashDCFFile(deviceNode.dcfData.ToString());

                //Add the HASH section to the dcf file
                deviceNode.dcfData.Sections.AddSection("HASH");
                deviceNode.dcfData["HASH"].AddKey("DMCxyz Hash", hash);

                //Conversion of ; and RENVAREL to avoid RENVAREL parser errors
                var strOutput = deviceNode.dcfData.ToString();
                // This turns the marker back into ";RENVAREL". It must run after hashing and after
                // the last ToString of the INI data, or the keys would be written as comments.
                strOutput = strOutput.Replace("DMCxyz", ";RENVAREL");

                try
                {
                    File.WriteAllText(filename, strOutput, Encoding.UTF8);
                }
                catch
                {
                    return -1; //Error code
                }

            }
            return 0;

        }


        /// <summary>
        /// Let the user save a .xls file to disk
        /// </summary>
        /// <param name="workbook">Reference to the excel workbook object</param>
        /// <param name="fileName">path and filename</param>
        /// <returns>0 is ok; 1 is not saved; -1 some error</returns>
        public static int SaveXlsFile(Microsoft.Office.Interop.Excel.Workbook workbook, string fileName)
        {

            // Configure save file dialog box
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = Path.GetFileNameWithoutExtension(fileName)
            };

            // Start save file dialog box
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;

            try
            {
                // SaveAs uses the path the user chose. The fileName argument only seeds the
                // dialog.
                workbook.SaveAs(saveFileDialog.FileName);
            }
            catch
            {
                return -1;
            }


            return 0;
        }


        public static int SaveEdsFile()
        {

            // The object dictionary is copied from the shared application data folder. If it is
            // missing, File.Copy throws and -1 is returned.
            DirectoryInfo dictionariesPath = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "\\RENVAREL GmbH\\RENVAREL Configurator\\dictionaries\\");

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "eds files (*.eds)|*.eds|All files (*.*)|*.*",
                RestoreDirectory = true,
                FileName = Path.GetFileNameWithoutExtension("RENVAREL_ObjectDictionary")
            };


            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;

            try
            {
                // An existing target file is overwritten.
                File.Copy(dictionariesPath.FullName + "RENVAREL_ObjectDictionary.eds", saveFileDialog.FileName, true);
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Save a .csv file to disk
        /// </summary>
        /// <param name="csvString">Includes the content of the file</param>
        /// <returns>0 is ok; 1 is not saved; -1 some error</returns>
        public static int SaveCSVFile(string csvString)
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;

            try
            {
                // ASCII encoding turns any non-ASCII character into '?'.
                File.WriteAllText(saveFileDialog.FileName, csvString, Encoding.ASCII);
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Save .trc files to disk
        /// </summary>
        /// <param name="liveDataRec">Contains the live data commands</param>
        /// <param name="startTime">The start time of the trc file</param>
        /// <param name="symString">Contains the content of the sym file</param>
        /// <param name="livedataType">Type of the recorded trace</param>
        /// <returns>0 is ok; 1 is not saved; -1 some error</returns>
        public static int SaveTraceFile(string liveDataRec, DateTime startTime, string symString, int livedataType)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "trc files (*.trc)|*.trc|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;



            // The start time is stored both as an OLE Automation date, with a decimal point
            // whatever the culture, and in readable form.
            string traceString = ";$FILEVERSION=1.3\n" +
                                    ";$STARTTIME=" + startTime.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n" +
                                    ";\n" +
                                    ";   " + saveFileDialog.FileName + "\n" +
                                    ";   Start time: " + startTime.ToString("yyyy-MM-dd HH:mm:ss.fff.ffff") + "\n";
            // Types other than 3, 4 and 7 write no trace-type line. LoadTraceFile then asks the
            // user for the type.
            switch (livedataType)
            {
                case 3:
                    traceString += ";   LiveDataTrace\n";
                    break;
                case 4:
                    traceString += ";   AdvancedLiveDataTrace\n";
                    break;
                case 7:
                    traceString += ";   CanNetworktrace\n";
                    break;
            }

            traceString += ";   Generated by RENVAREL Configurator v1.1.4\n";

            // The bus header is written only when a symbol file goes with the trace, which is the
            // same condition used for writing the .sym file.
            if (symString != string.Empty)
            {
                traceString += ";-------------------------------------------------------------------------------\n" +
                                        ";   Bus  Name         Connection         Protocol  Bit rate\n" +
                                        ";   1    Connection1  Can250@dongle_usb  CAN       250 kbit/s\n";
            }


                  traceString +=    ";-------------------------------------------------------------------------------\n" +
                                        "; Message Number\n" +
                                        ";   |         Time Offset(ms)\n" +
                                        ";   |         |       Bus\n" +
                                        ";   |         |       |    Type\n" +
                                        ";   |         |       |    |       ID(hex)\n" +
                                        ";   |         |       |    |       |    Reserved\n" +
                                        ";   |         |       |    |       |    |   Data Length Code\n" +
                                        ";   |         |       |    |       |    |   |    Data Bytes(hex) ...\n" +
                                        ";   |         |       |    |       |    |   |    |\n" +
                                        ";   |         |       |    |       |    |   |    |\n" +
                                        ";---+-- ------+------ +- --+-- ----+--- +- -+-- -+ -- -- -- -- -- -- --\n" +

                                        liveDataRec;

            try
            {
                // If the .sym write fails after this succeeds, -1 is returned but the .trc file
                // stays on disk.
                File.WriteAllText(saveFileDialog.FileName, traceString, Encoding.ASCII);

                if (symString != "")
                {
                    string filePath = Path.GetDirectoryName(saveFileDialog.FileName);
                    string fileName = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);

                    // The .sym file is written beside the trace with the same base name.
                    // LoadTraceFile looks for it there.
                    File.WriteAllText(filePath + "\\" + fileName + ".sym", symString, Encoding.ASCII);
                }
            }
            catch
            {
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Loads a trace from disk
        /// </summary>
        /// <param name="filename">Contains the filename of a trc file</param>
        /// <param name="traceFile">Reference to the trace file</param>
        /// <param name="symFile">Reference to the sym file in case of trc contains ignored livedata commands</param>
        /// <returns>
        /// Returns -3 in case of error
        /// </returns>        
        public static int LoadTraceFile(ref int traceType, ref string filename, ref string traceFile, ref string symFile) 
        {
            traceType = -1;
            OpenFileDialog ofdFileDialog = new OpenFileDialog
            {
                Filter = "trc files (*.trc)|*.trc|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };


            DialogResult dr = ofdFileDialog.ShowDialog();
            if (dr == DialogResult.Cancel)
                return 1;

            if (dr == DialogResult.OK)
            {
                traceFile = File.ReadAllText(ofdFileDialog.FileName, Encoding.UTF8);

                try
                {
                    do
                    {

                        // This check must stay before the plain LiveDataTrace test, because
                        // "AdvancedLiveDataTrace" also contains "LiveDataTrace".
                        if (traceFile.Contains("AdvancedLiveDataTrace") || traceType == 1)
                        {
                            //check, if .sym file exists
                            string symPath = ofdFileDialog.FileName.Substring(0, ofdFileDialog.FileName.Length - 3) + "sym";

                            if (!File.Exists(symPath))
                                return -19;

                            symFile = File.ReadAllText(symPath, Encoding.UTF8);
                            filename = ofdFileDialog.FileName;
                            traceType = 1;

                            return 0;
                        }

                        if (traceFile.Contains("LiveDataTrace") || traceType == 0)
                        {
                            filename = ofdFileDialog.FileName;
                            traceType = 0;
                            return 0;
                        }
                        else
                        {
                            // When no type marker is found, the user picks the type. The loop then
                            // enters the matching branch on its next pass.
                            CalveRix.Dialog.TraceTypeDialog ttd = new CalveRix.Dialog.TraceTypeDialog();
                            ttd.ShowDialog();
                            traceType = ttd.TraceType;
                        }

                    } while (traceType != -1);

                }
                catch
                {
                    return -3;
                }
            }

            // This is also reached for dialog results other than OK and Cancel, with traceType
            // still -1.
            return 0;
        }

        /// <summary>
        /// Save the current stated image to disk
        /// </summary>
        /// <param name="myImage">Image file</param>
        /// <returns>0 is ok; 1 is not saved; -1 some error</returns>
        public static int SaveJPGFile(Bitmap myImage)
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "jpg files (*.jpg)|*.jpg|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;

            try
            {
                myImage.Save(saveFileDialog.FileName, ImageFormat.Jpeg);
            }
            catch
            {
                return -1;
            }

            return 0;

        }

        /// <summary>
        /// Save the current live data configuration to disk
        /// </summary>
        /// <param name="template">A string with the live data template</param>
        /// <param name="liveMode">0 = standart; 1 = advanced</param>
        /// <returns>0 is ok; 1 is not saved; -1 some error</returns>
        public static int SaveLiveTemplateFile(string template, int liveMode)
        {
            // Any mode other than 0 uses the advanced extension.
            string fileExtension = (liveMode == 0 ? "sld" : "ald");

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = fileExtension + " files (*." + fileExtension + ")|*." + fileExtension + "|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;

            try
            {
                File.WriteAllText(saveFileDialog.FileName, template, Encoding.ASCII);
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Load the the current live data configuration from disk
        /// </summary>
        /// <param name="template">A string with the live data template</param>
        /// <param name="liveMode">0 = standart; 1 = advanced</param>
        /// <returns>0 is ok; 1 is not loaded; -1 some error</returns>
        public static int LoadLiveTemplateFile(ref string template, int liveMode)
        {
            // This must match SaveLiveTemplateFile so saved templates are offered again.
            string fileExtension = (liveMode == 0 ? "sld" : "ald");

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = fileExtension + " files (*." + fileExtension + ")|*." + fileExtension + "|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (openFileDialog.ShowDialog() == DialogResult.Cancel)
                return 1;

            try
            {
                template = File.ReadAllText(openFileDialog.FileName, Encoding.ASCII);
            }
            catch
            {
                return -1;
            }

            return 0;
        }
    }
}
