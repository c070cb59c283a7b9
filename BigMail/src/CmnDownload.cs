using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Outlook = Microsoft.Office.Interop.Outlook;
using CyberMint.Crypto;

namespace BigMailCmn
{
	/// <summary>
	/// Receives an attachment that a .bmc stands for: downloads it with the details the .bmc
	/// carries, decrypts and decompresses it, and saves or reattaches it.
	/// </summary>
	public class CmnDownload
	{
		private Globals gVar;

		public CmnDownload(Globals GV)
		{
			gVar = GV;
		}

		/// <summary>
		/// config holds the .bmc's fields in frmReceive's order. Any failure is thrown with its
		/// message, and nothing is then attached.
		/// </summary>
		public void DownloadAttachment(Outlook.MailItem mailItem, Outlook.Attachment attachment, string[] config, string password, string attachFileName, string savePath, bool reattach, bool removeBmc, bool notify, string bmcPath)
		{
			if (!Directory.Exists(gVar.TempDir))
				Directory.CreateDirectory(gVar.TempDir);
			string remoteFile = config[8];
			string fileName = config[9];
			string dataPath = gVar.TempDir + remoteFile;
			string filePath = gVar.TempDir + fileName;

			// The download details of the .bmc in the layout of a server record.
			string[] server = new string[13];
			server[0] = config[1];
			server[7] = config[3];
			server[8] = config[6];
			server[9] = config[5];
			server[10] = config[4];
			server[1] = config[2];
			server[12] = config[12];
			try
			{
				CmnUpload.Transfer(gVar, server, false, dataPath, remoteFile, fileName);
				byte[] data = File.ReadAllBytes(dataPath);
				if (config[10] != "None")
				{
					try
					{
						data = new CryptoWrap().Decrypt(data, config[10], password);
					}
					catch (CryptographicException)
					{
						throw new Exception("The password is incorrect, the attachment could not be decrypted.");
					}
				}
				if (bool.Parse(config[16]))
					data = Decompress(data);
				File.WriteAllBytes(filePath, data);

				if (savePath != "")
					File.Copy(filePath, savePath + fileName, true);
				if (reattach)
				{
					// Tells Connect that this attachment is not to be offered for upload.
					gVar.Attached = true;
					mailItem.Attachments.Add(filePath, Type.Missing, Type.Missing, fileName);
				}
				if (removeBmc)
					attachment.Delete();
				mailItem.Save();

				if (notify && bool.Parse(config[15]))
				{
					Outlook.Application app = new Outlook.Application();
					Outlook.MailItem note = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
					note.To = config[14];
					note.Subject = "BIGMAIL download notification: " + fileName;
					note.Body = "The attachment " + fileName + " that you sent with BIGMAIL on " + config[13] +
						" was downloaded by " + gVar.UsersEmail + " on " + DateTime.Now.ToString("yyyy-MM-dd") + ".";
					note.Send();
				}
			}
			finally
			{
				foreach (string temp in new string[] { dataPath, filePath, bmcPath })
				{
					if (temp != null && File.Exists(temp))
						File.Delete(temp);
				}
			}
		}

		private static byte[] Decompress(byte[] data)
		{
			using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (MemoryStream ms = new MemoryStream())
			{
				byte[] buffer = new byte[65536];
				int read;
				while ((read = gz.Read(buffer, 0, buffer.Length)) > 0)
					ms.Write(buffer, 0, read);
				return ms.ToArray();
			}
		}
	}
}
