/*
 * Runs the driver-install step of a wizard for the devices the user picked earlier. The
 * constructor and the Activated handler both read GUIContext.SelectedDevices and list the display
 * names that DriverHandler returns. Install extracts each device's cab into its own temp folder,
 * rolls back earlier drivers, then runs each device's install command taken from
 * GUIContext.SupportDriver. During these steps the progress bar and status label are updated and
 * Application.DoEvents repaints them. A full success sets GUIContext.IsDriverInstall and moves to
 * FrmProfiles; any failure leaves the wizard on this form.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using GUIFuncLib;
using ZMCfgLib;
using System.Resources;
using System.Xml;

namespace CyreZo
{
	public class FrmDriverInstall : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar DriverProgressBar;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnFinish;

		private FlexPanel pnlTop;
		private System.Windows.Forms.Label lblCaption2;
		private System.Windows.Forms.Label lblCaption1;
		private System.Windows.Forms.PictureBox pctbxTop;
		private System.Windows.Forms.Label lblTopCaption;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Label lblSelDevCaption;
		private System.Windows.Forms.TextBox txtSelDevs;
		private System.Windows.Forms.Label lblStatus;
		
		/// <summary>
		/// Set once in the constructor from GUIContext.SelectedDevices; each entry's ToString() is
		/// the device id used for cab names, temp folders and XML lookups.
		/// </summary>
		private System.Collections.ArrayList objSelectDriver;
		private LanguageHandler.LanguageHandler lngHandler;
		
		public FrmDriverInstall()
		{
			objSelectDriver = GUIContext.SelectedDevices;

			InitializeComponent();
			if (objSelectDriver!=null)
			{
				// Names that contain either Intel wireless string are left out of the list.
				string[] devNames = DriverHandler.Instance.GetDeviceName(GUIContext.ApplicationPath,objSelectDriver,GUIContext.SupportDriver);
				if(devNames!=null)
				{
					for(int i=0;i<devNames.Length;i++)
					{
						if(devNames[i].IndexOf("Intel Pro Wireless")<0 && devNames[i].IndexOf("Intel(R) PRO/Wireless")<0)
							this.txtSelDevs.AppendText(devNames[i]+Environment.NewLine);	
					}
				}
			}
			
			// Runs after InitializeComponent, so these localized strings replace the texts the
			// designer code set through ActiveLang.
			lngHandler=LanguageHandler.LanguageHandler.Instance;
			this.Text=GUIContext.companyName+lngHandler.getString(CyreZo.CfgAstt.CfgAsttTitle);
			

			this.btnBack.Text=lngHandler.getString(CommonInterfaces.Common.Back);
			this.btnCancel.Text=lngHandler.getString(CommonInterfaces.Common.Cancel);
			this.btnHelp.Text=lngHandler.getString(CommonInterfaces.Common.Help);
			this.btnFinish.Text=lngHandler.getString(CommonInterfaces.Common.Install);
			this.lblCaption1.Text=lngHandler.getString(CyreZo.CfgAstt.InstDrv1);
			this.lblCaption2.Text=lngHandler.getString(CyreZo.CfgAstt.InstDrv2);
			this.lblTopCaption.Text=lngHandler.getString(CyreZo.CfgAstt.InstDrv3);
			this.lblProgress.Text=lngHandler.getString(CyreZo.CfgAstt.Progress);
			this.lblSelDevCaption.Text=lngHandler.getString(CyreZo.CfgAstt.InstDrv4);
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
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Every Text set here through ActiveLang is replaced later; the constructor overwrites
		/// most of them, and the status label is filled only while installing.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmDriverInstall));
			this.DriverProgressBar = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new System.Windows.Forms.Label();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.pnlTop = new FlexPanel();
			this.lblCaption2 = new System.Windows.Forms.Label();
			this.lblCaption1 = new System.Windows.Forms.Label();
			this.pctbxTop = new System.Windows.Forms.PictureBox();
			this.lblTopCaption = new System.Windows.Forms.Label();
			this.lblProgress = new System.Windows.Forms.Label();
			this.lblSelDevCaption = new System.Windows.Forms.Label();
			this.txtSelDevs = new System.Windows.Forms.TextBox();
			this.pnlBottom.SuspendLayout();
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// DriverProgressBar
			// 
			this.DriverProgressBar.Location = new System.Drawing.Point(136, 144);
			this.DriverProgressBar.Name = "DriverProgressBar";
			this.DriverProgressBar.Size = new System.Drawing.Size(296, 16);
			this.DriverProgressBar.TabIndex = 0;
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(144, 168);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(288, 40);
			this.lblStatus.TabIndex = 1;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnHelp);
			this.pnlBottom.Controls.Add(this.btnBack);
			this.pnlBottom.Controls.Add(this.btnCancel);
			this.pnlBottom.Controls.Add(this.btnFinish);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 381);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(475, 64);
			this.pnlBottom.TabIndex = 18;
			// 
			// btnHelp
			// 
			this.btnHelp.BackColor = System.Drawing.SystemColors.Control;
			this.btnHelp.Enabled = false;
			this.btnHelp.Location = new System.Drawing.Point(8, 32);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 19;
			this.btnHelp.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Help);
			// 
			// btnBack
			// 
			this.btnBack.BackColor = System.Drawing.SystemColors.Control;
			this.btnBack.Location = new System.Drawing.Point(216, 32);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(72, 24);
			this.btnBack.TabIndex = 18;
			this.btnBack.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Back);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Location = new System.Drawing.Point(392, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Cancel);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.BackColor = System.Drawing.SystemColors.Control;
			this.btnFinish.Location = new System.Drawing.Point(304, 32);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(72, 24);
			this.btnFinish.TabIndex = 16;
			this.btnFinish.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Install);
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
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
			this.pnlTop.TabIndex = 19;
			// 
			// lblCaption2
            // 
            this.lblCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption2.Location = new System.Drawing.Point(16, 32);
			this.lblCaption2.Name = "lblCaption2";
			this.lblCaption2.Size = new System.Drawing.Size(232, 24);
			this.lblCaption2.TabIndex = 6;
			this.lblCaption2.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Label_InstDrv2);
			// 
			// lblCaption1		
			this.lblCaption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption1.Location = new System.Drawing.Point(8, 16);
			this.lblCaption1.Name = "lblCaption1";
			this.lblCaption1.Size = new System.Drawing.Size(176, 16);
			this.lblCaption1.TabIndex = 5;
			this.lblCaption1.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Label_InstDrv1);
			// 
			// pctbxTop
			// 
			this.pctbxTop.BackColor = System.Drawing.Color.White;
			this.pctbxTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pctbxTop.Image = ((System.Drawing.Image)(resources.GetObject("pctbxTop.Image")));
			this.pctbxTop.Location = new System.Drawing.Point(1, 1);
			this.pctbxTop.Name = "pctbxTop";
			this.pctbxTop.Size = new System.Drawing.Size(473, 62);
			this.pctbxTop.TabIndex = 0;
			this.pctbxTop.TabStop = false;
			// 
			// lblTopCaption
			// 
			this.lblTopCaption.Location = new System.Drawing.Point(32, 88);
			this.lblTopCaption.Name = "lblTopCaption";
			this.lblTopCaption.Size = new System.Drawing.Size(400, 48);
			this.lblTopCaption.TabIndex = 20;
			this.lblTopCaption.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Label_UpdatedDriversInstalled);
			// 
			// lblProgress
			// 
			this.lblProgress.Location = new System.Drawing.Point(32, 144);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(96, 40);
			this.lblProgress.TabIndex = 21;
			this.lblProgress.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Label_Progress);
			// 
			// lblSelDevCaption
			// 
			this.lblSelDevCaption.Location = new System.Drawing.Point(32, 216);
			this.lblSelDevCaption.Name = "lblSelDevCaption";
			this.lblSelDevCaption.Size = new System.Drawing.Size(400, 24);
			this.lblSelDevCaption.TabIndex = 22;
			this.lblSelDevCaption.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Label_InstDrv4);
			// 
			// txtSelDevs
			// 
			this.txtSelDevs.BackColor = System.Drawing.Color.White;
			this.txtSelDevs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSelDevs.Location = new System.Drawing.Point(32, 244);
			this.txtSelDevs.Multiline = true;
			this.txtSelDevs.Name = "txtSelDevs";
			this.txtSelDevs.ReadOnly = true;
			this.txtSelDevs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtSelDevs.Size = new System.Drawing.Size(400, 112);
			this.txtSelDevs.TabIndex = 23;
			this.txtSelDevs.Text = "";
			// 
			// FrmDriverInstall
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(475, 445);
			this.Controls.Add(this.txtSelDevs);
			this.Controls.Add(this.lblSelDevCaption);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.lblTopCaption);
			this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.DriverProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmDriverInstall";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.FormTitle_CyreZoConfigurationAssistant);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmDriverInstall_Closing);
			this.Activated += new System.EventHandler(this.FrmDriverInstall_Activated);
			this.pnlBottom.ResumeLayout(false);
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns true only when every device it tried to install exited with code 0; an exception
		/// at any step is logged and gives false. It runs on the UI thread and keeps the window
		/// painted with Application.DoEvents. Progress runs 0–5 for extraction, 5–10 for rollback
		/// and 10–100 for the installs.
		/// </summary>
		private bool installDriver()
		{
			try
			{
				XmlDocument xmlDoc=GUIContext.SupportDriver;
				string ArgStr,strInstallString,deviceID,driverPath,DeviceName;
				int exitCode;
				int perc=0;
				bool allInstalled=true;
				this.DriverProgressBar.Show ();
				this.DriverProgressBar.Minimum  = 0;
				this.DriverProgressBar.Maximum  = 100;
				this.DriverProgressBar.Value    = 0;
				
				if (objSelectDriver!=null)
				{
					lblStatus.Text=lngHandler.getString(CyreZo.CfgAstt.ExtDrvCab);
					Application.DoEvents();
					for(int i=0;i<objSelectDriver.Count;i++)
					{
						// Ids "7" and "3" are skipped here and again in the install loop, so no
						// cab is extracted for them.
						if(objSelectDriver[i].ToString().Trim()=="7" || objSelectDriver[i].ToString().Trim()=="3")
							continue;
						
						// Resolves to ApplicationPath\Drivers\Temp\<id>. The folder is deleted and
						// created again, so each extraction starts in an empty folder.
						string tempPath=System.IO.Path.Combine(System.IO.Path.Combine(GUIContext.ApplicationPath,@"Drivers\Temp"),objSelectDriver[i].ToString());
						if(System.IO.Directory.Exists(tempPath)==true)
						{
							Logger.Instance.ConfigLogger.Log("Removing "+tempPath);
							System.IO.Directory.Delete(tempPath,true);
						}

						if(System.IO.Directory.Exists(tempPath)==false)
						{
							try
							{
								System.IO.Directory.CreateDirectory(tempPath);
							}
							catch(Exception ex)
							{
								Logger.Instance.ConfigLogger.Log (ex,false);
								Logger.Instance.ConfigLogger.Throw(ex);
							}
						}
						// Extracts Drivers\<id>.cab into the same temp folder that the install
						// loop later uses as driverPath.
						Cabhandler.Instance.ExtractCab(GUIContext.ApplicationPath,
							System.IO.Path.Combine("Drivers",objSelectDriver[i].ToString()+".cab"),
							@"Drivers\Temp\"+objSelectDriver[i].ToString()+@"\");
					}	
				}
				DriverProgressBar.Value=5	;
				lblStatus.Text=lngHandler.getString(CyreZo.CfgAstt.UninsPrvVersion);
				Application.DoEvents();

				// Driver rollback through DriverHandler.RollBack comes before any new install.
				DriverHandler.Instance.RollBack (GUIContext.ApplicationPath,GUIContext.SupportDriver);
				lblStatus.Text=lngHandler.getString(CyreZo.CfgAstt.UniCmpSuccess);
				DriverProgressBar.Value=10;
				Application.DoEvents();
				// Integer share of the 90 points that the install loop covers. With 3 devices perc
				// is 30 and the bar ends at 3*30+10 = 100; with 7 it is 12 and the bar ends at 94.
				// The bar only moves for ids that are not skipped.
				if (objSelectDriver.Count>0)
					perc=90/objSelectDriver.Count;
				else
					perc=90;
				for(int i=0;i<objSelectDriver.Count;i++)
				{
					driverPath=System.IO.Path.Combine (GUIContext.ApplicationPath ,System.IO.Path.Combine (@"Drivers\Temp",objSelectDriver[i].ToString()));
					deviceID=objSelectDriver[i].ToString();
					
					if(deviceID.Trim()=="7" || deviceID.Trim()=="3")
						continue;
				
					// XmlDocument.GetElementById finds only attributes declared as ID type in the
					// document's DTD. If no element matches, the device is not installed, but the
					// progress bar still advances for it.
					XmlElement child=xmlDoc.GetElementById (deviceID);
					if (child!=null)
					{
						// InstallArg, InstallString and DispName must all be present. A missing
						// attribute throws, which goes to the outer catch and makes the method
						// return false.
						ArgStr=child.Attributes["InstallArg"].InnerText; 
						strInstallString=child.Attributes["InstallString"].InnerText;
						lblStatus.Text=lngHandler.getString(CyreZo.CfgAstt.InstDrvFor)+" "+child.Attributes["DispName"].InnerText+"...";
						Application.DoEvents();
						Logger.Instance.ConfigLogger.Log ("Start Installing Driver of "+child.Attributes["DispName"].InnerText);
						// The device's temp folder, command and arguments go to RunProcess; its
						// return value is the exit code that decides success below.
						exitCode=Logger.Instance.RunProcess(driverPath,strInstallString,ArgStr);
						Application.DoEvents();
						DriverHandler.Instance.CheckProcessStillRunning();
						// Only a zero exit code commits the device; any other code is logged as a
						// failed install, the loop moves on, and the method then returns false.
						if(exitCode==0)
						{
							DeviceName=child.Attributes["DispName"].InnerText; 
							Logger.Instance.ConfigLogger.Log ("Installation of Driver "+DeviceName+" successfully completed");
							Logger.Instance.Committed (deviceID);
							
							if (deviceID == "6" )
								ZMCfgHandler.Instance.AddWLANSonyEricEntry();
							if (deviceID == "8" )
								ZMCfgHandler.Instance.AddWLANVodafoneEntry();
						}
						else
						{
							Logger.Instance.ConfigLogger.Log ("Installation of Driver "+child.Attributes["DispName"].InnerText+" failed with exit code "+exitCode);
							allInstalled=false;
						}
					}
					DriverProgressBar.Value=(i+1)*perc+10;
					Application.DoEvents();
				}
				return allInstalled;
			}
			catch(Exception ex)
			{
				Logger.Instance.ConfigLogger .Log (ex,false);
				return false;
			}
	
		}

		/// <summary>
		/// Navigation is done through GUIContext by form name: the previous step is shown and this
		/// form is hidden.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			GUIContext.ShowForm ("FrmDevices");	
			GUIContext.HideForm ("FrmDriverInstall");		
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			GUIContext.CancelInstallation ();
		}

		/// <summary>
		/// Buttons are disabled before installing because installDriver calls Application.DoEvents,
		/// which would otherwise let another click start a second run.
		/// </summary>
		private void btnFinish_Click(object sender, System.EventArgs e)
		{
			this.btnFinish.Enabled =false;			
			this.btnBack.Enabled =false;					
			this.btnCancel.Enabled =false;
			this.Cursor=System.Windows.Forms.Cursors.WaitCursor;

			// A failed install (logged by installDriver) marks nothing installed and keeps the
			// wizard on this step.
			bool installed=installDriver();

			this.Cursor=System.Windows.Forms.Cursors.Default ;
			if(installed)
				GUIContext.IsDriverInstall=true;
			this.lblStatus.Text ="";
			this.DriverProgressBar.Value =0;
			this.btnFinish.Enabled =true;			
			this.btnBack.Enabled =true;					
			this.btnCancel.Enabled =true;

			if(installed)
			{
				GUIContext.HideForm ("FrmDriverInstall");
				GUIContext.ShowForm ("FrmProfiles");
			}
		}

		/// <summary>
		/// Clears and rebuilds the device list each time the form is activated, so it follows the
		/// current selection. The name filter here excludes "LAN 2100" rather than the second
		/// string used in the constructor.
		/// </summary>
		private void FrmDriverInstall_Activated(object sender, System.EventArgs e)
		{
			this.txtSelDevs.Text ="";
			if (objSelectDriver!=null)
			{
				string[] devNames = DriverHandler.Instance.GetDeviceName(GUIContext.ApplicationPath,objSelectDriver,GUIContext.SupportDriver);
				if(devNames!=null)
				{
					for(int i=0;i<devNames.Length;i++)
					{
						if(devNames[i].IndexOf("Intel Pro Wireless")<0 && devNames[i].IndexOf ("LAN 2100")<0)
							this.txtSelDevs.AppendText(devNames[i]+Environment.NewLine);	
					}
				}
			}
		}

		private void FrmDriverInstall_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			//--- Cancel a user's close; Windows shutdown and application exit still close the form
				e.Cancel = e.CloseReason == CloseReason.UserClosing;
		}

		
	}

}
