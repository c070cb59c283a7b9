/*
 * Checks SettingsInit: values already stored survive Initialise, absent ones get defaults, and
 * Registered is derived from the stored email and code.
 */
using System;
using BigMailCmn;
using Microsoft.Win32;
using Xunit;

namespace BigMail.Tests
{
	public class SettingsTests : IDisposable
	{
		public SettingsTests() { Ui.Reset(); }
		public void Dispose() { Ui.CloseAll(); }

		[Fact]
		public void DefaultsFillOnlyWhatIsAbsent()
		{
			Globals g = new Globals();
			g.Threshold = "500";
			g.Splash = false;
			g.Useage = "None";
			new SettingsInit().Initialise(g);
			Assert.Equal("500", g.Threshold);
			Assert.False(g.Splash);
			Assert.Equal("None", g.Useage);
			// Absent values get defaults, including the built-in server localhost/ with type ftp
			// at index 12 of its entry.
			Assert.Equal("True", g.InfoRetrieve);
			Assert.True(g.Resume);
			Assert.Equal("localhost/", g.Server);
			Assert.Equal("ftp", ((string[])g.ServerArray[0])[12]);
			Assert.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), g.TempDir);
		}

		[Fact]
		public void RegisteredIsFreewareForEmailAloneAndNeverLicensedFromAStoredCode()
		{
			Globals g = new Globals();
			new SettingsInit().Initialise(g);
			Assert.Equal("", g.Registered);

			// An email plus "Freeware" gives Freeware, any other stored code still gives Freeware,
			// and no email gives an empty Registered.
			g.UsersEmail = "user@example.com";
			g.RegistrationCode = "Freeware";
			new SettingsInit().Initialise(g);
			Assert.Equal("Freeware", g.Registered);

			g.RegistrationCode = "ANY-CODE-1234";
			new SettingsInit().Initialise(g);
			Assert.Equal("Freeware", g.Registered);

			g.UsersEmail = null;
			new SettingsInit().Initialise(g);
			Assert.Equal("", g.Registered);
		}
	}
}
