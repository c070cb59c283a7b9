using System;
using System.Windows.Forms;
using BigMailCmn;

namespace BigMail
{
	public class frmTest : System.Windows.Forms.Form
	{
		private Globals gVar;

		public frmTest(Globals GV)
		{
			gVar = GV;
		}

		public void RunFtpTest(string server) { throw new NotImplementedException(); }
		public void RunHttpTest(string server) { throw new NotImplementedException(); }
	}
}
