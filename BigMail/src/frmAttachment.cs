/*
 * Shows a dialog for one Outlook attachment where the user picks encryption, password, expiry and
 * download notification, then uploads it through CmnUpload or opts out. On load it copies the mail
 * item, attachment and application out of the shared Globals and clears them there, so those slots
 * must be filled just before the form loads. Unlicensed users are limited to DES or no encryption
 * and to the default server, and the expiry controls stay disabled for them. Every close deletes
 * the temp copy of the attachment, and a short timer brings the window to the front after loading.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.IO;
using Outlook = Microsoft.Office.Interop.Outlook;
using BigMailCmn;

namespace BigMail
{
	/// <summary>
	/// Summary description for frmAttachment.
	/// </summary>
	public class frmAttachment : System.Windows.Forms.Form
	{
		/// <summary>
		/// Taken from Globals at load and passed unchanged to UploadAttachment.
		/// </summary>
		private Outlook.MailItem miMailItem;
		private Outlook.Attachment aAttach;
		private Outlook.Application oApp;
		private BigMailCmn.Globals varG;
		/// <summary>
		/// Appended directly to varG.TempDir to find the temp copy, so TempDir must end with a path
		/// separator.
		/// </summary>
		private string strAttachmentName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblEncrypt;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkDisabled;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.RadioButton radNever;
		private System.Windows.Forms.Label lblExpires;
		private System.Windows.Forms.RadioButton radReceipt;
		private System.Windows.Forms.NumericUpDown numDaysToExpire;
		private System.Windows.Forms.RadioButton radDaysToExpire;
		private System.Windows.Forms.ComboBox cmbEncryption;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Button btnAttach;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox chkNotify;
		/// <summary>
		/// Counts timer ticks since load for timer1_Tick.
		/// </summary>
		private int iTicks;

		public frmAttachment(BigMailCmn.Globals GV)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			varG = GV;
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAttachment));
			this.btnAttach = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkNotify = new System.Windows.Forms.CheckBox();
			this.radNever = new System.Windows.Forms.RadioButton();
			this.lblExpires = new System.Windows.Forms.Label();
			this.radReceipt = new System.Windows.Forms.RadioButton();
			this.numDaysToExpire = new System.Windows.Forms.NumericUpDown();
			this.radDaysToExpire = new System.Windows.Forms.RadioButton();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblEncrypt = new System.Windows.Forms.Label();
			this.cmbEncryption = new System.Windows.Forms.ComboBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.chkDisabled = new System.Windows.Forms.CheckBox();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numDaysToExpire)).BeginInit();
			this.SuspendLayout();
			// 
			// btnAttach
			// 
			this.btnAttach.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAttach.Image = ((System.Drawing.Image)(resources.GetObject("btnAttach.Image")));
			this.btnAttach.Location = new System.Drawing.Point(144, 248);
			this.btnAttach.Name = "btnAttach";
			this.btnAttach.Size = new System.Drawing.Size(72, 32);
			this.btnAttach.TabIndex = 8;
			this.btnAttach.Click += new System.EventHandler(this.btnAttach_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkNotify);
			this.groupBox1.Controls.Add(this.radNever);
			this.groupBox1.Controls.Add(this.lblExpires);
			this.groupBox1.Controls.Add(this.radReceipt);
			this.groupBox1.Controls.Add(this.numDaysToExpire);
			this.groupBox1.Controls.Add(this.radDaysToExpire);
			this.groupBox1.Controls.Add(this.lblPassword);
			this.groupBox1.Controls.Add(this.txtPassword);
			this.groupBox1.Controls.Add(this.lblEncrypt);
			this.groupBox1.Controls.Add(this.cmbEncryption);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox1.Location = new System.Drawing.Point(7, 104);
			this.groupBox1.Name = "grpOptions";
			this.groupBox1.Size = new System.Drawing.Size(367, 136);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Attachment options";
			// 
			// chkNotify
			// 
			this.chkNotify.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.chkNotify.Location = new System.Drawing.Point(16, 104);
			this.chkNotify.Name = "chkNotify";
			this.chkNotify.Size = new System.Drawing.Size(272, 16);
			this.chkNotify.TabIndex = 32;
			this.chkNotify.Text = "Request download notification from the recipient.";
			// 
			// radNever
			// 
			this.radNever.Enabled = false;
			this.radNever.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.radNever.Location = new System.Drawing.Point(264, 24);
			this.radNever.Name = "radNever";
			this.radNever.Size = new System.Drawing.Size(56, 16);
			this.radNever.TabIndex = 31;
			this.radNever.Text = "Never";
			// 
			// lblExpires
			// 
			this.lblExpires.Location = new System.Drawing.Point(208, 24);
			this.lblExpires.Name = "lblExpiry";
			this.lblExpires.Size = new System.Drawing.Size(48, 16);
			this.lblExpires.TabIndex = 30;
			this.lblExpires.Text = "Expires:";
			// 
			// radReceipt
			// 
			this.radReceipt.Enabled = false;
			this.radReceipt.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.radReceipt.Location = new System.Drawing.Point(264, 72);
			this.radReceipt.Name = "radReceipt";
			this.radReceipt.Size = new System.Drawing.Size(96, 16);
			this.radReceipt.TabIndex = 29;
			this.radReceipt.Text = "Upon reciept";
			// 
			// numDaysToExpire
			// 
			this.numDaysToExpire.Enabled = false;
			this.numDaysToExpire.Location = new System.Drawing.Point(296, 48);
			this.numDaysToExpire.Name = "numDays";
			this.numDaysToExpire.Size = new System.Drawing.Size(32, 20);
			this.numDaysToExpire.TabIndex = 27;
			this.numDaysToExpire.Value = new System.Decimal(new int[] {
																		  2,
																		  0,
																		  0,
																		  0});
			// 
			// radDaysToExpire
			// 
			this.radDaysToExpire.Checked = true;
			this.radDaysToExpire.Enabled = false;
			this.radDaysToExpire.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.radDaysToExpire.Location = new System.Drawing.Point(264, 48);
			this.radDaysToExpire.Name = "radDays";
			this.radDaysToExpire.Size = new System.Drawing.Size(96, 16);
			this.radDaysToExpire.TabIndex = 28;
			this.radDaysToExpire.TabStop = true;
			this.radDaysToExpire.Text = "in              days";
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(16, 56);
			this.lblPassword.Name = "lblPass";
			this.lblPassword.Size = new System.Drawing.Size(64, 23);
			this.lblPassword.TabIndex = 13;
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(88, 56);
			this.txtPassword.Name = "txtPass";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(104, 20);
			this.txtPassword.TabIndex = 12;
			this.txtPassword.Text = "";
			// 
			// lblEncrypt
			// 
			this.lblEncrypt.Location = new System.Drawing.Point(16, 24);
			this.lblEncrypt.Name = "lblEncrypt";
			this.lblEncrypt.Size = new System.Drawing.Size(64, 23);
			this.lblEncrypt.TabIndex = 11;
			this.lblEncrypt.Text = "Encryption:";
			// 
			// cmbEncryption
			// 
			this.cmbEncryption.Location = new System.Drawing.Point(88, 24);
			this.cmbEncryption.Name = "cmbEncryption";
			this.cmbEncryption.Size = new System.Drawing.Size(104, 21);
			this.cmbEncryption.TabIndex = 10;
			this.cmbEncryption.Text = "None";
			this.cmbEncryption.SelectedIndexChanged += new System.EventHandler(this.cmbEncryption_SelectedIndexChanged);
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(8, 32);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(368, 32);
			this.lblInfo.TabIndex = 11;
			this.lblInfo.Text = "This attachment has met the requirements set in the BIGMAIL settings and may be " +
				"sent using BIGMAIL.";
			// 
			// chkDisabled
			// 
			this.chkDisabled.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.chkDisabled.Location = new System.Drawing.Point(13, 69);
			this.chkDisabled.Name = "chkDisabled";
			this.chkDisabled.Size = new System.Drawing.Size(233, 25);
			this.chkDisabled.TabIndex = 15;
			this.chkDisabled.Text = "Don\'t use BIGMAIL for this attachment";
			this.chkDisabled.CheckedChanged += new System.EventHandler(this.chkDisabled_CheckedChanged);
			// 
			// btnSettings
			// 
			this.btnSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnSettings.Image")));
			this.btnSettings.Location = new System.Drawing.Point(304, 248);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(72, 32);
			this.btnSettings.TabIndex = 16;
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.Location = new System.Drawing.Point(224, 248);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Click += new System.EventHandler(this.btncancel_Click);
			// 
			// txtFileName
			// 
			this.txtFileName.Enabled = false;
			this.txtFileName.Location = new System.Drawing.Point(7, 7);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(369, 20);
			this.txtFileName.TabIndex = 18;
			this.txtFileName.Text = "";
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// frmAttachment
			// 
			this.AcceptButton = this.btnAttach;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(381, 288);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSettings);
			this.Controls.Add(this.chkDisabled);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnAttach);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAttachment";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "BIGMAIL attachments";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmAttachment_Closing);
			this.Load += new System.EventHandler(this.frmAttachment_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numDaysToExpire)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmAttachment_Load(object sender, System.EventArgs e)
		{
			// The attachment must already be in varG.Attachment when the form loads, or reading
			// FileName throws.
			aAttach = varG.Attachment;
			strAttachmentName = aAttach.FileName;
			miMailItem = varG.MailItem;
			oApp = varG.OlApp;
			// Clearing the slots after copying means each set of values handed over through
			// Globals is used by one form only.
			varG.MailItem = null;
			varG.Attachment = null;
			varG.OlApp = null;
			txtFileName.Text = strAttachmentName;
            cmbEncryption.Items.Add("None");
            cmbEncryption.Items.Add("DES");
            cmbEncryption.Items.Add("TripleDES");
            cmbEncryption.Items.Add("RC2");            
			cmbEncryption.Items.Add("AES 256-bit");
	
			
			// Selecting an item raises SelectedIndexChanged, which disables the password box for
			// "None".
			cmbEncryption.SelectedItem="None";

			// Only the exact string "Licensed" unlocks expiry; otherwise radDaysToExpire stays
			// checked from the designer, so uploads use its default value, for example "2".
			if (varG.Registered == "Licensed")
			{
				radDaysToExpire.Enabled = true;
				radNever.Enabled = true;
				radReceipt.Enabled = true;
				numDaysToExpire.Enabled = true;
			}

			// bool.Parse throws unless varG.Notify holds "True" or "False", ignoring case.
			chkNotify.Checked=bool.Parse(varG.Notify);

			iTicks = 0;
			// With a 10 ms interval, the form is brought forward on the seventh tick, about 70 ms
			// later.
			timer1.Enabled = true;

		}

		private void btnAttach_Click(object sender, System.EventArgs e)
		{
			frmUpload Ld = null;
			try
			{
				if (!chkDisabled.Checked)
				{
					// The progress form is created and shown inside the theming scope so its
					// window gets visual styles.
					using (new EnableThemingInScope(true))
					{
						Ld = new frmUpload();
						Ld.Show();
					}

					// Licensed users skip the check, and other users go on only while the server
					// settings equal the built-in defaults.
					if (varG.Registered == "Licensed" || correctDefaults())
					{

						varG.Notify      = chkNotify.Checked.ToString();

						// Becomes "Never", "On receipt" or the day count as text, such as "2", and
						// stays empty if no option is checked.
						string strDaysToExpire = "";
						if (radNever.Checked) 
						{
							strDaysToExpire = "Never";
						} 
						else if(radReceipt.Checked)
						{
							strDaysToExpire = "On receipt";
						}
						else if (radDaysToExpire.Checked)
						{
							strDaysToExpire = numDaysToExpire.Value.ToString();
						}
						
						CmnUpload my_upload = new CmnUpload(varG);
						// Only this dialog is hidden during the upload, while the progress form
						// stays visible.
						this.Visible = false;
						my_upload.UploadAttachment(oApp, miMailItem, aAttach, cmbEncryption.Text, txtPassword.Text, strDaysToExpire);

						Ld.Close();
						this.Close();
					}
					else
					{
						Ld.Close();
						MessageBox.Show("Only the BIGMAIL ftp server may be used in the freeware " +
							"version,\r\nopen BIGMAIL settings to select the correct server");
					}
				}
				else
				{
					if (File.Exists(varG.TempDir + strAttachmentName))
					{
						File.Delete(varG.TempDir + strAttachmentName);
					}

					this.Close();
				}
			}
			catch (System.Exception Ex)
			{
				// Ld is still null when the exception came before the progress form was created,
				// as on the opt-out path.
				if (Ld != null)
				{
					Ld.Close();
				}
				MessageBox.Show(Ex.Message);
				// Closing also runs frmAttachment_Closing, which deletes the temp copy.
				this.Close();
			}
		}

		private  bool correctDefaults()
		{
			// Returns true only when both Server and ServerType equal CBigMailServer and
			// CServerType.
			if (varG.Server != varG.CBigMailServer || varG.ServerType != varG.CServerType)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		private void btncancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				
				this.Close();
			}
			catch (System.Exception Ex)
			{
				MessageBox.Show(Ex.Message);
			}
		}

		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			if (!varG.SettingsOpen)
			{
				frmSettings frm;
				using (new EnableThemingInScope(true))
				{
					frm = new frmSettings(varG);
					frm.CreateControl();
					frm.Show();
				}
			}
			else
			{
				MessageBox.Show("A settings window is already open.", "BIGMAIL");
			}
		}

		private void cmbEncryption_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// An unlicensed choice other than DES or None is reset to DES after a message.
			if (varG.Registered != "Licensed" && cmbEncryption.Text != "DES" && cmbEncryption.Text != "None")
			{
				MessageBox.Show("Only DES is available in the freeware version of BIGMAIL.");
				cmbEncryption.Text = "DES";
			}

			if (cmbEncryption.Text == "None") 
			{
				txtPassword.Enabled = false;
			}
			else
			{
				txtPassword.Enabled = true;
			}
		}

		private void chkDisabled_CheckedChanged(object sender, System.EventArgs e)
		{
			// Flips the group instead of copying Checked, so it stays in step only because the
			// group starts enabled and each change flips it once.
			groupBox1.Enabled = !groupBox1.Enabled;
		}

		private void frmAttachment_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs on every close path, whether attach, cancel or error.
			if (File.Exists(varG.TempDir + strAttachmentName))
			{
				File.Delete(varG.TempDir + strAttachmentName);
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			iTicks = iTicks + 1;
			if (iTicks > 6)
			{
				timer1.Enabled = false;
				this.BringToFront();
			}
		}
	}
}
