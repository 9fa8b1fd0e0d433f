/*
 * Keeps a local store of dictionary and settings files under the common application data folder
 * and fills the shared Globals tables from it. UpdateAndLoadDictionaries is the main path: it
 * reads the version of each local file, downloads a newer copy of each when the server has one,
 * and then parses every file into its Globals list. The static version fields carry the local
 * versions into the download step and are then overwritten with the versions of the files actually
 * loaded. Separate helpers check for and fetch a newer installer, refresh an auth file by its
 * timestamp, and save or restore the scan protocol setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

using IniParser;
using IniParser.Model;
using IniParser.Parser;

using ClassicSwProvider;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CalveRix.providers
{
    internal static class DictionaryProvider
    {
        /// <summary>
        /// Created when the type initializes; CreateDirectory returns the existing folder
        /// unchanged, so this does not fail on later runs. The auth and session files live directly
        /// in it, and the path ends in a separator so file names are simply appended.
        /// </summary>
        private readonly static DirectoryInfo folderPath = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RENVAREL GmbH\RENVAREL Configurator\");
        /// <summary>
        /// Version strings for the seven dictionary files. "0" means the local file is missing or
        /// unreadable, which makes any remote version above 0 count as newer.
        /// </summary>
        public static string objectVersion, menuVersion, enumVersion, descVersion, dataVersion, convertVersion, miscVersion;
        /// <summary>
        /// Character count of the raw object dictionary text, taken before any replacements, so it
        /// measures the file as stored.
        /// </summary>
        public static int SettingsMaxSize { get; private set; }
        /// <summary>
        /// The environment variable overrides the base address. The value must end with a slash,
        /// because file names are appended to it directly.
        /// </summary>
        private static readonly string downloadUrl = Environment.GetEnvironmentVariable("CALVERIX_DOWNLOAD_URL") ?? @"https://downloads.example/dmcconfigurator/";
        /// <summary>
        /// Static initializers run in textual order, so this runs after folderPath; it does not
        /// depend on it.
        /// </summary>
        private readonly static DirectoryInfo dictionariesPath = CreateDictionaryFolder();

        /// <summary>
        /// Returns the dictionaries subfolder, creating it if needed, and tries to add an allow
        /// rule for the world SID with full control, inherited by subfolders and files. Where the
        /// platform has no ACL support, the PlatformNotSupportedException is swallowed and the
        /// folder is returned without the rule. Other exceptions are not caught here.
        /// </summary>
        public static DirectoryInfo CreateDictionaryFolder()
        {
            DirectoryInfo di;
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RENVAREL GmbH\RENVAREL Configurator\dictionaries\"))
                di = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RENVAREL GmbH\RENVAREL Configurator\dictionaries\");
            else
                di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RENVAREL GmbH\RENVAREL Configurator\dictionaries\");

            try
            {
            DirectorySecurity ds = di.GetAccessControl();
            FileSystemAccessRule fsar = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                     FileSystemRights.FullControl,
                                                     InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                     PropagationFlags.None,
                                                     AccessControlType.Allow);
            ds.AddAccessRule(fsar);
            di.SetAccessControl(ds);
            }
            catch (PlatformNotSupportedException) { }


            return di;
        }

        /// <summary>
        /// Returns true only when the server's version file names a higher version than the
        /// hard-coded local one. Any network or parse error returns false. For example, a reply of
        /// "1_2_0" against the local "1.1.4" has an equal major part and minor 2 &gt; 1, so it
        /// returns true and execName ends in "V1_2_0.msi".
        /// </summary>
        public static bool CheckForUpdates(ref string execName) {
            MyWebClient wc = new MyWebClient();
            try
            {
                //Request version file
                string webreply = wc.DownloadString(downloadUrl + "setup/version");
                // A reply longer than 20 characters cannot be a short version tag, for example an
                // HTML page, so it is rejected before any parsing.
                if (webreply.Length > 20)
                    return false;
                // Strips line breaks so a trailing newline does not end up in the installer file
                // name or break int.Parse on the last part.
                webreply = webreply.Replace("\n", "").Replace("\r", "");

                // Remote parts are separated by underscores and local parts by dots. Both arrays
                // are compared position by position: major, then minor, then patch.
                string[] versionarr = webreply.Split('_');
                string[] localVersion = "1.1.4".Split('.');
                // execName is assigned before the comparison, so the caller gets it even when
                // false is returned, unless an exception was thrown earlier.
                execName = "RENVAREL_ConfiguratorV" + webreply + ".msi";
                
                //Is higher version available?
                if (int.Parse(versionarr[0]) > int.Parse(localVersion[0]))
                    return true;
                else if (int.Parse(versionarr[0]) == int.Parse(localVersion[0]) && int.Parse(versionarr[1]) > int.Parse(localVersion[1]))
                    return true;
                else if (int.Parse(versionarr[0]) == int.Parse(localVersion[0]) && int.Parse(versionarr[1]) == int.Parse(localVersion[1]) && int.Parse(versionarr[2]) > int.Parse(localVersion[2]))
                    return true;
                else
                    return false;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Saves the installer named by CheckForUpdates to the current user's desktop under the
        /// same name. Any failure, network or file, yields false.
        /// </summary>
        public static bool DownloadConfigurator(string execName) {
            MyWebClient wc = new MyWebClient();
            try
            {
                string userfolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                wc.DownloadFile(downloadUrl + "setup/" + execName, userfolder + "\\" + execName);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Refreshes the local auth file only when the server's Last-Modified header is newer than
        /// the local write time. Errors are swallowed and the result is always 0.
        /// </summary>
        public static int DownloadAuthFile() {
            try {
                // For a missing file, GetLastWriteTime returns a very early fixed timestamp
                // instead of throwing, so any server copy counts as newer and is downloaded.
                DateTime lastwrite = File.GetLastWriteTime(folderPath.FullName + @"RENVARELAuth.cfg");
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(downloadUrl + "RENVARELAuth.cfg");
                // A HEAD request fetches only the headers, so the body is downloaded only when the
                // timestamp comparison calls for it.
                httpWebRequest.Method = "HEAD";
                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                DateTime lastModified = response.LastModified;
                response.Close();
                if (lastModified > lastwrite) {
                    MyWebClient wc = new MyWebClient();
                    wc.Encoding = Encoding.UTF8;
                    string authfile = wc.DownloadString(downloadUrl + "RENVARELAuth.cfg");
                    File.WriteAllText(folderPath.FullName + @"RENVARELAuth.cfg",
                        authfile, Encoding.UTF8);
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// The session file holds semicolon-separated values, and only the first is used. "1;"
        /// splits into ["1", ""] and sets scanProtocol to 1. A missing file or unparsable value
        /// falls back to 0. Always returns 0.
        /// </summary>
        public static int LoadSessionData() {
            try {
                string[] settingsfile = File.ReadAllText(folderPath.FullName + @"Session.cfg", Encoding.UTF8).Split(';');
                Globals.scanProtocol = int.Parse(settingsfile[0]);
            }
            catch {
                Globals.scanProtocol = 0; //Device Probing off by default
            }


            return 0;
        }

        public static void SaveSessionData()
        {
            try
            {
                // Writes the same "value;" layout that LoadSessionData reads back. Write failures
                // are silently ignored.
                string file = Globals.scanProtocol.ToString() + ";";
                File.WriteAllText(folderPath.FullName + @"Session.cfg", file, Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>
        /// The versions are read first because DownloadDictionaries compares against them. All
        /// loaders still run even when a download failed, so existing local files are used. The
        /// static fields are passed by ref, so after loading they hold the versions of the files
        /// that were read. A load error wins over the download status, and when several loaders
        /// fail the last failing one sets the code: -13 to -23 for load errors, else the download
        /// result of 0, 2 or -4.
        /// </summary>
        public static int UpdateAndLoadDictionaries() {
            //Determine Dictionary Versions:
            LoadDictionaryVersions(ref objectVersion, ref menuVersion, ref enumVersion, ref descVersion, ref dataVersion, ref convertVersion);
            //Download new dictionaries:
            int status = DownloadDictionaries();

            //Load (updated) Dictionaries:
            int loadstatus = 0;
            if (LoadObjectDictionary(ref objectVersion) != 0)
                loadstatus = -13;
            if (LoadMenuDictionary(ref menuVersion) != 0)
                loadstatus = -14;
            if (LoadEnumDictionary(ref enumVersion) != 0)
                loadstatus = -15;
            if (LoadDescDictionary(ref descVersion) != 0)
                loadstatus = -16;
            if (LoadDataDictionary(ref dataVersion) != 0)
                loadstatus = -20;
            if (LoadConvertRules(ref convertVersion) != 0)
                loadstatus = -21;
            if (LoadMiscellaneous(ref miscVersion) != 0)
                loadstatus = -23;

            if (loadstatus != 0)
                return loadstatus;

            return status;
        }




        /// <summary>
        /// Each block falls back to "0" when the file is missing or cannot be parsed, so that file
        /// counts as outdated. miscVersion is not among the parameters, so its block writes the
        /// static field directly.
        /// </summary>
        private static void LoadDictionaryVersions(ref string objectVersion, ref string menuVersion, ref string enumVersion, ref string descVersion, ref string dataVersion, ref string convertVersion) {
            string localDictionary;
            IniData dictionary;
            IniDataParser ip = new IniDataParser();
            //Object Dictionary
            try {
                if (File.Exists(dictionariesPath.FullName + @"RENVAREL_ObjectDictionary.eds")) {
                    // Every file read here uses UTF-7, matching how the loaders read most of these
                    // files.
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_ObjectDictionary.eds", Encoding.UTF7);
                    dictionary = ip.Parse(localDictionary);
                    objectVersion = dictionary["FileInfo"]["EDSVersion"];
                }
                else
                    objectVersion = "0";
            }
            catch {
                objectVersion = "0";
            }
            //Menu Dictionary
            try {
                if (File.Exists(dictionariesPath.FullName + @"RENVAREL_MenuDictionary.prn")) {
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_MenuDictionary.prn", Encoding.UTF7);
                    dictionary = ip.Parse(localDictionary);
                    menuVersion = dictionary["FileInfo"]["FileVersion"];
                }
                else
                    menuVersion = "0";
            }
            catch {
                menuVersion = "0";
            }
            //Enum Dictionary
            try {

                if (File.Exists(dictionariesPath.FullName + @"RENVAREL_EnumDictionary.prn")) {
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_EnumDictionary.prn", Encoding.UTF7);
                    dictionary = ip.Parse(localDictionary);
                    enumVersion = dictionary["FileInfo"]["FileVersion"];
                }
                else
                    enumVersion = "0";
            }
            catch {
                enumVersion = "0";
            }
            //Description Dictionary
            try {
                if (File.Exists(dictionariesPath.FullName + @"RENVAREL_DescDictionary.prn")) {
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_DescDictionary.prn", Encoding.UTF7);
                    // "FileVersion" is 11 characters, so +12 also skips the separator after it.
                    // The -1 drops the character before the line feed, which in CRLF text is the
                    // carriage return. For "FileVersion=3.2\r\n" the result is "3.2". If the key
                    // is absent, IndexOf gives -1 and the search starts at 11; a bad range then
                    // throws and the version becomes "0".
                    int index = localDictionary.IndexOf("FileVersion") + 12;
                    int end = localDictionary.IndexOf("\n", index) - 1;
                    descVersion = localDictionary.Substring(index, end - index);
                }
                else
                    descVersion = "0";
            }
            catch {
                descVersion = "0";
            }
            //Data Dictionary
            try {
                if (File.Exists(dictionariesPath.FullName + @"DataDictionary.prn")) {
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"DataDictionary.prn", Encoding.UTF7);
                    dictionary = ip.Parse(localDictionary);
                    // Quotes are stripped so the version can be compared with the unquoted server
                    // value in DownloadDictionary.
                    dataVersion = dictionary["Data Dictionary"]["Version"].Replace("\"", string.Empty);
                }
                else
                    dataVersion = "0";
            }
            catch {
                dataVersion = "0";
            }
            //Convert Dictionary
            try {
                if (File.Exists(dictionariesPath.FullName + @"RENVAREL_ConvertRules.prn")) {
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_ConvertRules.prn", Encoding.UTF7);
                    // "Version =" is 9 characters long, so the value keeps any space after "=",
                    // e.g. " 2.1". float.Parse later accepts this leading whitespace.
                    int index = localDictionary.IndexOf("Version =") + 9;
                    int end = localDictionary.IndexOf("\n", index) - 1;
                    convertVersion = localDictionary.Substring(index, end - index);
                }
                else
                    convertVersion = "0";
            }
            catch {
                convertVersion = "0";
            }

            //Tray Misc
            try {
                if (File.Exists(dictionariesPath.FullName + @"RENVAREL_Miscellaneous.prn")) {
                    localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_Miscellaneous.prn", Encoding.UTF7);
                    dictionary = ip.Parse(localDictionary);
                    miscVersion = dictionary["FileInfo"]["FileVersion"];
                }
                else
                    miscVersion = "0";
            }
            catch {
                miscVersion = "0";
            }
        }

        /// <summary>
        /// Downloads the files one at a time in a fixed order. The first -4 stops the sequence, so
        /// files later in the list are not checked. It returns 2 if at least one file was replaced,
        /// otherwise 0.
        /// </summary>
        private static int DownloadDictionaries() {
            bool updateReload = false;

            int status = DownloadDictionary("RENVAREL_ObjectDictionary.eds", objectVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            status = DownloadDictionary("RENVAREL_MenuDictionary.prn", menuVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            status = DownloadDictionary("RENVAREL_EnumDictionary.prn", enumVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            status = DownloadDictionary("RENVAREL_DescDictionary.prn", descVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            status = DownloadDictionary("DataDictionary.prn", dataVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            status = DownloadDictionary("RENVAREL_ConvertRules.prn", convertVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            status = DownloadDictionary("RENVAREL_Miscellaneous.prn", miscVersion);
            if (status == -4)
                return status;
            else if (status == 2)
                updateReload = true;

            if (updateReload)
                return 2;
            else
                return 0;
        }

        /// <summary>
        /// Parses the object dictionary into Globals.objectDictionary and keeps the other sections
        /// as headers. Any exception, including a bad PDOMapping or scaling value, returns -1, but
        /// elements already added stay in the lists.
        /// </summary>
        private static int LoadObjectDictionary(ref string fileVersion) {
            try {
                string localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_ObjectDictionary.eds", Encoding.UTF7);
                SettingsMaxSize = localDictionary.Length;
                // Turns the vendor-prefixed comment lines into plain keys with a "DMCxyz" prefix,
                // so the parser reports them. The units, scaling, offset and map filter cases
                // below match those keys.
                localDictionary = localDictionary.Replace(";RENVAREL", "DMCxyz"); //Inihandler doesn't register RENVAREL's keys, when comments are active..?
                IniDataParser ip = new IniDataParser();
                // Duplicate keys are allowed so a repeated key does not abort the whole parse.
                ip.Configuration.AllowDuplicateKeys = true;
                IniData dictionary = ip.Parse(localDictionary);

                foreach (SectionData section in dictionary.Sections) {
                    // Only sections whose name yields a nonzero index become elements. The index
                    // is the first four characters of the section name with "0x" added in front.
                    if (UtilityFunctions.HexToUInt(UtilityFunctions.GetIndex(section.SectionName)) != 0) {
                        ObjectDictionaryElement element = new ObjectDictionaryElement {
                            indexValue = "0x" + section.SectionName.Substring(0, 4),
                            subIndexValue = UtilityFunctions.GetSubindex(section.SectionName)
                        };
                        foreach (KeyData key in section.Keys) {
                            switch (key.KeyName) {
                                case "ParameterName":
                                    element.parameterName = key.Value;
                                    break;
                                case "AccessType":
                                    element.accessType = key.Value;
                                    break;
                                case "DataType":
                                    element.dataType = key.Value;
                                    break;
                                case "ObjectType":
                                    element.objectType = key.Value;
                                    break;
                                case "PDOMapping":
                                    element.pdoMapping = int.Parse(key.Value);
                                    break;
                                case "DefaultValue":
                                    element.defaultValue = key.Value;
                                    break;
                                case "DMCxyz UNITS":
                                    element.units = key.Value;
                                    break;
                                case "DMCxyz SCALING":
                                    element.scaling = float.Parse(key.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "LowLimit":
                                    element.lowLimit = UtilityFunctions.GetDecimalValue(key.Value);
                                    break;
                                case "HighLimit":
                                    element.highLimit = UtilityFunctions.GetDecimalValue(key.Value);
                                    break;
                                case "DMCxyz OFFSET":
                                    element.offset = float.Parse(key.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "DMCxyz MAPFILTER":
                                    // Right-pads the map filter to 10 characters with '0', e.g.
                                    // "101" becomes "1010000000". Values that are already longer
                                    // are left as they are.
                                    string alignedFilter = key.Value.PadRight(10, '0');
                                    element.mapFilter = alignedFilter;
                                    break;
                            }
                        }
                        Globals.objectDictionary.Add(element);
                    }
                    //Insert RENVAREL Header for later usage
                    else if (section.SectionName != "MandatoryObjects" && section.SectionName != "OptionalObjects" && section.SectionName != "ManufacturerObjects")
                        Globals.objectDictionaryHeaders.Sections.Add(section);
                }
                // Read after the loop, so a file without a FileInfo section or EDSVersion key
                // fails only after its elements were added.
                fileVersion = dictionary["FileInfo"]["EDSVersion"];
                return 0;
            }
            catch {
                return -1;
            }
        }


        /// <summary>
        /// Reads the file through FileIniDataParser with the parser's default configuration. Unlike
        /// the other loaders, it does not enable AllowDuplicateKeys. Each key in the Menus section
        /// becomes a menu code, and its value, without quotes, becomes the description.
        /// </summary>
        private static int LoadMenuDictionary(ref string fileVersion) {
            FileIniDataParser fileIniData = new FileIniDataParser();
            try {
                IniData dictionary = fileIniData.ReadFile(dictionariesPath.FullName + @"RENVAREL_MenuDictionary.prn");

                foreach (KeyData key in dictionary["Menus"]) {
                    MenuDictionaryElement element = new MenuDictionaryElement {
                        menuCode = key.KeyName,
                        description = key.Value.Replace("\"", "")
                    };
                    Globals.menuDictionary.Add(element);
                }
                fileVersion = dictionary["FileInfo"]["FileVersion"];

                return 0;
            }
            catch {
                return -1;
            }
        }

        private static int LoadEnumDictionary(ref string fileVersion) {
            try {
                string localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_EnumDictionary.prn", Encoding.UTF7);
                // Order matters. Vendor comment lines are first reduced to ordinary comments, and
                // then the remaining vendor prefixes are removed so the rest of those lines parse
                // as keys. Swapping the two would turn the comment lines into keys.
                localDictionary = localDictionary.Replace(";RENVAREL COMMENT", ";COMMENT"); //Inihandler doesn't register RENVAREL's keys, when comments are active..?
                localDictionary = localDictionary.Replace(";RENVAREL", ""); //Inihandler doesn't register RENVAREL's keys, when comments are active..?
                IniDataParser ip = new IniDataParser();
                ip.Configuration.AllowDuplicateKeys = true;
                IniData dictionary = ip.Parse(localDictionary);
            
                // Each section except FileInfo becomes one enum. The ENUMNAME key gives its name,
                // which stays null if absent, and every other key value is added as an option in
                // file order.
                foreach (SectionData section in dictionary.Sections) {
                    if (section.SectionName != "FileInfo") {
                        string name = null;
                        List<string> optionlist = new List<string>();
                        foreach (KeyData key in section.Keys) {
                            if (key.KeyName == "ENUMNAME") {
                                name = key.Value;
                            }
                            else {
                                string option = key.Value;
                                optionlist.Add(option);
                            }
                        }
                        EnumDictionaryElement element = new EnumDictionaryElement {
                            indexValue = UtilityFunctions.GetIndex(section.SectionName),
                            subIndexValue = UtilityFunctions.GetSubindex(section.SectionName),
                            enumName = name,
                            options = optionlist
                        };
                        Globals.enumDictionary.Add(element);
                    }
                }
                fileVersion = dictionary["FileInfo"]["FileVersion"];
                return 0;
            }
            catch {
                return -1;
            }
        }




        private static int LoadDescDictionary(ref string fileVersion) {

            try {
                // Read as ASCII, unlike the UTF-7 read in LoadDictionaryVersions.
                string localDescDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_DescDictionary.prn", Encoding.ASCII);

                // Everything before the first "[$$]" marker is header text. If no marker exists,
                // IndexOf returns -1, Substring throws, and the method returns -1.
                string body = localDescDictionary.Substring(localDescDictionary.IndexOf("[$$]"));

                string[] splitarr = { "[$$]" };
                string[] splitarrdesc = { "[$]" };
                // Each "[$$]" starts an entry. Within an entry, "[$]" separates the identifier
                // from the description text. An entry without "[$]" has no second field and makes
                // the whole load fail with -1.
                string[] entries = body.Split(splitarr, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < entries.Length; i++) {
                    string[] entryFields = entries[i].Split(splitarrdesc, StringSplitOptions.None);
                    ParamDictionaryElement element = new ParamDictionaryElement {
                        indexValue = UtilityFunctions.GetIndex(entryFields[0]),
                        subIndexValue = UtilityFunctions.GetSubindex(entryFields[0]),
                        description = entryFields[1].Trim()
                    };
                    Globals.descDictionary.Add(element);
                }

                //Version Number
                int index = localDescDictionary.IndexOf("FileVersion") + 12;
                int end = localDescDictionary.IndexOf("\n", index) - 1;
                fileVersion = localDescDictionary.Substring(index, end - index);

                return 0;
            }
            catch {
                return -1;
            }
        }

        /// <summary>
        /// Fills two tables from one file: Menus keys become menu codes, and each Items key becomes
        /// an index whose value holds a quoted description and a unit separated by a comma.
        /// </summary>
        private static int LoadDataDictionary(ref string fileVersion) {
            try {
                string localDictionary = File.ReadAllText(dictionariesPath.FullName + @"DataDictionary.prn", Encoding.UTF7);
                IniDataParser ip = new IniDataParser();
                ip.Configuration.AllowDuplicateKeys = true;
                IniData dictionary = ip.Parse(localDictionary);

                foreach (KeyData key in dictionary["Menus"]) {
                    ClassicMenuDictionaryElement element = new ClassicMenuDictionaryElement {
                        menuCode = key.KeyName,
                        description = key.Value.Replace("\"", "")
                    };
                    Globals.classicMenuDictionary.Add(element);
                }
                foreach (KeyData key in dictionary["Items"]) {
                    // For a value like "Motor speed", "rpm", part 0 becomes the description and
                    // part 1 the unit, with quotes removed. A value with no comma throws and fails
                    // the whole load.
                    string[] string_parts = key.Value.Split(',');
                    ClassicDataDictionaryElement element = new ClassicDataDictionaryElement {
                        indexValue = key.KeyName,                                        //Index Number
                        description = string_parts[0].Replace("\"", string.Empty).Trim(),    //Description
                        unit = string_parts[1].Replace("\"", string.Empty).Trim()           //Unit           
                    };
                    Globals.classicDataDictionary.Add(element);
                }
                // Unlike LoadDictionaryVersions, this keeps any quotes in the version string.
                fileVersion = dictionary["Data Dictionary"]["Version"];
                return 0;
            }
            catch {
                return -1;
            }
        }


        /// <summary>
        /// Hands the full text to the conversion rule loader, then extracts the version the same
        /// way LoadDictionaryVersions does. A failure in either step returns -1.
        /// </summary>
        private static int LoadConvertRules(ref string convertVersion) {
            try {
                string localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_ConvertRules.prn", Encoding.UTF8);
                ClassicSwFunctions.LoadRules(localDictionary);

                int index = localDictionary.IndexOf("Version =") + 9;
                int end = localDictionary.IndexOf("\n", index) - 1;
                convertVersion = localDictionary.Substring(index, end - index);
                return 0;
            }
            catch {
                return -1;
            }
        }

        /// <summary>
        /// FlashList values are appended in file order. MapFilter keys must be integers and are
        /// used as indices into deviceMapFilterList, so a key outside its range throws and returns
        /// -1.
        /// </summary>
        private static int LoadMiscellaneous(ref string fileVersion) {
            try {
                string localDictionary = File.ReadAllText(dictionariesPath.FullName + @"RENVAREL_Miscellaneous.prn", Encoding.UTF7);
                IniDataParser ip = new IniDataParser();
                ip.Configuration.AllowDuplicateKeys = true;
                IniData dictionary = ip.Parse(localDictionary);
                foreach (SectionData section in dictionary.Sections) {
                    if (section.SectionName == "FlashList") {
                        foreach (KeyData key in section.Keys) {
                            Globals.flashList.Add(key.Value);
                        }
                    }
                    if (section.SectionName == "MapFilter") {
                        foreach (KeyData key in section.Keys) {
                            int index = int.Parse(key.KeyName);
                            Globals.deviceMapFilterList[index] = key.Value;
                        }
                    }
                }
                fileVersion = dictionary["FileInfo"]["FileVersion"];
                return 0;
            }
            catch {
                return -1;
            }
        }

        /// <summary>
        /// Returns 0 when the server copy is not newer and 2 after replacing the local file. It
        /// returns -4 on any network or parse error, including a current version that will not
        /// parse as a number, or when the backup fails.
        /// </summary>
        private static int DownloadDictionary(string dictionary, string currentVersion) {
            //Define encoding for each dictionary type
            Encoding encoding;
            // The object and data dictionaries are decoded as UTF-7 and the rest as UTF-8.
            // Whichever is used, the file is written back as UTF-8 below.
            if (dictionary == "RENVAREL_ObjectDictionary.eds" || dictionary == "DataDictionary.prn")
                encoding = Encoding.UTF7;
            else
                encoding = Encoding.UTF8;

            MyWebClient wc = new MyWebClient();
            wc.Encoding = encoding;
            try {
                string webreply = wc.DownloadString(downloadUrl + dictionary);
                IniDataParser ip = new IniDataParser();
                ip.Configuration.AllowDuplicateKeys = true;
                string dicver = "";
                int index, end;

                //Parse downloaded dictionary and compare version number
                switch (dictionary) {
                    case "RENVAREL_ObjectDictionary.eds":
                        IniData tempdict = ip.Parse(webreply);
                        dicver = tempdict["FileInfo"]["EDSVersion"];
                        break;
                    case "RENVAREL_MenuDictionary.prn":
                        tempdict = ip.Parse(webreply);
                        dicver = tempdict["FileInfo"]["FileVersion"];
                        break;
                    case "RENVAREL_EnumDictionary.prn":
                        tempdict = ip.Parse(webreply);
                        dicver = tempdict["FileInfo"]["FileVersion"];
                        break;
                    case "RENVAREL_DescDictionary.prn":
                        index = webreply.IndexOf("FileVersion") + 12;
                        end = webreply.IndexOf("\n", index) - 1;
                        dicver = webreply.Substring(index, end - index);
                        break;
                    case "DataDictionary.prn":
                        tempdict = ip.Parse(webreply);
                        dicver = tempdict["Data Dictionary"]["Version"].Replace("\"", string.Empty);
                        break;
                    case "RENVAREL_ConvertRules.prn":
                        index = webreply.IndexOf("Version =") + 9;
                        end = webreply.IndexOf("\n", index) - 1;
                        dicver = webreply.Substring(index, end - index);
                        break;
                    case "RENVAREL_Miscellaneous.prn":
                        tempdict = ip.Parse(webreply);
                        dicver = tempdict["FileInfo"]["FileVersion"];
                        break;
                }       

                // Versions are compared as invariant-culture numbers, so a download happens only
                // when the server value is strictly higher: "1.3" against "1.2" replaces the file,
                // while an equal version does not. The data dictionary version is compared as a
                // string instead.
                if (dictionary != "DataDictionary.prn" && float.Parse(dicver, CultureInfo.InvariantCulture) <= float.Parse(currentVersion, CultureInfo.InvariantCulture))
                    return 0;
                else if (dictionary == "DataDictionary.prn" && dicver.CompareTo(currentVersion) <= 0)
                    return 0;
                //dicver is higher -> override dictionary with new file
                

                //Backup existing dictionary
                if (BackupFile(dictionariesPath.FullName + dictionary) != 0)
                    return -4;

                File.WriteAllText(dictionariesPath.FullName + dictionary, webreply, Encoding.UTF8);
                return 2;
            }
            catch {
                return -4;
            }

        }

        /// <summary>
        /// Returns 0 when there is nothing to back up or the copy succeeded, and -1 if the copy
        /// threw. An existing .bak is overwritten.
        /// </summary>
        private static int BackupFile(string source) {
            if (!File.Exists(source))
                return 0;
            string target = source + ".bak";
            try {
                File.Copy(source, target, true);
                return 0;
            }
            catch {
                return -1;
            }


        }

    }

    /// <summary>
    /// WebClient with a fixed 30000 ms (30 second) timeout on each request it creates, used for
    /// every download in this class.
    /// </summary>
    class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = 30000;
            return w;
        }
    }
}
