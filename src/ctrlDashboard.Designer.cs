namespace PELDEBEX.Client.Dashboard
{
    partial class ctrlDashboard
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_pnlMain = new DevExpress.XtraEditors.XtraScrollableControl();
            this.SuspendLayout();
            // 
            // m_pnlMain
            // 
            this.m_pnlMain.AllowDrop = true;
            this.m_pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlMain.Location = new System.Drawing.Point(0, 0);
            this.m_pnlMain.Name = "m_pnlMain";
            this.m_pnlMain.Size = new System.Drawing.Size(1000, 667);
            this.m_pnlMain.TabIndex = 0;
            // 
            // ctrlDashboard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlMain);
            this.Name = "ctrlDashboard";
            this.Size = new System.Drawing.Size(1000, 667);
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.XtraScrollableControl m_pnlMain;
    }
}
