using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace BigMailCmn.Ftp
{
	public delegate bool AsyncDelegateFtpUpload(string server, int port, string user, string password, bool passive, string localFile, string remoteFile, bool resume, string name, out int message);
	public delegate bool AsyncDelegateFtpDownload(string server, int port, string user, string password, bool passive, string remoteFile, string localFile, bool resume, string name, out int message);
	public delegate bool AsyncDelegateFtpDelete(string server, int port, string user, string password, bool passive, string remoteFile, out int message);

	/// <summary>
	/// A plain FTP client over sockets: one control connection per call, binary transfers in
	/// passive or active mode, resumable uploads and downloads. Every call returns false instead
	/// of throwing, with the last reply code of the server in message (0 when it was not reached).
	/// </summary>
	public class ftpSocketsWrap
	{
		private const int Timeout = 60000;

		private TcpClient control;
		private NetworkStream controlStream;
		private StreamReader controlReader;
		private Socket listener;
		private Socket data;
		private int lastCode;
		private string lastReply = "";
		private volatile bool stop;

		/// <summary>
		/// Stores localFile as remoteFile (STOR). With resume, the transfer goes on from the size
		/// the remote file already has.
		/// </summary>
		public bool Upload(string server, int port, string user, string password, bool passive, string localFile, string remoteFile, bool resume, string name, out int message)
		{
			bool result = false;
			try
			{
				if (login(server, port, user, password))
				{
					using (FileStream fs = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						long offset = 0;
						if (resume && command("SIZE " + remoteFile) == 213)
						{
							offset = long.Parse(lastReply.Substring(4).Trim());
							if (offset > fs.Length)
							{
								offset = 0;
							}
						}
						if (openData(passive) && (offset == 0 || command("REST " + offset) == 350) && startTransfer("STOR " + remoteFile))
						{
							fs.Seek(offset, SeekOrigin.Begin);
							byte[] buffer = new byte[32768];
							int read;
							while (!stop && (read = fs.Read(buffer, 0, buffer.Length)) > 0)
							{
								data.Send(buffer, 0, read, SocketFlags.None);
							}
							data.Close();
							result = !stop && readReply() == 226;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				close();
			}
			message = lastCode;
			return result;
		}

		/// <summary>
		/// Fetches remoteFile into localFile (RETR). With resume and a local file present, the
		/// transfer goes on from the local file's length and appends to it.
		/// </summary>
		public bool Download(string server, int port, string user, string password, bool passive, string remoteFile, string localFile, bool resume, string name, out int message)
		{
			bool result = false;
			try
			{
				if (login(server, port, user, password))
				{
					long offset = 0;
					if (resume && File.Exists(localFile))
					{
						offset = new FileInfo(localFile).Length;
					}
					if (openData(passive) && (offset == 0 || command("REST " + offset) == 350) && startTransfer("RETR " + remoteFile))
					{
						using (FileStream fs = new FileStream(localFile, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
						{
							byte[] buffer = new byte[32768];
							int read;
							while (!stop && (read = data.Receive(buffer)) > 0)
							{
								fs.Write(buffer, 0, read);
							}
						}
						data.Close();
						result = !stop && readReply() == 226;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				close();
			}
			message = lastCode;
			return result;
		}

		/// <summary>
		/// Removes remoteFile from the server (DELE).
		/// </summary>
		public bool DeleteFile(string server, int port, string user, string password, bool passive, string remoteFile, out int message)
		{
			bool result = false;
			try
			{
				result = login(server, port, user, password) && command("DELE " + remoteFile) == 250;
			}
			catch (Exception)
			{
			}
			finally
			{
				close();
			}
			message = lastCode;
			return result;
		}

		/// <summary>
		/// Stops the running transfer from another thread; the call in progress returns false.
		/// </summary>
		public void EndTransfer()
		{
			stop = true;
			closeData();
		}

		/// <summary>
		/// Connects the control connection, logs in and switches to binary.
		/// </summary>
		private bool login(string server, int port, string user, string password)
		{
			stop = false;
			lastCode = 0;
			control = new TcpClient(server.TrimEnd('/'), port);
			control.ReceiveTimeout = Timeout;
			control.SendTimeout = Timeout;
			controlStream = control.GetStream();
			controlReader = new StreamReader(controlStream, Encoding.UTF8);
			if (readReply() != 220)
			{
				return false;
			}
			int code = command("USER " + user);
			if (code == 331)
			{
				code = command("PASS " + password);
			}
			return code == 230 && command("TYPE I") == 200 && !stop;
		}

		/// <summary>
		/// Prepares the data connection: PASV and connect, or PORT on a local listening socket.
		/// </summary>
		private bool openData(bool passive)
		{
			IPEndPoint local = (IPEndPoint)control.Client.LocalEndPoint;
			IPAddress localAddress = local.Address.IsIPv4MappedToIPv6 ? local.Address.MapToIPv4() : local.Address;
			if (passive)
			{
				if (command("PASV") != 227)
				{
					return false;
				}
				Match m = Regex.Match(lastReply, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
				int dataPort = int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value);
				// The server's own address, as the control connection sees it, is more reliable
				// than the one in the reply (which may be private behind a NAT).
				IPEndPoint remote = (IPEndPoint)control.Client.RemoteEndPoint;
				data = new Socket(remote.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				data.ReceiveTimeout = Timeout;
				data.SendTimeout = Timeout;
				data.Connect(new IPEndPoint(remote.Address, dataPort));
				return true;
			}
			listener = new Socket(localAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			listener.Bind(new IPEndPoint(localAddress, 0));
			listener.Listen(1);
			int listenPort = ((IPEndPoint)listener.LocalEndPoint).Port;
			return command("PORT " + localAddress.ToString().Replace('.', ',') + "," + (listenPort / 256) + "," + (listenPort % 256)) == 200;
		}

		/// <summary>
		/// Sends STOR or RETR and, in active mode, accepts the server's data connection.
		/// </summary>
		private bool startTransfer(string cmd)
		{
			int code = command(cmd);
			if (code != 150 && code != 125)
			{
				return false;
			}
			if (listener != null)
			{
				if (!listener.Poll(Timeout * 1000, SelectMode.SelectRead))
				{
					return false;
				}
				data = listener.Accept();
				data.ReceiveTimeout = Timeout;
				data.SendTimeout = Timeout;
				listener.Close();
				listener = null;
			}
			return !stop;
		}

		/// <summary>
		/// Sends one command line and returns the code of the reply.
		/// </summary>
		private int command(string cmd)
		{
			byte[] line = Encoding.UTF8.GetBytes(cmd + "\r\n");
			controlStream.Write(line, 0, line.Length);
			return readReply();
		}

		/// <summary>
		/// Reads a reply, single or multi-line, and keeps its code in lastCode.
		/// </summary>
		private int readReply()
		{
			string line = controlReader.ReadLine();
			if (line == null || line.Length < 3)
			{
				throw new IOException("Connection closed");
			}
			string code = line.Substring(0, 3);
			if (line.Length > 3 && line[3] == '-')
			{
				while (line != null && !(line.Length > 3 && line.StartsWith(code) && line[3] == ' '))
				{
					line = controlReader.ReadLine();
				}
				if (line == null)
				{
					throw new IOException("Connection closed");
				}
			}
			lastReply = line;
			lastCode = int.Parse(code);
			return lastCode;
		}

		private void closeData()
		{
			Socket s = data;
			if (s != null)
			{
				s.Close();
			}
			s = listener;
			if (s != null)
			{
				s.Close();
			}
		}

		/// <summary>
		/// Ends the data connection and, with a QUIT, the control connection. lastCode keeps the
		/// reply that decided the call rather than the one to QUIT.
		/// </summary>
		private void close()
		{
			closeData();
			data = null;
			listener = null;
			if (control != null)
			{
				int code = lastCode;
				try
				{
					command("QUIT");
				}
				catch (Exception)
				{
				}
				lastCode = code;
				control.Close();
				control = null;
			}
		}
	}
}
