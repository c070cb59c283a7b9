/*
 * Shows a dialog for sending one file as an uploaded attachment, starting from the path held in
 * the shared Globals object. On load it fills the encryption choices and enables the expiry
 * options for licensed copies. It also schedules a single update check. On Attach it copies the
 * file into the temp directory, checks the licence and server defaults, and validates each
 * recipient address. It then passes the file name and chosen options to frmUpload.UploadAndMail
 * and hides itself. Closing the form always tries to delete the temp copy, so that copy lives only
 * as long as the dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using System.Threading;
using BigMail;
using BigMailCmn;

namespace BigMailWin
{
	public class frmContextAttachment : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.GroupBox grpOptions;
		private System.Windows.Forms.CheckBox chkNotify;
		private System.Windows.Forms.RadioButton radNever;
		private System.Windows.Forms.Label lblExpiry;
		private System.Windows.Forms.RadioButton radReceipt;
		private System.Windows.Forms.NumericUpDown numDays;
		private System.Windows.Forms.RadioButton radDays;
		private System.Windows.Forms.Label lblPass;
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Label lblEncrypt;
		private System.Windows.Forms.ComboBox cmbEncryption;
		private System.Windows.Forms.Button btnAttach;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.GroupBox grpEmail;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtTo;
		private System.Windows.Forms.TextBox txtSubject;
		private System.Windows.Forms.TextBox txtBody;
		/// <summary>
		/// Shared settings object; it supplies the source path, temp directory, licence state and
		/// server defaults, and receives the Notify choice back.
		/// </summary>
		private Globals	gVar;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Bare file name; the temp copy path is TempDir concatenated with this name, with no
		/// separator added between them.
		/// </summary>
		private String fileName;
		/// <summary>
		/// One-shot timer that triggers checkUpdate; it is kept in a field so the form holds a
		/// reference to it.
		/// </summary>
		private System.Threading.Timer updateTimer;
		private string filePath;

		//Implementation
		public frmContextAttachment(Globals	GV)
		{
			// Required for Win Form Designer support
			InitializeComponent();
			gVar = GV;
		}

		///<summary>
		/// Clean up any resources being used.
		///</summary>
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmContextAttachment));
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSettings = new System.Windows.Forms.Button();
			this.grpOptions = new System.Windows.Forms.GroupBox();
			this.chkNotify = new System.Windows.Forms.CheckBox();
			this.radNever = new System.Windows.Forms.RadioButton();
			this.lblExpiry = new System.Windows.Forms.Label();
			this.radReceipt = new System.Windows.Forms.RadioButton();
			this.numDays = new System.Windows.Forms.NumericUpDown();
			this.radDays = new System.Windows.Forms.RadioButton();
			this.lblPass = new System.Windows.Forms.Label();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.lblEncrypt = new System.Windows.Forms.Label();
			this.cmbEncryption = new System.Windows.Forms.ComboBox();
			this.btnAttach = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.grpEmail = new System.Windows.Forms.GroupBox();
			this.txtBody = new System.Windows.Forms.TextBox();
			this.txtSubject = new System.Windows.Forms.TextBox();
			this.txtTo = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.grpOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numDays)).BeginInit();
			this.grpEmail.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtFileName
			// 
			this.txtFileName.Enabled = false;
			this.txtFileName.Location = new System.Drawing.Point(8, 8);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(369, 20);
			this.txtFileName.TabIndex = 25;
			this.txtFileName.Text = "";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.Location = new System.Drawing.Point(224, 360);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 24;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnSettings
			// 
			this.btnSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnSettings.Image")));
			this.btnSettings.Location = new System.Drawing.Point(304, 360);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(72, 32);
			this.btnSettings.TabIndex = 23;
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// grpOptions
			// 
			this.grpOptions.Controls.Add(this.chkNotify);
			this.grpOptions.Controls.Add(this.radNever);
			this.grpOptions.Controls.Add(this.lblExpiry);
			this.grpOptions.Controls.Add(this.radReceipt);
			this.grpOptions.Controls.Add(this.numDays);
			this.grpOptions.Controls.Add(this.radDays);
			this.grpOptions.Controls.Add(this.lblPass);
			this.grpOptions.Controls.Add(this.txtPass);
			this.grpOptions.Controls.Add(this.lblEncrypt);
			this.grpOptions.Controls.Add(this.cmbEncryption);
			this.grpOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpOptions.Location = new System.Drawing.Point(8, 72);
			this.grpOptions.Name = "grpOptions";
			this.grpOptions.Size = new System.Drawing.Size(367, 136);
			this.grpOptions.TabIndex = 20;
			this.grpOptions.TabStop = false;
			this.grpOptions.Text = "Attachment options";
			// 
			// chkNotify
			// 
			this.chkNotify.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNotify.Location = new System.Drawing.Point(16, 104);
			this.chkNotify.Name = "chkNotify";
			this.chkNotify.Size = new System.Drawing.Size(272, 16);
			this.chkNotify.TabIndex = 32;
			this.chkNotify.Text = "Request download notification from the recipient.";
			// 
			// radNever
			// 
			this.radNever.Enabled = false;
			this.radNever.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radNever.Location = new System.Drawing.Point(264, 24);
			this.radNever.Name = "radNever";
			this.radNever.Size = new System.Drawing.Size(56, 16);
			this.radNever.TabIndex = 31;
			this.radNever.Text = "Never";
			// 
			// lblExpiry
			// 
			this.lblExpiry.Location = new System.Drawing.Point(208, 24);
			this.lblExpiry.Name = "lblExpiry";
			this.lblExpiry.Size = new System.Drawing.Size(48, 16);
			this.lblExpiry.TabIndex = 30;
			this.lblExpiry.Text = "Expires:";
			// 
			// radReceipt
			// 
			this.radReceipt.Enabled = false;
			this.radReceipt.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radReceipt.Location = new System.Drawing.Point(264, 72);
			this.radReceipt.Name = "radReceipt";
			this.radReceipt.Size = new System.Drawing.Size(96, 16);
			this.radReceipt.TabIndex = 29;
			this.radReceipt.Text = "Upon reciept";
			// 
			// numDays
			// 
			this.numDays.Enabled = false;
			this.numDays.Location = new System.Drawing.Point(296, 48);
			this.numDays.Name = "numDays";
			this.numDays.Size = new System.Drawing.Size(32, 20);
			this.numDays.TabIndex = 27;
			this.numDays.Value = new System.Decimal(new int[] {
																  2,
																  0,
																  0,
																  0});
			// 
			// radDays
			// 
			this.radDays.Checked = true;
			this.radDays.Enabled = false;
			this.radDays.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radDays.Location = new System.Drawing.Point(264, 48);
			this.radDays.Name = "radDays";
			this.radDays.Size = new System.Drawing.Size(96, 16);
			this.radDays.TabIndex = 28;
			this.radDays.TabStop = true;
			this.radDays.Text = "in             days";
			// 
			// lblPass
			// 
			this.lblPass.Location = new System.Drawing.Point(16, 56);
			this.lblPass.Name = "lblPass";
			this.lblPass.Size = new System.Drawing.Size(64, 23);
			this.lblPass.TabIndex = 13;
			this.lblPass.Text = "Password:";
			// 
			// txtPass
			// 
			this.txtPass.Location = new System.Drawing.Point(88, 56);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(104, 20);
			this.txtPass.TabIndex = 12;
			this.txtPass.Text = "";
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
			// btnAttach
			// 
			this.btnAttach.Image = ((System.Drawing.Image)(resources.GetObject("btnAttach.Image")));
			this.btnAttach.Location = new System.Drawing.Point(144, 360);
			this.btnAttach.Name = "btnAttach";
			this.btnAttach.Size = new System.Drawing.Size(72, 32);
			this.btnAttach.TabIndex = 19;
			this.btnAttach.Click += new System.EventHandler(this.btnAttach_Click);
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(8, 32);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(368, 32);
			this.lblInfo.TabIndex = 21;
			this.lblInfo.Text = "This file will be uploaded and an email will be sent to the intended recipients w" +
				"ith a link to where they can retrieve the file.";
			// 
			// grpEmail
			// 
			this.grpEmail.Controls.Add(this.txtBody);
			this.grpEmail.Controls.Add(this.txtSubject);
			this.grpEmail.Controls.Add(this.txtTo);
			this.grpEmail.Controls.Add(this.label3);
			this.grpEmail.Controls.Add(this.label2);
			this.grpEmail.Controls.Add(this.label1);
			this.grpEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpEmail.Location = new System.Drawing.Point(8, 216);
			this.grpEmail.Name = "grpEmail";
			this.grpEmail.Size = new System.Drawing.Size(368, 136);
			this.grpEmail.TabIndex = 26;
			this.grpEmail.TabStop = false;
			this.grpEmail.Text = "Accompanying email";
			// 
			// txtBody
			// 
			this.txtBody.AcceptsReturn = true;
			this.txtBody.Location = new System.Drawing.Point(72, 72);
			this.txtBody.Multiline = true;
			this.txtBody.Name = "txtBody";
			this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtBody.Size = new System.Drawing.Size(288, 56);
			this.txtBody.TabIndex = 6;
			this.txtBody.Text = "";
			// 
			// txtSubject
			// 
			this.txtSubject.Location = new System.Drawing.Point(72, 48);
			this.txtSubject.Name = "txtSubject";
			this.txtSubject.Size = new System.Drawing.Size(288, 20);
			this.txtSubject.TabIndex = 5;
			this.txtSubject.Text = "";
			// 
			// txtTo
			// 
			this.txtTo.Location = new System.Drawing.Point(72, 24);
			this.txtTo.Name = "txtTo";
			this.txtTo.Size = new System.Drawing.Size(288, 20);
			this.txtTo.TabIndex = 3;
			this.txtTo.Text = "Seperate multiple recipients with ';'s";
			this.txtTo.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtTo_DragDrop);
			this.txtTo.Enter += new System.EventHandler(this.txtTo_Enter);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Message:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Subject:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "To:";
			// 
			// frmContextAttachment
			// 
			this.AcceptButton = this.btnAttach;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(386, 400);
			this.Controls.Add(this.grpEmail);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSettings);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.grpOptions);
			this.Controls.Add(this.btnAttach);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmContextAttachment";
			this.Text = "BIGMAIL attachments";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmContextAttachment_Closing);
			this.Load += new System.EventHandler(this.frmContextAttachment_Load);
			this.grpOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numDays)).EndInit();
			this.grpEmail.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private void frmContextAttachment_Load(object sender, System.EventArgs e)
		{
			try
			{
				filePath = gVar.FileName;
				// Path.GetFileName keeps only the last segment, e.g. "C:\docs\a.zip" gives
				// "a.zip".
				fileName = Path.GetFileName(filePath);
				txtFileName.Text = fileName;
				cmbEncryption.Items.Add("None");
				cmbEncryption.Items.Add("DES");
				cmbEncryption.Items.Add("TripleDES");
				cmbEncryption.Items.Add("RC2");
				cmbEncryption.Items.Add("AES 256-bit");
				cmbEncryption.SelectedItem = "None";
				// Licensing is a plain string comparison, so any value other than "Licensed"
				// leaves the expiry controls disabled with "in 2 days" preselected.
				if(gVar.Registered == "Licensed")
				{
					radDays.Enabled = true;
					radNever.Enabled = true;
					radReceipt.Enabled = true;
					numDays.Enabled = true;
				}
				// Boolean.Parse accepts only "True"/"False" text; any other value throws to the
				// catch, which skips the timer setup below.
				chkNotify.Checked = Boolean.Parse(gVar.Notify);
				// Fires once after two seconds on a thread-pool thread; the infinite period means
				// it never repeats.
				updateTimer = new System.Threading.Timer(new TimerCallback(checkUpdate), null, TimeSpan.FromSeconds(2), Timeout.InfiniteTimeSpan);
			}
				//code to handle errors
			catch
			{
				MessageBox.Show("Error loading BIGMAIL","BIGMAIL");
			}
		}

		private void btnWab_Click(object sender, System.EventArgs e)
		{
			try
			{
				string programFiles;
				// Starts wab.exe from the Program Files folder named by the environment variable;
				// any failure is ignored.
				programFiles = System.Environment.GetEnvironmentVariable("programfiles");
				string WABEXE;
				WABEXE = "\\outlook express\\wab.exe";
				System.Diagnostics.Process.Start(programFiles+WABEXE);
			}
			//code to handle errors
			catch
			{
			}
		}

		private void btnAttach_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(!Directory.Exists(gVar.TempDir))
				{
					Directory.CreateDirectory(gVar.TempDir);
				}
				// An existing copy is reset to Normal attributes first so that a read-only
				// leftover can still be overwritten.
				if(File.Exists(gVar.TempDir+fileName))
				{
					File.SetAttributes(gVar.TempDir+fileName,FileAttributes.Normal);
				}
				File.Copy(filePath,gVar.TempDir+fileName,true);
				// Clears attributes such as read-only on the new copy so the Closing handler can
				// delete it later.
				File.SetAttributes(gVar.TempDir+fileName,FileAttributes.Normal);
                // Unlicensed copies may continue only when the server and server type match the
                // built-in defaults.
                if (gVar.Registered == "Licensed" || correctDefaults())
				{
					string[] mails = txtTo.Text.Split(';');
					bool valid = true;
					foreach(string mail in mails)
					{
						if(!Regex.IsMatch(mail, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"))
						{
							valid = false;
						}
					}
					if(valid)
					{
						gVar.Notify = chkNotify.Checked.ToString();
						string expDays = "";
						if(radNever.Checked)
						{
							expDays = "Never";
						}
						else if(radReceipt.Checked)
						{
							expDays = "On receipt";
						}
						else if(radDays.Checked)
						{
							// The expiry is sent as text: a day count such as "2", or the words
							// "Never" or "On receipt".
							expDays = numDays.Value.ToString();
						}
						frmUpload frm;
						using (new EnableThemingInScope(true))
						{
							frm = new frmUpload(gVar);
							frm.CreateControl();
							frm.Show();
						}
						// The form is hidden while the upload runs, and it closes only if
						// frmUpload reports Finished.
						this.Visible = false;
						frm.UploadAndMail(fileName,cmbEncryption.Text,txtPass.Text,expDays,txtTo.Text,txtSubject.Text,txtBody.Text);
						if(frm.Finished)
						{
							this.Close();
						}
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("Incorrect format of email address");
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Only the BIGMAIL ftp server may be used in the freeware version,\r\nopen BIGMAIL settings to select the correct server");
				}
			}
			//code to handle errors
			catch(Exception ex)
			{
				// Closing here also runs the Closing handler, which removes the temp copy.
				MessageBox.Show(ex.Message);
				this.Close();
			}
		}

		/// <summary>
		/// Returns true only when both the server and the server type equal their default
		/// constants.
		/// </summary>
		private bool correctDefaults()
		{
			bool correct = true;
			if(gVar.Server != gVar.CBigMailServer || gVar.ServerType != gVar.CServerType)
			{
				correct = false;
			}
			return correct;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Close();
			}
				//code to handle errors
			catch
			{
			}
		}

		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(!gVar.SettingsOpen)
				{
					frmSettings frm = null;
					using (new EnableThemingInScope(true))
					{
						frm = new frmSettings(gVar);
						frm.CreateControl();
						frm.ShowDialog();
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("A settings window is already open.", "BIGMAIL");
				}
			}
				//code to handle errors
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void cmbEncryption_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Unlicensed copies are limited to None or DES; any other choice is replaced with DES
			// after a message.
			if(gVar.Registered != "Licensed" && cmbEncryption.Text != "DES" && cmbEncryption.Text != "None")
			{
				System.Windows.Forms.MessageBox.Show("Only DES is available in the freeware version of BIGMAIL.");
				cmbEncryption.Text = "DES";
			}
			// A password is entered only when an encryption method is chosen.
			if(cmbEncryption.Text == "None")
			{
				txtPass.Enabled = false;
			}
			else
			{
				txtPass.Enabled = true;
			}
		}

		private void frmContextAttachment_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				//if the file exists, delete it
				if(File.Exists(gVar.TempDir+fileName))
				{
					File.Delete(gVar.TempDir+fileName);	
				}
			}
			catch
			{
			}
		}

		private void txtTo_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				// A dropped string replaces the whole recipient list rather than being appended.
				txtTo.Text = e.Data.GetData(DataFormats.StringFormat).ToString();
			}
				//code to handle errors
			catch
			{
			}
		}

		private void txtTo_Enter(object sender, System.EventArgs e)
		{
			try
			{
				// Clears the placeholder hint on first focus so it is not validated as an address.
				if(txtTo.Text == "Seperate multiple recipients with ';'s")
				{
					txtTo.Text = "";
				}
			}
				//code to handle errors
			catch
			{
				
			}
		}

		private void checkUpdate(object state)
		{
			try
			{
				// Runs on the timer thread; the update runs only when AutoUpdate parses as true,
				// and all errors, including parse errors, are swallowed.
				if(Boolean.Parse(gVar.AutoUpdate))
				{
					frmUpdate frm = new frmUpdate(gVar);
					try
					{
						frm.runUpdate(true);
					}
						//code to handle errors
					catch
					{
						// A failed update closes the update form it created.
						frm.Close();
					}
				}
			}
				//code to handle errors
			catch
			{
			}
		}

		/// <summary>
		/// Follows the same checks and upload steps as btnAttach_Click but does not make the temp
		/// copy, and shows a generic error message on failure.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(gVar.Registered == "Licensed" || correctDefaults())
				{
					string[] mails = txtTo.Text.Split(';');
					bool valid = true;
					foreach(string mail in mails)
					{
						if(!Regex.IsMatch(mail, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"))
						{
							valid = false;
						}
					}
					if(valid)
					{
						gVar.Notify = chkNotify.Checked.ToString();
						string expDays = "";
						if(radNever.Checked)
						{
							expDays = "Never";
						}
						else if(radReceipt.Checked)
						{
							expDays = "On receipt";
						}
						else if(radDays.Checked)
						{
							expDays = numDays.Value.ToString();
						}
						frmUpload frm;
						using (new EnableThemingInScope(true))
						{
							frm = new frmUpload(gVar);
							frm.CreateControl();
							frm.Show();
						}
						this.Visible = false;
						frm.UploadAndMail(fileName,cmbEncryption.Text,txtPass.Text,expDays,txtTo.Text,txtSubject.Text,txtBody.Text);
						if(frm.Finished)
						{
							this.Close();
						}
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("Incorrect format of email address");
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Only the BIGMAIL ftp server may be used in the freeware version,\r\nopen BIGMAIL settings to select the correct server");
				}
			}
			//code to handle errors
			catch
			{
				MessageBox.Show("Error loading BIGMAIL","BIGMAIL");
			}
		}
	}
}
