namespace QuareLix
{
    partial class FormMain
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
            this.comboBoxPorts = new System.Windows.Forms.ComboBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.buttonConfigMode = new System.Windows.Forms.Button();
            this.buttonRead = new System.Windows.Forms.Button();
            this.buttonWrite = new System.Windows.Forms.Button();
            this.textBoxSettings = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // comboBoxPorts
            // 
            this.comboBoxPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPorts.Location = new System.Drawing.Point(12, 12);
            this.comboBoxPorts.Name = "comboBoxPorts";
            this.comboBoxPorts.Size = new System.Drawing.Size(150, 21);
            // 
            // buttonConnect
            // 
            this.buttonConnect.Location = new System.Drawing.Point(170, 11);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(90, 23);
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // buttonConfigMode
            // 
            this.buttonConfigMode.Location = new System.Drawing.Point(268, 11);
            this.buttonConfigMode.Name = "buttonConfigMode";
            this.buttonConfigMode.Size = new System.Drawing.Size(90, 23);
            this.buttonConfigMode.Text = "Config mode";
            this.buttonConfigMode.Click += new System.EventHandler(this.buttonConfigMode_Click);
            // 
            // buttonRead
            // 
            this.buttonRead.Location = new System.Drawing.Point(366, 11);
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.Size = new System.Drawing.Size(60, 23);
            this.buttonRead.Text = "Read";
            this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
            // 
            // buttonWrite
            // 
            this.buttonWrite.Location = new System.Drawing.Point(434, 11);
            this.buttonWrite.Name = "buttonWrite";
            this.buttonWrite.Size = new System.Drawing.Size(60, 23);
            this.buttonWrite.Text = "Write";
            this.buttonWrite.Click += new System.EventHandler(this.buttonWrite_Click);
            // 
            // textBoxSettings
            // 
            this.textBoxSettings.Location = new System.Drawing.Point(12, 42);
            this.textBoxSettings.Multiline = true;
            this.textBoxSettings.Name = "textBoxSettings";
            this.textBoxSettings.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxSettings.Size = new System.Drawing.Size(482, 400);
            // 
            // FormMain
            // 
            this.ClientSize = new System.Drawing.Size(506, 454);
            this.Controls.Add(this.comboBoxPorts);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.buttonConfigMode);
            this.Controls.Add(this.buttonRead);
            this.Controls.Add(this.buttonWrite);
            this.Controls.Add(this.textBoxSettings);
            this.Name = "FormMain";
            this.Text = "QuareLix";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox comboBoxPorts;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Button buttonConfigMode;
        private System.Windows.Forms.Button buttonRead;
        private System.Windows.Forms.Button buttonWrite;
        private System.Windows.Forms.TextBox textBoxSettings;
    }
}
