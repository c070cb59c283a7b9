using System;

namespace BigMailCmn.Http
{
	public delegate bool AsyncDelegateHttpDownload(string page, string remoteFile, string localFile, bool resume, bool compressed, string name, out int message);
	public delegate bool AsyncDelegateHttpUpload(string page, string localFile, string remoteFile, bool resume, bool compressed, string name, out int message);
	public delegate bool AsyncDelegateHttpDelete(string page, string remoteFile, out int message);

	public class httpWrap
	{
		public string Status = "";
		public int Percent;
		public long BytesTransferred;
		public long BytesTotal;
		public int Rate;
		public bool Download(string page, string remoteFile, string localFile, bool resume, bool compressed, string name, out int message) { throw new NotImplementedException(); }
		public bool Upload(string page, string localFile, string remoteFile, bool resume, bool compressed, string name, out int message) { throw new NotImplementedException(); }
		public bool DeleteFile(string page, string remoteFile, out int message) { throw new NotImplementedException(); }
		public void EndTransfer() { throw new NotImplementedException(); }
	}
}
