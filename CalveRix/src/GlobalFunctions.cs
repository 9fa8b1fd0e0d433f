using System;
using System.Windows.Forms;
using System.Linq;

namespace CalveRix
{
    /// <summary>
    /// Class collecting all the global, static functions, which are not contained in other classes.
    /// </summary>
    static class GlobalFunctions
    {
        /// <summary>
        /// Node status codes for DevicesUsrControl.SetNodeIcons.
        /// </summary>
        public enum nodeStatusType
        {
            unlock = 0
        }

        /// <summary>
        /// Rows of DeviceNode.aboutElement. Version: the first 45xx section of a DCF (4500, the
        /// software row whose value starts with the controller type and version). Firmware: the
        /// fourth About= row of a classic node, the firmware row that the DCF conversion also
        /// reads for its "-00" suffix.
        /// </summary>
        public enum rowAbout
        {
            Version = 0,
            Firmware = 3
        }

        /// <summary>
        /// Node type value of online nodes.
        /// </summary>
        private const int NodeTypeOnline = 1;

        /// <summary>
        /// Variable, which is used for signing Id to the offline nodes. In this way, every node can be uniquely identified by this Id.
        /// </summary>
        private static int maxNode = 0;
        /// <summary>
        /// Function used for adding new node to the list, which is signed in the process.
        /// </summary>
        /// <param name="deviceNode">Device node, that we want to add to the global list</param>
        public static void NewNode(DeviceNode deviceNode)
        {
            // The counter only grows, so ids stay unique after RemoveNode or RemoveOnlineNodes and
            // a removed id is never handed out again.
            deviceNode.idNode = maxNode;
            Globals.globalDeviceList.Add(deviceNode);
            maxNode++;
        }

        /// <summary>
        /// Get online node by its canNode.
        /// </summary>
        /// <param name="canNode">String parameter, which represents node on the bus in the HEX format</param>
        /// <returns>Device node</returns>
        public static DeviceNode GetNode(string canNode)
        {
            // Only online nodes match, so an offline node with the same bus number is never
            // returned.
            return Globals.globalDeviceList.Find(x => x.canNode == canNode && x.nodeType == NodeTypeOnline);
        }

        /// <summary>
        /// Get device node by its Id.
        /// </summary>
        /// <param name="idNode">Integer value of Id node</param>
        /// <returns>Device node</returns>
        public static DeviceNode GetNode(int idNode)
        {
            return Globals.globalDeviceList.Find(x => x.idNode == idNode);
        }

        /// <summary>
        /// Function for removing node from the global list.
        /// </summary>
        /// <param name="deviceNode">Device node, that we want to remove from the global list</param>
        public static void RemoveNode(DeviceNode deviceNode)
        {
            Globals.globalDeviceList.Remove(deviceNode);
        }

        /// <summary>
        /// Funtion for removing all the online nodes when comPort is dicsonnected.
        /// </summary>
        public static void RemoveOnlineNodes()
        {
            Globals.globalDeviceList.RemoveAll(x => x.nodeType == NodeTypeOnline); 
        }

        /// <summary>
        /// Function for checking, if the nodes are downloaded - consists dcfData or renvarelData. 
        /// </summary>
        /// <param name="deviceNode">Device node, which status is checked</param>
        /// <returns>True is node is downloaded, otherwise false</returns>
        public static bool IsNodeDownloaded(DeviceNode deviceNode)
        {
            if ((deviceNode.dcfData != null) || (deviceNode.renvarelData != null))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get PDO from given COB ID - index of PDOs list in device node.
        /// </summary>
        /// <param name="idNode">Integer value of Id node</param>
        /// <param name="cobId">String PDO COB ID</param>
        /// <returns>PDOs list index</returns>
        public static int GetPdoFromCobId(int idNode, string cobId)
        {
            // Masking with 0x1FFFFFFF keeps the 29-bit identifier and drops the disabled and
            // frame-type flag bits, so a stored id matches whatever flags the COB ID string
            // carries.
            uint maskedCobId = (UtilityFunctions.HexToUInt(cobId) & 0x1FFFFFFF);  //clear 3 highest bits

            // A missing idNode gives null from GetNode and throws here rather than returning -1.
            var pdoElement = GetNode(idNode).pdoElement;

            foreach (var pdoPom in pdoElement)
            {
                if (pdoPom.id == maskedCobId)
                {
                    // Returns the first PDO whose id matches; later duplicates are never found.
                    return pdoElement.IndexOf(pdoPom);
                }               
            }
            return -1;
        }

        /// <summary>
        /// Function, which modifies the pdoElements inside device node to the format supported by CANopen and saves them inside DCF ini file.
        /// </summary>
        /// <param name="deviceNode">Device node in which we save PDO changes</param>
        public static void PdoMappingToDcf(DeviceNode deviceNode)
        {
            float isResEN = 0;                      //extended PDO communication parameter for resolver enable

            foreach (var pdo in deviceNode.pdoElement)
            {
                var parameterIndex = pdo.indexValue;

                uint pomIndexValue = UtilityFunctions.HexToUInt(parameterIndex);  //convert string parameter index to uint

                // The 0x2A06 lookup has no null check, so a node without that parameter fails
                // here; the value found on the last PDO is what gets written back after the loop.
                isResEN = deviceNode.deviceElements.Find(x => x.IndexValue == "0x2A06").ParameterValue;

                uint pomCobId = 0;

                // Bit 31 set marks the channel as disabled.
                if (!pdo.enabled)
                    pomCobId += 0x80000000;               //if pdo is disabled set highest bit

                // frameType is expected to be 0 or 1, since it is multiplied into bit 29; a larger
                // value would spill into bits 30 and 31.
                pomCobId += (uint)(pdo.frameType * 0x20000000);   //set frame type (11 or 29 bit)

                // At 1 or below, the COB ID is rebuilt from the PDO index and the node number;
                // above 1, the id held in the PDO object is used as given.
                if (isResEN <= 1)
                {                    
                    if (parameterIndex.Substring(0, 2) == "14")
                    {
                        // Receive channel example: index 0x1401 on node 5 gives 0x100 + 0x200 + 5
                        // = 0x305. The node string is parsed as decimal, while GetNode(string)
                        // describes it as HEX.
                        pomCobId += (pomIndexValue - 0x1400) * 0x100 + 0x200 + uint.Parse(deviceNode.canNode); //note: this will notwork if canID > 255
                    }
                    if (parameterIndex.Substring(0, 2) == "18")
                    {
                        // Transmit channel example: index 0x1800 on node 5 gives 0x180 + 5 =
                        // 0x185.
                        pomCobId += (pomIndexValue - 0x1800) * 0x100 + 0x180 + uint.Parse(deviceNode.canNode); //note: this will notwork if canID > 255
                    }
                    deviceNode.dcfData[parameterIndex + "sub1"]["ParameterValue"] = pomCobId.ToString("X4");
                }
                else
                { 
                    deviceNode.dcfData[parameterIndex + "sub1"]["ParameterValue"] = (pomCobId + pdo.id).ToString("X4");          //fill full cob id, that we get from pdo class
                }
                
                deviceNode.dcfData[parameterIndex + "sub2"]["ParameterValue"] = "0x" + pdo.transmissionType.ToString("X2");    //save transmission type in hex
                deviceNode.dcfData[parameterIndex + "sub5"]["ParameterValue"] = "0x" + pdo.timer.ToString("X4");               //save event timer in hex

                // Mapping parameters sit 0x200 above their communication parameters, for example
                // 0x1400 to 0x1600 and 0x1800 to 0x1A00.
                pomIndexValue += 0x200;

                string mappingIndexValue = pomIndexValue.ToString("X4");   //we need to add 0x200 so that we can get right index for mapping params 

                // Sub0 holds the number of mapped objects, and sub1 onwards are filled in the same
                // order as the list.
                deviceNode.dcfData[mappingIndexValue + "sub0"]["ParameterValue"] = "0x" + pdo.pdoMappingParams.Count().ToString("X2");    //save number of objects (mapping parameters)

                int j = 1;
                foreach (var param in pdo.pdoMappingParams)
                {
                    // Each entry is the index, then sub-index 00, then the length in bits; a
                    // 2-byte parameter gives a length of 0x10.
                    deviceNode.dcfData[mappingIndexValue + "sub" + j.ToString()]["ParameterValue"] = param.IndexValue.ToString() + "00" + (param.ByteSize * 8).ToString("X2");    //save map to parameter
                    j++;
                }
            }
            deviceNode.dcfData["2A06"]["ParameterValue"] = isResEN.ToString();
        }
    }
}
