using System;

namespace ContextMenuHandler.Shell
{
}

namespace ContextMenuHandler
{
	public class BigMailContextMenuHandler
	{
		public static void RegisterServer(string str) { throw new NotImplementedException(); }
		public static void UnregisterServer(string str) { throw new NotImplementedException(); }
	}
}
