using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Honeywell.WinForms.JALRIVO.SDK;

namespace Honeywell.WinForms.JALRIVO.CommPortComponent
{

    /// <summary>
    /// Hidden from the property grid and the designer tray. Lists detected imagers sorted by port
    /// and filtered by interface type.
    /// </summary>
    [Browsable(false), DesignTimeVisible(false)]
	internal class SelectCommPort : System.Windows.Forms.Form
	{
		
		//Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
			
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
            this.CommPortCombo = new System.Windows.Forms.ComboBox();
            this.ComboBoxLabel = new System.Windows.Forms.Label();
            this.FiltersGroupBox = new System.Windows.Forms.GroupBox();
            this.HidCheckBox = new System.Windows.Forms.CheckBox();
            this.UsbCheckBox = new System.Windows.Forms.CheckBox();
            this.SerialCheckBox = new System.Windows.Forms.CheckBox();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.checkBoxSaveAsDefault = new System.Windows.Forms.CheckBox();
            this.buttonReloadPorts = new System.Windows.Forms.Button();
            this.FiltersGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // CommPortCombo
            // 
            this.CommPortCombo.BackColor = System.Drawing.Color.White;
            this.CommPortCombo.DropDownHeight = 130;
            this.CommPortCombo.FormattingEnabled = true;
            this.CommPortCombo.IntegralHeight = false;
            this.CommPortCombo.Location = new System.Drawing.Point(13, 36);
            this.CommPortCombo.Name = "CommPortCombo";
            this.CommPortCombo.Size = new System.Drawing.Size(285, 21);
            this.CommPortCombo.TabIndex = 0;
            this.CommPortCombo.SelectedIndexChanged += new System.EventHandler(this.OnCommPortSelect);
            // 
            // ComboBoxLabel
            // 
            this.ComboBoxLabel.AutoSize = true;
            this.ComboBoxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComboBoxLabel.Location = new System.Drawing.Point(92, 17);
            this.ComboBoxLabel.Name = "ComboBoxLabel";
            this.ComboBoxLabel.Size = new System.Drawing.Size(127, 15);
            this.ComboBoxLabel.TabIndex = 1;
            this.ComboBoxLabel.Text = "Available Comm Ports";
            // 
            // FiltersGroupBox
            // 
            this.FiltersGroupBox.BackColor = System.Drawing.Color.Gainsboro;
            this.FiltersGroupBox.Controls.Add(this.HidCheckBox);
            this.FiltersGroupBox.Controls.Add(this.UsbCheckBox);
            this.FiltersGroupBox.Controls.Add(this.SerialCheckBox);
            this.FiltersGroupBox.Location = new System.Drawing.Point(13, 73);
            this.FiltersGroupBox.Name = "FiltersGroupBox";
            this.FiltersGroupBox.Size = new System.Drawing.Size(285, 93);
            this.FiltersGroupBox.TabIndex = 2;
            this.FiltersGroupBox.TabStop = false;
            this.FiltersGroupBox.Text = "Port Type Filters";
            // 
            // HidCheckBox
            // 
            this.HidCheckBox.AutoSize = true;
            this.HidCheckBox.Location = new System.Drawing.Point(7, 68);
            this.HidCheckBox.Name = "HidCheckBox";
            this.HidCheckBox.Size = new System.Drawing.Size(231, 17);
            this.HidCheckBox.TabIndex = 2;
            this.HidCheckBox.Text = "Display USB HID/USB HID Keyboard Ports";
            this.HidCheckBox.Click += new System.EventHandler(this.OnFiltersChanged);
            // 
            // UsbCheckBox
            // 
            this.UsbCheckBox.AutoSize = true;
            this.UsbCheckBox.Location = new System.Drawing.Point(7, 44);
            this.UsbCheckBox.Name = "UsbCheckBox";
            this.UsbCheckBox.Size = new System.Drawing.Size(210, 17);
            this.UsbCheckBox.TabIndex = 1;
            this.UsbCheckBox.Text = "Display USB COM Port Emulation Ports";
            this.UsbCheckBox.Click += new System.EventHandler(this.OnFiltersChanged);
            // 
            // SerialCheckBox
            // 
            this.SerialCheckBox.AutoSize = true;
            this.SerialCheckBox.Location = new System.Drawing.Point(7, 20);
            this.SerialCheckBox.Name = "SerialCheckBox";
            this.SerialCheckBox.Size = new System.Drawing.Size(158, 17);
            this.SerialCheckBox.TabIndex = 0;
            this.SerialCheckBox.Text = "Display Serial (RS232) Ports";
            this.SerialCheckBox.Click += new System.EventHandler(this.OnFiltersChanged);
            // 
            // ApplyButton
            // 
            this.ApplyButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.ApplyButton.Location = new System.Drawing.Point(171, 221);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(108, 23);
            this.ApplyButton.TabIndex = 3;
            this.ApplyButton.Text = "Apply";
            this.ApplyButton.UseVisualStyleBackColor = false;
            this.ApplyButton.Click += new System.EventHandler(this.OnApply);
            // 
            // checkBoxSaveAsDefault
            // 
            this.checkBoxSaveAsDefault.AutoSize = true;
            this.checkBoxSaveAsDefault.Location = new System.Drawing.Point(77, 183);
            this.checkBoxSaveAsDefault.Name = "checkBoxSaveAsDefault";
            this.checkBoxSaveAsDefault.Size = new System.Drawing.Size(157, 17);
            this.checkBoxSaveAsDefault.TabIndex = 4;
            this.checkBoxSaveAsDefault.Text = "Save As Default Comm Port";
            this.checkBoxSaveAsDefault.UseVisualStyleBackColor = true;
            this.checkBoxSaveAsDefault.Click += new System.EventHandler(this.checkBoxSaveAsDefault_Click);
            // 
            // buttonReloadPorts
            // 
            this.buttonReloadPorts.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonReloadPorts.Location = new System.Drawing.Point(31, 221);
            this.buttonReloadPorts.Name = "buttonReloadPorts";
            this.buttonReloadPorts.Size = new System.Drawing.Size(108, 23);
            this.buttonReloadPorts.TabIndex = 5;
            this.buttonReloadPorts.Text = "Reload Port List";
            this.buttonReloadPorts.UseVisualStyleBackColor = false;
            this.buttonReloadPorts.Click += new System.EventHandler(this.buttonReloadPorts_Click);
            // 
            // SelectCommPort
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LemonChiffon;
            this.ClientSize = new System.Drawing.Size(310, 260);
            this.Controls.Add(this.buttonReloadPorts);
            this.Controls.Add(this.checkBoxSaveAsDefault);
            this.Controls.Add(this.ApplyButton);
            this.Controls.Add(this.FiltersGroupBox);
            this.Controls.Add(this.ComboBoxLabel);
            this.Controls.Add(this.CommPortCombo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectCommPort";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Imager Comm Port";
            this.Activated += new System.EventHandler(this.OnActivated);
            this.VisibleChanged += new System.EventHandler(this.SelectCommPort_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectCommPort_FormClosing);
            this.FiltersGroupBox.ResumeLayout(false);
            this.FiltersGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        private System.Windows.Forms.ComboBox CommPortCombo;
        private System.Windows.Forms.Label ComboBoxLabel;
        private System.Windows.Forms.GroupBox FiltersGroupBox;
        private System.Windows.Forms.CheckBox SerialCheckBox;
        private System.Windows.Forms.CheckBox UsbCheckBox;
        private System.Windows.Forms.CheckBox HidCheckBox;
        private System.Windows.Forms.Button ApplyButton;
        private System.Windows.Forms.CheckBox checkBoxSaveAsDefault;
        private System.Windows.Forms.Button buttonReloadPorts;


        #region "  private data members  "


        private CommPorts portCls = new CommPorts();

        /// <summary>
        /// LAST_COM_PORT marks that no port has been chosen yet.
        /// </summary>
        eCommPort m_currentPort = eCommPort.LAST_COM_PORT;

        string[] m_portTypes = new string[8];

        // shared hht enumeration object
        ImagerEnumeration m_imgrEnum = new ImagerEnumeration();

        // track the list sorting as eCommPort #s
        int[] m_nIndexes = null;
        int[] m_nVisible;

        int m_nNumVisible;

        private SelectCommPortDialog.PortFilters m_portFilters = SelectCommPortDialog.PortFilters.SerialAndUSBPortsAndHid;

        const int maxNumPorts = 8;

        private System.ComponentModel.IContainer components;

        string m_currentType;

        /// <summary>
        /// Set after InitializeComponent. List and checkbox updates are skipped until then.
        /// </summary>
        private bool m_bInitialized;
        private bool m_bSetAsDefault;
        /// <summary>
        /// Cleared on reload, closing and hiding. OnActivated reads ports only while it is false.
        /// </summary>
        private bool m_bListLoaded;

        #endregion

        #region "  constructors and public methods  "

        public SelectCommPort()
        {
            InitializeComponent();
            m_bInitialized = true;
        }



        #endregion

        #region "  private methods  "

		private void SetAvailableComPorts()
		{
			
			int pos = 0;
			ImagerDeviceInfo olderInfo = new ImagerDeviceInfo();
			ImagerDeviceInfo newerInfo = new ImagerDeviceInfo();


			if ( m_imgrEnum.NumberOfImagers == 0 )
			{
				return;
			}

			m_nIndexes = new int[m_imgrEnum.NumberOfImagers];

            m_nVisible = new int[m_imgrEnum.NumberOfImagers];
			

			// Insure that the number of valid entries matches the number readable
			for ( pos = 0 ; pos < m_nIndexes.Length ; pos++ ) {
				m_nIndexes[pos] = pos;
			}

			bool swapentries = true;
			// Bubble sort of enumeration indexes by port, repeated until a pass makes no swap.
			// Ports 3, 1, 2 at indexes 0, 1, 2 end in the order 1, 2, 0. The strict comparison
			// keeps equal ports in enumeration order.
			while ( swapentries == true )
			{
				swapentries = false;

				pos = 0;
				int downto = m_nIndexes.Length - 1;
                int swap;

				for ( ; pos < downto ; ++pos )
				{
					m_imgrEnum.GetImagerDeviceInfo(m_nIndexes[pos], ref olderInfo);
					m_imgrEnum.GetImagerDeviceInfo(m_nIndexes[pos + 1], ref newerInfo);
					if ( olderInfo.Port > newerInfo.Port)
					{
						swap = m_nIndexes[pos];
						m_nIndexes[pos] = m_nIndexes[pos + 1];
						m_nIndexes[pos + 1] = swap;
						swapentries = true;
					}
				}
			}

            LoadCommPortSelectList();


		}



		//*******
		// Method:  LoadCommPortSelectList
		// Abstract:  loads the combo box with available list of imagers and their port #
		// 
		//*******
		private void LoadCommPortSelectList()
		{
			int pos = 0;
			ImagerDeviceInfo imagerInfo;
            bool bDisplay = false;

            if ( !m_bInitialized ) {
                return;
            }

            // Deselecting before Clear means any change event raised by the reload carries index
            // -1, which OnCommPortSelect ignores, so m_currentPort survives the rebuild.
            CommPortCombo.SelectedIndex = -1;
            CommPortCombo.Items.Clear();

			if ( m_imgrEnum.NumberOfImagers > 0 && m_nIndexes != null )
			{
				imagerInfo = new ImagerDeviceInfo();

                m_nNumVisible = 0;
                SerialCheckBox.Enabled = true;
                UsbCheckBox.Enabled = true;
                HidCheckBox.Enabled = true;

				for ( pos = 0; pos < m_imgrEnum.NumberOfImagers ; pos++ ) {
                    bDisplay = true;
					m_imgrEnum.GetImagerDeviceInfo(m_nIndexes[pos], ref imagerInfo);
                    if (bDisplay = DisplayIndex(imagerInfo)) {
                        // Port is zero-based, so an eCommPort value of 3 is listed as COM4.
                        CommPortCombo.Items.Add(string.Format("COM{0}: - {1} - {2}", (int)(imagerInfo.Port) + 1, imagerInfo.Interface.ToString(), imagerInfo.Name));
					}

                    // m_nVisible fills in step with the combo items, so combo index i maps to
                    // enumeration index m_nVisible[i].
                    if (bDisplay) {
                        // Written before SelectedIndex is set below, because setting it raises
                        // OnCommPortSelect at once, and that handler reads m_nVisible at the new
                        // combo index.
                        m_nVisible[m_nNumVisible++] = m_nIndexes[pos];
						if ( m_currentPort == imagerInfo.Port ) {
							CommPortCombo.SelectedIndex = m_nNumVisible - 1;
						}
					}

				}


			}
		}

        private void SetFilterChecks()
        {

            if (!m_bInitialized) {
                return;
            }

            SerialCheckBox.Checked = ((m_portFilters & SelectCommPortDialog.PortFilters.SerialPorts) > 0);
            UsbCheckBox.Checked = ((m_portFilters & SelectCommPortDialog.PortFilters.USBPorts) > 0);
            HidCheckBox.Checked = ((m_portFilters & SelectCommPortDialog.PortFilters.HidPorts) > 0);

        }



		//*******
		// Method:  DisplayIndex
		// Abstract:  checks if an imager's port type passes the active port filters
		// Parms:  imager device info to check
		// 
		//*******
        private bool DisplayIndex(ImagerDeviceInfo imgrInfo)
        {
            // HID and HID keyboard imagers are both governed by the one HidPorts flag. Any other
            // interface type is never listed.
            return ((imgrInfo.Interface == eInterfaceType.SERIAL_PORT)  && ((m_portFilters & SelectCommPortDialog.PortFilters.SerialPorts) > 0)) ||
                   ((imgrInfo.Interface == eInterfaceType.USB_PORT)    && ((m_portFilters & SelectCommPortDialog.PortFilters.USBPorts) > 0)) ||
                   ((( imgrInfo.Interface == eInterfaceType.HID_PORT) || ( imgrInfo.Interface == eInterfaceType.HID_KB_PORT) ) && ((m_portFilters & SelectCommPortDialog.PortFilters.HidPorts) > 0));
        }

		#region "  Form access methods  "

		/// <summary>
		/// Any failure is swallowed and m_bListLoaded stays false, so the next activation or reload
		/// reads the ports again.
		/// </summary>
		private void ReadAvailablePorts()
		{
            try {
                if (m_nIndexes != null) {
                    m_nIndexes.Initialize();
                }
                if (m_nVisible != null) {
                    m_nVisible.Initialize();
                }

                portCls.GetAvailableImagers(ref m_imgrEnum);

                // turn readable comm port numbers into a sortable list
                SetAvailableComPorts();

                m_bListLoaded = true;

            }
			catch (Exception ) {
			}

		
		}
        #endregion

        #endregion
        
        #region "  event handlers  "
        private void checkBoxSaveAsDefault_Click(object sender, EventArgs e)
        {
            m_bSetAsDefault = checkBoxSaveAsDefault.Checked;
        }

        private void buttonReloadPorts_Click(object sender, EventArgs e)
        {
            m_bListLoaded = false;
            OnActivated(sender, e);
        }

        private void OnActivated(object sender, System.EventArgs e)
        {
            if (!m_bListLoaded && AppDomain.CurrentDomain.FriendlyName != "DefaultDomain") {
                if (AppDomain.CurrentDomain.FriendlyName != "DefaultDomain" && m_currentPort == eCommPort.LAST_COM_PORT) {
                    // Only a port still unset falls back to the saved default, so a port picked
                    // earlier is kept across reloads. This runs before the list loads so the
                    // default entry comes up selected.
                    m_currentPort = portCls.DefaultCommPort;
                }
                ReadAvailablePorts();
                // Called again after ReadAvailablePorts because, with zero imagers,
                // SetAvailableComPorts returns before loading the list. This call is what empties
                // a stale list.
                LoadCommPortSelectList();
                // Setting Checked in code raises CheckedChanged, not Click, so syncing the boxes
                // here does not re-enter OnFiltersChanged.
                SetFilterChecks();

            }
        }

        private void SelectCommPort_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_bListLoaded = false;
        }

        private void SelectCommPort_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding marks the list stale, so each new showing reads the ports again.
            if (Visible && !m_bListLoaded) {
                OnActivated(sender, e);
            }
            else
                if (!Visible && m_bListLoaded) {
                    m_bListLoaded = false;
                }
        }

        private void OnCommPortSelect(object sender, System.EventArgs e)
        {
            if (m_bInitialized && CommPortCombo.SelectedIndex >= 0) {
                ImagerDeviceInfo imgrInfo = new ImagerDeviceInfo();
                m_imgrEnum.GetImagerDeviceInfo(m_nVisible[CommPortCombo.SelectedIndex], ref imgrInfo);
                m_currentPort = imgrInfo.Port;
                m_currentType = imgrInfo.Interface.ToString();
            }
        }

        private void OnFiltersChanged(object sender, System.EventArgs e)
        {
            // Rebuilt from all three boxes. Clearing every box leaves no flags set and an empty
            // list.
            m_portFilters = (SelectCommPortDialog.PortFilters)0;
            if (SerialCheckBox.Checked)
            {
                m_portFilters |= SelectCommPortDialog.PortFilters.SerialPorts;
            }
            if (UsbCheckBox.Checked)
            {
                m_portFilters |= SelectCommPortDialog.PortFilters.USBPorts;
            }
            if (HidCheckBox.Checked)
            {
                m_portFilters |= SelectCommPortDialog.PortFilters.HidPorts;
            }

            LoadCommPortSelectList();

        }

        private void OnApply(object sender, System.EventArgs e)
        {
            // The default is stored only on Apply. Ticking the box and then closing another way
            // saves nothing.
            if (m_bSetAsDefault) {
                portCls.DefaultCommPort = m_currentPort;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        #endregion

        #region "  public properties  "

        [Browsable(false)]
        internal SelectCommPortDialog.PortFilters ActiveFilterList
        {
            get
            {
                return m_portFilters;
            }
            set
            {
                m_portFilters = value;
                // DefaultDomain is taken as the designer host, where no ports are read.
                if (AppDomain.CurrentDomain.FriendlyName != "DefaultDomain")
                {
                    LoadCommPortSelectList();
                }
            }
        }

        [Browsable(false)]
        internal eCommPort CurrentPort
        {
            get
            {
                return m_currentPort;
            }
            set
            {
                m_currentPort = value;
                if (System.AppDomain.CurrentDomain.FriendlyName != "DefaultDomain")
                {
                    LoadCommPortSelectList();
                }
            }
        }

        [Browsable(false)]
        internal string CurrentPortType
        {
            get
            {
                return m_currentType;
            }
        }

        /// <summary>
        /// Unlike CurrentPort, this setter does not reload the list, so the combo selection can lag
        /// behind the value.
        /// </summary>
        internal eCommPort CommPort
        {
            get
            {
                return m_currentPort;
            }
            set
            {
                m_currentPort = value;
            }
        }

        internal Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }
        
        #endregion

	}

}
