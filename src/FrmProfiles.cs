/*
 * A wizard page where the user picks a default profile for the GSM/GPRS, EDGE, UMTS and Wi-Fi
 * network types. On load it hides the devices page and fills each drop-down with a "Manually"
 * entry followed by the profiles ProfileHandler returns for that type, then selects the first
 * entry. Next stores each selected item's value as that type's default profile, plus a fixed LAN
 * profile, and moves to the standard-apps page only if every store succeeds. Back returns to the
 * devices page, and pages are switched through GUIContext by form name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ZMCfgLib;
using GUIFuncLib;
using CommonInterfaces;

namespace CyreZo
{
	public class FrmProfiles : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblSelectNetwork;
		private System.Windows.Forms.Label lblGSM;
		private System.Windows.Forms.Label lblEDGE;
		private System.Windows.Forms.Label lblUMTS;
		private System.Windows.Forms.Label lblWifi;
		private System.Windows.Forms.ComboBox cmbGSM;
		private System.Windows.Forms.ComboBox cmbEDGE;
		private System.Windows.Forms.ComboBox cmbUMTS;
		private System.Windows.Forms.ComboBox cmbWifi;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private FlexPanel pnlTop;
		private System.Windows.Forms.PictureBox pctbxTop;
		private System.Windows.Forms.Label lblCaption1;
		private System.Windows.Forms.Label lblCaption2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// Runs InitializeComponent first because it creates the controls; the localized texts set
		/// afterwards then replace the texts the designer code assigned. The GSM and EDGE labels
		/// are not set again, so they keep their designer texts.
		/// </summary>
		public FrmProfiles()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            LanguageHandler.LanguageHandler activeLang = LanguageHandler.LanguageHandler.Instance;
            // The window title is the company name with the localized assistant title appended
            // directly, with no separator added.
            this.Text = GUIContext.companyName + activeLang.getString(CfgAstt.CfgAsttTitle);
            btnBack.Text = activeLang.getString(Common.Back);
            btnCancel.Text = activeLang.getString(Common.Cancel);
            btnHelp.Text = activeLang.getString(Common.Help);
            btnNext.Text = activeLang.getString(Common.Next);

            lblCaption1.Text = activeLang.getString(CfgAstt.CfgProf1);
            lblCaption2.Text = activeLang.getString(CfgAstt.CfgProf2);

            lblSelectNetwork.Text = activeLang.getString(CfgAstt.CfgProf3);
            lblWifi.Text = activeLang.getString(CfgAstt.CfgProf4);
            lblUMTS.Text = activeLang.getString(Common.UMTS);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the designer's component container; the base class
			// always runs.
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmProfiles));
			this.lblSelectNetwork = new System.Windows.Forms.Label();
			this.lblGSM = new System.Windows.Forms.Label();
			this.lblEDGE = new System.Windows.Forms.Label();
			this.lblUMTS = new System.Windows.Forms.Label();
			this.lblWifi = new System.Windows.Forms.Label();
			this.cmbGSM = new System.Windows.Forms.ComboBox();
			this.cmbEDGE = new System.Windows.Forms.ComboBox();
			this.cmbUMTS = new System.Windows.Forms.ComboBox();
			this.cmbWifi = new System.Windows.Forms.ComboBox();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.pnlTop = new FlexPanel();
			this.lblCaption2 = new System.Windows.Forms.Label();
			this.lblCaption1 = new System.Windows.Forms.Label();
			this.pctbxTop = new System.Windows.Forms.PictureBox();
			this.pnlBottom.SuspendLayout();
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblSelectNetwork
			// 
			this.lblSelectNetwork.Location = new System.Drawing.Point(24, 88);
			this.lblSelectNetwork.Name = "lblSelectNetwork";
			this.lblSelectNetwork.Size = new System.Drawing.Size(320, 24);
			this.lblSelectNetwork.TabIndex = 2;
			this.lblSelectNetwork.Text = GUIFuncLib.ActiveLang.getString(Common.Label_CfgProf3);
			// 
			// lblGSM
			// 
			this.lblGSM.Location = new System.Drawing.Point(64, 128);
			this.lblGSM.Name = "lblGSM";
			this.lblGSM.Size = new System.Drawing.Size(104, 24);
			this.lblGSM.TabIndex = 3;
			this.lblGSM.Text = GUIFuncLib.ActiveLang.getString(Common.GsmGprs);
			// 
			// lblEDGE
			// 
			this.lblEDGE.Location = new System.Drawing.Point(64, 184);
			this.lblEDGE.Name = "lblEDGE";
			this.lblEDGE.Size = new System.Drawing.Size(104, 24);
			this.lblEDGE.TabIndex = 4;
			this.lblEDGE.Text = GUIFuncLib.ActiveLang.getString(Common.Edge);
			// 
			// lblUMTS
			// 
			this.lblUMTS.Location = new System.Drawing.Point(63, 240);
			this.lblUMTS.Name = "lblUMTS";
			this.lblUMTS.Size = new System.Drawing.Size(104, 24);
			this.lblUMTS.TabIndex = 5;
			this.lblUMTS.Text = GUIFuncLib.ActiveLang.getString(Common.UMTS);
			// 
			// lblWifi
			// 
			this.lblWifi.Location = new System.Drawing.Point(24, 296);
			this.lblWifi.Name = "lblWifi";
			this.lblWifi.Size = new System.Drawing.Size(216, 32);
			this.lblWifi.TabIndex = 6;
			this.lblWifi.Text = GUIFuncLib.ActiveLang.getString(Common.Label_CfgProf4);
			// 
			// cmbGSM
			// 
			this.cmbGSM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGSM.Location = new System.Drawing.Point(248, 128);
			this.cmbGSM.Name = "cmbGSM";
			this.cmbGSM.Size = new System.Drawing.Size(160, 21);
			this.cmbGSM.TabIndex = 12;
			// 
			// cmbEDGE
			// 
			this.cmbEDGE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbEDGE.Location = new System.Drawing.Point(248, 184);
			this.cmbEDGE.Name = "cmbEDGE";
			this.cmbEDGE.Size = new System.Drawing.Size(160, 21);
			this.cmbEDGE.TabIndex = 13;
			// 
			// cmbUMTS
			// 
			this.cmbUMTS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbUMTS.Location = new System.Drawing.Point(248, 240);
			this.cmbUMTS.Name = "cmbUMTS";
			this.cmbUMTS.Size = new System.Drawing.Size(160, 21);
			this.cmbUMTS.TabIndex = 14;
			// 
			// cmbWifi
			// 
			this.cmbWifi.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWifi.Location = new System.Drawing.Point(248, 296);
			this.cmbWifi.Name = "cmbWifi";
			this.cmbWifi.Size = new System.Drawing.Size(160, 21);
			this.cmbWifi.TabIndex = 15;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnHelp);
			this.pnlBottom.Controls.Add(this.btnBack);
			this.pnlBottom.Controls.Add(this.btnCancel);
			this.pnlBottom.Controls.Add(this.btnNext);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 381);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(475, 64);
			this.pnlBottom.TabIndex = 19;
			// 
			// btnHelp
			// 
			this.btnHelp.BackColor = System.Drawing.SystemColors.Control;
			this.btnHelp.Enabled = false;
			this.btnHelp.Location = new System.Drawing.Point(8, 32);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 19;
			this.btnHelp.Text = GUIFuncLib.ActiveLang.getString(Common.Help);
			// 
			// btnBack
			// 
			this.btnBack.BackColor = System.Drawing.SystemColors.Control;
			this.btnBack.Location = new System.Drawing.Point(216, 32);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(72, 24);
			this.btnBack.TabIndex = 18;
			this.btnBack.Text = GUIFuncLib.ActiveLang.getString(Common.Back);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Location = new System.Drawing.Point(392, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Text = GUIFuncLib.ActiveLang.getString(Common.Cancel);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			this.btnNext.BackColor = System.Drawing.SystemColors.Control;
			this.btnNext.Location = new System.Drawing.Point(304, 32);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(72, 24);
			this.btnNext.TabIndex = 16;
			this.btnNext.Text = GUIFuncLib.ActiveLang.getString(Common.Next);
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// pnlTop
			// 
			this.pnlTop.BorderColor = System.Drawing.SystemColors.Control;
			this.pnlTop.Controls.Add(this.lblCaption2);
			this.pnlTop.Controls.Add(this.lblCaption1);
			this.pnlTop.Controls.Add(this.pctbxTop);
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTop.DockPadding.All = 1;
			this.pnlTop.DrawImage = null;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.PanelShape = FlexPanelShape.Rectangle;
			this.pnlTop.Size = new System.Drawing.Size(475, 64);
			this.pnlTop.TabIndex = 20;
			// 
			// lblCaption2
			// 
			this.lblCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption2.Location = new System.Drawing.Point(8, 32);
			this.lblCaption2.Name = "lblCaption2";
			this.lblCaption2.Size = new System.Drawing.Size(232, 24);
			this.lblCaption2.TabIndex = 28;
			this.lblCaption2.Text = GUIFuncLib.ActiveLang.getString(Common.Label_CfgProf2);
			// 
			// lblCaption1
			// 
			this.lblCaption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption1.Location = new System.Drawing.Point(0, 16);
			this.lblCaption1.Name = "lblCaption1";
			this.lblCaption1.Size = new System.Drawing.Size(210, 16);
			this.lblCaption1.TabIndex = 27;
			this.lblCaption1.Text = GUIFuncLib.ActiveLang.getString(Common.Label_CfgProf1);
			// 
			// pctbxTop
			// 
			this.pctbxTop.BackColor = System.Drawing.Color.Navy;
			this.pctbxTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pctbxTop.Image = ((System.Drawing.Image)(resources.GetObject("pctbxTop.Image")));
			this.pctbxTop.Location = new System.Drawing.Point(1, 1);
			this.pctbxTop.Name = "pctbxTop";
			this.pctbxTop.Size = new System.Drawing.Size(473, 62);
			this.pctbxTop.TabIndex = 26;
			this.pctbxTop.TabStop = false;
			// 
			// FrmProfiles
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(475, 445);
			this.Controls.Add(this.pnlTop);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.cmbWifi);
			this.Controls.Add(this.cmbUMTS);
			this.Controls.Add(this.cmbEDGE);
			this.Controls.Add(this.cmbGSM);
			this.Controls.Add(this.lblWifi);
			this.Controls.Add(this.lblUMTS);
			this.Controls.Add(this.lblEDGE);
			this.Controls.Add(this.lblGSM);
			this.Controls.Add(this.lblSelectNetwork);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmProfiles";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "`";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmProfiles_Closing);
			this.Load += new System.EventHandler(this.FrmProfiles_Load);
			this.pnlBottom.ResumeLayout(false);
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// LOAD
		#region LOAD
		private void FrmProfiles_Load(object sender, System.EventArgs e)
		{
			// Hides the previous wizard page once this one is loading, so only one page stays on
			// screen.
			GUIContext.HideForm("FrmDevices");

			// Each fill method catches its own exceptions, so one failing network type does not
			// stop the others from filling.
			fillGSM();
			fillEDGE();
			fillUMTS();
			fillWifi();
		}

		private void fillGSM()
		{
			try
			{
				ListItem item;
				//Adding "Manually"
				item = new ListItem(LanguageHandler.LanguageHandler.Instance.getString(CfgAstt.CfgManually), "", 0);
				cmbGSM.Items.Add(item);

				int index=0;
				ProfileInfo[] profiles = ProfileHandler.Instance.GetProfiles( NetworkType.GSM_GPRS);
				// A null profile list leaves only the manual entry in the drop-down.
				if(profiles!=null)
				foreach(ProfileInfo profile in profiles)
				{
					item = new ListItem(profile.Name, profile.Path, index);
					cmbGSM.Items.Add(item);
					index++;
				}

				// Index 0 is the manual entry, which is added first, so this selection is valid
				// even when no profiles were found.
				cmbGSM.SelectedIndex = 0;
			}
			catch(Exception ex)
			{
				// Unlike the other three fill methods, a GSM failure is shown to the user in a
				// message box rather than logged.
				MessageBox.Show(ex.Message);
			}
		}

		private void fillEDGE()
		{
			try
			{
                LanguageHandler.LanguageHandler local = LanguageHandler.LanguageHandler.Instance;
				ListItem item;
				//Adding "Manually"
				item = new ListItem(local.getString(CfgAstt.CfgManually), "", 0);
				cmbEDGE.Items.Add(item);

				int index=0;
				ProfileInfo[] profiles = ProfileHandler.Instance.GetProfiles( NetworkType.EDGE);
				if(profiles!=null)
				foreach(ProfileInfo profile in profiles)
				{
					item = new ListItem(profile.Name, profile.Path, index);
					cmbEDGE.Items.Add(item);
					index++;
				}

				cmbEDGE.SelectedIndex = 0;
			}
			catch(Exception ex)
			{
				// The error is logged and the drop-down keeps whatever entries were added before
				// the failure.
				Logger.Instance.ConfigLogger.Log(ex, false);
			}
		}

		private void fillUMTS()
		{
			try
			{
                LanguageHandler.LanguageHandler local = LanguageHandler.LanguageHandler.Instance;
                ListItem item;
				//Adding "Manually"
				item = new ListItem(local.getString(CfgAstt.CfgManually), "", 0);
				cmbUMTS.Items.Add(item);

                int index=1;
				ProfileInfo[] profiles = ProfileHandler.Instance.GetProfiles( NetworkType.UMTS);
				if(profiles!=null)
                    foreach(ProfileInfo profile in profiles)
				{
					item = new ListItem(profile.Name, profile.Path, index);
					cmbUMTS.Items.Add(item);
					index++;
    			}

				cmbUMTS.SelectedIndex = 0;
			}
			catch(Exception ex)
			{
				Logger.Instance.ConfigLogger.Log(ex, false);
			}
		}

		private void fillWifi()
		{
			try
			{
                LanguageHandler.LanguageHandler local = LanguageHandler.LanguageHandler.Instance;
                ListItem item;
				//Adding "Manually"
				item = new ListItem(local.getString(CfgAstt.CfgManually), "", 0);
				cmbWifi.Items.Add(item);

				int index=0;
				ProfileInfo[] profiles = ProfileHandler.Instance.GetProfiles( NetworkType.WIFI);
				if(profiles!=null)
					foreach(ProfileInfo profile in profiles)
				{
					item = new ListItem(profile.Name, profile.Path, index);
					cmbWifi.Items.Add(item);
					index++;
				}

				cmbWifi.SelectedIndex = 0;
			}
			catch(Exception ex)
			{
				Logger.Instance.ConfigLogger.Log(ex, false);
			}
		}
		#endregion LOAD

		// BUTTON EVENTS
		#region BUTTON EVENTS
		private void FrmProfiles_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// A user's close is cancelled, so the window's close box does nothing; the page leaves
			// the screen only through GUIContext hiding it or cancelling the installation.
			// Windows shutdown and application exit still close it.
			e.Cancel = e.CloseReason == CloseReason.UserClosing;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			GUIContext.CancelInstallation();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Disabling Next blocks a second click while the profiles are being saved. It is
			// re-enabled on both branches, so the button works if the page is shown again.
			btnNext.Enabled = false;

			// A failed save (logged by UpdateProfiles) keeps the wizard on this page.
			if (UpdateProfiles())
			{
				// The standard-apps page is shown before this one is hidden, so one wizard page stays
				// visible throughout the switch.
				GUIContext.ShowForm("FrmStdApps");

				btnNext.Enabled = true;
				// This page is hidden only after the next one is shown and the button is
				// re-enabled.
				GUIContext.HideForm("FrmProfiles");
			}
			else
				btnNext.Enabled = true;
		}

		/// <summary>
		/// Uses the same show-then-hide order as Next, and nothing is saved when going back.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			GUIContext.ShowForm("FrmDevices");
			GUIContext.HideForm("FrmProfiles");
		}
		#endregion

		// UPDATE
		#region UPDATE
		private bool UpdateProfiles()
		{
			ProfileHandler profileHandler = ProfileHandler.Instance;
			try
			{
				// A drop-down with no selection, for example one whose fill failed before its
				// manual entry was added, is skipped and its default is left unchanged.
				if(cmbGSM.SelectedIndex>=0)
					profileHandler.SetDefaultProfile(NetworkType.GSM_GPRS, 
						((ListItem)cmbGSM.SelectedItem).m_strValue);

				if(cmbEDGE.SelectedIndex>=0)
					profileHandler.SetDefaultProfile(NetworkType.EDGE, 
						((ListItem)cmbEDGE.SelectedItem).m_strValue);

				if(cmbUMTS.SelectedIndex>=0)
					profileHandler.SetDefaultProfile(NetworkType.UMTS, 
						((ListItem)cmbUMTS.SelectedItem).m_strValue);

				if(cmbWifi.SelectedIndex>=0)
					profileHandler.SetDefaultProfile(NetworkType.WIFI, 
						((ListItem)cmbWifi.SelectedItem).m_strValue);

				//The LAN profile is always set to AutoLAN.
				string ProfilePath = Path.Combine(GUIContext.ApplicationPath, @"Profiles\Predefined\LAN\AutoLAN.xml");
				profileHandler.SetDefaultProfile(NetworkType.LAN, ProfilePath);

				// True only if all five SetDefaultProfile calls return without throwing.
				return true;
			}
			catch(Exception ex)
			{
				// A throw partway through leaves the defaults stored by earlier calls in place,
				// and the false result keeps the wizard on this page.
				Logger.Instance.ConfigLogger.Log(ex, false);
				return false;
			}
		}

		#endregion
	}
}
