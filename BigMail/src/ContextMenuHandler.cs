/*
 * Explorer loads this as a shell extension to add one "Send with BIGMAIL" entry to the context
 * menu of any file. Explorer first calls Initialize with the selection, and the handler keeps the
 * path of its first file. QueryContextMenu then inserts the entry, and GetCommandString supplies
 * its help text. When the entry is chosen, InvokeCommand starts BigMailWin.exe from this
 * assembly's folder with that path. RegisterServer and UnregisterServer add and remove the
 * registry keys that make Explorer load the handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Win32;
using ContextMenuHandler.Shell;

namespace ContextMenuHandler.Shell
{
	[ComVisible(true), Guid("000214E8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellExtInit
	{
		void Initialize(IntPtr pidlFolder, System.Runtime.InteropServices.ComTypes.IDataObject pDataObj, IntPtr hKeyProgID);
	}

	[ComVisible(true), Guid("000214E4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IContextMenu
	{
		[PreserveSig]
		int QueryContextMenu(IntPtr hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);
		void InvokeCommand(IntPtr pici);
		void GetCommandString(UIntPtr idCmd, uint uFlags, IntPtr pReserved, StringBuilder pszName, uint cchMax);
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CMINVOKECOMMANDINFO
	{
		public uint cbSize;
		public uint fMask;
		public IntPtr hwnd;
		public IntPtr lpVerb;
		public IntPtr lpParameters;
		public IntPtr lpDirectory;
		public int nShow;
		public uint dwHotKey;
		public IntPtr hIcon;
	}
}

namespace ContextMenuHandler
{
	/// <summary>
	/// Explorer's context menu item for all files that sends the chosen file with BIGMAIL, by
	/// starting BigMailWin beside this assembly with the file's path.
	/// </summary>
	[ComVisible(true), Guid("6C1F4B83-5E0A-4C0B-9F3E-2B7A1D0E9C42"), ClassInterface(ClassInterfaceType.None)]
	public class BigMailContextMenuHandler : IShellExtInit, IContextMenu
	{
		private const string Clsid = "{6C1F4B83-5E0A-4C0B-9F3E-2B7A1D0E9C42}";
		private const string HandlerKey = @"*\shellex\ContextMenuHandlers\BigMail";
		private const string ApprovedKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";
		private const uint MF_BYPOSITION = 0x400;
		private const uint MF_STRING = 0x0;
		private const uint GCS_HELPTEXTW = 0x5;
		/// <summary>
		/// Set in Initialize and read in InvokeCommand, so it holds the path of the selection
		/// Explorer last initialized the handler with.
		/// </summary>
		private string fileName;

		[DllImport("user32", CharSet = CharSet.Unicode)]
		private static extern bool InsertMenu(IntPtr hMenu, uint uPosition, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);

		/// <summary>
		/// Takes the first file of the selection that Explorer hands over (CF_HDROP).
		/// </summary>
		public void Initialize(IntPtr pidlFolder, System.Runtime.InteropServices.ComTypes.IDataObject pDataObj, IntPtr hKeyProgID)
		{
			FORMATETC format = new FORMATETC();
			format.cfFormat = 15;		// CF_HDROP
			format.dwAspect = DVASPECT.DVASPECT_CONTENT;
			format.lindex = -1;
			format.tymed = TYMED.TYMED_HGLOBAL;
			STGMEDIUM medium;
			pDataObj.GetData(ref format, out medium);
			// DROPFILES: the offset of the file list, then (at 16) whether it is in Unicode.
			IntPtr drop = medium.unionmember;
			// The first field of DROPFILES is the byte offset from the block's start to the list,
			// so it is added to the block's address. For example, a block at 0x1000 with offset 20
			// puts the list at 0x1014.
			IntPtr files = new IntPtr(drop.ToInt64() + Marshal.ReadInt32(drop));
			// The list is a series of null-terminated names, so reading one string up to its first
			// null yields only the first selected file.
			fileName = Marshal.ReadInt32(drop, 16) != 0 ? Marshal.PtrToStringUni(files) : Marshal.PtrToStringAnsi(files);
		}

		public int QueryContextMenu(IntPtr hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags)
		{
			InsertMenu(hMenu, iMenu, MF_BYPOSITION | MF_STRING, new UIntPtr(idCmdFirst), "Send with BIGMAIL");
			// The return value is the number of command IDs used, so Explorer assigns this handler
			// only offset 0, which is idCmdFirst.
			return 1;
		}

		/// <summary>
		/// Runs the menu's one command: starts BigMailWin with the chosen file.
		/// </summary>
		public void InvokeCommand(IntPtr pici)
		{
			CMINVOKECOMMANDINFO info = (CMINVOKECOMMANDINFO)Marshal.PtrToStructure(pici, typeof(CMINVOKECOMMANDINFO));
			// A non-zero high word means lpVerb points to a verb string rather than holding an
			// offset. Any offset other than 0 does not belong to the single entry, so in both
			// cases nothing is started.
			if ((info.lpVerb.ToInt64() >> 16) != 0 || (info.lpVerb.ToInt64() & 0xFFFF) != 0)
				return;
			// CodeBase is a URI, so it is turned into a local path before its directory is taken.
			string program = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "BigMailWin.exe");
			// The quotes keep a path that contains spaces as a single argument.
			Process.Start(program, "\"" + fileName + "\"");
		}

		public void GetCommandString(UIntPtr idCmd, uint uFlags, IntPtr pReserved, StringBuilder pszName, uint cchMax)
		{
			// Other requests, such as for the verb name, leave pszName as Explorer passed it.
			if (uFlags == GCS_HELPTEXTW)
			{
				pszName.Length = 0;
				pszName.Append("Sends the file with BIGMAIL");
			}
		}

		/// <summary>
		/// Writes the registry entries that make Explorer load this handler for all files.
		/// </summary>
		[ComRegisterFunction]
		public static void RegisterServer(string str)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + Clsid))
				key.SetValue("", "BIGMAIL context menu");
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + Clsid + @"\InprocServer32"))
			{
				// mscoree.dll loads the runtime, which then creates the type named by Class from
				// the assembly found through Assembly and CodeBase.
				key.SetValue("", "mscoree.dll");
				key.SetValue("ThreadingModel", "Apartment");
				key.SetValue("Class", typeof(BigMailContextMenuHandler).FullName);
				key.SetValue("Assembly", asm.FullName);
				key.SetValue("CodeBase", asm.CodeBase);
			}
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(HandlerKey))
				key.SetValue("", Clsid);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ApprovedKey))
				key.SetValue(Clsid, "BIGMAIL context menu");
		}

		/// <summary>
		/// Removes what RegisterServer wrote.
		/// </summary>
		[ComUnregisterFunction]
		public static void UnregisterServer(string str)
		{
			// Passing false means keys that are already gone raise no error, so unregistering
			// twice does not fail.
			Registry.ClassesRoot.DeleteSubKeyTree(HandlerKey, false);
			Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + Clsid, false);
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ApprovedKey, true))
			{
				// OpenSubKey returns null when the Approved key does not exist.
				if (key != null)
					key.DeleteValue(Clsid, false);
			}
		}
	}
}
