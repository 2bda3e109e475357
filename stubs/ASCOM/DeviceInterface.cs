// Stand-in for the ASCOM Platform's ASCOM.DeviceInterface assembly: only the enums and
// collection interfaces that the CrossCOM ASCOM access layer uses, with ASCOM's numbering.
using System.Collections;

namespace ASCOM.DeviceInterface
{
    public enum AlignmentModes { algAltAz = 0, algPolar = 1, algGermanPolar = 2 }

    public enum DriveRates { driveSidereal = 0, driveLunar = 1, driveSolar = 2, driveKing = 3 }

    public enum EquatorialCoordinateType { equOther = 0, equTopocentric = 1, equJ2000 = 2, equJ2050 = 3, equB1950 = 4 }

    public enum GuideDirections { guideNorth = 0, guideSouth = 1, guideEast = 2, guideWest = 3 }

    public enum PierSide { pierUnknown = -1, pierEast = 0, pierWest = 1 }

    public enum TelescopeAxes { axisPrimary = 0, axisSecondary = 1, axisTertiary = 2 }

    public interface IRate
    {
        double Minimum { get; }
        double Maximum { get; }
    }

    /// <summary>
    /// Enumerates IRate.
    /// </summary>
    public interface IAxisRates : IEnumerable
    {
        int Count { get; }
    }

    /// <summary>
    /// Enumerates DriveRates.
    /// </summary>
    public interface ITrackingRates : IEnumerable
    {
        int Count { get; }
    }
}
