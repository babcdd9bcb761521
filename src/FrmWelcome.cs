/*
 * Shows the welcome page of a configuration wizard and leads to its next page. The constructor
 * replaces the designer's texts with strings from LanguageHandler and stores the company name in
 * the shared GUIContext for other pages to use. Next asks GUIContext to show the user-detail or
 * device page and hides this one. Closing by the user is blocked, so Cancel, which calls
 * GUIContext.CancelInstallation, is the way out. setStartupKey registers GUI.exe to run at Windows
 * startup.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ComponentModel;
using ZMCfgLib;
using CommonInterfaces;

namespace CyreZo
{
	public class FrmWelcome : System.Windows.Forms.Form
	{
        private FlexPanel pnlTop;
        private System.Windows.Forms.Label lblCaption1;
        private System.Windows.Forms.Label lblCaption2;
        private System.Windows.Forms.Label lblTopCaption;
        private FlexPanel flexPanelBottom;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.PictureBox pctbxTop;
        private System.Windows.Forms.Label lblTopCaption2;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmWelcome()
		{
			InitializeComponent();
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmWelcome_Closing);

            LanguageHandler.LanguageHandler  currentInstance    = LanguageHandler.LanguageHandler.Instance;

            // GUIContext.companyName must be set before the title and the detail text below,
            // because both are built from it.
            GUIContext.companyName = currentInstance.getString(Common.MobilityClient);
			// The title is set before lblTopCaption because that caption appends this.Text
			// followed by a full stop.
			this.Text = GUIContext.companyName + currentInstance.getString(CfgAstt.CfgAsttTitle);
			this.btnBack.Text = currentInstance.getString(Common.Back);
			this.btnCancel.Text = currentInstance.getString(Common.Cancel);
			this.btnHelp.Text = currentInstance.getString(Common.Help);
			this.btnNext.Text = currentInstance.getString(Common.Next);
			this.lblCaption1.Text = currentInstance.getString(CfgAstt.WelcomeScr);
			this.lblCaption2.Text = currentInstance.getString(CfgAstt.WelcomeCap1);
			this.lblTopCaption.Text = currentInstance.getString(CfgAstt.WelcomeCap2) + this.Text + ".";
			// The three detail strings are separated by blank lines, and the first two end with
			// the company name and a full stop.
			this.lblTopCaption2.Text = currentInstance.getString(CfgAstt.WelcomeDet1) + GUIContext.companyName + "." + Environment.NewLine + Environment.NewLine +
											currentInstance.getString(CfgAstt.WelcomeDet2) + GUIContext.companyName + "." + Environment.NewLine + Environment.NewLine +
											currentInstance.getString(CfgAstt.WelcomeDet3);

		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmWelcome));
            this.pnlTop = new CyreZo.FlexPanel();
            this.lblCaption2 = new System.Windows.Forms.Label();
            this.lblCaption1 = new System.Windows.Forms.Label();
            this.pctbxTop = new System.Windows.Forms.PictureBox();
            this.lblTopCaption2 = new System.Windows.Forms.Label();
            this.lblTopCaption = new System.Windows.Forms.Label();
            this.flexPanelBottom = new CyreZo.FlexPanel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.pnlTop.SuspendLayout();
            this.flexPanelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BorderColor = System.Drawing.SystemColors.Control;
            this.pnlTop.Controls.Add(this.lblCaption2);
            this.pnlTop.Controls.Add(this.lblCaption1);
            this.pnlTop.Controls.Add(this.pctbxTop);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.DockPadding.Bottom = 1;
            this.pnlTop.DockPadding.Left = 1;
            this.pnlTop.DockPadding.Right = 1;
            this.pnlTop.DockPadding.Top = 1;
            this.pnlTop.DrawImage = null;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.PanelShape = CyreZo.FlexPanelShape.Box;
            this.pnlTop.Size = new System.Drawing.Size(475, 64);
            this.pnlTop.TabIndex = 21;
            // 
            // lblCaption2
            // 
            this.lblCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption2.Location = new System.Drawing.Point(8, 32);
            this.lblCaption2.Name = "lblCaption2";
            this.lblCaption2.Size = new System.Drawing.Size(240, 24);
            this.lblCaption2.TabIndex = 2;
            this.lblCaption2.Text = GUIFuncLib.ActiveLang.getString(Common.Label_WelcomeCap1);
            // 
            // lblCaption1
            // 
            this.lblCaption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption1.Location = new System.Drawing.Point(8, 16);
            this.lblCaption1.Name = "lblCaption1";
            this.lblCaption1.Size = new System.Drawing.Size(176, 16);
            this.lblCaption1.TabIndex = 1;
            this.lblCaption1.Text = GUIFuncLib.ActiveLang.getString(Common.Label_WelcomeScr);
            // 
            // pctbxTop
            // 
            this.pctbxTop.BackColor = System.Drawing.Color.Navy;
            this.pctbxTop.Dock = System.Windows.Forms.DockStyle.Right;
            this.pctbxTop.Image = ((System.Drawing.Image)(resources.GetObject("pctbxTop.Image")));
            this.pctbxTop.Location = new System.Drawing.Point(1, 1);
            this.pctbxTop.Name = "pctbxTop";
            this.pctbxTop.Size = new System.Drawing.Size(473, 62);
            this.pctbxTop.TabIndex = 3;
            this.pctbxTop.TabStop = false;
            // 
            // lblTopCaption2
            // 
            this.lblTopCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTopCaption2.Location = new System.Drawing.Point(40, 136);
            this.lblTopCaption2.Name = "lblTopCaption2";
            this.lblTopCaption2.Size = new System.Drawing.Size(376, 200);
            this.lblTopCaption2.TabIndex = 23;
            this.lblTopCaption2.Text = "\r\n\r\n\t\t\t\t\t\t\t\tThis wizard will help you in configuration of various devices supported by CyreZo. \r\n\r\n\t\t\t\t\t\t\t\tIt will also assist you in configuring the profiles for connecting to a network and standard applications used in CyreZo.\r\n\r\n\t\t\t\t\t\t\t\tPlease click on next button to proceed.";
            // 
            // lblTopCaption
            // 
            this.lblTopCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTopCaption.Location = new System.Drawing.Point(40, 88);
            this.lblTopCaption.Name = "lblTopCaption";
            this.lblTopCaption.Size = new System.Drawing.Size(376, 40);
            this.lblTopCaption.TabIndex = 24;
            this.lblTopCaption.Text = GUIFuncLib.ActiveLang.getString(Common.Label_WelcomeToZMConfigAssistant);
            // 
            // flexPanelBottom
            // 
            this.flexPanelBottom.BorderColor = System.Drawing.SystemColors.Control;
            this.flexPanelBottom.Controls.Add(this.btnHelp);
            this.flexPanelBottom.Controls.Add(this.btnBack);
            this.flexPanelBottom.Controls.Add(this.btnCancel);
            this.flexPanelBottom.Controls.Add(this.btnNext);
            this.flexPanelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flexPanelBottom.DrawImage = null;
            this.flexPanelBottom.Location = new System.Drawing.Point(0, 381);
            this.flexPanelBottom.Name = "flexPanelBottom";
            this.flexPanelBottom.PanelShape = CyreZo.FlexPanelShape.Box;
            this.flexPanelBottom.Size = new System.Drawing.Size(475, 64);
            this.flexPanelBottom.TabIndex = 26;
            // 
            // btnHelp
            // 
            this.btnHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnHelp.Enabled = false;
            this.btnHelp.Location = new System.Drawing.Point(8, 32);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(72, 24);
            this.btnHelp.TabIndex = 27;
            this.btnHelp.Text = GUIFuncLib.ActiveLang.getString(Common.Help);
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.SystemColors.Control;
            this.btnBack.Enabled = false;
            this.btnBack.Location = new System.Drawing.Point(216, 32);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(72, 24);
            this.btnBack.TabIndex = 26;
            this.btnBack.Text = GUIFuncLib.ActiveLang.getString(Common.Back);
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(393, 32);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 25;
            this.btnCancel.Text = GUIFuncLib.ActiveLang.getString(Common.Cancel);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnNext
            // 
            this.btnNext.BackColor = System.Drawing.SystemColors.Control;
            this.btnNext.Location = new System.Drawing.Point(304, 32);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(72, 24);
            this.btnNext.TabIndex = 24;
            this.btnNext.Text = GUIFuncLib.ActiveLang.getString(Common.Next);
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // FrmWelcome
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(475, 445);
            this.Controls.Add(this.flexPanelBottom);
            this.Controls.Add(this.lblTopCaption);
            this.Controls.Add(this.lblTopCaption2);
            this.Controls.Add(this.pnlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmWelcome";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = GUIFuncLib.ActiveLang.getString(Common.FormTitle_CyreZoConfigurationAssistant);
            this.Load += new System.EventHandler(this.FrmWelcome_Load);
            this.pnlTop.ResumeLayout(false);
            this.flexPanelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		#region Form Events
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Next stays disabled while the forms switch and is enabled again afterwards, so it
			// works when this form is shown again.
			this.btnNext.Enabled = false;
            // The user-detail page appears only when UserConfig is false and no product key
            // exists. In every other case the wizard goes straight to the device page.
            if ((GUIContext.UserConfig == false) && !ZMCfgHandler.Instance.CheckProductKeyExist())
            {
                GUIContext.ShowForm("FrmUserDetail");
                GUIContext.HideForm("FrmWelcome");
            }
            else
            {
				GUIContext.ShowForm("FrmDevices");
				GUIContext.HideForm("FrmWelcome");
            }
			this.btnNext.Enabled = true;
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			GUIContext.CancelInstallation();
		}
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
		}
		private void btnBack_Click(object sender, System.EventArgs e)
		{
		}
		private void FrmWelcome_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// A user's close request is cancelled, so the window never closes from the title bar,
			// Alt+F4 or code calling Close. Leaving the wizard goes through Cancel or by hiding
			// this form; Windows shutdown and application exit still close it.
			e.Cancel = e.CloseReason == CloseReason.UserClosing;
		}
		private void FrmWelcome_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Form Methods
		/// <summary>
		/// Deletes any existing "CyreZo" value under the machine-wide Run key, then writes one
		/// pointing to GUI.exe. Any exception is swallowed, so a failure to open or write the key
		/// leaves the caller without any signal.
		/// </summary>
		void setStartupKey()
		{
			try
			{
				RegistryKey key = Registry.LocalMachine;
				RegistryKey autoRun = key.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
				if (autoRun.GetValue("CyreZo") != null)
					autoRun.DeleteValue("CyreZo");
				// GUI.exe is looked for in the same folder as the running executable.
				autoRun.SetValue("CyreZo", System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "GUI.exe"));
				autoRun.Close();
			}
			catch(Exception)
			{
			}
		}
		#endregion
	}
}
