/*
 * Tests drive SelectCommPortDialog through its real form. Each test writes a port list into the
 * device folder and sets dialog or CommPorts state, then calls Show, whose timer callback finds
 * the open form by name and checks or clicks its controls while ShowDialog is still running. Find
 * and Items reach child controls by their designer names, and Click raises a check box click.
 * DefaultPortInNewProcess compiles and runs a separate program to read the saved default port.
 * Tests that change CommPorts.DefaultCommPort restore the earlier value in a finally block,
 * because that setting outlives the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.CommPortComponent;
using Honeywell.WinForms.JALRIVO.SDK;
using Xunit;

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// One test per job of the COM port dialog, through SelectCommPortDialog against the imager
    /// stand-in. ShowDialog is modal, so a timer started before it drives the open dialog.
    /// </summary>
    public class CommPortDialogTests
    {
        /// <summary>
        /// Each line is a port number, a port type and a device name. The lines are out of order
        /// (5, 3, 2), so the tests can check that the dialog sorts by port number and shows each
        /// entry as "COMn: - TYPE - name".
        /// </summary>
        const string PORTS = "5 USB_PORT Second Imager\n3 SERIAL_PORT Test Imager\n2 HID_PORT Hid Imager\n";

        /// <summary>
        /// Shows the dialog, runs the check on the open form, then closes it if the check did not;
        /// a failed check is rethrown after ShowDialog returns.
        /// </summary>
        static DialogResult Show(SelectCommPortDialog dlg, Action<Form> inside)
        {
            // Set inside the Tick handler and rethrown once ShowDialog returns, so a failed
            // assertion ends the test method rather than surfacing inside the modal dialog's
            // message loop.
            Exception failure = null;
            Timer timer = new Timer();
            // Ticks every 200 ms on the UI thread. Until a form named SelectCommPort appears in
            // OpenForms, the callback returns and tries again on the next tick.
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "SelectCommPort");
                if (form == null)
                    return;
                // Stopped before the check runs, so a check that takes longer than one interval
                // does not start the callback a second time.
                timer.Stop();
                try
                {
                    inside(form);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // A check that clicked Apply has already closed the form, and closing only a still
                // visible form keeps that result. An untouched form is closed here, and ShowDialog
                // then returns Cancel.
                if (form.Visible)
                    form.Close();
            };
            timer.Start();
            DialogResult result = dlg.ShowDialog();
            timer.Dispose();
            if (failure != null)
                throw failure;
            return result;
        }

        static T Find<T>(Form form, string strName) where T : Control
        {
            // The true argument searches nested containers too, and the first match is taken. A
            // name that is not found throws IndexOutOfRangeException rather than yielding null.
            return (T)form.Controls.Find(strName, true)[0];
        }

        static string[] Items(Form form)
        {
            // Casts every entry to string, so the combo box is expected to hold the formatted
            // text, not port objects.
            return Find<ComboBox>(form, "CommPortCombo").Items.Cast<string>().ToArray();
        }

        [Fact]
        public void ShowDialogListsTheImagersSortedWithTheCurrentPortSelected()
        {
            using (TestDevice dev = new TestDevice(""))
            using (CommPorts ports = new CommPorts())
            using (SelectCommPortDialog dlg = new SelectCommPortDialog())
            {
                File.WriteAllText(dev.PathOf("ports"), PORTS);
                // Saved here and restored in finally, because DefaultCommPort is stored outside
                // the process, as DefaultPortInNewProcess shows.
                eCommPort saved = ports.DefaultCommPort;
                try
                {
                    // With COM3 as the default and dlg.commPort not yet set, the COM3 entry is
                    // expected to be selected. After sorting, the order is COM2, COM3, COM5.
                    ports.DefaultCommPort = eCommPort.COM3;
                    Show(dlg, form =>
                    {
                        Assert.Equal(new[] { "COM2: - HID_PORT - Hid Imager", "COM3: - SERIAL_PORT - Test Imager",
                                             "COM5: - USB_PORT - Second Imager" }, Items(form));
                        Assert.Equal("COM3: - SERIAL_PORT - Test Imager", Find<ComboBox>(form, "CommPortCombo").Text);
                    });
                    // An explicit commPort wins over the default: COM5 is the third sorted entry,
                    // hence SelectedIndex 2.
                    dlg.commPort = eCommPort.COM5;
                    Show(dlg, form => Assert.Equal(2, Find<ComboBox>(form, "CommPortCombo").SelectedIndex));
                }
                finally
                {
                    ports.DefaultCommPort = saved;
                }
            }
        }

        [Fact]
        public void FilterChecksAndReloadChangeTheList()
        {
            using (TestDevice dev = new TestDevice(""))
            using (SelectCommPortDialog dlg = new SelectCommPortDialog())
            {
                File.WriteAllText(dev.PathOf("ports"), PORTS);
                // Starting with only the USB filter leaves just the COM5 entry, and the three
                // check boxes must mirror that flag.
                dlg.ActiveFilterList = SelectCommPortDialog.PortFilters.USBPorts;
                Show(dlg, form =>
                {
                    CheckBox serial = Find<CheckBox>(form, "SerialCheckBox");
                    CheckBox hid = Find<CheckBox>(form, "HidCheckBox");
                    Assert.Equal(new[] { false, true, false }, new[] { serial.Checked, Find<CheckBox>(form, "UsbCheckBox").Checked, hid.Checked });
                    Assert.Equal(new[] { "COM5: - USB_PORT - Second Imager" }, Items(form));
                    // Serial on and HID on show all three entries. Serial off again leaves HID and
                    // USB, and ActiveFilterList reads back the combined flags, so the property
                    // follows the boxes while the dialog is open.
                    Click(serial);
                    Click(hid);
                    Assert.Equal(3, Items(form).Length);
                    Click(serial);
                    Assert.Equal(new[] { "COM2: - HID_PORT - Hid Imager", "COM5: - USB_PORT - Second Imager" }, Items(form));
                    Assert.Equal(SelectCommPortDialog.PortFilters.USBPorts | SelectCommPortDialog.PortFilters.HidPorts, dlg.ActiveFilterList);

                    // Reload must reread the file rather than keep the earlier list. The
                    // HID_KB_PORT entry on COM7 is expected to pass the HID filter, since only USB
                    // and HID are checked.
                    File.WriteAllText(dev.PathOf("ports"), "7 HID_KB_PORT Keyboard Imager\n1 USB_PORT First Imager\n");
                    Find<Button>(form, "buttonReloadPorts").PerformClick();
                    Assert.Equal(new[] { "COM1: - USB_PORT - First Imager", "COM7: - HID_KB_PORT - Keyboard Imager" }, Items(form));

                    // An empty file must leave the list empty, neither keeping old entries nor
                    // throwing.
                    File.WriteAllText(dev.PathOf("ports"), "");
                    Find<Button>(form, "buttonReloadPorts").PerformClick();
                    Assert.Empty(Items(form));
                });
            }
        }

        [Fact]
        public void ApplyReturnsThePickAndSavesTheDefault()
        {
            using (TestDevice dev = new TestDevice(""))
            using (CommPorts ports = new CommPorts())
            using (SelectCommPortDialog dlg = new SelectCommPortDialog())
            {
                eCommPort saved = ports.DefaultCommPort;
                try
                {
                    ports.DefaultCommPort = eCommPort.COM3;
                    DialogResult result = Show(dlg, form =>
                    {
                        // Index 1 is expected to be the USB port on COM5, as the asserts after
                        // Apply show.
                        Find<ComboBox>(form, "CommPortCombo").SelectedIndex = 1;
                        // With this box ticked, Apply is expected to store the picked port as the
                        // default read back below.
                        Click(Find<CheckBox>(form, "checkBoxSaveAsDefault"));
                        Find<Button>(form, "ApplyButton").PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, result);
                    Assert.Equal(eCommPort.COM5, dlg.commPort);
                    Assert.Equal("USB_PORT", dlg.currentPortType);
                    // Read in a separate process, so the check sees the stored value and not one
                    // held by objects in this process.
                    Assert.Equal("COM5", DefaultPortInNewProcess());
                }
                finally
                {
                    ports.DefaultCommPort = saved;
                }
            }
        }

        /// <summary>
        /// A check box's Click runs the filter and default handlers; OnClick also toggles it.
        /// </summary>
        static void Click(CheckBox box)
        {
            // Reflection reaches the protected OnClick. Unlike setting Checked, it raises Click,
            // so handlers attached to Click run, and it flips Checked as a real click would.
            typeof(CheckBox).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Reads CommPorts.DefaultCommPort in a new Mono process: a tiny program compiled with mcs.
        /// </summary>
        static string DefaultPortInNewProcess()
        {
            // A folder named after a fresh GUID keeps parallel runs from sharing p.cs or p.exe.
            // Finally deletes it with its contents.
            string strDir = Path.Combine(Path.GetTempPath(), "readport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            try
            {
                // mcs references the loaded SDK assembly by its path, and MONO_PATH later points
                // mono at that folder so p.exe can load it.
                string strSdk = typeof(CommPorts).Assembly.Location;
                File.WriteAllText(Path.Combine(strDir, "p.cs"),
                    "class P { static void Main() { System.Console.Write(new Honeywell.WinForms.JALRIVO.SDK.CommPorts().DefaultCommPort); } }");
                Run("mcs", "-nologo -r:\"" + strSdk + "\" -out:p.exe p.cs", strDir, null);
                return Run("mono", "p.exe", strDir, Path.GetDirectoryName(strSdk));
            }
            finally
            {
                Directory.Delete(strDir, true);
            }
        }

        static string Run(string strFile, string strArgs, string strDir, string strMonoPath)
        {
            ProcessStartInfo psi = new ProcessStartInfo(strFile, strArgs);
            psi.WorkingDirectory = strDir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            // Only the run of p.exe gets MONO_PATH. The compile step passes null and inherits the
            // environment unchanged.
            if (strMonoPath != null)
                psi.EnvironmentVariables["MONO_PATH"] = strMonoPath;
            using (Process p = Process.Start(psi))
            {
                // All output is read before WaitForExit, so a child that fills the pipe buffer
                // cannot block while the test waits for it to exit.
                string strOut = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // A failed compile or run fails the test here instead of returning partial output.
                Assert.Equal(0, p.ExitCode);
                return strOut;
            }
        }
    }
}
