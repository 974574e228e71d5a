/*
 * Wraps one ImagerSdk instance as a designer-visible component that re-raises the SDK's events and
 * exposes its COM port and a local hot key as properties. The constructor attaches private
 * forwarders to seven SDK events, and each forwarder invokes the matching delegate field that the
 * public event accessors fill, so callers subscribe to this component rather than to the SDK. The
 * hot key works differently: the HotKey setter hands its forwarder to RegisterLocalHotKey and
 * records the result in bHotkeyRegistered. Dispose reverses both, unregistering the hot key and
 * detaching the forwarders before disposing the SDK object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Honeywell.WinForms.JALRIVO.SDK;

namespace Honeywell.WinForms.JALRIVO.SdkComponent
{
    [ToolboxBitmapAttribute(typeof(SdkComponent), "Honeywell.WinForms.JALRIVO.SdkComponent.SdkComponent.bmp")]
    [DefaultProperty("commPort")]
    [DefaultEvent("OnBarcodeEvent")]
    [Category("Hand Held Imager")]
    [Description("Hand Held Imager SDK .NET component. This component allows you to hook SDK events and set the communications port through the VS 2005 designer.")]
    public class SdkComponent : Component, IDisposable
    {

        /// <summary>
        /// Set from the AppDomain's friendly name in the constructor; while true, the HotKey setter
        /// neither registers nor unregisters keys.
        /// </summary>
        private bool bRunningInTheDesigner;
        private TriggerKeys hotKey;
        private HotKeyModifiers hotKeyMod;
        /// <summary>
        /// Holds the return value of the last RegisterLocalHotKey call and is cleared after each
        /// unregister; the setters and Dispose read it to decide whether a key must be unregistered
        /// first.
        /// </summary>
        private bool bHotkeyRegistered;
        /// <summary>
        /// Makes repeated Dispose calls no-ops once the first one has finished.
        /// </summary>
        private bool bDisposed = false;
        /// <summary>
        /// Subscriber lists behind the public events; each stays null until a handler is added,
        /// which is why every forwarder checks for null before invoking.
        /// </summary>
        private ImagerSdk.BarcodeEventHandler barcodeEvent = null;
        private ImagerSdk.IQBarcodeEventHandler iqBarcodeEvent = null;
        private ImagerSdk.IQImageEventHandler iqImageEvent = null;
        private ImagerSdk.ImageEventHandler imageEvent = null;
        private ImagerSdk.TextMsgEventHandler textEvent = null;
        private ImagerSdk.TransferProgressHandler transferProgressEvent = null;
        private ImagerSdk.FlashingFirmwareBootCodeHandler flashingEvent = null;
        private ImagerSdk.HotKeyEventHandler hotKeyEvent = null;
        private System.ComponentModel.IContainer components;

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs when an asynchronous barcode is received.")]
        public event ImagerSdk.BarcodeEventHandler BarcodeRecieved
        {
            add { barcodeEvent += value; }
            remove { barcodeEvent -= value; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs when an asynchronous IQ barcode is received.")]
        public event ImagerSdk.IQBarcodeEventHandler IQBarcodeReceived
        {
            add { iqBarcodeEvent += value; }
            remove { iqBarcodeEvent -= value; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs when an asynchronous IQ image is received.")]
        public event ImagerSdk.IQImageEventHandler IQImageRecieved
        {
            add { iqImageEvent += value; }
            remove { iqImageEvent -= value; }
        }
        
        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs when an asynchronous image is received.")]
        public event ImagerSdk.ImageEventHandler ImageReceived
        {
            add { imageEvent += value; }
            remove { imageEvent -= value; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs when a text message is received from the imager.")]
        public event ImagerSdk.TextMsgEventHandler TextMessageReceived
        {
            add { textEvent += value; }
            remove { textEvent -= value; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs as image data or firmware/bootcode is transfered from/to the imager.")]
        public event ImagerSdk.TransferProgressHandler TransferProgressReceived
        {
            add { transferProgressEvent += value; }
            remove { transferProgressEvent -= value; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs while the imager is flashing firmware or bootcode into memory.")]
        public event ImagerSdk.FlashingFirmwareBootCodeHandler FlashingStatusReceived
        {
            add { flashingEvent += value; }
            remove { flashingEvent -= value; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("Occurs when the HotKey is pressed.")]
        public event ImagerSdk.HotKeyEventHandler HotKeyReceived
        {
            add { hotKeyEvent += value; }
            remove { hotKeyEvent -= value; }
        }
        
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so the
        /// subscriptions in the constructor always have an instance to attach to.
        /// </summary>
        ImagerSdk imager = new ImagerSdk();  // Our main object
        

        [Browsable(true)]
        public SdkComponent()
        {
            InitializeComponent();
            // True only when the friendly name equals "DefaultDomain"; the value is fixed for the
            // component's lifetime.
            bRunningInTheDesigner = AppDomain.CurrentDomain.FriendlyName == "DefaultDomain";

            // The hot key forwarder is not attached here; the HotKey setter passes it as the
            // callback when it registers a key.
            imager.barcodeEvent += new ImagerSdk.BarcodeEventHandler(this.OnBarcodeEvent);
            imager.flashingEvent += new ImagerSdk.FlashingFirmwareBootCodeHandler(this.OnFlashingEvent);
            imager.imageEvent += new ImagerSdk.ImageEventHandler(this.OnImageEvent);
            imager.iqBarcodeEvent += new ImagerSdk.IQBarcodeEventHandler(this.OnIQBarcodeEvent);
            imager.iqImageEvent += new ImagerSdk.IQImageEventHandler(this.OnIQImageEvent);
            imager.textMsgEvent += new ImagerSdk.TextMsgEventHandler(this.OnTextMessageEvent);
            imager.transferEvent += new ImagerSdk.TransferProgressHandler(this.OnTransferProgressEvent);
        }

       
        /// <summary>
        /// Relays the SDK's event to this component's subscribers with the same sender and
        /// argument; with no subscribers it does nothing. The forwarders below follow the same
        /// pattern.
        /// </summary>
        [Browsable(false)]
        private void OnBarcodeEvent(object obj, CBarcodeEvent barcodeEvent)
        {
            if (this.barcodeEvent != null)
                this.barcodeEvent(obj, barcodeEvent);
        }

        [Browsable(false)]
        private void OnImageEvent(object obj, CImageEvent imageEvent)
        {
            if (this.imageEvent != null)
                this.imageEvent(obj, imageEvent);
        }

        [Browsable(false)]
        private void OnIQBarcodeEvent(object obj, CBarcodeEvent iqBarcodeEvent)
        {
            if (this.iqBarcodeEvent != null)
                this.iqBarcodeEvent(obj, iqBarcodeEvent);
        }

        [Browsable(false)]
        private void OnIQImageEvent(object obj, CImageEvent iqImageEvent)
        {
            if (this.iqImageEvent != null)
                this.iqImageEvent(obj, iqImageEvent);
        }

        [Browsable(false)]
        private void OnTextMessageEvent(object obj, CTextEvent textEvent)
        {
            if (this.textEvent != null)
                this.textEvent(obj, textEvent);
        }

        [Browsable(false)]
        private void OnTransferProgressEvent(object obj, CTransferProgress transferProgressEvent)
        {
            if (this.transferProgressEvent != null)
                this.transferProgressEvent(obj, transferProgressEvent);
        }

        [Browsable(false)]
        private void OnFlashingEvent(object obj, CFlashingEvent  flashingEvent)
        {
            if (this.flashingEvent != null)
                this.flashingEvent(obj, flashingEvent);
        }

        /// <summary>
        /// Reaches subscribers only after the HotKey setter has registered a key with this method
        /// as its callback.
        /// </summary>
        [Browsable(false)]
        private void OnHotKeyEvent(object obj, CHotKey hotKeyEvent)
        {
            if (this.hotKeyEvent != null)
                this.hotKeyEvent(obj, hotKeyEvent);
        }

        /// <summary>
        /// Returns the same instance the component forwards events from, so settings made through
        /// it and through commPort act on one object.
        /// </summary>
        [Browsable(false)]
        [Category("SdkComponent")]
        [Description("Instance of the MatrixSDK used to communicate with the imager.")]
        public ImagerSdk Imager
        {
            get { return imager; }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("COM port used if Connect() called (no parameter version).")]
        public eCommPort commPort 
        {
            get
            {
                // No copy is kept here; the port lives only in the SDK object.
                return imager.commPort;
            }
            set
            {
                imager.commPort = value;
            }   
        }

        [Browsable(true)]
        [Category("SdkComponent")]
        [Description("System HotKey which can be used as a trigger key. You must hook the HotKeyReceived event to receive HotKey notification.")]
        public TriggerKeys HotKey
        {
            get
            {
                return hotKey;
            }
            set
            {
                // Any ImagerException is swallowed, leaving state as it was at the throw: changing
                // from key A to key B unregisters A and clears the flag, stores B, and if
                // registering B then throws, hotKey reads B while the flag stays false.
                try
                {
                    // Unregisters only when the key actually changes; assigning the same key while
                    // registered skips this step but still reaches the registration call below.
                    if (bHotkeyRegistered && hotKey != value && !bRunningInTheDesigner)
                    {
                        imager.UnRegisterLocalHotKey(hotKey);
                        bHotkeyRegistered = false;
                    }
                    hotKey = value;
                    // TK_NONE means no hotkey, and nothing is registered for it.
                    if (hotKey != TriggerKeys.TK_NONE && !bRunningInTheDesigner)
                    {
                        // The modifier in use is whatever hotKeyMod holds now, so set
                        // HotKeyModifier before or after HotKey and the latest pair wins.
                        bHotkeyRegistered = imager.RegisterLocalHotKey(hotKey, hotKeyMod, new ImagerSdk.HotKeyEventHandler(OnHotKeyEvent));
                    }
                }
                catch (ImagerException) { }
            }
        }

        [Browsable(true)]
        [Category("SdkComponent")]
		[Description("HotKey modifier. (Used in sequence with hotkey to cause the hotkey event to fire).")]
        public HotKeyModifiers HotKeyModifier
        {
            get { return hotKeyMod; }
            set
            {
                // A changed modifier needs a fresh registration, so the current key is
                // unregistered first; setting the same modifier leaves the registration alone.
                if (bHotkeyRegistered && hotKeyMod != value)
                {
                    imager.UnRegisterLocalHotKey(hotKey);
                    bHotkeyRegistered = false;
                }
                hotKeyMod = value;
                // Re-assigning the stored key runs the HotKey setter, which registers it with the
                // new hotKeyMod; with TK_NONE there is nothing to register.
                if (hotKey != TriggerKeys.TK_NONE)
                {
                    HotKey = hotKey;
                }
            }
        }

        /// <summary>
        /// Unregisters the hot key and detaches the forwarders on every first call, then disposes
        /// owned objects only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!bDisposed)
            {
                // Skipped when no key is registered, so disposal makes no SDK hot key calls in
                // that case.
                if (bHotkeyRegistered)
                {
                    try
                    {
                        // Setting the key to TK_NONE routes through the setter, which unregisters the
                        // current key. The setter skips registration for TK_NONE, so the key is not
                        // registered again.
                        HotKey = TriggerKeys.TK_NONE;
                    }
                    catch (Exception) { }
                }
                // Removing a freshly built delegate works because delegate removal matches on
                // target and method, so this detaches the forwarders added in the constructor; it
                // runs whether or not disposing is true.
                imager.barcodeEvent -= new ImagerSdk.BarcodeEventHandler(OnBarcodeEvent);
                imager.flashingEvent -= new ImagerSdk.FlashingFirmwareBootCodeHandler(OnFlashingEvent);
                imager.imageEvent -= new ImagerSdk.ImageEventHandler(OnImageEvent);
                imager.iqBarcodeEvent -= new ImagerSdk.IQBarcodeEventHandler(OnIQBarcodeEvent);
                imager.iqImageEvent -= new ImagerSdk.IQImageEventHandler(OnIQImageEvent);
                imager.textMsgEvent -= new ImagerSdk.TextMsgEventHandler(OnTextMessageEvent);
                imager.transferEvent -= new ImagerSdk.TransferProgressHandler(OnTransferProgressEvent);

                // Managed objects are disposed only on the disposing path, as the standard
                // Dispose(bool) pattern expects.
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    if(imager != null)
                        imager.Dispose();
                }
                base.Dispose(disposing);
                // Set only after base.Dispose returns, so an exception before this line leaves the
                // flag false.
                bDisposed = true;
            }
        }

 

        /// <summary>
        /// Creates the container that Dispose disposes when disposing is true; the constructor
        /// calls it first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
