/*
 * Keeps a field rotator turning against the field rotation of an alt-azimuth mount. The static
 * constructor starts a background loop that sleeps 10 ms between passes. On each pass it reads the
 * mechanical rotator angle and solves the parallactic angle, either from the mount's altitude,
 * azimuth and site latitude or from field-angle commands sent to the telescope driver. It then
 * turns the gap to the requested sky angle into an error, and commands an absolute move once that
 * error passes half a rotator step and the rotator is idle. Clients set the sky target through
 * MoveRotator and read values the loop caches. Reads of connection state and latitude are
 * rate-limited by timestamps.
 */
using CrossCOM.ASCOMAccess;
using CrossCOM.Device;
using CrossCOM.Rotator;
using CrossCOM.Telescope;
using Jalrobex;
using System;
using System.Diagnostics;
using System.Threading;

namespace AltAzEngine
{
    public static class Core
    {
        static readonly Thread derotationThread;

        /// <summary>
        /// Rotator step size, in the same units as the angle error. 0 means it has not been read
        /// yet, so ErrorInSteps reports 0 and the loop reads the step size on its next derotating
        /// pass.
        /// </summary>
        static float CachedStepSize = 0;

        /// <summary>
        /// These are written only by the loop thread, and the public getters return them without
        /// touching hardware.
        /// </summary>
        static float LastParallacticAngle = 0;
        static float LastError = 0;
        static float LastRotatorAngle = 0;        

        /// <summary>
        /// These are refreshed only when SolveParallacticAngle runs, and RotationRate and the
        /// getters reuse them between passes.
        /// </summary>
        static double CachedAltitude = 0;
        static double CachedAzimuth = 0;
        static double CachedLatitude = 0;

        /// <summary>
        /// Starts as a default instance with angle and rate 0, so field-angle mode reports 0 until
        /// the first successful query.
        /// </summary>
        static PWData PWDataCache = new PWData();

        public static Buffer ErrorBuffer { get; private set; }

        internal static ITelescope myTelescope { get; private set; }
        internal static IRotator myRotator { get; private set; }
        
        public static bool UsePWCalculation { get; set; }
        public static bool RunParallacticAngleCompensation { get; set; }

        /// <summary>
        /// The requested sky angle. The loop drives the rotator until mechanical angle plus
        /// parallactic angle equals it, modulo 360.
        /// </summary>
        public static float TargetPostion { get; private set; }
        
        //lat access
        static DateTime NextLatitudeUpdateTime = DateTime.Now;

        //rotator access
        static DateTime NextRotatorUpdateTime = DateTime.Now;
        static bool RotatorConnected = false;

        public static bool ReverseDerotation { get; set; }
        public static bool CorrectForSlews { get; set; }

        /// <summary>
        /// Runs on first use of Core, so touching any member creates both driver wrappers and
        /// starts the endless loop. Because the thread is a background thread, the process can
        /// still exit.
        /// </summary>
        static Core()
        {
            UsePWCalculation = false;

            RunParallacticAngleCompensation = true;
            CorrectForSlews = true;

            ErrorBuffer = new Buffer(400);

            myTelescope = new CrossCOM.ASCOMAccess.Telescope(0);
            myRotator = new CrossCOM.ASCOMAccess.Rotator(0);
            
            ReverseDerotation = false;

            derotationThread = new Thread(DerotationThreadWorker);
            derotationThread.IsBackground = true;
            derotationThread.Start();
        }
        
        public static bool IsPW4
        {
            get{
                // True only for the one driver name whose field-angle commands
                // SolveParallacticAngle sends.
                if (myTelescope != null && myTelescope.DriverName == "ASCOM.PWI4.Telescope")
                {
                    return true;
                }
                return false;
            }
        }

        public static float ParallacticAngle
        {
            get
            {
                // In field-angle mode the cached angle is extrapolated to the present moment, so
                // readers between loop passes see it advance. Otherwise they see the loop's last
                // solved value.
                if (UsePWCalculation && IsPW4)
                {
                    return (float)((ReverseDerotation ? -1 : 1) * PWDataCache.OffsetFA);
                }
                return LastParallacticAngle;
            }
        }               

        public static float Error
        {
            get{
                return LastError;
            }
        }

        public static float ErrorInSteps
        {
            get {
                // For example, an error of 0.3 with step size 0.1 reads as 3 steps.
                if (CachedStepSize > 0)
                {
                    return Error / CachedStepSize;
                }
                return 0;
            }
        }

        //lat cache
        public static double Latitude{
            get
            {
                return CachedLatitude;
            }
        }

        public static double Altitude
        {
            get
            {
                return CachedAltitude;
            }
        }
        
        public static double Azimuth
        {
            get
            {
                return CachedAzimuth;
            }
        }
                
        public static float RotatorPosition
        {
            get{
                return LastRotatorAngle;
            }
        }              

        //rotator commands through interface
        internal static void MoveRotator(float position)
        {
            // The target is always stored. The hardware is moved here only when the rotator is
            // connected but derotation cannot apply, because compensation is off or the telescope
            // is disconnected, and then the angle is sent with no parallactic offset. Otherwise
            // the loop reaches it on a later pass.
            TargetPostion = position;

            if (RotatorOKToSolvePosition())
            {
                if (!RunParallacticAngleCompensation || !TelescopeOKToSolveAngle())
                {
                    myRotator.MoveAbsolute(position);
                }
            }
        }                

        static void DerotationThreadWorker()
        {
            Stopwatch timer = new Stopwatch();
            // Gives the time axis, in seconds since the loop started, for the ErrorBuffer samples.
            timer.Start();

            while (true)
            {
                if (RunParallacticAngleCompensation)
                {
                    try
                    {
                        // The angle is kept from the last good read while the rotator is
                        // disconnected.
                        if (RotatorOKToSolvePosition())
                        {
                            LastRotatorAngle = myRotator.Position;
                        }
                                                    
                        if (AbleToDerotate)
                        {                            
                            LastParallacticAngle = SolveParallacticAngle();

                            LastError = SolverError();
                            ErrorBuffer.AddValue(timer.ElapsedMilliseconds / 1000.0f, ErrorInSteps);

                            // The step size is read once and kept until derotation stops, which
                            // clears it again.
                            if (CachedStepSize == 0)
                            {
                                CachedStepSize = myRotator.StepSize;
                            }

                            // The rotator only moves when it can get closer than its current
                            // error. With step 0.1, an error of 0.04 is left alone and 0.06
                            // triggers a move.
                            if (Math.Abs(LastError) > (CachedStepSize * 0.5))
                            {
                                if (OkToMoveRotator())
                                {
                                    // The error is always corrected immediately, even while the
                                    // mount slews.
                                    if (CorrectForSlews)
                                    {
                                        // Mechanical angle 350 plus error 15 gives 1085 % 360 = 5.
                                        // Adding 720 keeps the C# remainder positive, since % on a
                                        // negative float stays negative.
                                        float targetPosition = (LastRotatorAngle + LastError + 720f) % 360f;
                                        myRotator.MoveAbsolute(targetPosition);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // During a slew the rotator is not moved. The sky
                                            // target is instead shifted by the error, so the
                                            // current orientation becomes the new target.
                                            if (myTelescope.Slewing)
                                            {                                                
                                                TargetPostion = (TargetPostion - LastError + 720f) % 360f;                                                
                                            }
                                            else
                                            {
                                                float targetPosition = (LastRotatorAngle + LastError + 720f) % 360f;
                                                myRotator.MoveAbsolute(targetPosition);
                                            }                                            
                                        }
                                        catch
                                        {
                                            throw;
                                        }
                                    }                                    
                                }
                            }
                        }
                        else
                        {                            
                            // When derotation cannot run, the angle is still solved for display.
                            // The error is logged as 0 and the step size is cleared so it is
                            // re-read when derotation resumes.
                            if(TelescopeOKToSolveAngle())
                            {
                                LastParallacticAngle = SolveParallacticAngle();
                                LastError = 0;
                                CachedStepSize = 0;
                                ErrorBuffer.AddValue(timer.ElapsedMilliseconds / 1000.0f, LastError);
                            }                                                        
                        }                        
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged so that one failed driver call does not end the
                        // loop.
                        EventLogger.LogError(e.Message);
                    }
                    
                }
                Thread.Sleep(10);
            }
        }
        
        static float SolveParallacticAngle()
        {                    
            // Returns 0 without touching the cached position when the telescope is not connected.
            if (TelescopeOKToSolveAngle())
            {
                CachedAltitude = myTelescope.Altitude;
                CachedAzimuth = myTelescope.Azimuth;
                CachedLatitude = LatitudeGatedAccess;               

                double reverse = 1;
                if (ReverseDerotation)
                {
                    reverse = -1;
                }

                if (UsePWCalculation && IsPW4)
                {
                    try
                    {
                        //angle reversal for N system
                        double fieldAngle = -1 * Convert.ToDouble(myTelescope.CommandString("mount.field_angle_degs", false));
                        double rate = -1 * Convert.ToDouble(myTelescope.CommandString("mount.field_angle_rate_degs_per_sec", false));

                        // The cache is replaced only when the mount reports a new angle. This
                        // keeps OffsetFA's time base at the moment that angle was first seen.
                        if(PWDataCache.FieldAngle != fieldAngle)
                        {
                            PWDataCache = new PWData(fieldAngle, rate);
                        }

                        return (float)(reverse * PWDataCache.OffsetFA);
                    }
                    catch(Exception ex)
                    {
                        // If the command or its parsing fails, the code falls through to the
                        // computed angle below.
                        EventLogger.LogMessage(ex);
                    }                    
                }
                // The position-based solution uses the altitude, azimuth and latitude just cached.
                return (float)(reverse * AltitudeAzimuthLibrary.FindParallacticAngle(CachedLatitude, CachedAzimuth, CachedAltitude));                                    
            }
            return 0;               
        }

        public static double RotationRate
        {
            get{
                // Uses the values cached by the last SolveParallacticAngle call, so it lags the
                // mount by up to one loop pass.
                if(TelescopeOKToSolveAngle())
                {
                    double reverse = 1;
                    if (ReverseDerotation)
                    {
                        reverse = -1;
                    }
                    
                    if (UsePWCalculation && IsPW4)
                    {
                        return reverse * PWDataCache.Rate;
                    }
                    else
                    {
                        return reverse * AltitudeAzimuthLibrary.RotationRate(CachedLatitude, CachedAzimuth, CachedAltitude);
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public static bool AbleToDerotate
        {
            get{
                return RotatorOKToSolvePosition() && TelescopeOKToSolveAngle() && RunParallacticAngleCompensation;
            }
        }                
        
        static double LatitudeGatedAccess
        {
            get
            {
                // Latitude is read from the driver at most every 500 ms. The next time is set
                // before the read, so a failing read is retried only after that interval and the
                // previous value (initially 0) is kept.
                if(DateTime.Now > NextLatitudeUpdateTime)
                {
                    try
                    {
                        NextLatitudeUpdateTime = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, 500));

                        CachedLatitude = myTelescope.SiteLatitude;
                    }
                    catch
                    {

                    }
                }
                return CachedLatitude;
            }
        }
      
        static float SolverError()
        {
            // Error is target minus current sky angle, with sky angle being mechanical plus
            // parallactic angle.
            if (RotatorOKToSolvePosition() && TelescopeOKToSolveAngle())
            {
                // Target 10, rotator 350 and angle 5 give 10 − 355 + 720 = 375, and 375 % 360 =
                // 15. The example assumes the sum stays above −720.
                float error = (TargetPostion - (LastRotatorAngle + LastParallacticAngle) + 720f) % 360f;

                // Maps the error into −180..180 so the rotator takes the short way round. Target
                // 0, rotator 10 and angle 5 give 345, which becomes −15.
                if (error > 180f)
                {
                    return error - 360f;
                }
                else
                {
                    return error;
                }
            }
            return 0f;
        }

        static bool OkToMoveRotator()
        {            
            // The telescope must be connected because a move is only meaningful against a solved
            // angle.
            return RotatorReadyToMove() && TelescopeOKToSolveAngle();            
        }
                
        static bool TelescopeOKToSolveAngle()
        {
            try
            {
                // Unlike rotator connection, this is queried on every call without rate limiting.
                if (myTelescope != null && myTelescope.Connected)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message);
            }
            return false;
        }             

        static bool RotatorOKToSolvePosition()
        {                                    
            try
            {
                if (myRotator != null && LastRotatorConnected)
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                EventLogger.LogError(ex.Message);
            }

            return false;
        }

        static bool LastRotatorConnected
        {
            get
            {                
                // Connection state is read at most every 250 ms, and cached between reads.
                if (DateTime.Now > NextRotatorUpdateTime)
                {
                    try
                    {
                        NextRotatorUpdateTime = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, 250));
                        RotatorConnected = myRotator.Connected;
                    }
                    catch
                    {
                        // A failed read counts as disconnected until the next read succeeds.
                        RotatorConnected = false;
                    }
                }

                return RotatorConnected;
            }
        }

        static bool RotatorReadyToMove()
        {                    
            try
            {
                // A moving rotator is not sent a new target. The loop waits for the move to finish
                // and recomputes the error.
                if (RotatorOKToSolvePosition() && !myRotator.IsMoving)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message);
            }
            return false;
        }        
                
        /// <summary>
        /// Holds one field angle and its rate as reported by the mount, stamped with the time it
        /// was first seen.
        /// </summary>
        class PWData
        {
            internal DateTime DataTime { get; private set; }
            internal double FieldAngle { get; private set; }
            internal double Rate { get; private set; }            

            internal double OffsetFA
            {
                get
                {
                    // Angle 30 at 0.01 per second, read 5 seconds later, gives 30.05.
                    return FieldAngle + (Rate * (DateTime.Now - DataTime).TotalSeconds);
                }
            }

            internal PWData(double fieldAngle, double rate)
            {
                FieldAngle = fieldAngle;
                Rate = rate;
                DataTime = DateTime.Now;
            }

            /// <summary>
            /// The default stamp leaves angle and rate at 0, so OffsetFA is 0.
            /// </summary>
            internal PWData()
            {

            }
        }
    }
}
