/*
 * Tests the application core against the environment TestEnv prepares: the first start, where the
 * dictionary files are downloaded and loaded into the globals, and the DCF and RENVAREL save/load
 * paths of IOProvider. A DCF is built from the simulated bus dump for node 5, saved with a hash
 * comment and loaded back; a hand-edited copy must come back flagged as corrupted. A RENVAREL node
 * saved with version 1 must load back as version 1 with the edited value applied.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalveRix.providers;
using ClassicSwProvider;
using IniParser.Model;
using IniParser.Parser;
using Xunit;

namespace CalveRix.Tests
{
    public class CoreTests
    {
        [Fact]
        public void FirstStartDownloadsAndLoadsAllSevenDictionaries()
        {
            // TestEnv keeps the application's first message, and it must match this resource
            // entry.
            Assert.Equal(Properties.Resources.str00018, TestEnv.FirstMessage);
            // DataFolder is joined by plain concatenation, so it must end with a path separator.
            foreach (string name in new[] { "RENVAREL_ObjectDictionary.eds", "RENVAREL_MenuDictionary.prn", "RENVAREL_EnumDictionary.prn", "RENVAREL_DescDictionary.prn", "DataDictionary.prn", "RENVAREL_ConvertRules.prn", "RENVAREL_Miscellaneous.prn" })
                Assert.True(File.Exists(TestEnv.DataFolder + @"dictionaries\" + name), name);
            Assert.Contains(Globals.objectDictionary, x => x.indexValue == "0x2100" && x.pdoMapping == 1);
            Assert.NotEmpty(Globals.menuDictionary);
            Assert.NotEmpty(Globals.enumDictionary);
            Assert.NotEmpty(Globals.descDictionary);
            Assert.NotEmpty(Globals.classicMenuDictionary);
            Assert.NotEmpty(Globals.classicDataDictionary);
            Assert.NotEmpty(ClassicSwProvider.Globals.convertRules);
            Assert.NotEmpty(Globals.flashList);
        }

        /// <summary>
        /// Builds a DCF node from the simulated dump of node 5. Replacing ";RENVAREL" removes any
        /// hash comment from the dump, so a hash found later can only come from SaveFileToDisk.
        /// Duplicate keys are allowed so a repeated key does not make IniParser throw.
        /// </summary>
        static DeviceNode DcfNode()
        {
            IniDataParser parser = new IniDataParser();
            parser.Configuration.AllowDuplicateKeys = true;
            string text = File.ReadAllText(Path.Combine(TestEnv.Root, "stubs", "dongle", "bus", "canopen_5_RENVAREL-SIM.txt")).Replace(";RENVAREL", "DMCxyz");
            return new DeviceNode { dcfData = parser.Parse(text), deviceElements = new List<DeviceElement>(), version = 0 };
        }

        [Fact]
        public void SavedDcfOpensAgainWithItsValuesAndAValidHash()
        {
            DeviceNode node = DcfNode();
            // Value 12.5 with format 0x10 is expected back as 0x7D, which is 125, ten times the
            // value.
            node.deviceElements.Add(new DeviceElement { IndexValue = "0x2001", SubIndexValue = "0x00", ParameterValue = 12.5f, ParameterFormat = 0x10 });
            string file = TestEnv.TempFile("saved.dcf");
            // 0 is the success code of both SaveFileToDisk and LoadFileFromDisk.
            Assert.Equal(0, IOProvider.SaveFileToDisk(node, file));
            Assert.Contains(";RENVAREL Hash", File.ReadAllText(file));

            IniData data = null;
            // Starts as true so that the assertion below shows the load cleared it.
            bool corrupted = true;
            RENVARELData renvarel = new RENVARELData();
            int version = -1;
            Assert.Equal(0, IOProvider.LoadFileFromDisk(ref data, file, ref corrupted, ref renvarel, ref version));
            Assert.False(corrupted);
            Assert.Equal(0, version);
            Assert.Equal("0x7D", data["2001"]["ParameterValue"]);
            // 0x2A03 has no edited element, so it keeps the dump's 0x5.
            Assert.Equal("0x5", data["2A03"]["ParameterValue"]);
        }

        [Fact]
        public void DcfEditedByHandFailsItsHashAndAForeignFileDoesNotParse()
        {
            DeviceNode node = DcfNode();
            string file = TestEnv.TempFile("edited.dcf");
            IOProvider.SaveFileToDisk(node, file);
            // Changing one stored value after the save no longer matches the hash that was
            // written.
            File.WriteAllText(file, File.ReadAllText(file).Replace("ParameterValue = 0x5", "ParameterValue = 0x9"));

            IniData data = null;
            // Starts as false so that the assertion below shows the load set it.
            bool corrupted = false;
            RENVARELData renvarel = new RENVARELData();
            int version = -1;
            // A hash mismatch still loads with code 0; it only sets the corrupted flag.
            Assert.Equal(0, IOProvider.LoadFileFromDisk(ref data, file, ref corrupted, ref renvarel, ref version));
            Assert.True(corrupted);

            File.WriteAllText(file, "this is not a parameter file");
            // Text that is not a parameter file gives -3.
            Assert.Equal(-3, IOProvider.LoadFileFromDisk(ref data, file, ref corrupted, ref renvarel, ref version));
        }

        [Fact]
        public void SavedRenvarelOpensAgainWithTheEditedValue()
        {
            RENVARELData data = new RENVARELData
            {
                idController = 7, numOfMenus = 12, numOfAdjMenus = 2, aboutMenuIndex = 13,
                RENVARELElements = new List<RENVARELElement>
                {
                    new RENVARELElement { menuNo = 4, menuId = "4", nOfItems = 1, indexValue = "1059", subindexValue = "0", parameterValue = 5, maxValue = 127, stepSize = 1 },
                    // a 16-bit menu id and an unsigned value above 32767, as the decoder reads them
                    new RENVARELElement { menuNo = 5, menuId = "300", nOfItems = 1, indexValue = "1060", subindexValue = "0", parameterValue = 40000, maxValue = 65535, stepSize = 1 }
                },
                RENVARELAbouts = new List<RENVARELAbout> { new RENVARELAbout { key = "SWtyp ", value = "PAC0301B           " } }
            };
            // Version 1 and the .renvarel name lead to the RENVAREL save path. The device element
            // for 1059 carries the edited value 9, which should replace the 5 held in the RENVAREL
            // data.
            DeviceNode node = new DeviceNode { renvarelData = data, version = 1, deviceElements = new List<DeviceElement> { new DeviceElement { IndexValue = "1059", SubIndexValue = "0", ParameterValue = 9 } } };
            string file = TestEnv.TempFile("saved.renvarel");
            Assert.Equal(0, IOProvider.SaveFileToDisk(node, file));

            IniData dcf = null;
            bool corrupted = false;
            RENVARELData back = new RENVARELData();
            int version = -1;
            Assert.Equal(0, IOProvider.LoadFileFromDisk(ref dcf, file, ref corrupted, ref back, ref version));
            Assert.Equal(1, version);
            // 9 shows the edit was applied; 40000 and menu id "300" show values beyond one signed
            // byte or 16-bit signed range survive.
            Assert.Equal(new[] { 9f, 40000f }, back.RENVARELElements.ConvertAll(x => x.parameterValue));
            Assert.Equal("300", back.RENVARELElements[1].menuId);
            Assert.Equal("SWtyp ", back.RENVARELAbouts[0].key);
        }
    }
}
