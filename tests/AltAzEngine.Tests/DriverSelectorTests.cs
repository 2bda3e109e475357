/*
 * Runs the selection dialog as a user would and checks the choice it stores. One test picks PWI4
 * and checks that new access telescopes load it, that cancelling keeps it, and that deleting the
 * files falls back to the simulator. The other checks that the engine's own server is refused.
 */
using Xunit;

namespace AltAzEngine.Tests
{
    /// <summary>
    /// The driver-selection dialog, opened through the engine's telescope, and the stored choice
    /// it writes.
    /// </summary>
    [Collection("Engine")]
    public class DriverSelectorTests
    {
        [Fact]
        public void ChoosingADriverStoresItForTelescopesCreatedAfterwards()
        {
            using (var stored = new StoredSettings())
            {
                string shownBefore = null, shownAfter = null;
                // The label shows the stored simulator before the Choose click and the chooser's
                // PWI4 after it.
                Dialog.Run("ASCOM.PWI4.Telescope", form =>
                {
                    shownBefore = Dialog.Selected(form);
                    Dialog.Click(form, "ChooseTeleBTN");
                    shownAfter = Dialog.Selected(form);
                });
                Assert.Equal("ASCOM.Simulator.Telescope", shownBefore);
                Assert.Equal("ASCOM.PWI4.Telescope", shownAfter);

                // Only the PWI4 mount answers this command.
                var created = new CrossCOM.ASCOMAccess.Telescope(0);
                Assert.Equal("ASCOM.PWI4.Telescope", created.DriverName);
                Assert.NotEmpty(created.CommandString("mount.field_angle_degs"));

                // One given its driver has the same identity, and lets the driver go when disposed.
                var given = new CrossCOM.ASCOMAccess.Telescope(0, "ASCOM.Simulator.Telescope");
                Assert.Equal(created.DriverGUID, given.DriverGUID);
                given.Connected = true;
                given.Dispose();
                Assert.False(given.Connected);

                string shownOnCancel = null;
                // A null answer cancels the chooser, so both the label and the stored choice stay
                // PWI4.
                Dialog.Run(null, form =>
                {
                    Dialog.Click(form, "ChooseTeleBTN");
                    shownOnCancel = Dialog.Selected(form);
                });
                Assert.Equal("ASCOM.PWI4.Telescope", shownOnCancel);
                Assert.Equal("ASCOM.PWI4.Telescope", new CrossCOM.ASCOMAccess.Telescope(0).DriverName);

                // With the stored files deleted, a new access telescope falls back to the
                // simulator.
                stored.Clear();
                Assert.Equal("ASCOM.Simulator.Telescope", new CrossCOM.ASCOMAccess.Telescope(0).DriverName);
            }
        }

        [Fact]
        public void TheDerotationServerItselfIsRefused()
        {
            using (new StoredSettings())
            {
                string shown = null;
                // Picking the engine's own server raises a single message box, and both the label
                // and the engine's telescope stay on the simulator.
                var boxes = Dialog.Run("ASCOM.AltAzDS.Telescope", form =>
                {
                    Dialog.Click(form, "ChooseTeleBTN");
                    shown = Dialog.Selected(form);
                });
                Assert.Equal(new[] { "Unacceptable Choice" }, boxes);
                Assert.Equal("ASCOM.Simulator.Telescope", shown);
                Assert.Equal("ASCOM.Simulator.Telescope", new Telescope().DriverName);
            }
        }
    }
}
