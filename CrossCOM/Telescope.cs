/*
 * Declares the mount contract that callers work against: enums for alignment, drive rates,
 * coordinate systems, guide directions, pier sides and axes; the disposable rate collections that
 * describe axis and tracking speeds; and ITelescope, which extends IDevice with pointing, site and
 * motion members. The file holds declarations only. ITelescope hands out its rate collections
 * through TrackingRates and AxisRates, and each axis rate range is given in degrees per second.
 */
using System;
using System.Collections;
using CrossCOM.Device;

namespace CrossCOM.Telescope
{
    // The enums keep ASCOM's numbering: drivers convert to and from ASCOM's enums by number.

    public enum AlignmentModes
    {
        /// <summary>
        /// Zero is the default, so an unset AlignmentModes field reads as alt-azimuth.
        /// </summary>
        algAltAz = 0,
        algPolar = 1,
        algGermanPolar = 2
    }

    public enum DriveRates
    {
        /// <summary>
        /// driveSidereal is 0, so an unset DriveRates value means sidereal tracking.
        /// </summary>
        driveSidereal = 0,
        driveLunar = 1,
        driveSolar = 2,
        driveKing = 3
    }

    public enum EquatorialCoordinateType
    {
        equOther = 0,
        equTopocentric = 1,
        equJ2000 = 2,
        equJ2050 = 3,
        equB1950 = 4
    }

    public enum GuideDirections
    {
        guideNorth = 0,
        guideSouth = 1,
        guideEast = 2,
        guideWest = 3
    }

    public enum PierSide
    {
        /// <summary>
        /// This is the only negative member, so default(PierSide) is pierEast, not pierUnknown;
        /// code that means unknown must set it explicitly.
        /// </summary>
        pierUnknown = -1,
        pierEast = 0,
        pierWest = 1
    }

    public enum TelescopeAxes
    {
        axisPrimary = 0,
        axisSecondary = 1,
        axisTertiary = 2
    }

    /// <summary>
    /// A range of rates, in degrees per second, at which an axis can move.
    /// </summary>
    public interface IRate : IDisposable
    {
        /// <summary>
        /// Both bounds have setters, so any holder of an IRate can change the range it describes.
        /// </summary>
        double Maximum { get; set; }
        double Minimum { get; set; }
    }

    /// <summary>
    /// The rate ranges of one axis. The indexer is 1-based.
    /// </summary>
    public interface IAxisRates : IDisposable
    {
        int Count { get; }
        /// <summary>
        /// Valid indices run from 1 to Count: for Count 3 the items are this[1], this[2] and
        /// this[3], and this[0] is outside the range.
        /// </summary>
        IRate this[int index] { get; }
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// The drive rates that a mount can track at. The indexer is 1-based.
    /// </summary>
    public interface ITrackingRates : IDisposable
    {
        int Count { get; }
        /// <summary>
        /// Yields a DriveRates value rather than an IRate, so each entry is a whole drive rate, not
        /// a speed range.
        /// </summary>
        DriveRates this[int index] { get; }
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// A telescope mount. Angles are in degrees, right ascension in hours.
    /// </summary>
    public interface ITelescope : IDevice
    {
        AlignmentModes AlignmentMode { get; }
        double Altitude { get; }
        double ApertureArea { get; }
        double ApertureDiameter { get; }
        bool AtHome { get; }
        bool AtPark { get; }
        double Azimuth { get; }
        bool CanFindHome { get; }
        bool CanPark { get; }
        bool CanPulseGuide { get; }
        bool CanSetDeclinationRate { get; }
        bool CanSetGuideRates { get; }
        bool CanSetPark { get; }
        bool CanSetPierSide { get; }
        bool CanSetRightAscensionRate { get; }
        bool CanSetTracking { get; }
        bool CanSlew { get; }
        bool CanSlewAltAz { get; }
        bool CanSlewAltAzAsync { get; }
        bool CanSlewAsync { get; }
        bool CanSync { get; }
        bool CanSyncAltAz { get; }
        bool CanUnpark { get; }
        double Declination { get; }
        double DeclinationRate { get; set; }
        bool DoesRefraction { get; set; }
        EquatorialCoordinateType EquatorialSystem { get; }
        double FocalLength { get; }
        double GuideRateDeclination { get; set; }
        double GuideRateRightAscension { get; set; }
        bool IsPulseGuiding { get; }
        double RightAscension { get; }
        double RightAscensionRate { get; set; }
        PierSide SideOfPier { get; set; }
        double SiderealTime { get; }
        double SiteElevation { get; set; }
        double SiteLatitude { get; set; }
        double SiteLongitude { get; set; }
        bool Slewing { get; }
        short SlewSettleTime { get; set; }
        double TargetDeclination { get; set; }
        double TargetRightAscension { get; set; }
        bool Tracking { get; set; }
        DriveRates TrackingRate { get; set; }
        /// <summary>
        /// Each read hands back an ITrackingRates that is IDisposable, and disposing it is left to
        /// the caller.
        /// </summary>
        ITrackingRates TrackingRates { get; }
        DateTime UTCDate { get; set; }

        void AbortSlew();
        /// <summary>
        /// Takes one axis and answers the speed ranges for that axis alone, as a 1-based,
        /// disposable IAxisRates.
        /// </summary>
        IAxisRates AxisRates(TelescopeAxes Axis);
        bool CanMoveAxis(TelescopeAxes Axis);
        /// <summary>
        /// Takes right ascension in hours and declination in degrees, as the interface's units
        /// state, and answers a PierSide, which may be pierUnknown.
        /// </summary>
        PierSide DestinationSideOfPier(double RightAscension, double Declination);
        void FindHome();
        void MoveAxis(TelescopeAxes Axis, double Rate);
        void Park();
        void PulseGuide(GuideDirections Direction, int Duration);
        void SetPark();
        void SlewToAltAz(double Azimuth, double Altitude);
        void SlewToAltAzAsync(double Azimuth, double Altitude);
        void SlewToCoordinates(double RightAscension, double Declination);
        void SlewToCoordinatesAsync(double RightAscension, double Declination);
        void SlewToTarget();
        void SlewToTargetAsync();
        void SyncToAltAz(double Azimuth, double Altitude);
        void SyncToCoordinates(double RightAscension, double Declination);
        void SyncToTarget();
        void Unpark();
    }
}
