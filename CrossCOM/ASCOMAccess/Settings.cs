/*
 * Keeps settings for each running instance in an XML file under the user's local application data
 * folder. The static constructor loads them on first use of the class, after working out which
 * running copy of the program this is. Copies started side by side therefore each read and write
 * their own file. Default holds the loaded values, and Save writes them back under the same file
 * name.
 */
using System;
using System.Collections.Generic;
using CrossCOM.Utilities;
using System.Diagnostics;

using InstanceType = System.Int32;

namespace CrossCOM.ASCOMAccess
{
    public static class Settings
    {
        internal static InstanceType InstanceID { get; private set; } = -1;
        internal static string ProcessName { get; private set; }
        internal static string ProcessNameHash => ProcessName.GetHashCode().ToString();
        
        static readonly string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Jalrobex\\AltAz\\ASCOMTelescope\\";

        #region Initialization
        
        static Settings()
        {
            Load();
        }

        internal static void Load()
        {            
            LoadCurrentProcessInformation();
            // The file name joins the process-name hash and the instance number, for example
            // "<hash>-1.xml" for the second copy started.
            string fName = ProcessNameHash + "-" + InstanceID.ToString() + ".xml";
            SettingsData result = null;
            try
            {
                result = FileSerializer.DeSerializeObjectFromFile<SettingsData>(dataPath + fName);
            }
            catch { }
            Default = result ?? new SettingsData();
        }

        /// <summary>
        /// Sorts the start times of all processes that share this one's name. InstanceID is this
        /// process's index in that list, so the earliest-started copy is 0 and the next is 1. If
        /// its own start time is not found, IndexOf gives -1.
        /// </summary>
        private static void LoadCurrentProcessInformation()
        {
            Process curProc = Process.GetCurrentProcess();
            Process[] allProcs = Process.GetProcesses();
            var allVals = new List<DateTime>();
            foreach (var iter in allProcs)
            {
                if (iter.ProcessName == curProc.ProcessName)
                    allVals.Add(iter.StartTime);
                iter.Dispose();
            }
            allVals.Sort();
            ProcessName = curProc.ProcessName;
            using (Process self = Process.GetProcessById(curProc.Id))
                InstanceID = allVals.IndexOf(self.StartTime);
            curProc.Dispose();
        }



        #endregion

        #region Properties

        /// <summary>
        /// Set only by Load. Callers change its properties and then call Save.
        /// </summary>
        internal static SettingsData Default { get; private set; }
        #endregion
        #region Storage

        //Schemas
        public class SettingsData
        {
            /// <summary>
            /// These defaults apply whenever no settings file could be read.
            /// </summary>
            public string TelescopeProgID { get; set; } = "ASCOM.Simulator.Telescope";            
            public string RotatorProgID { get; set; } = "ASCOM.Simulator.Rotator";
        }

        #endregion

        #region Methods
        /// <summary>
        /// Writes the current settings to storage.
        /// </summary>
        internal static void Save()
        {
            string fName = ProcessNameHash + "-" + InstanceID.ToString() + ".xml";
            FileSerializer.SerializeObject(Default, dataPath + fName);
        }

        #endregion

    }
}
