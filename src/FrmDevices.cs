/*
 * A configuration wizard step lists the installed network adapters and PC card modems in a tree,
 * and lets the user pick a GPRS device from a drop-down. Load asks DriverHandler for the installed
 * devices, builds the tree and collects their names in objInstalledDevice. It then passes those
 * names to GetSupportedGPRSDevice, which fills the combo box and objSelectDriver. Next turns
 * objSelectDriver and the chosen item into GUIContext.SelectedDevices, then shows FrmProfiles or
 * FrmDriverInstall and hides this form. Load must run before Next, because both the combo items
 * and objSelectDriver are set there.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using CommonInterfaces;
using GUIFuncLib;
using System.Net.NetworkInformation;

using Microsoft.Win32;
using ZMCfgLib;

namespace CyreZo
{
    /// <summary>
    /// Summary description for FrmDevices.
    /// </summary>
    public class FrmDevices : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the names of every adapter and then every PC card modem found during Load, in that
        /// order; it is handed to GetSupportedGPRSDevice.
        /// </summary>
        private System.Collections.ArrayList objInstalledDevice = new System.Collections.ArrayList();
        /// <summary>
        /// Null until Load creates it and GetSupportedGPRSDevice fills it; Next copies its entries
        /// except those whose trimmed text is "7" or "3".
        /// </summary>
        public System.Collections.ArrayList objSelectDriver;
        private System.Windows.Forms.TreeView tvInsDvs;
        private FlexPanel pnlTop;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Label lblTopCaption;
        private System.Windows.Forms.Label lblCaption2;
        private System.Windows.Forms.Label lblCaption1;
        private System.Windows.Forms.PictureBox pctbxTop;
        private System.Windows.Forms.Label lblTopCaption2;
        private System.Windows.Forms.ComboBox cmbGPRSDevice;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The captions set below overwrite the texts that InitializeComponent assigns through
        /// ActiveLang, so the LanguageHandler strings are what the user sees.
        /// </summary>
        public FrmDevices()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(FrmDevices_Closing);
            LanguageHandler.LanguageHandler handler = LanguageHandler.LanguageHandler.Instance;
            //For Company Name
            this.Text = GUIContext.companyName + handler.getString(CfgAstt.CfgAsttTitle);
            this.btnBack.Text = handler.getString(Common.Back);
            this.btnCancel.Text = handler.getString(Common.Cancel);
            this.btnHelp.Text = handler.getString(Common.Help);
            this.btnNext.Text = handler.getString(Common.Next);
            this.lblCaption1.Text = handler.getString(CfgAstt.SelDevCap1);
            this.lblCaption2.Text = handler.getString(CfgAstt.SelDevCap2);
            this.lblTopCaption.Text = handler.getString(CfgAstt.SelDevCap3);
            // The company name is placed between two localized halves of the sentence.
            this.lblTopCaption2.Text = handler.getString(CfgAstt.SelDevCap5_1) + GUIContext.companyName + handler.getString(CfgAstt.SelDevCap5_2);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Owned components are released only on an explicit Dispose, not when called from a
            // finalizer.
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmDevices));
            this.lblTopCaption = new System.Windows.Forms.Label();
            this.lblTopCaption2 = new System.Windows.Forms.Label();
            this.tvInsDvs = new System.Windows.Forms.TreeView();
            this.pnlTop = new CyreZo.FlexPanel();
            this.lblCaption1 = new System.Windows.Forms.Label();
            this.lblCaption2 = new System.Windows.Forms.Label();
            this.pctbxTop = new System.Windows.Forms.PictureBox();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.cmbGPRSDevice = new System.Windows.Forms.ComboBox();
            this.pnlTop.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            //
            // lblTopCaption
            //
            this.lblTopCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTopCaption.Location = new System.Drawing.Point(16, 80);
            this.lblTopCaption.Name = "lblTopCaption";
            this.lblTopCaption.Size = new System.Drawing.Size(440, 48);
            this.lblTopCaption.TabIndex = 3;
            this.lblTopCaption.Text = ActiveLang.getString(Common.Label_ConfigAssistantDetectDevices);
            //
            // lblTopCaption2
            //
            this.lblTopCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTopCaption2.Location = new System.Drawing.Point(16, 248);
            this.lblTopCaption2.Name = "lblTopCaption2";
            this.lblTopCaption2.Size = new System.Drawing.Size(440, 40);
            this.lblTopCaption2.TabIndex = 6;
            this.lblTopCaption2.Text = ActiveLang.getString(Common.Label_SelectNewDataCard);
            //
            // tvInsDvs
            //
            this.tvInsDvs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvInsDvs.ImageIndex = -1;
            this.tvInsDvs.Location = new System.Drawing.Point(16, 128);
            this.tvInsDvs.Name = "tvInsDvs";
            this.tvInsDvs.SelectedImageIndex = -1;
            this.tvInsDvs.Size = new System.Drawing.Size(440, 104);
            this.tvInsDvs.TabIndex = 9;
            //
            // pnlTop
            //
            this.pnlTop.BorderColor = System.Drawing.SystemColors.Control;
            this.pnlTop.Controls.Add(this.lblCaption1);
            this.pnlTop.Controls.Add(this.lblCaption2);
            this.pnlTop.Controls.Add(this.pctbxTop);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.DockPadding.Bottom = 1;
            this.pnlTop.DockPadding.Left = 1;
            this.pnlTop.DockPadding.Right = 1;
            this.pnlTop.DockPadding.Top = 1;
            this.pnlTop.DrawImage = null;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.PanelShape = CyreZo.FlexPanelShape.Rectangle;
            this.pnlTop.Size = new System.Drawing.Size(475, 64);
            this.pnlTop.TabIndex = 20;
            //
            // lblCaption1
            //
            this.lblCaption1.BackColor = System.Drawing.Color.White;
            this.lblCaption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCaption1.Location = new System.Drawing.Point(8, 16);
            this.lblCaption1.Name = "lblCaption1";
            this.lblCaption1.Size = new System.Drawing.Size(176, 16);
            this.lblCaption1.TabIndex = 5;
            this.lblCaption1.Text = ActiveLang.getString(Common.Label_SelDevCap1);
            //
            // lblCaption2
            //
            this.lblCaption2.BackColor = System.Drawing.Color.White;
            this.lblCaption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCaption2.Location = new System.Drawing.Point(8, 32);
            this.lblCaption2.Name = "lblCaption2";
            this.lblCaption2.Size = new System.Drawing.Size(240, 24);
            this.lblCaption2.TabIndex = 6;
            this.lblCaption2.Text = ActiveLang.getString(Common.Label_SelDevCap2);
            //
            // pctbxTop
            //
            this.pctbxTop.BackColor = System.Drawing.Color.Navy;
            this.pctbxTop.Dock = System.Windows.Forms.DockStyle.Right;
            this.pctbxTop.Image = ((System.Drawing.Image)(resources.GetObject("pctbxTop.Image")));
            this.pctbxTop.Location = new System.Drawing.Point(1, 1);
            this.pctbxTop.Name = "pctbxTop";
            this.pctbxTop.Size = new System.Drawing.Size(473, 62);
            this.pctbxTop.TabIndex = 7;
            this.pctbxTop.TabStop = false;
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
            this.pnlBottom.TabIndex = 23;
            //
            // btnHelp
            //
            this.btnHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnHelp.Enabled = false;
            this.btnHelp.Location = new System.Drawing.Point(8, 32);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(72, 24);
            this.btnHelp.TabIndex = 19;
            this.btnHelp.Text = ActiveLang.getString(Common.Help);
            //
            // btnBack
            //
            this.btnBack.BackColor = System.Drawing.SystemColors.Control;
            this.btnBack.Location = new System.Drawing.Point(216, 32);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(72, 24);
            this.btnBack.TabIndex = 18;
            this.btnBack.Text = ActiveLang.getString(Common.Back);
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            //
            // btnCancel
            //
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Location = new System.Drawing.Point(392, 32);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = ActiveLang.getString(Common.Cancel);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnNext
            //
            this.btnNext.BackColor = System.Drawing.SystemColors.Control;
            this.btnNext.Location = new System.Drawing.Point(304, 32);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(72, 24);
            this.btnNext.TabIndex = 16;
            this.btnNext.Text = ActiveLang.getString(Common.Next);
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            //
            // cmbGPRSDevice
            //
            this.cmbGPRSDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGPRSDevice.Location = new System.Drawing.Point(16, 302);
            this.cmbGPRSDevice.Name = "cmbGPRSDevice";
            this.cmbGPRSDevice.Size = new System.Drawing.Size(440, 21);
            this.cmbGPRSDevice.TabIndex = 24;
            //
            // FrmDevices
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(475, 445);
            this.Controls.Add(this.cmbGPRSDevice);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.tvInsDvs);
            this.Controls.Add(this.lblTopCaption2);
            this.Controls.Add(this.lblTopCaption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmDevices";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = ActiveLang.getString(Common.FormTitle_CyreZoConfigurationAssistant);
            this.Load += new System.EventHandler(this.FrmDevices_Load);
            this.pnlTop.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

            }
        #endregion

        private void FrmDevices_Load(object sender, System.EventArgs e)
        {
            try
            {
                ArrayList objAdapterList = null;
                ArrayList objPCCardModemList = null;
                objSelectDriver = new ArrayList();

                objAdapterList = new ArrayList();
                objPCCardModemList = new ArrayList();

                // A category node is added to the tree only if it got children, so an empty
                // category never appears.
                TreeNode objTreeAdapters = new TreeNode();
                objTreeAdapters.Text = ActiveLang.getString(Common.NetworkAdapters);
                // Fills both lists in place, which is why they are created before this call.
                DriverHandler.Instance.GetInstalledDevices(objAdapterList, objPCCardModemList);
				//AdaptorList, PC card cdma modem List
                for (int count = 0; count < objAdapterList.Count; count++)
                {
                    // The cast expects NetworkAdapter items; any other type throws, and the catch
                    // below rethrows it.
                    NetworkAdapter objAdapter = (NetworkAdapter)objAdapterList[count];
                    TreeNode objTreeAdapter = new TreeNode();
                    objTreeAdapter.Text = objAdapter.Name;
                    objInstalledDevice.Add(objAdapter.Name);
                    objTreeAdapters.Nodes.Add(objTreeAdapter);
                }
                if (objAdapterList.Count > 0)
                {
                    // ZMCfgHandler is called only when at least one adapter was found.
                    ZMCfgHandler.Instance.AddLANEntry(objAdapterList);
                }

                if (objTreeAdapters.Nodes.Count > 0)
                    tvInsDvs.Nodes.Add(objTreeAdapters);

                //modems stuff
                TreeNode objTreeModems = new TreeNode();
                objTreeModems.Text = ActiveLang.getString(Common.Modems);

                for (int count = 0; count < objPCCardModemList.Count; count++)
                {
                    PCCardModem objPCModem = (PCCardModem)objPCCardModemList[count];
                    TreeNode objTreeModem = new TreeNode();
                    objTreeModem.Text = objPCModem.Name;
                    objInstalledDevice.Add(objPCModem.Name);
                    objTreeModems.Nodes.Add(objTreeModem);
                }
                if (objTreeModems.Nodes.Count > 0)
                    tvInsDvs.Nodes.Add(objTreeModems);
                tvInsDvs.ExpandAll();
                // Selects the adapters group if any adapter exists, otherwise the modems group;
                // with no devices nothing is selected.
                if (tvInsDvs.Nodes.Count > 0)
                    tvInsDvs.SelectedNode = tvInsDvs.Nodes[0];

                // This placeholder has an empty value and sits at index 0; Next treats an empty
                // value as no device chosen and does not add it.
                ListItem itm = new ListItem(LanguageHandler.LanguageHandler.Instance.getString(CfgAstt.SelPCCard), "", 0);
                cmbGPRSDevice.Items.Add(itm);
                DriverHandler.Instance.GetSupportedGPRSDevice(GUIContext.ApplicationPath,cmbGPRSDevice, objInstalledDevice, GUIContext.SupportDriver,objSelectDriver);                
                // The placeholder is preselected even when supported devices were added after it.
                cmbGPRSDevice.SelectedIndex = 0;
            }
            catch (Exception)
            {
                // Load failures propagate with their original stack, unlike Next, which only logs.
                throw;
            }
        }

        private void btnNext_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Cleared first so that returning here via Back and pressing Next again does not
                // pile up duplicates.
                GUIContext.SelectedDevices.Clear();
                // Load leaves index 0 selected, so an item is normally present to cast; a failure
                // here is logged by the catch below.
                string driverName = ((ListItem)cmbGPRSDevice.SelectedItem).m_strValue;
                if (objSelectDriver != null)
                {
                    for (int j = 0; j < objSelectDriver.Count; j++)
                    {
                        //Adding if its not mobile phone ,nor win95 driver
                        if ((objSelectDriver[j].ToString().Trim() != "7") && (objSelectDriver[j].ToString().Trim() != "3"))
                            GUIContext.SelectedDevices.Add(objSelectDriver[j].ToString());
                    }
                }
                if(driverName != "")
                    GUIContext.SelectedDevices.Add(driverName);

                // With IsDriverInstall set, routing compares the chosen value with
                // GetInstalledGPRSDevicebyMelsatia. For example, if the placeholder "" is chosen
                // and that call returns "X", FrmDriverInstall is shown.
                if (GUIContext.IsDriverInstall)
                {
                    if (driverName == DriverHandler.Instance.GetInstalledGPRSDevicebyMelsatia(GUIContext.SupportDriver))
                    {
                        GUIContext.ShowForm("FrmProfiles");
                    }
                    else
                    {
                        GUIContext.ShowForm("FrmDriverInstall");
                    }
                }
                else
                {
                    // Without that flag, any collected entry (filtered driver or chosen device)
                    // leads to driver installation; none leads straight to profiles.
                    if (GUIContext.SelectedDevices != null && GUIContext.SelectedDevices.Count > 0)
                    {//if some device selected.
                        GUIContext.ShowForm("FrmDriverInstall");
                    }
                    else
                    {//No device is selected
                        GUIContext.ShowForm("FrmProfiles");
                    }
                }

                                
                // Hidden only after the next form is shown, so an exception above leaves this form
                // visible.
                GUIContext.HideForm("FrmDevices");                
                
            }
            catch (Exception excp)
            {
                // Errors are logged rather than rethrown, keeping the wizard on this step.
                Logger.Instance.ConfigLogger.Log(excp, false);
            }

        }

        private void FrmDevices_Closing(object sender, FormClosingEventArgs e)
        {
            // A user's close is cancelled, so the window frame's close button never shuts this
            // form; leaving the step goes only through Next, Back or Cancel, which hide the form
            // or hand off to GUIContext. Windows shutdown and application exit still close it.
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
            return;
		}

        /// <summary>
        /// Returns to the welcome step; SelectedDevices is left as it is until Next clears it.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            GUIContext.ShowForm("FrmWelcome");
            GUIContext.HideForm("FrmDevices");
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Cancelling is delegated entirely to GUIContext; this form does not hide itself here.
            GUIContext.CancelInstallation();
        }

        
	}
}
