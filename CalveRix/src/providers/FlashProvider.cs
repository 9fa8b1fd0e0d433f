/*
 * Drives a CAN bootloader flash through the native BootLoaderDLL library. SetBootLoadingMode
 * connects the dongle on a port, detects the node and baud rate, and holds that node in bootloader
 * mode. It writes the detected node back to canNode, and StartFlashingDevice then takes that node
 * to program a file without connecting itself. DisconnectDongle closes the session afterwards.
 * Each method returns 0 on success, or -1 with errorMsg set to the native error and sub-error
 * joined by " - ", and the first two also disconnect before returning -1.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CalveRix.providers
{
    internal static class FlashProvider
    {
        /// <summary>
        /// Native entry points use cdecl with ANSI strings; each StringBuilder argument is
        /// marshaled as a writable buffer that the library can fill.
        /// </summary>
        [DllImport("BootLoaderDLL.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Flash_Via_CAN_Connect_Dongle(string portName, StringBuilder CalVersion, StringBuilder ErrorMsg, StringBuilder subErrorMsg);

        [DllImport("BootLoaderDLL.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Flash_Via_CAN_AutoBaudRateDetection(byte Second, byte SelectedNode, bool HardFlash, StringBuilder FeedBackNodeNumber, StringBuilder FeedBackBaudRate, StringBuilder ErrorMsg, StringBuilder subErrorMsg);

        [DllImport("BootLoaderDLL.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Flash_Via_CAN_StayInBootLoadMode(byte SelectedNode, StringBuilder BLversion, StringBuilder BLID, StringBuilder ErrorMsg, StringBuilder subErrorMsg);

        [DllImport("BootLoaderDLL.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Flash_Via_CAN_Program_File(string FilePath, byte SelectedNode, byte CANTYPE, StringBuilder ErrorMsg, StringBuilder SubErrorMsg, StringBuilder HexInfor);

        [DllImport("BootLoaderDLL.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Flash_Via_CAN_Disconnect_Dongle(string portName, byte closingPCInterface, StringBuilder ErrorMsg, StringBuilder subErrorMsg);

        const string debugPath = "";

        public static int SetBootLoadingMode(string portName, ref string canNode, bool hardFlash, ref int bitrate, ref string errorMsg)
        {
            int result = 0;
            byte MiliSecondInByteType = 30;

            // Every buffer gets a capacity of 50000 characters so the native side has room to
            // write into it; the two error buffers are shared by all three native steps below.
            StringBuilder calVersion = new StringBuilder(50000);
            StringBuilder feedBackErrorMsg = new StringBuilder(50000);
            StringBuilder feedBackSubErrorMsg = new StringBuilder(50000);

            StringBuilder FeedBackNodeNumber = new StringBuilder(50000);
            StringBuilder feedBackBaudRate = new StringBuilder(50000);

            StringBuilder BLversion = new StringBuilder(50000);
            StringBuilder BLID = new StringBuilder(50000);

            // Runs before the native connect, so ComProvider's handling of the same port comes
            // first.
            ComProvider.DisconnectDongle(portName, false);

            // The port name is turned into a device path by the "//./" prefix, so "COM3" becomes
            // "//./COM3".
            result = FlashProvider.Flash_Via_CAN_Connect_Dongle("//./" + portName, calVersion, feedBackErrorMsg, feedBackSubErrorMsg);
            if (result != 0)
            {
                // Concatenation calls ToString on both buffers, so errors "A" and "B" give "A -
                // B".
                errorMsg = feedBackErrorMsg + " - " + feedBackSubErrorMsg;
                FlashProvider.Flash_Via_CAN_Disconnect_Dongle("//./" + portName, 1, feedBackErrorMsg, feedBackSubErrorMsg);
                return -1;
            }

            
            // canNode must parse as a byte (0 to 255), otherwise byte.Parse throws before the
            // native call and no disconnect is made.
            result = FlashProvider.Flash_Via_CAN_AutoBaudRateDetection(MiliSecondInByteType, byte.Parse(canNode), hardFlash, FeedBackNodeNumber, feedBackBaudRate, feedBackErrorMsg, feedBackSubErrorMsg);
            if (result != 0)
            {
                errorMsg = feedBackErrorMsg + " - " + feedBackSubErrorMsg;
                FlashProvider.Flash_Via_CAN_Disconnect_Dongle("//./" + portName, 1, feedBackErrorMsg, feedBackSubErrorMsg);
                return -1;
            }

            // Only the first comma-separated field of the detected node is kept, so "5,6" gives
            // "5", which also replaces the caller's canNode.
            canNode = FeedBackNodeNumber.ToString().Split(',')[0];
            // If the baud-rate text does not parse, TryParse leaves bitrate at 0 and the method
            // still goes on.
            int.TryParse(feedBackBaudRate.ToString(), out bitrate);

            // Uses the detected node from above, not the value the caller passed in.
            result = FlashProvider.Flash_Via_CAN_StayInBootLoadMode(byte.Parse(canNode), BLversion, BLID, feedBackErrorMsg, feedBackSubErrorMsg);
            if (result != 0)
            {
                errorMsg = feedBackErrorMsg + " - " + feedBackSubErrorMsg;
                FlashProvider.Flash_Via_CAN_Disconnect_Dongle("//./" + portName, 1, feedBackErrorMsg, feedBackSubErrorMsg);
                return -1;
            }

            // On success the dongle stays connected for StartFlashingDevice and the later
            // DisconnectDongle.
            return 0;
        }

        public static int StartFlashingDevice(string portName, string filePath, string canNode, ref string errorMsg)
        {
            int result = 0;

            StringBuilder flashFeedBackErrorMsg = new StringBuilder(50000);
            StringBuilder flashFeedBackSubErrorMsg = new StringBuilder(50000);
            StringBuilder flashFeedbackHexInfo = new StringBuilder(50000);

            // Programs filePath to canNode over the session left open by SetBootLoadingMode;
            // canNode must again parse as a byte.
            result = FlashProvider.Flash_Via_CAN_Program_File(filePath, byte.Parse(canNode), 0, flashFeedBackErrorMsg, flashFeedBackSubErrorMsg, flashFeedbackHexInfo);
            if (result != 0)
            {
                errorMsg = flashFeedBackErrorMsg + " - " + flashFeedBackSubErrorMsg;
                FlashProvider.Flash_Via_CAN_Disconnect_Dongle("//./" + portName, 1, flashFeedBackErrorMsg, flashFeedBackSubErrorMsg);
                return -1;
            }

            return 0;
        }

        public static int DisconnectDongle(string portName, ref string errorMsg)
        {
            int result = 0;

            StringBuilder finalFeedBackErrorMsg = new StringBuilder(50000);
            StringBuilder finalFeedBackSubErrorMsg = new StringBuilder(50000);

            // Passes 1 as closingPCInterface, the same value the failure paths above use.
            result = FlashProvider.Flash_Via_CAN_Disconnect_Dongle("//./" + portName, 1, finalFeedBackErrorMsg, finalFeedBackSubErrorMsg);
            if (result != 0)
            {
                errorMsg = finalFeedBackErrorMsg + " - " + finalFeedBackSubErrorMsg;
                return -1;
            }

            return 0;
        }
    }
}
