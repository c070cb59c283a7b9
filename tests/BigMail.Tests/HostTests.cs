/*
 * Starts the add-in inside HostForm and drives its windows through Ui. Registration gates the
 * BIGMAIL toolbar button, the settings window opens only once and keeps what OK saves across a
 * restart, and Apply, Cancel and the default buttons act on the form's Globals. Freeware limits
 * hold, and closing the host disconnects the add-in. Each test begins from the empty registry key
 * left by Ui.Reset, and RegisterFreeware fills it first where a test needs a registered user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BigMailCmn;
using OutlookHost;
using Xunit;
using Office = Microsoft.Office.Interop.Office;

namespace BigMail.Tests
{
	/// <summary>
	/// The add-in's start, registration, settings and shutdown, run in the Outlook stand-in.
	/// </summary>
	public class HostTests : IDisposable
	{
		public HostTests() { Ui.Reset(); }
		public void Dispose() { Ui.CloseAll(); }

		/// <summary>A freeware user who turned the splash off, as stored by an earlier run.</summary>
		public static void RegisterFreeware()
		{
			// Setting properties on a new Globals stores them, since later tests read them back
			// through another new Globals.
			Globals g = new Globals();
			g.UsersEmail = "user@example.com";
			g.RegistrationCode = "Freeware";
			g.Splash = false;
		}

		public static HostForm StartHost()
		{
			HostForm host = new HostForm(new string[0]);
			host.Show();
			// Pumps messages for 100 ms so that windows the add-in opens while starting exist
			// before the caller looks for them.
			Ui.Pump(100);
			return host;
		}

		public static Office.CommandBarButton Button(HostForm host)
		{
			// Returns null when no control is captioned BIGMAIL, which the tests read as the
			// add-in not being connected.
			foreach (Office.CommandBarButton b in host.Explorer.CommandBars["Standard"].Controls)
				if (b.Caption == "BIGMAIL")
					return b;
			return null;
		}

		[Fact]
		public void UnregisteredStartShowsRegistrationThenReconnectsWithButtonAndSplash()
		{
			HostForm host = StartHost();
			frmRegistration reg = Ui.Find<frmRegistration>();
			Assert.NotNull(reg);
			Assert.Null(Button(host));

			// An address without @ is refused with a message, and the button stays absent.
			Ui.Get<TextBox>(reg, "txtEmail").Text = "user.example.com";
			Ui.Click(reg, "btnRegister_Click");
			Assert.Contains("Incorrect format of email address", Ui.Messages);
			Assert.Null(Button(host));

			Ui.Get<TextBox>(reg, "txtEmail").Text = "user@example.com";
			Ui.Click(reg, "btnRegister_Click");
			Assert.NotNull(Button(host));
			Assert.NotNull(Ui.Find<SplashScreen>());
			// gVar is a private field of the add-in's connect object, read by reflection.
			Assert.Equal("Freeware", Ui.Get<Globals>(host.AddIn.Object, "gVar").Registered);
			host.Close();
		}

		[Fact]
		public void SettingsOpenOnceAndWhatOkSavesIsShownAfterRestart()
		{
			RegisterFreeware();
			HostForm host = StartHost();
			Office.CommandBarButton btn = Button(host);
			// The btn.Execute call below opens the settings window, and this timer fires inside
			// that window's message loop. It presses the button a second time to get the "already
			// open" message, changes four values and presses OK, so Execute returns only after the
			// save.
			Ui.Later(300, delegate
			{
				frmSettings s = Ui.Find<frmSettings>();
				btn.Execute();
				Ui.Get<NumericUpDown>(s, "numThreshold").Value = 250;
				Ui.Get<RadioButton>(s, "radAll").Checked = true;
				Ui.Get<CheckBox>(s, "chkUpdate").Checked = true;
				Ui.Get<CheckBox>(s, "chkUrlBigMail").Checked = false;
				Ui.Click(s, "btnOK_Click");
			});
			btn.Execute();
			Assert.Equal(new[] { "A settings window is already open." }, Ui.Messages.ToArray());
			host.Close();

			host = StartHost();
			// Each value starts opposite to the one saved above, so the checks fail if the delayed
			// reader never runs.
			decimal threshold = 0;
			bool all = false, update = false, banner = true;
			Ui.Later(300, delegate
			{
				frmSettings s = Ui.Find<frmSettings>();
				threshold = Ui.Get<NumericUpDown>(s, "numThreshold").Value;
				all = Ui.Get<RadioButton>(s, "radAll").Checked;
				update = Ui.Get<CheckBox>(s, "chkUpdate").Checked;
				banner = Ui.Get<CheckBox>(s, "chkUrlBigMail").Checked;
				Ui.Click(s, "btnCancel_Click");
			});
			Button(host).Execute();
			Assert.Equal(250, threshold);
			Assert.True(all && update && !banner);
			host.Close();
		}

		[Fact]
		public void ApplySavesCancelDoesNotAndDefaultsResetTheControls()
		{
			RegisterFreeware();
			Globals g = new Globals();
			new SettingsInit().Initialise(g);
			frmSettings s = new frmSettings(g);
			s.Show();
			NumericUpDown threshold = Ui.Get<NumericUpDown>(s, "numThreshold");
			threshold.Value = 300;
			Ui.Click(s, "btnApply_Click");
			// Apply writes into the form's Globals at once, as the string "300".
			Assert.Equal("300", g.Threshold);
			threshold.Value = 400;
			Ui.Get<CheckBox>(s, "chkResume").Checked = false;
			// The two default buttons reset only the controls, to threshold 100 with resume
			// ticked. The stored threshold stays 300 because Cancel saves nothing.
			Ui.Click(s, "btnDefaultOL_Click");
			Ui.Click(s, "btnDefaultBehav_Click");
			Assert.Equal(100, threshold.Value);
			Assert.True(Ui.Get<CheckBox>(s, "chkResume").Checked);
			Ui.Click(s, "btnCancel_Click");
			Assert.Equal("300", new Globals().Threshold);
		}

		[Fact]
		public void FreewareKeepsBuiltInServerAndLicenceCodeIsRefused()
		{
			RegisterFreeware();
			Globals g = new Globals();
			new SettingsInit().Initialise(g);
			frmSettings s = new frmSettings(g);
			s.Show();
			// Freeware refuses any server but the built-in one; Apply reports this and stores
			// localhost/ instead.
			Ui.Get<ComboBox>(s, "cmbServer").Text = "ftp.example.com";
			Ui.Click(s, "btnApply_Click");
			Assert.Equal("Only the BIGMAIL ftp server may be used in the freeware version.\r\nThe default BIGMAIL ftp settings will be saved.", Ui.Messages[0]);
			Assert.Equal("localhost/", new Globals().Server);

			Ui.Click(s, "btnRegister_Click");
			frmRegistration reg = Ui.Find<frmRegistration>();
			Ui.Get<TextBox>(reg, "txtEmail").Text = "user@example.com";
			// A licence code that cannot be confirmed leaves the user as freeware, both in the
			// form's Globals and in what is stored.
			Ui.Get<TextBox>(reg, "txtCode").Text = "ABCD-1234";
			Ui.Click(reg, "btnRegister_Click");
			Assert.Equal("The licence code could not be confirmed.", Ui.Messages[1]);
			Assert.Equal("Freeware", g.Registered);
			Assert.Equal("Freeware", new Globals().RegistrationCode);
		}

		[Fact]
		public void ClosingTheHostEndsTheAddIn()
		{
			RegisterFreeware();
			HostForm host = StartHost();
			object connect = host.AddIn.Object;
			Assert.NotNull(Button(host));
			// A copy of sleep named OUTLOOK runs for 30 s. The last check expects it to still be
			// alive one second after the host closes, so closing ends the add-in without ending
			// that separate process.
			string outlook = Path.Combine(Path.GetTempPath(), "OUTLOOK");
			File.Copy("/bin/sleep", outlook, true);
			Process other = Process.Start(outlook, "30");
			host.Close();
			Assert.Null(Button(host));
			// Closing clears gVar on the connect object captured before the close.
			Assert.Null(Ui.Get<Globals>(connect, "gVar"));
			Assert.False(other.WaitForExit(1000));
			other.Kill();
		}
	}
}
