using System.Text;

namespace Sage.Business.CRE
{
	public class FormattingService
	{
		/// <summary>
		/// Format "I", the one there is, upper-cases the first letter of each word and keeps the
		/// rest as it is.
		/// </summary>
		public static string ModifyString(string value, string format)
		{
			StringBuilder result = new StringBuilder(value);
			for (int i = 0; i < result.Length; i++)
				if (i == 0 || char.IsWhiteSpace(result[i - 1]))
					result[i] = char.ToUpper(result[i]);
			return result.ToString();
		}
	}
}
