/*
 * Drives the symbology settings dialog through its own controls against the device folder that
 * TestDevice writes. The tests check what the dialog shows, what it writes to the device log and
 * what status text it reports. Drive opens the dialog modally and runs two WinForms timers: one
 * waits for the settings form and runs the test steps, and the other clicks Yes on any message box
 * and records its caption. Each test first writes known settings through the SDK's symbology
 * object, so the dialog has values to read. It then checks Apply, restoring defaults, and the
 * prompt that closing with unsaved edits raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.SDK;
using Honeywell.WinForms.JALRIVO.SymbologyComponent;
using Xunit;

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// The symbology dialogs, opened by their component and worked through their own controls
    /// against the imager stand-in.
    /// </summary>
    public class SymbologyComponentTests
    {
        /// <summary>
        /// Shows the component's dialog, runs the steps on it once ready says it has read the
        /// imager, then closes it. A second timer answers Yes to every message box (the close runs
        /// inside the first timer's tick, which Mono does not re-enter) and the captions asked are
        /// returned. A failed assert is carried out of the modal loop and rethrown here.
        /// </summary>
        static List<string> Drive(SymbologyDialog dlg, Func<Form, bool> ready, Action<Form> steps)
        {
            // Captions of the message boxes answered, in the order they appeared.
            List<string> asked = new List<string>();
            // An exception cannot leave a timer tick through the modal loop, so it is kept here
            // until ShowDialog returns.
            ExceptionDispatchInfo failure = null;
            // After 20 seconds the steps run anyway, and the ready assert below fails instead of
            // waiting forever.
            DateTime deadline = DateTime.Now.AddSeconds(20);
            using (Timer stepper = new Timer(), answerer = new Timer())
            {
                answerer.Interval = stepper.Interval = 50;
                answerer.Tick += delegate
                {
                    // The message box form is matched by its type name and must be visible.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box != null)
                    {
                        asked.Add(box.Text);
                        // The & mnemonic marker is removed before comparing, so "&Yes" also
                        // matches.
                        box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
                    }
                };
                stepper.Tick += delegate
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => (f is FlagsRangeCfg || f is OcrSettingsDlg) && f.Visible);
                    // Keeps polling until the dialog's form is visible and ready, or the deadline
                    // has passed.
                    if (form == null || (!ready(form) && DateTime.Now < deadline))
                        return;
                    // Stopped before the steps, so they run once even if a click inside them pumps
                    // messages.
                    stepper.Stop();
                    try
                    {
                        // Checked again, so a timeout shows up as a failed assert rather than as
                        // steps run on an unread form.
                        Assert.True(ready(form), "the dialog did not read the imager");
                        steps(form);
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    // Runs whether the steps passed or failed, which ends ShowDialog. Unsaved
                    // edits make the close raise a message box, which the other timer answers.
                    form.Close();
                };
                answerer.Start();
                stepper.Start();
                dlg.ShowDialog();
            }
            // ExceptionDispatchInfo rethrows with the stack trace from inside the steps.
            if (failure != null)
                failure.Throw();
            return asked;
        }

        static T Get<T>(Form form, string strName) where T : Control
        {
            // Searches nested controls too; a missing name throws at the [0] index.
            return (T)form.Controls.Find(strName, true)[0];
        }

        static CheckBox[] ShownFlags(Form form)
        {
            // The dialog has checkBox1 to checkBox8 and shows only the ones the current symbology
            // uses, kept in number order.
            return Enumerable.Range(1, 8).Select(n => Get<CheckBox>(form, "checkBox" + n)).Where(b => b.Visible).ToArray();
        }

        [Fact]
        public void FlagsRangeDialogShowsAppliesAndRestoresTheImagersSettings()
        {
            using (TestDevice device = new TestDevice(""))
            using (ImagerSdk imager = new ImagerSdk())
            using (SymbologyDialog dlg = new SymbologyDialog())
            {
                // COM3 matches the serial port listed in the device folder's ports file.
                imager.Connect(eCommPort.COM3);
                // The first read makes the stand-in keep Enable, 1..80 as the defaults.
                FlagsRange code128 = (FlagsRange)imager.symCfg.SymbolFromId(SymID.SYM_CODE_128);
                code128.ReadConfig(SetupType.ST_CURRENT);
                // Known values are written so the dialog has something other than defaults to
                // display.
                code128.flags = SymFlags.SYM_ENABLE | SymFlags.SYM_ENABLE_APPEND_MODE;
                code128.minLength = 2;
                code128.maxLength = 40;
                code128.WriteConfig(false);

                dlg.symId = SymID.SYM_CODE_128;
                // With sounds on, each write in the log is followed by a beep line.
                dlg.ImagerPlaySounds = true;
                // The flags dialog counts as ready as soon as it is visible.
                List<string> asked = Drive(dlg, form => true, form =>
                {
                    CheckBox[] flags = ShownFlags(form);
                    NumericUpDown min = Get<NumericUpDown>(form, "MinRangeUpDown");
                    NumericUpDown max = Get<NumericUpDown>(form, "MaxRangeUpDown");
                    Button apply = Get<Button>(form, "ApplySettingsButton");
                    Assert.Equal("Code 128", Get<GroupBox>(form, "SymGroupBox").Text);
                    Assert.Equal(new[] { "Enable", "Append Mode" }, flags.Select(b => b.Text));
                    Assert.True(flags[0].Checked && flags[1].Checked);
                    // The written range 2 to 40 is shown, and the controls are bounded by the
                    // defaults 1 and 80.
                    Assert.Equal(new decimal[] { 2, 40, 1, 80 }, new[] { min.Value, max.Value, min.Minimum, max.Maximum });
                    // Apply stays disabled until something is edited.
                    Assert.False(apply.Enabled);

                    // Clearing Append Mode enables Apply; the log line asserted next is the write
                    // that Apply sends with the raised maximum.
                    flags[1].Checked = false;
                    Assert.True(apply.Enabled);
                    max.Value = 50;
                    apply.PerformClick();
                    Assert.EndsWith("config written CI_SYMBOLOGY sym=3 mask=0x5 flags=0x1 maxLength=50\nbeep BEEPMODE_ACTION\n", device.Log);
                    Assert.Equal("Apply Settings Successful", Get<TextBox>(form, "StatusBox").Text);
                    // A successful apply disables the button again.
                    Assert.False(apply.Enabled);

                    Get<Button>(form, "SetDefautsButton").PerformClick();
                    Assert.EndsWith("defaults restored CI_SYMBOLOGY\nbeep BEEPMODE_ACTION\n", device.Log);
                    // Restoring defaults resets the range controls to 1 and 80.
                    Assert.Equal(new decimal[] { 1, 80 }, new[] { min.Value, max.Value });
                    Assert.Equal("Code 128 Set To Default Settings", Get<TextBox>(form, "StatusBox").Text);

                    // Left changed: closing asks.
                    flags[1].Checked = true;
                });
                // Closing with Append Mode checked again prompts once, captioned with the
                // symbology name. Yes writes the pending change, as the next log line shows.
                Assert.Equal(new[] { "Code 128" }, asked);
                Assert.EndsWith("config written CI_SYMBOLOGY sym=3 mask=0x1 flags=0x11\nbeep BEEPMODE_ACTION\n", device.Log);

                // The same dialog is reopened for UPC-A, which shows seven flags and hides every
                // range control.
                dlg.symId = SymID.SYM_UPC_A;
                Drive(dlg, form => true, form =>
                {
                    Assert.Equal(7, ShownFlags(form).Length);
                    Assert.False(Get<NumericUpDown>(form, "MinRangeUpDown").Visible || Get<NumericUpDown>(form, "MaxRangeUpDown").Visible);
                    Assert.False(Get<Label>(form, "MinRangeLabel").Visible || Get<Label>(form, "MaxRangeLabel").Visible);
                });
                imager.Disconnect();
            }
        }

        [Fact]
        public void OcrDialogShowsAppliesPresetsAndReportsEachOutcome()
        {
            using (TestDevice device = new TestDevice(""))
            using (ImagerSdk imager = new ImagerSdk())
            using (SymbologyDialog dlg = new SymbologyDialog())
            {
                imager.Connect(eCommPort.COM3);
                // The first read makes the stand-in keep OCR off with empty fields as the defaults.
                SymCodeOCR ocr = (SymCodeOCR)imager.symCfg.SymbolFromId(SymID.SYM_OCR);
                ocr.ReadConfig(SetupType.ST_CURRENT);
                ocr.ocrMode = OCRMode.OCR_MODE_A;
                ocr.template = "ddddd";
                ocr.groupG = "ABC";
                ocr.groupH = "XYZ";
                ocr.checkChar = "0123456789";
                ocr.WriteConfig(false);

                dlg.symId = SymID.SYM_OCR;
                // The OCR dialog counts as ready once the status box has moved on from "Ready...",
                // i.e. after it has read the imager.
                List<string> asked = Drive(dlg, form => Get<TextBox>(form, "StatusBox").Text != "Ready...", form =>
                {
                    TextBox status = Get<TextBox>(form, "StatusBox");
                    TextBox[] fields = new[] { "TemplateBox", "GroupGBox", "GroupHBox", "CheckCharBox" }.Select(s => Get<TextBox>(form, s)).ToArray();
                    Button apply = Get<Button>(form, "ApplySettingsButton");
                    Assert.Equal("Read OCR Settings Successful", status.Text);
                    Assert.True(Get<RadioButton>(form, "OcrARadio").Checked);
                    Assert.Equal(new[] { "ddddd", "ABC", "XYZ", "0123456789" }, fields.Select(t => t.Text));
                    Assert.False(apply.Enabled);

                    // Editing one field enables Apply, and the write logs only that field.
                    fields[1].Text = "ABD";
                    Assert.True(apply.Enabled);
                    apply.PerformClick();
                    Assert.EndsWith("config written CI_SYMBOLOGY sym=14 mask=0x20 groupG=\"ABD\"\n", device.Log);
                    Assert.Equal("Apply OCR Settings Successful", status.Text);

                    // The preset writes at once: it selects OCR B, fills an 89-character template
                    // and clears the other three fields.
                    Get<Button>(form, "UsPassportButton").PerformClick();
                    Assert.Contains("sym=14 mask=0xFF ocrMode=2 template=\"" + new string('e', 44) + "\\x0D", device.Log);
                    Assert.True(Get<RadioButton>(form, "OcrBRadio").Checked);
                    Assert.Equal(new[] { 89, 0, 0, 0 }, fields.Select(t => t.Text.Length));
                    Assert.Equal("OCR Set For US Passport", status.Text);

                    // Defaults turn OCR off and empty the template.
                    Get<Button>(form, "SetDefaultsButton").PerformClick();
                    Assert.EndsWith("defaults restored CI_SYMBOLOGY\n", device.Log);
                    Assert.True(Get<RadioButton>(form, "OcrOffRadio").Checked);
                    Assert.Equal("", fields[0].Text);
                    Assert.Equal("OCR Set To Default Settings", status.Text);

                    // Disconnecting makes the next Apply fail and report the reason. Reconnecting
                    // lets the closing write succeed.
                    imager.Disconnect();
                    fields[3].Text = "7";
                    apply.PerformClick();
                    Assert.Equal("Apply OCR Settings Failed: not connected", status.Text);
                    imager.Connect(eCommPort.COM3);

                    // Left changed: closing asks.
                    fields[2].Text = "H";
                });
                // Closing prompts once. Yes writes both pending edits, including the check
                // characters "7" that the failed apply left unsaved.
                Assert.Equal(new[] { "OCR" }, asked);
                Assert.EndsWith("config written CI_SYMBOLOGY sym=14 mask=0xC0 groupH=\"H\" checkChar=\"7\"\n", device.Log);
                imager.Disconnect();
            }
        }
    }
}
