namespace TrackIS.Manager.SubForms
{
    partial class LicenceManager
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.LabelControl lblLicenceMessage;
        private DevExpress.XtraEditors.SpinEdit spinCount;
        private DevExpress.XtraEditors.SimpleButton btnSaveLicenceCount;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenceManager));
            this.lblLicenceMessage = new DevExpress.XtraEditors.LabelControl();
            this.spinCount = new DevExpress.XtraEditors.SpinEdit();
            this.btnSaveLicenceCount = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLicenceMessage
            // 
            this.lblLicenceMessage.Location = new System.Drawing.Point(12, 12);
            this.lblLicenceMessage.Name = "lblLicenceMessage";
            this.lblLicenceMessage.Size = new System.Drawing.Size(187, 13);
            this.lblLicenceMessage.TabIndex = 0;
            this.lblLicenceMessage.Text = "Trenutno število licenc za bralne točke:";
            // 
            // spinCount
            // 
            this.spinCount.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinCount.Location = new System.Drawing.Point(205, 9);
            this.spinCount.Name = "spinCount";
            this.spinCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinCount.Properties.IsFloatValue = false;
            this.spinCount.Properties.Mask.EditMask = "N00";
            this.spinCount.Size = new System.Drawing.Size(100, 20);
            this.spinCount.TabIndex = 2;
            this.spinCount.EditValueChanged += new System.EventHandler(this.spinCount_EditValueChanged);
            // 
            // btnSaveLicenceCount
            // 
            this.btnSaveLicenceCount.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveLicenceCount.ImageOptions.Image")));
            this.btnSaveLicenceCount.Location = new System.Drawing.Point(12, 31);
            this.btnSaveLicenceCount.Name = "btnSaveLicenceCount";
            this.btnSaveLicenceCount.Size = new System.Drawing.Size(187, 37);
            this.btnSaveLicenceCount.TabIndex = 3;
            this.btnSaveLicenceCount.Text = "Shrani število licenc";
            this.btnSaveLicenceCount.Click += new System.EventHandler(this.btnSaveLicenceCount_Click);
            // 
            // LicenceManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 451);
            this.Controls.Add(this.btnSaveLicenceCount);
            this.Controls.Add(this.spinCount);
            this.Controls.Add(this.lblLicenceMessage);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LicenceManager";
            this.Text = "LicenceManager";
            ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
