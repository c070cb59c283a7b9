using System;
using System.Windows.Forms;

namespace BigMail
{
	/// <summary>
	/// Gives the controls created inside its scope the visual styles of the system.
	/// </summary>
	public class EnableThemingInScope : IDisposable
	{
		public EnableThemingInScope(bool enable)
		{
			if (enable)
				Application.EnableVisualStyles();
		}

		public void Dispose()
		{
		}
	}
}
