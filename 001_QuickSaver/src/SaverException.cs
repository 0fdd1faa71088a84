/*
 * Abstract base for saver exceptions, providing a newline shortcut and a type-name formatter for
 * messages.
 */
using System;
using System.Reflection;

namespace QuickSaver
{
	public abstract class SaverException : Exception
	{
		public static string NL => Environment.NewLine;


		protected SaverException(string message) : base(message)
		{

		}

		protected static string CleanTypeName(Type type)
		{
			string name = type.Name;

			// For a generic type such as List`1 of String, the backtick suffix is cut and the
			// first type argument appended, giving "List<String>".
			int k = name.IndexOf('`');
			if (k != -1)
			{
				name = name.Substring(0, k);

				if (type.GenericTypeArguments.Length > 0)
				{
					name += $@"<{CleanTypeName(type.GenericTypeArguments[0])}>";
				}
				else
				{
					name += $@"<{CleanTypeName(type.GetGenericArguments()[0])}>";
				}
			}

			return name;
		}
	}
}
