using System;

namespace BigMailCmn.Ftp
{
	public delegate bool AsyncDelegateFtpUpload(string server, int port, string user, string password, bool passive, string localFile, string remoteFile, bool resume, string name, out int message);
	public delegate bool AsyncDelegateFtpDownload(string server, int port, string user, string password, bool passive, string remoteFile, string localFile, bool resume, string name, out int message);
	public delegate bool AsyncDelegateFtpDelete(string server, int port, string user, string password, bool passive, string remoteFile, out int message);

	public class ftpSocketsWrap
	{
		public bool Upload(string server, int port, string user, string password, bool passive, string localFile, string remoteFile, bool resume, string name, out int message) { throw new NotImplementedException(); }
		public bool Download(string server, int port, string user, string password, bool passive, string remoteFile, string localFile, bool resume, string name, out int message) { throw new NotImplementedException(); }
		public bool DeleteFile(string server, int port, string user, string password, bool passive, string remoteFile, out int message) { throw new NotImplementedException(); }
		public void EndTransfer() { throw new NotImplementedException(); }
	}
}
