/*
 * Checks a server for a newer version of the add-in, downloads the installer and starts a silent
 * Windows Installer reinstall, showing progress on this form. runUpdate does all the work on the
 * UI thread. It runs HW.Download through an asynchronous delegate and polls it with Sleep and
 * DoEvents so the form stays responsive. While polling it copies HW's status, percent, byte counts
 * and rate into the labels. switchControls turns each status text into the banner picture and the
 * Pause/Resume buttons. Pause and closing call HW.EndTransfer, and Resume calls runUpdate again
 * with Resuming set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using BigMailCmn.Http;

namespace BigMail
{
	/// <summary>
	/// Summary description for frmUpdate.
	/// </summary>
	public class frmUpdate : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picPause;
		private System.Windows.Forms.PictureBox picComms;
		private System.Windows.Forms.Button btnHide;
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnResume;
		private System.Windows.Forms.Button btnPause;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.PictureBox picUpdate;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label lblRate;
		private System.Windows.Forms.PictureBox picError;

		/// <summary>
		/// Replaced on every runUpdate call and null until the first one; the Closing and Pause
		/// handlers check for null before using it.
		/// </summary>
		private BigMailCmn.Http.httpWrap HW;
		private BigMailCmn.Globals gVar;			///Global variable container		
		/// <summary>
		/// When true, a failed check closes the form instead of showing an error; Resume reruns
		/// with the same value.
		/// </summary>
		private bool hidden;
		/// <summary>
		/// Set only by the Resume button so runUpdate skips the prompts and downloads at once;
		/// cleared again once the download starts.
		/// </summary>
		private bool Resuming = false;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmUpdate(BigMailCmn.Globals GV)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmUpdate));
			this.picPause = new System.Windows.Forms.PictureBox();
			this.picComms = new System.Windows.Forms.PictureBox();
			this.btnHide = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnResume = new System.Windows.Forms.Button();
			this.btnPause = new System.Windows.Forms.Button();
			this.lblProgress = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.picUpdate = new System.Windows.Forms.PictureBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.picError = new System.Windows.Forms.PictureBox();
			this.lblRate = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// picPause
			// 
			this.picPause.Image = ((System.Drawing.Bitmap)(resources.GetObject("picPause.Image")));
			this.picPause.Location = new System.Drawing.Point(0, 0);
			this.picPause.Name = "picPause";
			this.picPause.Size = new System.Drawing.Size(304, 56);
			this.picPause.TabIndex = 63;
			this.picPause.TabStop = false;
			this.picPause.Visible = false;
			// 
			// picComms
			// 
			this.picComms.Image = ((System.Drawing.Bitmap)(resources.GetObject("picComms.Image")));
			this.picComms.Location = new System.Drawing.Point(0, 0);
			this.picComms.Name = "picComms";
			this.picComms.Size = new System.Drawing.Size(304, 56);
			this.picComms.TabIndex = 62;
			this.picComms.TabStop = false;
			// 
			// btnHide
			// 
			this.btnHide.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnHide.Image")));
			this.btnHide.Location = new System.Drawing.Point(8, 200);
			this.btnHide.Name = "btnHide";
			this.btnHide.Size = new System.Drawing.Size(64, 32);
			this.btnHide.TabIndex = 61;
			this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
			// 
			// btnDone
			// 
			this.btnDone.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnDone.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnDone.Image")));
			this.btnDone.Location = new System.Drawing.Point(216, 200);
			this.btnDone.Name = "btnDone";
			this.btnDone.Size = new System.Drawing.Size(72, 32);
			this.btnDone.TabIndex = 60;
			this.btnDone.Visible = false;
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.Location = new System.Drawing.Point(216, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 59;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnResume
			// 
			this.btnResume.Enabled = false;
			this.btnResume.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnResume.Image")));
			this.btnResume.Location = new System.Drawing.Point(136, 200);
			this.btnResume.Name = "btnResume";
			this.btnResume.Size = new System.Drawing.Size(72, 32);
			this.btnResume.TabIndex = 58;
			this.btnResume.Visible = false;
			this.btnResume.Click += new System.EventHandler(this.btnResume_Click);
			// 
			// btnPause
			// 
			this.btnPause.Enabled = false;
			this.btnPause.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnPause.Image")));
			this.btnPause.Location = new System.Drawing.Point(136, 200);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(72, 32);
			this.btnPause.TabIndex = 57;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// lblProgress
			// 
			this.lblProgress.Location = new System.Drawing.Point(8, 176);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(200, 16);
			this.lblProgress.TabIndex = 55;
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 112);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(280, 24);
			this.lblStatus.TabIndex = 54;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 144);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(280, 24);
			this.progressBar.TabIndex = 53;
			// 
			// picUpdate
			// 
			this.picUpdate.Image = ((System.Drawing.Bitmap)(resources.GetObject("picUpdate.Image")));
			this.picUpdate.Location = new System.Drawing.Point(0, 0);
			this.picUpdate.Name = "picUpdate";
			this.picUpdate.Size = new System.Drawing.Size(304, 56);
			this.picUpdate.TabIndex = 52;
			this.picUpdate.TabStop = false;
			this.picUpdate.Visible = false;
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(8, 64);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(280, 40);
			this.lblInfo.TabIndex = 64;
			this.lblInfo.Text = "If an update is available for BIGMAIL it will download and install automatically." +
				"  After installation, Outlook needs to be restarted for the updates to take effect" +
				".";
			// 
			// picError
			// 
			this.picError.Image = ((System.Drawing.Bitmap)(resources.GetObject("picError.Image")));
			this.picError.Location = new System.Drawing.Point(0, 0);
			this.picError.Name = "picError";
			this.picError.Size = new System.Drawing.Size(304, 56);
			this.picError.TabIndex = 65;
			this.picError.TabStop = false;
			this.picError.Visible = false;
			// 
			// lblRate
			// 
			this.lblRate.Location = new System.Drawing.Point(208, 176);
			this.lblRate.Name = "lblRate";
			this.lblRate.Size = new System.Drawing.Size(72, 16);
			this.lblRate.TabIndex = 66;
			// 
			// frmUpdate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(298, 240);
			this.ControlBox = false;
			this.Controls.Add(this.lblRate);
			this.Controls.Add(this.picError);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.picPause);
			this.Controls.Add(this.picComms);
			this.Controls.Add(this.btnHide);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnResume);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.picUpdate);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUpdate";
			this.Text = "BIGMAIL update";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmUpdate_Closing);
			this.Load += new System.EventHandler(this.frmUpdate_Load);
			this.ResumeLayout(false);

		}
		#endregion

		public void runUpdate(bool isHidden)
		{
			// Declared outside the try so the catch can delete a partial installer; it is assigned
			// only after the version comparison.
			string msiFile = "";
			try
			{
				// Cleared in the finally block, so the flag drops on every exit path.
				gVar.Updating = true;
				btnCancel.Visible = true;
				btnDone.Visible = false;
				string status = "Checking for updates";
				lblStatus.Text = status;
				switchControls(status);
				hidden = isHidden;

				//Get the current version of the local build
				string strLocalVersion = "";
				// Must be read before the version file is downloaded, because the download writes
				// to this same path. Comparing the old and new text shows whether an earlier
				// partial installer belongs to the current web version.
				if (File.Exists(gVar.TempDir + gVar.CVersionFile))
				{
					using (StreamReader srRead = File.OpenText(gVar.TempDir + gVar.CVersionFile))
					{
						strLocalVersion = srRead.ReadLine();
						srRead.Close();
					}
				}

				HW = new httpWrap();
				AsyncDelegateHttpDownload asyncDlg = new AsyncDelegateHttpDownload(HW.Download);
				int intHttpMessage;
				string strDownloadPage = gVar.CBigMailServer + gVar.CDownloadPage;
				// Initiate the asychronous call.
				IAsyncResult iAsync = asyncDlg.BeginInvoke(strDownloadPage, gVar.CDirUpdates + gVar.CVersionFile, gVar.TempDir + gVar.CVersionFile, false, false, "",  out intHttpMessage, null, null); 
				while (!iAsync.IsCompleted)
				{
					Thread.Sleep(1);
					Application.DoEvents();
				}

				// EndInvoke returns Download's result and rethrows any exception it raised, which
				// the catch below handles.
				bool blnDone = asyncDlg.EndInvoke(out intHttpMessage, iAsync);

				if (blnDone)
				{
					string strWebVersion;
					using (StreamReader srWebReader = File.OpenText(gVar.TempDir + gVar.CVersionFile))
					{
						strWebVersion = srWebReader.ReadLine();
						srWebReader.Close();
					}

					// left is the server version and right the installed one.
					string left = strWebVersion;
					string right = gVar.BigmailVersion;
					CyberMint.Logical.Logic splitter = new CyberMint.Logical.Logic();
					bool isNewer = false;
					int[] r = new int[4];
					int[] l = new int[4];
					for (int i = 0; i < 4; i++) 
					{
						r[i] = int.Parse(splitter.nextSubString(ref right,"."));
						l[i] = int.Parse(splitter.nextSubString(ref left,"."));

						if (l[i] > r[i])
						{
							isNewer = true;
							break;
						}
						else if (l[i] < r[i])
						{
							break;
						}
					}
					msiFile = gVar.CMsiFile;
					if (isNewer)
					{
						bool doResume = false;
						// Resuming is offered only when the recorded version matches the new web
						// version and gVar.Resume is on.
						if (strLocalVersion == strWebVersion && gVar.Resume)
						{
							doResume = true;
						}
						bool Download = false;
						if (Resuming)
							Download = true;
						if (!Resuming)
						{
							if (doResume)
							{
								// No deletes the partial file and starts over, and Yes resumes.
								// Cancel leaves Download false, so nothing is fetched.
								DialogResult Result = MessageBox.Show("An update for BIGMAIL has been partially downloaded. Do you wish to resume the download now?\r\nClick Yes to resume, or No to restart the download.", "BIGMAIL", MessageBoxButtons.YesNoCancel);
								if (Result == System.Windows.Forms.DialogResult.No)
								{
									if (File.Exists(gVar.TempDir + msiFile))
									{
										File.Delete(gVar.TempDir + msiFile);
									}
									doResume = false;
									Download = true;
								}
								else if (Result == System.Windows.Forms.DialogResult.Yes)
								{
									Download = true;
								}
							}
							else
							{
								DialogResult Result = MessageBox.Show("There is an update available for BIGMAIL.\r\nDo you wish to download and install it now?", "BIGMAIL", MessageBoxButtons.YesNo);
								if (Result == System.Windows.Forms.DialogResult.Yes)
								{
									Download = true;
								}
							}
						}
						if (Download)
						{
							// Initiate the asychronous call.
							iAsync = asyncDlg.BeginInvoke(gVar.Server + gVar.CDownloadPage, gVar.CDirUpdates + msiFile, gVar.TempDir + msiFile, doResume, bool.Parse(gVar.Compress), msiFile, out intHttpMessage, null, null);
							Resuming = false;
							string strCurrentStatus = "";
							while (!iAsync.IsCompleted)
							{
								// Labels and buttons are rebuilt only when the status text
								// changes.
								if (HW.Status != strCurrentStatus)
								{
									strCurrentStatus = HW.Status;
									lblStatus.Text = HW.Status;
									switchControls(strCurrentStatus);
								}
								if (HW.Status.IndexOf("Downloading") != -1)
								{
									this.Text = "Downloading (" + HW.Percent.ToString() + "%)";
									progressBar.Value = HW.Percent;
									// Byte counts are shown in whole kilobytes by integer
									// division, so 1,536,000 of 3,000,000 bytes reads "1500kb of
									// 2929kb".
									lblProgress.Text = (HW.BytesTransferred / 1024).ToString() + "kb of " + (HW.BytesTotal / 1024).ToString() + "kb transferred";
									lblRate.Text = HW.Rate.ToString() + "kb/s";
								}
								Thread.Sleep(1);
								Application.DoEvents();
							}

							blnDone = asyncDlg.EndInvoke(out intHttpMessage, iAsync);
							// A final refresh after completion, because the loop may exit before
							// showing the last status and percent.
							strCurrentStatus = HW.Status;
							lblStatus.Text = strCurrentStatus;
							switchControls(strCurrentStatus);
							this.Text = "Downloading (" + HW.Percent.ToString() + "%)";
							progressBar.Value = HW.Percent;
							lblProgress.Text = (HW.BytesTransferred / 1024).ToString() + "kb of " + (HW.BytesTotal / 1024).ToString() + "kb transferred";
							lblRate.Text = HW.Rate.ToString() + "kb/s";
							if (blnDone)
							{
								strCurrentStatus = "Silent installation has commenced";
								lblStatus.Text = strCurrentStatus;
								switchControls(strCurrentStatus);
								try
								{
									// REINSTALL=ALL with REINSTALLMODE=vomus reinstalls every
									// feature, /qn+ shows no UI except a final dialog, and
									// REBOOT=Suppress prevents a restart. Process.Start does not
									// wait for the install to finish.
									System.Diagnostics.Process.Start("Msiexec.exe", "/i \"" + gVar.TempDir + msiFile + "\" REINSTALL=ALL REINSTALLMODE=vomus /qn+ REBOOT=Suppress");
								}
								catch(Exception ex)
								{
									strCurrentStatus = "Error starting the installation: " + ex.Message;
									lblStatus.Text = strCurrentStatus;
									switchControls(strCurrentStatus);
								}
							}
							else
							{
								// A "Paused" result came from the Pause button ending the
								// transfer, so the pause state and the Resume button are left in
								// place rather than marked as an error.
								if (strCurrentStatus != "Paused")
								{
									strCurrentStatus = "Error downloading update";
									lblStatus.Text = strCurrentStatus;
									switchControls(strCurrentStatus);
								}
							}
						}
					}
					else
					{
						lblStatus.Text = "No updates available";
						switchControls("Done");
					}
				}
				else
				{
					// A failed version-file download is routed to the catch's generic error
					// handling.
					throw new Exception();
				}
				// Resuming is still true here only when a Resume run found no newer version, since
				// every download clears it.
				if (!Resuming)
				{
					if (HW.Status == "Done")
					{
						btnCancel.Visible = false;
						btnDone.Visible = true;
					}
				}
			}
			catch
			{
				// The partial installer is deleted in both branches, so a later resume starts from
				// nothing.
				if (hidden)
				{
					this.Close();
				}
				else
				{
					lblStatus.Text = "Error checking for updates";
					switchControls("Error");
				}
				if (File.Exists(gVar.TempDir + msiFile))
				{
					File.Delete(gVar.TempDir + msiFile);
				}
			}
			finally
			{
				gVar.Updating = false;
			}
		}

		private void switchControls(string status)
		{
			// Only the text before the first space selects the layout: "Checking for updates"
			// gives "Checking", and "Error starting the installation: ..." gives "Error". Any
			// unlisted first word falls to default, which shows the error banner and the Resume
			// button.
			string[] st = status.Split(" ".ToCharArray());
			string strNextStatus = st[0];
			switch (strNextStatus)
			{
				case "Connecting":
				case "Checking":
				case "Resuming...":
				case "Resume":
					picComms.Visible = true;
					picUpdate.Visible = false;
					picPause.Visible = false;
					picError.Visible = false;
					btnPause.Enabled = false;
					btnResume.Enabled = false;
					btnPause.Visible = true;
					btnResume.Visible = false;
					break;
				case "Downloading":
					picComms.Visible = false;
					picUpdate.Visible = true;
					picPause.Visible = false;
					picError.Visible = false;
					btnPause.Visible = true;
					btnResume.Visible = false;
					// Pause and Resume are enabled only when gVar.Resume allows resuming.
					if (gVar.Resume)
					{
						btnPause.Enabled = true;
						btnResume.Enabled = true;
					}
					break;
				case "Paused":
					picComms.Visible = false;
					picUpdate.Visible = false;
					picPause.Visible = true;
					picError.Visible = false;
					btnPause.Visible = false;
					btnResume.Visible = true;
					if (gVar.Resume)
					{
						btnPause.Enabled = true;
						btnResume.Enabled = true;
					}
					break;
				case "Pausing":
					picComms.Visible = false;
					picUpdate.Visible = true;
					picPause.Visible = false;
					picError.Visible = false;
					btnPause.Enabled = false;
					btnResume.Enabled = false;
					btnPause.Visible = false;
					btnResume.Visible = true;
					break;
				case "Done":
				// "Silent" matches "Silent installation has commenced" and shares the Done layout.
				case "Silent":
					picComms.Visible = false;
					picUpdate.Visible = false;
					picPause.Visible = true;
					picError.Visible = false;
					btnPause.Enabled = false;
					btnResume.Enabled = false;
					break;
				case "Decrypting":
					picComms.Visible = false;
					picUpdate.Visible = true;
					picPause.Visible = false;
					picError.Visible = false;
					btnPause.Enabled = false;
					btnResume.Enabled = false;
					break;

				case "Error":
					picComms.Visible = false;
					picUpdate.Visible = false;
					picPause.Visible = false;
					picError.Visible = true;
					btnPause.Enabled = false;
					btnResume.Enabled = false;
					btnPause.Visible = true;
					btnResume.Visible = false;
					break;

				default:
					picComms.Visible = false;
					picUpdate.Visible = false;
					picPause.Visible = false;
					picError.Visible = true;
					btnPause.Visible = false;
					btnResume.Visible = true;
					if (gVar.Resume)
					{
						btnPause.Enabled = true;
						btnResume.Enabled = true;
					}
					break;

			}
		}

		/// <summary>
		/// Calls EndTransfer on the current HW so that a download runUpdate started is told to end
		/// when the form closes.
		/// </summary>
		private void frmUpdate_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (HW != null)
			{
				HW.EndTransfer();
			}
		}

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only calls EndTransfer; the buttons change when runUpdate's polling loop next sees a new
		/// HW.Status.
		/// </summary>
		private void btnPause_Click(object sender, System.EventArgs e)
		{
			if (HW != null)
			{
				HW.EndTransfer();
			}
		}

		private void btnResume_Click(object sender, System.EventArgs e)
		{
			// Reruns the whole check with the prompts skipped; whether the file is actually
			// resumed still depends on the version match and gVar.Resume.
			Resuming = true;
			runUpdate(hidden);
		}

		private void btnHide_Click(object sender, System.EventArgs e)
		{
			// Minimizing is the only way to hide the form, since it has no control box or minimize
			// box.
			this.WindowState = FormWindowState.Minimized;
		}

		private void frmUpdate_Load(object sender, System.EventArgs e)
		{

		}
	}
}
