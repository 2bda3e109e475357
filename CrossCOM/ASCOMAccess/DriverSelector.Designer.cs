using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace CrossCOM.ASCOMAccess
{
    partial class DriverSelector
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label TelescopeIDLBL;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button SetupBTN;
        private System.Windows.Forms.Button ChooseTeleBTN;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;        
        private System.Windows.Forms.Button cmdOK;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                myTelescope?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriverSelector));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.TelescopeIDLBL = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SetupBTN = new System.Windows.Forms.Button();
            this.ChooseTeleBTN = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.TelescopeIDLBL);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.SetupBTN);
            this.groupBox1.Controls.Add(this.ChooseTeleBTN);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(24, 68);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 156);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select a Telescope";
            // 
            // TelescopeIDLBL
            // 
            this.TelescopeIDLBL.AutoSize = true;
            this.TelescopeIDLBL.Location = new System.Drawing.Point(160, 87);
            this.TelescopeIDLBL.Name = "TelescopeIDLBL";
            this.TelescopeIDLBL.Size = new System.Drawing.Size(22, 13);
            this.TelescopeIDLBL.TabIndex = 6;
            this.TelescopeIDLBL.Text = "-----";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.DarkRed;
            this.label6.Location = new System.Drawing.Point(46, 53);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(232, 16);
            this.label6.TabIndex = 2;
            this.label6.Text = "Do not select Alt-Az Server here.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(18, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(365, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Press \'Choose\' and select your telescope driver from the list.";
            // 
            // SetupBTN
            // 
            this.SetupBTN.Location = new System.Drawing.Point(18, 115);
            this.SetupBTN.Name = "SetupBTN";
            this.SetupBTN.Size = new System.Drawing.Size(75, 23);
            this.SetupBTN.TabIndex = 5;
            this.SetupBTN.Text = "Setup...";
            this.SetupBTN.UseVisualStyleBackColor = true;
            this.SetupBTN.Click += new System.EventHandler(this.ConfigureTelescopeBtn_Click);
            // 
            // ChooseTeleBTN
            // 
            this.ChooseTeleBTN.Location = new System.Drawing.Point(18, 82);
            this.ChooseTeleBTN.Name = "ChooseTeleBTN";
            this.ChooseTeleBTN.Size = new System.Drawing.Size(75, 23);
            this.ChooseTeleBTN.TabIndex = 5;
            this.ChooseTeleBTN.Text = "Choose...";
            this.ChooseTeleBTN.UseVisualStyleBackColor = true;
            this.ChooseTeleBTN.Click += new System.EventHandler(this.ChooseTelescopeBtn_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(102, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Selected:";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(505, 68);
            this.label1.TabIndex = 15;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(458, 229);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(59, 24);
            this.cmdOK.TabIndex = 13;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // DriverSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(529, 265);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DriverSelector";
            this.Text = "Telescope Driver Select";
            this.Shown += new System.EventHandler(this.DriverSelector_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
