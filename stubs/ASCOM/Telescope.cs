// Stand-in for the ASCOM Platform's ASCOM.DriverAccess.Telescope: no ASCOM driver or mount exists
// here, so this is a plain simulated alt-azimuth mount that holds its state per instance. It has
// only the members that the CrossCOM ASCOM access layer calls.
using System;
using System.Collections;
using ASCOM.DeviceInterface;

namespace ASCOM.DriverAccess
{
    public class Telescope : Device
    {
        const double SlewDegreesPerSecond = 20;
        const double SiderealDegreesPerSecond = 360 / 86164.0905;
        const double Radians = Math.PI / 180;

        readonly Axis azimuthAxis = new Axis();
        readonly Axis altitudeAxis = new Axis();
        double parkAzimuth, parkAltitude;
        TimeSpan clockOffset;
        DateTime pulseGuideEnd;

        public Telescope(string progID) : base(progID, "mount", "ASCOM.Simulator.Telescope", "ASCOM.PWI4.Telescope")
        {
        }

        /// <summary>
        /// The chooser stand-in: the ProgID in ASCOM_CHOOSER_PROGID, or "" (cancelled) when it is
        /// unset.
        /// </summary>
        public static string Choose(string progID)
        {
            return Environment.GetEnvironmentVariable("ASCOM_CHOOSER_PROGID") ?? "";
        }

        public short InterfaceVersion => 3;

        public AlignmentModes AlignmentMode => AlignmentModes.algAltAz;
        public EquatorialCoordinateType EquatorialSystem => EquatorialCoordinateType.equTopocentric;
        public double ApertureDiameter => 0.2;
        public double ApertureArea => Math.PI * 0.1 * 0.1;
        public double FocalLength => 2.0;

        public bool CanFindHome => true;
        public bool CanPark => true;
        public bool CanPulseGuide => true;
        public bool CanSetDeclinationRate => true;
        public bool CanSetGuideRates => true;
        public bool CanSetPark => true;
        public bool CanSetPierSide => true;
        public bool CanSetRightAscensionRate => true;
        public bool CanSetTracking => true;
        public bool CanSlew => true;
        public bool CanSlewAltAz => true;
        public bool CanSlewAltAzAsync => true;
        public bool CanSlewAsync => true;
        public bool CanSync => true;
        public bool CanSyncAltAz => true;
        public bool CanUnpark => true;

        public double SiteLatitude { get; set; }
        public double SiteLongitude { get; set; }
        public double SiteElevation { get; set; }
        public bool Tracking { get; set; }
        public DriveRates TrackingRate { get; set; }
        public double DeclinationRate { get; set; }
        public double RightAscensionRate { get; set; }
        public double GuideRateDeclination { get; set; }
        public double GuideRateRightAscension { get; set; }
        public bool DoesRefraction { get; set; }
        public PierSide SideOfPier { get; set; }
        public short SlewSettleTime { get; set; }
        public double TargetRightAscension { get; set; }
        public double TargetDeclination { get; set; }
        public double RightAscension { get; private set; }
        public double Declination { get; private set; }
        public bool AtPark { get; private set; }

        public double Altitude => altitudeAxis.Position;
        public double Azimuth => (azimuthAxis.Position % 360 + 360) % 360;
        public bool Slewing => azimuthAxis.Moving || altitudeAxis.Moving;
        public bool AtHome => !Slewing && Azimuth == 0 && Altitude == 0;
        public bool IsPulseGuiding => DateTime.UtcNow < pulseGuideEnd;

        public DateTime UTCDate
        {
            get { return DateTime.UtcNow + clockOffset; }
            set { clockOffset = value - DateTime.UtcNow; }
        }

        /// <summary>
        /// Local mean sidereal time in hours, from UTCDate and SiteLongitude.
        /// </summary>
        public double SiderealTime
        {
            get
            {
                double days = (UTCDate - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays;
                return ((18.697374558 + 24.06570982441908 * days + SiteLongitude / 15) % 24 + 24) % 24;
            }
        }

        public ITrackingRates TrackingRates => new Rates(DriveRates.driveSidereal, DriveRates.driveLunar, DriveRates.driveSolar, DriveRates.driveKing);

        public IAxisRates AxisRates(TelescopeAxes axis)
        {
            return CanMoveAxis(axis) ? new Rates(new Rate(0, SlewDegreesPerSecond)) : new Rates();
        }

        public bool CanMoveAxis(TelescopeAxes axis)
        {
            return axis != TelescopeAxes.axisTertiary;
        }

        /// <summary>
        /// Moves the azimuth (primary) or altitude (secondary) axis at the rate, in degrees per
        /// second, until it is called again with 0 or the slew is aborted.
        /// </summary>
        public void MoveAxis(TelescopeAxes axis, double rate)
        {
            if (!CanMoveAxis(axis))
            {
                throw new NotImplementedException("The simulated mount has no tertiary axis.");
            }
            Axis moved = axis == TelescopeAxes.axisPrimary ? azimuthAxis : altitudeAxis;
            moved.Go(moved.Position, rate, rate == 0 ? 0 : double.PositiveInfinity);
        }

        public void SlewToAltAz(double azimuth, double altitude)
        {
            azimuthAxis.Go(azimuth, 0, 0);
            altitudeAxis.Go(altitude, 0, 0);
        }

        /// <summary>
        /// Both axes move at the slew rate, azimuth the shorter way round; Slewing stays true until
        /// both arrive.
        /// </summary>
        public void SlewToAltAzAsync(double azimuth, double altitude)
        {
            SlewAxis(azimuthAxis, ((azimuth - Azimuth) % 360 + 540) % 360 - 180);
            SlewAxis(altitudeAxis, altitude - Altitude);
        }

        static void SlewAxis(Axis axis, double distance)
        {
            axis.Go(axis.Position, Math.Sign(distance) * SlewDegreesPerSecond, Math.Abs(distance) / SlewDegreesPerSecond);
        }

        public void SyncToAltAz(double azimuth, double altitude)
        {
            SlewToAltAz(azimuth, altitude);
        }

        public void AbortSlew()
        {
            azimuthAxis.Go(azimuthAxis.Position, 0, 0);
            altitudeAxis.Go(altitudeAxis.Position, 0, 0);
        }

        public void SlewToCoordinates(double rightAscension, double declination)
        {
            TargetRightAscension = rightAscension;
            TargetDeclination = declination;
            SyncToTarget();
        }

        public void SlewToCoordinatesAsync(double rightAscension, double declination)
        {
            SlewToCoordinates(rightAscension, declination);
        }

        public void SlewToTarget()
        {
            SyncToTarget();
        }

        public void SlewToTargetAsync()
        {
            SyncToTarget();
        }

        public void SyncToCoordinates(double rightAscension, double declination)
        {
            SlewToCoordinates(rightAscension, declination);
        }

        public void SyncToTarget()
        {
            RightAscension = TargetRightAscension;
            Declination = TargetDeclination;
        }

        /// <summary>
        /// Durations are in milliseconds; the pointing moves by the guide rate (degrees per
        /// second) for that time.
        /// </summary>
        public void PulseGuide(GuideDirections direction, int duration)
        {
            double seconds = duration / 1000.0;
            pulseGuideEnd = DateTime.UtcNow.AddSeconds(seconds);
            switch (direction)
            {
                case GuideDirections.guideNorth: Declination += GuideRateDeclination * seconds; break;
                case GuideDirections.guideSouth: Declination -= GuideRateDeclination * seconds; break;
                case GuideDirections.guideEast: RightAscension += GuideRateRightAscension * seconds / 15; break;
                case GuideDirections.guideWest: RightAscension -= GuideRateRightAscension * seconds / 15; break;
            }
        }

        /// <summary>
        /// An alt-azimuth mount has no pier side to change.
        /// </summary>
        public PierSide DestinationSideOfPier(double rightAscension, double declination)
        {
            return PierSide.pierUnknown;
        }

        /// <summary>
        /// Home is azimuth 0, altitude 0.
        /// </summary>
        public void FindHome()
        {
            SlewToAltAz(0, 0);
        }

        public void Park()
        {
            SlewToAltAz(parkAzimuth, parkAltitude);
            AtPark = true;
        }

        public void Unpark()
        {
            AtPark = false;
        }

        public void SetPark()
        {
            parkAzimuth = Azimuth;
            parkAltitude = Altitude;
        }

        /// <summary>
        /// The PWI4 mount answers its field angle (the parallactic angle of its pointing, in
        /// degrees) and that angle's rate (degrees per second). No other command is known.
        /// </summary>
        public override string CommandString(string command, bool raw)
        {
            if (progID == "ASCOM.PWI4.Telescope")
            {
                double latitude = SiteLatitude * Radians, azimuth = Azimuth * Radians, altitude = Altitude * Radians;
                if (command == "mount.field_angle_degs")
                {
                    double sinDeclination = Math.Sin(altitude) * Math.Sin(latitude) + Math.Cos(altitude) * Math.Cos(latitude) * Math.Cos(azimuth);
                    double angle = Math.Atan2(-Math.Sin(azimuth) * Math.Cos(latitude) * Math.Cos(altitude), Math.Sin(latitude) - sinDeclination * Math.Sin(altitude));
                    return (angle / Radians).ToString();
                }
                if (command == "mount.field_angle_rate_degs_per_sec")
                {
                    return (-SiderealDegreesPerSecond * Math.Cos(latitude) * Math.Cos(azimuth) / Math.Cos(altitude)).ToString();
                }
            }
            return base.CommandString(command, raw);
        }

        /// <summary>
        /// One axis: it moves from Origin at Rate (degrees per second) for at most Duration
        /// seconds after it was started.
        /// </summary>
        sealed class Axis
        {
            double origin, rate, duration;
            DateTime started = DateTime.UtcNow;

            public double Position
            {
                get { lock (this) return origin + rate * Math.Min((DateTime.UtcNow - started).TotalSeconds, duration); }
            }

            public bool Moving
            {
                get { lock (this) return rate != 0 && (DateTime.UtcNow - started).TotalSeconds < duration; }
            }

            public void Go(double origin, double rate, double duration)
            {
                lock (this)
                {
                    this.origin = origin;
                    this.rate = rate;
                    this.duration = duration;
                    started = DateTime.UtcNow;
                }
            }
        }
    }

    sealed class Rate : IRate
    {
        public Rate(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; }
        public double Maximum { get; }
    }

    /// <summary>
    /// A fixed list of rates: IRate items for an axis, or DriveRates for tracking.
    /// </summary>
    sealed class Rates : IAxisRates, ITrackingRates
    {
        readonly object[] items;

        public Rates(params object[] items)
        {
            this.items = items;
        }

        public int Count => items.Length;

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
