using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// The native imager library's entry points. Every struct is passed by reference with its
    /// structSize set, so one entry point takes several struct types through overloads.
    /// </summary>
    internal static class DecodeDefs
    {
        /// <summary>
        /// The one native library; Mono maps the name to the shared object through the assembly's
        /// dllmap.
        /// </summary>
        internal const string IMAGER_DLL = "JalrivoImager.dll";

        #region Connection

        /// <summary>
        /// Both overloads reach the same entry point. The IntPtr form lets a caller pass
        /// IntPtr.Zero when there is no serial port configuration.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpConnect")]
        internal static extern ImagerResult hhpConnect(ref eCommPort port, IntPtr hWnd, IntPtr portCfg);

        /// <summary>
        /// port is passed by reference, so the native call can write into the caller's variable.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpConnect")]
        internal static extern ImagerResult hhpConnect(ref eCommPort port, IntPtr hWnd, ref SerialPortConfigStruct portCfg);

        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpDisconnect();

        /// <summary>
        /// The enumeration struct carries its own structSize, like every struct passed here.
        /// </summary>
        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult jalrivoEnumerateImagers(ref ImagerEnumerationStruct enumStruct);

        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult jalrivoGetSdkTimeouts(ref SdkTimeoutsStruct timeouts);

        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult jalrivoSetSdkTimeouts(ref SdkTimeoutsStruct timeouts);

        #endregion

        #region Capture

        // A NoWait call passes bWait false and no result struct; the result then arrives through
        // the event message and hhpGetAsyncResult.
        [DllImport(IMAGER_DLL, EntryPoint = "hhpCaptureBarcode")]
        internal static extern ImagerResult hhpCaptureBarcode(ref DecodeMessageStruct decodeMsg, int nTimeout, bool bWait);

        /// <summary>
        /// This is the same entry point as above. The pointer form exists so IntPtr.Zero can stand
        /// in for the decode message.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpCaptureBarcode")]
        internal static extern ImagerResult hhpCaptureBarcode(IntPtr decodeMsg, int nTimeout, bool bWait);

        /// <summary>
        /// The image-quality, decode and image structs are filled together by one call.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpCaptureIntelligentImage")]
        internal static extern ImagerResult hhpCaptureIntelligentImage(ref IQImageDataStruct iqData, ref DecodeMessageStruct decodeMsg,
                                                                       ref ImageDataStruct imgData, int nTimeout, bool bWait);

        /// <summary>
        /// Only the image-quality struct stays by reference here. The decode and image arguments
        /// can be passed as IntPtr.Zero.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpCaptureIntelligentImage")]
        internal static extern ImagerResult hhpCaptureIntelligentImage(ref IQImageDataStruct iqData, IntPtr decodeMsg,
                                                                       IntPtr imgData, int nTimeout, bool bWait);

        /// <summary>
        /// bool parameters marshal by default as 4-byte Win32 BOOL values, in this and every other
        /// import.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpCaptureImage")]
        internal static extern ImagerResult hhpCaptureImage(ref ImageAcquisitionStruct imgAcqu, ref ImageTransferStruct imgTrans,
                                                            ref ImageDataStruct imgData, bool bWait);

        /// <summary>
        /// This pointer overload allows IntPtr.Zero for the image data, for example on a NoWait
        /// call.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpCaptureImage")]
        internal static extern ImagerResult hhpCaptureImage(ref ImageAcquisitionStruct imgAcqu, ref ImageTransferStruct imgTrans,
                                                            IntPtr imgData, bool bWait);

        /// <summary>
        /// The transfer struct selects how the last image is sent, and the result lands in the
        /// image data struct.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpRetrieveLastImage")]
        internal static extern ImagerResult hhpRetrieveLastImage(ref ImageTransferStruct imgTrans, ref ImageDataStruct imgData, bool bWait);

        /// <summary>
        /// This is the same entry point with a pointer in place of the image data struct.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpRetrieveLastImage")]
        internal static extern ImagerResult hhpRetrieveLastImage(ref ImageTransferStruct imgTrans, IntPtr imgData, bool bWait);

        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpCancelIO();

        /// <summary>
        /// All four overloads call hhpGetAsyncResult. The caller picks the overload whose struct
        /// fits the event it expects.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpGetAsyncResult")]
        internal static extern ImagerResult hhpGetAsyncResult(ref EventType evType, ref DecodeMessageStruct decodeMsg);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpGetAsyncResult")]
        internal static extern ImagerResult hhpGetAsyncResult(ref EventType evType, ref ImageDataStruct imgData);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpGetAsyncResult")]
        internal static extern ImagerResult hhpGetAsyncResult(ref EventType evType, ref TextMessageStruct textMsg);

        /// <summary>
        /// The trigger state comes back through CBool rather than bool.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpGetAsyncResult")]
        internal static extern ImagerResult hhpGetAsyncResult(ref EventType evType, ref CBool bTrigger);

        #endregion

        #region Commands

        /// <summary>
        /// Both action overloads share one entry point. The second argument differs only in its
        /// enum type.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpSendActionCommand")]
        internal static extern ImagerResult hhpSendActionCommand(ActionType action, BeepMode mode);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpSendActionCommand")]
        internal static extern ImagerResult hhpSendActionCommand(ActionType action, EnableState state);

        /// <summary>
        /// nReplyLen holds the reply buffer's size on the way in and the bytes filled on the way
        /// out.
        /// </summary>
        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpSendCommand(byte[] message, int nLength, bool bSendRaw, byte[] reply, ref int nReplyLen);

        /// <summary>
        /// The file name is marshalled as an ANSI string, so the path is converted to the system's
        /// single-byte code page.
        /// </summary>
        [DllImport(IMAGER_DLL, CharSet = CharSet.Ansi)]
        internal static extern ImagerResult hhpUpgradeFirmware(string strFileName);

        [DllImport(IMAGER_DLL, CharSet = CharSet.Ansi)]
        internal static extern ImagerResult hhpUpgradeBootCode(string strFileName);

        /// <summary>
        /// nMaxLength tells the native side the buffer size, so it must not be larger than
        /// message.Length.
        /// </summary>
        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpGetErrorMessage(ImagerResult nResult, byte[] message, int nMaxLength);

        #endregion

        #region Configuration

        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpReadEngineInfo(ref EngineInfoStruct engInfo);

        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpReadImagerCapabilities(ref ImagerCapsStruct imgrCaps);

        /// <summary>
        /// This resets one configuration item, such as CI_SEQUENCE, rather than the whole device.
        /// </summary>
        [DllImport(IMAGER_DLL)]
        internal static extern ImagerResult hhpSetConfigItemToDefaults(ConfigItem item, bool bWriteToFlash);

        /// <summary>
        /// Each configuration struct gets its own overload of one entry point. The item and struct
        /// type go together, for example CI_SEQUENCE with SequenceModeStruct.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpReadConfigItem")]
        internal static extern ImagerResult hhpReadConfigItem(SetupType setupType, ConfigItem item, ref SerialPortConfigStruct cfg);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpReadConfigItem")]
        internal static extern ImagerResult hhpReadConfigItem(SetupType setupType, ConfigItem item, ref SequenceModeStruct cfg);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpReadConfigItem")]
        internal static extern ImagerResult hhpReadConfigItem(SetupType setupType, ConfigItem item, ref BeeperConfigStruct cfg);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpReadConfigItem")]
        internal static extern ImagerResult hhpReadConfigItem(SetupType setupType, ConfigItem item, ref SymFlagsRangeStruct cfg);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpReadConfigItem")]
        internal static extern ImagerResult hhpReadConfigItem(SetupType setupType, ConfigItem item, ref SymFlagsOnlyStruct cfg);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpReadConfigItem")]
        internal static extern ImagerResult hhpReadConfigItem(SetupType setupType, ConfigItem item, ref SymCodeOCRStruct cfg);

        /// <summary>
        /// Writes take no setup type. bWriteToFlash is passed through unchanged to the native side.
        /// </summary>
        [DllImport(IMAGER_DLL, EntryPoint = "hhpWriteConfigItem")]
        internal static extern ImagerResult hhpWriteConfigItem(ConfigItem item, ref SerialPortConfigStruct cfg, bool bWriteToFlash);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpWriteConfigItem")]
        internal static extern ImagerResult hhpWriteConfigItem(ConfigItem item, ref SequenceModeStruct cfg, bool bWriteToFlash);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpWriteConfigItem")]
        internal static extern ImagerResult hhpWriteConfigItem(ConfigItem item, ref BeeperConfigStruct cfg, bool bWriteToFlash);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpWriteConfigItem")]
        internal static extern ImagerResult hhpWriteConfigItem(ConfigItem item, ref SymFlagsRangeStruct cfg, bool bWriteToFlash);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpWriteConfigItem")]
        internal static extern ImagerResult hhpWriteConfigItem(ConfigItem item, ref SymFlagsOnlyStruct cfg, bool bWriteToFlash);

        [DllImport(IMAGER_DLL, EntryPoint = "hhpWriteConfigItem")]
        internal static extern ImagerResult hhpWriteConfigItem(ConfigItem item, ref SymCodeOCRStruct cfg, bool bWriteToFlash);

        #endregion
    }
}
