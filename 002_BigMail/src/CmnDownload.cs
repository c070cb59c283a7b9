using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BigMailCmn
{
	public class CmnDownload
	{
		private Globals gVar;

		public CmnDownload(Globals GV)
		{
			gVar = GV;
		}

		public void DownloadAttachment(Outlook.MailItem mailItem, Outlook.Attachment attachment, string[] config, string password, string attachFileName, string savePath, bool reattach, bool removeBmc, bool notify, string bmcPath)
		{
			throw new NotImplementedException();
		}
	}
}
