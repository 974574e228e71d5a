/*
 * Dialog that shows and edits one barcode symbology's settings on an imager: up to eight flag
 * checkboxes and, for symbologies with a length range, minimum and maximum length boxes.
 * SetSymbologyId must be called first: it picks the symbology's FlagsRange or FlagsOnly object
 * from the SymbologyConfig, reads the current settings and fills the controls through
 * DisplayCheckLabels and DisplayValues. Every edit calls ItemsChanged, which compares the controls
 * with the stored object and enables Apply only when they differ. OnApplySettings writes only the
 * changed fields, re-reads the device, and restores the stored values if the write fails. Set
 * Defaults and closing with unsaved edits go through the same read and apply path.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using Honeywell.WinForms.JALRIVO.SDK;

namespace Honeywell.WinForms.JALRIVO.SymbologyComponent
{
  /// <summary>Symbology Configuration Form for Flags and Range with checkboxes and numeric edit boxes.</summary>
  [Browsable(false)]
  public class FlagsRangeCfg : Form
  {
    private IContainer components = null;
    private GroupBox SymGroupBox;
    private CheckBox checkBox8;
    private CheckBox checkBox7;
    private CheckBox checkBox6;
    private CheckBox checkBox5;
    private CheckBox checkBox4;
    private CheckBox checkBox3;
    private CheckBox checkBox2;
    private CheckBox checkBox1;
    private NumericUpDown MaxRangeUpDown;
    private Label MaxRangeLabel;
    private NumericUpDown MinRangeUpDown;
    private Label MinRangeLabel;
    private Button SetDefautsButton;
    private Button ApplySettingsButton;
    private TextBox StatusBox;

    /// <summary>
    /// Holds the outcome of the last ReadSymbologySettings call.
    /// </summary>
    private ImagerResult nResult;
    /// <summary>
    /// Reads the current device configuration into whichever settings object is set, then refreshes
    /// the labels and values. An ImagerException is rethrown after its code is recorded, so a
    /// normal return always yields RESULT_SUCCESS.
    /// </summary>
    public ImagerResult ReadSymbologySettings()
    {
      nResult = ImagerResult.RESULT_SUCCESS;
      try
      {
        if (m_flagsRange != null)
        {
          m_flagsOnly = null;
          m_flagsRange.mask = SymBitMask.SYM_BITMASK_ALL;
          m_flagsRange.ReadConfig( SetupType.ST_CURRENT );
        }
        else if (m_flagsOnly != null)
        {
          m_flagsRange = null;
          m_flagsOnly.mask = SymBitMask.SYM_BITMASK_ALL;
          m_flagsOnly.ReadConfig( SetupType.ST_CURRENT );
        }
        DisplayCheckLabels();
        DisplayValues();
      }
      catch (ImagerException err)
      {
        nResult = err.ResultCode;
        throw err;
      }
      return nResult;
    } // ReadSymbologySettings

    /// <summary>
    /// Set through symConfig. If it was never set, SetSymbologyId creates one.
    /// </summary>
    private SymbologyConfig symCfg = null;

    /// <summary>The symbology configuration object used by this form.</summary>
    [Browsable(false)]
    public SymbologyConfig symConfig { set { symCfg = value; } }

    /// <summary>
    /// At most one of these two is non-null for the current symbology. The FlagsRange form also
    /// carries the minimum and maximum lengths, and its presence decides whether the range controls
    /// are shown.
    /// </summary>
    private FlagsRange m_flagsRange = null;
    private FlagsOnly m_flagsOnly = null;
    private SymID m_symId = SymID.SYM_CODE_128;

    private bool bPlaySound = false;
    private bool bImagerBeep = false;

    /// <summary>
    /// Switches read by PlaySymSound: one for a tone on the host, one for a beep on the imager.
    /// Either, both or neither may be on.
    /// </summary>
    [Browsable(false)]
    internal bool HostPlaySounds { get { return bPlaySound; } set { bPlaySound = value; } }
    [Browsable(false)]
    internal bool ImagerPlaySounds { get { return bImagerBeep; } set { bImagerBeep = value; } }

    /// <summary>Set the Symbology to display and manage.</summary>
    /// <param name="symId">The Symbology to display and manage.</param>
    public ImagerResult SetSymbologyId(SymID symId)
    {
      if (symCfg == null)
        symCfg = new SymbologyConfig();

      m_symId = symId;
      SymGroupBox.Text = SymbologyConfig.SymbologyNameFromSymID( symId );

      m_flagsRange = null;
      m_flagsOnly = null;
      // The "as" cast gives null when the symbol object is not a FlagsOnly either, which leaves
      // both fields null.
      if (symCfg.SymbolFromId( symId ) is FlagsRange)
        m_flagsRange = symCfg.SymbolFromId( symId ) as FlagsRange;
      else
        m_flagsOnly = symCfg.SymbolFromId( symId ) as FlagsOnly;
      // A read failure leaves this method as an ImagerException before any tone is played.
      ImagerResult result = ReadSymbologySettings();
      PlaySymSound( result == ImagerResult.RESULT_SUCCESS );
      return result;
    } // SetSymbologyId

    private void PlaySymSound( bool bSuccess )
    {
      if (bPlaySound)
        symCfg.UserTone( bSuccess );
      if (bImagerBeep)
        symCfg.ImagerTone( bSuccess );
    } // PlaySymSound

    /// <summary>
    /// Builds the controls and takes their layout and text from the form's resources. All eight
    /// checkboxes share OnCheckChanged, and the two range boxes call OnMinChanged and OnMaxChanged.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FlagsRangeCfg ) );
      this.SymGroupBox = new System.Windows.Forms.GroupBox();
      this.MaxRangeUpDown = new System.Windows.Forms.NumericUpDown();
      this.MaxRangeLabel = new System.Windows.Forms.Label();
      this.MinRangeUpDown = new System.Windows.Forms.NumericUpDown();
      this.MinRangeLabel = new System.Windows.Forms.Label();
      this.checkBox8 = new System.Windows.Forms.CheckBox();
      this.checkBox7 = new System.Windows.Forms.CheckBox();
      this.checkBox6 = new System.Windows.Forms.CheckBox();
      this.checkBox5 = new System.Windows.Forms.CheckBox();
      this.checkBox4 = new System.Windows.Forms.CheckBox();
      this.checkBox3 = new System.Windows.Forms.CheckBox();
      this.checkBox2 = new System.Windows.Forms.CheckBox();
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.SetDefautsButton = new System.Windows.Forms.Button();
      this.ApplySettingsButton = new System.Windows.Forms.Button();
      this.StatusBox = new System.Windows.Forms.TextBox();
      this.SymGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.MaxRangeUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.MinRangeUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // SymGroupBox
      // 
      this.SymGroupBox.BackColor = System.Drawing.SystemColors.Control;
      this.SymGroupBox.Controls.Add( this.MaxRangeUpDown );
      this.SymGroupBox.Controls.Add( this.MaxRangeLabel );
      this.SymGroupBox.Controls.Add( this.MinRangeUpDown );
      this.SymGroupBox.Controls.Add( this.MinRangeLabel );
      this.SymGroupBox.Controls.Add( this.checkBox8 );
      this.SymGroupBox.Controls.Add( this.checkBox7 );
      this.SymGroupBox.Controls.Add( this.checkBox6 );
      this.SymGroupBox.Controls.Add( this.checkBox5 );
      this.SymGroupBox.Controls.Add( this.checkBox4 );
      this.SymGroupBox.Controls.Add( this.checkBox3 );
      this.SymGroupBox.Controls.Add( this.checkBox2 );
      this.SymGroupBox.Controls.Add( this.checkBox1 );
      resources.ApplyResources( this.SymGroupBox, "SymGroupBox" );
      this.SymGroupBox.Name = "SymGroupBox";
      this.SymGroupBox.TabStop = false;
      // 
      // MaxRangeUpDown
      // 
      resources.ApplyResources( this.MaxRangeUpDown, "MaxRangeUpDown" );
      this.MaxRangeUpDown.Name = "MaxRangeUpDown";
      this.MaxRangeUpDown.ValueChanged += new System.EventHandler( this.OnMaxChanged );
      // 
      // MaxRangeLabel
      // 
      resources.ApplyResources( this.MaxRangeLabel, "MaxRangeLabel" );
      this.MaxRangeLabel.Name = "MaxRangeLabel";
      // 
      // MinRangeUpDown
      // 
      resources.ApplyResources( this.MinRangeUpDown, "MinRangeUpDown" );
      this.MinRangeUpDown.Name = "MinRangeUpDown";
      this.MinRangeUpDown.ValueChanged += new System.EventHandler( this.OnMinChanged );
      // 
      // MinRangeLabel
      // 
      resources.ApplyResources( this.MinRangeLabel, "MinRangeLabel" );
      this.MinRangeLabel.Name = "MinRangeLabel";
      // 
      // checkBox8
      // 
      resources.ApplyResources( this.checkBox8, "checkBox8" );
      this.checkBox8.Name = "checkBox8";
      this.checkBox8.UseVisualStyleBackColor = true;
      this.checkBox8.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox7
      // 
      resources.ApplyResources( this.checkBox7, "checkBox7" );
      this.checkBox7.Name = "checkBox7";
      this.checkBox7.UseVisualStyleBackColor = true;
      this.checkBox7.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox6
      // 
      resources.ApplyResources( this.checkBox6, "checkBox6" );
      this.checkBox6.Name = "checkBox6";
      this.checkBox6.UseVisualStyleBackColor = true;
      this.checkBox6.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox5
      // 
      resources.ApplyResources( this.checkBox5, "checkBox5" );
      this.checkBox5.Name = "checkBox5";
      this.checkBox5.UseVisualStyleBackColor = true;
      this.checkBox5.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox4
      // 
      resources.ApplyResources( this.checkBox4, "checkBox4" );
      this.checkBox4.Name = "checkBox4";
      this.checkBox4.UseVisualStyleBackColor = true;
      this.checkBox4.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox3
      // 
      resources.ApplyResources( this.checkBox3, "checkBox3" );
      this.checkBox3.Name = "checkBox3";
      this.checkBox3.UseVisualStyleBackColor = true;
      this.checkBox3.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox2
      // 
      resources.ApplyResources( this.checkBox2, "checkBox2" );
      this.checkBox2.Name = "checkBox2";
      this.checkBox2.UseVisualStyleBackColor = true;
      this.checkBox2.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // checkBox1
      // 
      resources.ApplyResources( this.checkBox1, "checkBox1" );
      this.checkBox1.Name = "checkBox1";
      this.checkBox1.UseVisualStyleBackColor = true;
      this.checkBox1.CheckedChanged += new System.EventHandler( this.OnCheckChanged );
      // 
      // SetDefautsButton
      // 
      this.SetDefautsButton.BackColor = System.Drawing.SystemColors.ButtonFace;
      resources.ApplyResources( this.SetDefautsButton, "SetDefautsButton" );
      this.SetDefautsButton.Name = "SetDefautsButton";
      this.SetDefautsButton.UseVisualStyleBackColor = false;
      this.SetDefautsButton.Click += new System.EventHandler( this.OnSetDefaults );
      // 
      // ApplySettingsButton
      // 
      this.ApplySettingsButton.BackColor = System.Drawing.SystemColors.ButtonFace;
      resources.ApplyResources( this.ApplySettingsButton, "ApplySettingsButton" );
      this.ApplySettingsButton.Name = "ApplySettingsButton";
      this.ApplySettingsButton.UseVisualStyleBackColor = false;
      this.ApplySettingsButton.Click += new System.EventHandler( this.OnApplySettings );
      // 
      // StatusBox
      // 
      this.StatusBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources( this.StatusBox, "StatusBox" );
      this.StatusBox.Name = "StatusBox";
      this.StatusBox.ReadOnly = true;
      this.StatusBox.TabStop = false;
      // 
      // FlagsRangeCfg
      // 
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.LemonChiffon;
      this.Controls.Add( this.StatusBox );
      this.Controls.Add( this.ApplySettingsButton );
      this.Controls.Add( this.SetDefautsButton );
      this.Controls.Add( this.SymGroupBox );
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FlagsRangeCfg";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.TopMost = true;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
      this.SymGroupBox.ResumeLayout( false );
      this.SymGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.MaxRangeUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.MinRangeUpDown)).EndInit();
      this.ResumeLayout( false );
      this.PerformLayout();

    }

    protected override void Dispose( bool disposing )
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Parallel arrays: box i shows flag m_checkFlags[i]. SYM_FLAGS_NONE marks a hidden, unused
    /// box.
    /// </summary>
    private CheckBox[] m_checkBoxes = new CheckBox[ 8 ];
    private SymFlags[] m_checkFlags = new SymFlags[ 8 ];
    private SymFlags symAllFlags;   // Flags that are non-read-only for this symbol
    /// <summary>
    /// Puts each editable flag of the symbol on its own checkbox, in ascending bit order. When
    /// there are fewer than four flags, the used boxes start further down the list. For example, 2
    /// flags give (8-2)/2-1 = 2, so boxes 0 and 1 are hidden and the flags go into boxes 2 and 3.
    /// </summary>
    private void DisplayCheckLabels()
    {
      // Identify the checkbox arrangement according to the read-only flags for this symbol
      int nFlag;  // Non-readonly flag bit
      int nBox = 0;   // Box being loaded
      int nFlags; // Non-readonly flag count
      symAllFlags = SymbologyConfig.AllSymbolFlags( m_symId );
      nFlags = 0;
      // Tests the 30 bits from 0x1 up to 0x20000000 and counts those that are editable for this
      // symbol.
      for (nFlag = 1; nFlag <= 0x20000000; nFlag <<= 1)
      {
        if (((int)symAllFlags & nFlag) > 0)
          nFlags++;
      } // for each flag in SymFlags
      if (nFlags < 4)
      {
        nBox = (8 - nFlags)/2 - 1;
        for (nFlag = 0; nFlag < nBox; nFlag++)
        {
          m_checkBoxes[nFlag].Visible = false;
          m_checkFlags[nFlag] = SymFlags.SYM_FLAGS_NONE;
        }
      }
      for (nFlag = 1; nFlag <= 0x20000000; nFlag <<= 1)
      {
        if (((int)symAllFlags & nFlag) > 0)
        {
          m_checkFlags[nBox] = (SymFlags)nFlag;
          m_checkBoxes[nBox].Text = SymbologyConfig.SymFlagNameFromFlag( m_checkFlags[nBox] );
          m_checkBoxes[nBox++].Visible = true;
        }
      } // for each flag in SymFlags

      while (nBox < 8)
      {
        m_checkFlags[nBox] = SymFlags.SYM_FLAGS_NONE;
        m_checkBoxes[nBox++].Visible = false;
      }

      if (m_flagsRange != null)
      {
        MinRangeLabel.Visible = true;
        MinRangeUpDown.Visible = true;
        MaxRangeLabel.Visible = true;
        MaxRangeUpDown.Visible = true;
        int nMax = 0;
        int nMin = 0;
        // Gets the lowest and highest lengths the symbology allows. The minimum box may range from
        // the lowest length up to the current maximum, and the maximum box from the current
        // minimum up to the highest length.
        FlagsRange.SymbolMinMax( m_symId, ref nMin, ref nMax );
        MaxRangeUpDown.Maximum = nMax;
        MaxRangeUpDown.Minimum = m_flagsRange.minLength;
        MaxRangeUpDown.Value = m_flagsRange.maxLength;
        MinRangeUpDown.Maximum = m_flagsRange.maxLength;
        MinRangeUpDown.Minimum = nMin;
        MinRangeUpDown.Value = m_flagsRange.minLength;
      } // has range
      else if (m_flagsOnly != null)
      {
        MinRangeLabel.Visible = false;
        MinRangeUpDown.Visible = false;
        MaxRangeLabel.Visible = false;
        MaxRangeUpDown.Visible = false;
      } // Flags only

    } // DisplayCheckLabels

    private void DisplayValues()
    {
      // Hidden boxes hold SYM_FLAGS_NONE, so the AND below leaves them unchecked.
      SymFlags eFlags = (m_flagsRange != null) ? m_flagsRange.flags : m_flagsOnly.flags;
      for (int nFlag = 0; nFlag < 8; nFlag++)
      {
        m_checkBoxes[nFlag].CheckState = ((eFlags & m_checkFlags[nFlag]) > 0) ? CheckState.Checked : CheckState.Unchecked;
      } // for each box

      // Sets the range values again and narrows each box's bound to the other box's stored value.
      if (m_flagsRange != null)
      {
        MinRangeUpDown.Value = m_flagsRange.minLength;
        MaxRangeUpDown.Value = m_flagsRange.maxLength;
        MaxRangeUpDown.Minimum = m_flagsRange.minLength;
        MinRangeUpDown.Maximum = m_flagsRange.maxLength;
      }
    } // DisplayValues

    /// <summary>
    /// Apply starts disabled. The array is filled after InitializeComponent, because that is where
    /// the checkboxes are created; index 0 is checkBox1.
    /// </summary>
    public FlagsRangeCfg()
    {
      InitializeComponent();
      ApplySettingsButton.Enabled = false;
      m_checkBoxes[0] = this.checkBox1;
      m_checkBoxes[1] = this.checkBox2;
      m_checkBoxes[2] = this.checkBox3;
      m_checkBoxes[3] = this.checkBox4;
      m_checkBoxes[4] = this.checkBox5;
      m_checkBoxes[5] = this.checkBox6;
      m_checkBoxes[6] = this.checkBox7;
      m_checkBoxes[7] = this.checkBox8;
    } // FlagsRangeCfg - constructor

    /// <summary>
    /// ORs together the flags of the checked boxes. Only editable bits can appear in the result.
    /// </summary>
    private SymFlags CalculateSymFlags()
    {
      SymFlags symCurrFlags = SymFlags.SYM_FLAGS_NONE;  // Start with no flags
      for (int nFlag = 0; nFlag < 8; nFlag++)
      {
        if (m_checkFlags[nFlag] > 0 && m_checkBoxes[nFlag].CheckState == CheckState.Checked)
          symCurrFlags |= m_checkFlags[nFlag];  // Checked flags are on - else off
      } // foreach checkbox
      return symCurrFlags;
    } // CalculateSymFlags

    /// <summary>
    /// Returns true when an editable flag or, for range symbologies, either length in the controls
    /// differs from the stored object. Read-only bits are masked out on both sides.
    /// </summary>
    private bool ItemsChanged()
    {
      bool bChanged = false;
      SymFlags symSavedFlags = (m_flagsRange == null) ? m_flagsOnly.flags : m_flagsRange.flags;
      SymFlags symCurrFlags = CalculateSymFlags();
      if ((symCurrFlags & symAllFlags) != (symSavedFlags & symAllFlags))
        bChanged = true;
      if (!bChanged)
      {
        if (m_flagsRange != null)
        {
          if (MaxRangeUpDown.Value != m_flagsRange.maxLength  || MinRangeUpDown.Value != m_flagsRange.minLength)
            bChanged = true;
        }
      }
      return bChanged;
    } // ItemsChanged

    private void UpdateApplyButtonState()
    {
      ApplySettingsButton.Enabled = ItemsChanged();
    } // UpdateApplyButtonState

    private void OnCheckChanged(object sender, EventArgs e)
    {
      UpdateApplyButtonState();
    } // OnCheckChanged

    /// <summary>
    /// Keeps the maximum box's lower bound one above the new minimum, but only while its bounds are
    /// more than one apart. For example, with bounds 4..10 and the minimum set to 6, the lower
    /// bound becomes 7; with bounds 9..10, nothing changes.
    /// </summary>
    private void OnMinChanged(object sender, EventArgs e)
    {
      if (MaxRangeUpDown.Minimum < MaxRangeUpDown.Maximum - 1)
        MaxRangeUpDown.Minimum = MinRangeUpDown.Value + 1;
      UpdateApplyButtonState();
    } // OnMinChanged

    /// <summary>
    /// Mirror of OnMinChanged: keeps the minimum box's upper bound one below the new maximum while
    /// its bounds are more than one apart.
    /// </summary>
    private void OnMaxChanged(object sender, EventArgs e)
    {
      if (MinRangeUpDown.Maximum > MinRangeUpDown.Minimum + 1)
        MinRangeUpDown.Maximum = MaxRangeUpDown.Value - 1;
      UpdateApplyButtonState();
    } // OnMaxChanged

    private void OnSetDefaults(object sender, EventArgs e)
    {
      Boolean bSuccess = true;
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // Resets the device to its defaults, then re-reads it so the controls show what the device
        // now holds. A failure in the re-read is reported in the status box as well.
        if (m_flagsRange != null)
          m_flagsRange.SetToDefaults( true );
        else  if (m_flagsOnly != null)
          m_flagsOnly.SetToDefaults( true );
        ReadSymbologySettings();
        StatusBox.Text = string.Format( "{0} Set To Default Settings", SymGroupBox.Text );
      }
      catch (ImagerException err)
      {
        StatusBox.Text = string.Format( "Set {0} To Defaults Failed: {1}", SymGroupBox.Text, symCfg.GetErrorString( err.ResultCode ) );
        bSuccess = false;
      }
      finally
      {
        // Runs on success and on failure, so a tone is played and the wait cursor is always
        // cleared.
        PlaySymSound( bSuccess );
        Cursor.Current = Cursors.Default;
      }
    } // OnSetDefaults

    private void OnApplySettings(object sender, EventArgs e)
    {
      SymFlags symCurrFlags = CalculateSymFlags();
      SymFlags symPrevFlags = (m_flagsRange != null) ? m_flagsRange.flags : m_flagsOnly.flags;
      // Kept so that a failed write puts the stored values back and the edits still count as unsaved.
      SymFlags symSavedFlags = symPrevFlags;
      int nSavedMin = (m_flagsRange != null) ? m_flagsRange.minLength : 0;
      int nSavedMax = (m_flagsRange != null) ? m_flagsRange.maxLength : 0;
      // Only the fields that differ from the stored configuration are marked in the mask, so
      // WriteConfig sends just those fields. As in ItemsChanged, only the flags this symbol can
      // change are compared and replaced; its read-only bits are written back as they were.
      SymBitMask   maskset = SymBitMask.SYM_BITMASK_NONE;
      if ((symCurrFlags & symAllFlags) != (symPrevFlags & symAllFlags))
      {
        maskset |= SymBitMask.SYM_BITMASK_FLAGS;
        // Keeps the read-only bits and replaces the editable ones. For example, previous 1010,
        // editable 0011, current 0001 gives 1000 | 0001 = 1001.
        symPrevFlags = (symPrevFlags & ~symAllFlags) | symCurrFlags;
      }
      if (m_flagsRange != null)
      {
        if ((int)MinRangeUpDown.Value != m_flagsRange.minLength)
        {
          maskset |= SymBitMask.SYM_BITMASK_MINLENGTH;
          m_flagsRange.minLength = (int)MinRangeUpDown.Value;
        }
        if ((int)MaxRangeUpDown.Value != m_flagsRange.maxLength)
        {
          maskset |= SymBitMask.SYM_BITMASK_MAXLENGTH;
          m_flagsRange.maxLength = (int)MaxRangeUpDown.Value;
        }
      }
      // When no field differs, nothing is written and no tone is played.
      if (maskset != SymBitMask.SYM_BITMASK_NONE)
      {
        Boolean bSuccess = true;
        Cursor.Current = Cursors.WaitCursor;
        try
        {
          if (m_flagsRange != null)
          {
            m_flagsRange.flags = symPrevFlags;
            m_flagsRange.mask = maskset;
            m_flagsRange.WriteConfig( true );
            m_flagsRange.ReadConfig( SetupType.ST_CURRENT );
          }
          else
          {
            m_flagsOnly.flags = symPrevFlags;
            m_flagsOnly.mask = maskset;
            m_flagsOnly.WriteConfig( true );
            m_flagsOnly.ReadConfig( SetupType.ST_CURRENT );
          }
          // Reads again with the full mask and refreshes the controls. Apply is then disabled once
          // the controls match the stored values.
          ReadSymbologySettings();
          StatusBox.Text = "Apply Settings Successful";
          UpdateApplyButtonState();
        }
        catch (ImagerException err)
        {
          StatusBox.Text = string.Format( "Apply Settings Failed: {0}", symCfg.GetErrorString( err.ResultCode ) );
          bSuccess = false;
          if (m_flagsRange != null)
          {
            m_flagsRange.flags = symSavedFlags;
            m_flagsRange.minLength = nSavedMin;
            m_flagsRange.maxLength = nSavedMax;
          }
          else
            m_flagsOnly.flags = symSavedFlags;
        }
        finally
        {
          PlaySymSound( bSuccess );
          Cursor.Current = Cursors.Default;
        }
      } // maskset is set

    } // OnApplySettings

    private void OnClosing( object sender, FormClosingEventArgs e )
    {
      // Offers to save only when something changed. A failed save leaves the edits unsaved, so
      // the form then stays open with the failure in the status box.
      if(ItemsChanged() && MessageBox.Show( "Do You Wish To Save Changes?", SymbologyConfig.SymbologyNameFromSymID( m_symId ), MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes)
      {
        // The apply runs to completion here, so the second ItemsChanged sees the values as stored
        // after a success or as restored after a failure. Answering No closes the form and
        // discards the edits.
        OnApplySettings(sender, new EventArgs());
        e.Cancel = ItemsChanged();
      }
    } // OnClosing

  } // FlagsRangeCfg
} // namespace
