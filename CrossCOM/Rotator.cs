/*
 * Declares the rotator contract as an IDevice with motion state flags, angle properties in
 * degrees, and halt, home, move and park commands; it holds no code, so all motion rules rest with
 * whoever implements it.
 */
using CrossCOM.Device;

namespace CrossCOM.Rotator
{
    /// <summary>
    /// A camera rotator. Angles are in degrees.
    /// </summary>
    public interface IRotator : IDevice
    {
        bool CanReverse { get; }
        bool IsHomed { get; }
        bool IsHoming { get; }
        bool IsMoving { get; }
        float ParkPosition { get; set; }
        float Position { get; }
        bool Reverse { get; set; }
        float SkyPAOffset { get; set; }
        float StepSize { get; }
        float TargetPosition { get; }

        void Halt();
        void Home();
        void Move(float Position);
        void MoveAbsolute(float Position);
        void Park();
    }
}
