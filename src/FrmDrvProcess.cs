/*
 * Shows a small topmost progress dialog that runs one driver or service job and closes itself. The
 * constructor overload picks the job: no argument removes the service, drivers and files; a device
 * id alone uninstalls that device; a device id plus an int installs it. About one second after
 * creation, the timer starts the job on the form's thread. DriverHandler's MessageOccurred events
 * update the label and bar while the job runs.
 */
using System;
using System.Drawing;
using System.Timers;
using System.ComponentModel;
using System.Windows.Forms;
using ZMCfgLib;
using GUIFuncLib;
using System.Resources;

namespace CyreZo
{
	public class FrmDrvProcess : System.Windows.Forms.Form
	{	
		bool singleUninstall=false;
		bool singleInstall=false;
		LanguageHandler.LanguageHandler lngHandler;
		private System.Windows.Forms.ProgressBar prgBar;
		/// <summary>
		/// Used as a one-shot delay: the Elapsed handler turns it off on its first tick.
		/// </summary>
		private System.Timers.Timer timer1;
		private string deviceId;
		private System.Windows.Forms.Label lblMsg;
		
		public FrmDrvProcess()
		{
			InitializeComponent();
			// Each constructor subscribes to the shared handler's event; the job's end
			// unsubscribes it before the dialog closes.
			DriverHandler.Instance.MessageOccurred+=new MessageDelegate (Instance_MessageOccurred);
			lngHandler=LanguageHandler.LanguageHandler.Instance;
			this.lblMsg.Text=lngHandler.getString(CyreZo.CfgAstt.UnInstService);
		} 

		public FrmDrvProcess(string devId)
		{
			InitializeComponent();
			DriverHandler.Instance.MessageOccurred+=new MessageDelegate (Instance_MessageOccurred);
			lngHandler=LanguageHandler.LanguageHandler.Instance;
			this.lblMsg.Text=lngHandler.getString(CyreZo.CfgAstt.UnInstDrv);
			deviceId=devId;
			singleUninstall=true;
		}

		public FrmDrvProcess(string devId,int install)
		{
			InitializeComponent();
			DriverHandler.Instance.MessageOccurred+=new MessageDelegate (Instance_MessageOccurred);
			lngHandler=LanguageHandler.LanguageHandler.Instance;
			this.lblMsg.Text=lngHandler.getString(CyreZo.CfgAstt.ExtDrvCab);
			deviceId=devId;
			singleInstall=true;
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
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.prgBar = new System.Windows.Forms.ProgressBar();
			this.lblMsg = new System.Windows.Forms.Label();
			this.timer1 = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			this.SuspendLayout();
			// 
			// prgBar
			// 
			this.prgBar.Location = new System.Drawing.Point(8, 58);
			this.prgBar.Name = "prgBar";
			this.prgBar.Size = new System.Drawing.Size(208, 24);
			this.prgBar.TabIndex = 0;
			// 
			// lblMsg
			// 
			this.lblMsg.Location = new System.Drawing.Point(8, 16);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(216, 40);
			this.lblMsg.TabIndex = 1;
			this.lblMsg.Text = GUIFuncLib.ActiveLang.getString(CommonInterfaces.Common.Label_UninstallationStart);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			// 
			// FrmDrvProcess
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(232, 128);
			this.ControlBox = false;
			this.Controls.Add(this.lblMsg);
			this.Controls.Add(this.prgBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmDrvProcess";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Also called directly by timer1_Elapsed. newValue must be within the bar's default range
		/// of 0 to 100, or ProgressBar.Value throws ArgumentOutOfRangeException.
		/// </summary>
		private void Instance_MessageOccurred(string message, int newValue)
		{
			this.lblMsg.Text=message;
			prgBar.Value=newValue;
		}

		/// <summary>
		/// SynchronizingObject is this form, so Elapsed runs on the UI thread and may touch
		/// controls directly. It disables the timer first so the job runs only once. The whole job
		/// blocks the thread, and the window is repainted only by the DoEvents calls.
		/// </summary>
		private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			timer1.Enabled =false;
			this.Cursor=Cursors.WaitCursor;
			if(singleUninstall==true)
			{
				Logger.Instance.ConfigLogger.Log ("Executing Single Uninstall");
				Instance_MessageOccurred(lngHandler.getString(CyreZo.CfgAstt.UnInstDrv),10);
				Application.DoEvents();

				DriverHandler.Instance.UnInstallSingleDevice (GUIContext.ApplicationPath,GUIContext.SupportDriver,deviceId);
			}
			else if(singleInstall==true)
			{
				Logger.Instance.ConfigLogger.Log ("Executing Single Install");
				Instance_MessageOccurred(lngHandler.getString("Extracting Cab Files"),10);
				Application.DoEvents();

				DriverHandler.Instance.InstallSingleDevice (GUIContext.ApplicationPath,GUIContext.SupportDriver,deviceId);
			}
			else
			{
				Instance_MessageOccurred(lngHandler.getString(CyreZo.CfgAstt.UnInstService),5);
				Application.DoEvents();

				UninstallationHandler.Instance.UninstallService (GUIContext.ApplicationPath);
				Instance_MessageOccurred(lngHandler.getString(CyreZo.CfgAstt.UnInstDrv),10);
				Application.DoEvents();

				UninstallationHandler.Instance.UninstallDriver (GUIContext.ApplicationPath,GUIContext.SupportDriver);
				Instance_MessageOccurred(lngHandler.getString(CyreZo.CfgAstt.DltTmpFiles),90);
				Application.DoEvents();
				// Waits two seconds with the thread blocked before the installation folder is
				// deleted.
				System.Threading.Thread.Sleep(2000);
				UninstallationHandler.Instance.DeleteFolder(GUIContext.ApplicationPath);
			}
			this.Cursor=Cursors.Default ;
			DriverHandler.Instance.MessageOccurred-=new MessageDelegate (Instance_MessageOccurred);
			this.Close ();	
		}

	}

}
