using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.LowLevel;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// The caller's entry to the imager: connection, captures, commands, hotkeys and the
    /// configuration objects. Asynchronous results reach the hidden message window, whose static
    /// events every instance forwards as its own events.
    /// </summary>
    [CLSCompliant(true)]
    public class ImagerSdk : IDisposable
    {
        #region Delegates and Events

        public delegate void BarcodeEventHandler(Object theImager, CBarcodeEvent barcodeEvent);
        public delegate void IQBarcodeEventHandler(Object theImager, CBarcodeEvent barcodeEvent);
        public delegate void IQImageEventHandler(Object theImager, CImageEvent imageEvent);
        public delegate void ImageEventHandler(Object theImager, CImageEvent imageEvent);
        public delegate void TextMsgEventHandler(Object theImager, CTextEvent textEvent);
        public delegate void TransferProgressHandler(Object theImager, CTransferProgress transferProg);
        public delegate void FlashingFirmwareBootCodeHandler(Object theImager, CFlashingEvent flashingEvent);
        public delegate void HotKeyEventHandler(Object theImager, CHotKey hotKey);

        public event BarcodeEventHandler barcodeEvent;
        public event IQBarcodeEventHandler iqBarcodeEvent;
        public event IQImageEventHandler iqImageEvent;
        public event ImageEventHandler imageEvent;
        public event TextMsgEventHandler textMsgEvent;
        public event TransferProgressHandler transferEvent;
        public event FlashingFirmwareBootCodeHandler flashingEvent;
        public event HotKeyEventHandler globalHotKeyEvent;

        #endregion

        #region Configuration Objects

        public BeeperConfig beeperCfg = new BeeperConfig();
        public TriggerConfig triggerCfg = new TriggerConfig();
        public PowerSettings powerCfg = new PowerSettings();
        public SerialPortConfig serialPortCfg = new SerialPortConfig();
        public VersionData versionInfo = new VersionData();
        public ImagerCaps imgrCaps = new ImagerCaps();
        public EngineInfo engInfo = new EngineInfo();
        public DecoderConfig decoderCfg = new DecoderConfig();
        public SymbologyConfig symCfg = new SymbologyConfig();
        public SequenceMode seqMode = new SequenceMode();
        public ImageAcquisition imgAcqu = new ImageAcquisition();
        public ImageTransfer imgTrans = new ImageTransfer();

        #endregion

        /// <summary>
        /// Number of connected instances; the configuration classes read the imager only while it
        /// is above zero.
        /// </summary>
        public static int nConnectCount = 0;

        eCommPort m_commPort = eCommPort.LAST_COM_PORT;
        bool m_bConnected;
        bool m_bDisposed;
        ImagerMessageWindow m_msgWindow = new ImagerMessageWindow();

        /// <summary>
        /// Buffer for the synchronous image captures, apart from the message window's, so a
        /// blocking call never waits on an asynchronous one.
        /// </summary>
        ImageDataStruct m_imgStruct = new ImageDataStruct(0, 0);

        Dictionary<int, HotKeyEventHandler> m_localHotKeys = new Dictionary<int, HotKeyEventHandler>();
        int m_nGlobalHotKey;

        static readonly string[] m_keyCodeNames =
        {
            "NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL", "BS", "HT", "LF", "VT", "FF", "CR", "SO", "SI",
            "DLE", "DC1", "DC2", "DC3", "DC4", "NAK", "SYN", "ETB", "CAN", "EM", "SUB", "ESC", "FS", "GS", "RS", "US"
        };

        public ImagerSdk()
        {
            ImagerMessageWindow.barcodeEvent += new ImagerMessageWindow.BarcodeEventHandler(OnBarcode);
            ImagerMessageWindow.intelBarcodeEvent += new ImagerMessageWindow.IntelBarcodeEventHandler(OnIQBarcode);
            ImagerMessageWindow.imageEvent += new ImagerMessageWindow.ImageEventHandler(OnImage);
            ImagerMessageWindow.intelImageEvent += new ImagerMessageWindow.IntelImageEventHandler(OnIQImage);
            ImagerMessageWindow.textEvent += new ImagerMessageWindow.TextEventHandler(OnText);
            ImagerMessageWindow.progressEvent += new ImagerMessageWindow.TransferProgressEventHandler(OnProgress);
            ImagerMessageWindow.flashingEvent += new ImagerMessageWindow.FlashingEventHandler(OnFlashing);
            ImagerMessageWindow.hotKeyEvent += new ImagerMessageWindow.HotKeyEventHandler(OnHotKey);
        }

        ~ImagerSdk() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Connection

        /// <summary>
        /// Port used by Connect(); after a connect it holds the port actually opened.
        /// </summary>
        public eCommPort commPort
        {
            get { return m_commPort; }
            set { m_commPort = value; }
        }

        public void Connect()
        {
            Connect(m_commPort);
        }

        public void Connect(eCommPort port)
        {
            ConnectPrivate(port, null);
        }

        public void Connect(eCommPort port, SerialPortConfig portCfg)
        {
            ConnectPrivate(port, portCfg);
        }

        public bool IsConnected()
        {
            return m_bConnected;
        }

        public void Disconnect()
        {
            if (m_bConnected)
            {
                m_bConnected = false;

                // The library holds one connection for the process, so only the last connected
                // instance closes it.
                if (--nConnectCount > 0)
                    return;

                ImagerResult res = DecodeDefs.hhpDisconnect();
                if (res != ImagerResult.RESULT_SUCCESS && res != ImagerResult.RESULT_ERR_NOT_INITIALIZED)
                    throw new ImagerException(res);
            }
        }

        void ConnectPrivate(eCommPort port, SerialPortConfig portCfg)
        {
            ImagerResult res;

            // A second connect replaces the first, so the count never counts one instance twice.
            Disconnect();

            if (portCfg == null)
                res = DecodeDefs.hhpConnect(ref port, m_msgWindow.GetWndHandle(), IntPtr.Zero);
            else
                res = DecodeDefs.hhpConnect(ref port, m_msgWindow.GetWndHandle(), ref portCfg.m_serialPort);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);

            m_commPort = port;
            m_bConnected = true;
            ++nConnectCount;
        }

        #endregion

        #region Capture

        public void CaptureBarcode(DecodeData barcode, int nTimeout)
        {
            CheckResult(DecodeDefs.hhpCaptureBarcode(ref barcode.m_raw, nTimeout, true));
        }

        /// <summary>
        /// Returns at once; the result arrives through barcodeEvent.
        /// </summary>
        public void CaptureBarcodeNoWait(int nTimeout)
        {
            CheckResult(DecodeDefs.hhpCaptureBarcode(IntPtr.Zero, nTimeout, false));
        }

        /// <summary>
        /// Decodes a barcode and returns it with the image window that iqSettings describes.
        /// </summary>
        public void CaptureIntelligentImage(IQImageData iqSettings, DecodeData barcode, ImageData image, int nTimeout)
        {
            CheckResult(DecodeDefs.hhpCaptureIntelligentImage(ref iqSettings.m_iqData, ref barcode.m_raw,
                                                              ref m_imgStruct, nTimeout, true));
            image.SetFromImageStruct(m_imgStruct);
        }

        /// <summary>
        /// Returns at once; iqBarcodeEvent and then iqImageEvent bring the result.
        /// </summary>
        public void CaptureIntelligentImageNoWait(IQImageData iqSettings, int nTimeout)
        {
            CheckResult(DecodeDefs.hhpCaptureIntelligentImage(ref iqSettings.m_iqData, IntPtr.Zero, IntPtr.Zero,
                                                              nTimeout, false));
        }

        /// <summary>
        /// A null acquisition or transfer uses this instance's imgAcqu or imgTrans.
        /// </summary>
        public void CaptureImage(ImageData image, ImageAcquisition imageAcqu, ImageTransfer imageTrans)
        {
            imageAcqu = imageAcqu ?? imgAcqu;
            imageTrans = imageTrans ?? imgTrans;

            CheckResult(DecodeDefs.hhpCaptureImage(ref imageAcqu.m_acqStruct, ref imageTrans.m_transStruct,
                                                   ref m_imgStruct, true));
            image.SetFromImageStruct(m_imgStruct);
        }

        public void CaptureImageNoWait(ImageAcquisition imageAcqu, ImageTransfer imageTrans)
        {
            imageAcqu = imageAcqu ?? imgAcqu;
            imageTrans = imageTrans ?? imgTrans;

            CheckResult(DecodeDefs.hhpCaptureImage(ref imageAcqu.m_acqStruct, ref imageTrans.m_transStruct,
                                                   IntPtr.Zero, false));
        }

        /// <summary>
        /// Transfers the image the imager took last again, without taking a new one.
        /// </summary>
        public void RetrieveLastImage(ImageData image, ImageTransfer imageTrans)
        {
            imageTrans = imageTrans ?? imgTrans;

            CheckResult(DecodeDefs.hhpRetrieveLastImage(ref imageTrans.m_transStruct, ref m_imgStruct, true));
            image.SetFromImageStruct(m_imgStruct);
        }

        public void RetrieveLastImageNoWait(ImageTransfer imageTrans)
        {
            imageTrans = imageTrans ?? imgTrans;

            CheckResult(DecodeDefs.hhpRetrieveLastImage(ref imageTrans.m_transStruct, IntPtr.Zero, false));
        }

        public void CancelIO()
        {
            CheckResult(DecodeDefs.hhpCancelIO());
        }

        #endregion

        #region Commands

        /// <summary>
        /// Blocks until the imager has flashed the file; progress and flashing events are raised
        /// during the call.
        /// </summary>
        public void UpgradeFirmware(string strFileName)
        {
            Upgrade(DecodeDefs.hhpUpgradeFirmware, strFileName);
        }

        public void UpgradeBootCode(string strFileName)
        {
            Upgrade(DecodeDefs.hhpUpgradeBootCode, strFileName);
        }

        public void SendActionCommand(ActionType type, EnableState state)
        {
            CheckResult(DecodeDefs.hhpSendActionCommand(type, state));
        }

        public void SendBeepCommand(BeepMode mode)
        {
            CheckResult(DecodeDefs.hhpSendActionCommand(ActionType.ACTION_SOUNDBEEP, mode));
        }

        /// <summary>
        /// Sends the bytes to the imager and fills reply with its answer; replyLength returns the
        /// number of reply bytes.
        /// </summary>
        public void SendCommand(byte[] message, bool sendRaw, byte[] reply, ref int replyLength)
        {
            replyLength = (reply != null) ? reply.Length : 0;
            CheckResult(DecodeDefs.hhpSendCommand(message, message.Length, sendRaw, reply, ref replyLength));
        }

        #endregion

        #region HotKeys

        /// <summary>
        /// Registers the key for this instance's window; when it is pressed the handler runs. One
        /// handler per key: registering a key again replaces its handler.
        /// </summary>
        public bool RegisterLocalHotKey(TriggerKeys key, HotKeyModifiers keyMods, HotKeyEventHandler hotKeyHandler)
        {
            bool bRegistered = ImagerMessageWindow.AddHotKeyEvent(m_msgWindow.GetWndHandle(), (int)key, (int)keyMods);

            if (bRegistered)
                m_localHotKeys[(int)key] = hotKeyHandler;

            return bRegistered;
        }

        public bool UnRegisterLocalHotKey(TriggerKeys key)
        {
            m_localHotKeys.Remove((int)key);
            return ImagerMessageWindow.RemoveHotKeyEvent(m_msgWindow.GetWndHandle(), (int)key);
        }

        /// <summary>
        /// One global hotkey per instance; its presses raise globalHotKeyEvent.
        /// </summary>
        public bool RegisterGlobalHotKey(Keys keyCode, HotKeyModifiers keyMods)
        {
            int nKeyCode = (int)(keyCode & Keys.KeyCode);
            bool bRegistered = ImagerMessageWindow.AddHotKeyEvent(m_msgWindow.GetWndHandle(), nKeyCode, (int)keyMods);

            if (bRegistered)
                m_nGlobalHotKey = nKeyCode;

            return bRegistered;
        }

        public bool UnRegisterGlobalHotKey()
        {
            if (m_nGlobalHotKey == 0)
                return false;

            bool bUnregistered = ImagerMessageWindow.RemoveHotKeyEvent(m_msgWindow.GetWndHandle(), m_nGlobalHotKey);
            m_nGlobalHotKey = 0;
            return bUnregistered;
        }

        #endregion

        /// <summary>
        /// Makes a message readable: an unprintable character becomes its key-code name such as
        /// &lt;CR&gt; when bToKeyCodes is set, else two hex digits when bToHex is set, else it stays.
        /// CR and LF stay as they are unless bTranslateCrLf is set.
        /// </summary>
        public string TranslateString(string strMessage, int nLength, bool bToKeyCodes, bool bToHex, bool bTranslateCrLf)
        {
            StringBuilder sbResult = new StringBuilder();

            nLength = Math.Min(nLength, strMessage.Length);
            for (int i = 0; i < nLength; i++)
            {
                char c = strMessage[i];

                if ((c >= ' ' && c < 0x7F) || ((c == '\r' || c == '\n') && !bTranslateCrLf))
                    sbResult.Append(c);
                else if (bToKeyCodes && c < m_keyCodeNames.Length)
                    sbResult.Append("<" + m_keyCodeNames[c] + ">");
                else if (bToKeyCodes && c == 0x7F)
                    sbResult.Append("<DEL>");
                else if (bToHex)
                    sbResult.Append(((int)c).ToString("X2"));
                else
                    sbResult.Append(c);
            }
            return sbResult.ToString();
        }

        #region Implementation

        static void CheckResult(ImagerResult res)
        {
            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// The message window forwards flashing messages only while the flag is set, so it is
        /// set for the call alone.
        /// </summary>
        static void Upgrade(Func<string, ImagerResult> flash, string strFileName)
        {
            ImagerResult res;

            ImagerMessageWindow.bCodeDownloadInProgress = true;
            try
            {
                res = flash(strFileName);
            }
            finally
            {
                ImagerMessageWindow.bCodeDownloadInProgress = false;
            }
            CheckResult(res);
        }

        void OnBarcode(Object obj, CBarcodeEvent e)
        {
            if (barcodeEvent != null)
                barcodeEvent(this, e);
        }

        void OnIQBarcode(Object obj, CBarcodeEvent e)
        {
            if (iqBarcodeEvent != null)
                iqBarcodeEvent(this, e);
        }

        void OnImage(Object obj, CImageEvent e)
        {
            if (imageEvent != null)
                imageEvent(this, e);
        }

        void OnIQImage(Object obj, CImageEvent e)
        {
            if (iqImageEvent != null)
                iqImageEvent(this, e);
        }

        void OnText(Object obj, CTextEvent e)
        {
            if (textMsgEvent != null)
                textMsgEvent(this, e);
        }

        void OnProgress(Object obj, CTransferProgress e)
        {
            if (transferEvent != null)
                transferEvent(this, e);
        }

        void OnFlashing(Object obj, CFlashingEvent e)
        {
            if (flashingEvent != null)
                flashingEvent(this, e);
        }

        /// <summary>
        /// Hotkeys are registered per window, so only the instance whose window received the key
        /// handles it.
        /// </summary>
        void OnHotKey(Object obj, CHotKey e)
        {
            HotKeyEventHandler handler;

            if (obj != m_msgWindow)
                return;

            if (m_localHotKeys.TryGetValue(e.HotKey, out handler) && handler != null)
                handler(this, e);

            if (e.HotKey == m_nGlobalHotKey && globalHotKeyEvent != null)
                globalHotKeyEvent(this, e);
        }

        void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                m_bDisposed = true;

                try
                {
                    Disconnect();
                }
                catch (ImagerException)
                { }

                ImagerMessageWindow.barcodeEvent -= new ImagerMessageWindow.BarcodeEventHandler(OnBarcode);
                ImagerMessageWindow.intelBarcodeEvent -= new ImagerMessageWindow.IntelBarcodeEventHandler(OnIQBarcode);
                ImagerMessageWindow.imageEvent -= new ImagerMessageWindow.ImageEventHandler(OnImage);
                ImagerMessageWindow.intelImageEvent -= new ImagerMessageWindow.IntelImageEventHandler(OnIQImage);
                ImagerMessageWindow.textEvent -= new ImagerMessageWindow.TextEventHandler(OnText);
                ImagerMessageWindow.progressEvent -= new ImagerMessageWindow.TransferProgressEventHandler(OnProgress);
                ImagerMessageWindow.flashingEvent -= new ImagerMessageWindow.FlashingEventHandler(OnFlashing);
                ImagerMessageWindow.hotKeyEvent -= new ImagerMessageWindow.HotKeyEventHandler(OnHotKey);

                Alloc.sysLocalFree(m_imgStruct.m_bufferPtr);

                if (bDisposing)
                {
                    foreach (int nKeyCode in new List<int>(m_localHotKeys.Keys))
                        UnRegisterLocalHotKey((TriggerKeys)nKeyCode);
                    UnRegisterGlobalHotKey();
                    m_msgWindow.Dispose();
                }
            }
        }

        #endregion
    }
}
