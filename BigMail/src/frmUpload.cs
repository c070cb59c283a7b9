using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BigMail
{
	/// <summary>
	/// Summary description for frmUpload.
	/// </summary>
	public class frmUpload : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picUpload;
		private System.Windows.Forms.Button btnHide;
		private System.Windows.Forms.Label lblStatus;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private BigMailCmn.Globals gVar;

		/// <summary>
		/// True once UploadAndMail has sent the mail.
		/// </summary>
		public bool Finished;

		public frmUpload()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		public frmUpload(BigMailCmn.Globals GV) : this()
		{
			gVar = GV;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmUpload));
			this.picUpload = new System.Windows.Forms.PictureBox();
			this.btnHide = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// picUpload
			// 
			this.picUpload.Image = ((System.Drawing.Bitmap)(resources.GetObject("picUpload.Image")));
			this.picUpload.Location = new System.Drawing.Point(0, 0);
			this.picUpload.Name = "picUpload";
			this.picUpload.Size = new System.Drawing.Size(304, 56);
			this.picUpload.TabIndex = 0;
			this.picUpload.TabStop = false;
			// 
			// btnHide
			// 
			this.btnHide.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnHide.Image")));
			this.btnHide.Location = new System.Drawing.Point(8, 120);
			this.btnHide.Name = "btnHide";
			this.btnHide.Size = new System.Drawing.Size(64, 32);
			this.btnHide.TabIndex = 39;
			this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 72);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(280, 32);
			this.lblStatus.TabIndex = 43;
			this.lblStatus.Text = "Your file is being prepared for uploading...";
			// 
			// frmUpload
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(298, 159);
			this.ControlBox = false;
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnHide);
			this.Controls.Add(this.picUpload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUpload";
			this.ShowInTaskbar = false;
			this.Text = "Uploading";
			this.Load += new System.EventHandler(this.frmUpload_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void frmUpload_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Sends the file in TempDir with BIGMAIL in a new mail to the recipients, and sends the
		/// mail. Any failure is thrown with its message.
		/// </summary>
		public void UploadAndMail(string fileName, string encryption, string password, string expiry, string to, string subject, string body)
		{
			try
			{
				Outlook.Application app = new Outlook.Application();
				Outlook.MailItem mail = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
				mail.To = to;
				mail.Subject = subject;
				mail.Body = body;
				Outlook.Attachment attachment = mail.Attachments.Add(gVar.TempDir + fileName, Type.Missing, Type.Missing, Type.Missing);
				lblStatus.Text = "Your file is being uploaded...";
				Application.DoEvents();
				new BigMailCmn.CmnUpload(gVar).UploadAttachment(app, mail, attachment, encryption, password, expiry);
				mail.Send();
				Finished = true;
			}
			finally
			{
				this.Close();
			}
		}

		private void btnHide_Click(object sender, System.EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}
	}
}
