/*
 * Checks the Explorer context-menu handler end to end: saving the settings window with its shell
 * box ticked or cleared adds or removes the handler's registry entries, and invoking the handler
 * on a file starts BigMailWin with that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BigMailCmn;
using Microsoft.Win32;
using Xunit;

namespace BigMail.Tests
{
	public class ContextMenuTests : IDisposable
	{
		private const string Entry = @"*\shellex\ContextMenuHandlers\BigMail";

		public ContextMenuTests()
		{
			Ui.Reset();
			HostTests.RegisterFreeware();
		}

		public void Dispose() { Ui.CloseAll(); }

		/// <summary>
		/// Builds settings from a fresh Globals, changes only the shell box and presses OK, so the
		/// registry change under test comes through the OK handler.
		/// </summary>
		private static void SaveSettings(bool shell)
		{
			Globals g = new Globals();
			new SettingsInit().Initialise(g);
			frmSettings s = new frmSettings(g);
			s.Show();
			Ui.Get<CheckBox>(s, "chkShell").Checked = shell;
			Ui.Click(s, "btnOK_Click");
		}

		[Fact]
		public void SavingSettingsRegistersAndUnregistersTheHandler()
		{
			SaveSettings(true);
			// The entry's default value names a class key under CLSID, and that key's
			// InprocServer32 subkey must exist too.
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(Entry))
				Assert.NotNull(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + key.GetValue("") + @"\InprocServer32"));
			SaveSettings(false);
			Assert.Null(Registry.ClassesRoot.OpenSubKey(Entry));
			Assert.Equal("False", new Globals().ShellExtension);
		}

		[Fact]
		public void ExplorersCommandStartsBigMailWinWithTheChosenFile()
		{
			SaveSettings(true);
			string file = Path.Combine(Path.GetTempPath(), "chosen " + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "x");
			ExplorerMenu.Program.Invoke(ExplorerMenu.Program.CreateHandler(), file);
			Process started = null;
			Ui.WaitFor(delegate
			{
				foreach (Process p in Process.GetProcesses())
				{
					try
					{
						// Linux lists each process's arguments in /proc separated by NUL bytes;
						// turning them into spaces lets both names be matched, and processes that
						// exit or cannot be read fall to the empty catch.
						string cmd = File.ReadAllText("/proc/" + p.Id + "/cmdline").Replace('\0', ' ');
						if (cmd.Contains("BigMailWin.exe") && cmd.Contains(file))
							started = p;
					}
					catch { }
				}
				return started != null;
			}, 10000);
			Assert.NotNull(started);
			started.Kill();
			File.Delete(file);
		}
	}
}
