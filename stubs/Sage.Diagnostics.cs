// Stand-in for the outside argument checks (Sage.Diagnostics).
using System;

namespace Sage.Diagnostics
{
	public class ArgumentValidator
	{
		public static void ValidateNonNullReference(object value, string name, string source)
		{
			if (value == null)
				throw new ArgumentNullException(name, string.Format("{0}: {1} must not be null.", source, name));
		}

		public static void ValidateMinIntegerValue(int value, string name, string source, int min)
		{
			if (value < min)
				throw new ArgumentOutOfRangeException(name, value, string.Format("{0}: {1} must be at least {2}.", source, name, min));
		}
	}
}
