using System;
using System.Drawing;
using System.Windows.Forms;

namespace BigMail
{
	/// <summary>
	/// The window shown while BIGMAIL starts in Outlook.
	/// </summary>
	public class SplashScreen : System.Windows.Forms.Form
	{
		private static SplashScreen splash;
		private System.Windows.Forms.Label lblTitle;

		public SplashScreen()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTitle.Font = new System.Drawing.Font(FontFamily.GenericSansSerif, 20F, FontStyle.Bold);
			this.lblTitle.Text = "BIGMAIL";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(304, 120);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BIGMAIL";
			this.TopMost = true;
		}

		/// <summary>
		/// Shows the splash screen on the calling thread, once.
		/// </summary>
		public static void ShowSplashScreen()
		{
			if (splash != null)
				return;
			splash = new SplashScreen();
			splash.Show();
		}

		/// <summary>
		/// Closes the splash screen; may be called from any thread.
		/// </summary>
		public static void CloseForm()
		{
			SplashScreen form = splash;
			splash = null;
			if (form == null)
				return;
			if (form.InvokeRequired)
				form.BeginInvoke(new MethodInvoker(form.Close));
			else
				form.Close();
		}
	}
}
