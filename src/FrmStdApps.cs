/*
 * Runs one step of a setup wizard where the user picks the mail, messaging and web programs, each
 * on its own tab. Each program can be the system default or a chosen executable, and mail can also
 * be a web-mail URL. Each radio button change sets that tab's Browse button enabled exactly when
 * its Ext option is checked, and each successful Browse stores the chosen path in the Tag of the
 * label beside it. Next runs saveData, which checks every non-default choice and then passes one
 * value per category to StdAppsHandler.Instance, reading default programs from the Windows
 * registry. Back and Next switch forms by name through GUIContext, and Cancel calls
 * GUIContext.CancelInstallation.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Win32;

using GUIFuncLib;
using CommonInterfaces;
using LanguageHandler;

using CfgAstt = CyreZo.CfgAstt;
using Common = CommonInterfaces.Common;

using ZMCfgLib;

namespace CyreZo
{
    /// <summary>
    /// All of the form's choices live in its controls, and the Tag of each ...Ext label doubles as
    /// the store for a chosen executable path, staying null until a Browse succeeds.
    /// </summary>
    public class FrmStdApps : System.Windows.Forms.Form
    {
        #region "Constructor and Destructor"
        /// <summary>
        /// Builds the designer layout, then replaces the captions with strings from the language
        /// handler. These assignments run after InitializeComponent, so captions set in the
        /// designer code, such as the "..." suffix on the Browse buttons, are overwritten, and
        /// caption changes belong here.
        /// </summary>
        public FrmStdApps()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The FormClosing handler is hooked up here rather than in InitializeComponent; it
            // stops the user from closing the form directly.
            this.FormClosing += new FormClosingEventHandler(FrmStdApps_Closing);

            // Kept in lngHandler because saveData also uses it for its error messages.
            lngHandler = LanguageHandler.LanguageHandler.Instance;

            // The company name from GUIContext is placed directly before the localized title, with
            // no separator added.
            this.Text = GUIContext.companyName + lngHandler.getString(CfgAstt.CfgAsttTitle);
            btnBack.Text = lngHandler.getString(Common.Back);
            btnCancel.Text = lngHandler.getString(Common.Cancel);
            btnHelp.Text = lngHandler.getString(Common.Help);
            // The forward button is named btnFinish but labeled Next, since its click handler
            // moves to another form rather than ending the wizard.
            btnFinish.Text = lngHandler.getString(Common.Next);
            lblCaption1.Text = lngHandler.getString(CfgAstt.CfgApps1);
            lblCaption2.Text = lngHandler.getString(CfgAstt.CfgApps2);        

            tabpgEmail.Title = lngHandler.getString(Common.Email);
            tabpgMessaging.Title = lngHandler.getString(Common.Messaging);
            tabpgWeb.Title = lngHandler.getString(Common.Web);

            radbtnEmailDefault.Text = lngHandler.getString(CfgAstt.UseDefEmail);
            radbtnEmailExt.Text = lngHandler.getString(CfgAstt.UseOtherEmail);
            // This prompt is later replaced by the chosen path once a Browse succeeds.
            lblEmailExt.Text = lngHandler.getString(CfgAstt.BrowseEmail);
            radbtnEmailWeb.Text = lngHandler.getString(CfgAstt.WebEmail);
            lblEmailWeb.Text = lngHandler.getString(CfgAstt.EmailURL);
            btnBrowseEmailExt.Text = lngHandler.getString(Common.Browse);

            radbtnMsgDefault.Text = lngHandler.getString(CfgAstt.UseDefMsg);
            radbtnMsgExt.Text = lngHandler.getString(CfgAstt.UseOtherMsg);
            lblMsgExt.Text = lngHandler.getString(CfgAstt.BrowseMsg);
            btnMsgExt.Text = lngHandler.getString(Common.Browse);

            radbtnWebDefault.Text = lngHandler.getString(CfgAstt.UseDefWeb);
            radbtnWebExt.Text = lngHandler.getString(CfgAstt.UseOtherWeb);
            lblWebExt.Text = lngHandler.getString(CfgAstt.BrowseWeb);
            btnWebExt.Text = lngHandler.getString(Common.Browse);
        		
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only when disposing is true; the finalizer path
            // skips them.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region "Windows Form Designer generated code"
        private FlexPanel pnlTop;
        private System.Windows.Forms.Label lblCaption1;
        private System.Windows.Forms.PictureBox pctbxTop;
        private System.Windows.Forms.Label lblCaption2;
        private Crownwood.DotNetMagic.Controls.TabControl tabctrlApps;
        private Crownwood.DotNetMagic.Controls.TabPage tabpgEmail;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnCancel;
        private FlexPanel flexPnlTop;
        private Crownwood.DotNetMagic.Controls.TabPage tabpgMessaging;
        private Crownwood.DotNetMagic.Controls.TabPage tabpgWeb;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.RadioButton radbtnEmailDefault;
        private System.Windows.Forms.RadioButton radbtnEmailExt;
        private System.Windows.Forms.Label lblEmailExt;
        private System.Windows.Forms.Button btnBrowseEmailExt;
        private System.Windows.Forms.TextBox txtEmailURL;
        private System.Windows.Forms.Label lblEmailWeb;
        private System.Windows.Forms.RadioButton radbtnEmailWeb;
        private System.Windows.Forms.Button btnMsgExt;
        private System.Windows.Forms.Label lblMsgExt;
        private System.Windows.Forms.RadioButton radbtnMsgExt;
        private System.Windows.Forms.RadioButton radbtnMsgDefault;
        private System.Windows.Forms.Button btnWebExt;
        private System.Windows.Forms.Label lblWebExt;
        private System.Windows.Forms.RadioButton radbtnWebExt;
        private System.Windows.Forms.RadioButton radbtnWebDefault;
        private System.Windows.Forms.OpenFileDialog dlgOpenFile;
        /// <summary>
        /// Shared source of translated captions and message box texts, assigned in the constructor
        /// after InitializeComponent.
        /// </summary>
        private LanguageHandler.LanguageHandler lngHandler;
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmStdApps));
            this.pnlTop = new FlexPanel();
            this.flexPnlTop = new FlexPanel();
            this.lblCaption2 = new System.Windows.Forms.Label();
            this.lblCaption1 = new System.Windows.Forms.Label();
            this.pctbxTop = new System.Windows.Forms.PictureBox();
            this.tabctrlApps = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tabpgEmail = new Crownwood.DotNetMagic.Controls.TabPage();
            this.txtEmailURL = new System.Windows.Forms.TextBox();
            this.lblEmailWeb = new System.Windows.Forms.Label();
            this.radbtnEmailWeb = new System.Windows.Forms.RadioButton();
            this.btnBrowseEmailExt = new System.Windows.Forms.Button();
            this.lblEmailExt = new System.Windows.Forms.Label();
            this.radbtnEmailExt = new System.Windows.Forms.RadioButton();
            this.radbtnEmailDefault = new System.Windows.Forms.RadioButton();
            this.tabpgMessaging = new Crownwood.DotNetMagic.Controls.TabPage();
            this.btnMsgExt = new System.Windows.Forms.Button();
            this.lblMsgExt = new System.Windows.Forms.Label();
            this.radbtnMsgExt = new System.Windows.Forms.RadioButton();
            this.radbtnMsgDefault = new System.Windows.Forms.RadioButton();
            this.tabpgWeb = new Crownwood.DotNetMagic.Controls.TabPage();
            this.btnWebExt = new System.Windows.Forms.Button();
            this.lblWebExt = new System.Windows.Forms.Label();
            this.radbtnWebExt = new System.Windows.Forms.RadioButton();
            this.radbtnWebDefault = new System.Windows.Forms.RadioButton();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnFinish = new System.Windows.Forms.Button();
            this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
            this.flexPnlTop.SuspendLayout();
            this.tabctrlApps.SuspendLayout();
            this.tabpgEmail.SuspendLayout();
            this.tabpgMessaging.SuspendLayout();
            this.tabpgWeb.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BorderColor = System.Drawing.SystemColors.Control;
            this.pnlTop.Controls.Add(this.flexPnlTop);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.DockPadding.All = 1;
            this.pnlTop.DrawImage = null;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.PanelShape = FlexPanelShape.Rectangle;
            this.pnlTop.Size = new System.Drawing.Size(475, 64);
            this.pnlTop.TabIndex = 0;
            // 
            // flexPnlTop
            // 
            this.flexPnlTop.BorderColor = System.Drawing.SystemColors.Control;
            this.flexPnlTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.lblCaption2,
																					 this.lblCaption1,
																					 this.pctbxTop});
            this.flexPnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.flexPnlTop.DrawImage = null;
            this.flexPnlTop.Location = new System.Drawing.Point(1, 1);
            this.flexPnlTop.Name = "flexPnlTop";
            this.flexPnlTop.PanelShape = FlexPanelShape.Rectangle;
            this.flexPnlTop.Size = new System.Drawing.Size(473, 64);
            this.flexPnlTop.TabIndex = 20;
            // 
            // lblCaption2
            // 
            this.lblCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCaption2.Location = new System.Drawing.Point(13, 24);
            this.lblCaption2.Name = "lblCaption2";
            this.lblCaption2.Size = new System.Drawing.Size(219, 32);
            this.lblCaption2.TabIndex = 27;
            this.lblCaption2.Text = GUIFuncLib.ActiveLang.getString(Common.Label_CfgApps2);
            // 
            // lblCaption1
            // 
            this.lblCaption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCaption1.Location = new System.Drawing.Point(8, 8);
            this.lblCaption1.Name = "lblCaption1";
            this.lblCaption1.Size = new System.Drawing.Size(203, 16);
            this.lblCaption1.TabIndex = 26;
            this.lblCaption1.Text = GUIFuncLib.ActiveLang.getString(Common.Label_CfgApps1);
            // 
            // pctbxTop
            // 
            this.pctbxTop.BackColor = System.Drawing.Color.Navy;
            this.pctbxTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pctbxTop.Image = ((System.Drawing.Image)(resources.GetObject("pctbxTop.Image")));
            this.pctbxTop.Location = new System.Drawing.Point(0, 0);
            this.pctbxTop.Name = "pctbxTop";
            this.pctbxTop.Size = new System.Drawing.Size(473, 64);
            this.pctbxTop.TabIndex = 28;
            this.pctbxTop.TabStop = false;
            // 
            // tabctrlApps
            // 
            this.tabctrlApps.BackColor = System.Drawing.Color.White;
            this.tabctrlApps.IDEPixelArea = false;
            this.tabctrlApps.Location = new System.Drawing.Point(8, 76);
            this.tabctrlApps.Name = "tabctrlApps";
            this.tabctrlApps.PositionTop = true;
            this.tabctrlApps.SelectedIndex = 0;
            this.tabctrlApps.Size = new System.Drawing.Size(456, 264);
            this.tabctrlApps.TabIndex = 16;
            this.tabctrlApps.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
																								this.tabpgEmail,
																								this.tabpgMessaging,
																								this.tabpgWeb});
            // 
            // tabpgEmail
            // 
            this.tabpgEmail.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.txtEmailURL,
																					 this.lblEmailWeb,
																					 this.radbtnEmailWeb,
																					 this.btnBrowseEmailExt,
																					 this.lblEmailExt,
																					 this.radbtnEmailExt,
																					 this.radbtnEmailDefault});
            this.tabpgEmail.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabpgEmail.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabpgEmail.InactiveTextColor = System.Drawing.Color.Empty;
            this.tabpgEmail.Location = new System.Drawing.Point(0, 25);
            this.tabpgEmail.Name = "tabpgEmail";
            this.tabpgEmail.SelectBackColor = System.Drawing.Color.Empty;
            this.tabpgEmail.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabpgEmail.SelectTextColor = System.Drawing.Color.Empty;
            this.tabpgEmail.Size = new System.Drawing.Size(456, 239);
            this.tabpgEmail.TabIndex = 3;
            this.tabpgEmail.Title = "Email";
            this.tabpgEmail.ToolTip = "Email";
            // 
            // txtEmailURL
            // 
            this.txtEmailURL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEmailURL.Location = new System.Drawing.Point(136, 168);
            this.txtEmailURL.MaxLength = 255;
            this.txtEmailURL.Name = "txtEmailURL";
            this.txtEmailURL.Size = new System.Drawing.Size(240, 21);
            this.txtEmailURL.TabIndex = 22;
            this.txtEmailURL.Text = "http://";
            // 
            // lblEmailWeb
            // 
            this.lblEmailWeb.Location = new System.Drawing.Point(56, 168);
            this.lblEmailWeb.Name = "lblEmailWeb";
            this.lblEmailWeb.Size = new System.Drawing.Size(80, 24);
            this.lblEmailWeb.TabIndex = 21;
            this.lblEmailWeb.Text = GUIFuncLib.ActiveLang.getString(Common.Label_EmailURL);
            // 
            // radbtnEmailWeb
            // 
            this.radbtnEmailWeb.Location = new System.Drawing.Point(40, 136);
            this.radbtnEmailWeb.Name = "radbtnEmailWeb";
            this.radbtnEmailWeb.Size = new System.Drawing.Size(336, 24);
            this.radbtnEmailWeb.TabIndex = 20;
            this.radbtnEmailWeb.Text = GUIFuncLib.ActiveLang.getString(Common.Label_WebEmail);
            this.radbtnEmailWeb.CheckedChanged += new System.EventHandler(this.radbtnEmailWeb_CheckedChanged);
            // 
            // btnBrowseEmailExt
            // 
            this.btnBrowseEmailExt.BackColor = System.Drawing.SystemColors.Control;
            this.btnBrowseEmailExt.Enabled = false;
            this.btnBrowseEmailExt.Location = new System.Drawing.Point(312, 96);
            this.btnBrowseEmailExt.Name = "btnBrowseEmailExt";
            this.btnBrowseEmailExt.Size = new System.Drawing.Size(72, 24);
            this.btnBrowseEmailExt.TabIndex = 19;
            this.btnBrowseEmailExt.Text = GUIFuncLib.ActiveLang.getString(Common.Browse) + "...";
            this.btnBrowseEmailExt.Click += new System.EventHandler(this.btnBrowseEmailExt_Click);
            // 
            // lblEmailExt
            // 
            this.lblEmailExt.Location = new System.Drawing.Point(56, 96);
            this.lblEmailExt.Name = "lblEmailExt";
            this.lblEmailExt.Size = new System.Drawing.Size(256, 24);
            this.lblEmailExt.TabIndex = 2;
            this.lblEmailExt.Text = GUIFuncLib.ActiveLang.getString(Common.Label_BrowseWeb);
            // 
            // radbtnEmailExt
            // 
            this.radbtnEmailExt.Location = new System.Drawing.Point(40, 64);
            this.radbtnEmailExt.Name = "radbtnEmailExt";
            this.radbtnEmailExt.Size = new System.Drawing.Size(336, 24);
            this.radbtnEmailExt.TabIndex = 1;
            this.radbtnEmailExt.Text = GUIFuncLib.ActiveLang.getString(Common.Label_UseOtherEmail);
            this.radbtnEmailExt.CheckedChanged += new System.EventHandler(this.radbtnEmailExt_CheckedChanged);
            // 
            // radbtnEmailDefault
            // 
            this.radbtnEmailDefault.Checked = true;
            this.radbtnEmailDefault.Location = new System.Drawing.Point(40, 24);
            this.radbtnEmailDefault.Name = "radbtnEmailDefault";
            this.radbtnEmailDefault.Size = new System.Drawing.Size(336, 24);
            this.radbtnEmailDefault.TabIndex = 0;
            this.radbtnEmailDefault.TabStop = true;
            this.radbtnEmailDefault.Text = GUIFuncLib.ActiveLang.getString(Common.Label_UseDefEmail);
            this.radbtnEmailDefault.CheckedChanged += new System.EventHandler(this.radbtnEmailDefault_CheckedChanged);
            // 
            // tabpgMessaging
            // 
            this.tabpgMessaging.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.btnMsgExt,
																						 this.lblMsgExt,
																						 this.radbtnMsgExt,
																						 this.radbtnMsgDefault});
            this.tabpgMessaging.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabpgMessaging.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabpgMessaging.InactiveTextColor = System.Drawing.Color.Empty;
            this.tabpgMessaging.Location = new System.Drawing.Point(0, 25);
            this.tabpgMessaging.Name = "tabpgMessaging";
            this.tabpgMessaging.SelectBackColor = System.Drawing.Color.Empty;
            this.tabpgMessaging.Selected = false;
            this.tabpgMessaging.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabpgMessaging.SelectTextColor = System.Drawing.Color.Empty;
            this.tabpgMessaging.Size = new System.Drawing.Size(456, 239);
            this.tabpgMessaging.TabIndex = 4;
            this.tabpgMessaging.Title = "Messaging";
            this.tabpgMessaging.ToolTip = "Messaging";
            // 
            // btnMsgExt
            // 
            this.btnMsgExt.BackColor = System.Drawing.SystemColors.Control;
            this.btnMsgExt.Enabled = false;
            this.btnMsgExt.Location = new System.Drawing.Point(312, 96);
            this.btnMsgExt.Name = "btnMsgExt";
            this.btnMsgExt.Size = new System.Drawing.Size(72, 24);
            this.btnMsgExt.TabIndex = 26;
            this.btnMsgExt.Text = GUIFuncLib.ActiveLang.getString(Common.Browse) + "...";
            this.btnMsgExt.Click += new System.EventHandler(this.btnMsgExt_Click);
            // 
            // lblMsgExt
            // 
            this.lblMsgExt.Location = new System.Drawing.Point(56, 96);
            this.lblMsgExt.Name = "lblMsgExt";
            this.lblMsgExt.Size = new System.Drawing.Size(256, 24);
            this.lblMsgExt.TabIndex = 25;
            this.lblMsgExt.Text = GUIFuncLib.ActiveLang.getString(Common.Label_BrowseWeb);
            // 
            // radbtnMsgExt
            // 
            this.radbtnMsgExt.Location = new System.Drawing.Point(40, 64);
            this.radbtnMsgExt.Name = "radbtnMsgExt";
            this.radbtnMsgExt.Size = new System.Drawing.Size(336, 24);
            this.radbtnMsgExt.TabIndex = 24;
            this.radbtnMsgExt.Text = GUIFuncLib.ActiveLang.getString(Common.Label_UseOtherMsg);
            this.radbtnMsgExt.CheckedChanged += new System.EventHandler(this.radbtnMsgExt_CheckedChanged);
            // 
            // radbtnMsgDefault
            // 
            this.radbtnMsgDefault.Checked = true;
            this.radbtnMsgDefault.Location = new System.Drawing.Point(40, 24);
            this.radbtnMsgDefault.Name = "radbtnMsgDefault";
            this.radbtnMsgDefault.Size = new System.Drawing.Size(336, 24);
            this.radbtnMsgDefault.TabIndex = 23;
            this.radbtnMsgDefault.TabStop = true;
            this.radbtnMsgDefault.Text = GUIFuncLib.ActiveLang.getString(Common.Label_UseDefMsg);
            this.radbtnMsgDefault.CheckedChanged += new System.EventHandler(this.radbtnMsgDefault_CheckedChanged);
            // 
            // tabpgWeb
            // 
            this.tabpgWeb.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.btnWebExt,
																				   this.lblWebExt,
																				   this.radbtnWebExt,
																				   this.radbtnWebDefault});
            this.tabpgWeb.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabpgWeb.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabpgWeb.InactiveTextColor = System.Drawing.Color.Empty;
            this.tabpgWeb.Location = new System.Drawing.Point(0, 25);
            this.tabpgWeb.Name = "tabpgWeb";
            this.tabpgWeb.SelectBackColor = System.Drawing.Color.Empty;
            this.tabpgWeb.Selected = false;
            this.tabpgWeb.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabpgWeb.SelectTextColor = System.Drawing.Color.Empty;
            this.tabpgWeb.Size = new System.Drawing.Size(456, 239);
            this.tabpgWeb.TabIndex = 5;
            this.tabpgWeb.Title = "Web";
            this.tabpgWeb.ToolTip = "Web";
            // 
            // btnWebExt
            // 
            this.btnWebExt.BackColor = System.Drawing.SystemColors.Control;
            this.btnWebExt.Enabled = false;
            this.btnWebExt.Location = new System.Drawing.Point(312, 96);
            this.btnWebExt.Name = "btnWebExt";
            this.btnWebExt.Size = new System.Drawing.Size(72, 24);
            this.btnWebExt.TabIndex = 26;
            this.btnWebExt.Text = GUIFuncLib.ActiveLang.getString(Common.Browse) + "...";
            this.btnWebExt.Click += new System.EventHandler(this.btnWebExt_Click);
            // 
            // lblWebExt
            // 
            this.lblWebExt.Location = new System.Drawing.Point(56, 96);
            this.lblWebExt.Name = "lblWebExt";
            this.lblWebExt.Size = new System.Drawing.Size(256, 24);
            this.lblWebExt.TabIndex = 25;
            this.lblWebExt.Text = GUIFuncLib.ActiveLang.getString(Common.Label_BrowseWeb);
            // 
            // radbtnWebExt
            // 
            this.radbtnWebExt.Location = new System.Drawing.Point(40, 64);
            this.radbtnWebExt.Name = "radbtnWebExt";
            this.radbtnWebExt.Size = new System.Drawing.Size(336, 24);
            this.radbtnWebExt.TabIndex = 24;
            this.radbtnWebExt.Text = GUIFuncLib.ActiveLang.getString(Common.Label_UseOtherWeb);
            this.radbtnWebExt.CheckedChanged += new System.EventHandler(this.radbtnWebExt_CheckedChanged);
            // 
            // radbtnWebDefault
            // 
            this.radbtnWebDefault.Checked = true;
            this.radbtnWebDefault.Location = new System.Drawing.Point(40, 24);
            this.radbtnWebDefault.Name = "radbtnWebDefault";
            this.radbtnWebDefault.Size = new System.Drawing.Size(336, 24);
            this.radbtnWebDefault.TabIndex = 23;
            this.radbtnWebDefault.TabStop = true;
            this.radbtnWebDefault.Text = GUIFuncLib.ActiveLang.getString(Common.Label_UseDefWeb);
            this.radbtnWebDefault.CheckedChanged += new System.EventHandler(this.radbtnWebDefault_CheckedChanged);
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btnHelp,
																					this.btnBack,
																					this.btnCancel,
																					this.btnFinish});
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 381);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(475, 64);
            this.pnlBottom.TabIndex = 17;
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
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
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
            // btnFinish
            // 
            this.btnFinish.BackColor = System.Drawing.SystemColors.Control;
            this.btnFinish.Location = new System.Drawing.Point(304, 32);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(72, 24);
            this.btnFinish.TabIndex = 16;
            this.btnFinish.Text = GUIFuncLib.ActiveLang.getString(Common.Next);
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // dlgOpenFile
            // 
            this.dlgOpenFile.DefaultExt = "exe";
            // 
            // FrmStdApps
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(475, 445);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlBottom,
																		  this.tabctrlApps,
																		  this.pnlTop});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmStdApps";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = GUIFuncLib.ActiveLang.getString(Common.FormTitle_CyreZoConfigurationAssistant);
            this.flexPnlTop.ResumeLayout(false);
            this.tabctrlApps.ResumeLayout(false);
            this.tabpgEmail.ResumeLayout(false);
            this.tabpgMessaging.ResumeLayout(false);
            this.tabpgWeb.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region "Methods/Functions"
        /// <summary>
        /// Validates the choices, then records them, returning true only when every check passes
        /// and no exception is thrown during the writes. The checks run in a fixed order: email URL
        /// empty, email URL invalid, email program missing, messaging program missing, web program
        /// missing. The first failure brings its tab to the front, focuses the control to fix,
        /// shows an error and returns false, so the user sees one problem at a time.
        /// </summary>
        private bool saveData()
        {
            StdAppsHandler std;
            bool retVal = false;
            try
            {
                // Because of Trim, a URL of only spaces counts as empty.
                if (radbtnEmailWeb.Checked && txtEmailURL.Text.Trim().Length == 0)
                {
                    tabctrlApps.SelectedTab = tabpgEmail;
                    txtEmailURL.Focus();
                    MessageBox.Show(lngHandler.getString(CfgAstt.PlzURLWeb), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (radbtnEmailWeb.Checked && txtEmailURL.Text.Trim().Length > 0 && !isValidURL(txtEmailURL.Text))
                {
                    tabctrlApps.SelectedTab = tabpgEmail;
                    txtEmailURL.Focus();
                    MessageBox.Show(lngHandler.getString(CfgAstt.PlzValidUrlWeb), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // A null Tag means no file was ever chosen through Browse. A path chosen earlier
                // stays in Tag even after the user switches to another option and back.
                if (radbtnEmailExt.Checked && lblEmailExt.Tag == null)
                {
                    tabctrlApps.SelectedTab = tabpgEmail;
                    btnBrowseEmailExt.Focus();
                    MessageBox.Show(lngHandler.getString(CfgAstt.PlzExtEmail), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (radbtnMsgExt.Checked && lblMsgExt.Tag == null)
                {
                    tabctrlApps.SelectedTab = tabpgMessaging;
                    btnMsgExt.Focus();
                    MessageBox.Show(lngHandler.getString(CfgAstt.PlzExtMsg), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (radbtnWebExt.Checked && lblWebExt.Tag == null)
                {
                    tabctrlApps.SelectedTab = tabpgWeb;
                    btnWebExt.Focus();
                    MessageBox.Show(lngHandler.getString(CfgAstt.PlzExtWebClient), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Set before the writes so the catch below can turn any exception from them into
                // false. Writes made before such an exception are not undone.
                retVal = true;

                // Each category gets at most one SetApplication call, because its radio buttons
                // share one tab page and only one of them can be checked.
                std = StdAppsHandler.Instance;

                // The default lookups return an empty string when the registry has no usable
                // entry, and that empty string is stored as it is.
                if (radbtnEmailDefault.Checked)
                    std.SetApplication(ExternalApplications.MailClient, GetDefaultMailClient());
                // Tag is non-null here, because the matching check above would otherwise have
                // returned early.
                if (radbtnEmailExt.Checked)
                    std.SetApplication(ExternalApplications.MailClient, lblEmailExt.Tag.ToString());
                if (radbtnEmailWeb.Checked)
                    std.SetApplication(ExternalApplications.MailClient, txtEmailURL.Text);

                // Messaging has no web option, so only these two branches apply to it.
                if (radbtnMsgDefault.Checked)
                    std.SetApplication(ExternalApplications.MessagingClient, GetDefaultMessenger());
                if (radbtnMsgExt.Checked)
                    std.SetApplication(ExternalApplications.MessagingClient, lblMsgExt.Tag.ToString());

                if (radbtnWebDefault.Checked)
                    std.SetApplication(ExternalApplications.WebClient, GetDefaultBrowser());
                if (radbtnWebExt.Checked)
                    std.SetApplication(ExternalApplications.WebClient, lblWebExt.Tag.ToString());

            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Only the Browse button follows the option; the path label and the URL text box stay
        /// enabled whatever is checked.
        /// </summary>
        private void enableDisableEmailControls()
        {
            btnBrowseEmailExt.Enabled = radbtnEmailExt.Checked;
        }
        private void enableDisableMsgControls()
        {
            btnMsgExt.Enabled = radbtnMsgExt.Checked;
        }
        private void enableDisableWebControls()
        {
            btnWebExt.Enabled = radbtnWebExt.Checked;
        }

        /// <summary>
        /// All three email buttons call the same routine. Checking one unchecks another, so it runs
        /// twice per click and ends in the same state.
        /// </summary>
        private void radbtnEmailDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableEmailControls();
        }

        private void radbtnEmailExt_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableEmailControls();
        }

        private void radbtnEmailWeb_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableEmailControls();
        }
        /// <summary>
        /// The start folder and the exe filter are set only when the ProgramFiles variable names an
        /// existing folder; otherwise the dialog keeps its current settings. Cancelling the dialog
        /// leaves any earlier choice untouched.
        /// </summary>
        private void btnBrowseEmailExt_Click(object sender, System.EventArgs e)
        {
            DialogResult result;
            string programFilesPath = System.Environment.GetEnvironmentVariable("ProgramFiles");
            if (Directory.Exists(programFilesPath))
            {
                dlgOpenFile.InitialDirectory = programFilesPath;
                dlgOpenFile.Filter = "Executable|*.exe";
            }
            result = dlgOpenFile.ShowDialog(this);
            // The chained assignment shows the path in the label and stores the same string in
            // Tag, which saveData reads.
            if (result == DialogResult.OK)
                lblEmailExt.Tag = lblEmailExt.Text = dlgOpenFile.FileName;
        }
        private void radbtnMsgDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableMsgControls();
        }

        private void radbtnMsgExt_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableMsgControls();
        }
        /// <summary>
        /// Same flow as the email Browse handler, but it writes to the messaging label and its Tag.
        /// </summary>
        private void btnMsgExt_Click(object sender, System.EventArgs e)
        {
            DialogResult result;
            string programFilesPath = System.Environment.GetEnvironmentVariable("ProgramFiles");
            if (Directory.Exists(programFilesPath))
            {
                dlgOpenFile.InitialDirectory = programFilesPath;
                dlgOpenFile.Filter = "Executable|*.exe";
            }
            result = dlgOpenFile.ShowDialog(this);
            if (result == DialogResult.OK)
                lblMsgExt.Tag = lblMsgExt.Text = dlgOpenFile.FileName;
        }
        private void radbtnWebDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableWebControls();
        }

        private void radbtnWebExt_CheckedChanged(object sender, System.EventArgs e)
        {
            enableDisableWebControls();
        }
        /// <summary>
        /// Same flow as the email Browse handler, but it writes to the web label and its Tag.
        /// </summary>
        private void btnWebExt_Click(object sender, System.EventArgs e)
        {
            DialogResult result;
            string programFilesPath = System.Environment.GetEnvironmentVariable("ProgramFiles");
            if (Directory.Exists(programFilesPath))
            {
                dlgOpenFile.InitialDirectory = programFilesPath;
                dlgOpenFile.Filter = "Executable|*.exe";
            }
            result = dlgOpenFile.ShowDialog(this);
            if (result == DialogResult.OK)
                lblWebExt.Tag = lblWebExt.Text = dlgOpenFile.FileName;
        }

        /// <summary>
        /// Nothing is saved when going back; the profiles form is shown before this one is hidden.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            GUIContext.ShowForm("FrmProfiles");
            GUIContext.HideForm("FrmStdApps");
        }

        /// <summary>
        /// The button is disabled while saveData runs, so clicks during its message boxes are
        /// ignored. It is re-enabled on both paths, so it works again if this form is shown later.
        /// </summary>
        private void btnFinish_Click(object sender, System.EventArgs e)
        {
            btnFinish.Enabled = false;
            if (saveData())
            {
                // The next form is shown before this one is hidden.
                GUIContext.ShowForm("FrmDialAcnt");
                this.btnFinish.Enabled = true;
                GUIContext.HideForm("FrmStdApps");
            }
            else
                this.btnFinish.Enabled = true;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            GUIContext.CancelInstallation();
        }
        private void btnHelp_Click(object sender, System.EventArgs e)
        {

        }

        private void FrmStdApps_Closing(object sender, FormClosingEventArgs e)
        {
            // A user's close is cancelled, so the window can never be closed from its title bar or
            // by Alt+F4; leaving this step goes only through Back, Next or Cancel. Windows
            // shutdown and application exit still close it.
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
        }

        /// <summary>
        /// Reads the default value of HKLM\SOFTWARE\Clients\Mail, which names a mail client, then
        /// reads that client's shell\open\command value and keeps the quoted path. It returns ""
        /// when either key is missing or when the Mail key has no default value, because ToString
        /// on the null GetValue result throws and the catch returns the still-empty sRetVal.
        /// </summary>
        private string GetDefaultMailClient()
        {
            //We will default to an empty return string
            string sRetVal = "";
            RegistryKey subKeyClasses = null, subKeyShell = null;
            try
            {
                RegistryKey mainKeyClasses = Registry.LocalMachine;
                if (mainKeyClasses == null) return (sRetVal);
                subKeyClasses = mainKeyClasses.OpenSubKey("SOFTWARE\\Clients\\Mail", false);
                if (subKeyClasses == null)
                {
                    mainKeyClasses.Close();
                    return (sRetVal);
                }
                // The name read is joined into a path below Clients\Mail. Example: a default value
                // of MyMail opens MyMail\shell\open\command under that key.
                subKeyShell = subKeyClasses.OpenSubKey(subKeyClasses.GetValue("").ToString() + "\\shell\\open\\command");
                if (subKeyShell == null)
                {
                    subKeyClasses.Close();
                    mainKeyClasses.Close();
                    return (sRetVal);
                }
                sRetVal = subKeyShell.GetValue("").ToString();
                // The registry command is expected to start with a quoted path; this keeps the
                // text between the first character and the next double quote. Example:
                // "C:\Mail\mail.exe" "%1" gives C:\Mail\mail.exe. If the value has no quote,
                // IndexOf returns -1, Substring throws, and the catch returns whatever sRetVal
                // holds at that point, which is the whole unparsed command rather than an empty
                // string.
                sRetVal = sRetVal.Substring(1, sRetVal.IndexOf('"', 1) - 1);
                subKeyShell.Close();
                subKeyClasses.Close();
                mainKeyClasses.Close();
                return (sRetVal);

            }
            catch
            {
                // The subkeys opened before the failure are closed here.
                if (subKeyShell != null) subKeyShell.Close();
                if (subKeyClasses != null) subKeyClasses.Close();
                return (sRetVal);
            }
        }
        /// <summary>
        /// Uses the same pattern as the mail lookup but reads one key,
        /// HKCR\htmlfile\shell\open\command, whose value is the command registered to open HTML
        /// files.
        /// </summary>
        private string GetDefaultBrowser()
        {
            RegistryKey mainKeyClasses, subKeyShell = null;
            //We will default to an empty return string
            string sRetVal = "";
            try
            {
                mainKeyClasses = Registry.ClassesRoot;
                if (mainKeyClasses == null) return (sRetVal);

                subKeyShell = mainKeyClasses.OpenSubKey("htmlfile\\shell\\open\\command", false);
                if (subKeyShell == null)
                {
                    mainKeyClasses.Close();
                    return (sRetVal);
                }
                sRetVal = subKeyShell.GetValue("").ToString();
                // Uses the same quote trimming as GetDefaultMailClient, so an unquoted command
                // comes back whole through the catch.
                sRetVal = sRetVal.Substring(1, sRetVal.IndexOf('"', 1) - 1);
                subKeyShell.Close();
                mainKeyClasses.Close();
                return (sRetVal);

            }
            catch
            {
                if (subKeyShell != null) subKeyShell.Close();
                return (sRetVal);
            }
        }
        /// <summary>
        /// Reads the App Paths entry for one fixed executable name under HKLM and returns its
        /// default value as a plain path, with no quote trimming. A missing key gives "", and a
        /// missing default value throws inside ToString, so the catch also returns "".
        /// </summary>
        private string GetDefaultMessenger()
        {
            //We will default to an empty return string
            string sRetVal = "";
            RegistryKey subKeyClasses = null;
            try
            {
                RegistryKey mainKeyClasses = Registry.LocalMachine;
                if (mainKeyClasses == null) return (sRetVal);
                subKeyClasses = mainKeyClasses.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\MSNMSGR.EXE", false);
                if (subKeyClasses == null)
                {
                    mainKeyClasses.Close();
                    return (sRetVal);
                }
                sRetVal = subKeyClasses.GetValue("").ToString();
                subKeyClasses.Close();
                mainKeyClasses.Close();
                return (sRetVal);

            }
            catch
            {
                if (subKeyClasses != null) subKeyClasses.Close();
                return (sRetVal);
            }
        }

        private bool isValidURL(string URL)
        {
            if (!URL.EndsWith("/"))
                URL = URL + "/";
            Regex URLPattern = new Regex(@"^(?<proto>\w+)://[^/]+?(?<port>:\d+)?/", RegexOptions.IgnoreCase);
            Match theMatch = URLPattern.Match(URL);
            if (theMatch.Success)
                return true;
            else
                return false;
        }
        #endregion
    }
}
