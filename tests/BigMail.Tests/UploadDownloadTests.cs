/*
 * Tests that drive CmnUpload and CmnDownload directly against a local server folder and a mailbox
 * folder taken from the environment. Each test gets a fresh Globals from the constructor. The Send
 * helper writes a patterned file, attaches it to a new mail, uploads it, and parses the resulting
 * .bmc into 17 fields. Those fields feed the download calls and the assertions on the server's
 * per-user list file, the mail body, notification mail and the receive window's controls.
 */
using System;
using System.Collections;
using System.IO;
using BigMailCmn;
using CyberMint.Logical;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BigMail.Tests
{
	/// <summary>
	/// The rules beneath sending and receiving, through CmnUpload and CmnDownload directly (the
	/// licensed paths included).
	/// </summary>
	public class UploadDownloadTests : IDisposable
	{
		/// <summary>
		/// Built fresh in the constructor, since xUnit creates a new instance for each test.
		/// </summary>
		private Globals g;
		private string mailbox = Environment.GetEnvironmentVariable("BIGMAIL_MAILBOX");

		public UploadDownloadTests()
		{
			// UI state is reset and the freeware registration is made before Globals is built and
			// its settings are initialised.
			Ui.Reset();
			HostTests.RegisterFreeware();
			g = new Globals();
			new SettingsInit().Initialise(g);
			// The temp folder path is read from g only after Initialise has run.
			Directory.CreateDirectory(g.TempDir);
		}

		/// <summary>
		/// Closes the forms a test left open, such as the receive window.
		/// </summary>
		public void Dispose() { Ui.CloseAll(); }

		/// <summary>Sends a file from a new mail; returns the mail and the .bmc's fields.</summary>
		private Outlook.MailItem Send(string name, int size, string encryption, string[] config)
		{
			byte[] data = new byte[size];
			// Bytes cycle 0 to 6 (byte 10 holds 3), so the data is not all zero and a round trip
			// that changed size or order shows up.
			for (int i = 0; i < size; i++)
				data[i] = (byte)(i % 7);
			File.WriteAllBytes(g.TempDir + name, data);
			Outlook.MailItem mail = (Outlook.MailItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olMailItem);
			Outlook.Attachment att = mail.Attachments.Add(g.TempDir + name, Type.Missing, Type.Missing, Type.Missing);
			// The "2" passed here reappears in the list line just before the stored file name, as
			// asserted in the first test.
			new CmnUpload(g).UploadAttachment(null, mail, att, encryption, "pw", "2");
			string bmcPath = g.TempDir + "received.bmc";
			// After upload, the first attachment is the .bmc.
			mail.Attachments[1].SaveAsFile(bmcPath);
			string content = (string)Ui.Call(new Connect(), "isBmc", bmcPath);
			Logic l = new Logic();
			// Fields 4 and 5 are split at ";-;" and all others at ";". The caller's array needs at
			// least 17 slots.
			for (int n = 0; n < 17; n++)
				config[n] = l.nextSubString(ref content, n == 4 || n == 5 ? ";-;" : ";");
			return mail;
		}

		[Fact]
		public void FirstUploadWritesListHeaderAndEachUploadItsLine()
		{
			string[] config = new string[17];
			Outlook.MailItem mail = Send("a.txt", 1000, "None", config);
			Send("b.txt", 2000, "DES", new string[17]);
			string[] lines = File.ReadAllText(Path.Combine(SendReceiveTests.ServerRoot, "users/user@example.com.txt")).Split(new string[] { "\r\n" }, StringSplitOptions.None);
			// Splitting at CRLF gives four parts: the header, one line per upload and an empty
			// tail after the final CRLF.
			Assert.Equal(4, lines.Length);
			// DateTime.Parse throws, failing the test, unless the header ends in a date.
			DateTime.Parse(lines[0].Substring(lines[0].LastIndexOf(";") + 1));
			Assert.EndsWith(";2;" + config[8] + ";a.txt;None;1000;", lines[1]);
			Assert.Contains(";b.txt;DES;2000;", lines[2]);
			Assert.Equal("BigMail", config[0]);
			Assert.Equal("False", config[16]);
			// config[8] names the stored .dat, and a .bmc of the same name sits beside it on the
			// server.
			Assert.True(File.Exists(Path.Combine(SendReceiveTests.ServerRoot, config[8].Replace(".dat", ".bmc"))));
			Assert.Contains("a.txt.bmc", mail.Body);
		}

		[Fact]
		public void LicensedTripleDesCompressedOverHttpRoundTripsAndNotifiesSender()
		{
			g.Registered = "Licensed";
			g.Compress = "True";
			g.Notify = "True";
			ArrayList servers = new ArrayList();
			// Only index 12, "http", is set. It reappears as config[12] in the .bmc.
			servers.Add(new string[] { "localhost/", "", "", "", "", "", "", "", "", "", "", "", "http" });
			g.ServerArray = servers;
			string[] config = new string[17];
			Outlook.MailItem mail = Send("c.bin", 70000, "TripleDES", config);
			Assert.Equal("http", config[12]);
			Assert.Equal("True", config[16]);
			Assert.Contains("http://localhost/download.aspx?file=" + config[8], mail.Body);

			new CmnDownload(g).DownloadAttachment(mail, mail.Attachments[1], config, "pw", "c.bin.bmc", "", true, true, true, null);
			Assert.Equal("c.bin", mail.Attachments[1].FileName);
			Assert.Equal(70000, mail.Attachments[1].Size);
			// The download must both reattach the file and send a notification, which shows up as
			// a mailbox folder addressed to the sender.
			Assert.True(g.Attached);
			Assert.Contains(Directory.GetDirectories(mailbox), delegate(string folder) { return Outlook.MailItem.Load(folder).To == "user@example.com"; });
		}

		[Fact]
		public void WrongPasswordAttachesNothingAndSavesToDiskWithoutNotifying()
		{
			string[] config = new string[17];
			Outlook.MailItem mail = Send("d.bin", 5000, "DES", config);
			Exception ex = Assert.ThrowsAny<Exception>(() =>
				new CmnDownload(g).DownloadAttachment(mail, mail.Attachments[1], config, "wrong", "d.bin.bmc", "", true, true, false, null));
			// The failed attempt leaves the .bmc attached.
			Assert.Contains("password", ex.Message);
			Assert.Equal("d.bin.bmc", mail.Attachments[1].FileName);

			string saveDir = g.TempDir + "saved" + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(saveDir);
			config[15] = "True";
			new CmnDownload(g).DownloadAttachment(mail, mail.Attachments[1], config, "pw", "d.bin.bmc", saveDir, false, false, false, null);
			Assert.Equal(5000, new FileInfo(saveDir + "d.bin").Length);
			Assert.Equal(1, mail.Attachments.Count);
			// With notify off, no new folder is added to the mailbox.
			Assert.False(Directory.Exists(mailbox) && Directory.GetDirectories(mailbox).Length > 1);
		}

		[Fact]
		public void ReceiveWindowNeedsNoPasswordForNoneAndDownloadNeedsReattachOrSave()
		{
			Outlook.MailItem mail = Send("e.txt", 100, "None", new string[17]);
			string bmcPath = g.TempDir + "e.txt.bmc";
			mail.Attachments[1].SaveAsFile(bmcPath);
			g.MailItem = mail;
			g.Attachment = mail.Attachments[1];
			frmReceive receive = new frmReceive(bmcPath, (string)Ui.Call(new Connect(), "isBmc", bmcPath), g);
			receive.Show();
			// With "None" encryption the password box is disabled.
			Assert.False(Ui.Get<System.Windows.Forms.TextBox>(receive, "txtPass").Enabled);
			System.Windows.Forms.Button download = Ui.Get<System.Windows.Forms.Button>(receive, "btnDownload");
			Ui.Get<System.Windows.Forms.CheckBox>(receive, "chkReattach").Checked = false;
			// Download stays disabled unless reattach or save is checked.
			Assert.False(download.Enabled);
			Ui.Get<System.Windows.Forms.CheckBox>(receive, "chkSave").Checked = true;
			Assert.True(download.Enabled);

			// Saving only, with the folder dialog cancelled, leaves the mail as it was.
			Ui.Later(500, delegate
			{
				// Runs 500 ms after scheduling and cancels any modal form, which here is the
				// folder dialog opened by the click.
				foreach (System.Windows.Forms.Form f in Ui.OpenForms())
					if (f.Modal)
						f.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			});
			Ui.Click(receive, "btnDownload_Click");
			Assert.Equal("e.txt.bmc", mail.Attachments[1].FileName);
		}
	}
}
