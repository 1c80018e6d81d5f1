namespace PragmaSQL_STRLyginimas
{
    partial class FLyginimas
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLyginimas));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnLyginti = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.rtbxInfo = new System.Windows.Forms.RichTextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.tsslInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.bw = new System.ComponentModel.BackgroundWorker();
            this.label1 = new System.Windows.Forms.Label();
            this.tbxSTRFilePath = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.clbxSTRFiles = new System.Windows.Forms.CheckedListBox();
            this.btnClearInfo = new System.Windows.Forms.Button();
            this.btnCopyInfoToClipboard = new System.Windows.Forms.Button();
            this.chxDebug = new System.Windows.Forms.CheckBox();
            this.chxUTF8 = new System.Windows.Forms.CheckBox();
            this.chxUseUnlimitedTimeout = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(779, 436);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(122, 94);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Uždaryti";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnLyginti
            // 
            this.btnLyginti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLyginti.ImageList = this.imageList1;
            this.btnLyginti.Location = new System.Drawing.Point(782, 122);
            this.btnLyginti.Name = "btnLyginti";
            this.btnLyginti.Size = new System.Drawing.Size(122, 82);
            this.btnLyginti.TabIndex = 1;
            this.btnLyginti.Text = "Paleisti lyginimą";
            this.btnLyginti.UseVisualStyleBackColor = true;
            this.btnLyginti.Click += new System.EventHandler(this.btnLyginti_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "PasteHS.png");
            this.imageList1.Images.SetKeyName(1, "PlayHS.png");
            // 
            // rtbxInfo
            // 
            this.rtbxInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbxInfo.Location = new System.Drawing.Point(244, 61);
            this.rtbxInfo.Name = "rtbxInfo";
            this.rtbxInfo.Size = new System.Drawing.Size(532, 469);
            this.rtbxInfo.TabIndex = 2;
            this.rtbxInfo.Text = "";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsProgressBar,
            this.tsslInfo});
            this.statusStrip1.Location = new System.Drawing.Point(0, 540);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(913, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsProgressBar
            // 
            this.tsProgressBar.Name = "tsProgressBar";
            this.tsProgressBar.Size = new System.Drawing.Size(300, 16);
            this.tsProgressBar.Step = 1;
            // 
            // tsslInfo
            // 
            this.tsslInfo.Name = "tsslInfo";
            this.tsslInfo.Size = new System.Drawing.Size(16, 17);
            this.tsslInfo.Text = "...";
            // 
            // bw
            // 
            this.bw.WorkerReportsProgress = true;
            this.bw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_DoWork);
            this.bw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bw_ProgressChanged);
            this.bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_RunWorkerCompleted);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Struktūrų lyginimo failų katalogas";
            // 
            // tbxSTRFilePath
            // 
            this.tbxSTRFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxSTRFilePath.Location = new System.Drawing.Point(15, 22);
            this.tbxSTRFilePath.Name = "tbxSTRFilePath";
            this.tbxSTRFilePath.ReadOnly = true;
            this.tbxSTRFilePath.Size = new System.Drawing.Size(761, 20);
            this.tbxSTRFilePath.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Struktūrų lyginimo failai";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(241, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Vykdomi veiksmai";
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.Location = new System.Drawing.Point(779, 410);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(122, 23);
            this.lblVersion.TabIndex = 9;
            this.lblVersion.Text = "v 1.0.0.0";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // clbxSTRFiles
            // 
            this.clbxSTRFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.clbxSTRFiles.CheckOnClick = true;
            this.clbxSTRFiles.FormattingEnabled = true;
            this.clbxSTRFiles.Location = new System.Drawing.Point(15, 61);
            this.clbxSTRFiles.Name = "clbxSTRFiles";
            this.clbxSTRFiles.Size = new System.Drawing.Size(223, 469);
            this.clbxSTRFiles.TabIndex = 10;
            // 
            // btnClearInfo
            // 
            this.btnClearInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearInfo.Location = new System.Drawing.Point(782, 234);
            this.btnClearInfo.Name = "btnClearInfo";
            this.btnClearInfo.Size = new System.Drawing.Size(122, 54);
            this.btnClearInfo.TabIndex = 11;
            this.btnClearInfo.Text = "Išvalyti veiksmų pranešimus";
            this.btnClearInfo.UseVisualStyleBackColor = true;
            this.btnClearInfo.Click += new System.EventHandler(this.btnClearInfo_Click);
            // 
            // btnCopyInfoToClipboard
            // 
            this.btnCopyInfoToClipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyInfoToClipboard.Location = new System.Drawing.Point(782, 294);
            this.btnCopyInfoToClipboard.Name = "btnCopyInfoToClipboard";
            this.btnCopyInfoToClipboard.Size = new System.Drawing.Size(122, 60);
            this.btnCopyInfoToClipboard.TabIndex = 12;
            this.btnCopyInfoToClipboard.Text = "Kopijuoti vykdytų veiksmus į \"Clipboard\"";
            this.btnCopyInfoToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyInfoToClipboard.Click += new System.EventHandler(this.btnCopyInfoToClipboard_Click);
            // 
            // chxDebug
            // 
            this.chxDebug.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chxDebug.AutoSize = true;
            this.chxDebug.Checked = true;
            this.chxDebug.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chxDebug.Location = new System.Drawing.Point(796, 38);
            this.chxDebug.Name = "chxDebug";
            this.chxDebug.Size = new System.Drawing.Size(87, 17);
            this.chxDebug.TabIndex = 13;
            this.chxDebug.Text = "Debug mode";
            this.chxDebug.UseVisualStyleBackColor = true;
            this.chxDebug.Visible = false;
            // 
            // chxUTF8
            // 
            this.chxUTF8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chxUTF8.AutoSize = true;
            this.chxUTF8.Checked = true;
            this.chxUTF8.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chxUTF8.Enabled = false;
            this.chxUTF8.Location = new System.Drawing.Point(784, 24);
            this.chxUTF8.Name = "chxUTF8";
            this.chxUTF8.Size = new System.Drawing.Size(120, 17);
            this.chxUTF8.TabIndex = 14;
            this.chxUTF8.Text = "UTF-8 without BOM";
            this.chxUTF8.UseVisualStyleBackColor = true;
            // 
            // chxUseUnlimitedTimeout
            // 
            this.chxUseUnlimitedTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chxUseUnlimitedTimeout.Location = new System.Drawing.Point(784, 63);
            this.chxUseUnlimitedTimeout.Name = "chxUseUnlimitedTimeout";
            this.chxUseUnlimitedTimeout.Size = new System.Drawing.Size(120, 53);
            this.chxUseUnlimitedTimeout.TabIndex = 15;
            this.chxUseUnlimitedTimeout.Text = "Neriboti komandų vykdymo trukmės";
            this.toolTip1.SetToolTip(this.chxUseUnlimitedTimeout, resources.GetString("chxUseUnlimitedTimeout.ToolTip"));
            this.chxUseUnlimitedTimeout.UseVisualStyleBackColor = true;
            // 
            // toolTip1
            // 
            this.toolTip1.ToolTipTitle = "Paaiškinimas";
            // 
            // FLyginimas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(913, 562);
            this.Controls.Add(this.chxUseUnlimitedTimeout);
            this.Controls.Add(this.chxUTF8);
            this.Controls.Add(this.chxDebug);
            this.Controls.Add(this.btnCopyInfoToClipboard);
            this.Controls.Add(this.btnClearInfo);
            this.Controls.Add(this.clbxSTRFiles);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbxSTRFilePath);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.rtbxInfo);
            this.Controls.Add(this.btnLyginti);
            this.Controls.Add(this.btnClose);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FLyginimas";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Pragma - struktūrų lyginimas";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnLyginti;
        private System.Windows.Forms.RichTextBox rtbxInfo;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar tsProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel tsslInfo;
        private System.ComponentModel.BackgroundWorker bw;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbxSTRFilePath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.CheckedListBox clbxSTRFiles;
        private System.Windows.Forms.Button btnClearInfo;
        private System.Windows.Forms.Button btnCopyInfoToClipboard;
        private System.Windows.Forms.CheckBox chxDebug;
        private System.Windows.Forms.CheckBox chxUTF8;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.CheckBox chxUseUnlimitedTimeout;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
