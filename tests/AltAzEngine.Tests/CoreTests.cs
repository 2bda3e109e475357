/*
 * Exercises the engine's static Core through the client-facing Telescope and Rotator wrappers over
 * the simulated mount and rotator. The constructor resets Core's shared switches and connects both
 * wrappers. Each test therefore starts with compensation on, no reversal, slew correction on and
 * the geometric angle. Point sets a pointing and waits until Core reports it, and Settles waits
 * for the rotator to stop within half a step of a mechanical angle. With these, the tests trace
 * the mechanical angle chosen for each sky angle, the rate and error history, a disconnected
 * rotator, the PWI4 field angle and a loop started on a driver that cannot be created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CrossCOM.Telescope;
using Xunit;

namespace AltAzEngine.Tests
{
    /// <summary>
    /// The engine's driver classes as a client uses them, over the simulated mount and rotator.
    /// Expected angles are worked out by hand. The engine counts the parallactic angle with the
    /// opposite sign to the textbook one: a star on the meridian has 0 (south of the zenith), and
    /// at the equator a star due east has +90 and one due north of the zenith 180.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests
    {
        /// <summary>
        /// Sidereal rate in degrees per second.
        /// </summary>
        const double EarthRate = 360 / 86164.0989;

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own pair of
        /// wrappers.
        /// </summary>
        readonly Telescope telescope = new Telescope();
        readonly Rotator rotator = new Rotator();

        public CoreTests()
        {
            // These switches are static and outlive a test, so they are reset here before a test
            // sets its own.
            Core.RunParallacticAngleCompensation = true;
            Core.ReverseDerotation = false;
            Core.CorrectForSlews = true;
            Core.UsePWCalculation = false;
            telescope.Connected = true;
            rotator.Connected = true;
        }

        void Point(double latitude, double azimuth, double altitude)
        {
            telescope.SiteLatitude = latitude;
            telescope.SlewToAltAz(azimuth, altitude);
            // Exact equality asks Core to report the very values just set, so the loop has seen
            // this pointing before the test moves the rotator.
            Assert.True(Wait.Until(() => Core.AbleToDerotate && Core.Latitude == latitude && Core.Azimuth == azimuth && Core.Altitude == altitude));
        }

        bool Settles(float mechanicalAngle)
        {
            // Half a step is as close as the rotator can land. Distance wraps, so 359.9 and 0.1
            // count as 0.2 apart.
            return Wait.Until(() => Core.AbleToDerotate && !rotator.IsMoving && Wait.Distance(Core.RotatorPosition, mechanicalAngle) <= rotator.StepSize / 2);
        }

        [Fact]
        public void TelescopeReachesTheDriverThroughCoresSharedTelescope()
        {
            telescope.SiteLatitude = 52.5;
            telescope.SlewToAltAz(123, 45);
            Assert.Equal(52.5, telescope.SiteLatitude);
            Assert.Equal(123, telescope.Azimuth, 6);
            Assert.Equal(45, telescope.Altitude, 6);
            // Core must come to see the latitude and azimuth set on the wrapper.
            Assert.True(Wait.Until(() => Core.Latitude == 52.5 && Math.Abs(Core.Azimuth - 123) < 1e-6));

            Assert.Equal(AlignmentModes.algAltAz, telescope.AlignmentMode);
            var tracking = telescope.TrackingRates;
            var rates = new List<DriveRates>();
            foreach (DriveRates rate in tracking)
            {
                rates.Add(rate);
            }
            Assert.Equal(new List<DriveRates> { DriveRates.driveSidereal, DriveRates.driveLunar, DriveRates.driveSolar, DriveRates.driveKing }, rates);
            // The collection is indexed from one, so item 2 is the second entry, driveLunar.
            Assert.Equal(DriveRates.driveLunar, tracking[2]);

            var axis = telescope.AxisRates(TelescopeAxes.axisPrimary);
            Assert.Equal(1, axis.Count);
            foreach (IRate rate in axis)
            {
                // The single rate sits at index 1, so the indexer and the enumeration yield the
                // same object.
                Assert.Same(axis[1], rate);
                Assert.True(rate.Maximum > rate.Minimum);
            }
        }

        [Fact]
        public void RotatorHoldsTheSkyAngleAsTheMountMoves()
        {
            // On the meridian the angle is 0, so the mechanical angle equals the sky angle.
            Point(0, 180, 30);
            rotator.MoveAbsolute(30);
            Assert.True(Settles(30));
            Assert.Equal(30, rotator.Position, 1);

            // Due east the angle is +90, so sky 30 needs mechanical 30 - 90 = -60, that is 300.
            // Position still reports the sky angle.
            telescope.SlewToAltAz(90, 30);
            Assert.True(Settles(300));
            Assert.Equal(30, rotator.Position, 1);

            // Move is relative to the sky angle: 30 + 20 = 50, held at 50 - 90 = -40, that is 320.
            rotator.Move(20);
            Assert.True(Settles(320));
            Assert.Equal(50, rotator.Position, 1);

            // Another client disposing its wrappers leaves the drivers that the loop shares open.
            new Telescope().Dispose();
            new Rotator().Dispose();
            // Back on the meridian the angle is 0 again, so the mechanical angle returns to the
            // sky angle of 50.
            telescope.SlewToAltAz(180, 30);
            Assert.True(Settles(50));
        }

        [Fact]
        public void WithCompensationOffTheRotatorGoesStraightToTheAngleAndParks()
        {
            Point(0, 90, 30);
            // The +90 angle at this pointing is ignored, so the target is the requested 30 rather
            // than 300.
            Core.RunParallacticAngleCompensation = false;
            rotator.MoveAbsolute(30);
            Assert.True(Wait.Until(() => !rotator.IsMoving && Wait.Distance(rotator.TargetPosition, 30) < 1e-3));

            // With compensation still off, Park sends the rotator straight to the 200 set here.
            rotator.ParkPosition = 200;
            rotator.Park();
            Assert.True(Wait.Until(() => !rotator.IsMoving && Wait.Distance(rotator.TargetPosition, 200) < 1e-3));
        }

        [Fact]
        public void ReverseDerotationFlipsTheAnglesSign()
        {
            Point(0, 90, 30);
            Core.ReverseDerotation = true;
            rotator.MoveAbsolute(30);
            // Reversed, the angle is -90, so sky 30 needs mechanical 30 - (-90) = 120.
            Assert.True(Settles(120));
            Assert.Equal(-90, Core.ParallacticAngle, 3);
        }

        [Fact]
        public void WithoutSlewCorrectionTheRotatorHoldsDuringASlewAndTheTargetShifts()
        {
            Point(0, 90, 30);
            rotator.MoveAbsolute(30);
            Assert.True(Settles(300));
            // From here the loop is expected to leave the rotator still while the mount slews.
            Core.CorrectForSlews = false;

            telescope.SlewToAltAzAsync(180, 30);
            var during = new List<float>();
            while (telescope.Slewing)
            {
                during.Add(Core.RotatorPosition);
                Thread.Sleep(20);
            }

            // More than ten samples taken 20 ms apart show that the slew lasted long enough for
            // the check to mean something.
            Assert.True(during.Count > 10);
            // Every sample within half a step of 300 means the rotator held still throughout the
            // slew.
            Assert.All(during, angle => Assert.True(Wait.Distance(angle, 300) <= rotator.StepSize / 2));
            // The angle went from 90 to 0, so the target followed the field from 30 to 300.
            Assert.True(Wait.Until(() => !rotator.IsMoving && Wait.Distance(Core.TargetPostion, 300) < 1));
            Assert.True(Wait.Distance(Core.RotatorPosition, 300) < 1);
        }

        [Fact]
        public void PWCalculationTakesTheMountsNegatedFieldAngle()
        {
            using (new StoredSettings())
            {
                Dialog.Choose("ASCOM.PWI4.Telescope");
                Assert.True(Core.IsPW4);
                // Choosing a driver reopens the engine's telescope on it, so the wrapper connects
                // again before pointing.
                telescope.Connected = true;
                Point(0, 90, 30);

                // The mount's angle is negated, then reversed as the geometric one would be.
                Core.ReverseDerotation = true;
                Core.UsePWCalculation = true;
                // The command answers with text. Here the mount gives -90, which is negated to +90
                // and then reversed to -90, so sky 30 needs 30 - (-90) = 120.
                double fieldAngle = double.Parse(telescope.CommandString("mount.field_angle_degs"), CultureInfo.CurrentCulture);
                Assert.Equal(-90, fieldAngle, 3);
                rotator.MoveAbsolute(30);
                Assert.True(Settles(120));
                Assert.Equal(-90, Core.ParallacticAngle, 2);
            }
            // Disposing StoredSettings puts the earlier choice back and reopens the engine's
            // telescope on it, so Core no longer reports PWI4.
            Assert.False(Core.IsPW4);
        }

        [Fact]
        public void RotationRateAndErrorBufferFollowThePointing()
        {
            Point(0, 180, 60);
            // At 60 degrees altitude on the meridian, -2 * EarthRate is about -0.00836 degrees per
            // second.
            Assert.Equal(-2 * EarthRate, Core.RotationRate, 6);

            rotator.MoveAbsolute(0);
            Assert.True(Settles(0));
            // Cleared once the rotator has settled at 0, so the buffer holds only samples from the
            // move to 90.
            Core.ErrorBuffer.Clear();
            rotator.MoveAbsolute(90);
            Assert.True(Settles(90));

            // The loop may write while Clear runs, so slots before its next index can stay empty.
            var samples = Core.ErrorBuffer.BufferedData.Take(Core.ErrorBuffer.Index).Where(sample => sample != null).ToList();
            // Right after the move the error is the full turn, 90 / StepSize steps, so one sample
            // must lie within a step of that.
            Assert.Contains(samples, sample => Math.Abs(sample.Item2 - 90 / rotator.StepSize) < 1);
            // The last sample, taken after settling, is within half a step.
            Assert.True(Math.Abs(samples.Last().Item2) <= 0.5);
            // The first items of consecutive samples never decrease.
            Assert.True(samples.Zip(samples.Skip(1), (earlier, later) => earlier.Item1 <= later.Item1).All(ordered => ordered));
        }

        [Fact]
        public void ADisconnectedRotatorIsNotDerotatedWhileTheLoopTracksTheAngle()
        {
            Point(0, 180, 30);
            rotator.MoveAbsolute(0);
            Assert.True(Settles(0));

            rotator.Connected = false;
            Assert.True(Wait.Until(() => !Core.AbleToDerotate));
            // This move is asked for while the rotator is disconnected.
            rotator.MoveAbsolute(100);
            telescope.SlewToAltAz(90, 30);
            // The loop still tracks the angle, +90 due east, but reports an error of 0 while it
            // cannot derotate.
            Assert.True(Wait.Until(() => Math.Abs(Core.ParallacticAngle - 90) < 1e-3 && Core.Error == 0));
            // The rotator's own target stays at the 0 it last settled at.
            Assert.True(Wait.Distance(rotator.TargetPosition, 0) < 1e-3);

            rotator.Connected = true;
            // Once the rotator reconnects, the sky angle of 100 asked for earlier is applied: 100
            // - 90 = 10.
            Assert.True(Settles(10));
        }

        [Fact]
        public void ATelescopeDriverThatCannotBeCreatedLeavesTheLoopLoggingWithoutDerotating()
        {
            using (new StoredSettings())
            {
                // A ProgID that names no installed driver is stored as the choice.
                Dialog.Choose("No.Such.Telescope");
                // Core reads the stored choice once, when it starts: a new application domain
                // starts a new one.
                var domain = AppDomain.CreateDomain("fresh engine", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    // Core in the new domain is a separate copy, so its results come back as
                    // domain data.
                    domain.DoCallBack(StartWithStoredDriver);
                    Assert.False((bool)domain.GetData("able"));
                    // The first logged line carries a null-reference message, and more lines
                    // follow it, so the loop keeps running and logging.
                    Assert.Contains("Object reference", (string)domain.GetData("first"));
                    Assert.True((int)domain.GetData("later") > (int)domain.GetData("earlier"));
                }
                finally
                {
                    // Unloaded even when an assertion fails, so the failing engine does not
                    // outlast the test.
                    AppDomain.Unload(domain);
                }
            }
        }

        /// <summary>
        /// Runs inside the new domain. It captures standard error, starts the engine by connecting
        /// a rotator, waits for a first log line and then a further one, and stores what it saw as
        /// domain data.
        /// </summary>
        static void StartWithStoredDriver()
        {
            var log = new StringWriter();
            var synchronizedLog = TextWriter.Synchronized(log);
            // Redirected before any Rotator exists, so messages written once the engine starts are
            // captured.
            Console.SetError(synchronizedLog);
            new Rotator().Connected = true;
            // The loop writes from its own thread: read under the lock its writes take.
            Func<string[]> lines = () =>
            {
                lock (synchronizedLog)
                    return log.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            };

            // The results of these waits are not checked here. The test compares the two line
            // counts instead.
            Wait.Until(() => lines().Length > 0);
            int earlier = lines().Length;
            Wait.Until(() => lines().Length > earlier);
            AppDomain.CurrentDomain.SetData("able", Core.AbleToDerotate);
            AppDomain.CurrentDomain.SetData("earlier", earlier);
            AppDomain.CurrentDomain.SetData("later", lines().Length);
            // The empty-string fallback keeps SetData from storing null when nothing was logged,
            // so the test's cast and Contains get a string.
            AppDomain.CurrentDomain.SetData("first", lines().FirstOrDefault() ?? "");
        }
    }
}
