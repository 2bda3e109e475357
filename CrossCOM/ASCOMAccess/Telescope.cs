/*
 * Bridges an ASCOM.DriverAccess.Telescope, chosen by ProgID, to the CrossCOM ITelescope interface.
 * A constructor first copies identity values from this class's attributes and loads Settings, then
 * tries to create the ASCOM driver; from then on nearly every member forwards to the single
 * myTelescope field, while TrackingRates and AxisRates wrap the driver's results in new CrossCOM
 * collection objects. A few members are answered here instead: DriverGUID from the attribute,
 * DriverName from the stored settings, ConnectedCount as a local value, and DriverInstanceID,
 * MaxClients and MaxInstances as 0. SetupDialog is the only member that replaces myTelescope after
 * construction, and forwarding members use the new driver on their next call. No member locks, and
 * only Dispose checks the field for null before use.
 */
using System;
using CrossCOM.Device;
using CrossCOM.Telescope;
using CrossCOM.Utilities;
using ASCOM.DeviceInterface;
using ASCOM.DriverAccess;

namespace CrossCOM.ASCOMAccess
{
    /// <summary>
    /// Instantiable class that provides access to an ASCOM telescope driver.
    /// </summary>   
    [DescriptionAttribute("This driver allows access to several ASCOM Telescopes.")]    
    [DriverInfoAttribute("This driver allows access to ASCOM Telescopes. Most only allows a single instance.")]    
    [DriverVersionAttribute("2.0.0")]    
    [DriverNameAttribute("CrossCOM.ASCOMAccess.Telescope")]    
    [FriendlyNameAttribute("ASCOM Access Driver")]    
    [DriverGuidAttribute("48B9700C-1C64-4C48-9006-B0971075BE48")]    
    public class Telescope : CrossCOM.Telescope.ITelescope
    {        
        /// <summary>
        /// Null when the constructor could not create the real driver. Every pass-through member
        /// then throws NullReferenceException until SetupDialog creates one.
        /// </summary>
        ASCOM.DriverAccess.Telescope myTelescope;

        readonly string description;
        readonly string driverInfo;
        readonly string driverVersion;
        readonly string driverName;
        readonly string friendlyName;
        /// <summary>
        /// Filled from DriverGuidAttribute on this class and returned by DriverGUID.
        /// </summary>
        readonly Guid driverGuid;
        readonly int instanceIDNumber;

        /// <summary>
        /// Reads this class's attributes, then wraps the driver named by the ProgID stored for this
        /// running program.
        /// </summary>
        public Telescope(int instanceID)
        {
            // ASCOM.DriverAccess also has a Telescope class, but inside this class the simple name
            // Telescope means the enclosing type, so these reads take this class's attributes and
            // give every instance the same values whatever instanceID is.
            description = AttributeAccess.GetDescription(typeof(Telescope));
            driverInfo = AttributeAccess.GetDriverInfo(typeof(Telescope));
            driverVersion = AttributeAccess.GetDriverVersion(typeof (Telescope));
            driverName = AttributeAccess.GetDriverName(typeof (Telescope));
            friendlyName = AttributeAccess.GetFriendlyName(typeof (Telescope));
            driverGuid = AttributeAccess.GetDriverGuid(typeof (Telescope));
            instanceIDNumber = instanceID;

            // Replaces Settings.Default with the stored file before the ProgID is read.
            Settings.Load();

            try
            {
                // Creation errors are swallowed here, leaving the field null.
                myTelescope = new ASCOM.DriverAccess.Telescope(Settings.Default.TelescopeProgID);
            }
            catch { }
        }

        /// <summary>
        /// Wraps the given ProgID instead of the stored one. DriverName still reports the stored
        /// ProgID.
        /// </summary>
        public Telescope(int instanceID, string driverID)
        {
            description = AttributeAccess.GetDescription(typeof(Telescope));
            driverInfo = AttributeAccess.GetDriverInfo(typeof(Telescope));
            driverVersion = AttributeAccess.GetDriverVersion(typeof (Telescope));
            driverName = AttributeAccess.GetDriverName(typeof (Telescope));
            friendlyName = AttributeAccess.GetFriendlyName(typeof (Telescope));
            driverGuid = AttributeAccess.GetDriverGuid(typeof (Telescope));
            instanceIDNumber = instanceID;

            // Loaded even though driverID is what gets wrapped, so that DriverName has a stored
            // ProgID to report.
            Settings.Load();
            try
            {                
                // A bad driverID throws nothing from the constructor; Dispose still works on the
                // null field, and SetupDialog can install a driver later.
                myTelescope = new ASCOM.DriverAccess.Telescope(driverID);
            }
            catch { }
        }

        private void CheckRealDriverExists()
        {
            //We no longer do this since it preventes the driver from ever connecting after the connection is lost whilst the driver remains open.            
        }

        #region ITelescope Members

        public double Altitude
        {
            get 
            {
                // Degrees, as the ASCOM interface defines, read from the driver on each access.
                return myTelescope.Altitude;
            }
        }

        public double Azimuth
        {
            get
            {
                return myTelescope.Azimuth;
            }
        }
        /// <summary>
        /// Passed straight to the real driver, and no connection count is kept here.
        /// </summary>
        public bool Connected
        {
            get
            {
                return myTelescope.Connected;
            }
            set
            {
                // Nothing is caught, so a driver that cannot connect throws straight to the
                // caller, and ConnectedCount is not touched either way.
                myTelescope.Connected = value;
            }
        }
        /// <summary>
        /// Held here only. It is never passed to or read from the real driver.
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
                return myTelescope.Description;
            }
        }
        /// <summary>
        /// The only identity member taken from this class's attributes. Description, DriverInfo,
        /// DriverVersion and Name come from the wrapped driver.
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
                return myTelescope.DriverInfo;
            }
        }
        /// <summary>
        /// Fixed at 0 whatever instance ID the constructor receives.
        /// </summary>
        public int DriverInstanceID
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Reports the stored ProgID rather than the wrapped driver's own name.
        /// </summary>
        public string DriverName
        {
            get
            {                
                // Read from Settings.Default on each call while myTelescope changes only when a
                // driver is created, so the two can disagree, for example after the two-argument
                // constructor or after SetupDialog fails to create the newly chosen driver.
                return Settings.Default.TelescopeProgID;
            }
        }
        public string DriverVersion
        {
            get
            {
                return myTelescope.DriverVersion;
            }
        }
        /// <summary>
        /// Same value as Name.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return myTelescope.Name;
            }
        }
        public short InterfaceVersion
        {
            get
            {
                return myTelescope.InterfaceVersion;
            }
        }
        public int MaxClients
        {
            get
            {
                // Like MaxInstances, fixed at 0; this class counts neither clients nor instances.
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
                return myTelescope.Name;
            }
        }
        /// <summary>
        /// Degrees, positive north under ASCOM; the setter passes the value with no range check, so
        /// any rejection is the driver's exception.
        /// </summary>
        public double SiteLatitude
        {
            get
            {
                return myTelescope.SiteLatitude;
            }
            set
            {
                myTelescope.SiteLatitude = value;
            }
        }
        public double SiteLongitude
        {
            get
            {
                return myTelescope.SiteLongitude;
            }
            set
            {
                myTelescope.SiteLongitude = value;
            }
        }
        /// <summary>
        /// Under ASCOM this stays true while an async slew runs, so callers poll it after
        /// SlewToCoordinatesAsync or SlewToAltAzAsync.
        /// </summary>
        public bool Slewing
        {
            get
            {
                return myTelescope.Slewing;
            }
        }
        public System.Collections.ArrayList SupportedActions
        {
            get
            {
                return myTelescope.SupportedActions;
            }
        }
        public bool Tracking
        {
            get
            {
                return myTelescope.Tracking;
            }
            set
            {
                // Forwarded without checking CanSetTracking; a driver that cannot set tracking
                // throws from here.
                myTelescope.Tracking = value;
            }
        }

        /// <summary>
        /// Enum values are converted by number, so this interface's AlignmentModes must keep the
        /// ASCOM numbering. The same holds for every enum cast in this class, in both directions.
        /// </summary>
        public CrossCOM.Telescope.AlignmentModes AlignmentMode
        {
            get
            {
                return (CrossCOM.Telescope.AlignmentModes)myTelescope.AlignmentMode;
            }
        }

        public double ApertureArea
        {
            get
            {
                return myTelescope.ApertureArea;
            }
        }

        public double ApertureDiameter
        {
            get
            {
                return myTelescope.ApertureDiameter;
            }
        }

        public bool AtHome
        {
            get
            {
                return myTelescope.AtHome;
            }
        }

        public bool AtPark
        {
            get
            {
                return myTelescope.AtPark;
            }
        }

        public bool CanFindHome
        {
            get
            {
                return myTelescope.CanFindHome;
            }
        }

        public bool CanPark
        {
            get
            {
                return myTelescope.CanPark;
            }
        }

        public bool CanPulseGuide
        {
            get
            {
                return myTelescope.CanPulseGuide;
            }
        }

        public bool CanSetDeclinationRate
        {
            get
            {
                return myTelescope.CanSetDeclinationRate;
            }
        }

        public bool CanSetGuideRates
        {
            get
            {
                return myTelescope.CanSetGuideRates;
            }
        }

        public bool CanSetPark
        {
            get
            {
                return myTelescope.CanSetPark;
            }
        }

        public bool CanSetPierSide
        {
            get
            {
                return myTelescope.CanSetPierSide;
            }
        }

        public bool CanSetRightAscensionRate
        {
            get
            {
                return myTelescope.CanSetRightAscensionRate;
            }
        }

        public bool CanSetTracking
        {
            get
            {
                return myTelescope.CanSetTracking;
            }
        }

        public bool CanSlew
        {
            get
            {
                return myTelescope.CanSlew;
            }
        }

        public bool CanSlewAltAz
        {
            get
            {
                return myTelescope.CanSlewAltAz;
            }
        }

        public bool CanSlewAltAzAsync
        {
            get
            {
                return myTelescope.CanSlewAltAzAsync;
            }
        }

        public bool CanSlewAsync
        {
            get
            {
                return myTelescope.CanSlewAsync;
            }
        }

        public bool CanSync
        {
            get
            {
                return myTelescope.CanSync;
            }
        }

        public bool CanSyncAltAz
        {
            get
            {
                return myTelescope.CanSyncAltAz;
            }
        }

        public bool CanUnpark
        {
            get
            {
                return myTelescope.CanUnpark;
            }
        }

        public double Declination
        {
            get
            {
                return myTelescope.Declination;
            }
        }

        public double DeclinationRate
        {
            get
            {
                return myTelescope.DeclinationRate;
            }
            set
            {
                myTelescope.DeclinationRate = value;
            }
        }

        public bool DoesRefraction
        {
            get
            {
                return myTelescope.DoesRefraction;
            }
            set
            {
                myTelescope.DoesRefraction = value;
            }
        }

        public CrossCOM.Telescope.EquatorialCoordinateType EquatorialSystem
        {
            get
            {
                return (CrossCOM.Telescope.EquatorialCoordinateType)myTelescope.EquatorialSystem;
            }
        }

        public double FocalLength
        {
            get
            {
                return myTelescope.FocalLength;
            }
        }

        /// <summary>
        /// Degrees per second under ASCOM, in both directions, with no scaling here.
        /// </summary>
        public double GuideRateDeclination
        {
            get
            {
                return myTelescope.GuideRateDeclination;
            }
            set
            {
                myTelescope.GuideRateDeclination = value;
            }
        }

        public double GuideRateRightAscension
        {
            get
            {
                return myTelescope.GuideRateRightAscension;
            }
            set
            {
                myTelescope.GuideRateRightAscension = value;
            }
        }

        public bool IsPulseGuiding
        {
            get
            {
                return myTelescope.IsPulseGuiding;
            }
        }

        public double RightAscension
        {
            get
            {
                return myTelescope.RightAscension;
            }
        }

        public double RightAscensionRate
        {
            get
            {
                return myTelescope.RightAscensionRate;
            }
            set
            {
                myTelescope.RightAscensionRate = value;
            }
        }

        public CrossCOM.Telescope.PierSide SideOfPier
        {
            get
            {
                return (CrossCOM.Telescope.PierSide)myTelescope.SideOfPier;
            }
            set
            {
                // Under ASCOM, setting SideOfPier asks the mount to move to that side, so this
                // setter can start a slew.
                myTelescope.SideOfPier = (ASCOM.DeviceInterface.PierSide)value;
            }
        }

        /// <summary>
        /// Hours, as ASCOM defines sidereal time.
        /// </summary>
        public double SiderealTime
        {
            get
            {
                return myTelescope.SiderealTime;
            }
        }

        public double SiteElevation
        {
            get
            {
                return myTelescope.SiteElevation;
            }
            set
            {
                myTelescope.SiteElevation = value;
            }
        }

        /// <summary>
        /// Seconds under ASCOM, added by the driver after each slew before the slew counts as
        /// finished.
        /// </summary>
        public short SlewSettleTime
        {
            get
            {
                return myTelescope.SlewSettleTime;
            }
            set
            {
                myTelescope.SlewSettleTime = value;
            }
        }

        /// <summary>
        /// The target properties only store values; SlewToTarget and SyncToTarget are what act on
        /// them.
        /// </summary>
        public double TargetDeclination
        {
            get
            {
                return myTelescope.TargetDeclination;
            }
            set
            {
                myTelescope.TargetDeclination = value;
            }
        }

        public double TargetRightAscension
        {
            get
            {
                return myTelescope.TargetRightAscension;
            }
            set
            {
                myTelescope.TargetRightAscension = value;
            }
        }

        public CrossCOM.Telescope.DriveRates TrackingRate
        {
            get
            {
                return (CrossCOM.Telescope.DriveRates)myTelescope.TrackingRate;
            }
            set
            {
                // Cast by number into the ASCOM enum; a rate the driver does not offer is rejected
                // by the driver, not here.
                myTelescope.TrackingRate = (ASCOM.DeviceInterface.DriveRates)value;
            }
        }

        /// <summary>
        /// Each read copies the driver's current list into a new collection with its own cursors.
        /// </summary>
        public CrossCOM.Telescope.ITrackingRates TrackingRates
        {
            get
            {
                CheckRealDriverExists();
                return new TrackingRates(myTelescope.TrackingRates);
            }
        }

        public DateTime UTCDate
        {
            get
            {
                return myTelescope.UTCDate;
            }
            set
            {
                // Handed on with no conversion; the ASCOM property takes a UTC time, so converting
                // a local-kind value is the caller's job.
                myTelescope.UTCDate = value;
            }
        }

        /// <summary>
        /// Action and the Command methods pass their strings through unchanged, so any rejection
        /// comes from the real driver.
        /// </summary>
        public string Action(string ActionName, string ActionParameters)
        {
            return myTelescope.Action(ActionName, ActionParameters);
        }

        public void CommandBlind(string Command, bool Raw = false)
        {
            myTelescope.CommandBlind(Command, Raw);
        }

        public bool CommandBool(string Command, bool Raw = false)
        {
            return myTelescope.CommandBool(Command, Raw);
        }

        public string CommandString(string Command, bool Raw = false)
        {
            return myTelescope.CommandString(Command, Raw);
        }

        public void Dispose()
        {
            // The null-conditional call lets Dispose run after a failed construction without
            // throwing; the field keeps its reference after disposal.
            myTelescope?.Dispose();
        }

        /// <summary>
        /// Shows the selector modally, then recreates the driver from the ProgID now stored, even
        /// when the choice did not change.
        /// </summary>
        public void SetupDialog()
        {
            // ShowDialog blocks until the selector closes, and the using block releases it before
            // any driver is created.
            using (var setup = new DriverSelector())
                setup.ShowDialog();

            // Force reinstantiation of the driver with the new ProgID
            try
            {
                // The field is replaced only once construction succeeds, and the previous instance
                // is then released. If it fails, the previous instance stays in use.
                var previous = myTelescope;
                // Nothing is copied from the old instance, so Connected and every other setting
                // start from whatever the new driver reports.
                myTelescope = new ASCOM.DriverAccess.Telescope(Settings.Default.TelescopeProgID);
                previous?.Dispose();
            }
            catch { } 
        }

        public void AbortSlew()
        {
            // Under ASCOM this stops a slew in progress and leaves the tracking state as it was.
            myTelescope.AbortSlew();
        }

        /// <summary>
        /// Copies the driver's rates for the axis into a new 1-based collection.
        /// </summary>
        public CrossCOM.Telescope.IAxisRates AxisRates(CrossCOM.Telescope.TelescopeAxes Axis)
        {
            // The axis goes to the driver as the ASCOM enum and to the new collection in its
            // CrossCOM form, cast by number both times.
            return new AxisRates(myTelescope.AxisRates((ASCOM.DeviceInterface.TelescopeAxes)Axis), Axis);
        }

        public bool CanMoveAxis(CrossCOM.Telescope.TelescopeAxes Axis)
        {
            // Cast by number into ASCOM's TelescopeAxes, so the primary, secondary and tertiary
            // values of the two enums must line up.
            return myTelescope.CanMoveAxis((ASCOM.DeviceInterface.TelescopeAxes)Axis);
        }

        public CrossCOM.Telescope.PierSide DestinationSideOfPier(double RightAscension, double Declination)
        {
            // Right ascension in hours and declination in degrees, as ASCOM defines them; the
            // returned side is cast back by number.
            return (CrossCOM.Telescope.PierSide)myTelescope.DestinationSideOfPier(RightAscension, Declination);
        }

        public void FindHome()
        {
            // Synchronous under ASCOM; AtHome reports the result once it returns.
            myTelescope.FindHome();
        }

        public void MoveAxis(CrossCOM.Telescope.TelescopeAxes Axis, double Rate)
        {
            // Rate is in degrees per second under ASCOM, and a rate of 0 stops the axis; it is
            // passed through unscaled.
            myTelescope.MoveAxis((ASCOM.DeviceInterface.TelescopeAxes)Axis, Rate);
        }

        public void Park()
        {
            // Synchronous under ASCOM; AtPark reports the result.
            myTelescope.Park();
        }

        /// <summary>
        /// Duration is passed unchanged, in the milliseconds the ASCOM interface defines.
        /// </summary>
        public void PulseGuide(CrossCOM.Telescope.GuideDirections Direction, int Duration)
        {
            myTelescope.PulseGuide((ASCOM.DeviceInterface.GuideDirections)Direction, Duration);
        }

        public void SetPark()
        {
            // Stores the mount's current position as its park position.
            myTelescope.SetPark();
        }

        public void SlewToAltAz(double Azimuth, double Altitude)
        {
            // Blocks until the slew ends, as ASCOM defines the slews without Async; azimuth and
            // altitude are in degrees.
            myTelescope.SlewToAltAz(Azimuth, Altitude);
        }

        public void SlewToAltAzAsync(double Azimuth, double Altitude)
        {
            // Returns once the slew starts; Slewing turns false when it ends.
            myTelescope.SlewToAltAzAsync(Azimuth, Altitude);
        }

        public void SlewToCoordinates(double RightAscension, double Declination)
        {
            // Under ASCOM this also sets TargetRightAscension and TargetDeclination to the given
            // values.
            myTelescope.SlewToCoordinates(RightAscension, Declination);
        }

        public void SlewToCoordinatesAsync(double RightAscension, double Declination)
        {
            myTelescope.SlewToCoordinatesAsync(RightAscension, Declination);
        }

        public void SlewToTarget()
        {
            // Uses the values last set in TargetRightAscension and TargetDeclination; with none
            // set, the driver throws.
            myTelescope.SlewToTarget();
        }

        public void SlewToTargetAsync()
        {
            myTelescope.SlewToTargetAsync();
        }

        public void SyncToAltAz(double Azimuth, double Altitude)
        {
            // Tells the mount it points at the given azimuth and altitude without moving it.
            myTelescope.SyncToAltAz(Azimuth, Altitude);
        }

        public void SyncToCoordinates(double RightAscension, double Declination)
        {
            // Like SyncToAltAz but in equatorial coordinates, hours and degrees.
            myTelescope.SyncToCoordinates(RightAscension, Declination);
        }
        
        public void SyncToTarget()
        {
            // Like SlewToTarget, relies on the target properties having been set first.
            myTelescope.SyncToTarget();
        }

        public void Unpark()
        {
            // Forwarded as is; the driver decides what happens if the mount is not parked.
            myTelescope.Unpark();
        }

        #endregion        
    }
}
