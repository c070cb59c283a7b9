/*
 * Takes an email and an optional licence code, checks them, writes the result into the shared
 * Globals and then raises Register; whenever a check fails the form stays open so the user can
 * correct the entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BigMailCmn;

namespace BigMail
{
	public delegate void RegisterEventHandler(object source);

	/// <summary>
	/// Registers the user: an email address alone is the freeware registration, and a licence
	/// code is kept only when the licence server confirms it.
	/// </summary>
	public class frmRegistration : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.Label lblCode;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.Button btnRegister;
		private System.Windows.Forms.Button btnCancel;
		private Globals gVar;

		/// <summary>
		/// Raised once the user is registered.
		/// </summary>
		public event RegisterEventHandler Register;

		public frmRegistration(Globals GV)
		{
			InitializeComponent();

			gVar = GV;
		}

		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lblCode = new System.Windows.Forms.Label();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.btnRegister = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(336, 32);
			this.lblInfo.Text = "Enter your email address to register the freeware version of BIGMAIL, and your licence code if you have purchased one.";
			// 
			// lblEmail
			// 
			this.lblEmail.Location = new System.Drawing.Point(8, 48);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(80, 16);
			this.lblEmail.Text = "Email:";
			// 
			// txtEmail
			// 
			this.txtEmail.Location = new System.Drawing.Point(96, 48);
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(248, 20);
			this.txtEmail.TabIndex = 0;
			// 
			// lblCode
			// 
			this.lblCode.Location = new System.Drawing.Point(8, 80);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new System.Drawing.Size(80, 16);
			this.lblCode.Text = "Licence code:";
			// 
			// txtCode
			// 
			this.txtCode.Location = new System.Drawing.Point(96, 80);
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new System.Drawing.Size(248, 20);
			this.txtCode.TabIndex = 1;
			// 
			// btnRegister
			// 
			this.btnRegister.Location = new System.Drawing.Point(192, 112);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.Size = new System.Drawing.Size(72, 32);
			this.btnRegister.TabIndex = 2;
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(272, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmRegistration
			// 
			this.AcceptButton = this.btnRegister;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 152);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.lblCode);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.btnRegister);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmRegistration";
			this.Text = "BIGMAIL registration";
			this.ResumeLayout(false);
		}

		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			try
			{
				string email = txtEmail.Text.Trim();
				string code = txtCode.Text.Trim();
				// The pattern needs a name, an @, then dotted domain labels or a bracketed numeric
				// address, ending in two to four letters or one to three digits; any other entry
				// stops here with nothing changed.
				if (!Regex.IsMatch(email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"))
				{
					MessageBox.Show("Incorrect format of email address", "BIGMAIL");
					return;
				}
				// An empty code needs no network call; otherwise checkLicence waits up to ten
				// seconds and treats any failure as not confirmed.
				if (code == "")
				{
					gVar.UsersEmail = email;
					gVar.RegistrationCode = "Freeware";
					gVar.Registered = "Freeware";
				}
				else if (new SettingsInit().checkLicence(gVar, email, code))
				{
					gVar.UsersEmail = email;
					gVar.RegistrationCode = code;
					gVar.Registered = "Licensed";
				}
				else
				{
					MessageBox.Show("The licence code could not be confirmed.", "BIGMAIL");
					return;
				}
				this.Close();
				// Register is raised after Close, so handlers already see the updated Globals.
				if (Register != null)
					Register(this);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "BIGMAIL");
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
