using Xunit;

namespace AltAzEngine.Tests
{
    [Collection("Engine")]
    public class CoreInstanceTests
    {
        /// <summary>
        /// At the equator a star due east has a parallactic angle of +90 in the engine's sign, so a
        /// sky angle of 30 needs the rotator at 300. Once settled, a large move in the negative
        /// direction is reported as moving.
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

            // Sky angle 270 needs the rotator at 180: a 120 degree turn in the negative direction,
            // far more than the 6 steps of error that IsMoving hides.
            core.MoveRotator(270);
            Assert.True(Wait.Until(() => core.IsMoving && core.ErrorInSteps < -6));
        }

        /// <summary>
        /// The mount's own field angle (-90 here, negated to 90) is reversed as the computed one
        /// is, so a sky angle of 30 needs the rotator at 120.
        /// </summary>
        [Fact]
        public void ReverseDerotationAlsoFlipsTheMountsFieldAngle()
        {
            var core = new CoreInstance(2);
            using (new StoredSettings())
            {
                Dialog.Choose("ASCOM.PWI4.Telescope", core.Telescope);
                core.Telescope.Connected = true;
                core.Rotator.Connected = true;
                core.Telescope.SiteLatitude = 0;
                core.Telescope.SlewToAltAz(90, 30);
                core.ReverseDerotation = true;
                core.UsePWCalculation = true;
                core.MoveRotator(30);

                Assert.True(Wait.Until(() => core.IsPW4 && !core.Rotator.IsMoving
                    && Wait.Distance(core.RotatorPosition, 120) <= core.Rotator.StepSize / 2));
                Assert.Equal(-90, core.ParallacticAngle, 2);
            }
            Dialog.Run(null, form => { }, core.Telescope);
        }
    }
}
