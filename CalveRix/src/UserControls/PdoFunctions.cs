using System;
using System.Collections.Generic;

namespace CalveRix.UserControls
{
    public static class PdoFunctions
    {
        // se isbms è false mando node number e tipo id, sennò tipo id e baudrate, poi i pdo
        // riempio la lista di ComDataElement
        public static int BuildWritingList(
            List<PdoElement> pdoElements, 
            DeviceNode node, 
            bool isBms,
            out List<ComDataElement> comDataList)
        {
            comDataList = new List<ComDataElement>();

            uint nodeNumber = (uint)node.deviceElements.Find(
                x => x.IndexValue == "0x2A03" && x.SubIndexValue == "0x00").ParameterValue;
            uint idTypeSelected = (uint)node.deviceElements.Find(
                x => x.IndexValue == "0x2A06" && x.SubIndexValue == "0x00").ParameterValue;
            uint baudrateOfDeviceNode = (uint)node.deviceElements.Find(
                x => x.IndexValue == "0x2803" && x.SubIndexValue == "0x00").ParameterValue;

            // se si tratta di un bms controllo il baudrate e il tipo id
            if (isBms) {
                // A BMS is accepted only with baudrate code 11 and ID type 2 or higher; otherwise
                // -24 is returned with an empty list.
                if (baudrateOfDeviceNode != 11 || idTypeSelected < 2) { 
                    return -24; 
                }
            }

            // The order is fixed: the node number (non-BMS only), then the ID type, then the
            // baudrate (BMS only), and only after these the PDO entries.
            if (!isBms) { 
                ComDataElement comData = new ComDataElement();
                comData.index = "0x2A03";
                comData.subIndex = "0x00";
                comData.value = "0x" + nodeNumber.ToString("X2");
                comDataList.Add(comData);
            }

            ComDataElement idTypeData = new ComDataElement();
            idTypeData.index = "0x2A06";
            idTypeData.subIndex = "0x00";
            idTypeData.value = "0x" + idTypeSelected.ToString("X2");
            comDataList.Add(idTypeData);

            if (isBms) {
                ComDataElement baudrateData = new ComDataElement();
                baudrateData.index = "0x2803";
                baudrateData.subIndex = "0x00";
                baudrateData.value = "0x" + baudrateOfDeviceNode.ToString("X2");
                comDataList.Add(baudrateData);
            }

            // una volta riempito tutto passo ai pdo
            foreach (var pdo in pdoElements)
            {
                string pdoNumberString = (pdo.indexValue);
                uint pdoNumber = UtilityFunctions.HexToUInt(pdoNumberString);
                // se bms solo i pdo da 0x1404 a 0x1407
                if (!(isBms) || 
                    ((pdoNumber >= 0x1404) && (pdoNumber <= 0x1407)))
                {

                    ComDataElement comData = new ComDataElement();
                    comData.index = "0x" + pdo.indexValue;
                    // calcolo id di default (formula)
                    uint id = 0;
                    if (!pdo.enabled)
                    {
                        // Bit 31 set marks the PDO as disabled.
                        id += 0x80000000;
                    }
                    // frameType is shifted to bit 29, so frameType 1 adds 0x20000000.
                    id += (uint)(pdo.frameType * 0x20000000);
                    // se tipo id 2 o 3 uso l'id del pdo, altrimenti uso formula
                    if ((idTypeSelected == 2) || (idTypeSelected == 3))
                    {
                        // With ID types 2 and 3, the stored PDO id is used as it is. Every other
                        // type uses the node-based formula below.
                        id += pdo.id;
                    }
                    else
                    {
                        if (pdoNumberString.Substring(0, 2) == "14")
                        {
                            // Example: index 1401 and node 5 give 0x100 + 0x200 + 5 = 0x305. An
                            // index that starts with neither "14" nor "18" gets only the flag
                            // bits.
                            id += ((pdoNumber - 0x1400) * (0x100) + 0x200 + nodeNumber);
                        }
                        if (pdoNumberString.Substring(0, 2) == "18")
                        {
                            // Example: index 1800 and node 5 give 0x185.
                            id += ((pdoNumber - 0x1800) * (0x100) + 0x180 + nodeNumber);
                        }
                    }
                    // aggiungo subIndex1 (id)
                    comData.subIndex = "0x01";
                    // X4 sets a minimum width, so IDs with flag bits set print as eight digits.
                    comData.value = "0x" + id.ToString("X4");
                    comDataList.Add(comData);
                    //aggiungo subIndex2 (transmission type)
                    comData.subIndex = "0x02";
                    comData.value = "0x" + pdo.transmissionType.ToString("X4");
                    comDataList.Add(comData);
                    // aggiungo subIndex5 (timer)
                    comData.subIndex = "0x05";
                    comData.value = "0x" + pdo.timer.ToString("X4");
                    comDataList.Add(comData);
                    // ora la parte più rognosa, il mapping
                    // cambio index e come subindex metto numero di variabili mappate
                    pdoNumber += 0x200;
                    string indexAttuale = "0x" + pdoNumber.ToString("X4");
                    comData.index = indexAttuale;
                    comData.subIndex = "0x00";
                    // Subindex 0 holds the number of mapped variables and is written before the
                    // entries themselves.
                    comData.value = "0x" + pdo.pdoMappingParams.Count.ToString("X2");
                    comDataList.Add(comData);
                    int i = 1;
                    // aggiungo le variabili di mapping
                    comData.index = indexAttuale;
                    foreach (var mappingParam in pdo.pdoMappingParams)
                    {
                        // The entry is the variable index, then "00", then the size in bits as two
                        // hex digits; ByteSize 2 gives "10". This value has no "0x" prefix.
                        string value = (mappingParam.IndexValue).ToString() 
                            + "00" 
                            + (mappingParam.ByteSize * 8).ToString("X2");
                        // The "0x0" prefix gives the right format only for single-digit
                        // subindices, which holds while there are at most 8 entries.
                        comData.subIndex = "0x0" + i.ToString();
                        comData.value = value;
                        comDataList.Add(comData);
                        i++;
                    }
                    // a quanto pare i primi (i+1) devono essere valorizzati e il resto  va a 0
                    for (int j = i; j <= 8; j++)
                    {
                        comData.subIndex = "0x0" + j.ToString();
                        comData.value = "0x0";
                        comDataList.Add(comData);
                    }

                }
            }
            return 0;
        }


        /// <summary>
        /// Only the COB-ID (subindex 1) is written here, and it always uses the node-number formula
        /// whatever the ID type. Indices that start with neither "14" nor "18" are skipped.
        /// </summary>
        public static List<ComDataElement> BuildCobidsWritingList(
            List<PdoElement> pdoElements,
            uint canNodeNumber)
        {
            List<ComDataElement> comDataList = new List<ComDataElement>();
            foreach (var pdo in pdoElements)
            {
                if (pdo.indexValue.Substring(0, 2) == "14" ||
                            pdo.indexValue.Substring(0, 2) == "18")
                {
                    string pdoNumberString = (pdo.indexValue);
                    uint pdoNumber = UtilityFunctions.HexToUInt(pdoNumberString);

                    ComDataElement comData = new ComDataElement();
                    comData.index = "0x" + pdo.indexValue;
                    comData.subIndex = "0x01";
                    // calcolo id di default (formula)
                    uint id = 0;
                    if (!pdo.enabled)
                    {
                        id += 0x80000000;
                    }
                    id += (uint)(pdo.frameType * 0x20000000);
                    if (pdoNumberString.Substring(0, 2) == "14")
                    {
                        id += ((pdoNumber - 0x1400) * (0x100) + 0x200 + canNodeNumber);
                    }
                    if (pdoNumberString.Substring(0, 2) == "18")
                    {
                        id += ((pdoNumber - 0x1800) * (0x100) + 0x180 + canNodeNumber);
                    }
                    // aggiungo subIndex1 (id)
                    comData.value = "0x" + id.ToString("X4");
                    comDataList.Add(comData);
                }
            }
            return comDataList;
        }


        // aggiorno i dati del nodo con gli elementi andati a buon fine in canwrite
        public static void UpdateInifile(int idNode, List<ComDataElement> comDataList, List<ErrDataType> errDataList)
        {
            DeviceNode node = GlobalFunctions.GetNode(idNode);
            // tolgo dalla lista tutte le variabili che hanno comunicato errori
            foreach (ErrDataType errData in errDataList)
            {
                // Each error removes only the first entry with the same index and subindex.
                ComDataElement failedData = comDataList.Find(x => (x.index == errData.index) &&
                   (x.subIndex == errData.subindex));
                comDataList.Remove(failedData);
            }
            // aggiorno con il valore del dcfData con quello scelto con i pdo
            foreach (var comData in comDataList)
            {
                // recupero pdo associato
                PdoElement singlepdoElement = node.pdoElement.Find(x => (x.indexValue == comData.index.Substring(2)));
                if (singlepdoElement != null)
                {
                    singlepdoElement.modified = false;
                }
                
                // aggiorno il dcfdata cosi se viene fatto save è aggiornato
                // altrimenti si perderebbero i dati dell'operazione appena finita
                string key = (comData.index.Substring(2));
 
                
                // The key takes the last two characters with leading zeros removed, so "0x05"
                // gives "sub5" and "0x00" gives "sub0". With the index, the key reads like
                // "1800sub1". Sub-index 0 of a single object is its plain section ("2A03").
                string subindexTemp = (comData.subIndex.Substring(comData.subIndex.Length - 2)).TrimStart('0');
                if (subindexTemp == string.Empty) { subindexTemp = "0"; }
                if (subindexTemp != "0" || !node.dcfData.Sections.ContainsSection(key))
                    key += ("sub" + subindexTemp);
                // aggiorno il dizionario
                node.dcfData[key]["ParameterValue"] = comData.value;
            }
        }

    }
}
