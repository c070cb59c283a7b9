using System;

namespace CyberMint.Logical
{
	/// <summary>
	/// String helpers shared by the forms.
	/// </summary>
	public class Logic
	{
		/// <summary>
		/// Returns the text before the delimiter and removes it and the delimiter from text. With
		/// no delimiter left it returns the rest and leaves "".
		/// </summary>
		public string nextSubString(ref string text, string delimiter)
		{
			string result;
			int pos = text.IndexOf(delimiter);
			if (pos < 0)
			{
				result = text;
				text = "";
			}
			else
			{
				result = text.Substring(0, pos);
				text = text.Substring(pos + delimiter.Length);
			}
			return result;
		}
	}
}
