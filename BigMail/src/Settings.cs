using System;
using Microsoft.Win32;

namespace BigMailCmn
{
	/// <summary>
	/// Reads and writes BIGMAIL's settings, one value a setting under
	/// HKEY_CURRENT_USER\Software\BigMail.
	/// </summary>
	public class Settings
	{
		private const string KeyPath = @"Software\BigMail";

		/// <summary>
		/// Returns the stored value, or null when it is absent.
		/// </summary>
		public string getSetting(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
			{
				if (key == null)
					return null;
				object value = key.GetValue(name);
				if (value == null)
					return null;
				return value.ToString();
			}
		}

		/// <summary>
		/// Stores the value; null removes it.
		/// </summary>
		public void saveSetting(string name, string value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
			{
				if (value == null)
					key.DeleteValue(name, false);
				else
					key.SetValue(name, value);
			}
		}

		public string[] getList(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
			{
				if (key == null)
					return null;
				return key.GetValue(name) as string[];
			}
		}

		public void saveList(string name, string[] value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
			{
				key.SetValue(name, value, RegistryValueKind.MultiString);
			}
		}

		/// <summary>
		/// Returns the program that opens http links, from the registry's http handler, or null
		/// when none is registered.
		/// </summary>
		public string getDefaultBrowser()
		{
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command"))
			{
				if (key == null)
					return null;
				string command = (string)key.GetValue("");
				if (command == null)
					return null;
				command = command.Trim();
				if (command.StartsWith("\""))
					return command.Substring(1, command.IndexOf('"', 1) - 1);
				int space = command.IndexOf(' ');
				return space < 0 ? command : command.Substring(0, space);
			}
		}
	}
}
