using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using Honeywell.WinForms.JALRIVO.SDK;
using Honeywell.WinForms.JALRIVO.Utility;

namespace Honeywell.WinForms.JALRIVO.ImageControl
{

	[Description("Control derrived from PictureBox which provides designer drag and drop capability" +
	" for capturing and displaying images from a Hand Held Imager."), Category("Hand Held Imager"),
	DefaultEvent("DataEvent"),
	DefaultProperty("AutoScan"),
	ToolboxBitmap(typeof(ImageControl), "Honeywell.WinForms.JALRIVO.ImageControl.ImageControl.bmp")]
	public class ImageControl : UserControl
	{
		#region Data Event Delegates
		public delegate void DataEventHandler(object theImageControl, DataEvent dataEvent);
		public delegate void TransferProgressEventHandler(object theImageControl,
		CTransferProgress transferProgress);
		public delegate void FlashingEventHandler(object theImageControl,
		CFlashingEvent flashingEvent);
		#endregion
		#region ImageDisplayMode Enum
		[Browsable(true)] public enum ImageDisplayMode
		{
			Normal,
			/// <summary>
			/// Enum values mirror PictureBoxSizeMode, so ImageDisplay can cast between them
			/// directly. Normal is 0, as in PictureBoxSizeMode.
			/// </summary>
			Centered = (int)PictureBoxSizeMode.CenterImage,
			ScaledToFit = (int)PictureBoxSizeMode.Zoom,
		}
		#endregion
		#region AutoScan Properties
		private bool bAutoScan = true;
		#endregion
		#region Hot Key Related Properties
		private TriggerKeys nTriggerKey = TriggerKeys.TK_F9;
		#endregion
		#region Auto Sounds Properties
		private bool bAutoSounds = true;
		private string goodBeepSound = "GoodBeep.wav";
		private string errorBeepSound = "ErrorBeep.wav";
		#endregion
		#region Display Image Properties
		private bool bDisplayImage = true;
		private bool bControlActive = true;
		#endregion
		#region TimerSetup
		private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		#endregion
		#region ScrollBarSetup
		System.Windows.Forms.Timer scrollTimer = new System.Windows.Forms.Timer();
		VScrollBar vScroll = new VScrollBar();
		HScrollBar hScroll = new HScrollBar();
		ScrollBars m_scrollBars = ScrollBars.Both;
		/// <summary>
		/// These are the scroll ranges used before any image arrives. InitializeImagePosition
		/// replaces them with the real image excess.
		/// </summary>
		const int	minScrollValue = 0, maxVertScrollValue = ImgMax.y, maxHorizScrollValue = ImgMax.x,
			vThumbSize = 120, hThumbSize = 162;
        Point lastMousePos = new Point(-1, -1);
        Point mousePos = new Point(0, 0);
        Point upperLeftVisible = new Point(0, 0);
        int vScrollMax = maxVertScrollValue;
        int hScrollMax = maxHorizScrollValue;
        /// <summary>
        /// -1 means nothing has been saved for that axis.
        /// </summary>
        Point savedScrollBarPos = new Point(-1, -1);
		#endregion
		#region Local Member Variables
		private const int WM_KEYDOWN = 0x100;
		private const int WM_KEYUP = 0x101;
		private const int WM_MOUSEMOVE = 0x200;
		private ImagerSdk imager = new ImagerSdk();
		private TextMessage textMsg = new TextMessage();
		private ImageData image = new ImageData();
        private bool bRunningInTheDesigner = false;
        private bool bKeyDown = false;
        private bool bValidImage = false;
		private bool bScanInProcess = false;
		private bool bInitialized = false;
		private bool bHotKeyTrigger = false;
		private bool bHotKeyRegistered = false;
		private bool bImagerConnected = false;
		TriggerKeys nHotKey = TriggerKeys.TK_NONE;
        HotKeyModifiers hotKeyMods = HotKeyModifiers.ModNone;
        private bool bMouseDown = false;
		private bool bSkipRedrawVScroll = false;
		private bool bSkipRedrawHScroll = false;
		private int vScrollWidth = 0;
		private int hScrollHeight = 0;
		private int yImageExcess = 0;
		private int xImageExcess = 0;
		private bool bUpgradeActive = false;
		private ImagerSdk.HotKeyEventHandler globalHotKeyHandler = null;
		private bool bDisposed = false;
		private eCommPort localPort = eCommPort.LAST_COM_PORT;
		private bool bPreviewImage = false;
		private bool bUpdatingScreen = false;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox imageBox;
		/// <summary>
		/// Two sequential ints, laid out like the Win32 POINT that GetCursorPos fills.
		/// </summary>
		private struct CursorPoint
		{
			public CursorPoint(int x, int y)
			{
				this.X = x;
				this.Y = y;
			}
			public int X;
			public int Y;
		};
        [System.Runtime.InteropServices.DllImport("User32.dll")]
		static extern bool GetCursorPos(ref CursorPoint curPos);
		#endregion
		#region Data Event Declarations
		[Browsable(true),
		Description("Occurs whenever an image or text message is received from the imager."),
		Category("Data Events")]
		public event DataEventHandler DataEvent;
		[Browsable(true),
		Description("Occurs as image data or firmware/bootcode is transfered from/to the imager."),
		Category("Data Events")]
		public event TransferProgressEventHandler TransferProgressEvent;
		[Browsable(true),
		Description("Occurs while the imager is flashing firmware or bootcode into memory."),
		Category("Data Events")]
		public event FlashingEventHandler FlashingStatusEvent;
		#endregion
		#region Client Methods
		#region Default Constructor
		/// <summary>
		/// Constructor for the ImageControl
		/// </summary>
		[Browsable(true)]
		public ImageControl()
		{
			//
			// Required for Windows Form Designerapp support
			//
			InitializeComponent();
			// Double buffering with all painting in WM_PAINT reduces flicker while dragging and
			// scrolling.
			SetStyle(ControlStyles.UserPaint | ControlStyles.DoubleBuffer |
				ControlStyles.AllPaintingInWmPaint, true);
			UpdateStyles();
			// Designer detection is by AppDomain name. Local hotkey registration is skipped when
			// this is true, so that a hosting designer does not grab the key.
			bRunningInTheDesigner =
				(AppDomain.CurrentDomain.FriendlyName == "DefaultDomain") ? true : false;
			// Set after InitializeComponent, so the Location and Size setters skip scroll layout
			// while the designer code is still running.
			bInitialized = true;
			imager.imageEvent += new ImagerSdk.ImageEventHandler(ReceivedTriggeredImage);
			imager.textMsgEvent += new ImagerSdk.TextMsgEventHandler(ReceivedTextMsg);
			imager.transferEvent += new ImagerSdk.TransferProgressHandler(ReceivedTransferProgress);
			imager.flashingEvent += new ImagerSdk.FlashingFirmwareBootCodeHandler(ReceivedFlashingEvent);
			//
			//Setup all of the scrolling capability
			//
            vScroll.ValueChanged += new EventHandler(vScrollBarValueChanged);
            hScroll.ValueChanged += new EventHandler(hScrollBarValueChanged);
			vScroll.Minimum = minScrollValue;
			vScroll.LargeChange = maxVertScrollValue / 10;
			vScroll.SmallChange = vScroll.LargeChange / 10;
			// WinForms scroll bars can only reach Maximum - LargeChange + 1, so Maximum is padded
			// by LargeChange to make the top value reachable. With 960: LargeChange is 96 and
			// Maximum is 960 - 1 + 96 = 1055, so the highest Value is exactly 960.
			vScroll.Maximum = maxVertScrollValue - 1 + vScroll.LargeChange;
			hScroll.Minimum = minScrollValue;
			hScroll.LargeChange = maxHorizScrollValue / 10;
			hScroll.SmallChange = hScroll.LargeChange / 10;
			// LargeChange reads back no larger than the default range (101) until Maximum is
			// raised, so the 128 just set is added as such: Maximum is 1407, the top Value 1280.
			hScroll.Maximum = maxHorizScrollValue - 1 + maxHorizScrollValue / 10;
			vScroll.Parent = this;
			vScroll.Visible = true;
			vScroll.Enabled = true;
			vScroll.Show();
			hScroll.Parent = this;
			hScroll.Visible = true;
			hScroll.Enabled = true;
			hScroll.Show();
			timer.Interval = 100;
			timer.Tick += new EventHandler(TimerEvent);
			// Starts the deferred initial layout described in TimerEvent.
			timer.Enabled = true;
			scrollTimer.Interval = 100;
			scrollTimer.Tick += new EventHandler(ScrollTimerEvent);
		}
		#endregion
		#region Local Event Delegates
		[Browsable(false)]
		private void ReceivedTriggeredImage(object obj, CImageEvent imageEvent)
		{
			// While the control is inactive, incoming images are dropped entirely: no display, no
			// event and no sound. The capture has ended all the same, so the busy flag and a
			// hotkey's key-down flag are cleared here as they are below.
			if (!bControlActive)
			{
				bScanInProcess = false;
				bKeyDown = bKeyDown && !bHotKeyTrigger;
				return;
			}
			bValidImage = true;
			// A hotkey capture may happen without focus, so key-up may never reach
			// PreProcessMessage. bKeyDown is therefore cleared when the image arrives.
			if (bHotKeyTrigger)
			{
				bKeyDown = false;
			}
			if (imageEvent.nResult != ImagerResult.RESULT_SUCCESS)
			{
				bValidImage = false;
			}
			// The stored image is replaced even on a failed result. DataEvent's result code is
			// what tells the handler whether ImgData holds a good image.
			image = imageEvent.Image;
			DisplayImage();
			// This is where an asynchronous capture started by CaptureImageNoWait or the trigger
			// key clears the in-progress flag (in the inactive branch above when dropped).
			bScanInProcess = false;
			if (DataEvent != null)
			{
				DataEvent(this, new DataEvent(imageEvent.nResult, EventType.ET_IMAGE));
			}
			// No sound is played for preview images. A failed result plays the error sound.
			if (bAutoSounds && !bPreviewImage)
			{
				PlaySounds(bValidImage);
			}
		}
		[Browsable(false)]
		private void ReceivedTextMsg(object obj, CTextEvent textEvent)
		{
			if (!bControlActive)
			{
				return;
			}
			textMsg.message = textEvent.Text.message;
			textMsg.length = textEvent.Text.length;
			if (DataEvent != null)
			{
				// Text messages always report RESULT_SUCCESS. The text itself is read through
				// TextMsgData.
				DataEvent(this, new DataEvent(ImagerResult.RESULT_SUCCESS, EventType.ET_TEXT_MSG));
			}
		}
		[Browsable(false)]
		private void OnLocalHotKey(object obj, CHotKey hotKey)
		{
			if (bControlActive)
			{
				if (!bKeyDown)
				{
					bKeyDown = true;
					bHotKeyTrigger = true;
					// Passing nulls uses the imager's current acquisition and transfer settings,
					// and the hotkey path does not set bScanInProcess.
					imager.CaptureImageNoWait(null, null);
				}
			}
		}
		[Browsable(false)]
		private void ReceivedTransferProgress(object obj, CTransferProgress transferProgress)
		{
			if (TransferProgressEvent != null)
			{
				TransferProgressEvent(this, transferProgress);
			}
		}
		[Browsable(false)]
		private void ReceivedFlashingEvent(object obj, CFlashingEvent flashingEvent)
		{
			// Flashing status is forwarded only while UpgradeFirmware or UpgradeBootCode is
			// running.
			if (bUpgradeActive)
			{
				if (FlashingStatusEvent != null)
				{
					FlashingStatusEvent(this, flashingEvent);
				}
			}
		}
		[Browsable(false)]
		private void DisplayImage()
		{
			if (bDisplayImage)
			{
				this.imageBox.Image =
					ImageFromBuffer.GetImageFromBuffer(image.imgWidth, image.imgHeight, image.buffer);
				ResetScrollBars();
				InitializeImagePosition();
				ResizeImageView();
			}
		}
		[Browsable(false)]
		private void TimerEvent(object obj, EventArgs args)
		{
			// This is a one-shot timer started in the constructor. The first layout is deferred
			// until the control exists, and is skipped if it is not visible at that first tick.
			timer.Enabled = false;
			if (this.Visible)
			{
				ResetScrollBars();
				ResizeImageView();
			}
		}
		[Browsable(false)]
		private void ScrollTimerEvent(object obj, EventArgs args)
		{
			// This is a one-shot timer: it disables itself and is re-armed by the next drag
			// movement.
			scrollTimer.Enabled = false;
			this.imageBox.Refresh();            
		}
		[Browsable(false)]
		private void RedrawImageFromScrollPosition()
		{
			int vScrollWidth = (vScroll.Visible) ? vScroll.Width : 0;
			int hScrollHeight = (hScroll.Visible) ? hScroll.Height : 0;
			int xOffset = 0, yOffset = 0;
			if (!hScroll.Visible)
			{
				xOffset = -this.imageBox.Location.X;
			}
			else
			{
				xOffset = hScroll.Value;
			}
			yOffset = (vScroll.Visible) ? vScroll.Value : -imageBox.Location.Y;
			// imageBox is moved to a negative Location by the offset and grown by the same amount.
			// Its right and bottom edges then stay at the visible edge next to the scroll bars.
			this.imageBox.Size = new Size(this.Size.Width - vScrollWidth + xOffset,
										  this.Size.Height - hScrollHeight + yOffset);
			// A negative Location shifts the picture up and left by the scroll value. A PictureBox
			// in Normal mode draws from its own top-left corner.
			this.imageBox.Location = new Point(-xOffset, -yOffset);
			upperLeftVisible = new Point(xOffset, yOffset);
        }
        [Browsable(false)]
        private void hScrollBarValueChanged(object sender, EventArgs e)
        {
            if (hScroll.Visible && hScroll.Enabled)
            {
                if (!bSkipRedrawHScroll)
                {        
					RedrawImageFromScrollPosition();
                }
                // The flag is cleared on every change, so it suppresses only the one programmatic
                // Value set that raised it. Later user scrolling redraws normally.
                bSkipRedrawHScroll = false;
                hScroll.Refresh();
            }
        }
        [Browsable(false)]
        private void vScrollBarValueChanged(object sender, EventArgs e)
        {
			if (vScroll.Visible && vScroll.Enabled)
            {
                if (!bSkipRedrawVScroll)
                {
					RedrawImageFromScrollPosition();
                }
                // Cleared each time for the same reason as the horizontal flag: only the next
                // change is skipped.
                bSkipRedrawVScroll = false;
                this.vScroll.Refresh();
            }
        }
        [Browsable(false)]
        protected void OnMouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
			this.Focus();
            // Dragging is enabled only in Normal mode. The flag check ignores a second button
            // press during a drag.
            if (this.imageBox.SizeMode == PictureBoxSizeMode.Normal && !bMouseDown)
            {
                this.Cursor = Cursors.SizeAll;
                bMouseDown = true;
                // Screen coordinates come from GetCursorPos rather than the event's own
                // coordinates. Those are relative to imageBox, which moves during the drag, and
                // would corrupt the deltas.
                CursorPoint curPos = new CursorPoint(0, 0);
                GetCursorPos(ref curPos);
                mousePos = lastMousePos = new System.Drawing.Point(curPos.X, curPos.Y);
            }
        }
        [Browsable(false)]
        protected void OnMouseUp(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
			this.Focus();
            // OnMouseDown starts a drag in preview mode too, so the release ends it in either mode.
            if (this.imageBox.SizeMode == PictureBoxSizeMode.Normal)
            {
                bMouseDown = false;
                this.Cursor = Cursors.Arrow;
                this.imageBox.Refresh();
            }
        }
        [Browsable(false)]
        protected void OnMouseMove(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (bMouseDown && !bUpdatingScreen)
            {
                CursorPoint curPos = new CursorPoint(0, 0);
                GetCursorPos(ref curPos);
                mousePos = new System.Drawing.Point(curPos.X, curPos.Y);
                UpdateImagePosition();
            }
        }
        [Browsable(false)]
        private bool UpdateImagePosition()
        {
            // This guards against reentry. OnMouseMove skips any move that arrives while a
            // repositioning is still in progress.
            bUpdatingScreen = true;
            if (bMouseDown)
            {
                if (lastMousePos.X == mousePos.X &&
                       lastMousePos.Y == mousePos.Y)
                {
                    bUpdatingScreen = false;
                    return false;
                }
                // A positive dx means the cursor moved left, so the image moves left: Location.X
                // decreases, clamped at -xImageExcess.
                int dx = lastMousePos.X - mousePos.X;
                int dy = lastMousePos.Y - mousePos.Y;
                int extentX = (vScroll.Visible) ? vScroll.Width + 1 : 0;
                int extentY = (hScroll.Visible) ? hScroll.Height + 1 : 0;
                int xScrollPos = -1, yScrollPos = -1;
                Point nPosition = new Point(imageBox.Location.X, imageBox.Location.Y);
                Size nSize = new Size(imageBox.Width, imageBox.Height);
                extentX = Size.Width - extentX;
                extentY = Size.Height - extentY;
                // Horizontal dragging is only possible when the image is wider than the space left
                // beside the vertical bar.
                if (extentX < image.imgWidth && dx != 0)
                {
                    int xLoc = -this.imageBox.Location.X;
                    if (dx > 0 && xLoc < xImageExcess)
                    {
                        // The new X is clamped so the image never moves past its right edge. With
                        // Location.X = -100, dx = 30 and an excess of 118: 100 + 30 exceeds 118,
                        // so the result is -118.
                        xLoc = (xLoc + dx <= xImageExcess) ?
                            this.imageBox.Location.X - dx : -xImageExcess;
                        nPosition.X = xLoc;
                        // Width grows by the hidden amount, so the right edge of imageBox stays at
                        // the visible edge.
                        nSize.Width = extentX - xLoc;
                    }
                    else if (dx < 0 && xLoc > 0)
                    {
                        // Dragging right is clamped at 0, so the left edge of the image never
                        // leaves the control's left edge.
                        xLoc = (-dx <= xLoc) ? this.imageBox.Location.X - dx : 0;
                        nSize.Width = extentX - xLoc;
                        nPosition.X = xLoc;
                    }
                }
                if (extentY < image.imgHeight && dy != 0)
                {
                    int yLoc = -this.imageBox.Location.Y;
                    if (dy > 0 && yLoc < yImageExcess)
                    {
                        yLoc = (yLoc + dy <= yImageExcess) ?
                            this.imageBox.Location.Y - dy : -yImageExcess;
                        nPosition.Y = yLoc;
                        nSize.Height = extentY - yLoc;
                    }
                    else if (dy < 0 && yLoc > 0)
                    {
                        yLoc = (-dy <= yLoc) ? this.imageBox.Location.Y - dy : 0;
                        nSize.Height = extentY - yLoc;
                        nPosition.Y = yLoc;
                    }
                }
                if (hScroll.Visible)
                {
                    if (nPosition.X != imageBox.Location.X)
                    {
                        int scrollPos = -nPosition.X;
                        if (dx > 0)
                        {
                            // The scroll value mirrors the negated image position and is capped at
                            // hScrollMax. That keeps Value inside the range set by
                            // InitializeImagePosition.
                            xScrollPos = (scrollPos < hScrollMax) ?
                                scrollPos : hScrollMax;
                        }
                        else if (dx < 0)
                        {
                            xScrollPos = (scrollPos > hScroll.Minimum) ?
                                scrollPos : hScroll.Minimum;
                        }
                    }
                }
                if (vScroll.Visible)
                {
                    if (nPosition.Y != imageBox.Location.Y)
                    {
                        int scrollPos = -nPosition.Y;
                        if (dy > 0)
                        {
                            yScrollPos = (scrollPos < vScrollMax) ? scrollPos : vScrollMax;
                        }
                        else if (dy < 0)
                        {
                            yScrollPos = (scrollPos > vScroll.Minimum) ? scrollPos : vScroll.Minimum;
                        }
                    }
                }
                this.imageBox.Size = nSize;
                this.imageBox.Location = nPosition;
                if (hScroll.Visible || vScroll.Visible)
                {
                    // -1 means the axis did not move, and the bar is left unchanged.
                    if (xScrollPos >= 0)
                    {
                        // Setting Value raises ValueChanged. The drag has already placed imageBox,
                        // so this flag stops the handler from redrawing a second time from the
                        // scroll position.
                        this.bSkipRedrawHScroll = true;
                        hScroll.Value = xScrollPos;
                    }
                    if (yScrollPos >= 0)
                    {
                        this.bSkipRedrawVScroll = true;
                        vScroll.Value = yScrollPos;
                    }
                }
                // The refresh is deferred to the one-shot scroll timer, so a fast drag repaints at
                // most about once per 100 ms.
                if (!scrollTimer.Enabled)
                {
                    scrollTimer.Enabled = true;
                }
                // The last position advances only after a real move, so the next delta is measured
                // from here.
                lastMousePos.X = mousePos.X;
                lastMousePos.Y = mousePos.Y;
            }
            bUpdatingScreen = false;
            return bMouseDown;
        }
		[Browsable(false)]
		private void ResetScrollBars()
		{
			// With no image, a zoomed or centered mode, or preview mode, both bars are hidden
			// because there is nothing to scroll.
			if (imageBox.Image != null &&
				this.imageBox.SizeMode == PictureBoxSizeMode.Normal && !bPreviewImage)
			{
				vScroll.Minimum = minScrollValue;
				vScroll.Value = minScrollValue;
                vScroll.Enabled = true;
				// A bar is shown only when the chosen ScrollBars mode includes it and the image is
				// larger than the control in that direction.
				vScroll.Visible = ((m_scrollBars == ScrollBars.Vertical ||
					m_scrollBars == ScrollBars.Both) &&
		           ((Size.Height < image.imgHeight) || imageBox.Image == null)) ?
				   true : false;
				hScroll.Minimum = minScrollValue;
				hScroll.Value = minScrollValue;
                hScroll.Enabled = true;
				hScroll.Visible = ((m_scrollBars == ScrollBars.Horizontal ||
					m_scrollBars == ScrollBars.Both) &&
					((Size.Width < image.imgWidth) || imageBox.Image == null)) ?
					true : false;
			}
			else
			{
				vScroll.Visible = false;
				hScroll.Visible = false;
            }
            // Each visible bar reserves its size plus a 1-pixel gap, and this matches the sizes
            // used in ResizeImageView.
            vScrollWidth = (vScroll.Visible) ? vScroll.Width + 1 : 0;
            hScrollHeight = (hScroll.Visible) ? hScroll.Height + 1 : 0;
        }
		[Browsable(false)]
		private void ResizeImageView()
		{
            vScrollWidth = (vScroll.Visible) ? vScroll.Width + 1 : 0;
            hScrollHeight = (hScroll.Visible) ? hScroll.Height + 1 : 0;
			// Each layout starts from the top-left, so any drag or scroll offset is discarded
			// here.
			imageBox.Location = new Point(0, 0);
            imageBox.Size = new System.Drawing.Size(Size.Width - vScrollWidth, 
													Size.Height - hScrollHeight);
			if (imageBox.Image != null && this.imageBox.SizeMode == PictureBoxSizeMode.Normal)
			{
				if ((m_scrollBars == ScrollBars.Vertical ||
					m_scrollBars == ScrollBars.Both) &&
					(Size.Height < image.imgHeight || imageBox.Image == null))
				{
					vScroll.Visible = true;
                    vScroll.Enabled = (imageBox.Image != null) ? true : false;
					// The vertical bar sits at the right edge with a 1-pixel gap and stops above
					// the horizontal bar.
					vScroll.Location = new Point(Size.Width - (vScroll.Width + 1), 0);
					vScroll.Size = new Size(vScroll.Width, this.Height - hScrollHeight);
				}
				else
				{
					// An image shorter than the control is centered vertically: a 240-high image
					// in a 480-high control sits at y = 120.
					if (imageBox.Image != null && this.Height > image.imgHeight)
					{
						vScroll.Visible = false;
						this.imageBox.Size = new Size(this.imageBox.Size.Width, image.imgHeight);
						this.imageBox.Location = new Point(this.imageBox.Location.X,
							(this.Height - image.imgHeight) / 2);
					}
				}
				if ((m_scrollBars == ScrollBars.Horizontal ||
					m_scrollBars == ScrollBars.Both) &&
					(Size.Width < image.imgWidth || imageBox.Image == null))
				{
					hScroll.Visible = true;
                    hScroll.Enabled = (imageBox.Image != null) ? true : false;
					hScroll.Location = new Point(0, Size.Height - (hScroll.Height + 1));
					hScroll.Size = new Size(Size.Width - vScrollWidth + 1, hScroll.Size.Height);
				}
				else
				{
					// The same centering applies horizontally: a 320-wide image in a 640-wide
					// control sits at x = 160.
					if (imageBox.Image != null && this.Width > image.imgWidth)
					{
						hScroll.Visible = false;
						this.imageBox.Size = new Size(image.imgWidth, this.imageBox.Size.Height);
						this.imageBox.Location = new Point((this.Width - image.imgWidth) / 2,
							this.imageBox.Location.Y);
					}
				}
				this.imageBox.Refresh();
			}
		}
		[Browsable(false)]
		private void InitializeImagePosition()
		{
			if (imageBox.Image != null && this.imageBox.SizeMode == PictureBoxSizeMode.Normal && !bPreviewImage)
			{
                vScrollWidth = (vScroll.Visible) ? vScroll.Width + 1 : 0;
                hScrollHeight = (hScroll.Visible) ? hScroll.Height + 1 : 0;
                // This is how many image pixels do not fit above the horizontal bar, and it bounds
                // both dragging and the scroll range. A 960-high image in a 480-high control with
                // a 17-pixel bar plus a 1-pixel gap gives 960 - 462 = 498.
                yImageExcess = imageBox.Image.Height - (Size.Height - hScrollHeight);
				// An image smaller than the view has nothing to scroll, so the excess is clamped
				// to 0 rather than going negative.
				if (yImageExcess < 0)
				{
					yImageExcess = 0;
				}
				xImageExcess = imageBox.Image.Width - (Size.Width - vScrollWidth);
				if (xImageExcess < 0)
				{
					xImageExcess = 0;
				}
				vScrollMax = yImageExcess;
				vScroll.Minimum = minScrollValue;
				// Integer division that rounds up, so a small nonzero excess still gets a step of
				// at least 1. An excess of 5 gives (5 + 9) / 10 = 1.
				vScroll.LargeChange = (vScrollMax + 9) / 10;
				// Rounds up to one hundredth of the range. An excess of 818 gives (818 + 99) / 100
				// = 9.
				vScroll.SmallChange = (vScrollMax + 99) / 100;
				// Same padding as in the constructor, so the highest reachable Value equals the
				// hidden image excess. With an excess of 200: LargeChange = 20, SmallChange = 2,
				// Maximum = 219, and the top Value is 200.
				vScroll.Maximum = vScrollMax - 1 + vScroll.LargeChange;
				hScrollMax = xImageExcess;
				hScroll.Minimum = minScrollValue;
				hScroll.LargeChange = (hScrollMax + 9) / 10;
				hScroll.SmallChange = (hScrollMax + 99) / 100;
				hScroll.Maximum = hScrollMax - 1 + hScroll.LargeChange;
				if (this.imageBox.SizeMode == PictureBoxSizeMode.Normal)
				{
					upperLeftVisible = new Point(-imageBox.Location.X, -imageBox.Location.Y);
				}
			}
		}
		[Browsable(false)]
		private void imageBox_MouseEnter(object sender, System.EventArgs e)
		{
			this.OnMouseEnter(e);
		}
		[Browsable(false)]
		private void imageBox_MouseLeave(object sender, System.EventArgs e)
		{
			this.OnMouseLeave(e);
		}
		[Browsable(false)]
		private void imageBox_MouseHover(object sender, System.EventArgs e)
		{
			this.OnMouseHover(e);
		}
		[Browsable(false)]
		private void imageBox_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseWheel(e);
		}
		[Browsable(false)]
		private void imageBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseClick(e);
		}
		[Browsable(false)]
		private void imageBox_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseDoubleClick(e);
		}
		#endregion
		#region Message Process Methods
		/// <summary>
		/// Method used to process Windows messages.
		/// </summary> 
		[Browsable(false)]
		public override bool PreProcessMessage(ref Message msg)
		{
			if (bAutoScan)
			{
				// PreProcessMessage only sees keys while this control or a child has focus. The
				// trigger key therefore works only when focused, and the hotkey path covers the
				// unfocused case.
				if (msg.Msg == WM_KEYDOWN)
				{
					if (TriggerKey != TriggerKeys.TK_NONE)
					{
						if (msg.WParam.ToInt32() == (int)nTriggerKey)
						{
							// bKeyDown stays set until key-up, so keyboard auto-repeat does not
							// start further captures while the key is held.
							if (!bKeyDown && !bScanInProcess)
							{
								bScanInProcess = true;
								bKeyDown = true;
								try
								{
									imager.CaptureImageNoWait(null, null);
								}
								catch (ImagerException exc)
								{
									// No capture was started, so nothing will clear the flag later.
									bScanInProcess = false;
									if (exc.ResultCode == ImagerResult.RESULT_ERR_NOT_INITIALIZED)
									{
										// Returning false lets the key continue through normal
										// processing when the imager is not initialized.
										return false;
									}
								}
							}
							// Returning true consumes the trigger key even when no capture was
							// started, so it never reaches other handlers.
							return true;
						}
					}
				}
				else if (msg.Msg == WM_KEYUP)
				{
					int wParam = msg.WParam.ToInt32();
					// Key-up of either the trigger key or the hotkey re-arms capture. The key-up
					// is consumed.
					if ((wParam == (int)nTriggerKey && TriggerKey != TriggerKeys.TK_NONE) ||
						(wParam == (int)nHotKey && nHotKey != TriggerKeys.TK_NONE))
					{
						bKeyDown = false;
						bHotKeyTrigger = false;
						return true;
					}
				}
			}
			return base.PreProcessMessage(ref msg);
		}
		/// <summary>
		/// Mono's message loop hands only key-down and character messages to PreProcessMessage, so
		/// the key-up that re-arms the trigger key reaches it from here instead.
		/// </summary>
		[Browsable(false)]
		protected override void WndProc(ref Message msg)
		{
			if (msg.Msg == WM_KEYUP && PreProcessMessage(ref msg))
			{
				return;
			}
			base.WndProc(ref msg);
		}
		#endregion
		#region Local Control Property Access
		/// <summary>
		/// Property to get the current Image.  Used when you have multiple image controls in
		/// your application and only one comm port.  The idea is that you can snap the image
		/// back down from the appropriate control.
		/// </summary>
		[Browsable(false)]
		public new System.Drawing.Image Image
		{
			get { return imageBox.Image; }
			set
			{
				imageBox.Image = value;
				ResetScrollBars();
				InitializeImagePosition();
				ResizeImageView();
			}
		}
		/// <summary>
		/// Property to get the current image data.
		/// </summary>
		[Browsable(false)]
		public ImageData ImgData
		{
			get { return image; }
		}
		/// <summary>
		/// Property to get the current text message data.
		/// </summary>
		[Browsable(false)]
		public TextMessage TextMsgData
		{
			get { return textMsg; }
		}
		[Browsable(true)]
		public new Point Location
		{
			get { return base.Location; }
			set
			{
				base.Location = value;
				if (bInitialized)
				{
					ResetScrollBars();
					ResizeImageView();
				}
			}
		}
		[Browsable(true)]
		public new Size Size
		{
			get { return base.Size; }
			set
			{
				base.Size = value;
				// imageBox is resized too; ResizeImageView then shrinks it to leave room for the
				// bars.
				this.imageBox.Size = value;
				if (bInitialized)
				{
					ResetScrollBars();
					ResizeImageView();
				}
			}
		}
		[Browsable(true)]
		public new Color BackColor
		{
			get { return this.imageBox.BackColor; }
			set
			{
				this.imageBox.BackColor = value;
				// The color is kept on both, so the area around a centered or small image matches
				// the image background.
				base.BackColor = value;
			}
		}
		[Browsable(true),
			Description("Specify the method used to display the image in the control."),
			Category("Image Control")]
			public ImageDisplayMode ImageDisplay
			{
				get { return (ImageDisplayMode)this.imageBox.SizeMode; }
				set
				{
					// Changing mode recomputes scroll bars, because only Normal mode scrolls or
					// drags.
					this.imageBox.SizeMode = (PictureBoxSizeMode)value;
					ResetScrollBars();
					InitializeImagePosition();
					ResizeImageView();
				}
			}
		[Browsable(true),
		Description("Type of scroll bars to appear if image is larger than control."),
		Category("Image Control")]
		public ScrollBars ImgScrollBars
			{
			get { return m_scrollBars; }
			set
			{
				m_scrollBars = value;
				ResetScrollBars();
				InitializeImagePosition();
				ResizeImageView();
			}
		}
		/// <summary>
		/// Property to get and set the hot key.
		/// </summary>
		[Browsable(true),
		Description("Get/Set the trigger key. Active only when the image control has focus."),
		Category("Image Control")]
		public TriggerKeys TriggerKey
		{
			get { return nTriggerKey; }
			set { nTriggerKey = value;}
		}
		/// <summary>
		/// Property to get and set the image capture key for HotKey support.
		/// </summary>
		[Browsable(true),
		Description("Get/Set the key to use for the image capture HotKey. A HotKey can only be used by one control at a time."),
		Category("Image Control")]
		public TriggerKeys LocalHotKey
		{
			get { return nHotKey; }
			set
			{
				if (this.nHotKey != value)
				{
					if (this.bHotKeyRegistered && !bRunningInTheDesigner)
					{
						// The flag stays true if unregistering fails, so Dispose will try again.
						this.bHotKeyRegistered = !imager.UnRegisterLocalHotKey(this.nHotKey);
					}
					nHotKey = value;
					// TK_NONE means no hotkey: the old key is released and nothing new is
					// registered.
					if (this.nHotKey != TriggerKeys.TK_NONE && !bRunningInTheDesigner)
					{
						this.bHotKeyRegistered =
							imager.RegisterLocalHotKey(this.nHotKey, this.hotKeyMods,
							new ImagerSdk.HotKeyEventHandler(OnLocalHotKey));
					}
				}
			}
		}
		/// <summary>
		/// Property to get and set the image capture key modifiers for hot key support.
		/// </summary>
		[Browsable(true),
		Description("Get/Set the key modifiers for the HotKey."),
		Category("Image Control")]
		public HotKeyModifiers LocalHotKeyModifiers
		{
			get { return hotKeyMods; }
			set
			{
				if (this.hotKeyMods != value)
				{
					this.hotKeyMods = value;
					if (this.nHotKey != TriggerKeys.TK_NONE)
					{
						// Modifiers only take effect on registration, so the key is cleared
						// (unregistering it) and set again with the new modifiers.
						TriggerKeys tempKey = nHotKey;
						this.LocalHotKey = TriggerKeys.TK_NONE;
						this.LocalHotKey = tempKey;
					}
				}
			}
		}
		/// <summary>
		/// Property to get and set the AutoSounds property.
		/// </summary>
		[Browsable(true),
		Description("Get/Set use of beeper on image capture."),
		Category("Image Control")]
		public bool AutoSounds
		{
			get { return bAutoSounds; }
			set { bAutoSounds = value; }
		}
		/// <summary>
		///Property used to turn automatic image capture on trigger key
		/// or hotkey on and off.
		/// </summary>
		[Browsable(true),
		Description("Enable/Disable automatic image capture on trigger key or hotkey."),
		Category("Image Control")]
		public bool AutoScan
		{
			get { return bAutoScan; }
			set { bAutoScan = value; }
		}
		/// <summary>
		/// Property to enable and disable auto-display of image in the control.
		/// </summary>
		[Browsable(true),
		Description("Enable/Disable auto-display of image in the control."),
		Category("Image Control")]
		public bool DisplayImageInControl
		{
			get { return bDisplayImage; }
			set { bDisplayImage = value; }
		}
		/// <summary>
		/// Property to enable and disable actions ocurring on data events.
		/// (Turn control on and off.)
		/// </summary>
		[Browsable(true),
		Description("Enable/Disable control acting on data events (turn control on/off)."),
		Category("Image Control")]
		public bool ControlActive
		{
			get { return bControlActive; }
			set { bControlActive = value; }
		}
		/// <summary>
		/// Property to enable the default image capture to be a pre-defined Preview Mode.
		///
		/// This requires supported firmware.
		/// </summary>
		[Browsable(true),
		Description("Set default image capture to pre-defined Preview Mode."),
		Category("Image Control")]
		public bool PreviewImageMode
		{
			get { return bPreviewImage; }
			set { bPreviewImage = value; }
		}
		/// <summary>
		/// Property to get and set the name of the Wave File that PlaySounds(true) will play.
		/// </summary>
		[Browsable(false),
		Description("Name of the wave file played by the method PlaySounds(true)"),
		Category("Image Control")]
		public string PassSoundWaveFileName
		{
			get { return goodBeepSound; }
			set { goodBeepSound = value; }
		}
		/// <summary>
		/// Property to get and set the name of the Wave File to play when PlaySounds(false) is called.
		/// </summary>
		[Browsable(false),
		Description("Name of the wave file played by the method PlaySounds(false)"),
		Category("Image Control")]
		public string NotPassSoundWaveFileName
		{
			get { return errorBeepSound; }
			set { errorBeepSound = value; }
		}
		/// <summary>
		/// Property to get and set the commPort
		/// </summary>
		[Browsable(false)]
		public eCommPort commPort
		{
			get { return localPort; }
			set { localPort = value; }
		}
		/// <summary>
		/// Property to get current imager beeper configuration.
		/// </summary>
		[Browsable(false)]
		public BeeperConfig beeperCfg
		{
			get { return imager.beeperCfg; }
		}
		/// <summary>
		/// Property to get current imager trigger settings.
		/// </summary>
		[Browsable(false)]
		public TriggerConfig triggerCfg
		{
			get { return imager.triggerCfg; }
		}
		/// <summary>
		/// Property to get current imager power settings.
		/// </summary>
		[Browsable(false)]
		public PowerSettings powerCfg
		{
			get { return imager.powerCfg; }
		}
		/// <summary>
		/// Property to get current serial port settings of the imager.
		/// </summary>
		[Browsable(false)]
		public SerialPortConfig serialPortCfg
		{
			get { return imager.serialPortCfg; }
		}
		/// <summary>
		/// Property to get imager version data.
		/// </summary>
		[Browsable(false)]
		public VersionData versionInfo
		{
			get { return imager.versionInfo; }
		}
		/// <summary>
		/// Property to get the imager capabilities.
		/// </summary>
		[Browsable(false)]
		public ImagerCaps imgrCaps
		{
			get { return imager.imgrCaps; }
		}
		/// <summary>
		/// Property to get operational engine information.
		/// </summary>
		[Browsable(false)]
		public EngineInfo engInfo
		{
			get { return imager.engInfo; }
		}
		/// <summary>
		/// Property to get the current image acquisition settings.
		/// </summary>
		[Browsable(false)]
		public ImageAcquisition imgAcqu
		{
			get { return imager.imgAcqu; }
		}
		/// <summary>
		/// Property to get the current image transfer settings.
		/// </summary>
		[Browsable(false)]
		public ImageTransfer imgTrans
		{
			get { return imager.imgTrans; }
		}
		#endregion
		#region Local Control Public Methods
		/// <summary>
		/// Method used to register a function to be called by the imager API when
		/// a local global hot key has been pressed.
		/// </summary>
		/// <param name="KeyCode">
		/// Valid Windows VK code for the global HotKey.
		/// </param>
		/// <param name="KeyModifiers">
		/// Valid combination of HotKeyModifiers (Shift, Shift-Alt, Shift-Ctrl, Shift-Ctrl-Alt)
		/// for the global HotKey.
		/// </param>
		/// <param name="hotKeyDelegate">
		/// Function to call when the Hot Key is returned from the global HotKey support.
		/// </param>
		/// <returns>
		/// Indication of success or failure.
		/// </returns>
		/// <remarks>
		/// This method can be called only once. You must UnRegisterGlobalHotKey and
		/// re-register if you wish to change the "hot key" or call a different function.
		/// </remarks>
		[Browsable(true)]
		public bool RegisterGlobalHotKey(System.Windows.Forms.Keys KeyCode,
			HotKeyModifiers KeyModifiers, ImagerSdk.HotKeyEventHandler hotKeyDelegate)
		{
			// Only one global hotkey handler is kept; registering again drops the previous one
			// first.
			if (globalHotKeyHandler != null)
			{
				UnRegisterGlobalHotKey();
			}
			bool bResult = imager.RegisterGlobalHotKey(KeyCode, KeyModifiers);
			if (bResult)
			{
				globalHotKeyHandler = hotKeyDelegate;
				// The delegate is stored so that UnRegisterGlobalHotKey can remove the same
				// handler later.
				imager.globalHotKeyEvent += new ImagerSdk.HotKeyEventHandler(hotKeyDelegate);
			}
			return bResult;
		}
		/// <summary>
		/// Allows the client to unregister with the global hot key resource
		/// </summary>
		/// <returns></returns>
		[Browsable(true)]
		public bool UnRegisterGlobalHotKey()
		{
			bool bResult;
			bResult = imager.UnRegisterGlobalHotKey();
			if (bResult)
			{
				// Removing a new delegate works because delegate equality compares target and
				// method, not instance.
				imager.globalHotKeyEvent -= new ImagerSdk.HotKeyEventHandler(globalHotKeyHandler);
			}
			return bResult;
		}
		/// <summary>
		/// Method used to connect to the imager.
		/// Connect will throw an exception if it cannot connect to the imager.
		/// </summary>
		/// <remarks>
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// Important Note: For this control we have defaulted to trying to connect to
		/// the Hand Held Imager on any comm port and the device search is done
		/// using a default baud rate first and then walking through all available rates
		/// until it is located.
		/// </remarks>
		[Browsable(true)]
		public void Connect()
		{
			try
			{
				imager.Connect(localPort);
				// Reads back the port actually opened, which may differ from the requested one
				// when a search is done.
				localPort = imager.commPort;
				bImagerConnected = true;
			}
			catch (ImagerException exc)
			{
				throw (exc);
			}
		}
		/// <summary>
		/// Method used to connect to the imager.
		/// Connect will throw an exception if it cannot connect to the imager.
		/// </summary>
		/// <param name="port">
		/// Comm Port for Hand Held Imager.
		/// </param>
		/// <remarks>
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// </remarks>
		[Browsable(true)]
		public void Connect(eCommPort port)
		{
			try
			{
				imager.Connect(port);
				localPort = imager.commPort;
				bImagerConnected = true;
			}
			catch (ImagerException exc)
			{
				throw (exc);
			}
		}
		/// <summary>
		/// Method used to connect to the imager.
		/// Connect will throw an exception if it cannot connect to the imager.
		/// </summary>
		/// <param name="port">
		/// Comm Port for Hand Held Imager.
		/// </param>
		/// <param name="portCfg">
		/// Serial communication parameters.
		/// </param>
		/// <remarks>
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// </remarks>
		[Browsable(true)]
		public void Connect(eCommPort port, SerialPortConfig portCfg)
		{
			try
			{
				imager.Connect(port, portCfg);
				localPort = imager.commPort;
				bImagerConnected = true;
			}
			catch (ImagerException exc)
			{
				throw (exc);
			}
		}
		/// <summary>
		/// Method used to find out if there is an active connection to the
		/// imager device.
		/// </summary>
		[Browsable(true)]
		public bool IsConnected()
		{
			return bImagerConnected;
		}
		/// <summary>
		/// Method used to disconnect from the imager.
		/// Disconnect will throw an exception if it cannot disconnect from the imager.
		/// </summary>
		[Browsable(true)]
		public void Disconnect()
		{
			if (bImagerConnected)
			{
				try
				{
					imager.Disconnect();
					bImagerConnected = false;
				}
				catch (ImagerException exc)
				{
					throw exc;
				}
			}
		}
		/// <summary>
		/// method does the same thing as pressing the trigger
		/// button on the Hand Held Imager.
		/// </summary>
		/// <param name="imageAcqu">set to null for default values or fill non-default values</param>
		/// <param name="imageTrans">set to null for default values or fill non-default values</param>
		/// <remarks>
		/// This method executes the image control protocol and will throw an
		/// exception for the following errors:
		/// kSERIAL_PORT_ERROR
		/// kREAD_ERROR
		/// kWRITE_ERROR
		/// kTIME_OUT
		/// kPACKET_ERROR
		/// kNEGATIVE_ACK
		/// kNEGATIVE_ACK_BAD_DEVICE_ID
		/// kNEGATIVE_ACK_UNSUPPORTED_PACKET_TYPE
		/// kNEGATIVE_ACK_UNKNOWN_OPCODE
		/// kNEGATIVE_ACK_UNEXCEPTED_DATA_PACKET
		/// kNEGATIVE_ACK_SERIAL_PORT_ERR
		/// kNEGATIVE_ACK_BAD_HARDWARE_TRIGGER
		/// kNEGATIVE_ACK_BAD_IMAGER_MODE
		/// kNEGATIVE_ACK_BAD_COLORS_REQUESTED
		/// kNEGATIVE_ACK_BAD_TRANSFER_MODE
		/// kNEGATIVE_ACK_BAD_COMPRESSION
		/// kNEGATIVE_ACK_BAD_START_POSITION
		/// kNEGATIVE_ACK_BAD_COLUMN_SIZE
		/// kNEGATIVE_ACK_BAD_ROW_SIZE
		/// kNEGATIVE_ACK_BAD_AIMER_DELAY
		/// kNEGATIVE_ACK_BAD_WINCE_COLOR_REQUESTED
		/// kNEGATIVE_ACK_UNKNOWN_IMAGER_MODE
		/// kNEGATIVE_ACK_MODE_PARAMETER
		/// kNEGATIVE_ACK_BAD_TRIGGER
		/// kNEGATIVE_ACK_BAD_IMAGING_MODE
		/// kNEGATIVE_ACK_SERIAL_PORT_DISCONNECT
		/// kNEGATIVE_ACK_LIGHTS_ERROR
		/// kNEGATIVE_ACK_OPERATION_ABORTED
		/// kNOT_BOOTCODE_MODE
		/// kUNSUPPORTED_VERSION
		/// kCANCEL_IO
		/// kGET_CONFIG_ERR
		/// kSET_CONFIG_ERR
		/// kSET_TRIGGER_ERR
		/// kINVALID_PARAMETER
		/// kBAD_RESPONSE
		/// kPORT_ERROR
		/// kFLASH_MEM_ERROR
		/// kIFM_POWER_ERROR
		/// kALREADY_RUNNING
		/// kBAD_FRAME_COMMAND
		/// kBAD_COMPRESSION
		/// kBAD_WINDOW_SETTINGS
		/// kBAD_EVENTFLAG
		/// kTIMER_CREATION_FAILED
		/// kTIMER_NOT_RUNNING
		/// kTIMER_RUNNING
		/// kNO_THREAD
		/// kZERO_BYTES_SENT
		/// kIMAGE_WRITE_BROKEN
		/// kJPEG_ERROR
		/// kFILE_IO_ERROR
		/// kSERIAL_PORT_INIT_FAILED
		/// kFIRMWARE_IMAGER_FAILURE
		/// kIFM_INITIALIZED
		/// kSCAN_TIMEOUT
		/// kNOT_INITIALIZED
		/// kINVALID_VERSION
		/// kNEGATIVE_ACK_WINDOW_SIZE_REDUCED
		/// kIMAGE_MODE_CHANGE_REQUIRED
		/// kWINDOW_MODE_IS_AUTO
		/// kBUFFER_TOO_SMALL
		/// kCANT_COMPRESS_NOT_8BITS
		/// kINVALID_USB_COMPRESSION_SET
		/// kPIPE_ERROR
		/// kFEMTO_FAILURE
		/// kLC_FAILURE
		/// kBARCODE_DEBUG
		/// kIM_BUSY
		/// kQUERY_COMMAND
		/// kBAD_COMMAND_OPERATION
		/// kIM_OUT_OF_MEMORY
		/// kBAD_TUNNEL_DATA
		/// kIM_UNKNOWN_ERROR
		/// kMEMORY_ALLOC_ERROR
		/// kUNKNOWN_ERROR
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		/// 
		[Browsable(true)]
		public void CaptureImage(ImageAcquisition imageAcqu, ImageTransfer imageTrans)
		{
			// A call made while another capture or retrieval is running returns silently without
			// throwing.
			if (bScanInProcess)
			{
				return;
			}
			// The caller's previewImage is overwritten with PreviewImageMode for the capture and
			// restored in finally. The caller's object is unchanged afterwards.
			bool bOldPreviewMode;
			if (imageAcqu != null)
			{
				bOldPreviewMode = imageAcqu.previewImage;
			}
			else
			{
				// Null means "use the imager's own acquisition settings", so those are the ones
				// saved and restored.
				bOldPreviewMode = imgAcqu.previewImage;
			}
			try
			{
				bScanInProcess = true;
				if (imageAcqu == null)
				{
					imgAcqu.previewImage = bPreviewImage;
					imager.CaptureImage(image, imgAcqu, imageTrans);
				}
				else
				{
					imageAcqu.previewImage = bPreviewImage;
					imager.CaptureImage(image, imageAcqu, imageTrans);
				}
				bValidImage = true;
				DisplayImage();
				if (bAutoSounds)
				{
					// The acquisition used (the caller's or imgAcqu) was just set to PreviewImageMode,
					// so previews play no sound either way.
					if (!bPreviewImage)
					{
						PlaySounds(true);
					}
				}
				bScanInProcess = false;
			}
			catch (ImagerException exc)
			{
				bValidImage = false;
				throw exc;
			}
			finally
			{
				if (imageAcqu != null)
				{
					imageAcqu.previewImage = bOldPreviewMode;
				}
				else
				{
					imgAcqu.previewImage = bOldPreviewMode;
				}
				// Runs on success and failure alike, so the display always reflects the image
				// buffer after the attempt.
				DisplayImage();
				bScanInProcess = false;
			}
		}
		/// <summary>
		/// method does the same thing as pressing the trigger
		/// button on the Hand Held Imager. The method returns immediately
		/// and the image event is asynchrously called when the imager has completed the
		/// image capture. Only one capture at any one time is supported.
		/// </summary>
		/// <param name="imageAcqu">set to null for default values or fill non-default values</param>
		/// <param name="imageTrans">set to null for default values or fill non-default values</param>
		/// <remarks>
		/// This method executes the image control protocol and will throw an exception for the
		/// errors mentioned in the CaptureImage method.
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void CaptureImageNoWait(ImageAcquisition imageAcqu, ImageTransfer imageTrans)
		{
			bool bOldPreviewMode;
			if (imageAcqu != null)
			{
				bOldPreviewMode = imageAcqu.previewImage;
			}
			else
			{
				bOldPreviewMode = imgAcqu.previewImage;
			}
			// The old value is read before the busy check. The finally block below only runs after
			// a capture has been started.
			if (bScanInProcess)
			{
				return;
			}
			bScanInProcess = true;
			try
			{
				if (imageAcqu == null)
				{
					imgAcqu.previewImage = bPreviewImage;
					imager.CaptureImageNoWait(imgAcqu, imageTrans);
				}
				else
				{
					imageAcqu.previewImage = bPreviewImage;
					imager.CaptureImageNoWait(imageAcqu, imageTrans);
				}
			}
			catch (ImagerException exc)
			{
				// The flag is cleared here only on failure. On success it stays set until
				// ReceivedTriggeredImage.
				bScanInProcess = false;
				throw exc;
			}
			finally
			{
				if (imageAcqu != null)
				{
					imageAcqu.previewImage = bOldPreviewMode;
				}
				else
				{
					imgAcqu.previewImage = bOldPreviewMode;
				}
			}
		}
		/// <summary>
		/// Method used to communicate with the imager device to transfer
		/// the last scanned image retained in the Hand Held Imager's memory.
		/// </summary>
		/// <param name="imageTrans">Parameter used to set up the way you want the
		/// image to be transferred, such as compression, encoding, etc. (if set to
		/// null, default parameters will be used).
		/// This singleton is passed to all of the imager methods in order to centralize the
		/// transfer settings so that they may be maintained across all of the imager methods.
		/// </param>
		/// <remarks>
		/// This method executes the image control protocol and will throw an exception for the
		/// errors mentioned in the CaptureImage method.
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void RetrieveLastImage(ImageTransfer imageTrans)
		{
			if (bScanInProcess)
			{
				return;
			}
			try
			{
				bScanInProcess = true;
				imager.RetrieveLastImage(image, imageTrans);
				DisplayImage();
				if (bAutoSounds)
				{
					PlaySounds(true);
				}
				bScanInProcess = false;
			}
			catch (ImagerException exc)
			{
				// On failure the displayed picture is cleared, so a stale image is not shown as
				// the result.
				if (bDisplayImage)
				{
					this.imageBox.Image = null;
				}
				if (bAutoSounds)
				{
					PlaySounds(false);
				}
				bScanInProcess = false;
				throw exc;
			}
		}
		/// <summary>
		/// Asynchronous version of RetrieveLastImage. The ImageEvent handler is called when
		/// the image data has been completely transferred.
		/// </summary>
		/// <param name="imageTrans">Parameter used to set up the way you want the
		/// image to be transferred, such as compression, encoding, etc. (if set to
		/// null, default parameters will be used).
		/// This singleton is passed to all of the imager methods in order to centralize the
		/// transfer settings so that they may be maintained across all of the imager methods.
		/// </param>
		/// <remarks>
		/// This method executes the image control protocol and will throw an exception for the
		/// errors mentioned in the CaptureImage method.
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void RetrieveLastImageNoWait(ImageTransfer imageTrans)
		{
			if (bScanInProcess)
			{
				return;
			}
			try
			{
				bScanInProcess = true;
				imager.RetrieveLastImageNoWait(imageTrans);
			}
			catch (ImagerException exc)
			{
				// On success the flag stays set until the asynchronous image event arrives.
				bScanInProcess = false;
				throw exc;
			}
		}
		/// <summary>
		/// Method used to refresh the display of the image.
		/// </summary>
		[Browsable(true)]
		public void RefreshImage()
		{
			ResetScrollBars();
			ResizeImageView();
		}
		/// <summary>
		/// Method used to save the scrollbar position to be used later in RestoreSaveBarPositions.
		/// This method is used to maintain the scrollbar positions after an image event is received.
		/// </summary>
		[Browsable(true)]
		public void SaveScrollBarPositions()
		{
			// -1 records that the bar was hidden, and RestoreScrollBarPositions then leaves that
			// axis alone.
			savedScrollBarPos.Y = (this.vScroll.Visible) ? vScroll.Value : -1;
			savedScrollBarPos.X = (this.hScroll.Visible) ? hScroll.Value : -1;
		}
		/// <summary>
		/// Method used to restore the scrollbar positions saved by SaveScrollBarPositions.
		/// This method is used to maintain the scrollbar positions after an image event is received.
		/// </summary>
		[Browsable(true)]
		public void RestoreScrollBarPositions()
		{
			// Restoring triggers ValueChanged, which redraws the image at the saved offset.
			if (savedScrollBarPos.Y >= 0)
			{
				vScroll.Value = savedScrollBarPos.Y;
			}
			if (savedScrollBarPos.X >= 0)
			{
				hScroll.Value = savedScrollBarPos.X;
			}
		}
		/// <summary>
		/// Method used to upgrade the imager's firmware.
		/// </summary>
		/// <param name="firmwareFileName">
		/// File name string for the firmware file that is to be flashed onto the imager.
		/// </param>
		/// <remarks>
		/// Prior to using this method the imager device must be powered as described in
		/// release notes.
		/// All of the images in the buttons will be updated during the flash upgrade.
		/// This method executes the image control protocol and will throw an exception for the
		/// following errors:
		/// kIO_WRITE_ERROR
		/// kIO_READ_ERROR
		/// kBAD_SERIALPORT - There are 4 reasons why serial port errors occur
		///     1.  The firmware file is corrupted (down load again and retry).
		///     2.  The unit does not have a complete charge (complete charge and retry).
		///     3.  The charger was removed prior to the flash command (replace the charger and retry).
		///     4.  The MobileHIT real time (opportunistic) memory manager has corrupted system files
		///         (use the System Settings ControlPanel and delete any Device Memory files).
		/// kRESPONSE_TIMEOUT
		/// kRESPONSE_PACKET_ERROR
		/// kUNSUPPORTED_RESPONSE_TYPE
		/// kPACKET_ERROR
		/// kINTERRUPTED
		/// kUNKNOWN_ERROR
		/// kBAD_PARAMETER
		/// kOUT_OF_MEMORY
		/// kBAD_FILE_ACCESS
		/// kACCESS_DENIED
		/// kBAD_FILENAME
		/// kBAD_FILE_CLOSE
		/// kIMAGER_READ_ERROR
		/// kBAD_IMAGER_SETTINGS - This error typically is uncommon and is usually due to
		///     the user loading an IFM firmware binary rather than a CC3100 firmware binary
		/// kIMAGER_INITIALIZATION_FAILED
		/// kFLASH_SECTOR_ERASE_FAILED
		/// kFLASH_SECTOR_WRITE_FAILED
		/// kFLASH_FILE_CRC_ERROR
		/// kFLASH_IO_ERROR
		/// kFLASH_ORDERING_ERROR
		/// kFLASH_MAJOR_VERSION_ERROR
		/// kFLASH_RUN_ADDRESS_ERROR
		/// kFLASH_GET_CONFIG_ADDRESS_ERROR
		/// kFLASH_TRAINING_IMAGE_NOT_FOUND
		/// kFLASH_DARK_LEVEL_FAILED
		/// kFLASH_TRAINING_FAILED
		/// kFLASH_BITMAP_SIZE_ERROR
		/// kFLASH_BITMAP_TYPE_ERROR
		/// kFLASH_BITMAP_WIDTH_ERROR
		/// kFLASH_BITMAP_HEIGHT_ERROR
		/// kFLASH_BITMAP_BPP_ERROR
		/// kFLASH_BITMAP_COMPRESSION_ERROR
		/// kFLASH_BITMAP_PLANES_ERROR
		/// kFLASH_STARTUP_SEQ_ERROR
		/// kFLASH_RANGE_EXCEEDED
		/// kSTRING_WRITE_FAILED - Thrown when initialzing barcode settings
		///                            and we receive a packing sequence error
		/// kMISSING_MAGIC_COOKIE
		/// kFIRMWARE_KEY_MISMATCH
		/// kFLASH_DECRYPT_ERROR
		/// kIMAGER_INIT_TIMEOUT
		/// kBINDING_FILE_CORRUPT
		/// kFLASH_BINDING_ERROR
		/// kBAD_MUTEX
		/// kBOOTCODE_BAD_FILENAME
		/// kINVALID_PRODUCT_VERSION
		/// kBAD_PORT
		/// kFAILED_TO_CONNECT
		/// kFIRMWARE_IMAGER_MISMATCH
		/// kFLASH_MEM_ERROR
		/// kSERIAL_PORT_ERROR
		/// kNEGATIVE_ACK
		/// kUNKNOWN
		/// kABORTED
		/// kPACKET_SYNC_ERROR
		/// kTIME_OUT
		/// kIO_CANCEL
		/// kTOO_MANY_RETRIES
		/// kPACKET_FRAME_ERROR
		/// kPACKET_RESPONSE_ERROR
		/// kBAD_TILDA
		/// kBAD_TILDA_OPCODE
		/// kBAD_UNEXPECTED_DATA
		/// kNEGATIVE_ACK_BAD_DEVICE_ID
		/// kNEGATIVE_ACK_UNSUPPORTED
		/// kNEGATIVE_ACK_UNKNOWN
		/// kNEGATIVE_ACK_UNEXPECTED
		/// kPHYSICAL_ERROR
		/// kNEGATIVE_ACK_PATTERN
		/// kUNEXPECTED_DATA
		/// kGD_READ_ERROR
		/// kINVALID_IFM_RESPONSE
		/// kWRONG_IMAGER
		/// kVIDEO_TEST_FAILED
		/// kAPPLICATION_ERROR
		/// kUNKNOWN_SERIAL_PORT_ERROR
		/// kWINDOW_TO_LARGE_REBOOT
		/// kEOT_ERROR
		/// kEOT_BAD_ADDRESS
		/// kEOT_FORMAT_FAILURE
		/// kEOT_BLANKCHECK_FAILURE
		/// kEOT_ERASE_FAILURE
		/// kEOT_WRITE_FAILURE
		/// kEOT_VERIFY_FAILURE
		/// kIMAGER_FLASH_ERROR
		/// kBAD_DATA_SENT
		/// kIMAGER_VERSION_COMM_FAILURE
		/// kANALYZE_STACK_FAILED
		/// kFLASH_RAM2FLASH_ERROR - dspRev ver 1.2.8 and egRev ver 2.4.4 or later pair up
		/// kFLASH_COPY2RAM_ERROR
		/// kFLASH_ENGINE_CHECKSUM_ERROR
		/// kFLASH_ENGINE_MAGIC_WORD_ERROR
		/// kFLASH_SENSOR_INIT_FAILED - not supported on dspRev 1.2.6 or older
		/// kFLASH_UPDATE_ADMIN_DATA - not supported on dspRev 1.2.6 or older
		/// kFLASH_ENGINE_RESERVED_ADDR_ERROR - not supported on dspRev 1.2.7 or older
		/// kFLASH_TARGET_DESCRIPTOR_ERROR - not supported on dspRev 1.2.7 or older
		/// kFLASH_IMAGER_MISMATCH
		/// kFLASH_PGA_GAIN_ERROR
		/// kFLASH_PWRDN - no response but device of interest drops off and reenumrates
		/// kFLASH_COLOR_PART - returned on a color part only
		/// kINTERNAL_USE
		/// Important Note: Prior to this call being placed, most implementations will want to perform a warm boot
		/// of the Hand Held Imager to guarantee its state. This can be reached through a call to ImagerSdk.Connect()
		/// attempting to connect to the device on any COM port (actual or virtual).
		///
		/// Note that subsequent connects will require the same COM port connection to the device in order for the
		/// ImagerSdk to respond where a device is physically connected to a different COM port (as an actual port or
		/// non-actual port per the OS) will go unanswered.
		/// </remarks>
		[Browsable(true)]
		public void UpgradeFirmware(string firmwareFileName)
		{
			try
			{
				// The finally block resets this even when flashing throws, so later flashing
				// events stop being forwarded.
				bUpgradeActive = true;
				imager.UpgradeFirmware(firmwareFileName);
			}
			catch (ImagerException exc)
			{
				throw exc;
			}
			finally
			{
				bUpgradeActive = false;
			}
		}
		/// <summary>
		/// Method used to upgrade the imager's boot code.
		/// </summary>
		/// <param name="bootCodeFileName">String specifying the name of the boot code file.</param>
		/// <remarks>
		/// This method executes the image control protocol and will throw an exception as described
		/// in UpgradeFirmware.
		/// Important Note: Prior to this call being placed, most implementations will want to perform a warm boot
		/// of the Hand Held Imager to guarantee its state. This can be reached through a call to ImagerSdk.Connect()
		/// attempting to connect to the device on any COM port (actual or virtual).
		///
		/// Note that subsequent connects will require the same COM port connection to the device in order for the
		/// ImagerSdk to respond where a device is physically connected to a different COM port (as an actual port or
		/// non-actual port per the OS) will go unanswered.
		/// </remarks>
		[Browsable(true)]
		public void UpgradeBootCode(string bootCodeFileName)
		{
			try
			{
				bUpgradeActive = true;
				imager.UpgradeBootCode(bootCodeFileName);
			}
			catch (ImagerException exc)
			{
				throw exc;
			}
			finally
			{
				bUpgradeActive = false;
			}
		}
		/// <summary>
		/// Method used to post an action to the imager. Basically used to change
		/// image acquisition parameters from an action.  This method will throw
		/// an exception on an error.
		/// </summary>
		///
		/// <param name="type">Sets the imager action type on the device.</param>
		///
		/// <param name="state">Sets the imager acknowledgement state on the device.</param>
		///
		/// <remarks>
		/// Typical use is to (asynchronously) set the various state information in the
		/// imager in preparation for a capture.
		/// This method executes the image control protocol and will throw an exception for the
		/// errors mentioned in the CaptureImage method.
		/// This method can be used if you are using a single ImageControl in
		/// your app. If you are using multiple ImageControls and more than one imager,
		/// you will need to implement this behavior yourself. Use a single "global" imagerSDK
		/// class for your connection, and then use the image control to display the image
		/// that is already captured and put in the correct control. You also may have to store
		/// settings appropriately also.  We have chosen to allow this control to be used in
		/// a single scan or select and display mode.  In this mode you can drag and drop as many
		/// controls as you want and then set the correct image acquisition and transfer variables
		/// on each control before calling capture image.  With this setup the comm port software
		/// takes over at the connect event and you can perform all operations through the
		/// image control.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void SendActionCommand(ActionType type, EnableState state)
		{
			try
			{
				imager.SendActionCommand(type, state);
			}
			catch (ImagerException exc)
			{
				throw exc;
			}
		}
		/// <summary>
		/// Method used to sound the beeper in the Hand Held Imager.
		/// </summary>
		/// <param name="mode">
		/// Tone/Frequency to sound the beeper.
		/// </param>
		/// <remarks>
		/// This method executes the image control protocol and will throw an exception for the
		/// errors mentioned in the CaptureImage method.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void SendBeepCommand(BeepMode mode)
		{
			try
			{
				imager.SendBeepCommand(mode);
			}
			catch (ImagerException exc)
			{
				throw exc;
			}
		}
		/// <summary>
		/// Method to post a generic command to the imager. Used to send commands
		/// defined in reference material.
		/// </summary>
		/// <param name="message">
		/// Prepared message to send.
		/// </param>
		/// <param name="sendRaw">
		/// If set to true, the protocol layer is ignored. i.e. No framing,
		/// escaping, or the addition of the CRC. <Note> This is dangerous to use!</Note>
		/// </param>
		/// <param name="reply"> 
		/// Expected reply bytes.
		/// </param>
		/// <param name="replyLength">
		/// Number of bytes in the reply
		/// </param>
		/// <remarks>
		/// message data must be in little endian format.
		/// This method executes the image control protocol and will throw an exception for the
		/// errors mentioned in the CaptureImage method.
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void SendCommand(byte [] message, bool sendRaw, byte [] reply, ref int replyLength)
		{
			try
			{
				imager.SendCommand(message, sendRaw, reply, ref replyLength);
			}
			catch (ImagerException exc)
			{
				throw exc;
			}
		}
		/// <summary>
		/// Method used to play the sound files set by PassSoundWaveFileName and NotPassSoundWaveFileName.
		/// </summary>
		/// <param name="pass">
		/// If true, state is changed to pass from fail.
		/// </param>
		/// <remarks>
		/// The Pass and Fail sounds are "optionally" played within this class when the image event is
		/// returned.  This can be turned off in the class by setting AutoSounds = false.  Otherwise,
		/// they will be executed automatically.
		/// </remarks>
		[Browsable(true)]
		public void PlaySounds(bool pass)
		{
			if (pass)
			{
				UtilMethods.PlaySound(goodBeepSound);
			}
			else
			{
				UtilMethods.PlaySound(errorBeepSound);
			}
		}
		/// <summary>
		/// Method used to cancel any I/O on the communications port.
		/// </summary>
		/// <remarks>
		/// This method calls into the comm port directly to unblock
		/// any pending I/O events.  This will stop any image capture from completing
		/// and just blocks on the I/O event completing if called from a different thread.
		/// <F><B>This method will throw an exception only if it cannot cancel the I/O.</B></F>
		/// This method will throw an appropriate exception on an error.
		/// </remarks>
		[Browsable(true)]
		public void CancelIO()
		{
			try
			{
				imager.CancelIO();
			}
			catch (ImagerException exc)
			{
				throw exc;
			}
			catch (Exception exc)
			{
				// Any non-imager exception is wrapped, so callers only need to catch
				// ImagerException.
				throw new ImagerException(ImagerResult.RESULT_ERR_UNKNOWN_ERROR, exc.Message);
			}
		}
		#endregion
		#region Local Control Destructor
        /// <summary>
        /// Dispose the resource
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (!bDisposed)
            {
                // A held trigger means a capture may still be pending, so its I/O is cancelled
                // before disconnecting. A failure to cancel is ignored.
                if (this.bKeyDown)
                {
                    try
                    {
                        this.imager.CancelIO();
                    }
                    catch (ImagerException)
                    {
                    }
                }
                this.bKeyDown = false;
                if (this.bImagerConnected)
                {
                    this.Disconnect();
                }
                // Releases the local hotkey so another control or process can register it.
                if (this.bHotKeyRegistered && this.nHotKey != TriggerKeys.TK_NONE)
                {
                    this.imager.UnRegisterLocalHotKey(this.nHotKey);
                    this.bHotKeyRegistered = false;
                }
				// Handlers are detached before the imager is disposed, so no event reaches a
				// disposed control.
				this.imager.imageEvent -= new ImagerSdk.ImageEventHandler(ReceivedTriggeredImage);
				this.imager.textMsgEvent -= new ImagerSdk.TextMsgEventHandler(ReceivedTextMsg);
				this.imager.transferEvent -= new ImagerSdk.TransferProgressHandler(ReceivedTransferProgress);
				this.imager.flashingEvent -= new ImagerSdk.FlashingFirmwareBootCodeHandler(ReceivedFlashingEvent);

                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    if (imager != null)
                    {
                        imager.Dispose();
                    }
                }
                base.Dispose(disposing);
                // Guards against running the cleanup a second time when Dispose is called again.
                bDisposed = true;
            }
        }
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support. Do not modify the contents of this method
		/// with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.imageBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.imageBox)).BeginInit();
			this.SuspendLayout();
			//
			// imageBox
			//
			this.imageBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top |
				System.Windows.Forms.AnchorStyles.Bottom) |
				System.Windows.Forms.AnchorStyles.Left) |
				System.Windows.Forms.AnchorStyles.Right;
			this.imageBox.BackColor = System.Drawing.SystemColors.Window;
			this.imageBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.imageBox.Location = new System.Drawing.Point(0, 0);
			this.imageBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.imageBox.Name = "imageBox";
			this.imageBox.Size = new System.Drawing.Size(320, 240);
			this.imageBox.TabIndex = 0;
			this.imageBox.TabStop = false;
			this.imageBox.MouseLeave += new System.EventHandler(this.imageBox_MouseLeave);
			this.imageBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.imageBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this.imageBox.MouseHover += new System.EventHandler(this.imageBox_MouseHover);
			this.imageBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
			this.imageBox.MouseEnter += new System.EventHandler(this.imageBox_MouseEnter);
			//
			// ImageControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.imageBox);
			this.Name = "ImageControl";
			this.Size = new System.Drawing.Size(320, 240);
			((System.ComponentModel.ISupportInitialize)(this.imageBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
