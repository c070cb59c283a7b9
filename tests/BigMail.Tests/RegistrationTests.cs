/*
 * Drives frmRegistration on a fresh Globals: a malformed address shows a message and raises no
 * Register event, while a valid one raises it once and stores the user as freeware.
 */
using System;
using System.Windows.Forms;
using BigMailCmn;
using Xunit;

namespace BigMail.Tests
{
	public class RegistrationTests : IDisposable
	{
		public RegistrationTests() { Ui.Reset(); }
		public void Dispose() { Ui.CloseAll(); }

		[Fact]
		public void MalformedEmailIsRefusedAndValidOneRegistersFreeware()
		{
			Globals g = new Globals();
			new SettingsInit().Initialise(g);
			// With nothing stored, Initialise leaves Registered empty.
			Assert.Equal("", g.Registered);
			frmRegistration frm = new frmRegistration(g);
			int raised = 0;
			frm.Register += delegate { raised++; };
			frm.Show();
			Ui.Get<TextBox>(frm, "txtEmail").Text = "not-an-email";
			Ui.Click(frm, "btnRegister_Click");
			Assert.Equal(new[] { "Incorrect format of email address" }, Ui.Messages.ToArray());
			Assert.Equal(0, raised);

			Ui.Get<TextBox>(frm, "txtEmail").Text = "user@example.com";
			Ui.Click(frm, "btnRegister_Click");
			Assert.Equal(1, raised);
			// A second Globals, initialised afresh, proves the values were stored and not just
			// kept on the form's object.
			Globals fresh = new Globals();
			new SettingsInit().Initialise(fresh);
			Assert.Equal("Freeware", fresh.Registered);
			Assert.Equal("user@example.com", fresh.UsersEmail);
		}
	}
}
