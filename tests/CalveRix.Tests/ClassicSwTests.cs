/*
 * Checks three things in the classic RENVAREL code: encoding followed by decoding keeps the data,
 * decoding rejects a truncated text, and the convert rules turn classic entries into DCF entries.
 * The rules test swaps out the shared global rule list and puts the saved copy back at its end.
 * Other tests expect that list to be filled.
 */
using System;
using System.Collections.Generic;
using ClassicSwProvider;
using Xunit;

namespace CalveRix.Tests
{
    public class ClassicSwTests
    {
        /// <summary>
        /// Builds one classic element from the arguments. The subindex is fixed at "0" and the step
        /// size at 1, so a test only varies the fields it checks.
        /// </summary>
        static RENVARELElement Item(byte menuNo, string menuId, byte nOfItems, string index, int format, float value, float min, float max, int itemNumber)
        {
            return new RENVARELElement { menuNo = menuNo, menuId = menuId, nOfItems = nOfItems, indexValue = index, subindexValue = "0", parameterFormat = format, parameterValue = value, minValue = min, maxValue = max, stepSize = 1, itemNumber = itemNumber };
        }

        [Fact]
        public void EncodeThenDecodeGivesTheSameData()
        {
            // Covers two menus (4 and 5), three format codes, and a negative value with a negative
            // minimum. The about key and value carry trailing spaces, so the round trip must keep
            // padding.
            RENVARELData data = new RENVARELData
            {
                idController = 0x1234,
                numOfMenus = 12,
                numOfAdjMenus = 2,
                aboutMenuIndex = 13,
                RENVARELElements = new List<RENVARELElement>
                {
                    Item(4, "4", 2, "1059", 0, 5, 1, 127, 0),
                    Item(4, "4", 2, "1060", 0x10, 12.5f, 0, 100, 1),
                    Item(5, "5", 1, "1061", 0x40, -20, -100, 100, 0)
                },
                RENVARELAbouts = new List<RENVARELAbout> { new RENVARELAbout { key = "SWtyp ", value = "PAC-1.02.03-00     " } }
            };
            string text = "";
            // The encoder writes its output into text through the ref argument and reports success
            // through its return value.
            Assert.True(ClassicSwFunctions.EncodeRENVARELFile(data, ref text));

            RENVARELData back = new RENVARELData();
            Assert.True(ClassicSwFunctions.DecodeRENVARELFile(text, ref back));
            // Each assertion checks a field that could get lost in the text form: the controller
            // id, the element count, a fractional value under format 0x10, the sign of the value
            // and minimum, the menu number and the padded about strings.
            Assert.Equal(0x1234, back.idController);
            Assert.Equal(3, back.RENVARELElements.Count);
            Assert.Equal(new[] { 5f, 12.5f, -20f }, back.RENVARELElements.ConvertAll(x => x.parameterValue));
            Assert.Equal(-100f, back.RENVARELElements[2].minValue);
            Assert.Equal((byte)5, back.RENVARELElements[2].menuNo);
            Assert.Equal("SWtyp ", back.RENVARELAbouts[0].key);
            Assert.Equal("PAC-1.02.03-00     ", back.RENVARELAbouts[0].value);
        }

        [Fact]
        public void DecodeOfATruncatedFileFails()
        {
            RENVARELData back = new RENVARELData();
            // The test expects this six-character input to be refused with false.
            Assert.False(ClassicSwFunctions.DecodeRENVARELFile("341202", ref back));
        }

        [Fact]
        public void ConvertRulesMapByControllerAndApplyMacros()
        {
            // Copies the loaded rules so they can be restored at the end. LoadRules adds to the
            // shared list, so the list is cleared first to make the count of 3 exact.
            List<ConvertRule> loaded = new List<ConvertRule>(ClassicSwProvider.Globals.convertRules);
            ClassicSwProvider.Globals.convertRules.Clear();
            // Each rule line has semicolon-separated fields: a DCF index, a DCF subindex, a
            // classic index, a format number and a controller filter. The first line starts with
            // ';' and is expected not to become a rule, which is why the count is 3.
            ClassicSwFunctions.LoadRules(";Version = 1.0" + Environment.NewLine
                + "0x2000;0x00;1059;0;ALL" + Environment.NewLine
                + "0x2001;0x00;1060;16;PAC" + Environment.NewLine
                + "0x2002;0x00;1060;0;IPM" + Environment.NewLine);
            Assert.Equal(3, ClassicSwProvider.Globals.convertRules.Count);

            // The third entry's index 1000 has no rule, but its output is still asserted below at
            // 0x3500/0x01.
            List<RENVARELConvert> input = new List<RENVARELConvert>
            {
                new RENVARELConvert { index = "1059", value = 5, controller = "PAC", format = 0 },
                new RENVARELConvert { index = "1060", value = 2.5f, controller = "PAC", format = 0x10 },
                new RENVARELConvert { index = "1000", value = 7, controller = "PAC", menuNo = 12 }
            };
            List<RENVARELConvert> output = new List<RENVARELConvert>();
            ClassicSwFunctions.Renvarel2Dcf(input, true, ref output);

            // For 1060 on controller PAC, the PAC rule (0x2001) wins over the IPM rule (0x2002).
            // Its value 2.5 with format 0x10 comes out as 25, ten times the input.
            Assert.Equal(3, output.Count);
            Assert.Equal("0x2000", output[0].index);
            Assert.Equal(5f, output[0].value);
            Assert.Equal("0x2001", output[1].index);
            Assert.Equal(25f, output[1].value);
            Assert.Equal("0x3500", output[2].index);
            Assert.Equal("0x01", output[2].subIndex);

            // a node-number rule converts when index 1111 is not in the input
            ClassicSwFunctions.LoadRules("0x2A03;0x00;1059;17;ALL" + Environment.NewLine);
            // Cleared so the next assertions see only what the second call adds.
            output.Clear();
            // Only the 1059 entry (value 5) goes in. The earlier 0x2000 rule is still loaded and
            // the new 0x2A03 rule also matches 1059, so two outputs appear in rule order, both
            // with value 5.
            ClassicSwFunctions.Renvarel2Dcf(input.GetRange(0, 1), true, ref output);
            Assert.Equal(new[] { "0x2000", "0x2A03" }, output.ConvertAll(x => x.index));
            Assert.Equal(5f, output[1].value);
            // Puts back the rules copied at the start.
            ClassicSwProvider.Globals.convertRules.Clear();
            ClassicSwProvider.Globals.convertRules.AddRange(loaded);
        }
    }
}
