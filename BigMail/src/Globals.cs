/*
 * Holds the state shared across the add-in: constants for the built-in server, fields for the
 * current run, and settings properties. Every settings property reads and writes straight through
 * the Settings object, so a value is never cached here and each read fetches it again. Servers are
 * stored as tab-joined strings and are split back into string arrays on each read.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BigMailCmn
{
	/// <summary>
	/// What every form shares: the settings, which persist in the registry as soon as they are
	/// assigned, the state of the run, and the built-in server's constants.
	/// </summary>
	public class Globals
	{
		/// <summary>
		/// The only store behind every settings property and ServerArray. This class keeps no
		/// copies of its own.
		/// </summary>
		private Settings settings = new Settings();

		#region Built-in server
		/// <summary>
		/// The trailing slash lets callers append page names directly. For example, "localhost/" +
		/// CUploadPage gives "localhost/upload.aspx".
		/// </summary>
		public readonly string CBigMailServer = "localhost/";
		public readonly string CServerType = "ftp";
		public readonly string CUploadPage = "upload.aspx";
		public readonly string CDownloadPage = "download.aspx";
		public readonly string CLicencePage = "licence.aspx";
		/// <summary>
		/// Used as a prefix for each user's list file, as in "users/" + email + ".txt".
		/// </summary>
		public readonly string CDirUsers = "users/";
		public readonly string CDirUpdates = "updates/";
		public readonly string CVersionFile = "version.txt";
		public readonly string CMsiFile = "BigMailSetup.msi";
		public readonly int CPurchasedDays = 365;
		#endregion

		#region State of the run
		/// <summary>
		/// CmnDownload sets this to true before it reattaches a downloaded file.
		/// </summary>
		public bool Attached;
		public Outlook.Attachment Attachment;
		public Outlook.MailItem MailItem;
		public Outlook.Application OlApp;
		public string FileName;
		public string BigmailVersion;
		public string OutlookVersion;
		public bool Updating;
		/// <summary>"Freeware" or "Licensed" for a registered user, anything else otherwise.</summary>
		public string Registered;

		/// <summary>
		/// True while a settings window is open.
		/// </summary>
		public bool SettingsOpen
		{
			get
			{
				// The open forms are checked on every read, and disposed ones are skipped.
				foreach (Form f in Application.OpenForms)
				{
					if (f is BigMail.frmSettings && !f.IsDisposed)
						return true;
				}
				return false;
			}
		}
		#endregion

		#region Settings
		/// <summary>
		/// Callers use bool.Parse on settings such as Compress, InfoBigMail and InfoRetrieve, so
		/// those settings must hold "True" or "False".
		/// </summary>
		public string AutoUpdate { get { return get("AutoUpdate"); } set { set("AutoUpdate", value); } }
		public string Compress { get { return get("Compress"); } set { set("Compress", value); } }
		public string InfoBigMail { get { return get("InfoBigMail"); } set { set("InfoBigMail", value); } }
		public string InfoRetrieve { get { return get("InfoRetrieve"); } set { set("InfoRetrieve", value); } }
		public string Notify { get { return get("Notify"); } set { set("Notify", value); } }
		public string Server { get { return get("Server"); } set { set("Server", value); } }
		public string ServerType { get { return get("ServerType"); } set { set("ServerType", value); } }
		public string ShellExtension { get { return get("ShellExtension"); } set { set("ShellExtension", value); } }
		public string Threshold { get { return get("Threshold"); } set { set("Threshold", value); } }
		public string Useage { get { return get("Useage"); } set { set("Useage", value); } }
		public string FtpPort { get { return get("FtpPort"); } set { set("FtpPort", value); } }
		public string FtpPassive { get { return get("FtpPassive"); } set { set("FtpPassive", value); } }
		public string FtpUsername { get { return get("FtpUsername"); } set { set("FtpUsername", value); } }
		public string FtpPassword { get { return get("FtpPassword"); } set { set("FtpPassword", value); } }
		public string FtpUsernameA { get { return get("FtpUsernameA"); } set { set("FtpUsernameA", value); } }
		public string FtpPasswordA { get { return get("FtpPasswordA"); } set { set("FtpPasswordA", value); } }
		public string FtpDirectory { get { return get("FtpDirectory"); } set { set("FtpDirectory", value); } }
		public string FtpDirectoryA { get { return get("FtpDirectoryA"); } set { set("FtpDirectoryA", value); } }
		public string FtpPassiveA { get { return get("FtpPassiveA"); } set { set("FtpPassiveA", value); } }
		public string FtpDiffUpDown { get { return get("FtpDiffUpDown"); } set { set("FtpDiffUpDown", value); } }
		public string FtpAnonymous { get { return get("FtpAnonymous"); } set { set("FtpAnonymous", value); } }
		/// <summary>
		/// The stored name differs from the property name, and the same holds for UsersEmail, which
		/// is stored under "Email".
		/// </summary>
		public string RegistrationCode { get { return get("Registration"); } set { set("Registration", value); } }
		public string UsersEmail { get { return get("Email"); } set { set("Email", value); } }
		/// <summary>Ends with a separator: callers append file names to it.</summary>
		public string TempDir { get { return get("TempDir"); } set { set("TempDir", value); } }
		/// <summary>
		/// Written with bool.ToString, so it is stored as "True" or "False". Any other stored
		/// value, including none at all, reads as false.
		/// </summary>
		public bool Resume { get { return get("Resume") == "True"; } set { set("Resume", value.ToString()); } }
		public bool Splash { get { return get("Splash") == "True"; } set { set("Splash", value.ToString()); } }

		/// <summary>
		/// The saved servers, each a record laid out as frmSettings describes ([0] server ...
		/// [12] server type). A changed list persists when it is assigned back.
		/// </summary>
		public ArrayList ServerArray
		{
			get
			{
				ArrayList list = new ArrayList();
				string[] stored = settings.getList("ServerArray");
				// When no list is stored, the result is an empty list rather than null.
				if (stored != null)
				{
					foreach (string record in stored)
						list.Add(record.Split('\t'));
				}
				return list;
			}
			set
			{
				string[] stored = new string[value.Count];
				for (int i = 0; i < value.Count; i++)
				{
					string[] record = (string[])value[i];
					string[] fields = new string[record.Length];
					for (int n = 0; n < record.Length; n++)
						fields[n] = record[n] == null ? "" : record[n];
					// Fields must not contain tabs: a field holding a tab would come back as two
					// fields, shifting the record's layout.
					stored[i] = String.Join("\t", fields);
				}
				settings.saveList("ServerArray", stored);
			}
		}
		#endregion

		private string get(string name)
		{
			return settings.getSetting(name);
		}

		private void set(string name, string value)
		{
			settings.saveSetting(name, value);
		}
	}
}
