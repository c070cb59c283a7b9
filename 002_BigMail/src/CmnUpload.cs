using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BigMailCmn
{
	public class CmnUpload
	{
		private Globals gVar;

		public CmnUpload(Globals GV)
		{
			gVar = GV;
		}

		public void UploadAttachment(Outlook.Application app, Outlook.MailItem mailItem, Outlook.Attachment attachment, string encryption, string password, string expiry)
		{
			throw new NotImplementedException();
		}
	}
}
