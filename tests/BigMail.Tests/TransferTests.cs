/*
 * Runs the FTP and HTTP transfer classes against the server folder named by BIGMAIL_SERVER_ROOT.
 * Remote and Local create uniquely named files and note them for Dispose. Bytes gives repeatable
 * data, and MarkedPart with AssertResumed proves that a resume started at the right offset. Large
 * transfers run through the download delegates' BeginInvoke so that EndTransfer can be called from
 * the test thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BigMailCmn.Ftp;
using BigMailCmn.Http;
using Xunit;

namespace BigMail.Tests
{
	/// <summary>
	/// FTP and HTTP transfers against the built-in server (tests/run): resumes, pauses and the
	/// codes of failed calls. A resumed copy's last byte already there is marked first, so the
	/// test sees that part kept, not sent again, and the rest added from exactly the right place.
	/// </summary>
	public class TransferTests : IDisposable
	{
		/// <summary>
		/// User serves as both the FTP user name and the password.
		/// </summary>
		const string Host = "localhost/", User = "bigmail", Page = "localhost/download.aspx";
		readonly string tmp = Path.Combine(Path.GetTempPath(), "bigmail-xfer-" + Guid.NewGuid().ToString("N"));
		readonly List<string> remotes = new List<string>();

		public TransferTests() { Ui.Reset(); Directory.CreateDirectory(tmp); }

		public void Dispose()
		{
			Directory.Delete(tmp, true);
			// File.Delete does nothing for a missing file, so names from Remote(null) that were
			// never written are removed without error.
			foreach (string r in remotes)
				File.Delete(OnServer(r));
		}

		/// <summary>A fresh remote name under users/, with its file on the server when data is given.</summary>
		string Remote(byte[] data)
		{
			string r = "users/xfer-" + Guid.NewGuid().ToString("N") + ".bin";
			remotes.Add(r);
			if (data != null)
				File.WriteAllBytes(OnServer(r), data);
			return r;
		}

		static string OnServer(string remote)
		{
			return Path.Combine(Environment.GetEnvironmentVariable("BIGMAIL_SERVER_ROOT"), remote);
		}

		string Local(string name, byte[] data)
		{
			string path = Path.Combine(tmp, name);
			if (data != null)
				File.WriteAllBytes(path, data);
			return path;
		}

		static byte[] Bytes(int length)
		{
			byte[] b = new byte[length];
			// Seeded with the length, so equal lengths give equal bytes.
			new Random(length).NextBytes(b);
			return b;
		}

		/// <summary>The first n bytes of data with the last of them flipped.</summary>
		static byte[] MarkedPart(byte[] data, int n)
		{
			byte[] part = new byte[n];
			Array.Copy(data, part, n);
			// XOR with 0xFF flips every bit, so the marked byte always differs from the original.
			part[n - 1] ^= 0xFF;
			return part;
		}

		static void AssertResumed(byte[] data, int n, string path)
		{
			byte[] got = File.ReadAllBytes(path);
			// The surviving marked byte shows the kept part was not sent again. Once it is
			// restored, the whole file must equal data, so the rest was added from offset n.
			Assert.Equal(data[n - 1] ^ 0xFF, got[n - 1]);
			got[n - 1] = data[n - 1];
			Assert.Equal(data, got);
		}

		static void WaitUntil(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			// Gives up after 20 s without failing; the asserts that follow catch a timeout.
			while (!condition() && DateTime.Now < end)
				Thread.Sleep(1);
		}

		[Fact]
		public void FtpResumedUploadAndDownloadAddExactlyTheRest()
		{
			byte[] data = Bytes(300000);
			string local = Local("full", data), remote = Remote(null);
			int message;
			// The marked 100000-byte part is uploaded plainly, then the full file with resume on,
			// so the server must append bytes 100000 to 299999.
			Assert.True(new ftpSocketsWrap().Upload(Host, 21, User, User, true, Local("part", MarkedPart(data, 100000)), remote, false, "", out message));
			Assert.True(new ftpSocketsWrap().Upload(Host, 21, User, User, true, local, remote, true, "", out message));
			AssertResumed(data, 100000, OnServer(remote));

			File.WriteAllBytes(OnServer(remote), data);
			string copy = Local("copy", MarkedPart(data, 123457));
			// Downloading with resume on keeps the first 123457 local bytes; 226 is the FTP reply
			// for a finished transfer.
			Assert.True(new ftpSocketsWrap().Download(Host, 21, User, User, false, remote, copy, true, "", out message));
			Assert.Equal(226, message);
			AssertResumed(data, 123457, copy);
		}

		[Fact]
		public void FtpRefusedLoginAndMissingFileGiveTheServerCodeAndNoLocalFile()
		{
			string remote = Remote(new byte[] { 1, 2, 3 }), local = Local("missing", null);
			int message;
			// A wrong password gives the server's 530 and a missing remote file gives 550; neither
			// leaves a local file.
			Assert.False(new ftpSocketsWrap().Download(Host, 21, User, "wrong", true, remote, local, false, "", out message));
			Assert.Equal(530, message);
			Assert.False(new ftpSocketsWrap().Download(Host, 21, User, User, true, Remote(null), local, false, "", out message));
			Assert.Equal(550, message);
			Assert.False(File.Exists(local));
			Assert.False(new ftpSocketsWrap().DeleteFile(Host, 21, User, User, true, Remote(null), out message));
			Assert.Equal(550, message);
		}

		[Fact]
		public void FtpUnreachableServerGivesZero()
		{
			int message;
			// Nothing answers on port 1, so there is no server reply and message stays 0.
			Assert.False(new ftpSocketsWrap().Upload(Host, 1, User, User, true, Local("one", new byte[] { 1 }), Remote(null), false, "", out message));
			Assert.Equal(0, message);
		}

		[Fact]
		public void FtpEndTransferFromAnotherThreadStopsALargeDownloadAndResumeCompletesIt()
		{
			// 24 << 20 is 25165824 bytes, large enough to still be running when EndTransfer is
			// called.
			byte[] data = Bytes(24 << 20);
			string remote = Remote(data), local = Local("big", null);
			ftpSocketsWrap fw = new ftpSocketsWrap();
			AsyncDelegateFtpDownload dl = fw.Download;
			int message;
			IAsyncResult call = dl.BeginInvoke(Host, 21, User, User, true, remote, local, false, "", out message, null, null);
			// Waits until the download has written some bytes, so the stop lands partway through
			// the transfer.
			WaitUntil(() => File.Exists(local) && new FileInfo(local).Length > 0);
			fw.EndTransfer();
			Assert.False(dl.EndInvoke(out message, call));
			// The stopped download leaves between 1 byte and one byte short of the whole file.
			Assert.InRange(new FileInfo(local).Length, 1, data.Length - 1);
			Assert.True(fw.Download(Host, 21, User, User, true, remote, local, true, "", out message));
			Assert.Equal(data, File.ReadAllBytes(local));
		}

		[Fact]
		public void HttpRangeResumeAddsExactlyTheRest()
		{
			byte[] data = Bytes(200000);
			string remote = Remote(data), copy = Local("copy", MarkedPart(data, 65537));
			httpWrap hw = new httpWrap();
			int message;
			Assert.True(hw.Download(Page, remote, copy, true, false, "", out message));
			// 206 is HTTP Partial Content, the reply to a range request; the range here starts at
			// 65537, one byte past 64 KiB.
			Assert.Equal(206, message);
			Assert.Equal("Done", hw.Status);
			AssertResumed(data, 65537, copy);

			// A local copy already as long as the remote file is fetched whole again.
			File.WriteAllBytes(copy, new byte[200000]);
			Assert.True(hw.Download(Page, remote, copy, true, false, "", out message));
			Assert.Equal(data, File.ReadAllBytes(copy));
		}

		[Fact]
		public void HttpDeleteRemovesTheFileAndAMissingOneGives404()
		{
			string remote = Remote(new byte[] { 1, 2, 3 });
			int message;
			// upload.aspx also serves deletes, answering 200 on success and 404 once the file is
			// gone.
			Assert.True(new httpWrap().DeleteFile("localhost/upload.aspx", remote, out message));
			Assert.Equal(200, message);
			Assert.False(File.Exists(OnServer(remote)));
			Assert.False(new httpWrap().DeleteFile("localhost/upload.aspx", remote, out message));
			Assert.Equal(404, message);
		}

		[Fact]
		public void HttpEndTransferPausesALargeDownloadAndResumeCompletesIt()
		{
			byte[] data = Bytes(24 << 20);
			string remote = Remote(data), local = Local("big", null);
			httpWrap hw = new httpWrap();
			AsyncDelegateHttpDownload dl = hw.Download;
			int message;
			IAsyncResult call = dl.BeginInvoke(Page, remote, local, false, false, "", out message, null, null);
			WaitUntil(() => hw.BytesTransferred > 0);
			// Ending an HTTP transfer sets Status to Paused and makes the pending call return
			// false.
			hw.EndTransfer();
			Assert.False(dl.EndInvoke(out message, call));
			Assert.Equal("Paused", hw.Status);
			Assert.InRange(new FileInfo(local).Length, 1, data.Length - 1);
			Assert.True(hw.Download(Page, remote, local, true, false, "", out message));
			Assert.Equal(data, File.ReadAllBytes(local));
		}

		[Fact]
		public void HttpUnreachablePageGivesNoConnectionAndZero()
		{
			httpWrap hw = new httpWrap();
			int message;
			// Nothing listens on port 1, so Status reports no connection and message is 0.
			Assert.False(hw.Download("localhost:1/download.aspx", Remote(null), Local("none", null), false, false, "", out message));
			Assert.Equal("Could not establish connection", hw.Status);
			Assert.Equal(0, message);
		}
	}
}
