using System;
using System.Drawing;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.CommPortComponent;
using Honeywell.WinForms.JALRIVO.DecodeControl;
using Honeywell.WinForms.JALRIVO.ImageControl;
using Honeywell.WinForms.JALRIVO.SDK;
using Honeywell.WinForms.JALRIVO.SymbologyComponent;

namespace Example
{
    /// <summary>
    /// A caller of the library: picks the imager's port, scans a barcode, takes a picture and
    /// changes a symbology's settings. The barcode and the image control share the one imager.
    /// </summary>
    class ExampleForm : Form
    {
        SelectCommPortDialog m_portDialog = new SelectCommPortDialog();
        SymbologyDialog m_symDialog = new SymbologyDialog();
        DecodeControl m_barcode = new DecodeControl();
        ImageControl m_image = new ImageControl();

        ExampleForm()
        {
            Text = "Imager example";
            ClientSize = new Size(520, 380);
            m_barcode.SetBounds(10, 40, 500, 20);
            m_image.SetBounds(10, 70, 500, 300);
            Controls.Add(m_barcode);
            Controls.Add(m_image);
            AddButton("Port...", 10, (o, e) => m_portDialog.ShowDialog());
            AddButton("Scan", 110, (o, e) => Run(() => { Connect(m_barcode); m_barcode.CaptureBarcode(); }));
            AddButton("Picture", 210, (o, e) => Run(() => { Connect(m_image); m_image.CaptureImage(null, null); }));
            AddButton("Code 128...", 310, (o, e) => Run(() => { Connect(m_barcode); m_symDialog.ShowDialog(); }));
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
        /// One control holds the connection at a time, on the port the dialog chose.
        /// </summary>
        void Connect(Control owner)
        {
            m_barcode.Disconnect();
            m_image.Disconnect();
            if (owner == m_barcode)
                m_barcode.Connect(m_portDialog.commPort);
            else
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
