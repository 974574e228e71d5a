/*
 * Puts an imager SDK object behind a WinForms TextBox. Decoded barcodes, intelligent-imaging
 * results and text messages from the device are shown in the box, raised as DataEvent and, in
 * virtual key mode, posted as characters to another window. A capture starts in one of three ways:
 * from the public Capture methods (blocking or NoWait), from a trigger key caught in
 * PreProcessMessage, or from a local hot key registered with the SDK. NoWait results come back
 * through the private SDK event handlers. The bScanActive flag refuses a second Capture call or
 * trigger press while one is running, and keyDown and bHotKeyTrigger let the matching key-up
 * cancel pending imager I/O. The barcode, image and text objects are reused buffers that captures
 * and handlers overwrite and the read-only properties expose.
 */
namespace Honeywell.WinForms.JALRIVO.DecodeControl
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using Honeywell.WinForms.JALRIVO.SDK;
    using Honeywell.WinForms.JALRIVO.Utility;

    /// <summary>
    /// The attributes put the control in the designer toolbox under its own category, with
    /// DataEvent as the event and AutoScan as the property the designer opens first.
    /// </summary>
    [

    Description("A control derrived from TextBox which provides designer drag and drop ability for capturing and displaying decoded barcode or intelligent barcode data."),
    Category("Hand Held Imager"),
    ToolboxBitmap(typeof(DecodeControl),"Honeywell.WinForms.JALRIVO.DecodeControl.DecodeControl.bmp"),
    DefaultEvent("DataEvent"),
    DefaultProperty("AutoScan")
    ]
    public class DecodeControl : TextBox
    {
        /// <summary>
        /// Every handler gets this control as its first argument, so one handler can serve several
        /// controls.
        /// </summary>
        public delegate void DataEventHandler(Object theDecodeControl, DataEvent dataEvent);
        public delegate void FlashingEventHandler(Object theDecodeControl, CFlashingEvent flashingEvent);
        public delegate void TransferProgressEventHandler(Object theDecodeControl, CTransferProgress transferEvent);

        /// <summary>
        /// Win32 keyboard message numbers. Key-down and key-up are matched in PreProcessMessage and
        /// WndProc, and WM_CHAR is posted once per character in virtual key mode.
        /// </summary>
        private const int WM_KEYDOWN = 256;
        private const int WM_KEYUP = 257;
        private const int WM_CHAR = 258;

        /// <summary>
        /// When false, the SDK event handlers skip display, DataEvent, sounds and posting, but the
        /// barcode and image handlers still clear bScanActive so later captures are not refused.
        /// </summary>
        private bool bControlActive = true;
        private bool bRunningInTheDesigner;

        /// <summary>
        /// Zero means no destination window. SendScanResultMessage posts only when this is non-zero
        /// and m_bVkMode is true, and SetVKWindow is the only setter.
        /// </summary>
        private IntPtr m_pVkDest = IntPtr.Zero;
        /// <summary>
        /// TK_NONE turns a key off. The trigger key is caught only in this control's message
        /// handling, while the hot key is registered with the SDK through the LocalHotKey setter.
        /// </summary>
        private TriggerKeys nTriggerKey = TriggerKeys.TK_NONE;
        private TriggerKeys nHotKey = TriggerKeys.TK_NONE;
        private HotKeyModifiers hotKeyMods = HotKeyModifiers.ModNone;
        private VirtualKeyTerms m_nVkTerm = VirtualKeyTerms.NONE;
        /// <summary>
        /// Set only after a Connect call returns without throwing, so Disconnect and Dispose call
        /// the SDK only after a connect that succeeded.
        /// </summary>
        private bool bImagerConnected;
        private bool bAutoScan = true;
        private bool bAutoSounds;
        
        /// <summary>
        /// Each flag adds one field (AIM id, code id, modifier, length) after a decoded barcode in
        /// DisplayBarcodeResult, and only outside intelligent-imaging mode.
        /// </summary>
        private bool bAimID = true;
        private bool bCodeID = true;
        private bool bModifier = true;
        private bool bLength = true;

        private bool m_bVkMode;
        /// <summary>
        /// Affects both the text box and virtual key posting: when false, a no-decode result writes
        /// nothing and posts nothing.
        /// </summary>
        private bool bDisplayNoDecode;
        private bool bConvertToHex;
        /// <summary>
        /// These three flags and bConvertToKeyCodes are passed straight to TranslateString whenever
        /// decoded or text data is displayed with translation on.
        /// </summary>
        private bool bTranslateUnprintables = true;
        private bool bTranslateCrLf;
        private bool bConvertToKeyCodes = true;
        private bool bDisplayText = true;
        /// <summary>
        /// True while the SDK holds a local hot key for this control; Dispose reads it to decide
        /// whether the key must be dropped.
        /// </summary>
        private bool bHotKeyRegistered;
        private ScanMode triggerScanMode = ScanMode.SM_STANDARD_SCAN;
        private ScanMode hotKeyScanMode = ScanMode.SM_STANDARD_SCAN;
        /// <summary>
        /// keyDown marks a trigger or hot key press whose capture the key-up should cancel, and
        /// bHotKeyTrigger marks a press that came from the hot key. bScanActive is set while a
        /// capture runs and is cleared by the blocking calls or by the async handlers.
        /// </summary>
        private bool bHotKeyTrigger;
        private bool keyDown;
        private bool bScanActive;
        /// <summary>
        /// Set only during UpgradeFirmware and UpgradeBootCode. Transfer and flashing events from
        /// the SDK are forwarded to listeners only while it is true.
        /// </summary>
        private bool bUpgradeActive;
        /// <summary>
        /// Passed to every capture call. The ScanTimeout setter keeps it within 0 to 30000
        /// inclusive.
        /// </summary>
        private int nScanTimeout = 10000;

        /// <summary>
        /// File names handed to UtilMethods.PlaySound by PlaySounds and changed through
        /// PassSoundWaveFileName and NotPassSoundWaveFileName.
        /// </summary>
        private string goodBeepSound = "GoodBeep.wav";
        private string errorBeepSound = "ErrorBeep.wav";

        /// <summary>
        /// One SDK object per control, disposed in Dispose(true). The data objects below it are
        /// filled by each capture or event and returned by the read-only properties, so a new
        /// result replaces the previous one.
        /// </summary>
        private ImagerSdk imager = new ImagerSdk();
        private DecodeData barcode = new DecodeData();
        private IQImageData iqImageSettings = new IQImageData();
        private ImageData iqImage = new ImageData();
        private TextMessage textMsg = new TextMessage();
        /// <summary>
        /// The delegate passed to RegisterGlobalHotKey, kept so UnRegisterGlobalHotKey can remove
        /// it from the SDK event.
        /// </summary>
        private ImagerSdk.HotKeyEventHandler globalHotKeyHandler;
        private bool bDisposed;
        private IContainer components;

        [Description("Occurs whenever a barcode, IQ barcode, IQ image or text message is received from the imager."),
        Category("Data Events"),
        Browsable(true)
        ]
        public event DataEventHandler DataEvent;

        [Browsable(true),
        Category("Data Events"),
        Description("Occurs as image data or firmware/bootcode is transfered from/to the imager.")
        ]
        public event TransferProgressEventHandler TransferProgressEvent;

        [Browsable(true),
        Category("Data Events"),
        Description("Occurs while the imager is flashing firmware or bootcode into memory.")
        ]
        public event FlashingEventHandler FlashingStatusEvent;

        public DecodeControl()
        {
            InitializeComponent();

            // When the app domain has this friendly name the control is treated as running in the
            // designer, and the LocalHotKey setter then skips SDK registration.
            if (AppDomain.CurrentDomain.FriendlyName == "DefaultDomain")
                bRunningInTheDesigner = true;

            // All six SDK events are routed to the handlers below. Dispose removes the same six,
            // so the SDK holds no reference to a disposed control.
            imager.barcodeEvent += new ImagerSdk.BarcodeEventHandler(this.ReceivedAsyncBarcode);
            imager.iqBarcodeEvent += new ImagerSdk.IQBarcodeEventHandler(this.ReceivedAsyncIQBarcode);
            imager.iqImageEvent += new ImagerSdk.IQImageEventHandler(this.ReceivedAsyncIQImage);
            imager.textMsgEvent += new ImagerSdk.TextMsgEventHandler(this.ReceivedTextMsg);
            imager.transferEvent += new ImagerSdk.TransferProgressHandler(this.ReceivedTransferProgress);
            imager.flashingEvent += new ImagerSdk.FlashingFirmwareBootCodeHandler(this.ReceivedFlashingEvent);
        }

        public bool RegisterGlobalHotKey(Keys KeyCode, HotKeyModifiers KeyModifiers, ImagerSdk.HotKeyEventHandler hotKeyDelegate)
        {
            // A previous registration is dropped first, so at most one global hot key handler
            // stays subscribed through this control.
            if (globalHotKeyHandler != null)
                UnRegisterGlobalHotKey();

            // The handler is stored and subscribed only when the SDK accepts the key; on false
            // nothing changes and the caller gets false.
            bool bRegistered = imager.RegisterGlobalHotKey(KeyCode, KeyModifiers);
            if (bRegistered)
            {
                this.globalHotKeyHandler = hotKeyDelegate;
                imager.globalHotKeyEvent += new ImagerSdk.HotKeyEventHandler(hotKeyDelegate);
            }
            return bRegistered;
        }
        
        public bool UnRegisterGlobalHotKey()
        {
            // The stored handler is removed only if the SDK drops the key. Delegate equality
            // compares invocation lists, so a fresh wrapper of the same handler matches the one
            // added.
            bool bRegistered = imager.UnRegisterGlobalHotKey();
            if (bRegistered)
                imager.globalHotKeyEvent -= new ImagerSdk.HotKeyEventHandler(this.globalHotKeyHandler);

            return bRegistered;
        }

        /* Public method to add text to Text property */
        public void AddText(string newText, bool bScrollToBottom)
        {
            // Ignored entirely when DisplayText is off, so callers cannot add text while automatic
            // display is disabled.
            if (bDisplayText)
            {
                this.Text += newText;
                if (bScrollToBottom)
                {
                    // Moving the caret to the end of the text and scrolling to it keeps the newest
                    // output in view in a multiline box.
                    this.SelectionStart = this.Text.Length;
                    this.ScrollToCaret();
                }
            }
        }

        public void SetVKWindow(IntPtr hWnd)
        {
            // Takes effect on the next scan result; nothing is posted to the window here.
            m_pVkDest = hWnd;
        }

        public void Connect()
        {
            try
            {
                // The flag changes only if the SDK call returns; an ImagerException is rethrown
                // with the flag left as it was.
                imager.Connect();
                bImagerConnected = true;
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
        }
        
        public void Connect(eCommPort port)
        {
            try
            {
                // Same as the default Connect, but on the given port; the overload below also
                // passes a serial configuration.
                imager.Connect(port);
                bImagerConnected = true;
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
        }

        public void Connect(eCommPort port, SerialPortConfig portCfg)
        {
            try
            {
                imager.Connect(port,portCfg);
                bImagerConnected = true;
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
        }

        public bool IsConnected()
        {
            // Asks the SDK rather than reading bImagerConnected, so a link lost without a
            // Disconnect call is reported as the SDK sees it.
            return (imager.IsConnected());
        }

        public void Disconnect()
        {
            // Does nothing unless a Connect here succeeded; on an SDK error the flag stays true
            // and the exception is rethrown.
            if (bImagerConnected)
            {
                try
                {
                    imager.Disconnect();
                    bImagerConnected = false;
                }
                catch (ImagerException ie)
                {
                    throw (ie);
                }
            }
        }

        public void CaptureBarcode()
        {
            ImagerResult result = ImagerResult.RESULT_SUCCESS;
            // Refuses to start while any capture, including a NoWait or trigger capture, is still
            // marked active.
            if (bScanActive)
                throw new ImagerException(ImagerResult.RESULT_ERR_SCAN_IN_ACTION);
            try
            {
                bScanActive = true;
                // Blocks until the SDK fills barcode or throws. The flag is cleared on both paths
                // so a failed capture does not lock out the next one.
                imager.CaptureBarcode(barcode,nScanTimeout);
                bScanActive = false;
            }
            catch (ImagerException ie)
            {
                bScanActive = false;
                result = ie.ResultCode;
                // A no-decode is treated as a normal outcome and reported through display, event
                // and posting; any other error is rethrown before the control shows or raises
                // anything.
                if (result != ImagerResult.RESULT_ERR_NO_DECODE)
                    throw (ie);
            }

            // Order matters: the text box is updated first, then DataEvent listeners run, then
            // characters are posted, so listeners can already read the displayed text.
            DisplayBarcodeResult(result,ScanMode.SM_STANDARD_SCAN);

            if (DataEvent != null)
                DataEvent(this, new DataEvent(result, EventType.ET_BARCODE));

            if (m_bVkMode && (m_pVkDest != IntPtr.Zero))
                SendScanResultMessage(result);
        }

        public void CaptureBarcodeNoWait()
        {
            if (bScanActive)
                throw new ImagerException(ImagerResult.RESULT_ERR_SCAN_IN_ACTION);
            // The result arrives later in ReceivedAsyncBarcode, which raises DataEvent and clears
            // bScanActive.
            imager.CaptureBarcodeNoWait(nScanTimeout);
            // Set once the capture has started: a refused one sends no event to clear it, and
            // the event of a started one comes through the message loop after this returns.
            bScanActive = true;
        }

        /// <summary>
        /// Raises DataEvent twice: first for the barcode part, then for the image. Listeners see
        /// ET_IQ_BARCODE before ET_IQ_IMAGE, even when the result is a failure.
        /// </summary>
        public void CaptureIntelligentImage()
        {
            ImagerResult result = ImagerResult.RESULT_SUCCESS;
            if (bScanActive)
                throw new ImagerException(ImagerResult.RESULT_ERR_SCAN_IN_ACTION);
            try
            {
                bScanActive = true;
                imager.CaptureIntelligentImage(iqImageSettings,barcode,iqImage,nScanTimeout);
                bScanActive = false;
            }
            catch (ImagerException ie)
            {
                bScanActive = false;
                result = ie.ResultCode;
                // Both a no-decode and a failed intelligent scan fall through to display and both
                // events with that code; every other error is rethrown after the flag is cleared.
                switch (result)
                {
                    case ImagerResult.RESULT_ERR_NO_DECODE:
                    case ImagerResult.RESULT_ERR_INTELLIGENT_SCAN_FAILED:
                        break;
                    default:
                    {
                        throw (ie);
                    }
                }
            }
            DisplayBarcodeResult(result,ScanMode.SM_INTELLIGENT_IMAGING);

            if (DataEvent != null)
                DataEvent(this, new DataEvent(result, EventType.ET_IQ_BARCODE));

            if (m_bVkMode && (m_pVkDest != IntPtr.Zero))
                SendScanResultMessage(result);
            
            if (DataEvent != null)
                DataEvent(this, new DataEvent(result, EventType.ET_IQ_IMAGE));
        }

        public void CaptureIntelligentImageNoWait()
        {
            if (bScanActive)
                throw new ImagerException(ImagerResult.RESULT_ERR_SCAN_IN_ACTION);
            // The result arrives later as an IQ barcode event and then an image event.
            // ReceivedAsyncIQBarcode keeps bScanActive set after a success so the image event can
            // clear it.
            imager.CaptureIntelligentImageNoWait(iqImageSettings,nScanTimeout);
            // Set once the capture has started: a refused one sends no event to clear it, and
            // the event of a started one comes through the message loop after this returns.
            bScanActive = true;
        }

        public void UpgradeFirmware(string firmwareFileName)
        {
            try
            {
                // While true, the SDK's transfer and flashing events are forwarded. The finally
                // block clears it on success and on error alike, so later events are not
                // forwarded.
                this.bUpgradeActive = true;
                imager.UpgradeFirmware(firmwareFileName);
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
            finally
            {
                this.bUpgradeActive = false;
            }
            return;
        }

        public void UpgradeBootCode(string bootCodeFileName)
        {
            try
            {
                // Same gating as UpgradeFirmware, with the boot code file given to the SDK
                // instead.
                this.bUpgradeActive = true;
                imager.UpgradeBootCode(bootCodeFileName);
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
            finally
            {
                this.bUpgradeActive = false;
            }
            return;
        }

        public void SendActionCommand(ActionType type, EnableState state)
        {
            try
            {
                imager.SendActionCommand(type, state);
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
        }
        
        public void SendBeepCommand(BeepMode mode)
        {
            try
            {
                imager.SendBeepCommand(mode);
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
        }

        public void SendCommand(byte[] message, bool sendRaw, byte[] reply, ref int replyLength)
        {
            try
            {
                // Arguments go to the SDK unchanged; the reply buffer and replyLength are whatever
                // the SDK writes into them.
                imager.SendCommand(message, sendRaw, reply, ref replyLength);
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
        }

        public void PlaySounds(bool pass)
        {
            // Plays the good-beep file for true and the error-beep file for false; names set to
            // other values are played as given.
            if (pass)
                UtilMethods.PlaySound(goodBeepSound);
            else
                UtilMethods.PlaySound(errorBeepSound);
        }

        public void CancelIO()
        {
            try
            {
                imager.CancelIO();
            }
            catch (ImagerException ie)
            {
                throw (ie);
            }
            catch (Exception ex)
            {
                // Any non-SDK exception is wrapped as an ImagerException with the Win32 failure
                // code, so callers need to catch only one exception type.
                throw new ImagerException(ImagerResult.RESULT_ERR_WIN32_FUNCTION_FAILED, ex.Message);
            }
        }

        // Handle imager asynchronous barcode events
        private void ReceivedAsyncBarcode(Object obj, CBarcodeEvent barcodeEvent)
        {
            if (bControlActive)
            {
                // The shared barcode is reset before the result is examined, so a no-decode or
                // error leaves empty fields rather than the previous scan's values.
                barcode.message = "";
                barcode.symLetter = SymChar.C93;
                barcode.symModifier = (char)0x00;
                barcode.codeID = AimChar.NONE;
                barcode.length = 0;

                if ((barcodeEvent.nResult == ImagerResult.RESULT_SUCCESS) ||
                    (barcodeEvent.nResult == ImagerResult.RESULT_ERR_NO_DECODE))
                {
                    // Only a success copies decoded fields from the event; the reset values stand
                    // for every other result.
                    if (barcodeEvent.nResult == ImagerResult.RESULT_SUCCESS)
                    {
                        barcode.rawMessage = barcodeEvent.BarcodeData.rawMessage;
                        barcode.symLetter = barcodeEvent.BarcodeData.symLetter;
                        barcode.symModifier = barcodeEvent.BarcodeData.symModifier;
                        barcode.codeID = barcodeEvent.BarcodeData.codeID;
                        barcode.length = barcodeEvent.BarcodeData.length;
                    }
                }
                // Display, event and posting run in the same order as in the blocking
                // CaptureBarcode, so both paths look the same to listeners.
                DisplayBarcodeResult(barcodeEvent.nResult,ScanMode.SM_STANDARD_SCAN);

                if (this.DataEvent != null)
                    DataEvent(this, new DataEvent(barcodeEvent.nResult, EventType.ET_BARCODE));

                if (m_bVkMode && (m_pVkDest != IntPtr.Zero))
                    SendScanResultMessage(barcodeEvent.nResult);
            }
            // Cleared even when the control is inactive, since this event ends a standard NoWait
            // capture.
            bScanActive = false;
        }

        private void ReceivedAsyncIQBarcode(Object obj, CBarcodeEvent barcodeEvent)
        {
            if (bControlActive)
            {
                // Same reset and copy as the standard barcode handler, but displayed in
                // intelligent-imaging mode and raised as ET_IQ_BARCODE.
                barcode.message = "";
                barcode.symLetter = SymChar.C93;
                barcode.symModifier = (char)0x00;
                barcode.codeID = AimChar.NONE;
                barcode.length = 0;

                if ((barcodeEvent.nResult == ImagerResult.RESULT_SUCCESS) ||
                    (barcodeEvent.nResult == ImagerResult.RESULT_ERR_NO_DECODE))
                {
                    if (barcodeEvent.nResult == ImagerResult.RESULT_SUCCESS)
                    {
                        barcode.rawMessage = barcodeEvent.BarcodeData.rawMessage;
                        barcode.symLetter = barcodeEvent.BarcodeData.symLetter;
                        barcode.symModifier = barcodeEvent.BarcodeData.symModifier;
                        barcode.codeID = barcodeEvent.BarcodeData.codeID;
                        barcode.length = barcodeEvent.BarcodeData.length;
                    }
                }
                DisplayBarcodeResult(barcodeEvent.nResult,ScanMode.SM_INTELLIGENT_IMAGING);

                if (DataEvent != null)
                    DataEvent(this, new DataEvent(barcodeEvent.nResult, EventType.ET_IQ_BARCODE));

                if (m_bVkMode && (m_pVkDest != IntPtr.Zero))
                    SendScanResultMessage(barcodeEvent.nResult);
           }
           // After a success the image event is still to come and clears the flag; any other
           // result ends the capture here.
           if (!(barcodeEvent.nResult == ImagerResult.RESULT_SUCCESS))
                bScanActive = false;
        }

        // Handle imager asynchronous image events
        private void ReceivedAsyncIQImage(Object obj, CImageEvent imageEvent)
        {
            if (bControlActive)
            {
                bool success = false;
                // The stored image is replaced only on success, so after a failure IQImageData and
                // IQImage still return the previous image.
                if (imageEvent.nResult == ImagerResult.RESULT_SUCCESS)
                {
                    iqImage = imageEvent.Image;
                    success = true;
                }
                if (DataEvent != null)
                    DataEvent(this, new DataEvent(imageEvent.nResult, EventType.ET_IQ_IMAGE));

                if (bAutoSounds)
                    PlaySounds(success);
            }
            // The image event ends an intelligent capture, so the flag is cleared here even when
            // the control is inactive.
            bScanActive = false;
        }

        private void ReceivedTextMsg(Object obj, CTextEvent textEvent)
        {
            if (bControlActive)
            {
                // Text messages do not change bScanActive; they are displayed and raised with a
                // success code whatever their content.
                textMsg.message = textEvent.Text.message;
                textMsg.length = textEvent.Text.length;

                DisplayTextMessage();

                if (DataEvent != null)
                    DataEvent(this, new DataEvent(ImagerResult.RESULT_SUCCESS, EventType.ET_TEXT_MSG));

                if (bAutoSounds)
                    PlaySounds(true);
            }
        }

        private void ReceivedTransferProgress(Object obj, CTransferProgress transferProgress)
        {
            // Outside an upgrade these events are dropped, even with a listener attached.
            if(bUpgradeActive && (this.TransferProgressEvent != null))
                this.TransferProgressEvent(this,transferProgress);
        }

        private void ReceivedFlashingEvent(Object obj, CFlashingEvent flashingEvent)
        {
            if(bUpgradeActive && (this.FlashingStatusEvent != null))
                this.FlashingStatusEvent(this,flashingEvent);
        }

        private void OnLocalHotKey(Object obj, CHotKey hotKey)
        {
            // Repeated hot key events while the key is held do nothing, since keyDown stays true
            // until the key-up in PreProcessMessage clears it.
            if (!keyDown && bAutoScan)
            {
                keyDown = true;
                // bHotKeyTrigger lets the key-up cancel the capture, and Focus brings this control
                // forward so that key-up reaches PreProcessMessage.
                bHotKeyTrigger = true;
                this.Focus();

                if (hotKeyScanMode == ScanMode.SM_STANDARD_SCAN)
                    imager.CaptureBarcodeNoWait(nScanTimeout);
                else
                    imager.CaptureIntelligentImageNoWait(iqImageSettings,nScanTimeout);
            }
        }
        
        public override bool PreProcessMessage(ref Message msg)
        {
            // With AutoScan off, every key goes to the base TextBox unchanged.
            if (bAutoScan)
            {
                if (msg.Msg == WM_KEYDOWN)
                {
                    // TriggerKeys values are compared directly with the virtual key code carried
                    // in WParam.
                    if (nTriggerKey != TriggerKeys.TK_NONE && msg.WParam.ToInt32() == (int)nTriggerKey)
                    {
                        // Auto-repeat key-downs arrive with keyDown already true and are swallowed
                        // without starting another capture.
                        if (!keyDown)
                        {
                            if (!bScanActive)
                            {
                                bScanActive = true;
                                keyDown = true;
                                try
                                {
                                    if (triggerScanMode == ScanMode.SM_STANDARD_SCAN)
                                        imager.CaptureBarcodeNoWait(nScanTimeout);
                                    else
                                        imager.CaptureIntelligentImageNoWait(iqImageSettings,nScanTimeout);
                                }
                                catch (ImagerException)
                                {
                                    // No capture was started, so no event clears the flag and the
                                    // key-up has nothing to cancel. A key handler has no caller to
                                    // hand the error to; thrown, it would end the message loop.
                                    bScanActive = false;
                                    keyDown = false;
                                }
                             }
                        }
                        // The trigger key-down is always consumed, even when a capture is already
                        // running, so it never types into the box.
                        return true;
                    }
                }
                else if (msg.Msg == WM_KEYUP)
                {
                    int wPm = msg.WParam.ToInt32();
                    // Either the trigger key or the hot key ends a press; TK_NONE is excluded so
                    // an unset key never matches.
                    if ((wPm == (int)nTriggerKey && nTriggerKey != TriggerKeys.TK_NONE)
                        || (wPm == (int)nHotKey && nHotKey != TriggerKeys.TK_NONE))
                    {
                        // Pending imager I/O is cancelled only if this control started the capture
                        // by a key press, so a key-up alone does not cancel a Capture method's
                        // work.
                        if (keyDown || bHotKeyTrigger)
                            imager.CancelIO();

                        keyDown = false;
                        bHotKeyTrigger = false;

                        return true;
                    }
                }
            }
            return base.PreProcessMessage(ref msg);
        }

        /// <summary>
        /// Mono's message loop hands only key-downs to PreProcessMessage, so a key-up that reaches
        /// the window is routed there; otherwise the trigger key would stay down after one press.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // A consumed key-up skips base.WndProc, so the TextBox never sees the trigger key
            // going up.
            if (m.Msg == WM_KEYUP && PreProcessMessage(ref m))
                return;
            base.WndProc(ref m);
        }
        /*---------------------- Private methods ---------------------------*/
        private void SendScanResultMessage(ImagerResult nResult)
        {
            string strResults = null;

            // Guard repeated here so callers may post without checking the mode and window
            // themselves.
            if ((m_pVkDest == IntPtr.Zero) || (m_bVkMode == false))
                return;

            // On success the decoded message is posted; on no-decode the literal text only if
            // DisplayNoDecodeMessage is on; any other result posts nothing.
            if (nResult == ImagerResult.RESULT_SUCCESS)
                strResults = barcode.message;
            else if (nResult == ImagerResult.RESULT_ERR_NO_DECODE)
            {
                if (bDisplayNoDecode)
                    strResults = "No Decode";
            }
            if (strResults != null)
            {
                // One WM_CHAR per character. For "AB" with a CRLF terminator four messages are
                // posted in order: 'A', 'B', '\r', '\n'.
                for (int i=0; i<strResults.Length; i++)
                    UtilMethods.sysPostMessage(m_pVkDest,WM_CHAR,(IntPtr)strResults[i],(IntPtr)0);
                if (m_nVkTerm != VirtualKeyTerms.NONE)
                {
                    // CRLF is not a character code but a request for a CR LF pair. Every other
                    // terminator value is posted as a single character code.
                    if (m_nVkTerm == VirtualKeyTerms.CRLF)
                    {
                        UtilMethods.sysPostMessage(m_pVkDest,WM_CHAR,(IntPtr)'\r',(IntPtr)0);
                        UtilMethods.sysPostMessage(m_pVkDest,WM_CHAR,(IntPtr)'\n',(IntPtr)0);
                    }
                    else
                        UtilMethods.sysPostMessage(m_pVkDest,WM_CHAR,(IntPtr)(int)m_nVkTerm,(IntPtr)0);
                }
            }
        }

        private void DisplayBarcodeResult(ImagerResult nResult, ScanMode scanMode)
        {
            // Sounds follow the result even when DisplayText is off: pass for success, fail for
            // no-decode and for every other error.
            if (nResult == ImagerResult.RESULT_SUCCESS)
            {
                if (bDisplayText)
                {
                    // A multiline box appends a block per scan; single-line mode, and intelligent
                    // imaging in either mode, replaces the text.
                    if(this.Multiline && scanMode != ScanMode.SM_INTELLIGENT_IMAGING)
                    {
                        if(bTranslateUnprintables)
                            this.Text = this.Text + imager.TranslateString(barcode.message,barcode.length,bConvertToKeyCodes,bConvertToHex,bTranslateCrLf);
                        else
                            this.Text = this.Text + barcode.message;
                        // Example with only AimID and Length on, message "123" and length 3: the
                        // text grows by "123", "\r\n", "AimID: " plus the code id, "\r\n",
                        // "Length: 3\r\n", then a blank line.
                        this.Text += "\r\n";
                        if (bAimID)
                            this.Text = this.Text + "AimID: " + barcode.codeID + "\r\n";
                        if (bCodeID)
                            this.Text = this.Text + "CodeID: " + barcode.symLetter + "\r\n";
                        if (bModifier)
                            this.Text = this.Text + "Modifier: " + barcode.symModifier + "\r\n";
                        if (bLength)
                            this.Text = this.Text + "Length: " + barcode.length + "\r\n";
                        this.Text += "\r\n";
                        this.SelectionStart = this.Text.Length;
                        this.ScrollToCaret();
                    }
                    else
                    {
                        // Single-line example with the same flags: the text becomes "123 AimID: "
                        // plus the code id, then " Length: 3"; in intelligent imaging mode it is
                        // just the message.
                        if(bTranslateUnprintables)
                            this.Text = imager.TranslateString(barcode.message,barcode.length,bConvertToKeyCodes, bConvertToHex,bTranslateCrLf);
                        else
                            this.Text = barcode.message;

                        if (scanMode != ScanMode.SM_INTELLIGENT_IMAGING)
                        {
                             if (bAimID)
                                this.Text = this.Text + " AimID: " + barcode.codeID;
                            if (bCodeID)
                                this.Text = this.Text + " CodeID: " + barcode.symLetter;
                            if (bModifier)
                                this.Text = this.Text + " Modifier: " + barcode.symModifier;
                            if (bLength)
                                this.Text = this.Text + " Length: " + barcode.length;
                        }
                    }
                    if (this.Focused == true)
                        this.Focus();
                }
                if (bAutoSounds)
                    this.PlaySounds(true);
            }
            else if (nResult == ImagerResult.RESULT_ERR_NO_DECODE)
            {
                if (bDisplayText)
                {
                    if (bDisplayNoDecode)
                    {
                        // A multiline box gets "No Decode" plus a blank line appended; a
                        // single-line box is overwritten with "No Decode".
                        if (this.Multiline == true)
                            this.Text = this.Text + "No Decode\r\n\r\n";
                        else
                            this.Text = "No Decode";
                    }
                }
                if(bAutoSounds)
                    this.PlaySounds(false);
            }
            else
            {
                if(bAutoSounds)
                    this.PlaySounds(false);
            }
        }

        private void DisplayTextMessage()
        {
            if (bDisplayText)
            {
                // Multiline appends the message and a blank line, then scrolls to the end;
                // single-line replaces the text. Translation is chosen the same way as for
                // barcodes.
                if (this.Multiline == true)
                {
                    if(bTranslateUnprintables)
                        this.Text = this.Text + imager.TranslateString(textMsg.message,textMsg.length,bConvertToKeyCodes, bConvertToHex, bTranslateCrLf);
                    else
                        this.Text = this.Text + textMsg.message;
                    this.Text += "\r\n\r\n";
                    this.SelectionStart = this.Text.Length;
                    this.ScrollToCaret();
                }
                else
                {
                    if(bTranslateUnprintables)
                        this.Text = imager.TranslateString(textMsg.message,textMsg.length,bConvertToKeyCodes, bConvertToHex, bTranslateCrLf);
                    else
                        this.Text = textMsg.message;
                }
            }
            // Always plays the pass sound when AutoSounds is on, whether or not anything was
            // displayed.
            if (bAutoSounds)
                this.PlaySounds(true);
        }
        /*----------------- Public Properties -------------------------*/
        [Browsable(false)]
        public eCommPort commPort
        {
            // The configuration properties below pass straight through to the SDK object; they
            // have getters only, and commPort alone also sets.
            get {return imager.commPort;}
            set { imager.commPort = value;}
        }
        [Browsable(false)]
        public BeeperConfig beeperCfg
        {
            get {return imager.beeperCfg;}
        }
        [Browsable(false)]
        public TriggerConfig triggerCfg
        {
            get {return imager.triggerCfg;}
        }
        [Browsable(false)]
        public PowerSettings powerCfg
        {
            get {return imager.powerCfg;}
        }
        [Browsable(false)]
        public SerialPortConfig serialPortCfg
        {
            get {return imager.serialPortCfg;}
        }
        [Browsable(false)]
        public VersionData versionInfo
        {
            get {return imager.versionInfo;}
        }
        [Browsable(false)]
        public ImagerCaps imgrCaps
        {
            get {return imager.imgrCaps;}
        }
        [Browsable(false)]
        public EngineInfo engInfo
        {
            get {return imager.engInfo;}
        }
        [Browsable(false)]
        public DecoderConfig decoderCfg
        {
            get {return imager.decoderCfg;}
        }
        [Browsable(false)]
        public SymbologyConfig symCfg
        {
            get {return imager.symCfg;}
        }
        [Browsable(false)]
        public SequenceMode seqMode
        {
            get {return imager.seqMode;}
        }
        [Browsable(false)]
        public DecodeData barcodeData
        {
            // The same object the captures and handlers overwrite, so values read from it change
            // with the next scan.
            get {return barcode;}
        }
        [Browsable(false)]
        public IQImageData IQImageSettings
        {
            get { return iqImageSettings; }
        }
        [Browsable(false)]
        public ImageData IQImageData
        {
            get { return iqImage; }
        }
        [Browsable(false)]
        public TextMessage TextMsgData
        {
            get { return textMsg; }
        }
        [Browsable(false)]
        public Image IQImage
        {
            // Builds a new Image from the stored width, height and buffer on every read, so
            // callers receive a fresh Image each time.
            get { return ImageFromBuffer.GetImageFromBuffer(iqImage.imgWidth,iqImage.imgHeight,iqImage.buffer); }
        }

        /*------------------------- Designer Properties ----------------------------*/
        [Category("Decode Control"),
        Description("Enable/Disable control acting on data events (turn control on/off)."),
        Browsable(true)
        ]
        public bool ControlActive
        {
            get {return this.bControlActive;}
            set {this.bControlActive = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable auto-display of asynchronous barcodes in the control."),
        Browsable(true)
        ]
        public bool DisplayText
        {
            get {return this.bDisplayText;}
            set {this.bDisplayText = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable display of decoded symbol AIM identifier."),
        Browsable(true)
        ]
        public bool DisplayAimID
        {
            get {return this.bAimID;}
            set {this.bAimID = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable display of decoded symbology identifier."),
        Browsable(true)
        ]
        public bool DisplayCodeID
        {
            get {return this.bCodeID;}
            set {this.bCodeID = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable display of decoded symbol AIM modifier."),
        Browsable(true)
        ]
        public bool DisplayCodeModifier
        {
            get {return this.bModifier;}
            set {this.bModifier = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable display of barcode data length."),
        Browsable(true)
        ]
        public bool DisplayLength
        {
            get {return this.bLength;}
            set {this.bLength = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable display of 'no decode' message."),
        Browsable(true)
        ]
        public bool DisplayNoDecodeMessage
        {
            get {return this.bDisplayNoDecode;}
            set {this.bDisplayNoDecode = value;}
        }
        [Category("Decode Control"),
        Description("Get/Set use of beeper on image capture."),
        Browsable(true)
        ]
        public bool AutoSounds
        {
           get {return this.bAutoSounds;}
           set {this.bAutoSounds = value;}
        }
        [Category("Decode Control"),
        Description("Get/Set the key used to simulate a trigger pull. This only works when the image control has focus."),
        Browsable(true)
        ]
        public TriggerKeys TriggerKey
        {
            get {return this.nTriggerKey;}
            set {this.nTriggerKey = value;}
        }
        [Category("Decode Control"),
        Description("Action to take on trigger key."),
        Browsable(true)
        ]
        public ScanMode TriggerKeyScanMode
        {
            get {return this.triggerScanMode;}
            set {this.triggerScanMode = value;}
        }
        [Category("Decode Control"),
        Description("Get/Set the key to use as a capture HotKey. A HotKey can only be used by one control at a time."),
        Browsable(true)
        ]
        public TriggerKeys LocalHotKey
        {
            get {return this.nHotKey;}
            set 
            {
                if(nHotKey != value)
                {
                    // The old key is released first. bHotKeyRegistered stays true only if the SDK
                    // refuses to drop it.
                    if(bHotKeyRegistered && !bRunningInTheDesigner)
                        bHotKeyRegistered = !imager.UnRegisterLocalHotKey(this.nHotKey);
                    
                    nHotKey = value;

                    // Setting TK_NONE only unregisters. In the designer nothing is sent to the
                    // SDK, and the new key is stored without registration.
                    if((nHotKey != TriggerKeys.TK_NONE) && !bRunningInTheDesigner)
                        bHotKeyRegistered = imager.RegisterLocalHotKey(this.nHotKey, hotKeyMods, new ImagerSdk.HotKeyEventHandler(this.OnLocalHotKey));
                }
            }
        }
        [Category("Decode Control"),
        Description("Get/Set the key modifiers for the HotKey."),
        Browsable(true)
        ]
        public HotKeyModifiers LocalHotKeyModifiers
        {
            get {return this.hotKeyMods;}
            set
            {
                // The modifiers are read only at registration time, so a set key is re-registered
                // by clearing it and setting it back; each step passes the change check in
                // LocalHotKey.
                if(this.hotKeyMods != value)
                {
                    hotKeyMods = value;
                    if (nHotKey != TriggerKeys.TK_NONE)
                    {
                        TriggerKeys temp = nHotKey;
                        LocalHotKey = TriggerKeys.TK_NONE;
                        LocalHotKey = temp;
                    }
                }
            }
        }
        [Category("Decode Control"),
        Description("Action to take on HotKey."),
        Browsable(true)
        ]
        public ScanMode LocalHotKeyScanMode
        {
            get {return this.hotKeyScanMode;}
            set {this.hotKeyScanMode = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable automatic capture on trigger key or hotkey."),
        Browsable(true),
        DefaultValue(true)]
        public bool AutoScan
        {
            get {return this.bAutoScan;}
            set {this.bAutoScan = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable translation of unprintable characters to printable strings."),
        Browsable(true)
        ]
        public bool TranslateUnprintableChars
        {
            get {return this.bTranslateUnprintables;}
            set {this.bTranslateUnprintables = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable translation of unprintable characters to KeyCodes. eg value 13 to '<CR>'"),
        Browsable(true)
        ]
        public bool ConvertToKeyCodes
        {
            get {return this.bConvertToKeyCodes;}
            set {this.bConvertToKeyCodes = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable convert unprintable characters to format hh where h is a hex digit."),
        Browsable(true)
        ]
        public bool ConvertToHex
        {
            get {return this.bConvertToHex;}
            set {this.bConvertToHex = value;}
        }
        [Category("Decode Control"),
        Description("Enable/Disable translate carriage returns and line feeds or leave them untranslated."),
        Browsable(true)
        ]
        public bool TranslateCrLf
        {
            get {return this.bTranslateCrLf;}
            set {this.bTranslateCrLf = value;}
        }
        [Category("Decode Control"),
        Description("How barcode data is sent in virtual key mode."),
        Browsable(true)
        ]
        public bool VirtualKeyMode
        {
            get {return this.m_bVkMode;}
            set {this.m_bVkMode = value;}
        }
        [Category("Decode Control"),
        Description("Window handle to which barcode data is sent as virtual keystrokes."),
        Browsable(true)
        ]
        public int VirtualKeyDest
        {
            // Read-only here; the window is set through SetVKWindow.
            get {return (int)this.m_pVkDest;}
        }
        [Category("Decode Control"),
        Description("Keystroke to send as a terminating character."),
        Browsable(true)
        ]
        public VirtualKeyTerms VirtualKeyTerm
        {
            get {return this.m_nVkTerm;}
            set {this.m_nVkTerm = value;}
        }
        [Category("Decode Control"),
        Description("The length of time to attempt decoding before declaring a 'No Decode' event."),
        Browsable(true)
        ]
        public int ScanTimeout
        {
            get {return this.nScanTimeout;}
            set
            {
                // Both limits are inclusive: 0 and 30000 are accepted, while 30001 or -1 throws
                // RESULT_ERR_PARAMETER and leaves the old timeout.
                if((value < 0)||(value > 30000))
                    throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER,"ScanTimeout must be between 0 and 30000");
                this.nScanTimeout = value;
            }
        }
        [Category("Decode Control"),
        Description("Name of the wave file played by the method PlaySounds(true)"),
        Browsable(false)
        ]
        public string PassSoundWaveFileName
        {
            get {return goodBeepSound;}
            set {goodBeepSound = value;}
        }
        [Category("Decode Control"),
        Description("Name of the wave file played by the method PlaySounds(false)"),
        Browsable(false)
        ]
        public string NotPassSoundWaveFileName
        {
            get {return errorBeepSound;}
            set {errorBeepSound = value;}
        }

        protected override void Dispose( bool disposing )
        {
			 // bDisposed makes repeated calls do nothing, so the SDK is not disconnected,
			 // unsubscribed or disposed twice.
			 if (!bDisposed)
			 {
				if (bImagerConnected)
				{
					imager.Disconnect();
					bImagerConnected = false;
				}
				// Going through the LocalHotKey setter unregisters the key with the SDK and
				// updates bHotKeyRegistered.
				if(bHotKeyRegistered)
					this.LocalHotKey = TriggerKeys.TK_NONE;
            
				// Removed even when disposing is false, so the SDK stops calling into this control
				// from either dispose path.
				imager.barcodeEvent -= new ImagerSdk.BarcodeEventHandler(this.ReceivedAsyncBarcode);
				imager.iqBarcodeEvent -= new ImagerSdk.IQBarcodeEventHandler(this.ReceivedAsyncIQBarcode);
				imager.iqImageEvent -= new ImagerSdk.IQImageEventHandler(this.ReceivedAsyncIQImage);
				imager.textMsgEvent -= new ImagerSdk.TextMsgEventHandler(this.ReceivedTextMsg);
				imager.transferEvent -= new ImagerSdk.TransferProgressHandler(this.ReceivedTransferProgress);
				imager.flashingEvent -= new ImagerSdk.FlashingFirmwareBootCodeHandler(this.ReceivedFlashingEvent);
            
				// The container and the SDK object are disposed only on an explicit Dispose, not
				// from a finalizer path.
				if (disposing)
				{
					if (components != null) 
					{
						components.Dispose();
					}
					if(imager != null)
					{
						imager.Dispose();
					}
				}
				base.Dispose( disposing );
				bDisposed = true;
			 }
        }

        #region Component Designer generated code
        /// <summary>
        /// Creates the components container that Dispose(true) releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
