/*
 * Shows the current OCR settings of a SymCodeOCR object in a dialog and lets the user change them,
 * reset them to defaults or load the passport preset. The caller must assign SymOcr before the
 * dialog is activated; otherwise the first read throws. On first activation the dialog reads every
 * field from the device into the object, then copies the object into the radio buttons and text
 * boxes. Each edit compares the boxes with the object's fields to enable Apply. Apply writes only
 * the changed fields, selected by a bitmask, and then reads everything back so the boxes show what
 * the device holds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Honeywell.WinForms.JALRIVO.SDK;

namespace Honeywell.WinForms.JALRIVO.SymbologyComponent
{
	[BrowsableAttribute(false)]
	public partial class OcrSettingsDlg : Form
	{
		/// <summary>
		/// InitializeComponent sets a fixed title first, and the line after it replaces that title
		/// with the symbology name.
		/// </summary>
		[BrowsableAttribute(false)]
		public OcrSettingsDlg()
		{
			InitializeComponent();

			Text = SymbologyConfig.SymbologyNameFromSymID(SymID.SYM_OCR);
		}

		// Override BackColor
		[BrowsableAttribute(false)]
		new public Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// This property hides the base one rather than overriding it, so only assignments
				// made through an OcrSettingsDlg reference also recolour the mode group box.
				OcrModeGroupBox.BackColor = value;
			}
		}

		/// <summary>
		/// These two flags are independent, so a result can sound on the host, on the imager, on
		/// both or on neither.
		/// </summary>
		[BrowsableAttribute(false)]
		internal bool HostPlaySounds
		{
			get { return bPlaySound; }
			set { bPlaySound = value; }
		}
		[BrowsableAttribute(false)]
		internal bool ImagerPlaySounds
		{
			get { return bImagerBeep; }
			set { bImagerBeep = value; }
		}

		/// <summary>
		/// This property is write-only and is the sole way the dialog gets its SymCodeOCR; every
		/// handler that touches the device throws a parameter error while it is null.
		/// </summary>
		[BrowsableAttribute(false)]
		internal SymCodeOCR SymOcr
		{
			set { symOCR = value; }
		}

		// *** PRIVATE METHODS ***
		private void PlayOcrSound(bool bSuccess)
		{
			if (bPlaySound)
			{
				symOCR.UserTone(bSuccess); 
			}
			if ( bImagerBeep )
			{
				symOCR.ImagerTone(bSuccess);
			}
		}


		/// <summary>
		/// Returns RESULT_SUCCESS or the failing result code instead of throwing, so callers decide
		/// whether to refresh the boxes; only a null symOCR makes it throw.
		/// </summary>
		private ImagerResult ReadOcrSettings(bool bUpdateDisplay)
		{
			bool bSuccess = true;
			string strResult = "";
			
			// Check that we have a valid SymCodeOCR object
			// If not throw exception
			if (symOCR == null)
			{
				throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER);
			}

			// Apply leaves the mask holding just the changed fields, so it is reset to all here to
			// make the read fetch every field.
			symOCR.mask = SymBitMask.SYM_BITMASK_ALL;

			// Reset so that a failure from an earlier read is not returned after a later
			// successful one.
			m_matrixResult = ImagerResult.RESULT_SUCCESS;
			try
			{
				symOCR.ReadConfig(SetupType.ST_CURRENT);

				strResult = "Read OCR Settings Successful";
			}
			catch(ImagerException ImgException)
			{
				bSuccess = false;
				strResult = String.Format("Read OCR Settings Failed: {0}", symOCR.GetErrorString(ImgException.ResultCode));
				m_matrixResult = ImgException.ResultCode;
			}
			finally
			{
				// Callers that pass false write their own status message and play their own tone,
				// so nothing is shown twice.
				if ( bUpdateDisplay )
				{
					StatusBox.Text = strResult;
					PlayOcrSound(bSuccess);
				}
			}

			return m_matrixResult;
		}

		private void DisplayOcrSettings()
		{
			// An unrecognised mode leaves the radio buttons as they were, while the four text
			// fields are still overwritten.
			switch (symOCR.ocrMode)
			{
				case OCRMode.OCR_MODE_A: OcrARadio.Checked = true; break;

				case OCRMode.OCR_MODE_B: OcrBRadio.Checked = true; break;

				case OCRMode.OCR_MODE_US_CURRENCY: UsCurrencyRadio.Checked = true; break;

				case OCRMode.OCR_MODE_OFF: OcrOffRadio.Checked = true; break;

				default: break;
			}
			TemplateBox.Text = symOCR.template;
			GroupGBox.Text = symOCR.groupG;
			GroupHBox.Text = symOCR.groupH;
			CheckCharBox.Text = symOCR.checkChar;
		}

		private OCRMode OcrModeFromButtons()
		{
			// Off is also the result when no radio is checked, for example after a failed first
			// read.
			OCRMode newOcrMode = OCRMode.OCR_MODE_OFF;
			
			if (OcrARadio.Checked)
			{	
				newOcrMode = OCRMode.OCR_MODE_A;
			}
			else if (OcrBRadio.Checked)
			{	
				newOcrMode = OCRMode.OCR_MODE_B;
			}
			else if(UsCurrencyRadio.Checked)
			{
				newOcrMode = OCRMode.OCR_MODE_US_CURRENCY;
			}
			return newOcrMode;
		}

		private bool ItemsChanged()
		{
			// True when any field differs from the last values read from or written to the
			// device; a mode of OFF with no radio checked compares equal, because
			// OcrModeFromButtons falls back to OFF.
			return !(symOCR.ocrMode == OcrModeFromButtons() &&
						TemplateBox.Text == symOCR.template &&
						GroupGBox.Text == symOCR.groupG &&
						GroupHBox.Text == symOCR.groupH &&
						CheckCharBox.Text == symOCR.checkChar);
		}
		
		private void UpdateApplyButtonState()
		{
			// Runs after every edit and after each device operation, so Apply is enabled only
			// while the boxes differ from the object.
			ApplySettingsButton.Enabled = ItemsChanged();
		}


		// *** EVENT HANDLERS ***

		private void OnActivated(object sender, EventArgs e)
		{
			// Activated fires each time the dialog regains focus, so the fields are read from the
			// device on the first one only and later ones keep unsaved edits in the boxes.
			Activated -= new EventHandler(this.OnActivated);
			// On a failed read the boxes are left empty, and the status box shows the error text.
			ImagerResult imgResult = ReadOcrSettings(true);
			if (imgResult == ImagerResult.RESULT_SUCCESS)
			{
				DisplayOcrSettings();
			}
		}

		/// <summary>
		/// Where no window manager activates the dialog (Mono under Xvfb), Activated never comes,
		/// so the settings are read when the dialog is shown and is still not the active form.
		/// </summary>
		private void OnShown(object sender, EventArgs e)
		{
			// When Activated has already fired, the form is active and the read is not repeated
			// here; the handler also unsubscribes itself.
			if (ActiveForm != this)
			{
				OnActivated(sender, e);
			}
		}

		private void OnItemChanged(object sender, EventArgs e)
		{
			UpdateApplyButtonState();
		}

		private void OnOcrPassport(object sender, EventArgs e)
		{
			// Check that we have a valid SymCodeOCR object
			// If not throw exception
			if (symOCR == null)
			{
				throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER);
			}
			
			bool bSuccess = true;

			// Setting the wait cursor here and restoring it in finally covers both the success and
			// the failure paths.
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// Set for US Passport settings
				symOCR.SetUsPassport();

				// Read OCR settings from imager and display
				ImagerResult imgResult = ReadOcrSettings(false);
				// ReadOcrSettings catches its own errors, so a failed re-read only skips the
				// display refresh and does not reach the catch below.
				if (imgResult == ImagerResult.RESULT_SUCCESS)
				{
					DisplayOcrSettings();
				}

				StatusBox.Text = "OCR Set For US Passport";
			}
			catch (ImagerException ImgException)
			{
				// Error Return
				bSuccess = false;

				StatusBox.Text = String.Format("Set OCR Passport Failed: {0}",symOCR.GetErrorString(ImgException.ResultCode));
			}
			finally
			{
				PlayOcrSound(bSuccess);
				UpdateApplyButtonState();
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnSetDefaults(object sender, EventArgs e)
		{
			// Check that we have a valid SymCodeOCR object
			// If not throw exception
			if(symOCR == null)
			{
				throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER);
			}
			
			bool bSuccess = true;

			Cursor.Current = Cursors.WaitCursor;

			// After a successful re-read the boxes equal the object's fields, so the finally block
			// leaves Apply disabled.
			try
			{
				// Set To Default settings
				symOCR.SetToDefaults(true);

				// Read OCR settings from imager and display
				ImagerResult imgResult = ReadOcrSettings(false);
				if (imgResult == ImagerResult.RESULT_SUCCESS)
				{
					DisplayOcrSettings();
				}

				StatusBox.Text = "OCR Set To Default Settings";
			}
			catch (ImagerException ImgException)
			{
				// Error Return
				bSuccess = false;

				StatusBox.Text = String.Format("Set OCR Defaults Failed: {0}",symOCR.GetErrorString(ImgException.ResultCode));
			}
			finally
			{
				PlayOcrSound(bSuccess);
				UpdateApplyButtonState();
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnApplySettings(object sender, EventArgs e)
		{
			// Check that we have a valid SymCodeOCR object
			// If not throw exception
			if (symOCR == null)
			{
				throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER);
			}
			
			// The mode is taken from the radios before any field is changed, so the comparison
			// below is against the stored value.
			OCRMode newOcrMode = OcrModeFromButtons();
			bool bSuccess = false;

			Cursor.Current = Cursors.WaitCursor;
			
			// Set mask to determine which settings to send to imager
			symOCR.mask = SymBitMask.SYM_BITMASK_NONE;

			// The stored values are overwritten before the write; they are kept here so that a
			// failed write puts them back and the edits still count as unsaved.
			OCRMode savedOcrMode = symOCR.ocrMode;
			string[] strSaved = { symOCR.template, symOCR.groupG, symOCR.groupH, symOCR.checkChar };
			// Each changed field adds one bit; for example, editing only Group G leaves the mask
			// as SYM_BITMASK_GROUP_G_OCR alone, and with no changes it stays NONE.
			if (symOCR.ocrMode != newOcrMode)
			{
				symOCR.ocrMode	= newOcrMode;

				symOCR.mask |= SymBitMask.SYM_BITMASK_MODE_OCR;
			}
			
			if (TemplateBox.Text != symOCR.template)
			{
				symOCR.template = TemplateBox.Text; 

				symOCR.mask |= SymBitMask.SYM_BITMASK_TEMPLATE_OCR;
			}
			
			if (GroupGBox.Text != symOCR.groupG)
			{
				symOCR.groupG = GroupGBox.Text;

				symOCR.mask |= SymBitMask.SYM_BITMASK_GROUP_G_OCR;
			}

			if (GroupHBox.Text != symOCR.groupH)
			{
				symOCR.groupH = GroupHBox.Text;

				symOCR.mask |= SymBitMask.SYM_BITMASK_GROUP_H_OCR;
			}

			if (CheckCharBox.Text != symOCR.checkChar)
			{
				symOCR.checkChar = CheckCharBox.Text;

				symOCR.mask |= SymBitMask.SYM_BITMASK_CHECK_CHAR_OCR;
			}

			// WriteConfig sends only the fields named in the mask, and the read that follows
			// resets the mask to all.
			try
			{
				// Send settings to imager
				symOCR.WriteConfig(true);

				// Read OCR settings from imager and display
				ImagerResult imgResult = ReadOcrSettings(false);
				if (imgResult == ImagerResult.RESULT_SUCCESS)
				{
					DisplayOcrSettings();
				}

				// Status Message
				bSuccess = true;

				StatusBox.Text = String.Format("Apply {0} Settings Successful",SymbologyConfig.SymbologyNameFromSymID(SymID.SYM_OCR));
			}
			catch (ImagerException ImgException)
			{
				// Error Return
				StatusBox.Text = String.Format("Apply {0} Settings Failed: {1}",SymbologyConfig.SymbologyNameFromSymID(SymID.SYM_OCR),
												symOCR.GetErrorString(ImgException.ResultCode));
				// The restored fields differ from the boxes again, so ItemsChanged stays true and
				// Apply stays enabled for a retry.
				symOCR.ocrMode = savedOcrMode;
				symOCR.template = strSaved[0];
				symOCR.groupG = strSaved[1];
				symOCR.groupH = strSaved[2];
				symOCR.checkChar = strSaved[3];
			}
			finally
			{
				// bSuccess is set only after WriteConfig returns, so a failed write plays the
				// failure tone.
				PlayOcrSound(bSuccess);
				UpdateApplyButtonState();
				Cursor.Current = Cursors.Default;
			}
		}
		
		private void OnClosing(object sender, FormClosingEventArgs e)
		{	
			if (ItemsChanged())
			{
				if (MessageBox.Show("Do You Wish To Save Changes?", SymbologyConfig.SymbologyNameFromSymID(SymID.SYM_OCR),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// A failed apply leaves the edits unsaved, so the dialog then stays open with
					// the failure in the status box.
					OnApplySettings(sender, new EventArgs());
					// Answering No, or leaving no unsaved edits, lets the form close; only a Yes
					// followed by a failed apply cancels the close.
					e.Cancel = ItemsChanged();
				}				
			}
		} 

		#region Windows Form Designer

		// User definded function to initialize the components
		private void InitializeComponent()
		{
			OcrGroupBox = new System.Windows.Forms.GroupBox();
			CheckCharBox = new System.Windows.Forms.TextBox();
			GroupHBox = new System.Windows.Forms.TextBox();
			GroupGBox = new System.Windows.Forms.TextBox();
			TemplateBox = new System.Windows.Forms.TextBox();
			CheckCharLabel = new System.Windows.Forms.Label();
			GroupHLabel = new System.Windows.Forms.Label();
			GroupGLabel = new System.Windows.Forms.Label();
			TemplateLabel = new System.Windows.Forms.Label();
			OcrModeGroupBox = new System.Windows.Forms.GroupBox();
			UsCurrencyRadio = new System.Windows.Forms.RadioButton();
			OcrBRadio = new System.Windows.Forms.RadioButton();
			OcrARadio = new System.Windows.Forms.RadioButton();
			OcrOffRadio = new System.Windows.Forms.RadioButton();
			UsPassportButton = new System.Windows.Forms.Button();
			SetDefaultsButton = new System.Windows.Forms.Button();
			ApplySettingsButton = new System.Windows.Forms.Button();
			StatusBox = new System.Windows.Forms.TextBox();
			OcrGroupBox.SuspendLayout();
			OcrModeGroupBox.SuspendLayout();
			SuspendLayout();
			// 
			// OcrGroupBox
			// 
			OcrGroupBox.BackColor = System.Drawing.SystemColors.Control;
			OcrGroupBox.Controls.Add(CheckCharBox);
			OcrGroupBox.Controls.Add(GroupHBox);
			OcrGroupBox.Controls.Add(GroupGBox);
			OcrGroupBox.Controls.Add(TemplateBox);
			OcrGroupBox.Controls.Add(CheckCharLabel);
			OcrGroupBox.Controls.Add(GroupHLabel);
			OcrGroupBox.Controls.Add(GroupGLabel);
			OcrGroupBox.Controls.Add(TemplateLabel);
			OcrGroupBox.Controls.Add(OcrModeGroupBox);
			OcrGroupBox.Location = new System.Drawing.Point(13, 13);
			OcrGroupBox.Name = "OcrGroupBox";
			OcrGroupBox.Size = new System.Drawing.Size(366, 179);
			OcrGroupBox.TabIndex = 0;
			OcrGroupBox.TabStop = false;
			OcrGroupBox.Text = "OCR Code";
			// 
			// CheckCharBox
			// 
			CheckCharBox.Location = new System.Drawing.Point(77, 150);
			CheckCharBox.Name = "CheckCharBox";
			CheckCharBox.Size = new System.Drawing.Size(281, 20);
			CheckCharBox.TabIndex = 8;
			CheckCharBox.TextChanged += new EventHandler(OnItemChanged);
			// 
			// GroupHBox
			// 
			GroupHBox.Location = new System.Drawing.Point(77, 124);
			GroupHBox.Name = "GroupHBox";
			GroupHBox.Size = new System.Drawing.Size(281, 20);
			GroupHBox.TabIndex = 7;
			GroupHBox.TextChanged += new EventHandler(OnItemChanged);
			// 
			// GroupGBox
			// 
			GroupGBox.Location = new System.Drawing.Point(77, 98);
			GroupGBox.Name = "GroupGBox";
			GroupGBox.Size = new System.Drawing.Size(281, 20);
			GroupGBox.TabIndex = 6;
			GroupGBox.TextChanged += new EventHandler(OnItemChanged);
			// 
			// TemplateBox
			// 
			TemplateBox.Location = new System.Drawing.Point(77, 72);
			TemplateBox.Name = "TemplateBox";
			TemplateBox.Size = new System.Drawing.Size(281, 20);
			TemplateBox.TabIndex = 5;
			TemplateBox.TextChanged += new EventHandler(OnItemChanged);
			// 
			// CheckCharLabel
			// 
			CheckCharLabel.AutoSize = true;
			CheckCharLabel.Location = new System.Drawing.Point(8, 154);
			CheckCharLabel.Name = "CheckCharLabel";
			CheckCharLabel.Size = new System.Drawing.Size(63, 13);
			CheckCharLabel.TabIndex = 4;
			CheckCharLabel.Text = "Check Char";
			CheckCharLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// GroupHLabel
			// 
			GroupHLabel.AutoSize = true;
			GroupHLabel.Location = new System.Drawing.Point(8, 128);
			GroupHLabel.Name = "GroupHLabel";
			GroupHLabel.Size = new System.Drawing.Size(47, 13);
			GroupHLabel.TabIndex = 3;
			GroupHLabel.Text = "Group H";
			GroupHLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// GroupGLabel
			// 
			GroupGLabel.AutoSize = true;
			GroupGLabel.Location = new System.Drawing.Point(8, 102);
			GroupGLabel.Name = "GroupGLabel";
			GroupGLabel.Size = new System.Drawing.Size(47, 13);
			GroupGLabel.TabIndex = 2;
			GroupGLabel.Text = "Group G";
			GroupGLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// TemplateLabel
			// 
			TemplateLabel.AutoSize = true;
			TemplateLabel.Location = new System.Drawing.Point(8, 76);
			TemplateLabel.Name = "TemplateLabel";
			TemplateLabel.Size = new System.Drawing.Size(51, 13);
			TemplateLabel.TabIndex = 1;
			TemplateLabel.Text = "Template";
			TemplateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// OcrModeGroupBox
			// 
			OcrModeGroupBox.BackColor = System.Drawing.Color.LemonChiffon;
			OcrModeGroupBox.Controls.Add(UsCurrencyRadio);
			OcrModeGroupBox.Controls.Add(OcrBRadio);
			OcrModeGroupBox.Controls.Add(OcrARadio);
			OcrModeGroupBox.Controls.Add(OcrOffRadio);
			OcrModeGroupBox.Location = new System.Drawing.Point(10, 19);
			OcrModeGroupBox.Name = "OcrModeGroupBox";
			OcrModeGroupBox.Size = new System.Drawing.Size(347, 46);
			OcrModeGroupBox.TabIndex = 0;
			OcrModeGroupBox.TabStop = false;
			OcrModeGroupBox.Text = "OCR Mode";
			// 
			// UsCurrencyRadio
			// 
			UsCurrencyRadio.AutoSize = true;
			UsCurrencyRadio.Location = new System.Drawing.Point(244, 20);
			UsCurrencyRadio.Name = "UsCurrencyRadio";
			UsCurrencyRadio.Size = new System.Drawing.Size(85, 17);
			UsCurrencyRadio.TabIndex = 3;
			UsCurrencyRadio.TabStop = true;
			UsCurrencyRadio.Text = "US Currency";
			UsCurrencyRadio.UseVisualStyleBackColor = true;
			UsCurrencyRadio.CheckedChanged += new System.EventHandler(this.OnItemChanged);
			// 
			// OcrBRadio
			// 
			OcrBRadio.AutoSize = true;
			OcrBRadio.Location = new System.Drawing.Point(180, 20);
			OcrBRadio.Name = "OcrBRadio";
			OcrBRadio.Size = new System.Drawing.Size(58, 17);
			OcrBRadio.TabIndex = 2;
			OcrBRadio.TabStop = true;
			OcrBRadio.Text = "OCR-B";
			OcrBRadio.UseVisualStyleBackColor = true;
			OcrBRadio.CheckedChanged += new System.EventHandler(this.OnItemChanged);
			// 
			// OcrARadio
			// 
			OcrARadio.AutoSize = true;
			OcrARadio.Location = new System.Drawing.Point(116, 20);
			OcrARadio.Name = "OcrARadio";
			OcrARadio.Size = new System.Drawing.Size(58, 17);
			OcrARadio.TabIndex = 1;
			OcrARadio.TabStop = true;
			OcrARadio.Text = "OCR-A";
			OcrARadio.UseVisualStyleBackColor = true;
			OcrARadio.CheckedChanged += new System.EventHandler(this.OnItemChanged);
			// 
			// OcrOffRadio
			// 
			OcrOffRadio.AutoSize = true;
			OcrOffRadio.Location = new System.Drawing.Point(18, 20);
			OcrOffRadio.Name = "OcrOffRadio";
			OcrOffRadio.Size = new System.Drawing.Size(92, 17);
			OcrOffRadio.TabIndex = 0;
			OcrOffRadio.TabStop = true;
			OcrOffRadio.Text = "OCR Disabled";
			OcrOffRadio.UseVisualStyleBackColor = true;
			OcrOffRadio.CheckedChanged += new System.EventHandler(this.OnItemChanged);
			// 
			// UsPassportButton
			// 
			UsPassportButton.BackColor = System.Drawing.SystemColors.ButtonFace;
			UsPassportButton.Location = new System.Drawing.Point(122, 204);
			UsPassportButton.Name = "UsPassportButton";
			UsPassportButton.Size = new System.Drawing.Size(149, 23);
			UsPassportButton.TabIndex = 10;
			UsPassportButton.Text = "OCR For US Passport";
			UsPassportButton.UseVisualStyleBackColor = false;
			UsPassportButton.Click += new EventHandler(OnOcrPassport);
			// 
			// SetDefaultsButton
			// 
			SetDefaultsButton.BackColor = System.Drawing.SystemColors.ButtonFace;
			SetDefaultsButton.Location = new System.Drawing.Point(49, 242);
			SetDefaultsButton.Name = "SetDefaultsButton";
			SetDefaultsButton.Size = new System.Drawing.Size(119, 23);
			SetDefaultsButton.TabIndex = 11;
			SetDefaultsButton.Text = "Set Defaults";
			SetDefaultsButton.UseVisualStyleBackColor = false;
			SetDefaultsButton.Click += new EventHandler(OnSetDefaults);
			// 
			// ApplySettingsButton
			// 
			ApplySettingsButton.BackColor = System.Drawing.SystemColors.ButtonFace;
			ApplySettingsButton.Location = new System.Drawing.Point(225, 242);
			ApplySettingsButton.Name = "ApplySettingsButton";
			ApplySettingsButton.Size = new System.Drawing.Size(119, 23);
			ApplySettingsButton.TabIndex = 12;
			ApplySettingsButton.Text = "Apply Settings";
			ApplySettingsButton.UseVisualStyleBackColor = false;
			ApplySettingsButton.Click += new EventHandler(OnApplySettings);
			// 
			// StatusBox
			// 
			StatusBox.BackColor = System.Drawing.SystemColors.Window;
			StatusBox.Location = new System.Drawing.Point(13, 281);
			StatusBox.Name = "StatusBox";
			StatusBox.ReadOnly = true;
			StatusBox.Size = new System.Drawing.Size(366, 20);
			StatusBox.TabIndex = 13;
			StatusBox.Text = "Ready...";
			StatusBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// OcrSettingsDlg
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.LemonChiffon;
			ClientSize = new System.Drawing.Size(392, 306);
			Controls.Add(StatusBox);
			Controls.Add(ApplySettingsButton);
			Controls.Add(SetDefaultsButton);
			Controls.Add(UsPassportButton);
			Controls.Add(OcrGroupBox);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OcrSettingsDlg";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "OCR Configuration";
			Activated += new EventHandler(this.OnActivated);
			Shown += new EventHandler(this.OnShown);
			FormClosing += OnClosing;
			OcrGroupBox.ResumeLayout(false);
			OcrGroupBox.PerformLayout();
			OcrModeGroupBox.ResumeLayout(false);
			OcrModeGroupBox.PerformLayout();
			ResumeLayout(false);
			PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private GroupBox OcrGroupBox;
		private GroupBox OcrModeGroupBox;
		private RadioButton UsCurrencyRadio;
		private RadioButton OcrBRadio;
		private RadioButton OcrARadio;
		private RadioButton OcrOffRadio;
		private TextBox GroupGBox;
		private TextBox TemplateBox;
		private Label CheckCharLabel;
		private Label GroupHLabel;
		private Label GroupGLabel;
		private Label TemplateLabel;
		private TextBox CheckCharBox;
		private TextBox GroupHBox;
		private Button UsPassportButton;
		private Button SetDefaultsButton;
		private Button ApplySettingsButton;
		private TextBox StatusBox;

		/// <summary>
		/// Holds the result of the most recent ReadOcrSettings call; each call overwrites it.
		/// </summary>
		private ImagerResult	m_matrixResult;

		// *** PRIVATE MEMBER VARIABLES ***
		private	SymCodeOCR	symOCR;
		/// <summary>
		/// Set through HostPlaySounds and read only by PlayOcrSound.
		/// </summary>
		private bool bPlaySound;
		private bool bImagerBeep;

		/// <summary>
		/// Disposes the components container only when it was created, then lets the base form
		/// release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
