using System;
using System.Collections;
using System.IO;
using System.Net;

namespace BigMailCmn
{
	/// <summary>
	/// Fills the settings that are still absent with their defaults, and settles whether the user
	/// is registered.
	/// </summary>
	public class SettingsInit
	{
		public void Initialise(Globals gVar)
		{
			Settings s = new Settings();

			// The built-in server and its record
			if (isAbsent(gVar.Server)) gVar.Server = gVar.CBigMailServer;
			if (isAbsent(gVar.ServerType)) gVar.ServerType = gVar.CServerType;
			if (isAbsent(gVar.FtpPort)) gVar.FtpPort = "21";
			if (isAbsent(gVar.FtpAnonymous)) gVar.FtpAnonymous = "False";
			if (gVar.FtpDirectory == null) gVar.FtpDirectory = "";
			if (isAbsent(gVar.FtpPassive)) gVar.FtpPassive = "True";
			if (isAbsent(gVar.FtpPassword)) gVar.FtpPassword = "bigmail";
			if (isAbsent(gVar.FtpUsername)) gVar.FtpUsername = "bigmail";
			if (gVar.FtpDirectoryA == null) gVar.FtpDirectoryA = "";
			if (isAbsent(gVar.FtpPassiveA)) gVar.FtpPassiveA = "True";
			if (isAbsent(gVar.FtpPasswordA)) gVar.FtpPasswordA = "bigmail";
			if (isAbsent(gVar.FtpUsernameA)) gVar.FtpUsernameA = "bigmail";
			if (isAbsent(gVar.FtpDiffUpDown)) gVar.FtpDiffUpDown = "False";
			if (s.getList("ServerArray") == null)
			{
				ArrayList servers = new ArrayList();
				servers.Add(new string[] { gVar.CBigMailServer, "21", "False", "", "True", "bigmail", "bigmail",
											 "", "True", "bigmail", "bigmail", "False", gVar.CServerType });
				gVar.ServerArray = servers;
			}

			// Defaults of the settings window's default buttons
			if (isAbsent(gVar.Useage)) gVar.Useage = "Threshold";
			if (isAbsent(gVar.Threshold)) gVar.Threshold = "100";
			if (isAbsent(gVar.InfoRetrieve)) gVar.InfoRetrieve = "True";
			if (isAbsent(gVar.InfoBigMail)) gVar.InfoBigMail = "True";
			if (isAbsent(s.getSetting("Resume"))) gVar.Resume = true;
			if (isAbsent(gVar.ShellExtension)) gVar.ShellExtension = "True";

			// Options no default button sets
			if (isAbsent(gVar.AutoUpdate)) gVar.AutoUpdate = "False";
			if (isAbsent(s.getSetting("Splash"))) gVar.Splash = true;
			if (isAbsent(gVar.Notify)) gVar.Notify = "False";
			if (isAbsent(gVar.TempDir)) gVar.TempDir = Path.Combine(Path.GetTempPath(), "BigMail") + Path.DirectorySeparatorChar;
			// The folder an installer would make: the user list and updates are downloaded into it.
			Directory.CreateDirectory(gVar.TempDir);

			// An email alone is the freeware registration; a licence code counts only when the
			// licence server confirms it.
			string code = gVar.RegistrationCode;
			if (isAbsent(code) || isAbsent(gVar.UsersEmail))
				gVar.Registered = "";
			else if (code != "Freeware" && checkLicence(gVar, gVar.UsersEmail, code))
				gVar.Registered = "Licensed";
			else
				gVar.Registered = "Freeware";

			// As the settings window saves it: only a licensed copy compresses.
			if (isAbsent(gVar.Compress)) gVar.Compress = (gVar.Registered == "Licensed").ToString();
		}

		/// <summary>
		/// Asks the licence page of the built-in server whether the code is licensed to the email.
		/// Only the answer "Licensed" confirms it; a refusal or no answer does not.
		/// </summary>
		public bool checkLicence(Globals gVar, string email, string code)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + gVar.CBigMailServer + gVar.CLicencePage +
					"?email=" + Uri.EscapeDataString(email) + "&code=" + Uri.EscapeDataString(code));
				request.Timeout = 10000;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					return reader.ReadToEnd().Trim() == "Licensed";
				}
			}
			catch
			{
				return false;
			}
		}

		private bool isAbsent(string value)
		{
			return value == null || value == "";
		}
	}
}
