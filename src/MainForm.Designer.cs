namespace BellNotifier
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.panelStop = new System.Windows.Forms.Panel();
            this.btnStop = new System.Windows.Forms.Button();
            this.txtOrders = new System.Windows.Forms.TextBox();
            this.panelStop.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Bell Notifier";
            this.notifyIcon.Visible = true;
            this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIcon_Click);
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // panelStop
            // 
            this.panelStop.Controls.Add(this.btnStop);
            this.panelStop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelStop.Location = new System.Drawing.Point(0, 440);
            this.panelStop.Name = "panelStop";
            this.panelStop.Size = new System.Drawing.Size(480, 86);
            this.panelStop.TabIndex = 1;
            this.panelStop.Visible = false;
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(140, 17);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(209, 53);
            this.btnStop.TabIndex = 0;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // txtOrders
            // 
            this.txtOrders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtOrders.Location = new System.Drawing.Point(0, 0);
            this.txtOrders.Multiline = true;
            this.txtOrders.Name = "txtOrders";
            this.txtOrders.ReadOnly = true;
            this.txtOrders.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtOrders.Size = new System.Drawing.Size(480, 440);
            this.txtOrders.TabIndex = 2;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 526);
            this.Controls.Add(this.txtOrders);
            this.Controls.Add(this.panelStop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bell Notifier";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.panelStop.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.Panel panelStop;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.TextBox txtOrders;
    }
}
