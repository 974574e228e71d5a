using System;
using System.Drawing;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.CommPortComponent;
using Honeywell.WinForms.JALRIVO.DecodeControl;
using Honeywell.WinForms.JALRIVO.ImageControl;
using Honeywell.WinForms.JALRIVO.SDK;
using Honeywell.WinForms.JALRIVO.SdkComponent;
using Honeywell.WinForms.JALRIVO.SymbologyComponent;

namespace Example
{
    /// <summary>
    /// A caller of the library: picks the imager's port, scans a barcode, takes a picture and
    /// changes a symbology's settings. Both controls connect to the one imager on the chosen port.
    /// Keys: F8 (barcode box focused) and F10 scan, F9 (picture focused) and F11 take a picture,
    /// F12 (the SdkComponent's hotkey) scans; text messages from the imager go to the title.
    /// </summary>
    class ExampleForm : Form
    {
        SelectCommPortDialog m_portDialog = new SelectCommPortDialog();
        SymbologyDialog m_symDialog = new SymbologyDialog();
        SdkComponent m_sdk = new SdkComponent();
        DecodeControl m_barcode = new DecodeControl();
        ImageControl m_image = new ImageControl();
        ComboBox m_symList = new ComboBox();

        ExampleForm()
        {
            Text = "Imager example";
            ClientSize = new Size(620, 380);
            m_barcode.SetBounds(10, 40, 600, 20);
            m_image.SetBounds(10, 70, 600, 300);
            m_symList.SetBounds(310, 9, 195, 25);
            m_symList.DropDownStyle = ComboBoxStyle.DropDownList;
            for (SymID id = 0; id < SymID.NUM_SYMBOLOGIES; id++)
                m_symList.Items.Add(id);
            m_symList.SelectedItem = SymID.SYM_CODE_128;
            Controls.Add(m_barcode);
            Controls.Add(m_image);
            Controls.Add(m_symList);
            AddButton("Connect...", 10, (o, e) => Run(ConnectToChosenPort));
            AddButton("Scan", 110, (o, e) => Run(m_barcode.CaptureBarcode));
            AddButton("Picture", 210, (o, e) => Run(() => m_image.CaptureImage(null, null)));
            AddButton("Settings...", 515, (o, e) => Run(() => { m_symDialog.symId = (SymID)m_symList.SelectedItem; m_symDialog.ShowDialog(); }));

            m_barcode.TriggerKey = TriggerKeys.TK_F8;
            m_barcode.LocalHotKey = TriggerKeys.TK_F10;
            m_image.LocalHotKey = TriggerKeys.TK_F11;
            m_sdk.HotKey = TriggerKeys.TK_F12;
            m_sdk.HotKeyReceived += (o, e) => Run(m_barcode.CaptureBarcodeNoWait);
            m_sdk.TextMessageReceived += (o, e) => Text = "Imager example: " + e.Text.message;
        }

        void AddButton(string strText, int nLeft, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = strText;
            button.SetBounds(nLeft, 8, 95, 25);
            button.Click += onClick;
            Controls.Add(button);
        }

        /// <summary>
        /// The imager library holds one connection, which both controls then share.
        /// </summary>
        void ConnectToChosenPort()
        {
            if (m_portDialog.ShowDialog() != DialogResult.OK)
                return;
            m_barcode.Connect(m_portDialog.commPort);
            m_image.Connect(m_portDialog.commPort);
        }

        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (ImagerException e)
            {
                MessageBox.Show(e.Message, e.ResultCode.ToString());
            }
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new ExampleForm());
        }
    }
}
