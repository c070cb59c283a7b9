/*
 * Starts the file-sending program for a path passed as its first argument. It reads this
 * assembly's version and the saved settings into one Globals object, and makes an unregistered
 * user register before opening the attachment form. Any exception ends in a message box.
 */
using System;
using System.Windows.Forms;
using BigMail;
using BigMailCmn;

namespace BigMailWin
{
	/// <summary>
	/// The program Explorer's context menu starts with the chosen file's path.
	/// </summary>
	public class BigMailWinMain
	{
		[STAThread]
		public static void Main(string[] args)
		{
			try
			{
				if (args.Length < 1)
				{
					MessageBox.Show("Choose a file to send with BIGMAIL.", "BIGMAIL");
					return;
				}
				Globals gVar = new Globals();
				string vr = typeof(Globals).Assembly.FullName;
				string version = vr.Substring(vr.IndexOf("Version=") + 8);
				gVar.BigmailVersion = version.Substring(0, version.IndexOf(","));
				new SettingsInit().Initialise(gVar);

				// As in Outlook, an unregistered user registers first.
				if (gVar.Registered != "Freeware" && gVar.Registered != "Licensed")
				{
					new frmRegistration(gVar).ShowDialog();
					// If the dialog closes without Freeware or Licensed status, the program exits
					// without opening the form.
					if (gVar.Registered != "Freeware" && gVar.Registered != "Licensed")
						return;
				}
				gVar.FileName = args[0];
				Application.Run(new frmContextAttachment(gVar));
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error loading BIGMAIL: " + ex.Message, "BIGMAIL");
			}
		}
	}
}
