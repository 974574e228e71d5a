/*
 * Defines the EventArgs types that carry imager results to applications, plus a hidden Control
 * whose window receives the imager's messages. WndProc dispatches on the message id. Hot-key,
 * progress and flashing messages become events directly from wParam and lParam. For the event
 * message, wParam names an event type whose data is fetched with hhpGetAsyncResult and raised
 * through the matching static event. The events, the shared image struct, the mutex and the
 * instance counter are static and shared by every instance. The first instance sets them up, and
 * the last one disposed frees the image buffer.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using Honeywell.WinForms.JALRIVO.LowLevel;
using Honeywell.WinForms.JALRIVO.Utility;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    // Event Arguments
    [CLSCompliant(true)]
    public class DataEvent : EventArgs
    {
        // FIELDS
        internal ImagerResult m_nResult;
        internal EventType m_eventType;

        /// <summary>
        /// Carries only a result code and an event type, with no payload.
        /// </summary>
        public DataEvent(ImagerResult nResult, EventType evType)
        {
            m_nResult = nResult;
            m_eventType = evType;
        }

        public ImagerResult nResult {
            get { return m_nResult; }
        }

        public EventType EventType {
            get { return m_eventType; }
        }
    }

    /// <summary>
    /// Used for both ET_BARCODE and ET_IQ_BARCODE, and EventType tells which. WndProc passes
    /// BarcodeData whatever the result code, so check nResult before trusting the data.
    /// </summary>
    [CLSCompliant(true)]
    public class CBarcodeEvent : EventArgs
    {
        // FIELDS
        internal DecodeData m_barcodeData;
        internal ImagerResult m_nResult;
        internal EventType m_eventType;

        public CBarcodeEvent(ImagerResult nResult, EventType evType, DecodeData barcodeData)
        {
            m_barcodeData = barcodeData;
            m_nResult = nResult;
            m_eventType = evType;
        }

        public DecodeData BarcodeData {
            get { return m_barcodeData; }
        }

        public ImagerResult nResult {
            get { return m_nResult; }
        }

        public EventType EventType {
            get { return m_eventType; }
        }
    }

    /// <summary>
    /// Has no EventType; WndProc builds it only for ET_TEXT_MSG.
    /// </summary>
    [CLSCompliant(true)]
    public class CTextEvent : EventArgs
    {
        // FIELDS
        internal TextMessage m_textMsg;
        internal ImagerResult m_nResult;

        public CTextEvent(ImagerResult nResult, TextMessage textMsg)
        {
            m_textMsg = textMsg;
            m_nResult = nResult;
        }

        public TextMessage Text {
            get { return m_textMsg; }
        }

        public ImagerResult nResult {
            get { return m_nResult; }
        }
    }

    /// <summary>
    /// WndProc copies the native image into Image only when nResult is RESULT_SUCCESS. Otherwise
    /// Image is a freshly constructed ImageData.
    /// </summary>
    [CLSCompliant(true)]
    public class CImageEvent : EventArgs
    {
        // FIELDS
        internal ImageData m_image;
        internal ImagerResult m_nResult;
        internal EventType m_eventType;

        public CImageEvent(ImagerResult nResult, EventType evType, ImageData image)
        {
            m_image = image;
            m_nResult = nResult;
            m_eventType = evType;
        }

        public ImageData Image {
            get { return m_image; }
        }

        public ImagerResult nResult {
            get { return m_nResult; }
        }

        public EventType EventType {
            get { return m_eventType; }
        }
    }

    /// <summary>
    /// TriggerPull is true when the native trigger flag fetched in WndProc is greater than zero.
    /// </summary>
    [CLSCompliant(true)]
    public class CTriggerEvent : EventArgs
    {
        // FIELDS
        internal bool m_bTrigger;
        internal ImagerResult m_nResult;
        internal EventType m_eventType;

        public CTriggerEvent(ImagerResult nResult, EventType eventType, bool bActive)
        {
            m_bTrigger = bActive;
            m_nResult = nResult;
            m_eventType = eventType;
        }

        public bool TriggerPull {
            get { return m_bTrigger; }
        }

        public ImagerResult nResult {
            get { return m_nResult; }
        }

        public EventType EventType {
            get { return m_eventType; }
        }
    }



    [CLSCompliant(true)]
    public class CTransferProgress : EventArgs
    {
        // FIELDS
        internal int m_nBytesSoFar;
        internal int m_nBytesToTransfer;

        /// <summary>
        /// A total of 1 or less marks the size as unknown. Both counts become -1, and
        /// PercentComplete then returns -1.
        /// </summary>
        public CTransferProgress(int nBytesSoFar, int nTotalToTransfer)
        {
            if (nTotalToTransfer <= 1)
            {
                m_nBytesSoFar = m_nBytesToTransfer = -1;
                return;
            }

            m_nBytesSoFar = nBytesSoFar;
            m_nBytesToTransfer = nTotalToTransfer;
        }

        public int BytesReceived {
            get { return m_nBytesSoFar; }
        }

        public int TotalBytesToTransfer {
            get { return m_nBytesToTransfer; }
        }

        public int PercentComplete {
            get {
                // Rounds to the nearest percent. For example, 1 of 3 bytes gives 33.33 + 0.5,
                // which is 33, and 2 of 3 gives 66.67 + 0.5, which is 67.
                return (m_nBytesToTransfer > 0) ?
                    (int)((100.0 * m_nBytesSoFar / m_nBytesToTransfer) + 0.5) : -1;
            }
        }

    }

    [CLSCompliant(true)]
    public class CFlashingEvent : EventArgs
    {
        // FIELDS
        internal bool m_bEnabled;
        internal bool m_bVisible;
        internal bool m_bIsBootCode;

        /// <summary>
        /// An lParam of 2 or less, including negatives, is decoded: lParam above 0 sets visible,
        /// wParam above 0 sets enabled, and wParam 2 marks boot code. For example, wParam 2 and
        /// lParam 1 give visible, enabled and boot code. Any lParam above 2 gives not visible,
        /// enabled and not boot code.
        /// </summary>
        public CFlashingEvent(int wParam, int lParam)
        {
            if (lParam <= 2)
            {
                m_bVisible = (lParam > 0);
                m_bEnabled = (wParam > 0);
                m_bIsBootCode = (wParam == 2);
            }
            else {
                m_bVisible = false;
                m_bEnabled = true;
            }
        } // CFlashingEvent()

        public bool IsFlashing {
            get { return m_bVisible; }
        }

        public bool ToggleStateOn {
            get { return m_bEnabled; }
        }

        public bool FlashingBootCode {
            get { return m_bIsBootCode; }
        }
    }

    [CLSCompliant(true)]
    public class CHotKey : EventArgs
    {
        int m_nHotKey;

        /// <summary>
        /// WndProc passes the high 16 bits of lParam, which for WM_HOTKEY is the virtual-key code.
        /// </summary>
        public CHotKey(int nHotKey)
        {
            m_nHotKey = nHotKey;
        }

        public int HotKey {
            get { return m_nHotKey; }
        }
    }


    /// <summary>
    /// Hidden from the designer and from editor browsing. It exists to receive messages through its
    /// window handle and turn them into the static events below.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignTimeVisible(false)]
    class ImagerMessageWindow : Control
    {
        // Win 7/XP
        public const int WM_KEYUP = 0x0101;

        #region Internal Variables and Constants

        /// <summary>
        /// All these ids lie in the WM_USER to 0x7FFF range used for private window messages.
        /// </summary>
        const int WM_HHP_EVENT_HWND_MSG = 0x3CC6;       // MSG Id constants - Keep value
        const int WM_HHP_PROGRESS_HWND_MSG = 0x3CC7;
        const int WM_HHP_IMAGER_FLASHING = 0x3CC8;
        const int WM_HHP_POWER_EVENT = 0x3CC9;
        const int WM_HHP_SEQ_BARCODE_READ = 0x3CCA;
        const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// When false, WndProc drops progress messages. It then also skips recording the total that
        /// the image-complete progress event reports.
        /// </summary>
        internal static bool bSendProgress = true;
        /// <summary>
        /// Flashing messages are turned into events only while this is true, and are otherwise
        /// ignored.
        /// </summary>
        internal static bool bCodeDownloadInProgress = false;

        /// <summary>
        /// Counts live instances. The constructor and Dispose use it so that shared setup happens
        /// on the first instance and cleanup on the last.
        /// </summary>
        static int nInstanceCount = 0;

        /// <summary>
        /// A named mutex, so any code that opens the same name shares it. Image events hold it
        /// while they fill and copy imgStruct.
        /// </summary>
        static Mutex m_inCallMutex = null;     // prevents multi-thread problems

        /// <summary>
        /// One native image buffer shared by all instances. Each image event refills it under the
        /// mutex and then copies it into a new ImageData.
        /// </summary>
        internal static ImageDataStruct imgStruct;
        /// <summary>
        /// An image event waits this long for the mutex and then throws. WndProc swallows that
        /// exception, so the image is dropped and no image event is raised.
        /// </summary>
        const int MutexWaitTime = 2500; //ms
        #endregion

        #region Delgates and Events

        /// <summary>
        /// The events are static, so a handler added once hears messages arriving at any instance's
        /// window.
        /// </summary>
        public delegate void BarcodeEventHandler(Object theImager, CBarcodeEvent barcodeEvent);
        public static event BarcodeEventHandler barcodeEvent;

        public delegate void IntelBarcodeEventHandler(Object theImager, CBarcodeEvent barcodeEvent);
        public static event IntelBarcodeEventHandler intelBarcodeEvent;

        public delegate void ImageEventHandler(Object theImager, CImageEvent imageEvent);
        public static event ImageEventHandler imageEvent;

        public delegate void IntelImageEventHandler(Object theImager, CImageEvent imageEvent);
        public static event IntelImageEventHandler intelImageEvent;

        public delegate void TextEventHandler(Object theImager, CTextEvent textEvent);
        public static event TextEventHandler textEvent;

        public delegate void TriggerEventHandler(Object theImager, CTriggerEvent triggerEvent);
        public static event TriggerEventHandler triggerEvent;

        public delegate void TransferProgressEventHandler(Object theImager, CTransferProgress transferProg);
        public static event TransferProgressEventHandler progressEvent;

        public delegate void FlashingEventHandler(Object theImager, CFlashingEvent transferProg);
        public static event FlashingEventHandler flashingEvent;

        public delegate void HotKeyEventHandler(Object theImager, CHotKey hotKey);
        public static event HotKeyEventHandler hotKeyEvent;

        #endregion

        #region HotKey Implementation
        /// <summary>
        /// Last total reported by a progress message. The image-complete event reports it as both
        /// bytes done and total, then clears it. Unlike the events, this is per instance.
        /// </summary>
        int m_nBytesToTransfer = 0;

        // HOTKEY METHODS
        static internal bool AddHotKeyEvent(IntPtr hWnd, int nKeyCode, int KeyMods)
        {
            // Returns true only on NO_ERROR. A key that is already registered throws an
            // ImagerException, and any other error returns false without throwing.
            bool bRegistered = false;
            UtilMethods.HotkeyID theKeyID = KeyCodeToKeyID(nKeyCode);

            Win32Errors eRegError;
            eRegError = UtilMethods.RegisterHotKeyWinError(hWnd, theKeyID, (UtilMethods.HotkeyMod)KeyMods, nKeyCode);

            // no error is what we want to see...
            if (eRegError == Win32Errors.NO_ERROR)
            {
                bRegistered = true;
            }
            // otherwise check if it exists on another process
            else if (eRegError == Win32Errors.ERROR_HOTKEY_ALREADY_REGISTERED)
            {
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "HotKey Already Registered");
            }
            else {
                // ... other wildcard is unknown... continue anyway.
            }

            return bRegistered;
        }

        /// <summary>
        /// Maps the key code exactly as AddHotKeyEvent does, so the ID matches the one that was
        /// registered.
        /// </summary>
        static internal bool RemoveHotKeyEvent(IntPtr hWnd, int nKeyCode)
        {
            // UnregisterHotKeys...
            UtilMethods.HotkeyID theKeyID = KeyCodeToKeyID(nKeyCode);
            return UtilMethods.UnregisterHotKey(hWnd, theKeyID);
        }

        static UtilMethods.HotkeyID KeyCodeToKeyID(int nKeyCode)
        {
            // Any key code not listed below falls back to RIGHT_FRM_KEY, so two different unlisted
            // keys end up with the same ID.
            UtilMethods.HotkeyID keyID = UtilMethods.HotkeyID.RIGHT_FRM_KEY;

            switch ((TriggerKeys)nKeyCode)
            {
                case TriggerKeys.TK_ENTER:
                    keyID = UtilMethods.HotkeyID.ONSCAN_KEY_1;
                    break;
                case TriggerKeys.TK_ESCAPE:
                    keyID = UtilMethods.HotkeyID.ESCAPE_TYPE_KEY;
                    break;
                case TriggerKeys.TK_UP:
                    keyID = UtilMethods.HotkeyID.UP_DIR_KEY;
                    break;
                case TriggerKeys.TK_DOWN:
                    keyID = UtilMethods.HotkeyID.DOWN_DIR_KEY;
                    break;
                case TriggerKeys.TK_LEFT:
                    keyID = UtilMethods.HotkeyID.LEFT_DIR_KEY;
                    break;
                case TriggerKeys.TK_RIGHT:
                    keyID = UtilMethods.HotkeyID.RIGHT_DIR_KEY;
                    break;
                case TriggerKeys.TK_SPACE:
                    keyID = UtilMethods.HotkeyID.SPACE_KEY;
                    break;
                case TriggerKeys.TK_F1:
                    keyID = UtilMethods.HotkeyID.FUNCION_1_KEY;
                    break;
                case TriggerKeys.TK_F2:
                    keyID = UtilMethods.HotkeyID.FUNCION_2_KEY;
                    break;
                case TriggerKeys.TK_F3:
                    keyID = UtilMethods.HotkeyID.FUNCION_3_KEY;
                    break;
                case TriggerKeys.TK_F4:
                    keyID = UtilMethods.HotkeyID.FUNCION_4_KEY;
                    break;
                case TriggerKeys.TK_F5:
                    keyID = UtilMethods.HotkeyID.FUNCION_5_KEY;
                    break;
                case TriggerKeys.TK_F6:
                    keyID = UtilMethods.HotkeyID.FUNCION_6_KEY;
                    break;
                case TriggerKeys.TK_F7:
                    keyID = UtilMethods.HotkeyID.FUNCION_7_KEY;
                    break;
                case TriggerKeys.TK_F8:
                    keyID = UtilMethods.HotkeyID.FUNCION_8_KEY;
                    break;
                case TriggerKeys.TK_F9:
                    keyID = UtilMethods.HotkeyID.FUNCION_9_KEY;
                    break;
                case TriggerKeys.TK_F10:
                    keyID = UtilMethods.HotkeyID.FUNCION_10_KEY;
                    break;
                case TriggerKeys.TK_F11:
                    keyID = UtilMethods.HotkeyID.FUNCION_11_KEY;
                    break;
                case TriggerKeys.TK_F12:
                    keyID = UtilMethods.HotkeyID.FUNCION_12_KEY;
                    break;
                default:
                    break;
            }

            return keyID;
        }

        #endregion // HotKey Implementation

        public ImagerMessageWindow()
        {
            // Only the first instance creates the image struct and the mutex, and later instances
            // reuse them. If every instance has been disposed, the count is back to 0 and the next
            // instance repeats this setup.
            if (nInstanceCount++ == 0)
            {
                // setup image structs
                imgStruct = new ImageDataStruct(0, 0);

                // create inCall mutex
                m_inCallMutex = new Mutex(false, "ImagerMessageWindowMutex");
            }
        }

        /// <summary>
        /// The last instance disposed frees the native image buffer, and any exception from the
        /// free is ignored. Every instance decrements the count, even when the base Dispose is
        /// skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // let go... free unmanaged buffer
            if (--nInstanceCount <= 0)
            {
                try {
                    Alloc.sysLocalFree(imgStruct.m_bufferPtr);

                } catch (Exception)
                { }
            }

            // While another instance is connected the imager may still post to this window for it,
            // so the handle is destroyed only once none is; then no late message is handled.
            if (ImagerSdk.nConnectCount == 0)
                base.Dispose(disposing);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reading Handle creates the window if it does not exist yet, as Control does.
        /// </summary>
        public IntPtr GetWndHandle()
        {
            return this.Handle;
        }

        /// <summary>
        /// Every exception is swallowed, including a mutex timeout and exceptions thrown by event
        /// handlers. When that happens, base.WndProc is not called for that message.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            try {
                switch (msg.Msg) {
                    case WM_HOTKEY:
                        if (hotKeyEvent != null)
                            hotKeyEvent(this, new CHotKey(((int)msg.LParam) >> 16));
                        break;

                    case WM_HHP_EVENT_HWND_MSG:
                        {
                            // wParam holds the event type. hhpGetAsyncResult takes evType by
                            // reference and may change it, so the event raised follows the
                            // returned type, not the posted one.
                            EventType evType = (EventType)((int)msg.WParam);

                            switch (evType) {
                                case EventType.ET_BARCODE:
                                case EventType.ET_IQ_BARCODE: {
                                        DecodeData barcodeData = new DecodeData();
                                        // The data is fetched straight into the new object's raw
                                        // struct and passed on whatever the result.
                                        ImagerResult res = DecodeDefs.hhpGetAsyncResult(ref evType, ref barcodeData.m_raw);

                                        // denote event type
                                        if (evType == EventType.ET_BARCODE) {
                                            // barcode event
                                            if (barcodeEvent != null)
                                                barcodeEvent(this, new CBarcodeEvent(res, evType, barcodeData));
                                        }
                                        else if (evType == EventType.ET_IQ_BARCODE) {
                                            // intel barcode 
                                            if (intelBarcodeEvent != null)
                                                intelBarcodeEvent(this, new CBarcodeEvent(res, evType, barcodeData));
                                        }
                                    }
                                    break;

                                case EventType.ET_IMAGE:
                                case EventType.ET_IQ_IMAGE: {
                                        //try to get m_inCallMutex...
                                        if (!m_inCallMutex.WaitOne(MutexWaitTime, false))
                                        {
                                            //exception!!!
                                            throw new ImagerException(ImagerResult.RESULT_ERR_INTERNAL_ERROR, "TimeOut Waiting For bInCall Flag");
                                        }

                                        ImagerResult res;
                                        ImageData tmpImgData = new ImageData();
                                        try {
                                            // Set before every fetch because imgStruct is shared
                                            // and keeps its values between calls.
                                            imgStruct.m_format = ImageData.FileFormat.FF_RAW_GRAY;

                                            res = DecodeDefs.hhpGetAsyncResult(ref evType, ref imgStruct);

                                            // send "transfer complete" if no error
                                            if (progressEvent != null && res == ImagerResult.RESULT_SUCCESS) {
                                                // incremental progress
                                                progressEvent(this, new CTransferProgress(m_nBytesToTransfer, m_nBytesToTransfer));
                                                m_nBytesToTransfer = 0;
                                            }

                                            if (res == ImagerResult.RESULT_SUCCESS) {
                                                // The copy must happen before the mutex is released,
                                                // because another image event may refill imgStruct
                                                // right after.
                                                tmpImgData.SetFromImageStruct(imgStruct);
                                            }
                                        }
                                        finally {
                                            // Let go of mutex...
                                            m_inCallMutex.ReleaseMutex();
                                        }


                                        // denote event type
                                        if (evType == EventType.ET_IMAGE) {
                                            // regular event
                                            if (imageEvent != null)
                                                imageEvent(this, new CImageEvent(res, evType, tmpImgData));
                                        }
                                        else if (evType == EventType.ET_IQ_IMAGE) {
                                            // intel event
                                            if (intelImageEvent != null)
                                                intelImageEvent(this, new CImageEvent(res, evType, tmpImgData));
                                        }
                                    }
                                    break;

                                case EventType.ET_TEXT_MSG: {
                                        // construct TextMessage Object
                                        TextMessage tMsgObj = new TextMessage();

                                        // async serviced in another thread... (RSVP cmd is handled, the rest are queued)
                                        ImagerResult res = DecodeDefs.hhpGetAsyncResult(ref evType, ref tMsgObj.m_textStruct);

                                        if (textEvent != null)
                                            textEvent(this, new CTextEvent(res, tMsgObj));
                                    }

                                    break;

                                case EventType.ET_TRIGGER: {
                                        // trigger state
                                        CBool bTrigger = CBool.False;

                                        // async serviced in another thread..
                                        ImagerResult res = DecodeDefs.hhpGetAsyncResult(ref evType, ref bTrigger);

                                        if (triggerEvent != null)
                                            triggerEvent(this, new CTriggerEvent(res, evType, ((int)bTrigger > 0)));
                                    }
                                    break;

                                default:
                                    // UNKNOWN Event ID
                                    break;
                            }

                            break;  // case WM_HHP_EVENT_HWND_MSG:
                        }

                    case WM_HHP_PROGRESS_HWND_MSG:
                        if (progressEvent != null && bSendProgress) {
                            // lParam is the total and wParam the bytes so far. The total is saved
                            // for the completion event raised with the image.
                            m_nBytesToTransfer = (int)msg.LParam;
                            progressEvent(this, new CTransferProgress((int)msg.WParam, (int)msg.LParam));
                        }
                        break;

                    case WM_HHP_IMAGER_FLASHING:
                        // Flashing messages outside a code download are dropped.
                        if (bCodeDownloadInProgress) {
                            if (flashingEvent != null)
                                flashingEvent(this, new CFlashingEvent((int)msg.WParam, (int)msg.LParam));
                        }
                        break;
                }

                // let base class also handle events (i.e. quit...)
                base.WndProc(ref msg);

            } catch (Exception) {
                // swallow
            }
        }

    }

}
