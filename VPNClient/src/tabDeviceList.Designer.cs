namespace VPNClient
{
    public partial class TabDeviceList : RoundTab
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabDeviceList));
            this.pnlDeviceList = new RoundPanel();
            this.treeListViewDevice = new BrightIdeasSoftware.TreeListView();
            this.olvName = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.olvType = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.olvAction = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.olvVIP = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.olvIP = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.btnRefresh = new System.Windows.Forms.Button();
            this.labelL2L3BroadMulticast = new System.Windows.Forms.Label();
            this.cbxL2L3BroadMulticast = new System.Windows.Forms.ComboBox();
            this.labelFilter = new System.Windows.Forms.Label();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.btnSnapshot = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.imageListAction = new System.Windows.Forms.ImageList(this.components);
            this.imageListType = new System.Windows.Forms.ImageList(this.components);
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDlg = new System.Windows.Forms.SaveFileDialog();
            this.pnlDeviceList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListViewDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlDeviceList
            // 
            this.pnlDeviceList.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlDeviceList.Controls.Add(this.treeListViewDevice);
            this.pnlDeviceList.Controls.Add(this.btnRefresh);
            this.pnlDeviceList.Controls.Add(this.labelL2L3BroadMulticast);
            this.pnlDeviceList.Controls.Add(this.cbxL2L3BroadMulticast);
            this.pnlDeviceList.Controls.Add(this.labelFilter);
            this.pnlDeviceList.Controls.Add(this.txtFilter);
            this.pnlDeviceList.Controls.Add(this.btnSnapshot);
            this.pnlDeviceList.Controls.Add(this.btnSave);
            this.pnlDeviceList.Controls.Add(this.btnLoad);
            this.pnlDeviceList.Location = new System.Drawing.Point(14, 14);
            this.pnlDeviceList.Name = "pnlDeviceList";
            this.pnlDeviceList.Size = new System.Drawing.Size(732, 412);
            this.pnlDeviceList.TabIndex = 5;
            // 
            // treeListViewDevice
            // 
            this.treeListViewDevice.AllColumns.Add(this.olvName);
            this.treeListViewDevice.AllColumns.Add(this.olvType);
            this.treeListViewDevice.AllColumns.Add(this.olvAction);
            this.treeListViewDevice.AllColumns.Add(this.olvVIP);
            this.treeListViewDevice.AllColumns.Add(this.olvIP);
            this.treeListViewDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeListViewDevice.CellEditUseWholeCell = false;
            this.treeListViewDevice.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvName,
            this.olvType,
            this.olvAction,
            this.olvVIP,
            this.olvIP});
            this.treeListViewDevice.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListViewDevice.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeListViewDevice.FullRowSelect = true;
            this.treeListViewDevice.GridLines = true;
            this.treeListViewDevice.HideSelection = false;
            this.treeListViewDevice.Location = new System.Drawing.Point(14, 14);
            this.treeListViewDevice.Name = "treeListViewDevice";
            this.treeListViewDevice.ShowGroups = false;
            this.treeListViewDevice.Size = new System.Drawing.Size(700, 322);
            this.treeListViewDevice.TabIndex = 0;
            this.treeListViewDevice.UseCompatibleStateImageBehavior = false;
            this.treeListViewDevice.View = System.Windows.Forms.View.Details;
            this.treeListViewDevice.VirtualMode = true;
            // 
            // olvName
            // 
            this.olvName.Text = "Device Name";
            this.olvName.Width = 299;
            // 
            // olvType
            // 
            this.olvType.Text = "Status";
            this.olvType.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.olvType.Width = 58;
            // 
            // olvAction
            // 
            this.olvAction.Text = "Tunnel";
            this.olvAction.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // olvVIP
            // 
            this.olvVIP.Text = "Virtual IP";
            this.olvVIP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.olvVIP.Width = 140;
            // 
            // olvIP
            // 
            this.olvIP.Text = "Local IP / MAC";
            this.olvIP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.olvIP.Width = 140;
            // 
            // btnRefresh
            // 
            this.btnRefresh.BackColor = System.Drawing.Color.CadetBlue;
            this.btnRefresh.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRefresh.ForeColor = System.Drawing.Color.White;
            this.btnRefresh.Location = new System.Drawing.Point(623, 339);
            this.btnRefresh.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(91, 33);
            this.btnRefresh.TabIndex = 5;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // labelL2L3BroadMulticast
            // 
            this.labelL2L3BroadMulticast.AutoSize = true;
            this.labelL2L3BroadMulticast.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelL2L3BroadMulticast.Location = new System.Drawing.Point(15, 347);
            this.labelL2L3BroadMulticast.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelL2L3BroadMulticast.Name = "labelL2L3BroadMulticast";
            this.labelL2L3BroadMulticast.Size = new System.Drawing.Size(179, 16);
            this.labelL2L3BroadMulticast.TabIndex = 1;
            this.labelL2L3BroadMulticast.Text = "L2/L3 Broadcast Multicast";
            // 
            // cbxL2L3BroadMulticast
            // 
            this.cbxL2L3BroadMulticast.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbxL2L3BroadMulticast.ForeColor = System.Drawing.Color.Black;
            this.cbxL2L3BroadMulticast.Location = new System.Drawing.Point(205, 344);
            this.cbxL2L3BroadMulticast.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cbxL2L3BroadMulticast.Name = "cbxL2L3BroadMulticast";
            this.cbxL2L3BroadMulticast.Size = new System.Drawing.Size(410, 24);
            this.cbxL2L3BroadMulticast.TabIndex = 2;
            this.cbxL2L3BroadMulticast.Text = "None";
            this.cbxL2L3BroadMulticast.DropDown += new System.EventHandler(this.cbxL2L3BroadMulticast_DropDown);
            this.cbxL2L3BroadMulticast.SelectedIndexChanged += new System.EventHandler(this.cbxL2L3BroadMulticast_SelectedIndexChanged);
            // 
            // labelFilter
            // 
            this.labelFilter.AutoSize = true;
            this.labelFilter.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFilter.Location = new System.Drawing.Point(15, 380);
            this.labelFilter.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFilter.Name = "labelFilter";
            this.labelFilter.Size = new System.Drawing.Size(116, 16);
            this.labelFilter.TabIndex = 3;
            this.labelFilter.Text = "Search Gateway";
            // 
            // txtFilter
            // 
            this.txtFilter.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFilter.ForeColor = System.Drawing.Color.LightGray;
            this.txtFilter.Location = new System.Drawing.Point(205, 378);
            this.txtFilter.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(169, 24);
            this.txtFilter.TabIndex = 4;
            this.txtFilter.Text = "Search Gateway";
            this.txtFilter.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtFilter.Click += new System.EventHandler(this.txtFilter_Click);
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_Enter);
            // 
            // btnSnapshot
            // 
            this.btnSnapshot.BackColor = System.Drawing.Color.CadetBlue;
            this.btnSnapshot.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSnapshot.ForeColor = System.Drawing.Color.White;
            this.btnSnapshot.Location = new System.Drawing.Point(383, 374);
            this.btnSnapshot.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnSnapshot.Name = "btnSnapshot";
            this.btnSnapshot.Size = new System.Drawing.Size(135, 33);
            this.btnSnapshot.TabIndex = 6;
            this.btnSnapshot.Text = "Save to Default";
            this.btnSnapshot.UseVisualStyleBackColor = false;
            this.btnSnapshot.Click += new System.EventHandler(this.btnSnapshot_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.CadetBlue;
            this.btnSave.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ForeColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(525, 374);
            this.btnSave.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(91, 33);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "Save as";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.BackColor = System.Drawing.Color.CadetBlue;
            this.btnLoad.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoad.ForeColor = System.Drawing.Color.White;
            this.btnLoad.Location = new System.Drawing.Point(623, 374);
            this.btnLoad.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(92, 33);
            this.btnLoad.TabIndex = 8;
            this.btnLoad.Text = "Load";
            this.btnLoad.UseVisualStyleBackColor = false;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // imageListAction
            // 
            this.imageListAction.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListAction.ImageStream")));
            this.imageListAction.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListAction.Images.SetKeyName(0, "disconnect");
            this.imageListAction.Images.SetKeyName(1, "connect");
            // 
            // imageListType
            // 
            this.imageListType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListType.ImageStream")));
            this.imageListType.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListType.Images.SetKeyName(0, "type_device_unknown.png");
            this.imageListType.Images.SetKeyName(1, "type_client_unknown.png");
            this.imageListType.Images.SetKeyName(2, "type_gateway_unknown.png");
            this.imageListType.Images.SetKeyName(3, "type_device_unknown.png");
            this.imageListType.Images.SetKeyName(4, "type_client_unknown.png");
            this.imageListType.Images.SetKeyName(5, "type_gateway_unknown.png");
            this.imageListType.Images.SetKeyName(6, "type_device_offline.png");
            this.imageListType.Images.SetKeyName(7, "type_client_offline.png");
            this.imageListType.Images.SetKeyName(8, "type_gateway_offline.png");
            this.imageListType.Images.SetKeyName(9, "type_device_online.png");
            this.imageListType.Images.SetKeyName(10, "type_client_online.png");
            this.imageListType.Images.SetKeyName(11, "type_gateway_online.png");
            this.imageListType.Images.SetKeyName(12, "type_device_connected.png");
            this.imageListType.Images.SetKeyName(13, "type_client_connected.png");
            this.imageListType.Images.SetKeyName(14, "type_gateway_connected.png");
            // 
            // openFileDlg
            // 
            this.openFileDlg.FileName = "device.lst";
            // 
            // saveFileDlg
            // 
            this.saveFileDlg.FileName = "device.lst";
            // 
            // TabDeviceList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlDeviceList);
            this.Name = "TabDeviceList";
            this.VisibleChanged += new System.EventHandler(this.TabDeviceList_VisibleChanged);
            this.pnlDeviceList.ResumeLayout(false);
            this.pnlDeviceList.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListViewDevice)).EndInit();
            this.ResumeLayout(false);

        }

        private RoundPanel pnlDeviceList;
        private BrightIdeasSoftware.TreeListView treeListViewDevice;
        private BrightIdeasSoftware.OLVColumn olvName;
        private BrightIdeasSoftware.OLVColumn olvAction;
        private BrightIdeasSoftware.OLVColumn olvVIP;
        private BrightIdeasSoftware.OLVColumn olvIP;
        private System.Windows.Forms.Label labelL2L3BroadMulticast;
        private System.Windows.Forms.ComboBox cbxL2L3BroadMulticast;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Label labelFilter;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Button btnSnapshot;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.ImageList imageListAction;
        private BrightIdeasSoftware.OLVColumn olvType;
        private System.Windows.Forms.ImageList imageListType;
        private System.Windows.Forms.OpenFileDialog openFileDlg;
        private System.Windows.Forms.SaveFileDialog saveFileDlg;
    }
}
