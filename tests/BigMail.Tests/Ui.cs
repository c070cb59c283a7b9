using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BigMail.Tests
{
	/// <summary>
	/// Drives the program's forms in-process: calls their handlers, reads their controls, and
	/// answers the message boxes they show (recording each text).
	/// </summary>
	public static class Ui
	{
		public static List<string> Messages = new List<string>();
		/// <summary>What the next message boxes answer.</summary>
		public static DialogResult Answer = DialogResult.OK;
		private static Timer timer;

		/// <summary>
		/// A fresh BigMail registry key, an empty mailbox, no user lists on the server, no
		/// messages, and a watcher on this thread.
		/// </summary>
		public static void Reset()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\BigMail", false);
			string mailbox = Environment.GetEnvironmentVariable("BIGMAIL_MAILBOX");
			if (Directory.Exists(mailbox))
				Directory.Delete(mailbox, true);
			string users = Path.Combine(Environment.GetEnvironmentVariable("BIGMAIL_SERVER_ROOT") ?? "", "users");
			if (Directory.Exists(users))
				foreach (string file in Directory.GetFiles(users))
					File.Delete(file);
			Messages.Clear();
			Answer = DialogResult.OK;
			if (timer != null)
				timer.Dispose();
			timer = new Timer();
			timer.Interval = 30;
			timer.Tick += delegate
			{
				foreach (Form f in new List<Form>(OpenForms()))
				{
					if (f.GetType().Name == "MessageBoxForm" && f.Visible)
					{
						FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						Messages.Add(fi == null ? f.Text : (string)fi.GetValue(f));
						f.DialogResult = Answer;
					}
				}
			};
			timer.Start();
		}

		public static List<Form> OpenForms()
		{
			List<Form> list = new List<Form>();
			foreach (Form f in Application.OpenForms)
				list.Add(f);
			return list;
		}

		public static T Find<T>() where T : Form
		{
			foreach (Form f in OpenForms())
				if (f is T && !f.IsDisposed)
					return (T)f;
			return null;
		}

		public static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}

		/// <summary>Presses a handler that takes (sender, EventArgs).</summary>
		public static void Click(object target, string handler)
		{
			Call(target, handler, null, EventArgs.Empty);
		}

		public static T Get<T>(object target, string field)
		{
			Type t = target.GetType();
			while (t != null)
			{
				FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					return (T)f.GetValue(target);
				t = t.BaseType;
			}
			throw new ArgumentException(field);
		}

		/// <summary>Runs the action once, later, inside whatever message loop is running then.</summary>
		public static void Later(int ms, MethodInvoker action)
		{
			Timer t = new Timer();
			t.Interval = ms;
			t.Tick += delegate { t.Stop(); t.Dispose(); action(); };
			t.Start();
		}

		/// <summary>Pumps messages until the condition holds or the time is up.</summary>
		public static bool WaitFor(Func<bool> condition, int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
			return true;
		}

		public static void Pump(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
		}

		public static void CloseAll()
		{
			foreach (Form f in OpenForms())
				f.Dispose();
		}
	}
}
