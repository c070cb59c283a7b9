/*
 * Exercises the whole path of a large file. The add-in or BigMailWin records it in the user's list
 * on the server and puts a small .bmc in the mail, and the receiver's .bmc window downloads the
 * original back into the mail. MakeFile writes repeatable random files in a per-test folder, and
 * AttachWithBigMail answers the attachment window that adding a file raises. Smaller files, the
 * declined box and Cancel are shown to leave the plain attachment in the mail.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BigMailCmn;
using OutlookHost;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BigMail.Tests
{
	/// <summary>
	/// Sending a large attachment from the add-in and from BigMailWin, and receiving it from its
	/// .bmc, against the built-in server that tests/run starts.
	/// </summary>
	public class SendReceiveTests : IDisposable
	{
		/// <summary>
		/// Null when the variable is unset; ServerWindowsTests reads this field too.
		/// </summary>
		public static readonly string ServerRoot = Environment.GetEnvironmentVariable("BIGMAIL_SERVER_ROOT");
		/// <summary>
		/// A fresh folder per test instance, removed together with its files in Dispose.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), "bmtest-" + Guid.NewGuid().ToString("N"));

		public SendReceiveTests()
		{
			Ui.Reset();
			Directory.CreateDirectory(dir);
			HostTests.RegisterFreeware();
		}

		public void Dispose()
		{
			Ui.CloseAll();
			Directory.Delete(dir, true);
		}

		public string MakeFile(string name, int size)
		{
			byte[] data = new byte[size];
			// Seeding with the size makes each size give the same bytes on every run.
			new Random(size).NextBytes(data);
			string path = Path.Combine(dir, name);
			File.WriteAllBytes(path, data);
			return path;
		}

		/// <summary>Adds the file to a new mail in the host and answers the attachment window.</summary>
		public static void AttachWithBigMail(HostForm host, string path, string encryption, string password)
		{
			host.AddAttachment(path);
			frmAttachment frm = Ui.Find<frmAttachment>();
			Assert.NotNull(frm);
			// Setting SelectedItem picks the encryption by its listed text.
			Ui.Get<ComboBox>(frm, "cmbEncryption").SelectedItem = encryption;
			Ui.Get<TextBox>(frm, "txtPassword").Text = password;
			Ui.Click(frm, "btnAttach_Click");
		}

		[Fact]
		public void AddInSendsLargeAttachmentAsBmcAndReceiverGetsItBack()
		{
			string file = MakeFile("report.bin", 300 * 1024);
			HostForm host = HostTests.StartHost();
			host.NewMail();
			host.Mail.To = "friend@example.com";
			AttachWithBigMail(host, file, "DES", "secret");
			Assert.Empty(Ui.Messages);
			Assert.Equal(1, host.Mail.Attachments.Count);
			Outlook.Attachment bmc = host.Mail.Attachments[1];
			Assert.Equal("report.bin.bmc", bmc.FileName);
			// The 300 KB file is replaced by a .bmc of at most 1 KB.
			Assert.True(bmc.Size <= 1024);
			string list = File.ReadAllText(Path.Combine(ServerRoot, "users/user@example.com.txt"));
			// The user's list gains a line with the name, the encryption and the byte count, here
			// 300 × 1024 = 307200.
			Assert.Contains(";report.bin;DES;" + (300 * 1024) + ";\r\n", list);
			host.Send();

			// The recipient opens the mail and its .bmc.
			string sent = Directory.GetDirectories(Environment.GetEnvironmentVariable("BIGMAIL_MAILBOX"))[0];
			host.OpenMail(sent);
			host.Mail.Attachments[1].Open();
			frmReceive receive = Ui.Find<frmReceive>();
			Assert.Equal("report.bin", Ui.Get<TextBox>(receive, "txtFileName").Text);
			Ui.Get<TextBox>(receive, "txtPass").Text = "secret";
			Ui.Click(receive, "btnDownload_Click");
			Assert.Empty(Ui.Messages);
			// Reloading from disk shows that the download left one attachment, and the file under
			// attachments matches the original byte for byte.
			Outlook.MailItem saved = Outlook.MailItem.Load(sent);
			Assert.Equal(1, saved.Attachments.Count);
			Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(sent, "attachments/report.bin")));
			host.Close();
		}

		[Fact]
		public void BigMailWinRefusesBadAddressThenMailsTheBmc()
		{
			string file = MakeFile("movie.bin", 50 * 1024);
			Globals g = new Globals();
			new SettingsInit().Initialise(g);
			g.FileName = file;
			BigMailWin.frmContextAttachment frm = new BigMailWin.frmContextAttachment(g);
			frm.Show();
			// A To address without @ is refused before anything is sent.
			Ui.Get<TextBox>(frm, "txtTo").Text = "friend at example.com";
			Ui.Click(frm, "btnAttach_Click");
			Assert.Equal(new[] { "Incorrect format of email address" }, Ui.Messages.ToArray());

			// Two addresses joined by ';' are accepted and copied unchanged into the mail.
			Ui.Get<TextBox>(frm, "txtTo").Text = "friend@example.com;other@example.org";
			Ui.Get<TextBox>(frm, "txtSubject").Text = "The movie";
			Ui.Click(frm, "btnAttach_Click");
			// The earlier refusal stays the only message, because a successful send shows none.
			Assert.Single(Ui.Messages);
			string[] mails = Directory.GetDirectories(Environment.GetEnvironmentVariable("BIGMAIL_MAILBOX"));
			Outlook.MailItem mail = Outlook.MailItem.Load(mails[mails.Length - 1]);
			Assert.Equal("friend@example.com;other@example.org", mail.To);
			Assert.Equal("The movie", mail.Subject);
			Assert.Equal("movie.bin.bmc", mail.Attachments[1].FileName);
		}

		[Fact]
		public void SmallDeclinedAndCancelledAttachmentsStayAndFreewareGetsOnlyDes()
		{
			HostForm host = HostTests.StartHost();
			host.NewMail();
			// Under default settings a 50 KB file raises no attachment window, while the 200 KB
			// files below do.
			host.AddAttachment(MakeFile("small.txt", 50 * 1024));
			Assert.Null(Ui.Find<frmAttachment>());

			host.AddAttachment(MakeFile("big1.bin", 200 * 1024));
			frmAttachment frm = Ui.Find<frmAttachment>();
			ComboBox encryption = Ui.Get<ComboBox>(frm, "cmbEncryption");
			// Freeware turns any other choice back to DES and shows a message.
			encryption.SelectedItem = "AES 256-bit";
			Assert.Equal(new[] { "Only DES is available in the freeware version of BIGMAIL." }, Ui.Messages.ToArray());
			Assert.Equal("DES", encryption.Text);
			// With this box ticked, Attach closes the window.
			Ui.Get<CheckBox>(frm, "chkDisabled").Checked = true;
			Ui.Click(frm, "btnAttach_Click");
			Assert.True(frm.IsDisposed);

			host.AddAttachment(MakeFile("big2.bin", 200 * 1024));
			Ui.Click(Ui.Find<frmAttachment>(), "btncancel_Click");
			// All three files stay as plain attachments in the order they were added, and no user
			// list appears on the server, so none was recorded.
			Assert.Equal(3, host.Mail.Attachments.Count);
			Assert.Equal("big2.bin", host.Mail.Attachments[3].FileName);
			Assert.False(File.Exists(Path.Combine(ServerRoot, "users/user@example.com.txt")));
			host.Close();
		}
	}
}
