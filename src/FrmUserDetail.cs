/*
 * Checks and saves the registration fields. The constructor localizes every caption. Next refuses
 * to continue while any field is blank; otherwise it builds a UserDetail from the trimmed texts
 * and passes it, with GUIContext.ApplicationPath, to ZMCfgHandler.ConfigureInstallation. It then
 * sets GUIContext.UserConfig and moves to the devices page. Back returns to the welcome page, and
 * a failure while saving is logged with this page left open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GUIFuncLib;
using CommonInterfaces;
using ZMCfgLib;

namespace CyreZo
{
	/// <summary>
	/// Wizard page that registers the user: user name, e-mail address and product key, stored
	/// through ZMCfgHandler when Next is pressed.
	/// </summary>
	public class FrmUserDetail : System.Windows.Forms.Form
	{
		private FlexPanel pnlTop;
		private System.Windows.Forms.Label lblCaption1;
		private System.Windows.Forms.Label lblCaption2;
		private System.Windows.Forms.PictureBox pctbxTop;
		private System.Windows.Forms.Label lblTopCaption;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblProductKey;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.TextBox txtProductKey;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmUserDetail()
		{
			InitializeComponent();
			// The handler cancels only a close made by the user, so the wizard can still shut this
			// form from code.
			this.FormClosing += new FormClosingEventHandler(FrmUserDetail_Closing);

			LanguageHandler.LanguageHandler lngHandler = LanguageHandler.LanguageHandler.Instance;
			this.Text = GUIContext.companyName + lngHandler.getString(CfgAstt.CfgAsttTitle);
			btnBack.Text = lngHandler.getString(Common.Back);
			btnCancel.Text = lngHandler.getString(Common.Cancel);
			btnHelp.Text = lngHandler.getString(Common.Help);
			btnNext.Text = lngHandler.getString(Common.Next);
			lblCaption1.Text = lngHandler.getString(CfgAstt.UserDet1);
			lblCaption2.Text = lngHandler.getString(CfgAstt.UserDet2);
			lblTopCaption.Text = lngHandler.getString(CfgAstt.UserDet3);
			lblUserName.Text = lngHandler.getString(CfgAstt.UserName);
			lblEmail.Text = lngHandler.getString(CfgAstt.UserEmail);
			lblProductKey.Text = lngHandler.getString(CfgAstt.ProductKey);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmUserDetail));
			this.pnlTop = new FlexPanel();
			this.lblCaption1 = new System.Windows.Forms.Label();
			this.lblCaption2 = new System.Windows.Forms.Label();
			this.pctbxTop = new System.Windows.Forms.PictureBox();
			this.lblTopCaption = new System.Windows.Forms.Label();
			this.lblUserName = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblProductKey = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.txtProductKey = new System.Windows.Forms.TextBox();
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
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(32, 148);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(120, 24);
			this.lblUserName.TabIndex = 1;
			// 
			// txtUserName
			// 
			this.txtUserName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtUserName.Location = new System.Drawing.Point(160, 144);
			this.txtUserName.MaxLength = 255;
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(272, 21);
			this.txtUserName.TabIndex = 2;
			// 
			// lblEmail
			// 
			this.lblEmail.Location = new System.Drawing.Point(32, 188);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(120, 24);
			this.lblEmail.TabIndex = 3;
			// 
			// txtEmail
			// 
			this.txtEmail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtEmail.Location = new System.Drawing.Point(160, 184);
			this.txtEmail.MaxLength = 255;
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(272, 21);
			this.txtEmail.TabIndex = 4;
			// 
			// lblProductKey
			// 
			this.lblProductKey.Location = new System.Drawing.Point(32, 228);
			this.lblProductKey.Name = "lblProductKey";
			this.lblProductKey.Size = new System.Drawing.Size(120, 24);
			this.lblProductKey.TabIndex = 5;
			// 
			// txtProductKey
			// 
			this.txtProductKey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtProductKey.Location = new System.Drawing.Point(160, 224);
			this.txtProductKey.MaxLength = 255;
			this.txtProductKey.Name = "txtProductKey";
			this.txtProductKey.Size = new System.Drawing.Size(272, 21);
			this.txtProductKey.TabIndex = 6;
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
			// FrmUserDetail
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(475, 445);
			this.Controls.Add(this.txtProductKey);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.lblProductKey);
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.lblTopCaption);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmUserDetail";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pnlTop.ResumeLayout(false);
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fields are checked in screen order, so when several are blank the user name box gets the
		/// focus before the e-mail and product key boxes.
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Each field must hold something; the first empty one gets the focus.
			foreach (TextBox field in new TextBox[] { txtUserName, txtEmail, txtProductKey })
			{
				// Input made only of whitespace counts as blank, for example "   " trims to length
				// 0; no format is checked for the e-mail address or the product key.
				if (field.Text.Trim().Length == 0)
				{
					// Focus is set before the modal message box opens, so the cursor is already in
					// the blank field once OK is pressed.
					field.Focus();
					MessageBox.Show(LanguageHandler.LanguageHandler.Instance.getString(CfgAstt.PlzAllDetails), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Returning here keeps the page open and skips saving entirely.
					return;
				}
			}

			try
			{
				UserDetail objDetail = new UserDetail();
				objDetail.Username = txtUserName.Text.Trim();
				objDetail.Email = txtEmail.Text.Trim();
				objDetail.ProductKey = txtProductKey.Text.Trim();
				// The values saved are the trimmed ones, the same trimming that the blank check
				// uses.
				ZMCfgHandler.Instance.ConfigureInstallation(GUIContext.ApplicationPath, objDetail);
				// UserConfig is set only after ConfigureInstallation returns; if that call throws,
				// the flag is not touched and no page switch happens.
				GUIContext.UserConfig = true;

				GUIContext.ShowForm(GUIContext.STR_DEVICES_FORM);
				GUIContext.HideForm(GUIContext.STR_USERDETAIL_FORM);
			}
			catch (Exception ex)
			{
				// The error goes only to the config logger, and the page stays open so that Next
				// can be pressed again.
				Logger.Instance.ConfigLogger.Log(ex, false);
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			GUIContext.ShowForm(GUIContext.STR_WELCOME_FORM);
			GUIContext.HideForm(GUIContext.STR_USERDETAIL_FORM);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			GUIContext.CancelInstallation();
		}

		private void FrmUserDetail_Closing(object sender, FormClosingEventArgs e)
		{
			// As on the other pages, the window is left only through Back, Next or Cancel.
			e.Cancel = e.CloseReason == CloseReason.UserClosing;
		}
	}
}
