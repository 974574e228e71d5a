using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.SDK;


namespace Honeywell.WinForms.JALRIVO.CommPortComponent
{
	[ToolboxBitmap(typeof(SelectCommPortDialog), "Honeywell.WinForms.JALRIVO.CommPortComponent.SelectCommPortDialog.bmp")]
    [DefaultProperty("commPort")]
	[Description("Dialog component that provides a self-contained interface for selecting the imager COM port. The COM port can be saved as the default as read by the CommPorts class DefaultCommPort property")]
    [Category("Hand Held Imager")] 

	public class SelectCommPortDialog : System.ComponentModel.Component
	{

		//Component overrides Dispose to clean up the component list.
		#region "Dispose"
		[System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
		{
			if (!bDisposed) {
                if (disposing) {
					if (components != null) {
						components.Dispose();
					}
                    if (selectPort != null) {
                        selectPort.Dispose();
                    }
                }
                bDisposed = true;
			}
			base.Dispose(disposing);
		}
		#endregion
		
		//Required by the Component Designer
		private IContainer components;

		
		//NOTE: The following procedure is required by the Component Designer
		//It can be modified using the Component Designer.  Do not modify it
		//using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
		}
		
		#region "  private data members"

        private bool bDisposed;

		private SelectCommPort selectPort = new SelectCommPort();

		#endregion

		#region "  constructors  "

		public SelectCommPortDialog()
		{
			InitializeComponent();
            Location = new Point(-1, -1);
        }


        public SelectCommPortDialog(IContainer container)
		{
			//Required for Windows.Forms Class Composition Designer support
			container.Add(this);
			
			//This call is required by the Component Designer.
			InitializeComponent();
		}
		
		#endregion

        #region "  public methods  "

        public DialogResult ShowDialog()
        {
            return selectPort.ShowDialog();
        }
        #endregion

        #region "  public properties  "


        [Description("Location for the dialog box. StartPosition must be set to Manual.")]
        [Browsable(true)]
		public Point Location
		{
			get
			{
				return selectPort.Location;
			}
			set
			{
				selectPort.Location = value;
			}
		}
        [Description("Method used to position the dialog box.")]
        [Browsable(true)]
        public FormStartPosition StartPosition
        {
            get
            {
                return selectPort.StartPosition;
            }
            set
            {
                selectPort.StartPosition = value;
            }
        }

        [Browsable(false)]
		internal Size Size
		{
			get
			{
				return selectPort.Size;
			}
		}

        [Browsable(false)]
		internal int Width
		{
			get
			{
				return selectPort.Width;
			}
			set
			{
				selectPort.Width = value;
			}
		}

        [Browsable(false)]
		internal int Height
		{
			get
			{
				return selectPort.Height;
			}
			set
			{
				selectPort.Height = value;
			}
		}

        [Browsable(true)]
        public int DialogHeight
        {
            get
            {
                return selectPort.Height;
            }
        }

        [Browsable(true)]
        public int DialogWidth
        {
            get
            {
                return selectPort.Width;
            }
        }

        [Description("Select Comm Port dialog's background color."), Category("Select CommPort Dialog"), Browsable(true)] 
		public Color BackColor
		{
			get
			{
                return selectPort.BackColor;
			}
			set
			{
				selectPort.BackColor = value;
			}
		}

        [Description("COM port to display as current in the COM port list."), Category("Select CommPort Dialog"), Browsable(false)] 
		public eCommPort commPort
		{
			get
			{
				return selectPort.CommPort;
			}
			set
			{
				selectPort.CommPort = value;
			}
		}

        [Description("Title bar text for the dialog."), Category("Select CommPort Dialog"), Browsable(true)] 
		public string Text
		{
			get
			{
                return selectPort.Text;
			}
			set
			{
				selectPort.Text = value;
			}
		}


        [Browsable(false)]        
        public string currentPortType
        {
            get
            {
                return selectPort.CurrentPortType;
            }
        }

        [Browsable(false)]
        public PortFilters ActiveFilterList
        {
            get
            {
                return selectPort.ActiveFilterList;
            }
            set
            {
                selectPort.ActiveFilterList = value;
            }
        }

        public enum PortFilters
        {
            SerialPorts = 1,
            USBPorts = 2,
            SerialAndUSBPorts = 3,
            HidPorts = 4,
            SerialAndUSBPortsAndHid = 7,
            UnrecognizedPorts = 8,
            SerialAndUnrecognizedPorts = 9,
            USBPortsAndUnrecognized = 10,
            SerialAndUSBPortsAndUnrecognized = 11,
            BluetoothAndUnrecognized = 12,
            SerialAndHidAndUnrecognized = 13,
            USBAndHidAndUnrecognized = 14,
            AllPorts = 15
        }


        #endregion

    }

}
