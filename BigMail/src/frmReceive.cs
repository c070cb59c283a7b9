/*
 * Shows the details of a received BigMail attachment and lets the user choose whether to reattach
 * it, save it to disk or remove the .bmc file before downloading. The constructor only stores the
 * .bmc path, the configuration string and the shared Globals. On Load the form takes the mail item
 * and attachment from the Globals, then splits the configuration string into a 17-slot array that
 * fills the read-only fields. The Download button passes that array, the password and the checkbox
 * choices to CmnDownload while a progress form is shown. The checkbox handlers keep Download
 * disabled unless reattach or save is chosen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Interop.Office;

using CyberMint.Logical;		// Logic

namespace BigMail
{
	/// <summary>
	/// Form giving the user a choice of: Saving, Reattaching or deleting the BigMail'ed attachment
	/// </summary>
	public class frmReceive : System.Windows.Forms.Form
	{
		#region Private members
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Label lblPass;
		private System.Windows.Forms.CheckBox chkReattach;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox grpActions;
		private System.Windows.Forms.GroupBox grpDetails;
		private System.Windows.Forms.Button btnDownload;
		private System.Windows.Forms.CheckBox chkBmc;
		private System.Windows.Forms.CheckBox chkSave;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.TextBox txtSize;
		private System.Windows.Forms.CheckBox chkNotify;
		private System.Windows.Forms.TextBox txtExpiry;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		private System.Windows.Forms.TextBox txtServer;
		/// <summary>
		/// Fields split from CfgString by position: 1 server, 7 expiry, 9 file name, 10 password
		/// mode ("None" means no password), 11 size in bytes, 15 notify flag, 16 a second boolean
		/// flag.
		/// </summary>
		private string[] config;
		private BigMailCmn.Globals gVar;
		private Outlook.MailItem mailItem;
		private Outlook.Attachment attach;
		private string CfgString;
		private string BmcPath;
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
        /// Constructs the form
        /// </summary>
        /// <param name="bmcPath">Path to attachment</param>
        /// <param name="cfgString">Configuration</param>
        /// <param name="GV">Globals object</param>
		public frmReceive(string bmcPath, string cfgString, BigMailCmn.Globals GV)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.gVar = GV;
			this.CfgString = cfgString;
			this.BmcPath = bmcPath;
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support 
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmReceive));
			this.txtPass = new System.Windows.Forms.TextBox();
			this.lblPass = new System.Windows.Forms.Label();
			this.chkReattach = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnDownload = new System.Windows.Forms.Button();
			this.grpDetails = new System.Windows.Forms.GroupBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.txtSize = new System.Windows.Forms.TextBox();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtExpiry = new System.Windows.Forms.TextBox();
			this.grpActions = new System.Windows.Forms.GroupBox();
			this.chkSave = new System.Windows.Forms.CheckBox();
			this.chkBmc = new System.Windows.Forms.CheckBox();
			this.chkNotify = new System.Windows.Forms.CheckBox();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.grpDetails.SuspendLayout();
			this.grpActions.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtPass
			// 
			this.txtPass.Location = new System.Drawing.Point(144, 24);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(112, 20);
			this.txtPass.TabIndex = 1;
			this.txtPass.Text = "";
			// 
			// lblPass
			// 
			this.lblPass.Location = new System.Drawing.Point(16, 24);
			this.lblPass.Name = "lblPass";
			this.lblPass.Size = new System.Drawing.Size(120, 16);
			this.lblPass.TabIndex = 2;
			this.lblPass.Text = "Decryption password:";
			// 
			// chkReattach
			// 
			this.chkReattach.Checked = true;
			this.chkReattach.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkReattach.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkReattach.Location = new System.Drawing.Point(32, 24);
			this.chkReattach.Name = "chkReattach";
			this.chkReattach.Size = new System.Drawing.Size(176, 16);
			this.chkReattach.TabIndex = 3;
			this.chkReattach.Text = "Reattach the file to this E-mail";
			this.chkReattach.CheckedChanged += new System.EventHandler(this.chkReattach_CheckedChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.Location = new System.Drawing.Point(288, 288);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnDownload
			// 
			this.btnDownload.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnDownload.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.Image")));
			this.btnDownload.Location = new System.Drawing.Point(208, 288);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new System.Drawing.Size(72, 32);
			this.btnDownload.TabIndex = 6;
			this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
			// 
			// grpDetails
			// 
			this.grpDetails.Controls.Add(this.txtServer);
			this.grpDetails.Controls.Add(this.txtSize);
			this.grpDetails.Controls.Add(this.txtFileName);
			this.grpDetails.Controls.Add(this.label4);
			this.grpDetails.Controls.Add(this.label3);
			this.grpDetails.Controls.Add(this.label2);
			this.grpDetails.Controls.Add(this.label1);
			this.grpDetails.Controls.Add(this.txtPass);
			this.grpDetails.Controls.Add(this.lblPass);
			this.grpDetails.Controls.Add(this.txtExpiry);;
			this.grpDetails.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpDetails.Location = new System.Drawing.Point(8, 8);
			this.grpDetails.Name = "grpDetails";
			this.grpDetails.Size = new System.Drawing.Size(352, 160);
			this.grpDetails.TabIndex = 9;
			this.grpDetails.TabStop = false;
			this.grpDetails.Text = "File details";
			// 
			// txtServer
			// 
			this.txtServer.Enabled = false;
			this.txtServer.Location = new System.Drawing.Point(96, 128);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(240, 20);
			this.txtServer.TabIndex = 10;
			this.txtServer.Text = "";
			// 
			// txtSize
			// 
			this.txtSize.Enabled = false;
			this.txtSize.Location = new System.Drawing.Point(96, 80);
			this.txtSize.Name = "txtSize";
			this.txtSize.Size = new System.Drawing.Size(240, 20);
			this.txtSize.TabIndex = 9;
			this.txtSize.Text = "";
			// 
			// txtFileName
			// 
			this.txtFileName.Enabled = false;
			this.txtFileName.Location = new System.Drawing.Point(96, 56);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(240, 20);
			this.txtFileName.TabIndex = 7;
			this.txtFileName.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 128);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Server:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Size:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 104);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Expiry:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "File name:";
			// 
			// txtExpiry
			// 
			this.txtExpiry.Enabled = false;
			this.txtExpiry.Location = new System.Drawing.Point(96, 104);
			this.txtExpiry.Name = "txtExpiry";
			this.txtExpiry.Size = new System.Drawing.Size(240, 20);
			this.txtExpiry.TabIndex = 8;
			this.txtExpiry.Text = "";
			// 
			// grpActions
			// 
			this.grpActions.Controls.Add(this.chkSave);
			this.grpActions.Controls.Add(this.chkBmc);
			this.grpActions.Controls.Add(this.chkReattach);
			this.grpActions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpActions.Location = new System.Drawing.Point(8, 176);
			this.grpActions.Name = "grpActions";
			this.grpActions.Size = new System.Drawing.Size(352, 80);
			this.grpActions.TabIndex = 10;
			this.grpActions.TabStop = false;
			this.grpActions.Text = "Actions to take after download";
			// 
			// chkSave
			// 
			this.chkSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSave.Location = new System.Drawing.Point(32, 56);
			this.chkSave.Name = "chkSave";
			this.chkSave.Size = new System.Drawing.Size(128, 16);
			this.chkSave.TabIndex = 9;
			this.chkSave.Text = "Save the file to disk";
			this.chkSave.CheckedChanged += new System.EventHandler(this.chkSave_CheckedChanged);
			// 
			// chkBmc
			// 
			this.chkBmc.Checked = true;
			this.chkBmc.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkBmc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkBmc.Location = new System.Drawing.Point(32, 40);
			this.chkBmc.Name = "chkBmc";
			this.chkBmc.Size = new System.Drawing.Size(248, 16);
			this.chkBmc.TabIndex = 8;
			this.chkBmc.Text = "Remove BigMails\' .bmc file from the E-mail";
			this.chkBmc.CheckedChanged += new System.EventHandler(this.chkBmc_CheckedChanged);
			// 
			// chkNotify
			// 
			this.chkNotify.Checked = true;
			this.chkNotify.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkNotify.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNotify.Location = new System.Drawing.Point(8, 256);
			this.chkNotify.Name = "chkNotify";
			this.chkNotify.Size = new System.Drawing.Size(344, 32);
			this.chkNotify.TabIndex = 11;
			this.chkNotify.Text = "The sender has requested a download notification, clear this box if you do not wis" + 
				"h to send a notification.";
			this.chkNotify.Visible = false;
			// 
			// folderBrowser
			// 
			this.folderBrowser.Description = "Please select the directory where the attachment will be saved.";
			// 
			// frmReceive
			// 
			this.AcceptButton = this.btnDownload;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(368, 328);
			this.Controls.Add(this.chkNotify);
			this.Controls.Add(this.grpActions);
			this.Controls.Add(this.grpDetails);
			this.Controls.Add(this.btnDownload);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmReceive";
			this.Text = "BIGMAIL attachments";
			this.Load += new System.EventHandler(this.frmReceive_Load);
			this.grpDetails.ResumeLayout(false);
			this.grpActions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void frmReceive_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Get the mailItem from gVar
				this.mailItem = gVar.MailItem;
				this.attach = gVar.Attachment;
				// Clearing the Globals references leaves this form as the only holder of the mail
				// item and attachment used by the download.
				gVar.MailItem = null;
				gVar.Attachment = null;
				// Parse the configuration string to populate the textboxes.
				Logic splitter = new Logic();

				string mailCfg = CfgString;
				config = new string[17];
				int n;
				for( n = 0; n < 17; n++)
				{
                    string delim = ";";
                    // Fields 4 and 5 are ended by ";-;" rather than ";". If the string is already
                    // empty when field 4 or 5 is reached, the loop stops and every later slot
                    // stays null.
                    if (n == 4 || n == 5)
                    {
                        if (mailCfg == "")
                        {
                            break;
                        }
                        else
                        {
                            delim = ";-;";
                        }
                    }
                    config[n] = splitter.nextSubString(ref mailCfg, delim); // Populate the array first.
				}
				try
				{
					// bool.Parse accepts "true" or "false" in any letter case. Anything else,
					// including null, throws, and the slot is rewritten to "false". This is why
					// the bool.Parse of slot 15 further down cannot throw.
					bool.Parse(config[15]);
				}
				catch
				{
					config[15] = "false"; // default false if it fails for any reason.
				}
				try
				{
					bool.Parse(config[16]);
				}
				catch
				{
					config[16] = "false"; // default false if it fails for any reason.
				}

				// Add display configuration from config string
				// File name of actual attachment from mail
				this.txtFileName.Text = config[9];
				// Server name.
				this.txtServer.Text = config[1];
				// Size from config string
				this.txtSize.Text = ((long.Parse(config[11]))/1024).ToString() + " kb";

                string myExp = "";
                
                // A whole number such as "14" is shown as "14 days", while other text, such as a
                // date, is shown unchanged. Only FormatException is caught here, so an
                // OverflowException reaches the outer handler.
                try
                {
                    int.Parse(config[7]);
                    myExp = config[7] + " days";
                }
                catch (System.FormatException)
                {
                    myExp = config[7];
                }

                this.txtExpiry.Text = myExp;

				// Disable the password text box if none is required.
				if(config[10] == "None")
					this.txtPass.Enabled = false;

				this.chkNotify.Visible = bool.Parse(config[15]);
			}
			catch(Exception ex)
			{
				// A parse failure shows its message and skips the remaining field setup, but the
				// form stays open.
				MessageBox.Show(ex.Message);
			}
		}

		// When this button is pressed it must do everything.
		private void btnDownload_Click(object sender, System.EventArgs e)
		{
			// Declared outside the try so the catch can close the progress form if anything fails.
			frmDownload dLoader = null;
			try
			{
				try
				{
                    // Display frmDownload

					using (new EnableThemingInScope(true))
					{
					dLoader = new frmDownload();
					dLoader.Show();
					}

					string savePath = "";
					// Ask for the path to save to
					if(chkSave.Checked)
					{
						// If the folder dialog is cancelled, savePath stays empty and the download
						// is still attempted when the file is to be reattached; otherwise it would
						// go nowhere, so nothing is downloaded and the mail keeps its .bmc.
						DialogResult diagResult = folderBrowser.ShowDialog();
						if(diagResult == DialogResult.OK)
						{
							// A backslash is appended to the selected folder, so "C:\Files"
							// becomes "C:\Files\".
							savePath = folderBrowser.SelectedPath + @"\";
						}
						else if(!chkReattach.Checked)
						{
							dLoader.Close();
							return;
						}
					}
					// Create a download object
					BigMailCmn.CmnDownload dLoad = new BigMailCmn.CmnDownload(gVar);
					// The form is hidden while the download runs, and only the progress form stays
					// visible.
					this.Visible = false;
					// Tell it to perform the download
					dLoad.DownloadAttachment(
						this.mailItem, 
						this.attach, 
						this.config, 
						this.txtPass.Text, 
						attach.FileName, 
						savePath, 
						this.chkReattach.Checked, 
						this.chkBmc.Checked, 
						this.chkNotify.Checked, 
						BmcPath);
                    // If the download throws, the catch below closes the progress window.
                    dLoader.Close();
				}
				catch(Exception ex)
				{
					if (dLoader != null)
						dLoader.Close();
					MessageBox.Show(ex.Message);
				}
			}
			finally
			{
				// Runs after a successful download, after an error, and after the early return
				// from a cancelled folder dialog, so this form closes in every case.
				this.Close();
			}
		}

		/// <summary>
		/// chkBmc also calls this on every change, although it does not affect the result.
		/// Unchecking both reattach and save disables Download.
		/// </summary>
		private void CheckBoxes()
		{
			// Enable the download only if at least one of reattach or save is checked.
			if(!this.chkReattach.Checked && !this.chkSave.Checked)
			{
				this.btnDownload.Enabled = false;
			}
			else
			{
				this.btnDownload.Enabled = true;
			}
		}

		private void chkReattach_CheckedChanged(object sender, System.EventArgs e)
		{
			this.CheckBoxes();
		}

		private void chkBmc_CheckedChanged(object sender, System.EventArgs e)
		{
			this.CheckBoxes();
		}

		private void chkSave_CheckedChanged(object sender, System.EventArgs e)
		{
			this.CheckBoxes();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
