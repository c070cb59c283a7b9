using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using CyberMint.Crypto;

namespace BigMailCmn
{
	/// <summary>
	/// Sends an attachment through the selected server: the file (compressed and encrypted as
	/// asked) and its .bmc companion go to the server, the user's list on the server gets a line,
	/// and the mail gets the encrypted .bmc in place of the file.
	/// </summary>
	public class CmnUpload
	{
		private Globals gVar;

		public CmnUpload(Globals GV)
		{
			gVar = GV;
		}

		/// <summary>
		/// Uploads the attachment's copy in TempDir and replaces the attachment with its .bmc.
		/// Any failure is thrown with its message, and the mail is then left as it was.
		/// </summary>
		public void UploadAttachment(Outlook.Application app, Outlook.MailItem mailItem, Outlook.Attachment attachment, string encryption, string password, string expiry)
		{
			string fileName = Path.GetFileName(attachment.FileName);
			string localPath = gVar.TempDir + fileName;
			string[] server = ServerRecord(gVar, gVar.Server);
			if (server == null)
				throw new Exception("There are no details saved for the server " + gVar.Server);
			if (encryption != "None" && password == "")
				throw new Exception("Please enter a password for the encryption.");

			byte[] data = File.ReadAllBytes(localPath);
			long size = data.Length;
			bool compressed = bool.Parse(gVar.Compress);
			if (compressed)
				data = Compress(data);
			if (encryption != "None")
				data = new CryptoWrap().Encrypt(data, encryption, password);

			// The remote file and its companion share a unique base name.
			string remoteBase = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string remoteFile = remoteBase + ".dat";
			string remoteBmc = remoteBase + ".bmc";
			string dataPath = gVar.TempDir + remoteFile;
			string bmcPath = gVar.TempDir + fileName + ".bmc";
			string listPath = gVar.TempDir + gVar.UsersEmail + ".txt";
			try
			{
				File.WriteAllBytes(dataPath, data);
				Transfer(gVar, server, true, dataPath, remoteFile, fileName);

				string date = DateTime.Now.ToString("yyyy-MM-dd");
				bool http = server[12] == "http";
				string config = "BigMail;" + server[0] + ";" + (http ? "80" : server[1]) + ";" +
					(http ? "" : server[7]) + ";" + (http ? "" : server[10]) + ";-;" + (http ? "" : server[9]) + ";-;" +
					(http ? "False" : server[8]) + ";" + expiry + ";" + remoteFile + ";" + fileName + ";" +
					encryption + ";" + size + ";" + server[12] + ";" + date + ";" + gVar.UsersEmail + ";" +
					gVar.Notify + ";" + compressed + ";";
				byte[] bmc = new CryptoWrap().Encrypt(Encoding.UTF8.GetBytes(config), "Rijndael", "Bmc_Rij");
				if (bmc.Length > 1024)
					throw new Exception("The file name is too long to be sent with BIGMAIL.");
				File.WriteAllBytes(bmcPath, bmc);
				Transfer(gVar, server, true, bmcPath, remoteBmc, fileName + ".bmc");

				// The user's list: downloaded, given its header when there is none yet, and a
				// line for this file, then uploaded again.
				string listFile = gVar.CDirUsers + gVar.UsersEmail + ".txt";
				string list;
				try
				{
					Transfer(gVar, server, false, listPath, listFile, "");
					list = File.ReadAllText(listPath);
				}
				catch
				{
					list = "BIGMAIL;" + gVar.UsersEmail + ";" + date + "\r\n";
				}
				list += date + ";" + expiry + ";" + remoteFile + ";" + fileName + ";" + encryption + ";" + size + ";\r\n";
				File.WriteAllText(listPath, list);
				Transfer(gVar, server, true, listPath, listFile, "");

				// The .bmc takes the attachment's place in the mail.
				attachment.Delete();
				mailItem.Attachments.Add(bmcPath, Type.Missing, Type.Missing, fileName + ".bmc");
				string info = "";
				if (bool.Parse(gVar.InfoRetrieve) && http)
					info += "\r\n" + fileName + " can also be retrieved from http://" + server[0] + gVar.CDownloadPage + "?file=" + Uri.EscapeDataString(remoteFile) + "\r\n";
				if (bool.Parse(gVar.InfoBigMail))
					info += "\r\nThe attachment " + fileName + " was sent with BIGMAIL. Open " + fileName + ".bmc with BIGMAIL for Outlook to download it.\r\n";
				mailItem.Body = mailItem.Body + info;
			}
			finally
			{
				foreach (string temp in new string[] { dataPath, bmcPath, listPath })
				{
					if (File.Exists(temp))
						File.Delete(temp);
				}
			}
		}

		/// <summary>
		/// Returns the saved record of the server, or null.
		/// </summary>
		public static string[] ServerRecord(Globals gVar, string name)
		{
			foreach (string[] record in gVar.ServerArray)
			{
				if (record[0] == name)
					return record;
			}
			return null;
		}

		/// <summary>
		/// Uploads (upload true) or downloads one file with the server record's upload or download
		/// details, over ftp or http as the record says. Throws when the transfer fails.
		/// </summary>
		public static void Transfer(Globals gVar, string[] server, bool upload, string localFile, string remoteFile, string name)
		{
			bool done;
			int message;
			IAsyncResult poll;
			if (server[12] == "http")
			{
				BigMailCmn.Http.httpWrap HW = new BigMailCmn.Http.httpWrap();
				if (upload)
				{
					BigMailCmn.Http.AsyncDelegateHttpUpload dlg = new BigMailCmn.Http.AsyncDelegateHttpUpload(HW.Upload);
					poll = dlg.BeginInvoke(server[0] + gVar.CUploadPage, localFile, remoteFile, false, false, name, out message, null, null);
					Wait(poll);
					done = dlg.EndInvoke(out message, poll);
				}
				else
				{
					BigMailCmn.Http.AsyncDelegateHttpDownload dlg = new BigMailCmn.Http.AsyncDelegateHttpDownload(HW.Download);
					poll = dlg.BeginInvoke(server[0] + gVar.CDownloadPage, remoteFile, localFile, false, false, name, out message, null, null);
					Wait(poll);
					done = dlg.EndInvoke(out message, poll);
				}
			}
			else
			{
				BigMailCmn.Ftp.ftpSocketsWrap FW = new BigMailCmn.Ftp.ftpSocketsWrap();
				if (upload)
				{
					BigMailCmn.Ftp.AsyncDelegateFtpUpload dlg = new BigMailCmn.Ftp.AsyncDelegateFtpUpload(FW.Upload);
					poll = dlg.BeginInvoke(server[0], int.Parse(server[1]), server[6], server[5], bool.Parse(server[4]), localFile, server[3] + remoteFile, false, name, out message, null, null);
					Wait(poll);
					done = dlg.EndInvoke(out message, poll);
				}
				else
				{
					BigMailCmn.Ftp.AsyncDelegateFtpDownload dlg = new BigMailCmn.Ftp.AsyncDelegateFtpDownload(FW.Download);
					poll = dlg.BeginInvoke(server[0], int.Parse(server[1]), server[10], server[9], bool.Parse(server[8]), server[7] + remoteFile, localFile, false, name, out message, null, null);
					Wait(poll);
					done = dlg.EndInvoke(out message, poll);
				}
			}
			if (!done)
				throw new Exception("Could not " + (upload ? "upload " : "download ") + (name == "" ? remoteFile : name) + " (server " + server[0] + ", message " + message + ")");
		}

		/// <summary>
		/// Keeps the windows responsive until the transfer ends.
		/// </summary>
		public static void Wait(IAsyncResult poll)
		{
			while (!poll.IsCompleted)
			{
				Thread.Sleep(1);
				Application.DoEvents();
			}
		}

		private static byte[] Compress(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				{
					gz.Write(data, 0, data.Length);
				}
				return ms.ToArray();
			}
		}
	}
}
