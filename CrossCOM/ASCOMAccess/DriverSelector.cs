using System;
using System.Linq;
using System.Windows.Forms;
using ASCOM.DriverAccess;
using ASCOM.DeviceInterface;

namespace CrossCOM.ASCOMAccess
{
    /// <summary>
    /// This form lets the user select the Telescope driver and also guides 
    /// the user through commong setup of the telescope hardware and configuration.
    /// </summary>
    public partial class DriverSelector : Form
    {
        /// <summary>
        /// Null until the Setup button is first clicked. It is kept apart from the driver instance
        /// that Telescope holds.
        /// </summary>
        ASCOM.DriverAccess.Telescope myTelescope;

        /// <summary>
        /// Constructs the driver selector form.
        /// Loads the currently selected driver ProgID that was stored from a previous session.
        /// </summary>
        public DriverSelector()
        {
            // Settings loads in its static constructor for this running program, so the label
            // shows the ProgID stored for this program instance.
            InitializeComponent();            
            TelescopeIDLBL.Text = Settings.Default.TelescopeProgID;
        }

        /// <summary>
        /// Closes the application.
        /// </summary>
        void CloseBtn_Click(object sender, EventArgs e)
        {            
            Close();
        }

        /// <summary>
        /// Lets the user choose which telescope driver to use
        /// Subsequently it will save the selected driver ProgID for future sessions.
        /// </summary>        
        void ChooseTelescopeBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string chosen = ASCOM.DriverAccess.Telescope.Choose("");
                // A null or empty result means the chooser was cancelled, and the stored choice is
                // left unchanged.
                if ((chosen == null) || (chosen == ""))
                {
                    return;
                }                  
                else if (chosen.Contains("AltAzDS"))
                {
                    // The check is a case-sensitive substring match on the ProgID. The derotation
                    // server must not be picked as the telescope it drives itself.
                    MessageBox.Show("You cannot select the Alt-Az Derotation Server here. Select the actual driver that you want the Derotation Server to use to control your rotator.", "Unacceptable Choice");
                    return;
                }
                else
                {                
                    // The choice is saved as soon as it is made, so it persists even if the window
                    // closes without OK. Telescope.SetupDialog reads Settings.Default afterwards
                    // and picks it up without reloading.
                    Settings.Default.TelescopeProgID = chosen;
                    Settings.Save();
                    TelescopeIDLBL.Text = chosen;                  
                } //End else
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }       

        /// <summary>
        /// Create an instance of the currently selected telescope if not already done so.
        /// Then show the telescope setup dialog of the telescope.
        /// </summary>
        void ConfigureTelescopeBtn_Click(object sender, EventArgs e)
        {            
            try
            {                
                // Every click creates a new driver instance from the stored ProgID and releases the
                // previous one. The finally block restores the cursor even when creation or the
                // driver's dialog throws.
                Cursor = Cursors.WaitCursor;
                myTelescope?.Dispose();
                myTelescope = new ASCOM.DriverAccess.Telescope(Settings.Default.TelescopeProgID);
                myTelescope.SetupDialog();                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);              
            }
            finally            
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Works around an issue where the selector is not restored properly after it has been minimized.
        /// "Shown" occurs during the Windows message pump processing and only gets invoked the first time the form is shown.
        /// </summary>
        void DriverSelector_Shown(object sender, EventArgs e)
        {           
            //When the form minimizes there is a Windows message processing issue that causes the form to
            //NOT be restored to its previous normalized state. Showing the form first and then 
            //setting it to normal again makes it re-appear at top.
            WindowState = FormWindowState.Minimized;         
            Show();            
            WindowState = FormWindowState.Normal;
        }
    }
}
