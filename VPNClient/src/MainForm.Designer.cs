namespace VPNClient
{
    partial class MainForm
    {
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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pnlMenu = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.btnUsage = new System.Windows.Forms.Button();
            this.btnOption = new System.Windows.Forms.Button();
            this.btnDeviceList = new System.Windows.Forms.Button();
            this.btnSignIn = new System.Windows.Forms.Button();
            this.lbStatus = new System.Windows.Forms.Label();
            this.lbStatusSignedIn = new System.Windows.Forms.Label();
            this.lbStatusL2L3BroadcastMulticast = new System.Windows.Forms.Label();
            this.lbStatusServiceMode = new System.Windows.Forms.Label();
            this.lbVirtualIP = new System.Windows.Forms.Label();
            this.lbStatusVirtualIP = new System.Windows.Forms.Label();
            this.lbStatusAvaTime = new System.Windows.Forms.Label();
            this.lbAvaTime = new System.Windows.Forms.Label();
            this.tabCtrl = new System.Windows.Forms.TabControl();
            this.tabSignIn = new System.Windows.Forms.TabPage();
            this.tabSignIn1 = new VPNClient.TabSignIn();
            this.tabDeviceList = new System.Windows.Forms.TabPage();
            this.tabDeviceList1 = new VPNClient.TabDeviceList();
            this.tabOption = new System.Windows.Forms.TabPage();
            this.tabOption1 = new VPNClient.TabOption();
            this.tabHelp = new System.Windows.Forms.TabPage();
            this.tabHelp1 = new VPNClient.TabHelp();
            this.tabUsage = new System.Windows.Forms.TabPage();
            this.tabUsage1 = new VPNClient.TabUsage();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.tabLog1 = new VPNClient.TabLog();
            this.tabLanguage = new System.Windows.Forms.TabPage();
            this.tabLanguage1 = new VPNClient.TabLanguage();
            this.menuAbout = new System.Windows.Forms.ContextMenuStrip();
            this.aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlMenu.SuspendLayout();
            this.tabCtrl.SuspendLayout();
            this.tabSignIn.SuspendLayout();
            this.tabDeviceList.SuspendLayout();
            this.tabOption.SuspendLayout();
            this.tabHelp.SuspendLayout();
            this.tabUsage.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.tabLanguage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMenu
            // 
            this.pnlMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlMenu.Controls.Add(this.label1);
            this.pnlMenu.Controls.Add(this.btnUsage);
            this.pnlMenu.Controls.Add(this.btnOption);
            this.pnlMenu.Controls.Add(this.btnDeviceList);
            this.pnlMenu.Controls.Add(this.btnSignIn);
            this.pnlMenu.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlMenu.Location = new System.Drawing.Point(18, 4);
            this.pnlMenu.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pnlMenu.Name = "pnlMenu";
            this.pnlMenu.Size = new System.Drawing.Size(764, 39);
            this.pnlMenu.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Gray;
            this.label1.Location = new System.Drawing.Point(3, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(760, 2);
            this.label1.TabIndex = 8;
            this.label1.Text = "label1";
            // 
            // btnUsage
            // 
            this.btnUsage.BackColor = System.Drawing.Color.LightGray;
            this.btnUsage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUsage.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUsage.ForeColor = System.Drawing.Color.White;
            this.btnUsage.Location = new System.Drawing.Point(417, 3);
            this.btnUsage.Name = "btnUsage";
            this.btnUsage.Size = new System.Drawing.Size(75, 28);
            this.btnUsage.TabIndex = 7;
            this.btnUsage.Text = "Usage";
            this.btnUsage.UseVisualStyleBackColor = false;
            this.btnUsage.Visible = false;
            this.btnUsage.Click += new System.EventHandler(this.btnTabUsage_Click);
            // 
            // btnOption
            // 
            this.btnOption.BackColor = System.Drawing.Color.CadetBlue;
            this.btnOption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOption.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOption.ForeColor = System.Drawing.Color.White;
            this.btnOption.Location = new System.Drawing.Point(191, 3);
            this.btnOption.Name = "btnOption";
            this.btnOption.Size = new System.Drawing.Size(75, 28);
            this.btnOption.TabIndex = 7;
            this.btnOption.Text = "Option";
            this.btnOption.UseVisualStyleBackColor = false;
            this.btnOption.Visible = false;
            this.btnOption.Click += new System.EventHandler(this.btnTabOption_Click);
            // 
            // btnDeviceList
            // 
            this.btnDeviceList.BackColor = System.Drawing.Color.CadetBlue;
            this.btnDeviceList.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDeviceList.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeviceList.ForeColor = System.Drawing.Color.White;
            this.btnDeviceList.Location = new System.Drawing.Point(85, 3);
            this.btnDeviceList.Name = "btnDeviceList";
            this.btnDeviceList.Size = new System.Drawing.Size(100, 28);
            this.btnDeviceList.TabIndex = 7;
            this.btnDeviceList.Text = "Device List";
            this.btnDeviceList.UseVisualStyleBackColor = false;
            this.btnDeviceList.Click += new System.EventHandler(this.btnTabDeviceList_Click);
            // 
            // btnSignIn
            // 
            this.btnSignIn.BackColor = System.Drawing.Color.CadetBlue;
            this.btnSignIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSignIn.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSignIn.ForeColor = System.Drawing.Color.White;
            this.btnSignIn.Location = new System.Drawing.Point(4, 3);
            this.btnSignIn.Name = "btnSignIn";
            this.btnSignIn.Size = new System.Drawing.Size(75, 28);
            this.btnSignIn.TabIndex = 7;
            this.btnSignIn.Text = "Login";
            this.btnSignIn.UseVisualStyleBackColor = false;
            this.btnSignIn.Click += new System.EventHandler(this.btnTabSignIn_Click);
            // 
            // lbStatus
            // 
            this.lbStatus.AutoSize = true;
            this.lbStatus.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStatus.Location = new System.Drawing.Point(24, 503);
            this.lbStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(51, 16);
            this.lbStatus.TabIndex = 1;
            this.lbStatus.Text = "Status";
            // 
            // lbStatusSignedIn
            // 
            this.lbStatusSignedIn.BackColor = System.Drawing.SystemColors.Control;
            this.lbStatusSignedIn.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStatusSignedIn.ForeColor = System.Drawing.SystemColors.Control;
            this.lbStatusSignedIn.Location = new System.Drawing.Point(81, 499);
            this.lbStatusSignedIn.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbStatusSignedIn.Name = "lbStatusSignedIn";
            this.lbStatusSignedIn.Size = new System.Drawing.Size(90, 24);
            this.lbStatusSignedIn.TabIndex = 2;
            this.lbStatusSignedIn.Text = "Connected";
            this.lbStatusSignedIn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbStatusL2L3BroadcastMulticast
            // 
            this.lbStatusL2L3BroadcastMulticast.BackColor = System.Drawing.SystemColors.Control;
            this.lbStatusL2L3BroadcastMulticast.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStatusL2L3BroadcastMulticast.ForeColor = System.Drawing.SystemColors.Control;
            this.lbStatusL2L3BroadcastMulticast.Location = new System.Drawing.Point(182, 499);
            this.lbStatusL2L3BroadcastMulticast.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbStatusL2L3BroadcastMulticast.Name = "lbStatusL2L3BroadcastMulticast";
            this.lbStatusL2L3BroadcastMulticast.Size = new System.Drawing.Size(180, 24);
            this.lbStatusL2L3BroadcastMulticast.TabIndex = 2;
            this.lbStatusL2L3BroadcastMulticast.Text = "L2/L3 Broadcast Multicast";
            this.lbStatusL2L3BroadcastMulticast.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbStatusServiceMode
            // 
            this.lbStatusServiceMode.BackColor = System.Drawing.SystemColors.Control;
            this.lbStatusServiceMode.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStatusServiceMode.ForeColor = System.Drawing.SystemColors.Control;
            this.lbStatusServiceMode.Location = new System.Drawing.Point(373, 499);
            this.lbStatusServiceMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbStatusServiceMode.Name = "lbStatusServiceMode";
            this.lbStatusServiceMode.Size = new System.Drawing.Size(104, 24);
            this.lbStatusServiceMode.TabIndex = 4;
            this.lbStatusServiceMode.Text = "Startup Mode";
            this.lbStatusServiceMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbVirtualIP
            // 
            this.lbVirtualIP.AutoSize = true;
            this.lbVirtualIP.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbVirtualIP.Location = new System.Drawing.Point(530, 538);
            this.lbVirtualIP.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbVirtualIP.Name = "lbVirtualIP";
            this.lbVirtualIP.Size = new System.Drawing.Size(109, 16);
            this.lbVirtualIP.TabIndex = 5;
            this.lbVirtualIP.Text = "Client Virtual IP";
            // 
            // lbStatusVirtualIP
            // 
            this.lbStatusVirtualIP.BackColor = System.Drawing.Color.White;
            this.lbStatusVirtualIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbStatusVirtualIP.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStatusVirtualIP.ForeColor = System.Drawing.Color.Black;
            this.lbStatusVirtualIP.Location = new System.Drawing.Point(645, 533);
            this.lbStatusVirtualIP.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbStatusVirtualIP.Name = "lbStatusVirtualIP";
            this.lbStatusVirtualIP.Size = new System.Drawing.Size(121, 24);
            this.lbStatusVirtualIP.TabIndex = 6;
            this.lbStatusVirtualIP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbStatusAvaTime
            // 
            this.lbStatusAvaTime.BackColor = System.Drawing.Color.White;
            this.lbStatusAvaTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbStatusAvaTime.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStatusAvaTime.ForeColor = System.Drawing.Color.Black;
            this.lbStatusAvaTime.Location = new System.Drawing.Point(180, 533);
            this.lbStatusAvaTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbStatusAvaTime.Name = "lbStatusAvaTime";
            this.lbStatusAvaTime.Size = new System.Drawing.Size(185, 24);
            this.lbStatusAvaTime.TabIndex = 8;
            this.lbStatusAvaTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbAvaTime
            // 
            this.lbAvaTime.AutoSize = true;
            this.lbAvaTime.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbAvaTime.Location = new System.Drawing.Point(24, 538);
            this.lbAvaTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbAvaTime.Name = "lbAvaTime";
            this.lbAvaTime.Size = new System.Drawing.Size(152, 16);
            this.lbAvaTime.TabIndex = 7;
            this.lbAvaTime.Text = "Remain Service Period";
            // 
            // tabCtrl
            // 
            this.tabCtrl.Appearance = System.Windows.Forms.TabAppearance.Buttons;
            this.tabCtrl.Controls.Add(this.tabSignIn);
            this.tabCtrl.Controls.Add(this.tabDeviceList);
            this.tabCtrl.Controls.Add(this.tabOption);
            this.tabCtrl.Controls.Add(this.tabHelp);
            this.tabCtrl.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabCtrl.Location = new System.Drawing.Point(16, 19);
            this.tabCtrl.Margin = new System.Windows.Forms.Padding(4);
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.Size = new System.Drawing.Size(770, 476);
            this.tabCtrl.TabIndex = 1;
            // 
            // tabSignIn
            // 
            this.tabSignIn.BackColor = System.Drawing.SystemColors.Control;
            this.tabSignIn.Controls.Add(this.tabSignIn1);
            this.tabSignIn.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabSignIn.Location = new System.Drawing.Point(4, 28);
            this.tabSignIn.Margin = new System.Windows.Forms.Padding(4);
            this.tabSignIn.Name = "tabSignIn";
            this.tabSignIn.Padding = new System.Windows.Forms.Padding(4);
            this.tabSignIn.Size = new System.Drawing.Size(762, 444);
            this.tabSignIn.TabIndex = 0;
            this.tabSignIn.Text = "Sign In";
            // 
            // tabSignIn1
            // 
            this.tabSignIn1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabSignIn1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabSignIn1.Location = new System.Drawing.Point(0, 0);
            this.tabSignIn1.Margin = new System.Windows.Forms.Padding(4);
            this.tabSignIn1.Name = "tabSignIn1";
            this.tabSignIn1.Size = new System.Drawing.Size(760, 440);
            this.tabSignIn1.TabIndex = 0;
            // 
            // tabDeviceList
            // 
            this.tabDeviceList.AutoScroll = true;
            this.tabDeviceList.BackColor = System.Drawing.SystemColors.Control;
            this.tabDeviceList.Controls.Add(this.tabDeviceList1);
            this.tabDeviceList.Location = new System.Drawing.Point(4, 28);
            this.tabDeviceList.Margin = new System.Windows.Forms.Padding(4);
            this.tabDeviceList.Name = "tabDeviceList";
            this.tabDeviceList.Padding = new System.Windows.Forms.Padding(4);
            this.tabDeviceList.Size = new System.Drawing.Size(762, 444);
            this.tabDeviceList.TabIndex = 1;
            this.tabDeviceList.Text = "Device List";
            // 
            // tabDeviceList1
            // 
            this.tabDeviceList1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabDeviceList1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabDeviceList1.Location = new System.Drawing.Point(0, 0);
            this.tabDeviceList1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabDeviceList1.Name = "tabDeviceList1";
            this.tabDeviceList1.Size = new System.Drawing.Size(760, 440);
            this.tabDeviceList1.TabIndex = 0;
            // 
            // tabOption
            // 
            this.tabOption.BackColor = System.Drawing.SystemColors.Control;
            this.tabOption.Controls.Add(this.tabOption1);
            this.tabOption.Location = new System.Drawing.Point(4, 28);
            this.tabOption.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabOption.Name = "tabOption";
            this.tabOption.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabOption.Size = new System.Drawing.Size(762, 444);
            this.tabOption.TabIndex = 2;
            this.tabOption.Text = "Option";
            // 
            // tabOption1
            // 
            this.tabOption1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabOption1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabOption1.Location = new System.Drawing.Point(0, 0);
            this.tabOption1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabOption1.Name = "tabOption1";
            this.tabOption1.Size = new System.Drawing.Size(760, 440);
            this.tabOption1.TabIndex = 0;
            // 
            // tabHelp
            // 
            this.tabHelp.BackColor = System.Drawing.SystemColors.Control;
            this.tabHelp.Controls.Add(this.tabHelp1);
            this.tabHelp.Location = new System.Drawing.Point(4, 28);
            this.tabHelp.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabHelp.Name = "tabHelp";
            this.tabHelp.Size = new System.Drawing.Size(762, 444);
            this.tabHelp.TabIndex = 6;
            this.tabHelp.Text = "Help";
            // 
            // tabHelp1
            // 
            this.tabHelp1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabHelp1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabHelp1.Location = new System.Drawing.Point(0, 0);
            this.tabHelp1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabHelp1.Name = "tabHelp1";
            this.tabHelp1.Size = new System.Drawing.Size(760, 440);
            this.tabHelp1.TabIndex = 0;
            // 
            // tabUsage
            // 
            this.tabUsage.BackColor = System.Drawing.SystemColors.Control;
            this.tabUsage.Controls.Add(this.tabUsage1);
            this.tabUsage.Location = new System.Drawing.Point(4, 28);
            this.tabUsage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabUsage.Name = "tabUsage";
            this.tabUsage.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabUsage.Size = new System.Drawing.Size(762, 444);
            this.tabUsage.TabIndex = 4;
            this.tabUsage.Text = "Usage";
            // 
            // tabUsage1
            // 
            this.tabUsage1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabUsage1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabUsage1.Location = new System.Drawing.Point(0, 0);
            this.tabUsage1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabUsage1.Name = "tabUsage1";
            this.tabUsage1.Size = new System.Drawing.Size(760, 440);
            this.tabUsage1.TabIndex = 0;
            // 
            // tabLog
            // 
            this.tabLog.BackColor = System.Drawing.SystemColors.Control;
            this.tabLog.Controls.Add(this.tabLog1);
            this.tabLog.Location = new System.Drawing.Point(4, 28);
            this.tabLog.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabLog.Name = "tabLog";
            this.tabLog.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabLog.Size = new System.Drawing.Size(762, 444);
            this.tabLog.TabIndex = 5;
            this.tabLog.Text = "Log";
            // 
            // tabLog1
            // 
            this.tabLog1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabLog1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabLog1.Location = new System.Drawing.Point(0, 0);
            this.tabLog1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabLog1.Name = "tabLog1";
            this.tabLog1.Size = new System.Drawing.Size(760, 440);
            this.tabLog1.TabIndex = 0;
            // 
            // tabLanguage
            // 
            this.tabLanguage.BackColor = System.Drawing.SystemColors.Control;
            this.tabLanguage.Controls.Add(this.tabLanguage1);
            this.tabLanguage.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabLanguage.Location = new System.Drawing.Point(4, 28);
            this.tabLanguage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabLanguage.Name = "tabLanguage";
            this.tabLanguage.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabLanguage.Size = new System.Drawing.Size(762, 444);
            this.tabLanguage.TabIndex = 3;
            this.tabLanguage.Text = "Language";
            // 
            // tabLanguage1
            // 
            this.tabLanguage1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tabLanguage1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabLanguage1.Location = new System.Drawing.Point(0, 0);
            this.tabLanguage1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabLanguage1.Name = "tabLanguage1";
            this.tabLanguage1.Size = new System.Drawing.Size(760, 440);
            this.tabLanguage1.TabIndex = 0;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(796, 567);
            this.Controls.Add(this.lbStatusVirtualIP);
            this.Controls.Add(this.lbStatusServiceMode);
            this.Controls.Add(this.lbStatusSignedIn);
            this.Controls.Add(this.lbStatusL2L3BroadcastMulticast);
            this.Controls.Add(this.pnlMenu);
            this.Controls.Add(this.tabCtrl);
            this.Controls.Add(this.lbVirtualIP);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.lbStatusAvaTime);
            this.Controls.Add(this.lbAvaTime);
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Selmeria Remote Connect Client " + System.Configuration.ConfigurationManager.AppSettings["VERSION"] + System.Configuration.ConfigurationManager.AppSettings["VERSION_DESCRIPTION"] + "";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            // aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem, in the form's right-click menu
            this.aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem.Name = "aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem";
            this.aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem.Text = "About";
            this.aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem.Click += new System.EventHandler(this.aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem_Click);
            this.menuAbout.Items.Add(this.aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem);
            this.ContextMenuStrip = this.menuAbout;
            this.pnlMenu.ResumeLayout(false);
            this.tabCtrl.ResumeLayout(false);
            this.tabSignIn.ResumeLayout(false);
            this.tabDeviceList.ResumeLayout(false);
            this.tabOption.ResumeLayout(false);
            this.tabHelp.ResumeLayout(false);
            this.tabUsage.ResumeLayout(false);
            this.tabLog.ResumeLayout(false);
            this.tabLanguage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel pnlMenu;
        private System.Windows.Forms.TabControl tabCtrl;
        private System.Windows.Forms.TabPage tabSignIn;
        private System.Windows.Forms.TabPage tabOption;
        private System.Windows.Forms.TabPage tabLanguage;
        private System.Windows.Forms.TabPage tabUsage;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.TabPage tabHelp;
        private System.Windows.Forms.Label lbStatus;
        private System.Windows.Forms.Label lbStatusSignedIn;
        private System.Windows.Forms.Label lbStatusL2L3BroadcastMulticast;
        private System.Windows.Forms.Label lbStatusServiceMode;
        private System.Windows.Forms.Label lbVirtualIP;
        private System.Windows.Forms.Label lbStatusVirtualIP;
        private System.Windows.Forms.TabPage tabDeviceList;
        private System.Windows.Forms.Label lbStatusAvaTime;
        private System.Windows.Forms.Label lbAvaTime;
        private TabSignIn tabSignIn1;
        private TabDeviceList tabDeviceList1;
        private TabOption tabOption1;
        private TabUsage tabUsage1;
        private TabLog tabLog1;
        private TabLanguage tabLanguage1;
        private TabHelp tabHelp1;
        private System.Windows.Forms.Button btnSignIn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnDeviceList;
        private System.Windows.Forms.Button btnOption;
        private System.Windows.Forms.Button btnUsage;
        private System.Windows.Forms.ContextMenuStrip menuAbout;
        private System.Windows.Forms.ToolStripMenuItem aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem;
    }
}
