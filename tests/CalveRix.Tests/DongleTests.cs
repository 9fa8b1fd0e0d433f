/*
 * Drives ComProvider and FlashProvider through a dongle and boot-loader simulated by files in a
 * bus directory: connection and auth level, bus scans in CANopen and classic modes, device fetch
 * and write, SDO reads, PDO recording, and flashing of Intel HEX files. Port COM3 reaches the
 * simulation and COM9 does not. Nodes 5 and 6 answer CANopen requests and node 7 answers classic
 * ones. Some steps depend on earlier ones: the write is checked by a following fetch, PDO frames
 * need the node operational and recording started, and flashing needs boot-loading mode first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalveRix.providers;
using ClassicSwProvider;
using IniParser.Model;
using Xunit;

namespace CalveRix.Tests
{
    /// <summary>ComProvider and FlashProvider through the dongle and boot-loader stand-ins on the simulated bus.</summary>
    public class DongleTests
    {
        /// <summary>
        /// The DONGLE_SIM_DIR environment variable can point the tests at another simulation
        /// directory; otherwise the stubs folder under the test root is used.
        /// </summary>
        static readonly string Bus = Environment.GetEnvironmentVariable("DONGLE_SIM_DIR") ?? Path.Combine(TestEnv.Root, "stubs", "dongle", "bus");

        /// <summary>
        /// Reading TestEnv.App makes the test environment exist before any test here runs. If it is
        /// null, the static constructor throws and every test of the class fails.
        /// </summary>
        static DongleTests()
        {
            Assert.NotNull(TestEnv.App);
        }

        static ComDataElement Element(string index, string sub, string value)
        {
            return new ComDataElement { index = index, subIndex = sub, value = value };
        }

        [Fact]
        public void IsConnectedGivesTheDonglesLevel()
        {
            // The auth file in the bus directory sets the level the dongle reports. It is deleted
            // in finally so that no later check sees it; without it the level reads 0.
            string auth = Path.Combine(Bus, "auth");
            try
            {
                File.WriteAllText(auth, "2");
                Assert.True(ComProvider.IsConnected("COM3"));
                Assert.Equal(2, Globals.authLevel);
            }
            finally
            {
                File.Delete(auth);
            }
            Assert.True(ComProvider.IsConnected("COM3"));
            Assert.Equal(0, Globals.authLevel);
            Assert.False(ComProvider.IsConnected("COM9"));
        }

        [Fact]
        public void ScanFindsTheCanOpenNodesWithDcomAndTheClassicNodeWithClassic()
        {
            List<DeviceHeader> nodes = new List<DeviceHeader>();
            int version = -1;
            // The third argument picks the scan mode. 0 finds CANopen nodes 5 and 6 and sets
            // version 0; 1 finds only classic node 7 and sets version 1.
            Assert.Equal(0, ComProvider.Scanbus("COM3", ref nodes, 0, ref version));
            Assert.Equal(0, version);
            Assert.Equal(new[] { "5", "6" }, nodes.Select(x => x.canNode));

            nodes.Clear();
            Assert.Equal(0, ComProvider.Scanbus("COM3", ref nodes, 1, ref version));
            Assert.Equal(1, version);
            Assert.Equal("7", nodes.Single().canNode);
        }

        [Fact]
        public void FetchParsesTheCanOpenAndTheClassicNode()
        {
            IniData ini = new IniData();
            string error = "";
            Assert.Equal(0, ComProvider.FetchDevice("COM3", "5", ref ini, ref error));
            Assert.Equal("0x5", ini["2A03"]["ParameterValue"]);
            Assert.NotNull(ini["2000"]["ParameterName"]);
            // An unknown node returns -1 and fills the error text.
            Assert.Equal(-1, ComProvider.FetchDevice("COM3", "42", ref ini, ref error));
            Assert.NotEqual("", error);

            RENVARELData classic = new RENVARELData();
            Assert.Equal(0, ComProvider.FetchDeviceClassic("COM3", "7", ref classic, ref error));
            Assert.Contains(classic.RENVARELElements, x => x.indexValue == "1059");
            Assert.Contains(classic.RENVARELAbouts, x => x.key == "SWtyp ");
        }

        [Fact]
        public void WriteChangesAValueAndARejectedValueComesBackAsAnError()
        {
            List<ErrDataType> errors = new List<ErrDataType>();
            // The write is then confirmed by fetching node 6 again and reading 0x2000.
            Assert.Equal(0, ComProvider.WriteDevice("COM3", "6", new List<ComDataElement> { Element("0x2000", "0x00", "0x2A") }, ref errors));
            IniData ini = new IniData();
            string error = "";
            ComProvider.FetchDevice("COM3", "6", ref ini, ref error);
            Assert.Equal("0x2A", ini["2000"]["ParameterValue"]);

            // 0xFFFFFF is refused for 0x2000 while 0x2001 is accepted. The call returns -22, and
            // the error list holds only the refused entry, which Single checks.
            Assert.Equal(-22, ComProvider.WriteDevice("COM3", "6", new List<ComDataElement> { Element("0x2000", "0x00", "0xFFFFFF"), Element("0x2001", "0x00", "0x10") }, ref errors));
            ErrDataType rejected = errors.Single();
            Assert.Equal("0x2000", rejected.index);
            Assert.Equal("0x00", rejected.subindex);
        }

        [Fact]
        public void SdoAndPdoReadsReturnValuesAndFrames()
        {
            List<LiveData> values = new List<LiveData>();
            ComDataElement[] request = { Element("0x2100", "0x00", "0x00"), Element("0x2101", "0x00", "0x00") };
            // Values come back in request order. After a 250 ms pause a second read must return a
            // different value for 0x2100, so the simulated value changes over time.
            Assert.Equal(0, ComProvider.ReadDeviceSDO("COM3", "5", 1, request, ref values, TimeSpan.Zero));
            Assert.Equal(new[] { "0x2100", "0x2101" }, values.Select(x => x.index));
            string first = values[0].hexValue;
            Thread.Sleep(250);
            ComProvider.ReadDeviceSDO("COM3", "5", 1, request, ref values, TimeSpan.Zero);
            Assert.NotEqual(first, values[0].hexValue);

            // Node 5 is made operational and the filter set before recording starts. Frames are
            // read twice with a 400 ms gap so the recording has time to collect them; the node is
            // set back to non-operational afterwards.
            Assert.Equal(0, ComProvider.SetOperational(new List<string> { "5" }, true));
            Assert.Equal(0, ComProvider.SetFilter("COM3", new[] { "80000705", "80000185" }, 1));
            Assert.Equal(0, ComProvider.StartRecordingPDO("COM3"));
            List<AdvLiveData> frames = new List<AdvLiveData>();
            ComProvider.ReadDeviceAdvanced(ref frames);
            Thread.Sleep(400);
            ComProvider.ReadDeviceAdvanced(ref frames);
            ComProvider.StopLiveData("COM3", 1);
            ComProvider.SetOperational(new List<string> { "5" }, false);
            Assert.Contains(frames, x => x.cobId == "80000185" && x.nOfBytes == 4);
        }

        [Fact]
        public void FlashAcceptsAValidHexFileAndRefusesABadOne()
        {
            string good = TestEnv.TempFile("good.hex");
            // Intel HEX checksums: the data record's bytes 04, 00, 00, 00, 01, 02, 03, 04 sum to
            // 0x0E, and its two's complement is 0xF2. The bad file's F3 therefore fails.
            File.WriteAllText(good, ":0400000001020304F2\n:00000001FF\n");
            string bad = TestEnv.TempFile("bad.hex");
            File.WriteAllText(bad, ":0400000001020304F3\n:00000001FF\n");
            string canNode = "5", error = "";
            int bitrate = 0;

            // canNode and bitrate are passed by ref and the flash call uses canNode as it comes
            // back. The dongle is disconnected before boot-loading mode is entered again.
            Assert.Equal(0, FlashProvider.SetBootLoadingMode("COM3", ref canNode, false, ref bitrate, ref error));
            Assert.Equal(0, FlashProvider.StartFlashingDevice("COM3", good, canNode, ref error));
            FlashProvider.DisconnectDongle("COM3", ref error);

            Assert.Equal(0, FlashProvider.SetBootLoadingMode("COM3", ref canNode, false, ref bitrate, ref error));
            Assert.Equal(-1, FlashProvider.StartFlashingDevice("COM3", bad, canNode, ref error));
            Assert.Contains("checksum", error.ToLower());
            ComProvider.IsConnected("COM3");
        }
    }
}
