/*
 * Drives the AltAzEngine classes from the command line in one of two ways. The first uses the
 * static Core together with a Telescope and a Rotator created here; the second uses a CoreInstance
 * that exposes its own devices. Main either runs only the telescope setup dialog or reads four
 * invariant-culture numbers, optionally after the word "instance". Each run connects both devices,
 * sets the latitude, slews, and commands the sky angle. It then polls until the engine reports
 * that latitude and can derotate, and the rotator has stopped near the angle, and finally prints
 * six figures.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using AltAzEngine;

namespace AltAzExample
{
    /// <summary>
    /// Does the host's part: creates the engine's driver classes as a client program would, points
    /// the mount, asks for a sky angle and prints what the engine reports once it has settled.
    /// </summary>
    static class Program
    {
        const string Usage = "usage: AltAzExample [instance] <latitude> <azimuth> <altitude> <sky angle> | setup";

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "setup")
            {
                var telescope = new Telescope();
                telescope.SetupDialog();
                Console.WriteLine("driver in use: " + telescope.DriverName);
                return 0;
            }

            // The word "instance" shifts the numbers by one, so five arguments are needed with it
            // and four without. Any other count, or a number that fails to parse, prints Usage and
            // returns 2.
            bool instance = args.Length > 0 && args[0] == "instance";
            double[] values = new double[4];
            if (args.Length != (instance ? 5 : 4))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            for (int i = 0; i < 4; i++)
            {
                // With InvariantCulture, "51.5" parses the same in every locale, and
                // NumberStyles.Float also accepts exponents such as "1e1".
                if (!double.TryParse(args[i + (instance ? 1 : 0)], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            if (instance)
            {
                RunInstance(values[0], values[1], values[2], (float)values[3]);
            }
            else
            {
                RunCore(values[0], values[1], values[2], (float)values[3]);
            }
            return 0;
        }

        static void RunCore(double latitude, double azimuth, double altitude, float skyAngle)
        {
            var telescope = new Telescope();
            // These objects are created on their own, and the engine is read only through Core's
            // static members. Comparing Core.Latitude with the latitude set here is what shows
            // that the engine has picked up this site.
            var rotator = new Rotator();
            telescope.Connected = true;
            rotator.Connected = true;
            telescope.SiteLatitude = latitude;
            telescope.SlewToAltAz(azimuth, altitude);
            rotator.MoveAbsolute(skyAngle);

            // The tolerance is half a rotator step. With a step of 0.05 degrees, the rotator must
            // end within 0.025 degrees of the requested angle, measured round the circle by
            // Distance.
            WaitToSettle(() => Core.Latitude == latitude && Core.AbleToDerotate && !rotator.IsMoving
                && Distance(rotator.Position, skyAngle) <= rotator.StepSize / 2);

            Print(Core.ParallacticAngle, Core.Error, Core.ErrorInSteps, Core.RotationRate, Core.RotatorPosition, rotator.Position);
        }

        static void RunInstance(double latitude, double azimuth, double altitude, float skyAngle)
        {
            var core = new CoreInstance(0);
            core.Telescope.Connected = true;
            core.Rotator.Connected = true;
            core.Telescope.SiteLatitude = latitude;
            core.Telescope.SlewToAltAz(azimuth, altitude);
            core.MoveRotator(skyAngle);

            // Here the check compares CorrectedPosition, not the raw rotator position, with the
            // requested angle, and the output prints both.
            WaitToSettle(() => core.Latitude == latitude && core.AbleToDerotate && !core.Rotator.IsMoving
                && Distance(core.CorrectedPosition, skyAngle) <= core.Rotator.StepSize / 2);

            Print(core.ParallacticAngle, core.Error, core.ErrorInSteps, core.RotationRate, core.RotatorPosition, core.CorrectedPosition);
        }

        /// <summary>
        /// Waits until the condition holds on two polls in a row, for up to ten seconds; the
        /// engine's loop polls every 10 ms.
        /// </summary>
        static void WaitToSettle(Func<bool> settled)
        {
            var timer = Stopwatch.StartNew();
            int held = 0;
            while (held < 2 && timer.Elapsed < TimeSpan.FromSeconds(10))
            {
                // One failing poll drops held back to 0. At 100 ms per poll, the 10-second limit
                // allows about 100 polls, and the engine loop runs about ten times between two of
                // them.
                Thread.Sleep(100);
                held = settled() ? held + 1 : 0;
            }
            // After a timeout only this line is added: the caller still prints its readings, and
            // Main still returns 0.
            if (held < 2)
            {
                Console.WriteLine("the engine did not settle within 10 seconds");
            }
        }

        static double Distance(double angle, double other)
        {
            // Returns the shorter way round, in [0, 180]. C# keeps the sign of a remainder, so
            // adding 540 lifts any result above -360 back to a positive number. For example, 10
            // and 350 give -340, then 200, then 20.
            return Math.Abs(((angle - other) % 360 + 540) % 360 - 180);
        }

        static void Print(double parallacticAngle, double error, double errorInSteps, double rotationRate, double rotatorPosition, double skyPosition)
        {
            // Each value is right-aligned in ten characters with four decimals. The sky position
            // is rotator.Position in the core run and CorrectedPosition in the instance run.
            Console.WriteLine("parallactic angle      {0,10:F4}", parallacticAngle);
            Console.WriteLine("error (degrees)        {0,10:F4}", error);
            Console.WriteLine("error (steps)          {0,10:F4}", errorInSteps);
            Console.WriteLine("rotation rate (deg/s)  {0,10:F4}", rotationRate);
            Console.WriteLine("rotator position       {0,10:F4}", rotatorPosition);
            Console.WriteLine("sky position           {0,10:F4}", skyPosition);
        }
    }
}
