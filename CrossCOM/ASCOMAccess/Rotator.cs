/*
 * Wraps an ASCOM rotator driver behind the CrossCOM IRotator interface, handing most members
 * straight to the wrapped driver. The constructor first copies this class's own attributes into
 * readonly fields, then loads settings and creates the driver from the stored rotator ProgID. A
 * failure in that creation is swallowed and leaves the driver field null instead of failing
 * construction. Homing is not offered, the park position and sky PA offset are kept only in this
 * object, and Park drives the wrapped rotator to the kept ParkPosition with an absolute move.
 */
using System;
using CrossCOM.Device;
using CrossCOM.Rotator;
using CrossCOM.Utilities;

namespace CrossCOM.ASCOMAccess
{
    /// <summary>
    /// Instantiable class that provides access to an ASCOM rotator driver.
    /// </summary>
    [DescriptionAttribute("This driver allows access to ASCOM Rotators.")]
    [DriverInfoAttribute("This driver allows access to ASCOM Rotators. Most only allows a single instance.")]
    [DriverVersionAttribute("2.0.0")]
    [DriverNameAttribute("CrossCOM.ASCOMAccess.Rotator")]
    [FriendlyNameAttribute("ASCOM Rotator Access Driver")]
    [DriverGuidAttribute("DC5CC12F-D165-4197-9D0C-FA26E79B8167")]
    public class Rotator : IRotator
    {
        /// <summary>
        /// Null when the constructor could not create the real driver. Every pass-through member
        /// then throws NullReferenceException.
        /// </summary>
        ASCOM.DriverAccess.Rotator myRotator;

        readonly string description;
        readonly string driverInfo;
        readonly string driverVersion;
        readonly string driverName;
        readonly string friendlyName;
        readonly Guid driverGuid;
        readonly int instanceIDNumber;

        /// <summary>
        /// Reads this class's attributes, then wraps the driver named by the rotator ProgID stored
        /// for this running program.
        /// </summary>
        public Rotator(int instanceID)
        {
            // Each getter looks up one attribute on this type by its attribute class. If one of
            // the attributes were removed from the class, reading its Value would throw and the
            // constructor would stop here, before the driver is created.
            description = AttributeAccess.GetDescription(typeof(Rotator));
            driverInfo = AttributeAccess.GetDriverInfo(typeof(Rotator));
            driverVersion = AttributeAccess.GetDriverVersion(typeof(Rotator));
            driverName = AttributeAccess.GetDriverName(typeof(Rotator));
            friendlyName = AttributeAccess.GetFriendlyName(typeof(Rotator));
            // The GUID text is parsed at this point, so text that the Guid constructor cannot read
            // makes construction throw FormatException.
            driverGuid = AttributeAccess.GetDriverGuid(typeof(Rotator));
            instanceIDNumber = instanceID;

            // Called before RotatorProgID is read below, so the driver is created from the loaded
            // value.
            Settings.Load();

            // Any exception from creating the driver, such as a ProgID with no registered driver,
            // is caught and dropped. The constructor therefore always returns, with myRotator left
            // unassigned.
            try
            {
                myRotator = new ASCOM.DriverAccess.Rotator(Settings.Default.RotatorProgID);
            }
            catch { }
        }

        #region IRotator Members

        public bool CanReverse
        {
            get
            {
                return myRotator.CanReverse;
            }
        }
        public bool Connected
        {
            get
            {
                return myRotator.Connected;
            }
            set
            {
                myRotator.Connected = value;
            }
        }
        /// <summary>
        /// Kept only by this object: nothing here changes it when Connected is set, so callers keep
        /// the count themselves.
        /// </summary>
        public int ConnectedCount
        {
            get;
            set;
        }
        public string Description
        {
            get
            {
                return myRotator.Description;
            }
        }
        /// <summary>
        /// Comes from this class's DriverGuidAttribute. Description, DriverInfo and DriverVersion
        /// instead come from the wrapped driver.
        /// </summary>
        public Guid DriverGUID
        {
            get
            {
                return driverGuid;
            }
        }
        public string DriverInfo
        {
            get
            {
                return myRotator.DriverInfo;
            }
        }
        public int DriverInstanceID
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Read from settings on each call rather than from the driver, so it still names the
        /// configured driver when creating that driver failed.
        /// </summary>
        public string DriverName
        {
            get
            {
                return Settings.Default.RotatorProgID;
            }
        }
        public string DriverVersion
        {
            get
            {
                return myRotator.DriverVersion;
            }
        }
        /// <summary>
        /// Same value as Name: both return the wrapped driver's Name.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return myRotator.Name;
            }
        }
        public short InterfaceVersion
        {
            get
            {
                return myRotator.InterfaceVersion;
            }
        }
        /// <summary>
        /// An ASCOM rotator has no home.
        /// </summary>
        public bool IsHomed
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Always false, which matches Home, which always throws.
        /// </summary>
        public bool IsHoming
        {
            get
            {
                return false;
            }
        }
        public bool IsMoving
        {
            get
            {
                return myRotator.IsMoving;
            }
        }
        public int MaxClients
        {
            get
            {
                return 0;
            }
        }
        public int MaxInstances
        {
            get
            {
                return 0;
            }
        }
        public string Name
        {
            get
            {
                return myRotator.Name;
            }
        }
        /// <summary>
        /// Held here; an ASCOM rotator has no park position of its own.
        /// </summary>
        public float ParkPosition
        {
            get;
            set;
        }
        public float Position
        {
            get
            {
                return myRotator.Position;
            }
        }
        public bool Reverse
        {
            get
            {
                return myRotator.Reverse;
            }
            set
            {
                myRotator.Reverse = value;
            }
        }
        /// <summary>
        /// Only stored. No member here reads it, so it has no effect on Position or on any move.
        /// </summary>
        public float SkyPAOffset
        {
            get;
            set;
        }
        public float StepSize
        {
            get
            {
                return myRotator.StepSize;
            }
        }
        public System.Collections.ArrayList SupportedActions
        {
            get
            {
                return myRotator.SupportedActions;
            }
        }
        public float TargetPosition
        {
            get
            {
                return myRotator.TargetPosition;
            }
        }

        public string Action(string ActionName, string ActionParameters)
        {
            return myRotator.Action(ActionName, ActionParameters);
        }

        public void CommandBlind(string Command, bool Raw = false)
        {
            myRotator.CommandBlind(Command, Raw);
        }

        public bool CommandBool(string Command, bool Raw = false)
        {
            return myRotator.CommandBool(Command, Raw);
        }

        public string CommandString(string Command, bool Raw = false)
        {
            return myRotator.CommandString(Command, Raw);
        }

        /// <summary>
        /// Unlike the other members, this tolerates a null driver, so disposing after a failed
        /// creation does not throw.
        /// </summary>
        public void Dispose()
        {
            myRotator?.Dispose();
        }

        public void Halt()
        {
            myRotator.Halt();
        }

        /// <summary>
        /// Callers can check IsHomed and IsHoming, which always report false, instead of calling
        /// this.
        /// </summary>
        public void Home()
        {
            throw new NotSupportedException("An ASCOM rotator cannot home.");
        }

        /// <summary>
        /// Passed through unchanged. In ASCOM a rotator's Move takes an angle relative to where the
        /// rotator is now, while MoveAbsolute takes the target angle itself.
        /// </summary>
        public void Move(float Position)
        {
            myRotator.Move(Position);
        }

        public void MoveAbsolute(float Position)
        {
            myRotator.MoveAbsolute(Position);
        }

        /// <summary>
        /// Moves the rotator to ParkPosition.
        /// </summary>
        public void Park()
        {
            // Starts an ordinary absolute move and returns. Nothing here waits for the move or
            // records a parked state, so IsMoving shows when the rotator has arrived.
            myRotator.MoveAbsolute(ParkPosition);
        }

        /// <summary>
        /// Shows the wrapped driver's own setup dialog.
        /// </summary>
        public void SetupDialog()
        {
            myRotator.SetupDialog();
        }

        #endregion
    }
}
