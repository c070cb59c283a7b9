/*
 * Runs the settings window's server test, the attachment manager and the updater against the
 * built-in server, with a freeware user and a Globals set up in the constructor. The manager test
 * writes a user list by hand, deletes through it over FTP and then over HTTP, and checks what
 * stays. The update test pauses a download from a timer and then resumes it.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using BigMailCmn;
using Xunit;

namespace BigMail.Tests
{
	/// <summary>
	/// The settings window's Test, Manage attachments and Update against the built-in server.
	/// </summary>
	public class ServerWindowsTests : IDisposable
	{
		private Globals g;
		private string root = SendReceiveTests.ServerRoot;

		public ServerWindowsTests()
		{
			Ui.Reset();
			HostTests.RegisterFreeware();
			g = new Globals();
			// Removes a BigMail folder left in the system temp path by earlier runs before the
			// settings are initialised.
			string temp = Path.Combine(Path.GetTempPath(), "BigMail");
			if (Directory.Exists(temp))
				Directory.Delete(temp, true);
			new SettingsInit().Initialise(g);
			g.BigmailVersion = "1.0.0.0";
		}

		public void Dispose() { Ui.CloseAll(); }

		private string[] Steps(frmTest test)
		{
			ListBox list = Ui.Get<ListBox>(test, "lstSteps");
			string[] steps = new string[list.Items.Count];
			list.Items.CopyTo(steps, 0);
			return steps;
		}

		[Fact]
		public void ServerTestSucceedsOnBuiltInServerAndReportsWhenItCannotConnect()
		{
			frmSettings s = new frmSettings(g);
			s.Show();
			Ui.Click(s, "btnTest_Click");
			string[] steps = Steps(Ui.Find<frmTest>());
			// The built-in server yields five steps: the fourth ends in ": OK" and the fifth gives
			// the verdict. The test file is gone from the server afterwards.
			Assert.Equal(5, steps.Length);
			Assert.EndsWith(": OK", steps[3]);
			Assert.Equal("The server works with BIGMAIL.", steps[4]);
			Assert.False(File.Exists(Path.Combine(root, "bigmail_test.txt")));

			// Changing the second field of the first server entry to "1" makes the next test fail
			// at connecting. The list is assigned back so that Globals receives the change.
			ArrayList servers = g.ServerArray;
			((string[])servers[0])[1] = "1";
			g.ServerArray = servers;
			frmTest test = new frmTest(g);
			test.Show();
			test.RunFtpTest("localhost/");
			Assert.StartsWith("Cannot connect to localhost/", Steps(test)[0]);
		}

		[Fact]
		public void ManageListsDeletesTickedFilesAndRefusesEmptySelection()
		{
			// Three entries follow the header. The middle one has size "unknown" and no files, so
			// only two rows load, and the used space is 2048 + 10240 = 12288 bytes, shown as "12
			// kb".
			File.WriteAllText(Path.Combine(root, "users/user@example.com.txt"),
				"BIGMAIL;user@example.com;2026-12-01\r\n" +
				"2026-12-01;2;f1.dat;one.doc;None;2048;\r\n" +
				"2026-12-02;Never;fx.dat;bad.doc;None;unknown;\r\n" +
				"2026-12-02;Never;f2.dat;two.zip;DES;10240;\r\n");
			foreach (string f in new string[] { "f1.dat", "f1.bmc", "f2.dat", "f2.bmc" })
				File.WriteAllText(Path.Combine(root, f), f);
			frmManage manage = new frmManage(g);
			manage.Show();
			DataTable files = Ui.Get<DataTable>(manage, "FileTable");
			Assert.True(Ui.WaitFor(delegate { return files.Rows.Count == 2; }, 5000));
			Assert.Equal("12 kb", Ui.Get<TextBox>(manage, "txtUsedSpace").Text);
			Assert.Equal("2 days", files.Rows[0][3]);

			// With nothing ticked, delete refuses with a message.
			Ui.Click(manage, "btnDelete_Click");
			Assert.Equal("No files are selected.", Ui.Messages[0]);

			files.Rows[0][0] = true;
			// Yes answers the confirmation box, here and for the later HTTP delete.
			Ui.Answer = DialogResult.Yes;
			// A second click while the delete runs leaves it marked as running.
			bool stillDeleting = false;
			// While Deleting is true, the status update fires one more delete click, and
			// stillDeleting records that the flag survives that click.
			Ui.Get<TextBox>(manage, "txtStatus").TextChanged += delegate
			{
				if (Ui.Get<bool>(manage, "Deleting") && !stillDeleting)
				{
					Ui.Click(manage, "btnDelete_Click");
					stillDeleting = Ui.Get<bool>(manage, "Deleting");
				}
			};
			Ui.Click(manage, "btnDelete_Click");
			Assert.True(stillDeleting);
			// Both f1 files are removed, while f2 and the malformed fx entry stay in the list.
			Assert.False(File.Exists(Path.Combine(root, "f1.dat")) || File.Exists(Path.Combine(root, "f1.bmc")));
			Assert.True(File.Exists(Path.Combine(root, "f2.bmc")));
			Assert.Equal(1, files.Rows.Count);
			string list = File.ReadAllText(Path.Combine(root, "users/user@example.com.txt"));
			Assert.DoesNotContain("f1.dat", list);
			Assert.Contains("fx.dat", list);
			Assert.Contains("f2.dat", list);

			// A server of the other type than the active one deletes over its own protocol.
			ArrayList servers = g.ServerArray;
			// The entry has thirteen fields, the last naming the protocol, matching index 12
			// holding "ftp" for the default server.
			servers.Add(new string[] { "localhost:80/", "", "", "", "", "", "", "", "", "", "", "", "http" });
			g.ServerArray = servers;
			manage = new frmManage(g);
			manage.Show();
			files = Ui.Get<DataTable>(manage, "FileTable");
			Assert.True(Ui.WaitFor(delegate { return files.Rows.Count == 1; }, 5000));
			// Picking the HTTP server in the box makes this delete go over HTTP.
			Ui.Get<ComboBox>(manage, "cmbServer").Text = "localhost:80/";
			files.Rows[0][0] = true;
			Ui.Click(manage, "btnDelete_Click");
			Assert.False(File.Exists(Path.Combine(root, "f2.dat")));
			Assert.DoesNotContain("f2.dat", File.ReadAllText(Path.Combine(root, "users/user@example.com.txt")));

			File.Delete(Path.Combine(root, "users/user@example.com.txt"));
			// With the list gone, refreshing reports that the server has no record of the user.
			Ui.Call(manage, "updateGrid");
			Assert.Equal("This server has no record for user@example.com", Ui.Messages[Ui.Messages.Count - 1]);
		}

		[Fact]
		public void UpdateOffersNewerVersionDownloadsItAndPausesAndResumes()
		{
			File.WriteAllText(Path.Combine(root, "updates/version.txt"), "1.0.0.0\r\n");
			frmUpdate update = new frmUpdate(g);
			update.Show();
			update.runUpdate(false);
			Assert.Equal("No updates available", Ui.Get<Label>(update, "lblStatus").Text);

			// 40 MB of random bytes, large enough for the download to be caught partway through.
			byte[] msi = new byte[40 * 1024 * 1024];
			new Random(1).NextBytes(msi);
			File.WriteAllBytes(Path.Combine(root, "updates/BigMailSetup.msi"), msi);
			File.WriteAllText(Path.Combine(root, "updates/version.txt"), "1.0.1.0\r\n");
			Ui.Answer = DialogResult.Yes;
			// A Windows Forms timer ticks only while runUpdate pumps messages on this thread.
			// Every 5 ms it checks HW and presses Pause once bytes are arriving.
			Timer pause = new Timer();
			pause.Interval = 5;
			pause.Tick += delegate
			{
				BigMailCmn.Http.httpWrap hw = Ui.Get<BigMailCmn.Http.httpWrap>(update, "HW");
				if (hw != null && hw.Status.StartsWith("Downloading") && hw.BytesTransferred > 0)
				{
					pause.Stop();
					Ui.Click(update, "btnPause_Click");
				}
			};
			pause.Start();
			update.runUpdate(false);
			Assert.Equal("Paused", Ui.Get<Label>(update, "lblStatus").Text);
			// The partial file remains in TempDir, shorter than the full one.
			Assert.True(new FileInfo(g.TempDir + "BigMailSetup.msi").Length < msi.Length);

			Ui.Click(update, "btnResume_Click");
			// Resume fetches the rest, so the file equals the original, and then starting the
			// installer fails.
			Assert.StartsWith("Error starting the installation", Ui.Get<Label>(update, "lblStatus").Text);
			Assert.Equal(msi, File.ReadAllBytes(g.TempDir + "BigMailSetup.msi"));
			Assert.Contains("There is an update available for BIGMAIL.\r\nDo you wish to download and install it now?", Ui.Messages);
		}
	}
}
