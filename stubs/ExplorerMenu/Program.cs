// Stand-in for Explorer's part of the context menu (Explorer is not on these machines): it finds
// the handler that is registered for all files, hands it the chosen file as Explorer does (a
// CF_HDROP data object) and invokes its command. Explorer's menu itself (QueryContextMenu, which
// calls Win32's InsertMenu) only runs in Explorer.
// Usage: ExplorerMenu FILE
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Win32;

namespace ExplorerMenu
{
    public class Program
    {
        public static int Main(string[] args)
        {
            object handler = CreateHandler();
            if (handler == null)
            {
                Console.Error.WriteLine("No context menu handler is registered for all files.");
                return 1;
            }
            Invoke(handler, args[0]);
            return 0;
        }

        /// <summary>Creates the handler that HKCR\*\shellex\ContextMenuHandlers\BigMail names.</summary>
        public static object CreateHandler()
        {
            using (RegistryKey entry = Registry.ClassesRoot.OpenSubKey(@"*\shellex\ContextMenuHandlers\BigMail"))
            {
                if (entry == null)
                    return null;
                using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + entry.GetValue("") + @"\InprocServer32"))
                {
                    Assembly asm = Assembly.LoadFrom(new Uri((string)server.GetValue("CodeBase")).LocalPath);
                    return asm.CreateInstance((string)server.GetValue("Class"));
                }
            }
        }

        /// <summary>Hands the handler the file, then runs the menu's first command.</summary>
        public static void Invoke(object handler, string file)
        {
            Type type = handler.GetType();
            Type init = type.GetInterface("IShellExtInit");
            init.GetMethod("Initialize").Invoke(handler, new object[] { IntPtr.Zero, new DropFiles(file), IntPtr.Zero });

            // CMINVOKECOMMANDINFO with lpVerb 0, the handler's first command.
            int size = 4 + 4 + 3 * IntPtr.Size + IntPtr.Size + 4 + 4 + IntPtr.Size + IntPtr.Size;
            IntPtr info = Marshal.AllocHGlobal(size);
            for (int i = 0; i < size; i++)
                Marshal.WriteByte(info, i, 0);
            Marshal.WriteInt32(info, size);
            type.GetInterface("IContextMenu").GetMethod("InvokeCommand").Invoke(handler, new object[] { info });
            Marshal.FreeHGlobal(info);
        }

        /// <summary>The selection as Explorer hands it over: a DROPFILES block in CF_HDROP.</summary>
        private class DropFiles : IDataObject
        {
            private string file;

            public DropFiles(string file) { this.file = file; }

            public void GetData(ref FORMATETC format, out STGMEDIUM medium)
            {
                byte[] names = Encoding.Unicode.GetBytes(file + "\0\0");
                IntPtr block = Marshal.AllocHGlobal(20 + names.Length);
                Marshal.WriteInt32(block, 0, 20);   // pFiles
                Marshal.WriteInt64(block, 4, 0);    // pt
                Marshal.WriteInt32(block, 12, 0);   // fNC
                Marshal.WriteInt32(block, 16, 1);   // fWide
                Marshal.Copy(names, 0, new IntPtr(block.ToInt64() + 20), names.Length);
                medium = new STGMEDIUM();
                medium.tymed = TYMED.TYMED_HGLOBAL;
                medium.unionmember = block;
            }

            public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { throw new NotImplementedException(); }
            public int QueryGetData(ref FORMATETC format) { return 0; }
            public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut) { throw new NotImplementedException(); }
            public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release) { throw new NotImplementedException(); }
            public IEnumFORMATETC EnumFormatEtc(DATADIR direction) { throw new NotImplementedException(); }
            public int DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink sink, out int connection) { throw new NotImplementedException(); }
            public void DUnadvise(int connection) { throw new NotImplementedException(); }
            public int EnumDAdvise(out IEnumSTATDATA enumAdvise) { throw new NotImplementedException(); }
        }
    }
}
