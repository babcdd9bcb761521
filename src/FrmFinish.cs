/*
 * Ends the wizard. The constructor localizes the captions and labels the Next button as Finish.
 * Each change in visibility decides from GUIContext.SelectedDevices whether the restart box is
 * shown, and ticking the box sets GUIContext.AllowReboot. Finish calls
 * GUIContext.CloseZMCfgAsstt(false), Back returns to the dial-up page, and Cancel goes to
 * GUIContext.CancelInstallation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonInterfaces;

namespace CyreZo
{
	/// <summary>
	/// Last wizard page. When devices were selected it offers a restart, which GUIContext carries
	/// out as the wizard closes; Finish closes the wizard.
	/// </summary>
	public class FrmFinish : System.Windows.Forms.Form
	{
		private FlexPanel pnlTop;
		private System.Windows.Forms.Label lblCaption1;
		private System.Windows.Forms.Label lblCaption2;
		private System.Windows.Forms.PictureBox pctbxTop;
		private System.Windows.Forms.Label lblTopCaption;
		private System.Windows.Forms.CheckBox chkRestart;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmFinish()
		{
			InitializeComponent();
			this.FormClosing += new FormClosingEventHandler(FrmFinish_Closing);
			// VisibleChanged fires both when the page is shown and when it is hidden, so the
			// restart box is checked again each time the page appears after a trip back through
			// earlier pages.
			this.VisibleChanged += new EventHandler(FrmFinish_VisibleChanged);

			LanguageHandler.LanguageHandler lngHandler = LanguageHandler.LanguageHandler.Instance;
			this.Text = GUIContext.companyName + lngHandler.getString(CfgAstt.CfgAsttTitle);
			btnBack.Text = lngHandler.getString(Common.Back);
			btnCancel.Text = lngHandler.getString(Common.Cancel);
			btnHelp.Text = lngHandler.getString(Common.Help);
			btnNext.Text = lngHandler.getString(Common.Finish);
			lblCaption1.Text = lngHandler.getString(CfgAstt.Finish1);
			lblCaption2.Text = lngHandler.getString(CfgAstt.Finish2);
			lblTopCaption.Text = lngHandler.getString(CfgAstt.Finish3);
			chkRestart.Text = lngHandler.getString(CfgAstt.RestartNow);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmFinish));
			this.pnlTop = new FlexPanel();
			this.lblCaption1 = new System.Windows.Forms.Label();
			this.lblCaption2 = new System.Windows.Forms.Label();
			this.pctbxTop = new System.Windows.Forms.PictureBox();
			this.lblTopCaption = new System.Windows.Forms.Label();
			this.chkRestart = new System.Windows.Forms.CheckBox();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.pnlTop.SuspendLayout();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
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
			// lblCaption1
			// 
			this.lblCaption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption1.Location = new System.Drawing.Point(8, 16);
			this.lblCaption1.Name = "lblCaption1";
			this.lblCaption1.Size = new System.Drawing.Size(176, 16);
			this.lblCaption1.TabIndex = 5;
			// 
			// lblCaption2
			// 
			this.lblCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption2.Location = new System.Drawing.Point(8, 32);
			this.lblCaption2.Name = "lblCaption2";
			this.lblCaption2.Size = new System.Drawing.Size(240, 24);
			this.lblCaption2.TabIndex = 6;
			// 
			// pctbxTop
			// 
			this.pctbxTop.BackColor = System.Drawing.Color.Navy;
			this.pctbxTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pctbxTop.Image = ((System.Drawing.Image)(resources.GetObject("pctbxTop.Image")));
			this.pctbxTop.Location = new System.Drawing.Point(1, 1);
			this.pctbxTop.Name = "pctbxTop";
			this.pctbxTop.Size = new System.Drawing.Size(473, 62);
			this.pctbxTop.TabIndex = 7;
			this.pctbxTop.TabStop = false;
			// 
			// lblTopCaption
			// 
			this.lblTopCaption.Location = new System.Drawing.Point(32, 88);
			this.lblTopCaption.Name = "lblTopCaption";
			this.lblTopCaption.Size = new System.Drawing.Size(400, 40);
			this.lblTopCaption.TabIndex = 0;
			// 
			// chkRestart
			// 
			this.chkRestart.Location = new System.Drawing.Point(32, 148);
			this.chkRestart.Name = "chkRestart";
			this.chkRestart.Size = new System.Drawing.Size(400, 40);
			this.chkRestart.TabIndex = 1;
			this.chkRestart.Visible = false;
			this.chkRestart.CheckedChanged += new System.EventHandler(this.chkRestart_CheckedChanged);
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
			// 
			// btnBack
			// 
			this.btnBack.BackColor = System.Drawing.SystemColors.Control;
			this.btnBack.Location = new System.Drawing.Point(216, 32);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(72, 24);
			this.btnBack.TabIndex = 18;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Location = new System.Drawing.Point(392, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			this.btnNext.BackColor = System.Drawing.SystemColors.Control;
			this.btnNext.Location = new System.Drawing.Point(304, 32);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(72, 24);
			this.btnNext.TabIndex = 16;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// FrmFinish
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(475, 445);
			this.Controls.Add(this.chkRestart);
			this.Controls.Add(this.lblTopCaption);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmFinish";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pnlTop.ResumeLayout(false);
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// SelectedDevices is read fresh on every call, so a null list and an empty list both hide
		/// the box, and a list that gains entries shows it on return.
		/// </summary>
		private void FrmFinish_VisibleChanged(object sender, System.EventArgs e)
		{
			// The restart is offered only when drivers were chosen on the devices page.
			chkRestart.Visible = GUIContext.SelectedDevices != null && GUIContext.SelectedDevices.Count > 0;
		}

		private void chkRestart_CheckedChanged(object sender, System.EventArgs e)
		{
			// AllowReboot follows the box both ways, so unticking it clears a restart that was
			// chosen earlier.
			GUIContext.AllowReboot = chkRestart.Checked;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Finish stores nothing itself; the restart choice is already held in
			// GUIContext.AllowReboot by the time this runs.
			GUIContext.CloseZMCfgAsstt(false);
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Back leads to the dial-up page, which is the same page whose Next button shows this
			// one.
			GUIContext.ShowForm(GUIContext.STR_DIALAC_FORM);
			GUIContext.HideForm(GUIContext.STR_FINISH_FORM);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			GUIContext.CancelInstallation();
		}

		private void FrmFinish_Closing(object sender, FormClosingEventArgs e)
		{
			// As on the other pages, the window is left only through Back, Next or Cancel.
			e.Cancel = e.CloseReason == CloseReason.UserClosing;
		}
	}
}
