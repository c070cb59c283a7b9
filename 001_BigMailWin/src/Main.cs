using System;

namespace BigMailWin
{
	public class BigMailWinMain
	{
		[STAThread]
		public static void Main(string[] args)
		{
			throw new NotImplementedException();
		}
	}
}
