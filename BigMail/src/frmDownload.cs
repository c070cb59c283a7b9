/*
 * Shows a fixed progress window telling the user an attachment is being downloaded. It has no
 * control box and no taskbar entry, and its Hide button minimizes it. The folder browser is set up
 * with a save-folder prompt, but no code here opens it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace BigMail
{
	/// <summary>
	/// Summary description for frmDownload.
	/// </summary>
	public class frmDownload : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnHide;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.PictureBox picDownload;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmDownload()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmDownload));
			this.btnHide = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.picDownload = new System.Windows.Forms.PictureBox();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// btnHide
			// 
			this.btnHide.Image = ((System.Drawing.Image)(resources.GetObject("btnHide.Image")));
			this.btnHide.Location = new System.Drawing.Point(8, 120);
			this.btnHide.Name = "btnHide";
			this.btnHide.Size = new System.Drawing.Size(64, 32);
			this.btnHide.TabIndex = 49;
			this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 72);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(280, 32);
			this.lblStatus.TabIndex = 42;
			this.lblStatus.Text = "BIGMAIL is downloading your attachment, please do not close Outlook until downloa" +
				"ding is complete.";
			// 
			// picDownload
			// 
			this.picDownload.Image = ((System.Drawing.Image)(resources.GetObject("picDownload.Image")));
			this.picDownload.Location = new System.Drawing.Point(0, 0);
			this.picDownload.Name = "picDownload";
			this.picDownload.Size = new System.Drawing.Size(304, 56);
			this.picDownload.TabIndex = 40;
			this.picDownload.TabStop = false;
			// 
			// folderBrowser
			// 
			this.folderBrowser.Description = "Please select the directory where the attachment will be saved.";
			// 
			// frmDownload
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(298, 167);
			this.ControlBox = false;
			this.Controls.Add(this.btnHide);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.picDownload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDownload";
			this.ShowInTaskbar = false;
			this.Text = "Downloading";
			this.Load += new System.EventHandler(this.frmDownload_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void frmDownload_Load(object sender, System.EventArgs e)
		{
		}

		private void btnHide_Click(object sender, System.EventArgs e)
		{
			// Minimizing keeps the form alive, and with the control box off this is the only way
			// the user can move it aside.
			this.WindowState = FormWindowState.Minimized;
		}
	}
}
