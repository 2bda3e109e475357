/*
 * Declares the contract shared by every CrossCOM device driver, together with a family of
 * attributes that each describe one fact about a driver class. Every attribute holds a single
 * string in Value. The sealed subclass it belongs to tells which fact it carries, and
 * AttributeAccess reads each one back by its type. The GUID attribute is held as text and becomes
 * a Guid only when it is read.
 */
using System;
using System.Collections;

namespace CrossCOM.Device
{
    /// <summary>
    /// Members that every CrossCOM device driver has, whatever kind of device it drives.
    /// </summary>
    public interface IDevice : IDisposable
    {
        bool Connected { get; set; }
        /// <summary>
        /// Settable through the interface, so an implementation may leave the counting to its
        /// callers.
        /// </summary>
        int ConnectedCount { get; set; }
        string Description { get; }
        Guid DriverGUID { get; }
        string DriverInfo { get; }
        int DriverInstanceID { get; }
        string DriverName { get; }
        string DriverVersion { get; }
        string FriendlyName { get; }
        short InterfaceVersion { get; }
        int MaxClients { get; }
        int MaxInstances { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }

        string Action(string ActionName, string ActionParameters);
        void CommandBlind(string Command, bool Raw = false);
        bool CommandBool(string Command, bool Raw = false);
        string CommandString(string Command, bool Raw = false);
        void SetupDialog();
    }

    /// <summary>
    /// One line of text describing a driver class; read back through Utilities.AttributeAccess.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class DriverTextAttribute : Attribute
    {
        /// <summary>
        /// Protected, so only the sealed subclasses below create instances. Each of them inherits
        /// the class-only, single-use AttributeUsage declared on this base.
        /// </summary>
        protected DriverTextAttribute(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Fixed at construction, and returned unchanged by AttributeAccess.
        /// </summary>
        public string Value { get; }
    }

    public sealed class DescriptionAttribute : DriverTextAttribute
    {
        public DescriptionAttribute(string value) : base(value) { }
    }

    public sealed class DriverInfoAttribute : DriverTextAttribute
    {
        public DriverInfoAttribute(string value) : base(value) { }
    }

    public sealed class DriverVersionAttribute : DriverTextAttribute
    {
        public DriverVersionAttribute(string value) : base(value) { }
    }

    public sealed class DriverNameAttribute : DriverTextAttribute
    {
        public DriverNameAttribute(string value) : base(value) { }
    }

    public sealed class FriendlyNameAttribute : DriverTextAttribute
    {
        public FriendlyNameAttribute(string value) : base(value) { }
    }

    /// <summary>
    /// The driver's GUID in any form that System.Guid parses.
    /// </summary>
    public sealed class DriverGuidAttribute : DriverTextAttribute
    {
        /// <summary>
        /// Text that cannot be parsed goes unnoticed until GetDriverGuid is called, which then
        /// throws FormatException.
        /// </summary>
        public DriverGuidAttribute(string value) : base(value) { }
    }
}
