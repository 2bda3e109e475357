using Xunit;

namespace AltAzEngine.Tests
{
    [Collection("Engine")]
    public class CoreInstanceTests
    {
        /// <summary>
        /// At the equator a star due east has a parallactic angle of +90 in the engine's sign, so a
        /// sky angle of 30 needs the rotator at 300.
        /// </summary>
        [Fact]
        public void AnInstanceHoldsTheSkyAngleOnItsOwnRotator()
        {
            var core = new CoreInstance(1);
            core.Telescope.Connected = true;
            core.Rotator.Connected = true;
            core.Telescope.SiteLatitude = 0;
            core.Telescope.SlewToAltAz(90, 30);
            core.MoveRotator(30);

            Assert.True(Wait.Until(() => core.AbleToDerotate && !core.Rotator.IsMoving
                && Wait.Distance(core.RotatorPosition, 300) <= core.Rotator.StepSize / 2));
            Assert.Equal(90, core.ParallacticAngle, 3);
            Assert.Equal(30, core.CorrectedPosition, 1);
        }
    }
}
