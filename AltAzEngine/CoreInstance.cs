using CrossCOM.Device;
using CrossCOM.Rotator;
using CrossCOM.Telescope;
using Jalrobex;
using System;
using System.Diagnostics;
using System.Threading;

namespace AltAzEngine
{
    /// <summary>
    /// The core of the derotator. This governs the logic under which the derotator will move along with the error
    /// from the target and the buffer to contain that data.
    /// </summary>
    public class CoreInstance
    {
        /// <summary>
        /// Static, so every CoreInstance shares the same telescope device, index 0.
        /// </summary>
        static internal ITelescope TelescopeInstance { get; } = new CrossCOM.ASCOMAccess.Telescope(0);
        #region Public Interface to the Caller

        /// <summary>
        /// Return the Telescope object so that other functions can query the telescope interface while maintaining control of
        /// the Serial connection type.
        /// </summary>
        public ITelescope Telescope
        {
            get
            {
                return TelescopeInstance;
            }
        }

        /// <summary>
        /// Hold onto the last 400 errors in a continuous ring buffer
        /// </summary>
        public Buffer ErrorBuffer { get; private set; } = new Buffer(400);

        /// <summary>
        /// Rotator object to be talked to.
        /// </summary>
        public IRotator Rotator { get; private set; }

        /// <summary>
        /// Should the PW calculations be used to get a more estimated parallactic angle. This potentially
        /// will allow for a better pointing estimate
        /// </summary>
        public bool UsePWCalculation { get; set; }

        /// <summary>
        /// Flag that if set to false will stop any derotation action from occurring.
        /// </summary>
        public bool RunParallacticAngleCompensation { get; set; } = true;

        /// <summary>
        /// Last calcualted Parallactic angle
        /// </summary>
        public float ParallacticAngle
        {
            get
            {
                if (UsePWCalculation && IsPW4)
                {
                    // Extrapolates the cached mount field angle to the current time rather than
                    // returning the last raw reading.
                    return (float)((ReverseDerotation ? -1 : 1) * PWDataCache.OffsetFA);
                }
                return LastParallacticAngle;
            }
        }

        /// <summary>
        /// Has the mount been detected as being a PW4 mount
        /// </summary>
        public bool IsPW4
        {
            get
            {
                // Mount-supplied field angles are only used when the driver name matches this
                // string exactly.
                if (Telescope != null && Telescope.DriverName == "ASCOM.PWI4.Telescope")
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Last known target position
        /// </summary>
        public float TargetPostion { get; private set; }

        /// <summary>
        /// Return the last Error that was calculated. This is corrected for rotator wraparound
        /// by limiting the return to +/-180 degrees
        /// </summary>
        public float Error
        {
            get
            {
                return LastError;
            }
        }

        /// <summary>
        /// Return the last error in steps
        /// </summary>
        public float ErrorInSteps
        {
            get
            {
                if (CachedStepSize > 0)
                {
                    return Error / CachedStepSize;
                }
                return 0;
            }
        }

        /// <summary>
        /// Return the last lattitude that was acquired
        /// -90 to 90
        /// </summary>
        public double Latitude
        {
            get
            {
                return CachedLatitude;
            }
        }

        /// <summary>
        /// Return the last altitude that was acquired
        /// 0 to 90
        /// </summary>
        public double Altitude
        {
            get
            {
                return CachedAltitude;
            }
        }

        /// <summary>
        /// Return the last azimuth that was acquired
        /// 0 to 360
        /// </summary>
        public double Azimuth
        {
            get
            {
                return CachedAzimuth;
            }
        }

        /// <summary>
        /// Return the last measured rotator angle
        /// </summary>
        public float RotatorPosition
        {
            get
            {
                return LastRotatorAngle;
            }
        }

        /// <summary>
        /// Return the Corrected Rotator Position based upon The Current Parallactic Angle
        /// </summary>
        public float CorrectedPosition
        {
            get
            {
                // Adding 720 before the modulo keeps the result positive for sums down to -720;
                // for example, -30 + -100 + 720 = 590, and 590 % 360 = 230.
                return (Rotator.Position + ParallacticAngle + 720) % 360f;
            }
        }

        /// <summary>
        /// Note that the rotator is moving.
        /// </summary>
        public bool IsMoving
        {
            get
            {
                if (RunParallacticAngleCompensation)
                {
                    // While derotating, moves under 6 steps of error are not reported as moving,
                    // so small corrective nudges stay invisible to callers.
                    if (Math.Abs(ErrorInSteps) < 6 && Rotator.IsMoving)
                    {
                        return false;
                    }
                    return Rotator.IsMoving;
                }
                else
                {
                    return Rotator.IsMoving;
                }
            }
        }

        /// <summary>
        /// Command the rotator to move to a location.
        /// </summary>
        /// <param name="position">The absolute position to place the rotator at</param>
        public void MoveRotator(float position)
        {
            TargetPostion = position;
            // A direct move is sent only when compensation is off or no telescope is connected;
            // otherwise only the target is stored and the worker thread moves the rotator.
            if (RotatorOKToSolvePosition() && (!RunParallacticAngleCompensation || !TelescopeOKToSolveAngle()))
            {
                Rotator.MoveAbsolute(position);
            }
        }

        /// <summary>
        /// Should the derotation Engine use the slewing chage of rotator rates to update the target position.
        /// This is a delicate operation and should only be used for rotators that can handle this in a smooth
        /// manor. Use at your own risk.
        /// </summary>
        public bool CorrectForSlews { get; set; } = true;

        /// <summary>
        /// The rotation rate (deg/s) as calculated by the solver. This is usefull for diagnostics
        /// and should not be used for control of the device
        /// </summary>
        public double RotationRate
        {
            get
            {
                if (TelescopeOKToSolveAngle())
                {
                    double direction = 1;
                    if (ReverseDerotation)
                    {
                        direction = -1;
                    }
                    if (UsePWCalculation && IsPW4)
                    {
                        return direction * PWDataCache.Rate;
                    }
                    return direction * AltitudeAzimuthLibrary.RotationRate(CachedLatitude, CachedAzimuth, CachedAltitude);
                }
                return 0;
            }
        }

        /// <summary>
        /// Instance is set up well enough and the flag to rotate has been set
        /// </summary>
        public bool AbleToDerotate
        {
            get
            {
                return RotatorOKToSolvePosition() && TelescopeOKToSolveAngle() && RunParallacticAngleCompensation;
            }
        }
        #endregion

        #region Enabling and Disabling Rotator Feature
        /// <summary>
        /// Start up the thread worker and setup the object. Connect to the rotator here.
        /// </summary>
        /// <param name="ID">ID of the rotator device instance.</param>
        public CoreInstance(int ID)
        {
            Rotator = new CrossCOM.ASCOMAccess.Rotator(ID);
            derotationThread = new Thread(DerotationThreadWorker);
            derotationThread.IsBackground = true;
            // Background thread, so it never keeps the process alive; the loop has no exit
            // condition.
            derotationThread.Start();
        }

        /// <summary>
        /// Solver and mover runs on the backhand
        /// </summary>
        private void DerotationThreadWorker()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            while (true)
            {
                if(RunParallacticAngleCompensation)
                {
                    try
                    {
                        if (RotatorOKToSolvePosition())
                        {
                            LastRotatorAngle = Rotator.Position;
                        }

                        if (AbleToDerotate)
                        {
                            LastParallacticAngle = SolveParallacticAngle();
                            LastError = SolverError();
                            // The step size is still zero on the first pass, so the first sample
                            // is logged as zero error.
                            ErrorBuffer.AddValue((float)(stopWatch.ElapsedMilliseconds / 1000.0), ErrorInSteps);
                            if (CachedStepSize == 0.0f)
                            {
                                CachedStepSize = Rotator.StepSize;
                            }

                            // A dead band of half a step keeps the rotator from hunting around a
                            // position it cannot resolve.
                            if (Math.Abs(Error) > CachedStepSize * 0.5 && OkToMoveRotator())
                            {
                                if (!CorrectForSlews)
                                {
                                    try
                                    {
                                        if (Telescope.Slewing)
                                        {

                                            // During a slew the error is absorbed into the target
                                            // instead of moving the rotator, so the image
                                            // orientation held after the slew is the one reached
                                            // during it.
                                            TargetPostion = (TargetPostion - LastError + 720) % 360;
                                        }
                                        else
                                        {
                                            var corrected = (LastRotatorAngle + LastError + 720) % 360;
                                            MoveRotatorMonitor(corrected);
                                        }
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                                else
                                {
                                    var corrected = (LastRotatorAngle + LastError + 720) % 360;
                                    MoveRotatorMonitor(corrected);
                                }
                            }
                        }
                        else if (TelescopeOKToSolveAngle())
                        {
                            LastParallacticAngle = SolveParallacticAngle();
                            LastError = 0;
                            // Resetting the step size forces it to be read from the rotator again
                            // once the rotator reconnects.
                            CachedStepSize = 0;
                            ErrorBuffer.AddValue((float)(stopWatch.ElapsedMilliseconds / 1000.0), LastError);
                        }
                    }
                    catch (Exception e)
                    {
                        EventLogger.LogError(e.Message);
                    }
                }
                // Poll period of about 10 ms; every device property access in the loop happens at
                // this rate.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Do the monitored rotator move operation.
        /// </summary>
        /// <param name="position">New rotator position</param>
        private void MoveRotatorMonitor(float position)
        {
            Rotator.MoveAbsolute(position);
        }
        #endregion

        #region Solver Operations
        /// <summary>
        /// Calculate the parallactic angle value from lattitide, azimuth altitude parameters
        /// </summary>
        /// <returns>The parallactic angle</returns>
        private float SolveParallacticAngle()
        {
            if (TelescopeOKToSolveAngle())
            {
                CachedAltitude = Telescope.Altitude;
                CachedAzimuth = Telescope.Azimuth;
                CachedLatitude = LatitudeGatedAccess;

                var DirectionFactor = 1.0;
                if (ReverseDerotation)
                {
                    DirectionFactor = -1.0;
                }

                if (UsePWCalculation && IsPW4)
                {
                    try
                    {
                        // Both mount values are negated so they share the sign convention of the
                        // computed angle; ReverseDerotation is applied on return, as below.
                        var currentFieldAngle = -1.0 * Convert.ToDouble(Telescope.CommandString("mount.field_angle_degs", false));
                        var currentRate = -1.0 * Convert.ToDouble(Telescope.CommandString("mount.field_angle_rate_degs_per_sec", false));
                        // A new snapshot is taken only when the angle changes, so OffsetFA keeps
                        // extrapolating from the time of the last change.
                        if (PWDataCache.FieldAngle != currentFieldAngle)
                        {
                            PWDataCache = new PWData(currentFieldAngle, currentRate);
                        }
                        return (float)(DirectionFactor * PWDataCache.OffsetFA);
                    }
                    catch (Exception e)
                    {
                        // If the mount query fails, the code falls back to the geometric solution
                        // below.
                        Jalrobex.EventLogger.LogMessage(e);
                    }
                }

                return (float)(DirectionFactor * AltitudeAzimuthLibrary.FindParallacticAngle(CachedLatitude, CachedAzimuth, CachedAltitude));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// When the telescope is present give up the Lattitude.
        /// </summary>
        private double LatitudeGatedAccess
        {
            get
            {
                if (DateTime.Now > NextLatitudeUpdateTime)
                {
                    try
                    {
                        NextLatitudeUpdateTime = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, 500));
                        // The next time is set before the read, so a failing read is retried only
                        // after 500 ms and the old latitude is kept until then.
                        CachedLatitude = Telescope.SiteLatitude;
                    }
                    catch
                    {
                        //Ignore it for now
                    }
                }
                return CachedLatitude;
            }
        }

        /// <summary>
        /// Solve the error based upon known targets.
        /// </summary>
        /// <returns>The error angle</returns>
        private float SolverError()
        {
            if (RotatorOKToSolvePosition() && TelescopeOKToSolveAngle())
            {
                // Error is the target minus the field-corrected rotator angle, wrapped to
                // -180..180; for example, target 10 with rotator plus angle 350 gives 380 % 360 =
                // 20.
                var error = (TargetPostion - (LastRotatorAngle + LastParallacticAngle) + 720) % 360;
                if (error > 180)
                {
                    return error - 360;
                }
                return error;
            }
            return 0;
        }

        /// <summary>
        /// The ability to move the rotator becomes true
        /// </summary>
        /// <returns>ready to move</returns>
        private bool OkToMoveRotator()
        {
            return RotatorReadyToMove() && TelescopeOKToSolveAngle();
        }

        /// <summary>
        /// Is the telescope around that can update parallactic angle.
        /// </summary>
        /// <returns>is there the capacity to update</returns>
        private bool TelescopeOKToSolveAngle()
        {
            try
            {
                if (Telescope != null && Telescope.Connected)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                EventLogger.LogError(e.Message);
            }
            return false;
        }
        #endregion

        #region Rotator Operations
        /// <summary>
        /// Is the rotator around that will tell us something useful about its possition
        /// </summary>
        /// <returns>is the rotator available</returns>
        private bool RotatorOKToSolvePosition()
        {
            try
            {
                if (Rotator != null && LastRotatorConnected)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                EventLogger.LogError(e.Message);
            }
            return false;
        }
        private bool LastRotatorConnected
        {
            get
            {
                // Connection state is refreshed at most every 250 ms; a thrown read counts as
                // disconnected until the next check.
                if (DateTime.Now > NextRotatorUpdateTime)
                {
                    try
                    {
                        NextRotatorUpdateTime = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, 250));
                        RotatorConnected = Rotator.Connected;
                    }
                    catch
                    {
                        RotatorConnected = false;
                    }
                }
                return RotatorConnected;
            }
        }

        /// <summary>
        /// Is the rotator there with an instance and ready to be moved?
        /// </summary>
        /// <returns>open for business?</returns>
        private bool RotatorReadyToMove()
        {
            try
            {
                if (RotatorOKToSolvePosition() && !Rotator.IsMoving)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                EventLogger.LogError(e.Message);
            }
            return false;
        }
        #endregion

        #region Rotation Operations
        /// <summary>
        /// Are we suppose to rotate the image or the Object Coordinates
        /// </summary>
        public bool ReverseDerotation { get; set; }
        #endregion

        #region Private Calculation Variables and Timers

        /// <summary>
        /// Cached field angle data read from the mount
        /// </summary>
        private PWData PWDataCache = new PWData();

        /// <summary>
        /// Cached value of the rotator step size
        /// </summary>
        private float CachedStepSize;

        /// <summary>
        /// Cache the latitude update times to not overdrive the serial ports.
        /// </summary>
        private DateTime NextLatitudeUpdateTime = DateTime.Now;

        /// <summary>
        /// Cache the rotator connection check times to not overdrive the serial ports.
        /// </summary>
        private DateTime NextRotatorUpdateTime = DateTime.Now;

        /// <summary>
        /// Last cached value for the parallactic angle (must be cached because calculating the parallactic angle is expensive)
        /// </summary>
        private float LastParallacticAngle;

        /// <summary>
        /// The last solved error angle
        /// </summary>
        private float LastError;

        /// <summary>
        /// Last cached value for the rotator angle (must be cached because we dont want constant serial port access)
        /// </summary>
        private float LastRotatorAngle;

        /// <summary>
        /// Cache Telescope altitude
        /// </summary>
        private double CachedAltitude;

        /// <summary>
        /// Cache Telescope azimuth
        /// </summary>
        private double CachedAzimuth;

        /// <summary>
        /// Cached Telescope site latitude
        /// </summary>
        private double CachedLatitude;

        /// <summary>
        /// Notate with boolean variable that the rotator is still connected.
        /// </summary>
        private bool RotatorConnected;

        /// <summary>
        /// The threaded worker to do the rotator serial control and derotation of the camera
        /// </summary>
        private readonly Thread derotationThread;

        #endregion
    }
}
