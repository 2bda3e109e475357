// Stand-in for the ASCOM Platform's ASCOM.DriverAccess.Rotator: no ASCOM driver or rotator exists
// here, so this is a plain simulated rotator that holds its state per instance. It has only the
// members that the CrossCOM ASCOM access layer calls.
using System;

namespace ASCOM.DriverAccess
{
    public class Rotator : Device
    {
        /// <summary>
        /// A half turn takes three seconds.
        /// </summary>
        const float DegreesPerSecond = 60;

        float origin, travel;
        DateTime started = DateTime.UtcNow;

        public Rotator(string progID) : base(progID, "rotator", "ASCOM.Simulator.Rotator")
        {
        }

        public short InterfaceVersion => 2;
        public bool CanReverse => true;
        public bool Reverse { get; set; }
        public float StepSize => 0.05f;

        /// <summary>
        /// The mechanical angle in [0, 360).
        /// </summary>
        public float Position
        {
            get { lock (this) return Wrap(origin + Travelled); }
        }

        public float TargetPosition
        {
            get { lock (this) return Wrap(origin + travel); }
        }

        public bool IsMoving
        {
            get { lock (this) return Travelled != travel; }
        }

        float Travelled => Math.Sign(travel) * Math.Min(Math.Abs(travel), DegreesPerSecond * (float)(DateTime.UtcNow - started).TotalSeconds);

        /// <summary>
        /// Moves by the given angle from where the rotator is now, in its sign's direction.
        /// </summary>
        public void Move(float position)
        {
            lock (this)
            {
                origin = Position;
                travel = position;
                started = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Moves to the angle the shorter way round.
        /// </summary>
        public void MoveAbsolute(float position)
        {
            lock (this)
            {
                Move(((position - Position) % 360 + 540) % 360 - 180);
            }
        }

        public void Halt()
        {
            Move(0);
        }

        static float Wrap(float angle)
        {
            return (angle % 360 + 360) % 360;
        }
    }
}
