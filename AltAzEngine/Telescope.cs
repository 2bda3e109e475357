/*
 * Gives clients an ITelescope whose calls all land on the one driver object held in
 * Core.myTelescope. Core is reached through its type name, so that member is static: every
 * instance of this class works on the same driver, and each call reads the member afresh, so
 * replacing it in Core redirects all wrappers at once. Setters hand their values on unchanged and
 * methods return whatever the driver returns, with no range checks, retries or caching. Exceptions
 * from the driver reach the caller as they are.
 */
using CrossCOM.Telescope;
using System;
using System.Collections;

namespace AltAzEngine
{
    /// <summary>
    /// A telescope exposed to clients. Every member but Dispose passes straight through to the
    /// shared driver held by Core, so clients and the derotation loop see the same connection and
    /// state. No member adds logic of its own.
    /// </summary>
    public class Telescope : ITelescope
    {
        /// <summary>
        /// Degrees, fetched from the driver on every read with nothing cached, so two reads a
        /// moment apart can differ while the mount tracks.
        /// </summary>
        public double Altitude
        {
            get { return Core.myTelescope.Altitude; }
        }

        /// <summary>
        /// Like Altitude, read straight from the driver each time, in degrees, with no wrapping
        /// applied here.
        /// </summary>
        public double Azimuth
        {
            get { return Core.myTelescope.Azimuth; }
        }

        /// <summary>
        /// Disconnecting here makes TelescopeOKToSolveAngle false, which stops derotation until the
        /// telescope reconnects.
        /// </summary>
        public bool Connected
        {
            get{ return Core.myTelescope.Connected; }
            // One client setting false disconnects the shared driver for every other client too,
            // because all wrappers reach the same object and no count is kept here.
            set{ Core.myTelescope.Connected = value; }
        }

        /// <summary>
        /// Forwarded both ways; this class never changes the count itself, so keeping it correct is
        /// left to the clients that set it and to the driver.
        /// </summary>
        public int ConnectedCount
        {
            get { return Core.myTelescope.ConnectedCount; }
            set { Core.myTelescope.ConnectedCount = value; }
        }

        public string Description
        {
            get { return Core.myTelescope.Description; }
        }

        /// <summary>
        /// The identity members from here to Name describe the wrapped driver, not this wrapper,
        /// which carries no identity attributes of its own.
        /// </summary>
        public Guid DriverGUID
        {
            get { return Core.myTelescope.DriverGUID; }
        }

        public string DriverInfo
        {
            get { return Core.myTelescope.DriverInfo; }
        }

        public int DriverInstanceID
        {
            get { return Core.myTelescope.DriverInstanceID; }
        }

        public string DriverName
        {
            get { return Core.myTelescope.DriverName; }
        }

        public string DriverVersion
        {
            get { return Core.myTelescope.DriverVersion; }
        }

        public string FriendlyName
        {
            get { return Core.myTelescope.FriendlyName; }
        }

        public short InterfaceVersion
        {
            get { return Core.myTelescope.InterfaceVersion; }
        }

        /// <summary>
        /// Reports the driver's limits; this wrapper enforces no client or instance limit of its
        /// own.
        /// </summary>
        public int MaxClients
        {
            get { return Core.myTelescope.MaxClients; }
        }
    
        public int MaxInstances
        {
            get { return Core.myTelescope.MaxInstances; }
        }

        public string Name
        {
            get { return Core.myTelescope.Name; }
        }

        /// <summary>
        /// Setting this changes the latitude the derotation uses only after Core's 500 ms latitude
        /// cache refreshes.
        /// </summary>
        public double SiteLatitude
        {
            get { return Core.myTelescope.SiteLatitude; }
            // No range check here; the value goes to the driver as given, and any rejection
            // arrives as the driver's exception.
            set { Core.myTelescope.SiteLatitude = value; }
        }

        public double SiteLongitude
        {
            get { return Core.myTelescope.SiteLongitude; }
            set { Core.myTelescope.SiteLongitude = value; }
        }

        /// <summary>
        /// Core also reads this flag to decide whether to shift the target instead of moving the
        /// rotator.
        /// </summary>
        public bool Slewing
        {
            // Read live from the driver, so a client polling it after an async slew sees the
            // driver's state at that moment.
            get { return Core.myTelescope.Slewing; }
        }

        public ArrayList SupportedActions
        {
            get { return Core.myTelescope.SupportedActions; }
        }

        public bool Tracking
        {
            get { return Core.myTelescope.Tracking; }
            // Setting this changes tracking for every client of the shared driver, not only the
            // one that set it.
            set { Core.myTelescope.Tracking = value; }
        }

        /// <summary>
        /// Returned in the CrossCOM.Telescope enum type that this file imports, with no conversion
        /// here.
        /// </summary>
        public AlignmentModes AlignmentMode
        {
            get { return Core.myTelescope.AlignmentMode; }
        }

        public double ApertureArea
        {
            get { return Core.myTelescope.ApertureArea; }
        }

        public double ApertureDiameter
        {
            get { return Core.myTelescope.ApertureDiameter; }
        }

        public bool AtHome
        {
            get { return Core.myTelescope.AtHome; }
        }

        public bool AtPark
        {
            get { return Core.myTelescope.AtPark; }
        }

        public bool CanFindHome
        {
            get { return Core.myTelescope.CanFindHome; }
        }

        public bool CanPark
        {
            get { return Core.myTelescope.CanPark; }
        }

        public bool CanPulseGuide
        {
            get { return Core.myTelescope.CanPulseGuide; }
        }

        public bool CanSetDeclinationRate
        {
            get { return Core.myTelescope.CanSetDeclinationRate; }
        }

        public bool CanSetGuideRates
        {
            get { return Core.myTelescope.CanSetGuideRates; }
        }

        public bool CanSetPark
        {
            get { return Core.myTelescope.CanSetPark; }
        }

        public bool CanSetPierSide
        {
            get { return Core.myTelescope.CanSetPierSide; }
        }

        public bool CanSetRightAscensionRate
        {
            get { return Core.myTelescope.CanSetRightAscensionRate; }
        }

        public bool CanSetTracking
        {
            get { return Core.myTelescope.CanSetTracking; }
        }

        public bool CanSlew
        {
            get { return Core.myTelescope.CanSlew; }
        }

        public bool CanSlewAltAz
        {
            get { return Core.myTelescope.CanSlewAltAz; }
        }

        public bool CanSlewAltAzAsync
        {
            get { return Core.myTelescope.CanSlewAltAzAsync; }
        }

        public bool CanSlewAsync
        {
            get { return Core.myTelescope.CanSlewAsync; }
        }

        public bool CanSync
        {
            get { return Core.myTelescope.CanSync; }
        }

        public bool CanSyncAltAz
        {
            get { return Core.myTelescope.CanSyncAltAz; }
        }

        public bool CanUnpark
        {
            get { return Core.myTelescope.CanUnpark; }
        }

        public double Declination
        {
            get { return Core.myTelescope.Declination; }
        }

        public double DeclinationRate
        {
            get { return Core.myTelescope.DeclinationRate; }
            // The matching CanSet property is not consulted by this setter or the rate setters
            // below; a driver that cannot set the rate reports that by throwing.
            set { Core.myTelescope.DeclinationRate = value; }
        }

        public bool DoesRefraction
        {
            get { return Core.myTelescope.DoesRefraction; }
            set { Core.myTelescope.DoesRefraction = value; }
        }

        public EquatorialCoordinateType EquatorialSystem
        {
            get { return Core.myTelescope.EquatorialSystem; }
        }

        public double FocalLength
        {
            get { return Core.myTelescope.FocalLength; }
        }

        public double GuideRateDeclination
        {
            get { return Core.myTelescope.GuideRateDeclination; }
            set { Core.myTelescope.GuideRateDeclination = value; }
        }

        public double GuideRateRightAscension
        {
            get { return Core.myTelescope.GuideRateRightAscension; }
            set { Core.myTelescope.GuideRateRightAscension = value; }
        }

        public bool IsPulseGuiding
        {
            get { return Core.myTelescope.IsPulseGuiding; }
        }

        public double RightAscension
        {
            get { return Core.myTelescope.RightAscension; }
        }

        public double RightAscensionRate
        {
            get { return Core.myTelescope.RightAscensionRate; }
            set { Core.myTelescope.RightAscensionRate = value; }
        }

        public PierSide SideOfPier
        {
            get { return Core.myTelescope.SideOfPier; }
            set { Core.myTelescope.SideOfPier = value; }
        }

        public double SiderealTime
        {
            get { return Core.myTelescope.SiderealTime; }
        }

        public double SiteElevation
        {
            get { return Core.myTelescope.SiteElevation; }
            set { Core.myTelescope.SiteElevation = value; }
        }

        public short SlewSettleTime
        {
            get { return Core.myTelescope.SlewSettleTime; }
            set { Core.myTelescope.SlewSettleTime = value; }
        }

        public double TargetDeclination
        {
            get { return Core.myTelescope.TargetDeclination; }
            set { Core.myTelescope.TargetDeclination = value; }
        }

        public double TargetRightAscension
        {
            get { return Core.myTelescope.TargetRightAscension; }
            set { Core.myTelescope.TargetRightAscension = value; }
        }

        public DriveRates TrackingRate
        {
            get { return Core.myTelescope.TrackingRate; }
            // The DriveRates value is passed on unchanged in both directions.
            set { Core.myTelescope.TrackingRate = value; }
        }

        public ITrackingRates TrackingRates
        {
            // Returns the driver's collection object as is, without copying, so enumerating it
            // uses whatever cursor state that object keeps.
            get { return Core.myTelescope.TrackingRates; }
        }

        public DateTime UTCDate
        {
            get { return Core.myTelescope.UTCDate; }
            // Passed on as given; no time-zone or DateTime Kind conversion happens here.
            set { Core.myTelescope.UTCDate = value; }
        }

        public string Action(string ActionName, string ActionParameters)
        {
            // Action and the Command methods forward names, parameters and the Raw flag untouched,
            // so any parsing or rejection happens in the driver.
            return Core.myTelescope.Action(ActionName, ActionParameters);
        }

        public void CommandBlind(string Command, bool Raw = false)
        {
            Core.myTelescope.CommandBlind(Command, Raw);
        }

        public bool CommandBool(string Command, bool Raw = false)
        {
            return Core.myTelescope.CommandBool(Command, Raw);
        }

        /// <summary>
        /// Core uses this same call to read the mount's field angle and rate.
        /// </summary>
        public string CommandString(string Command, bool Raw = false)
        {
            return Core.myTelescope.CommandString(Command, Raw);
        }

        public void SetupDialog()
        {
            Core.myTelescope.SetupDialog();
        }

        public void Dispose()
        {
            // The driver is Core's, shared with the loop and other clients, so it stays open.
        }

        public void AbortSlew()
        {
            Core.myTelescope.AbortSlew();
        }

        /// <summary>
        /// Returns the driver's rate collection for the axis without copying it.
        /// </summary>
        public IAxisRates AxisRates(TelescopeAxes Axis)
        {
            return Core.myTelescope.AxisRates(Axis);
        }

        public bool CanMoveAxis(TelescopeAxes Axis)
        {
            return Core.myTelescope.CanMoveAxis(Axis);
        }

        public PierSide DestinationSideOfPier(double RightAscension, double Declination)
        {
            return Core.myTelescope.DestinationSideOfPier(RightAscension, Declination);
        }

        public void FindHome()
        {
            Core.myTelescope.FindHome();
        }

        /// <summary>
        /// The rate goes through unchanged, and because the driver is shared, moving an axis here
        /// acts on the same mount that every other client drives.
        /// </summary>
        public void MoveAxis(TelescopeAxes Axis, double Rate)
        {
            Core.myTelescope.MoveAxis(Axis, Rate);
        }

        public void Park()
        {
            Core.myTelescope.Park();
        }

        /// <summary>
        /// Direction and duration go straight to the driver; whether the call blocks for the whole
        /// duration is decided there.
        /// </summary>
        public void PulseGuide(GuideDirections Direction, int Duration)
        {
            Core.myTelescope.PulseGuide(Direction, Duration);
        }

        public void SetPark()
        {
            Core.myTelescope.SetPark();
        }

        /// <summary>
        /// Azimuth comes first, then Altitude, the same order as the driver call; swapping them
        /// would aim the mount elsewhere with no error raised here.
        /// </summary>
        public void SlewToAltAz(double Azimuth, double Altitude)
        {
            Core.myTelescope.SlewToAltAz(Azimuth, Altitude);
        }

        /// <summary>
        /// The Async variants return as soon as the driver accepts the slew; Slewing then reports
        /// when it ends.
        /// </summary>
        public void SlewToAltAzAsync(double Azimuth, double Altitude)
        {
            Core.myTelescope.SlewToAltAzAsync(Azimuth, Altitude);
        }

        public void SlewToCoordinates(double RightAscension, double Declination)
        {
            Core.myTelescope.SlewToCoordinates(RightAscension, Declination);
        }

        public void SlewToCoordinatesAsync(double RightAscension, double Declination)
        {
            Core.myTelescope.SlewToCoordinatesAsync(RightAscension, Declination);
        }

        public void SlewToTarget()
        {
            Core.myTelescope.SlewToTarget();
        }

        public void SlewToTargetAsync()
        {
            Core.myTelescope.SlewToTargetAsync();
        }

        /// <summary>
        /// A sync changes where the mount believes it points for every client of the shared driver,
        /// not only this one.
        /// </summary>
        public void SyncToAltAz(double Azimuth, double Altitude)
        {
            Core.myTelescope.SyncToAltAz(Azimuth, Altitude);
        }

        public void SyncToCoordinates(double RightAscension, double Declination)
        {
            Core.myTelescope.SyncToCoordinates(RightAscension, Declination);
        }

        public void SyncToTarget()
        {
            Core.myTelescope.SyncToTarget();
        }

        public void Unpark()
        {
            // Forwarded as is; the driver decides what happens if the mount is not parked.
            Core.myTelescope.Unpark();
        }
    }
}
