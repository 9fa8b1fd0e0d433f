/*
 * Turns a device node's parameters into lists for writing and stores written values back.
 * BuildWritingList and BuildWritingListClassic pick device elements by menu section and emit a
 * scaled value per element, plus a modified list that holds the unscaled value as text.
 * RemoveErrorList and FilterModifiedParamList drop entries named in an ErrDataType list.
 * UpdateInifile and UpdateRenvarelData parse the remaining texts and save them into the node's
 * elements, its dcfData or its RENVAREL data.
 */
using System.Collections.Generic;
using ClassicSwProvider;

namespace CalveRix.UserControls
{
    public static class ParamFunctions
    {
        public static void RemoveErrorList(ref List<ComDataElement> comDataList, List<ErrDataType> errDataList)
        {
            foreach (ErrDataType errData in errDataList)
            {
                // Each error removes at most the first entry whose index and subindex both match
                // exactly.
                ComDataElement foundInComDataList = comDataList.Find(x => x.index == errData.index && x.subIndex == errData.subindex);
                comDataList.Remove(foundInComDataList);
            }
        }

        public static void UpdateInifile(int idNode, List<ComDataElement> modifiedParamList)
        {
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            foreach (ComDataElement comData in modifiedParamList)
            {
                // Only elements matching both index and subindex are saved and have Modified
                // cleared; the rest are skipped.
                DeviceElement deviceElement = deviceNode.deviceElements.Find(x => x.IndexValue == comData.index && x.SubIndexValue == comData.subIndex);
                if (deviceElement != null)
                {
                    deviceElement.Modified = false;
                    // The key drops the index's first two characters and appends "sub" plus the
                    // last two subindex digits without leading zeros: "0x2000" with "0x00" gives
                    // "2000", with "0x0A" gives "2000subA" and with "0x10" gives "2000sub10".
                    string searchKey = deviceElement.IndexValue.Substring(2);
                    string subIndex = deviceElement.SubIndexValue.Substring(deviceElement.SubIndexValue.Length - 2).TrimStart('0');
                    if (subIndex != string.Empty)
                    {
                        searchKey += "sub" + subIndex;
                    }
                    // float.Parse uses the current culture, as does the ToString that fills the
                    // modified lists in this class.
                    deviceElement.ParameterValue = float.Parse(comData.value);
                    // The stored text is the value times its scaling factor, rounded and written
                    // as unpadded uppercase hex: 12.5 with a factor of 10 gives 125 and "0x7D".
                    // Math.Round sends halves to the even neighbour, so 2.5 becomes 2.
                    string hexValue = "0x" + ((int)System.Math.Round(deviceElement.ParameterValue * UtilityFunctions.GetScalingFactor(deviceElement.ParameterFormat))).ToString("X");
                    deviceNode.dcfData[searchKey]["ParameterValue"] = hexValue;
                }
            }
        }
        /// <summary>
        /// Parameters here are matched on index only, and the DeviceElement and the RENVAREL element
        /// are updated independently. A missing DeviceElement does not stop the RENVAREL update.
        /// </summary>
        public static void UpdateRenvarelData(int idNode, List<ComDataElement> modifiedParamList)
        {
            DeviceNode deviceNode = GlobalFunctions.GetNode(idNode);
            foreach (ComDataElement comData in modifiedParamList)
            {
                DeviceElement deviceElement = deviceNode.deviceElements.Find(x => x.IndexValue == comData.index);
                if (deviceElement != null)
                {
                    deviceElement.Modified = false;
                    deviceElement.ParameterValue = float.Parse(comData.value);
                }
                // A value float.Parse rejects throws above when a DeviceElement was found, before
                // this lookup runs.
                RENVARELElement renvarelElement = deviceNode.renvarelData.RENVARELElements.Find(x => x.indexValue == comData.index);
                if (renvarelElement != null)
                {
                    renvarelElement.parameterValue = float.Parse(comData.value);
                }
            }
        }
        public static void FilterModifiedParamList(ref List<ComDataElement> modifiedParamList, List<ErrDataType> errDataList)
        {
            foreach (ErrDataType errData in errDataList)
            {
                // The subindex matches when equal, when only the error's copy has the "0x" prefix
                // ("01" against "0x01"), or when the list entry's subindex is "N/A", which matches
                // any error on that index.
                ComDataElement foundInModifiedParamList = modifiedParamList.Find(x => x.index == errData.index && (x.subIndex == errData.subindex || "0x" + x.subIndex == errData.subindex || x.subIndex == "N/A"));
                if (foundInModifiedParamList.index != null)
                {
                    modifiedParamList.Remove(foundInModifiedParamList);
                }
            }
        }
        public static void BuildWritingList(DeviceNode deviceNode, int selectedSection, ref List<ComDataElement> comDataList, ref List<ComDataElement> modifiedParamList)
        {
            foreach (var deviceElement in deviceNode.deviceElements)
            {
                var objectDictionaryElement = Globals.objectDictionary.Find(x => x.indexValue == deviceElement.IndexValue && x.subIndexValue == deviceElement.SubIndexValue);
                // Section 0 takes menus 3 and 4, section 1 every other menu and section 2 all
                // elements; each must also exist in the object dictionary with the same index and
                // subindex.
                if (objectDictionaryElement != null && ((selectedSection == 0 && (deviceElement.IdMenu == 4 || deviceElement.IdMenu == 3)) || (selectedSection == 1 && deviceElement.IdMenu != 4 && deviceElement.IdMenu != 3) || selectedSection == 2))
                {  
                    // "X4" pads to at least four hex digits, so 125 gives "0x007D"; larger results
                    // get more digits and a negative one prints all eight digits of its two's
                    // complement.
                    string hexValue = "0x" + ((int)System.Math.Round(deviceElement.ParameterValue * UtilityFunctions.GetScalingFactor(deviceElement.ParameterFormat))).ToString("X4");
                    var comDataElement = new ComDataElement
                    {
                        index = deviceElement.IndexValue,
                        subIndex = deviceElement.SubIndexValue,
                        value = hexValue
                    };
                    comDataList.Add(comDataElement);

                    // The modified list gets the unscaled value as text, ready for the parse in
                    // UpdateInifile or UpdateRenvarelData.
                    var modifiedParamElement = new ComDataElement
                    {
                        index = deviceElement.IndexValue,
                        subIndex = deviceElement.SubIndexValue,
                        value = deviceElement.ParameterValue.ToString()
                    };
                    modifiedParamList.Add(modifiedParamElement);
                }
            }

            // Only section 2 appends the PDO write entries, after all device elements and with no
            // matching entries in the modified list.
            if (selectedSection == 2)
            {
                List<ComDataElement> pdoComDataElements;
                PdoFunctions.BuildWritingList(deviceNode.pdoElement, deviceNode, false, out pdoComDataElements);
                comDataList.AddRange(pdoComDataElements);
            }
        }
        public static void BuildWritingListClassic(DeviceNode deviceNode, int selectedSection, ref List<RenvarelComDataElement> comDataList, ref List<ComDataElement> modifiedParamList)
        {
            foreach (var deviceElement in deviceNode.deviceElements)
            {
                // Index "1000" is written only from menu 12.
                if (deviceElement.IndexValue == "1000" && deviceElement.IdMenu != 12) continue;
                
                var objectDictionaryElement = Globals.classicDataDictionary.Find(x => x.indexValue == deviceElement.IndexValue);
                // Matching here is by index alone against the classic dictionary; section 0 covers
                // menus 4, 5, 6 and 12, section 1 every other menu and section 2 all.
                if (objectDictionaryElement != null && ((selectedSection == 0 && (deviceElement.IdMenu == 4 || deviceElement.IdMenu == 5 || 
                    deviceElement.IdMenu == 6 || deviceElement.IdMenu == 12)) || (selectedSection == 1 && deviceElement.IdMenu != 4 && deviceElement.IdMenu != 5 && deviceElement.IdMenu != 6 && deviceElement.IdMenu != 12) || selectedSection == 2))
                {
                    // The scaled value as decimal text, with no hex formatting.
                    string decimalValue = ((int)System.Math.Round(deviceElement.ParameterValue * UtilityFunctions.GetScalingFactor(deviceElement.ParameterFormat))).ToString();
                    // menuNo is one less than IdMenu, so menu 4 is sent as "3".
                    RenvarelComDataElement renvarelComDataElement = new RenvarelComDataElement
                    {
                        menuNo = (deviceElement.IdMenu - 1).ToString(),
                        itemID = deviceElement.IndexValue,
                        itemNo = deviceElement.ItemNumber.ToString(),
                        value = decimalValue
                    };
                    comDataList.Add(renvarelComDataElement);

                    var modifiedParamElement = new ComDataElement
                    {
                        index = deviceElement.IndexValue,
                        subIndex = deviceElement.SubIndexValue,
                        value = deviceElement.ParameterValue.ToString()
                    };
                    modifiedParamList.Add(modifiedParamElement);
                }
            }
        }
    }
}
