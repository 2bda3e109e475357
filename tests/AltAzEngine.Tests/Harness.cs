using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CrossCOM.ASCOMAccess;
using Xunit;

namespace AltAzEngine.Tests
{
    /// <summary>
    /// Core is static and shared by the whole process, and the stored driver choice is shared by
    /// every telescope: tests that touch either run one at a time in this collection.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    static class Wait
    {
        /// <summary>
        /// Waits up to ten seconds for the condition to hold on three polls in a row, so that a
        /// value the 10 ms loop has not yet refreshed is not taken for a settled one.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            var timer = Stopwatch.StartNew();
            for (int held = 0; timer.Elapsed < TimeSpan.FromSeconds(10); held = condition() ? held + 1 : 0)
            {
                if (held == 3)
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }

        public static double Distance(double angle, double other)
        {
            return Math.Abs(((angle - other) % 360 + 540) % 360 - 180);
        }
    }

    /// <summary>
    /// Drives the driver-selection dialog that the engine's telescope opens, as a user would.
    /// </summary>
    static class Dialog
    {
        /// <summary>
        /// Opens the dialog through the telescope's SetupDialog (AltAzEngine.Telescope when none is
        /// given) with the chooser set to answer chooserAnswer (null: cancelled), runs the steps on
        /// it and presses OK. Message boxes that the steps raise are closed and their captions
        /// returned.
        /// </summary>
        public static List<string> Run(string chooserAnswer, Action<Form> steps, CrossCOM.Telescope.ITelescope telescope = null)
        {
            var captions = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            Form selector = null;
            timer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form.Modal && !(form is DriverSelector)).ToList())
                {
                    captions.Add(box.Text);
                    box.Close();
                }
                // The steps run outside the tick, so that the timer goes on ticking to close the
                // message boxes that they open.
                if (selector == null && (selector = Application.OpenForms.OfType<DriverSelector>().FirstOrDefault()) != null)
                {
                    selector.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            steps(selector);
                        }
                        finally
                        {
                            Click(selector, "cmdOK");
                        }
                    }));
                }
            };
            Environment.SetEnvironmentVariable("ASCOM_CHOOSER_PROGID", chooserAnswer);
            timer.Start();
            try
            {
                (telescope ?? new Telescope()).SetupDialog();
            }
            finally
            {
                timer.Dispose();
                Environment.SetEnvironmentVariable("ASCOM_CHOOSER_PROGID", null);
            }
            return captions;
        }

        /// <summary>
        /// Chooses the driver and presses OK, so the telescope (the engine's when none is given)
        /// then wraps it.
        /// </summary>
        public static void Choose(string progID, CrossCOM.Telescope.ITelescope telescope = null)
        {
            Run(progID, form => Click(form, "ChooseTeleBTN"), telescope);
        }

        public static void Click(Form form, string name)
        {
            ((Button)form.Controls.Find(name, true).Single()).PerformClick();
        }

        public static string Selected(Form form)
        {
            return form.Controls.Find("TelescopeIDLBL", true).Single().Text;
        }
    }

    /// <summary>
    /// Keeps the stored driver choices as they were before a test: Dispose puts the files back,
    /// reloads them, and reopens the engine's telescope on the stored driver.
    /// </summary>
    sealed class StoredSettings : IDisposable
    {
        static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jalrobex", "AltAz", "ASCOMTelescope");

        readonly Dictionary<string, byte[]> kept = Directory.Exists(Folder) ? Directory.GetFiles(Folder).ToDictionary(file => file, File.ReadAllBytes) : new Dictionary<string, byte[]>();

        public void Clear()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        public void Dispose()
        {
            Clear();
            foreach (var file in kept)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(file.Key, file.Value);
            }
            // A new access telescope reloads the stored choice; OK on the dialog reopens the
            // engine's driver from it.
            new CrossCOM.ASCOMAccess.Telescope(0).Dispose();
            Dialog.Run(null, form => { });
        }
    }
}
