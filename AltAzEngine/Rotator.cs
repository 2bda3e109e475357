/*
 * Wraps Core's shared rotator driver in the rotator interface, so clients see and command the
 * angle on the sky, while Core's loop keeps the mechanism compensated.
 */
using CrossCOM.Rotator;
using System;
using System.Collections;

namespace AltAzEngine
{
    /// <summary>
    /// A rotator exposed to clients. Every member passes straight through to the wrapped driver
    /// except Position, Move and MoveAbsolute, which work in sky angle and go through Core so the
    /// derotation loop can offset them, and Dispose, which leaves the shared driver open.
    /// </summary>
    public class Rotator : IRotator
    {
        public bool CanReverse
        {
            get { return Core.myRotator.CanReverse; }
        }

        public bool Connected
        {
            get { return Core.myRotator.Connected; }
            set { Core.myRotator.Connected = value; }
        }

        public int ConnectedCount
        {
            get { return Core.myRotator.ConnectedCount; }
            set { Core.myRotator.ConnectedCount = value; }
        }

        public string Description
        {
            get { return Core.myRotator.Description; }
        }

        public Guid DriverGUID
        {
            get { return Core.myRotator.DriverGUID; }
        }

        public string DriverInfo
        {
            get { return Core.myRotator.DriverInfo; }
        }

        public int DriverInstanceID
        {
            get { return Core.myRotator.DriverInstanceID; }
        }

        public string DriverName
        {
            get { return Core.myRotator.DriverName; }
        }

        public string DriverVersion
        {
            get { return Core.myRotator.DriverVersion; }
        }

        public string FriendlyName
        {
            get { return Core.myRotator.FriendlyName; }
        }

        public short InterfaceVersion
        {
            get { return Core.myRotator.InterfaceVersion; }
        }

        public bool IsHomed
        {
            get { return Core.myRotator.IsHomed; }
        }

        public bool IsHoming
        {
            get { return Core.myRotator.IsHoming; }
        }

        public bool IsMoving
        {
            get { return Core.myRotator.IsMoving; }
        }

        public int MaxClients
        {
            get { return Core.myRotator.MaxClients; }
        }

        public int MaxInstances
        {
            get { return Core.myRotator.MaxInstances; }
        }

        public string Name
        {
            get { return Core.myRotator.Name; }
        }

        public float ParkPosition
        {
            get { return Core.myRotator.ParkPosition; }
            set { Core.myRotator.ParkPosition = value; }
        }

        public float Position
        {
            // Sky angle is mechanical angle plus parallactic angle, wrapped to 0..360. Mechanical
            // 350 with parallactic angle 20 gives 1090 % 360 = 10. In field-angle mode Core
            // extrapolates the angle to now.
            get { return (Core.myRotator.Position + Core.ParallacticAngle + 720f) % 360f; }
        }

        public bool Reverse
        {
            get { return Core.myRotator.Reverse; }
            set { Core.myRotator.Reverse = value; }
        }

        /// <summary>
        /// This is the same driver value Core caches for its half-step move threshold.
        /// </summary>
        public float StepSize
        {
            get { return Core.myRotator.StepSize; }
        }

        public ArrayList SupportedActions
        {
            get { return Core.myRotator.SupportedActions; }
        }

        public float TargetPosition
        {
            // This is the driver's mechanical target, not the sky-angle target held in
            // Core.TargetPostion.
            get { return Core.myRotator.TargetPosition; }
        }

        public float SkyPAOffset { get => Core.myRotator.SkyPAOffset; set => Core.myRotator.SkyPAOffset = value; }

        public string Action(string ActionName, string ActionParameters)
        {
            return Core.myRotator.Action(ActionName, ActionParameters);
        }

        public void CommandBlind(string Command, bool Raw = false)
        {
            Core.myRotator.CommandBlind(Command, Raw);
        }

        public bool CommandBool(string Command, bool Raw = false)
        {
            return Core.myRotator.CommandBool(Command, Raw);
        }

        public string CommandString(string Command, bool Raw = false)
        {
            return Core.myRotator.CommandString(Command, Raw);
        }

        public void Halt()
        {
            Core.myRotator.Halt();
        }

        public void Home()
        {
            Core.myRotator.Home();
        }

        public void Move(float Position)
        {
            // A relative move is turned into an absolute sky target. At sky angle 350, a move of
            // 20 passes 370 on unwrapped.
            float currentPosition = this.Position;
            float moveAmount = Position;
            Core.MoveRotator(moveAmount + currentPosition);
        }

        public void MoveAbsolute(float Position)
        {
            // The value is taken as a sky angle. Core either moves the hardware directly or leaves
            // the loop to reach the target with the parallactic offset applied.
            Core.MoveRotator(Position);
        }

        public void Park()
        {
            Core.myRotator.Park();
        }

        public void SetupDialog()
        {
            Core.myRotator.SetupDialog();
        }

        public void Dispose()
        {
            // The driver is Core's, shared with the loop and other clients, so it stays open.
        }
    }
}
