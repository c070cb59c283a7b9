/*
 * Uploads a small file to one saved server, downloads it back, compares the two and deletes it,
 * listing each step and marking it OK or failed; everything runs on the UI thread, so show pumps
 * messages to keep the list drawn.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BigMailCmn;

namespace BigMail
{
	/// <summary>
	/// Tests a server with a real round trip of a small file, showing each step and whether it
	/// worked.
	/// </summary>
	public class frmTest : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstSteps;
		private System.Windows.Forms.Button btnClose;
		private Globals gVar;

		public frmTest(Globals GV)
		{
			InitializeComponent();

			gVar = GV;
		}

		private void InitializeComponent()
		{
			this.lstSteps = new System.Windows.Forms.ListBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstSteps
			// 
			this.lstSteps.Location = new System.Drawing.Point(8, 8);
			this.lstSteps.Name = "lstSteps";
			this.lstSteps.Size = new System.Drawing.Size(336, 108);
			this.lstSteps.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(272, 124);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 32);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// frmTest
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(352, 164);
			this.Controls.Add(this.lstSteps);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmTest";
			this.Text = "BIGMAIL server test";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Both entry points run the same test; HTTP or FTP is chosen by the server record, not by
		/// which one is called.
		/// </summary>
		public void RunFtpTest(string server)
		{
			runTest(server);
		}

		public void RunHttpTest(string server)
		{
			runTest(server);
		}

		/// <summary>
		/// Uploads a small file with the server's saved details, downloads it back, compares it
		/// and deletes it. The first step that fails ends the test.
		/// </summary>
		private void runTest(string server)
		{
			string[] record = CmnUpload.ServerRecord(gVar, server);
			string remoteFile = "bigmail_test.txt";
			string localFile = gVar.TempDir + remoteFile;
			string backFile = gVar.TempDir + "bigmail_test_back.txt";
			string step = "Connecting to " + server;
			bool connected = false;
			try
			{
				if (record == null)
					throw new Exception("no details are saved for this server");
				if (!Directory.Exists(gVar.TempDir))
					Directory.CreateDirectory(gVar.TempDir);
				File.WriteAllText(localFile, "BIGMAIL server test " + DateTime.Now.ToString("u"));
				// List slots follow the order of the show calls: 0 connecting, 1 upload, 2
				// download, 3 delete, 4 the verdict, and the index writes below overwrite those
				// lines.
				show(step);
				step = "Uploading a test file";
				show(step);
				CmnUpload.Transfer(gVar, record, true, localFile, remoteFile, remoteFile);
				// A Transfer that returns without throwing proves both the connection and the
				// upload, so both lines turn OK together.
				connected = true;
				lstSteps.Items[0] = "Connecting to " + server + ": OK";
				lstSteps.Items[1] = step + ": OK";
				step = "Downloading the test file";
				show(step);
				CmnUpload.Transfer(gVar, record, false, backFile, remoteFile, remoteFile);
				if (File.ReadAllText(backFile) != File.ReadAllText(localFile))
					throw new Exception("the file came back changed");
				lstSteps.Items[2] = step + ": OK";
				step = "Deleting the test file";
				show(step);
				if (!deleteFile(record, remoteFile))
					throw new Exception("the server refused");
				lstSteps.Items[3] = step + ": OK";
				show("The server works with BIGMAIL.");
			}
			catch (Exception ex)
			{
				// Before the upload succeeds, any failure is shown as a connection failure; after
				// it, the last line is the step that was running.
				if (!connected)
					lstSteps.Items[0] = "Cannot connect to " + server + ": " + ex.Message;
				else
					lstSteps.Items[lstSteps.Items.Count - 1] = step + ": failed, " + ex.Message;
				show("The server test failed.");
			}
			finally
			{
				// Only the local copies are removed; the remote file stays if the test stops
				// before the delete step.
				if (File.Exists(localFile))
					File.Delete(localFile);
				if (File.Exists(backFile))
					File.Delete(backFile);
			}
		}

		private bool deleteFile(string[] record, string remoteFile)
		{
			int message;
			// Indexes as in the default record SettingsInit builds: 0 server, 1 port, 3 directory,
			// 4 passive flag, 5 and 6 password and username, 12 server type.
			if (record[12] == "http")
				return new BigMailCmn.Http.httpWrap().DeleteFile(record[0] + gVar.CUploadPage, remoteFile, out message);
			return new BigMailCmn.Ftp.ftpSocketsWrap().DeleteFile(record[0], int.Parse(record[1]), record[6], record[5], bool.Parse(record[4]), record[3] + remoteFile, out message);
		}

		private void show(string text)
		{
			lstSteps.Items.Add(text);
			Application.DoEvents();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
