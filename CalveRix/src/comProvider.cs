/*
 * Wraps a native dongle library in static methods that list serial ports, check the dongle, scan a
 * bus for nodes, read and write node settings, and run live SDO and PDO traffic. Each wrapper
 * prefixes the port name, allocates StringBuilder buffers for the native side to fill, and turns
 * the native result into its own negative codes or parsed objects. The classic methods pass a
 * protocol number that Scanbus stores in a shared static field, so they depend on an earlier scan
 * that reported one. IsConnected stores the parsed authorization code in Globals.authLevel, and
 * both write methods send that value to the dongle.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;
using IniParser.Parser;
using Usb.Events;
using ClassicSwProvider;
using System.Linq;

namespace CalveRix {
    namespace providers {
        /// <summary>
        /// All state is static, so every caller and every port shares the stored classic protocol
        /// number and the Globals.authLevel value set here.
        /// </summary>
        static class ComProvider {
            const string debugPath = @"";
            /// <summary>
            /// Holds the classic protocol number from the last Scanbus that reported one. It is 0
            /// until then, and a later scan that reports "NULL" leaves the previous value in place.
            /// </summary>
            static int _classicProtocol;

            /// <summary>
            /// The marshaler passes each StringBuilder as a writable ANSI buffer of its capacity,
            /// which is why the wrappers below size each buffer before the call.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int IsConnected(string portName, System.Text.StringBuilder calibratorVersion,
                System.Text.StringBuilder calibratorAuthCode, System.Text.StringBuilder errorMsg);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int Disconnect(string portName, bool closingInterface, bool protocol);

            /// <summary>
            /// classicProtocol receives either the text NULL or a protocol number, and Scanbus
            /// reads it to set version.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int ScanNode(string portName, System.Text.StringBuilder nodeList,
                System.Text.StringBuilder ErrorMsg, int protocol, System.Text.StringBuilder classicProtocol);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int FetchSettings(string portName, System.Text.StringBuilder settings,
                System.Text.StringBuilder ErrorMsg, byte NodeNumber, byte fetchOptions);

            /// <summary>
            /// Takes the settings to write as an array of ComDataElement records plus the
            /// authorization level as text, and returns error details in both StringBuilders.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int WriteSettings(string portName, byte NodeNumber, System.Text.StringBuilder ErrorMsg,
                System.Text.StringBuilder ErrorString,
                [MarshalAs(UnmanagedType.LPArray,
                     SizeParamIndex = 1)]
                ComDataElement[] paramsArrayPtr,
                int arraySize, string authLevel
                );

            /// <summary>
            /// Reads the objects named in the array and writes the replies into settings as text,
            /// which ReadDeviceSDO and FetchOperationalStatus parse.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int SDOReadData(string portName, byte NodeNumber, System.Text.StringBuilder settings,
                System.Text.StringBuilder ErrorMsg, System.Text.StringBuilder errString,
                [MarshalAs(UnmanagedType.LPArray,
                     SizeParamIndex = 1)]
                ComDataElement[] paramsArrayPtr, int arraySize
                );

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int SetFilters(string portName, string[] cobIds, int arraySize, int advData);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int PDOStartRecording(string portName);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int StopRecording(string portName, int advData);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int PDOFetchData(System.Text.StringBuilder settings);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int GetDLLversionAsString(
                System.Text.StringBuilder DLLversion, System.Text.StringBuilder DLLdate);

            //Use only with classic RENVAREL application
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int OldRENVARELFetchSettings(string portName, System.Text.StringBuilder settings,
                System.Text.StringBuilder ErrorMsg, byte NodeNumber, int protocol);

            /// <summary>
            /// Same shape as WriteSettings but with RenvarelComDataElement records and a trailing
            /// protocol argument, which WriteDeviceClassic fills from _classicProtocol.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int OldRENVARELWriteSettings(string portName, byte NodeNumber, System.Text.StringBuilder ErrorMsg,
                System.Text.StringBuilder ErrorString,
                [MarshalAs(UnmanagedType.LPArray,
                     SizeParamIndex = 1)]
                RenvarelComDataElement[] paramsArrayPtr,
                int arraySize, string authLevel,
                int protocol
                );

            /// <summary>
            /// Takes the node names as a string array with its length last; StopPulsingClassic
            /// treats a result above zero as failure.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int OldRENVARELStopPulsing(string portName, string[] NodesToStop, System.Text.StringBuilder ErrorMsg, System.Text.StringBuilder ErrorString, int protocol, int arraySize);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int PDOStartSending(string portName);

            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int StopSending(string portName);

            /// <summary>
            /// Receives the semicolon-separated record text that SendDeviceAdvanced builds.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int PDOUpdateSendData(string settings);

            /// <summary>
            /// Fills a comma-separated status text that FetchOperationalStatusAll splits into an
            /// array.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int PDOFetchStatus(System.Text.StringBuilder nodesStatus);

            /// <summary>
            /// Receives the record text built by SetOperational.
            /// </summary>
            [DllImport("DongleProvider.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            static extern int PDOSendOperational(string settings);

            #region "Serial port communication"

            /// <summary>
            /// Appends to the caller's list rather than replacing it, so two calls with the same
            /// list give duplicate entries; the result is 0 in every case.
            /// </summary>
            public static int GetComPorts(ref List<ComPort> comPorts)
            {
                List<Win32DeviceMgmt.DeviceInfo> portDevices = Win32DeviceMgmt.GetAllCOMPorts();

                for (int j = 0; j < portDevices.Count; j++)
                {
                    // Only devices whose bus description contains this marker text are kept, and
                    // other serial ports are skipped.
                    if (portDevices[j].bus_description.Contains("STM32"))
                    {
                        // The port name is cut out between "(COM" and the last character. For
                        // "Device (COM7)", IndexOf finds the "(", plus one lands on "C", and the
                        // length minus that index minus one drops the closing ")", leaving "COM7".
                        // A description without "(COM" gives index 0 and the whole text minus its
                        // last character.
                        int index_end = portDevices[j].description.IndexOf("(COM") + 1;
                        ComPort port = new ComPort
                        {
                            description = portDevices[j].bus_description,
                            device = portDevices[j].description.Substring(index_end, portDevices[j].description.Length - index_end - 1),
                            hwid = portDevices[j].hardwareID
                        };
                        comPorts.Add(port);
                    }

                }

                return 0;
            }
            #endregion

            #region "Dongle communication"
            /// <summary>
            /// Returns true only when the native call returns 0; the version and error buffers are
            /// filled but not passed back.
            /// </summary>
            public static bool IsConnected(string portName)
            {
                int msgLength = 1000;
                StringBuilder sbVersion = new System.Text.StringBuilder(msgLength);
                StringBuilder sbAuthCode = new System.Text.StringBuilder(msgLength);
                StringBuilder sbError = new System.Text.StringBuilder(msgLength);
                // The "//./" prefix turns the port name into a Win32 device path, which is how
                // names such as COM10 and above must be opened; every dongle call here adds it.
                int res = IsConnected("//./" + portName, sbVersion, sbAuthCode, sbError);
                if (res == 0)
                {
                    // If the auth code text is not a number, TryParse sets Globals.authLevel to 0,
                    // and the write methods then send "0" as the level.
                    int.TryParse(sbAuthCode.ToString(), out Globals.authLevel);
                }
                return res == 0;
            }

            public static void DisconnectDongle(string portName, bool closingInterface)
            {
                // The protocol argument is false in every call made here.
                Disconnect("//./" + portName, closingInterface, false);
            }

            /// <summary>
            /// On success, appends one DeviceHeader per reported node and sets version to 0 or 1,
            /// depending on whether a classic protocol came back. It returns 0 on success, -12 for
            /// native code 13 and -5 for any other failure, and the list is changed only on
            /// success.
            /// </summary>
            public static int Scanbus(string portName, ref List<DeviceHeader> deviceList, int protocol, ref int version)
            {


                StringBuilder nodeList = new System.Text.StringBuilder(5000);
                StringBuilder errorMsg = new System.Text.StringBuilder(5000);
                StringBuilder classicProtocol = new System.Text.StringBuilder(10);

                int res = ScanNode("//./" + portName, nodeList, errorMsg, protocol, classicProtocol);
                switch (res)
                {
                    case 0:
                        // When the buffer is not the literal text NULL, Int32.Parse reads it as
                        // the protocol number and throws if it is not a number.
                        if (classicProtocol.ToString() == "NULL")
                        {
                            version = 0;
                        }
                        else
                        {
                            version = 1;
                            _classicProtocol = Int32.Parse(classicProtocol.ToString());
                        }
                        // The node list is a run of "node,name;" records. For example,
                        // "5,RENVAREL-A;7,RENVAREL-B;" gives two devices. The text must end with ";",
                        // because a missing separator makes IndexOf return -1 and Substring throw.
                        int startIndex = 0;
                        int endIndex;
                        string buffer = nodeList.ToString();
                        // Slashes become dashes, so a name such as "A/B" is stored as "A-B".
                        buffer = buffer.Replace("/", "-");
                        while (startIndex < buffer.Length)
                        {
                            endIndex = buffer.IndexOf(",", startIndex);
                            // With "5,X;", the comma search gives node "5" and the semicolon
                            // search gives name "X". startIndex then becomes 4, the text length,
                            // which ends the loop.
                            string canNode = buffer.Substring(startIndex, endIndex - startIndex);
                            startIndex = endIndex + 1;
                            endIndex = buffer.IndexOf(";", startIndex);
                            string deviceName = buffer.Substring(startIndex, endIndex - startIndex);
                            startIndex = endIndex + 1;

                            DeviceHeader newDevice = new DeviceHeader(canNode, deviceName);
                            deviceList.Add(newDevice);

                        }

                        return 0;

                    case 13:
                        return -12; //Dongle not connected
                    default:

                        return -5; //Dongle fetch failed
                }


            }

            /// <summary>
            /// Fetches a node's settings as INI text, adds object dictionary keys to matching
            /// sections, and appends the shared header sections and then every fetched section to
            /// the caller's iniFile. canNode must be decimal text from 0 to 255, because Byte.Parse
            /// runs before the try block and throws straight to the caller. The method returns 0,
            /// returns -3 if parsing or enrichment throws, or returns -1 with the native error text
            /// in errorDescription.
            /// </summary>
            public static int FetchDevice(string portName, string canNode, ref IniData iniFile, ref string errorDescription)
            {

                StringBuilder iniString = new System.Text.StringBuilder(DictionaryProvider.SettingsMaxSize * 2);
                StringBuilder errMsg = new System.Text.StringBuilder(5000);

                if (ComProvider.FetchSettings("//./" + portName, iniString, errMsg, Byte.Parse(canNode), 0x04) == 0)
                {
                    //At this point the encapsulated INI file content has been parsed correctly and can be interpretated by the RENVAREL
                    //Now we need to add the missing lines (index, subindex, PDO mapped, Parameter description, access rights, Observer, DefaultValue, Constant, Scaling, Format, etc)
                    //following the OD definition stored in the correspondent extended INI file

                    string sIniFile = iniString.ToString();
                    // ";" starts a comment for the INI parser, so lines beginning ";RENVAREL" would be
                    // lost. Renaming them to "DMCxyz" keeps them as keys, and the scaling and
                    // units keys added below use the same prefix.
                    sIniFile = sIniFile.Replace(";RENVAREL", "DMCxyz"); //Rename secondary header DMCxyz

                    //add one more category and allow duplicate keys
                    var parser = new IniParser.Parser.IniDataParser();
                    // Lets a key repeat within a section of the fetched text.
                    parser.Configuration.AllowDuplicateKeys = true;
                    try
                    {
                        // Parsing and all enrichment run inside the try, so any exception there,
                        // including Substring on a section name shorter than four characters,
                        // becomes -3.
                        IniData renvarelData = parser.Parse(sIniFile);
                        IniData newIniFile = new IniData();

                        foreach (SectionData section in renvarelData.Sections)
                        {
                            // A section counts as an object entry when HexToUInt gives a nonzero
                            // value for the first four characters of its name. The index and
                            // subindex taken from the name then select the first matching object
                            // dictionary entry.
                            if (UtilityFunctions.HexToUInt(section.SectionName.Substring(0, 4)) != 0)
                            {
                                ObjectDictionaryElement odElement = Globals.objectDictionary.Find(x => x.indexValue == UtilityFunctions.GetIndex(section.SectionName) && x.subIndexValue == UtilityFunctions.GetSubindex(section.SectionName));
                                // When no dictionary entry matches, the section keeps only the
                                // keys it was fetched with.
                                if (odElement != null)
                                {
                                    // Each key is added only when the dictionary entry has a value
                                    // for it, so sections can carry different subsets of these
                                    // keys.
                                    if (odElement.parameterName != null) section.Keys.AddKey("ParameterName", odElement.parameterName);
                                    if (odElement.accessType != null) section.Keys.AddKey("AccessType", odElement.accessType);
                                    if (odElement.objectType != null) section.Keys.AddKey("ObjectType", odElement.objectType);
                                    if (odElement.dataType != null) section.Keys.AddKey("DataType", odElement.dataType);
                                    if (odElement.pdoMapping != null) section.Keys.AddKey("PDOMapping", odElement.pdoMapping.ToString());
                                    if (odElement.defaultValue != null) section.Keys.AddKey("DefaultValue", odElement.defaultValue);
                                    if (odElement.scaling != null) section.Keys.AddKey("DMCxyz SCALING", odElement.scaling.ToString());
                                    if (odElement.units != null) section.Keys.AddKey("DMCxyz UNITS", odElement.units);
                                }
                            }
                            else
                            {
                                // Sections whose prefix converts to zero are collected in
                                // newIniFile, except for the three list sections named here.
                                if ((section.SectionName != "[MandatoryObjects]") && (section.SectionName != "[[OptionalObjects]]") && (section.SectionName != "[[ManufacturerObjects]]")) newIniFile.Sections.Add(section);
                            }


                        }

                        // iniFile is added to, not cleared. Its new order is the shared header
                        // sections from Globals.objectDictionaryHeaders first, then every fetched
                        // section, including both the enriched sections and those with a zero
                        // prefix.
                        foreach (SectionData section in Globals.objectDictionaryHeaders.Sections)
                        {
                            iniFile.Sections.Add(section);
                        }

                        foreach (SectionData section in renvarelData.Sections)
                        {
                            iniFile.Sections.Add(section);
                        }

                        return 0;
                    }
                    catch
                    {
                        return -3; //Unexpected file parse exception
                    }
                }
                else
                {
                    errorDescription = errMsg.ToString();
                    return -1; //Exception while fetching the RENVAREL

                }

            }

            /// <summary>
            /// Returns -1 with the native error text only when the native result is above zero, and
            /// 0 for zero or negative results. It sends the protocol number stored by the last
            /// Scanbus.
            /// </summary>
            public static int StopPulsingClassic(string portName, string[] nodesToStop, ref string errorDescription)
            {
                StringBuilder errMsg = new System.Text.StringBuilder(5000);
                StringBuilder errString = new System.Text.StringBuilder(50000);

                if (OldRENVARELStopPulsing("//./" + portName, nodesToStop, errMsg, errString, _classicProtocol, nodesToStop.Length) > 0)
                {
                    errorDescription = errMsg.ToString();
                    return -1;
                }

                return 0;
            }


            /// <summary>
            /// Fetches a classic node's settings with the stored protocol number and converts the
            /// Menu and About sections into new element and about lists on renvarelData. It returns
            /// 0, returns -3 when parsing or any field conversion throws, or returns -1 with the
            /// native error text. canNode is parsed before the try block, so bad text throws to the
            /// caller.
            /// </summary>
            public static int FetchDeviceClassic(string portName, string canNode, ref RENVARELData renvarelData, ref string errorDescription)
            {

                StringBuilder iniString = new System.Text.StringBuilder(DictionaryProvider.SettingsMaxSize * 2);
                StringBuilder errMsg = new System.Text.StringBuilder(5000);

                if (OldRENVARELFetchSettings("//./" + portName, iniString, errMsg, Byte.Parse(canNode), _classicProtocol) == 0)
                {
                    //At this point the encapsulated INI file content has been parsed correctly and can be interpretated by the RENVAREL
                    //Now we need to add the missing lines (index, subindex, PDO mapped, Parameter description, access rights, Observer, DefaultValue, Constant, Scaling, Format, etc)
                    //following the OD definition stored in the correspondent extended INI file

                    string sIniFile = iniString.ToString();

                    //add one more category and allow duplicate keys
                    var parser = new IniParser.Parser.IniDataParser();
                    parser.Configuration.AllowDuplicateKeys = true;


                    try
                    {
                        IniData renvarelFile = parser.Parse(sIniFile);
                        // The lists are replaced before the loop starts, so after a -3 result
                        // renvarelData holds the items parsed before the failure.
                        renvarelData.RENVARELElements = new List<RENVARELElement>();
                        renvarelData.RENVARELAbouts = new List<RENVARELAbout>();
                        // These values carry across sections. The last menu header's ID and item
                        // count are attached to every item section after it, so a header must come
                        // before its items, and sub12 numbers the items whose menu check below
                        // matches, in order.
                        int numOfAdjMenus = 0;
                        string menuID = "";
                        byte nOfItems = 0;
                        byte sub12 = 0;

                        foreach (SectionData section in renvarelFile.Sections)
                        {
                            if (section.SectionName.Substring(0, 4) == "Menu")
                            {
                                // Names that contain "Item", such as "Menu3Item2", are item
                                // sections, and names without it are menu headers.
                                int indexOfItem = section.SectionName.IndexOf("Item");
                                if (indexOfItem != -1)
                                {
                                    
                                    // The menu number is the text between "Menu" and "Item", and
                                    // the item number is the text after "Item". For "Menu3Item2",
                                    // menuNo becomes 4 because of the pre-increment, and
                                    // itemNumber is 2. The subindex test runs after that
                                    // increment, so it matches names holding 11, and those items
                                    // get subindex 1, 2, 3 and so on; all other items get "0". The
                                    // format is parsed as hex, and value, limits and step as
                                    // decimal.
                                    byte menuNumber = byte.Parse(section.SectionName.Substring(4, indexOfItem - 4));
                                    RENVARELElement renvarelElement = new RENVARELElement()
                                    {
                                        menuNo = ++menuNumber,
                                        menuId = menuID,
                                        nOfItems = nOfItems,
                                        itemNumber = Int32.Parse(section.SectionName.Substring(indexOfItem + 4)),
                                        indexValue = section.Keys["itemID"],
                                        subindexValue = (menuNumber == 12) ? (++sub12).ToString() : ("0"),
                                        parameterFormat = Convert.ToInt32(section.Keys["format"], 16),
                                        parameterValue = Int32.Parse(section.Keys["value"]),
                                        minValue = Int32.Parse(section.Keys["minValue"]),
                                        maxValue = Int32.Parse(section.Keys["maxValue"]),
                                        stepSize = Int32.Parse(section.Keys["stepSize"]),
                                        authCode = byte.Parse(section.Keys["authCode"])                                        
                                    };

                                    // Value, limits and step are divided by the format's scaling
                                    // factor with integer division, so remainders are dropped: a
                                    // factor of 10 turns 125 into 12. A factor of 0 throws
                                    // DivideByZeroException, which gives -3.
                                    int scalingFactor = UtilityFunctions.GetScalingFactor(renvarelElement.parameterFormat);
                                    renvarelElement.parameterValue /= scalingFactor;
                                    renvarelElement.minValue /= scalingFactor;
                                    renvarelElement.maxValue /= scalingFactor;
                                    renvarelElement.stepSize /= scalingFactor;
                                    
                                    renvarelData.RENVARELElements.Add(renvarelElement);
                                }
                                else
                                {
                                    numOfAdjMenus++;
                                    // A header section sets the menu ID and item count for the
                                    // items that follow it and adds one to numOfAdjMenus.
                                    menuID = section.Keys["MenuID"];
                                    nOfItems = byte.Parse(section.Keys["nofItems"]);
                                }

                            }
                            // Every section name needs at least five characters, Menu sections
                            // included, or Substring throws and the method returns -3.
                            if (section.SectionName.Substring(0, 5) == "About")
                            {
                                // About sections keep their data in the name. The six characters
                                // after the first "=" form the key, and the rest, right-padded to
                                // 19, forms the value. "About=ABCDEF123" gives key "ABCDEF" and
                                // value "123" followed by 16 spaces. With no "=", reading starts
                                // at position 0. Fewer than six characters after that point makes
                                // Substring throw.
                                int indexOfEqual = section.SectionName.IndexOf("=") + 1;
                                RENVARELAbout newAbout = new RENVARELAbout()
                                {
                                    key = section.SectionName.Substring(indexOfEqual, 6),
                                    value = section.SectionName.Substring(indexOfEqual + 6).PadRight(19)
                                };
                                renvarelData.RENVARELAbouts.Add(newAbout);


                            }

                        }

                        // These fixed values are set no matter what the fetched text holds, and
                        // numOfMenus comes to 13.
                        renvarelData.idController = 0;
                        renvarelData.aboutMenuIndex = 12;
                        renvarelData.numOfAdjMenus = numOfAdjMenus;
                        renvarelData.numOfMenus = 8 + 5;


                        return 0;
                    }
                    catch
                    {
                        return -3; //Unexpected file parse exception
                    }

                }
                else
                {
                    errorDescription = errMsg.ToString();
                    return -1; //Exception while fetching the RENVAREL
                }

            }

            //Not classic since this function export the entire EDS file every time
            public static int WriteDevice(string portName, string canNode, List<ComDataElement> comDataList, ref List<ErrDataType> errDataList)
            {
                // Sends the list with the current Globals.authLevel and maps the result. Native
                // codes 18 and 19 give -22 with errDataList replaced by the decoded error text, 0
                // gives 0, and anything else gives -6.
                StringBuilder errMsg = new System.Text.StringBuilder(5000);
                StringBuilder errString = new System.Text.StringBuilder(50000);

                // Clearing first means the caller's list is empty on success and on unexpected
                // codes, and is replaced by a new list only on the stream error path.
                errDataList.Clear();
                int arraySize = comDataList.Count;
                // The array has one slot per list item, in list order, and arraySize tells the
                // native side how many records it holds.
                ComDataElement[] comData = new ComDataElement[arraySize];
                int comIndex = 0;
                foreach (ComDataElement comDataItem in comDataList)
                {
                    comData[comIndex] = comDataItem;
                    comIndex++;
                }

                int result = WriteSettings("//./" + portName, Byte.Parse(canNode), errMsg, errString, comData, arraySize, Globals.authLevel.ToString());

                switch (result)
                {
                    case 18: //RENVAREL_ERROR_STREAM
                    case 19: //RENVAREL_ERROR_STREAM_INCOMPLETE


                        errDataList = DecodeErrorString(errString);
                        return -22;

                    case 0: //RENVAREL_NO_ERROR
                        return 0;

                    default:
                        return -6; //Unexpected return code
                }


            }

            /// <summary>
            /// Works like WriteDevice but uses classic records and the stored protocol number. Only
            /// native code 18 is decoded into errDataList here, so code 19 returns -6.
            /// </summary>
            public static int WriteDeviceClassic(string portName, string canNode, List<RenvarelComDataElement> comDataList, ref List<ErrDataType> errDataList)
            {
                StringBuilder errMsg = new System.Text.StringBuilder(5000);
                StringBuilder errString = new System.Text.StringBuilder(50000);

                errDataList.Clear();
                int arraySize = comDataList.Count;
                RenvarelComDataElement[] comData = new RenvarelComDataElement[arraySize];
                int comIndex = 0;
                foreach (RenvarelComDataElement comDataItem in comDataList)
                {
                    comData[comIndex] = comDataItem;
                    comIndex++;
                }

                int result = OldRENVARELWriteSettings("//./" + portName, Byte.Parse(canNode), errMsg, errString, comData, arraySize, Globals.authLevel.ToString(), _classicProtocol);


                if (result == 0)
                {
                    return 0; //RENVAREL_NO_ERROR
                }
                else if (result == 18)
                {
                    errDataList = DecodeErrorString(errString);
                    return -22;
                }
                else
                {
                    return -6; //Unexpected return code
                }


            }

            /// <summary>
            /// Reads the requested objects in one native call and turns each reply line into a
            /// LiveData tagged with the given node IDs and time. It returns 0 whatever the native
            /// result is, and an empty reply leaves valueList empty.
            /// </summary>
            public static int ReadDeviceSDO(string portName, string canNode, int idNode, ComDataElement[] comDataArray, ref List<LiveData> valueList, TimeSpan timeSpan)
            {
                StringBuilder responseBuffer = new System.Text.StringBuilder(comDataArray.Length * 40); //40 characters are enough to store all the information
                StringBuilder errMsg = new System.Text.StringBuilder(5000);
                StringBuilder errString = new System.Text.StringBuilder(50000);


                valueList.Clear();

                SDOReadData("//./" + portName, Byte.Parse(canNode), responseBuffer, errMsg, errString, comDataArray, comDataArray.Length);
                string liveDataResponse = responseBuffer.ToString();
                int liveDataLength = liveDataResponse.Length;

                if (liveDataLength > 0)
                {
                    // Dropping the last character before the split keeps a trailing separator from
                    // producing an empty line.
                    liveDataResponse = liveDataResponse.Substring(0, liveDataLength - 1);
                    

                    foreach (string item in liveDataResponse.Split('\n'))
                    {
                        // Each line is read by position. Characters 2 to 5 give the index,
                        // upper-cased with a "0x" prefix, and everything from position 9 on gives
                        // the value. For "0xabcd,0,1F2E" that is index "0xABCD" and value "1F2E".
                        // A line shorter than nine characters makes Substring throw, and nothing
                        // here catches it.
                        LiveData newLiveData = new LiveData()
                        {
                            idNode = idNode,
                            canNode = canNode,
                            index = "0x" + item.Substring(2, 4).ToUpper(),
                            hexValue = item.Substring(9),
                            timeSpan = timeSpan
                        };
                        valueList.Add(newLiveData);
                    }

                }

                return 0;
            }

            /// <summary>
            /// Maps a native result of 0 to 0 and any other result to -1.
            /// </summary>
            public static int StartRecordingPDO(string portName)
            {
                if (PDOStartRecording("//./" + portName) == 0)
                {
                    return 0;
                }
                else
                {
                    return -1; //Exception while starting recording
                }
            }

            /// <summary>
            /// Pulls the recorded PDO frames as one text, drops its last character, and splits the
            /// rest on ";". Only items exactly 48 characters long are parsed, and others are
            /// skipped. An exception during parsing returns -1, with valueList holding the frames
            /// parsed before it.
            /// </summary>
            public static int ReadDeviceAdvanced(ref List<AdvLiveData> valueList)
            {
                try
                {
                    

                    valueList.Clear();
                    StringBuilder pdoSettings = new System.Text.StringBuilder(50000);
                    // The native result is not checked; an empty buffer leaves valueList empty and
                    // still returns 0.
                    PDOFetchData(pdoSettings);
                    string recPdoStr = pdoSettings.ToString();
                    int recPdoStrLength = recPdoStr.Length;

                    if (recPdoStrLength > 0)
                    {
                        recPdoStr = recPdoStr.Substring(0, recPdoStrLength - 1);

                        string[] recPdoCompList = recPdoStr.Split(';');
                        foreach (string item in recPdoCompList)
                        {
                            if (item.Length == 48)
                            {
                                // The comma fields are: 0 the timestamp, 1 the COB-ID, 2 to 9 the
                                // eight data bytes, and 10 the byte count in hex. For example, a
                                // 12-character time, an 8-character COB-ID, eight 2-character
                                // bytes and a 2-character count, with 10 commas, add up to
                                // 12+8+16+2+10 = 48.
                                string[] pdoItem = item.Split(',');
                                AdvLiveData newAdvLiveData = new AdvLiveData() { cobId = pdoItem[1] };
                                // The values array on AdvLiveData must already have at least eight
                                // slots, or Array.Copy throws and the method returns -1.
                                Array.Copy(pdoItem, 2, newAdvLiveData.values, 0, 8);
                                newAdvLiveData.nOfBytes = Convert.ToInt32(pdoItem[10], 16);
                                // The timestamp holds hours, minutes, seconds and six fractional
                                // digits, so "123045000250" parses to 12:30:45.000250.
                                newAdvLiveData.timeSpan = TimeSpan.ParseExact(pdoItem[0], "hhmmssffffff", System.Globalization.CultureInfo.InvariantCulture);
                                valueList.Add(newAdvLiveData);

                            }

                        }
                    }

                    return 0;
                }
                catch
                {
                    return -1; //Exception while reading recording
                }
            }


            /// <summary>
            /// Returns 0 when the native call returns 0 and -18 otherwise. cobIds must not be null,
            /// because its Length is read before the call.
            /// </summary>
            public static int SetFilter(string portName, string[] cobIds, int liveDataType)
            {
                if (SetFilters("//./" + portName, cobIds, cobIds.Length, liveDataType) == 0)
                {
                    return 0;
                }
                else
                {
                    return -18; //Exception while setting filter
                }
            }

            public static void StopLiveData(string portName, int liveDataType)
            {
                // The native result is discarded.
                StopRecording("//./" + portName, liveDataType);
            }

            /// <summary>
            /// Returns only the version text; the compilation date buffer is filled and then
            /// dropped.
            /// </summary>
            public static string GetDllVersion()
            {
                StringBuilder version = new System.Text.StringBuilder(100);
                StringBuilder compilationDate = new System.Text.StringBuilder(100);
                GetDLLversionAsString(version, compilationDate);
                return version.ToString();

            }
            /// <summary>
            /// Turns the native error text into ErrDataType items, one for each
            /// "value,subindex,node;" record. For "0x1234,0x01,5;0x2000,0x00,7;" it gives two
            /// items, the first with node 5. The node field must be decimal for Int32.Parse. An
            /// empty text gives one placeholder item, so the -22 path always returns at least one
            /// item. A record with a missing separator makes Substring throw, and the exception
            /// passes up through the write methods.
            /// </summary>
            private static List<ErrDataType> DecodeErrorString(StringBuilder errorString)
            {
                List<ErrDataType> errorDataList = new List<ErrDataType>();
                string strBuffer = errorString.ToString();
                if (strBuffer.Length > 0)
                {
                    int startIndex = 0;
                    int endIndex;

                    do
                    {
                        endIndex = strBuffer.IndexOf(",", startIndex);
                        string possibleValue = strBuffer.Substring(startIndex, endIndex - startIndex);
                        startIndex = endIndex + 1;
                        endIndex = strBuffer.IndexOf(",", startIndex);
                        string subIndex = strBuffer.Substring(startIndex, endIndex - startIndex);
                        startIndex = endIndex + 1;
                        endIndex = strBuffer.IndexOf(";", startIndex);
                        int nodeID = Int32.Parse(strBuffer.Substring(startIndex, endIndex - startIndex));
                        startIndex = endIndex + 1;
                        ErrDataType errItem = new ErrDataType(possibleValue, subIndex, nodeID);

                        errorDataList.Add(errItem);

                    } while (startIndex < strBuffer.Length);
                       
                }
                else
                {
                    ErrDataType errItem = new ErrDataType("0x0000", "0x00", 0x11); //no string response
                    errorDataList.Add(errItem);
                }
                return errorDataList;


            }


            /// <summary>
            /// Maps a native result of 0 to 0 and any other result to -1.
            /// </summary>
            public static int StartSendingPDO(string portName)
            {
                if (PDOStartSending("//./" + portName) == 0)
                {
                    return 0;
                }
                else
                {
                    return -1; //Exception while starting recording
                }
            }

            /// <summary>
            /// Builds one text of "cobid,values...,count;" records and hands it to the native
            /// sender. The COB-ID is zero-padded to eight characters and the byte count to two
            /// decimal digits. For cobId "181", values "01" to "08" and nOfBytes 8, the record is
            /// "00000181,01,02,03,04,05,06,07,08,08;". The native result is ignored, so -1 comes
            /// only from an exception while building, such as a null cobId.
            /// </summary>
            public static int SendDeviceAdvanced(List<AdvLiveData> valueList)
            {
                string strSettings = "";
                try
                {
                    foreach (AdvLiveData item in valueList)
                    {
                        strSettings += item.cobId.PadLeft(8, '0') + "," + string.Join(",", item.values) + "," + item.nOfBytes.ToString().PadLeft(2, '0') + ";";
                    }

                    PDOUpdateSendData(strSettings);
                    return 0;
                }
                catch
                {
                    return -1; //Exception while sending recording settings
                }
            }

            /// <summary>
            /// Builds one fixed-shape record per node: a zero COB-ID, a command byte chosen by
            /// operational, the node text, six zero bytes and a final 02. For node "05" with
            /// operational true, the text is "00000000,01,05,00,00,00,00,00,00,02;". An empty node
            /// list sends an empty text. The method returns 0 or -1 from the native result.
            /// </summary>
            public static int SetOperational(List<string> nodes, bool operational)
            {
                string opString = (operational) ? ("01") : ("80");
                string strSettings = "";
                foreach (string node in nodes)
                {
                    strSettings += "00000000," + opString + "," + node + ",00,00,00,00,00,00,02;"; //fake value 02
                }

                if (PDOSendOperational(strSettings) == 0)
                {
                    return 0;
                }
                else
                {
                    return -1; //Exception while starting recording
                }
            }
            /// <summary>
            /// The native result is discarded, as in StopLiveData.
            /// </summary>
            public static void StopSendingPDO(string portName)
            {
                StopSending("//./" + portName);
            }

            /// <summary>
            /// On success, replaces the caller's array with the comma-separated parts of the status
            /// text, so "1,0,1" gives three entries and an empty text gives one empty entry. On
            /// failure it returns -1 and leaves the array as it was.
            /// </summary>
            public static int FetchOperationalStatusAll(ref string[] operationalNodes)
            {
                StringBuilder sbNodeState = new System.Text.StringBuilder(400);
                if (PDOFetchStatus(sbNodeState) == 0)
                {
                    string strNodeState = sbNodeState.ToString();
                    operationalNodes = strNodeState.Split(',');
                    return 0;
                }
                else
                {
                    return -1;

                }

            }
            /// <summary>
            /// Reads one object through SDOReadData and returns 0 whatever the native result is.
            /// </summary>
            public static int FetchOperationalStatus(string portName, string canNode, ref string nodeStatus)
            {
                StringBuilder responseBuffer = new System.Text.StringBuilder(40); 
                StringBuilder errMsg = new System.Text.StringBuilder(5000);
                StringBuilder errString = new System.Text.StringBuilder(50000);

                ComDataElement[] comDataArray = new ComDataElement[1];
                comDataArray[0] = new ComDataElement() { index = "0x4128", subIndex = "0x0", value = "0" }; //Fetch node status

                SDOReadData("//./" + portName, Byte.Parse(canNode), responseBuffer, errMsg, errString, comDataArray, comDataArray.Length);
                string operationalResponse = responseBuffer.ToString();
                int responseLength = operationalResponse.Length;

                // The reply loses its last character, is split on ";", and the second part from
                // its third character on becomes the status. So "a;0x05" plus one trailing
                // character gives "05". An empty reply gives the default "7F", and a non-empty
                // reply without ";" throws.
                nodeStatus = (responseLength > 0) ? (operationalResponse.Substring(0, responseLength - 1).Split(';')[1].Substring(2)) : ("7F");

                return 0;
            }

            #endregion
        }
    }
}
