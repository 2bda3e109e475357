// Stand-in for the members that every ASCOM.DriverAccess device shares: a simulated driver that
// knows a few ProgIDs, holds Connected, and implements no actions or raw commands.
using System;
using System.Collections;
using System.Windows.Forms;

namespace ASCOM.DriverAccess
{
    public abstract class Device
    {
        protected readonly string progID;
        readonly string kind;

        /// <summary>
        /// Throws for a ProgID that names no simulated driver, as creating an unregistered driver
        /// does.
        /// </summary>
        protected Device(string progID, string kind, params string[] knownProgIDs)
        {
            if (Array.IndexOf(knownProgIDs, progID) < 0)
            {
                throw new InvalidOperationException("Cannot create the driver '" + progID + "': it is not registered.");
            }
            this.progID = progID;
            this.kind = kind;
        }

        public bool Connected { get; set; }
        public string Description => "Simulated " + kind + " (" + progID + ")";
        public string DriverInfo => "Stand-in for the ASCOM driver " + progID;
        public string DriverVersion => "1.0";
        public string Name => progID;
        public ArrayList SupportedActions => new ArrayList();

        public virtual string CommandString(string command, bool raw)
        {
            throw new NotImplementedException("CommandString " + command + " is not implemented by " + progID);
        }

        public void CommandBlind(string command, bool raw)
        {
            throw new NotImplementedException("CommandBlind is not implemented by " + progID);
        }

        public bool CommandBool(string command, bool raw)
        {
            throw new NotImplementedException("CommandBool is not implemented by " + progID);
        }

        public string Action(string actionName, string actionParameters)
        {
            throw new NotImplementedException("Action " + actionName + " is not implemented by " + progID);
        }

        /// <summary>
        /// Releases the driver, which drops its connection.
        /// </summary>
        public void Dispose()
        {
            Connected = false;
        }

        public void SetupDialog()
        {
            MessageBox.Show("The simulated " + kind + " " + progID + " has nothing to set up.", progID);
        }
    }
}
