using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace BigMailCmn.Http
{
	public delegate bool AsyncDelegateHttpDownload(string page, string remoteFile, string localFile, bool resume, bool compressed, string name, out int message);
	public delegate bool AsyncDelegateHttpUpload(string page, string localFile, string remoteFile, bool resume, bool compressed, string name, out int message);
	public delegate bool AsyncDelegateHttpDelete(string page, string remoteFile, out int message);

	/// <summary>
	/// Transfers files through the server's pages: page?file=REL answers the file (GET, with
	/// Range for a resume) or its size (HEAD), takes it as a POST body (with &amp;offset=N to
	/// append at N), and page?delete=REL removes it. Every call returns false instead of
	/// throwing, with the HTTP status in message (0 when no connection could be made). The
	/// public fields tell the progress to other threads while a transfer runs.
	/// </summary>
	public class httpWrap
	{
		public string Status = "";
		public int Percent;
		public long BytesTransferred;
		public long BytesTotal;
		public int Rate;

		private volatile bool stop;
		private volatile bool running;
		private HttpWebRequest request;

		/// <summary>
		/// Fetches remoteFile into localFile. With resume and a local file present, asks for the
		/// rest only and appends it. With compressed, the file on the server is gzip and is
		/// unpacked into localFile once it is all here.
		/// </summary>
		public bool Download(string page, string remoteFile, string localFile, bool resume, bool compressed, string name, out int message)
		{
			message = 0;
			begin();
			string wireFile = compressed ? localFile + ".gz" : localFile;
			try
			{
				long offset = 0;
				if (resume && File.Exists(wireFile))
				{
					offset = new FileInfo(wireFile).Length;
				}
				string query = "?file=" + Uri.EscapeDataString(remoteFile);
				request = createRequest(page, query);
				if (offset > 0)
				{
					request.AddRange(offset);
				}
				HttpWebResponse answer;
				try
				{
					answer = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException ex)
				{
					// A local file as long as the remote one has nothing left to resume: the
					// file is fetched whole.
					HttpWebResponse refused = ex.Response as HttpWebResponse;
					if (offset == 0 || refused == null || refused.StatusCode != HttpStatusCode.RequestedRangeNotSatisfiable)
					{
						throw;
					}
					request = createRequest(page, query);
					answer = (HttpWebResponse)request.GetResponse();
				}
				using (HttpWebResponse response = answer)
				{
					message = (int)response.StatusCode;
					if (response.StatusCode != HttpStatusCode.PartialContent)
					{
						offset = 0;
					}
					BytesTransferred = offset;
					BytesTotal = response.ContentLength < 0 ? 0 : offset + response.ContentLength;
					Status = withName("Downloading", name);
					using (Stream input = response.GetResponseStream())
					{
						using (FileStream output = new FileStream(wireFile, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
						{
							copy(input, output, offset);
						}
					}
				}
				if (stop || (BytesTotal > 0 && BytesTransferred < BytesTotal))
				{
					return failed(new IOException("Transfer incomplete"), ref message);
				}
				if (compressed)
				{
					using (GZipStream input = new GZipStream(File.OpenRead(wireFile), CompressionMode.Decompress))
					{
						using (FileStream output = new FileStream(localFile, FileMode.Create, FileAccess.Write))
						{
							copy(input, output);
						}
					}
					File.Delete(wireFile);
				}
				Status = "Done";
				return true;
			}
			catch (Exception ex)
			{
				return failed(ex, ref message);
			}
			finally
			{
				running = false;
			}
		}

		/// <summary>
		/// Sends localFile as the body of a POST to be stored as remoteFile. With resume, asks
		/// the size stored already (HEAD) and sends the rest only. With compressed, the file is
		/// sent gzip-compressed.
		/// </summary>
		public bool Upload(string page, string localFile, string remoteFile, bool resume, bool compressed, string name, out int message)
		{
			message = 0;
			begin();
			string sendFile = localFile;
			try
			{
				if (compressed)
				{
					sendFile = Path.GetTempFileName();
					using (FileStream input = File.OpenRead(localFile))
					{
						using (GZipStream output = new GZipStream(new FileStream(sendFile, FileMode.Create, FileAccess.Write), CompressionMode.Compress))
						{
							copy(input, output);
						}
					}
				}
				string query = "?file=" + Uri.EscapeDataString(remoteFile);
				long length = new FileInfo(sendFile).Length;
				long offset = 0;
				if (resume)
				{
					request = createRequest(page, query);
					request.Method = "HEAD";
					try
					{
						using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
						{
							offset = response.ContentLength;
						}
					}
					catch (WebException ex)
					{
						HttpWebResponse response = ex.Response as HttpWebResponse;
						if (response == null || response.StatusCode != HttpStatusCode.NotFound)
						{
							throw;
						}
						response.Close();
					}
					if (offset < 0 || offset > length)
					{
						offset = 0;
					}
				}
				request = createRequest(page, offset > 0 ? query + "&offset=" + offset : query);
				request.Method = "POST";
				request.ContentType = "application/octet-stream";
				request.ContentLength = length - offset;
				request.AllowWriteStreamBuffering = false;
				BytesTransferred = offset;
				BytesTotal = length;
				Status = withName("Uploading", name);
				using (FileStream input = File.OpenRead(sendFile))
				{
					input.Seek(offset, SeekOrigin.Begin);
					using (Stream output = request.GetRequestStream())
					{
						copy(input, output, offset);
					}
				}
				if (stop)
				{
					return failed(new IOException("Transfer incomplete"), ref message);
				}
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					message = (int)response.StatusCode;
				}
				Status = "Done";
				return true;
			}
			catch (Exception ex)
			{
				return failed(ex, ref message);
			}
			finally
			{
				running = false;
				if (compressed && sendFile != localFile)
				{
					try
					{
						File.Delete(sendFile);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Removes remoteFile from the server.
		/// </summary>
		public bool DeleteFile(string page, string remoteFile, out int message)
		{
			message = 0;
			begin();
			try
			{
				request = createRequest(page, "?delete=" + Uri.EscapeDataString(remoteFile));
				request.Method = "POST";
				request.ContentLength = 0;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					message = (int)response.StatusCode;
				}
				Status = "Done";
				return true;
			}
			catch (Exception ex)
			{
				return failed(ex, ref message);
			}
			finally
			{
				running = false;
			}
		}

		/// <summary>
		/// Stops the running transfer; the call returns false with Status "Paused", and a later
		/// call with resume goes on from where it stopped.
		/// </summary>
		public void EndTransfer()
		{
			stop = true;
			if (running)
			{
				Status = "Pausing";
				HttpWebRequest r = request;
				if (r != null)
				{
					r.Abort();
				}
			}
		}

		private void begin()
		{
			stop = false;
			running = true;
			Percent = 0;
			BytesTransferred = 0;
			BytesTotal = 0;
			Rate = 0;
			Status = "Connecting";
		}

		private HttpWebRequest createRequest(string page, string query)
		{
			string url = page.StartsWith("http") ? page : "http://" + page;
			return (HttpWebRequest)WebRequest.Create(url + query);
		}

		private static string withName(string status, string name)
		{
			return name == null || name == "" ? status : status + " " + name;
		}

		/// <summary>
		/// Copies a whole stream without progress, for the gzip steps.
		/// </summary>
		private void copy(Stream input, Stream output)
		{
			byte[] buffer = new byte[32768];
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, read);
			}
		}

		/// <summary>
		/// Copies the transfer's bytes until the end or a stop, keeping the progress fields up
		/// to date; offset is what was transferred before this call.
		/// </summary>
		private void copy(Stream input, Stream output, long offset)
		{
			byte[] buffer = new byte[32768];
			DateTime start = DateTime.Now;
			int read;
			while (!stop && (read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, read);
				BytesTransferred += read;
				if (BytesTotal > 0)
				{
					Percent = (int)Math.Min(100, BytesTransferred * 100 / BytesTotal);
				}
				double seconds = (DateTime.Now - start).TotalSeconds;
				if (seconds > 0)
				{
					Rate = (int)((BytesTransferred - offset) / 1024 / seconds);
				}
			}
		}

		/// <summary>
		/// Sets Status for a failed call ("Paused" after EndTransfer) and message to the HTTP
		/// status of an error answer, and returns false.
		/// </summary>
		private bool failed(Exception ex, ref int message)
		{
			WebException wex = ex as WebException;
			if (stop)
			{
				Status = "Paused";
			}
			else if (wex != null && wex.Response is HttpWebResponse)
			{
				message = (int)((HttpWebResponse)wex.Response).StatusCode;
				wex.Response.Close();
				Status = "Error " + ex.Message;
			}
			else if (wex != null && (wex.Status == WebExceptionStatus.ConnectFailure || wex.Status == WebExceptionStatus.NameResolutionFailure))
			{
				message = 0;
				Status = "Could not establish connection";
			}
			else
			{
				Status = "Error " + ex.Message;
			}
			return false;
		}
	}
}
