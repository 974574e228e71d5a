using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// One imager stand-in serves the whole process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Honeywell.WinForms.JALRIVO.Tests
{
    /// <summary>
    /// A device folder for the imager stand-in, written by the test: the imagers attached, the
    /// barcodes to scan and a picture. IMAGER_STUB_DIR points the stand-in at it.
    /// </summary>
    internal class TestDevice : IDisposable
    {
        public const int Width = 40;
        public const int Height = 30;

        public readonly string Dir;
        public readonly byte[] Pixels = new byte[Width * Height];

        public TestDevice(string strScan)
        {
            Dir = Path.Combine(Path.GetTempPath(), "imager-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "ports"), "3 SERIAL_PORT Test Imager\n5 USB_PORT Second Imager\n");
            File.WriteAllText(Path.Combine(Dir, "scan"), strScan);

            for (int i = 0; i < Pixels.Length; i++)
                Pixels[i] = (byte)((i % Width) * 6 + (i / Width));
            using (FileStream pgm = File.Create(Path.Combine(Dir, "image.pgm")))
            {
                byte[] header = System.Text.Encoding.ASCII.GetBytes("P5\n" + Width + " " + Height + "\n255\n");
                pgm.Write(header, 0, header.Length);
                pgm.Write(Pixels, 0, Pixels.Length);
            }
            Environment.SetEnvironmentVariable("IMAGER_STUB_DIR", Dir);
        }

        public string Log
        {
            get
            {
                string strLog = Path.Combine(Dir, "log");
                return File.Exists(strLog) ? File.ReadAllText(strLog) : "";
            }
        }

        public string PathOf(string strName)
        {
            return Path.Combine(Dir, strName);
        }

        /// <summary>
        /// Runs the application's message loop (Application.Run, so controls see PreProcessMessage
        /// as in a program) until the condition holds or the time is up.
        /// </summary>
        public static bool Pump(Func<bool> until, int nMilliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(nMilliseconds);
            ApplicationContext loop = new ApplicationContext();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 10;
                timer.Tick += (o, e) =>
                {
                    if (until() || DateTime.Now >= end)
                    {
                        timer.Stop();
                        loop.ExitThread();
                    }
                };
                timer.Start();
                Application.Run(loop);
            }
            return until();
        }

        /// <summary>
        /// Presses keys or moves the mouse on the X display the tests run on.
        /// </summary>
        public static void Xdotool(string strArgs)
        {
            System.Diagnostics.Process.Start("xdotool", strArgs).WaitForExit();
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            { }
        }
    }
}
