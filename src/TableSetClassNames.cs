using System;
using System.Collections;
using System.Data;
using Sage.Data.AOF;
using Sage.Data.CRE;

namespace Sage.Business.CRE
{
	/// <summary>
	/// A dictionary's classes and files, read from the current accounting connection. Class i has
	/// code 1 &lt;&lt; i; a code is a mask of those bits, 0 meaning every class.
	/// </summary>
	public class TableSetClassNames
	{
		string dictionary;
		string description;
		bool askName;
		TableSetClassName[] classes;
		TableSetName[] names;

		public TableSetClassNames(string dictionary)
		{
			this.dictionary = dictionary;
			Refresh();
		}

		public string Dictionary
		{
			get { return dictionary; }
		}

		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// true when the user names the dictionary's files; otherwise each file is named after its
		/// class.
		/// </summary>
		public bool AskName
		{
			get { return askName; }
		}

		public int Length
		{
			get { return classes.Length; }
		}

		public void Refresh()
		{
			DataAccessor accessor = new DataAccessor(CurrentConnectionInfo.GetAccountingInfo(), DataAccessor.RawCommandsGroup);
			Hashtable parameters = new Hashtable();
			parameters["@dictionary"] = dictionary;

			DataRow row = accessor.GetDataTable("SELECT DESCRIPTION, ASK_NAME FROM FILE_DICTIONARY WHERE EXTENSION = @dictionary", parameters).Rows[0];
			description = (string) row["DESCRIPTION"];
			askName = Convert.ToInt32(row["ASK_NAME"]) != 0;

			DataRowCollection rows = accessor.GetDataTable("SELECT CODE, NAME FROM FILE_CLASS WHERE EXTENSION = @dictionary ORDER BY CODE", parameters).Rows;
			classes = new TableSetClassName[rows.Count];
			for (int i = 0; i < classes.Length; i++)
				classes[i] = new TableSetClassName((string) rows[i]["NAME"], Convert.ToInt32(rows[i]["CODE"]));

			rows = accessor.GetDataTable("SELECT FULLNAME, FILENAME, FILE_CODE FROM FILE_SCAN WHERE EXTENSION = @dictionary ORDER BY FILENAME", parameters).Rows;
			names = new TableSetName[rows.Count];
			for (int i = 0; i < names.Length; i++)
			{
				int fileCode = Convert.ToInt32(rows[i]["FILE_CODE"]);
				names[i] = new TableSetName((string) rows[i]["FILENAME"], (string) rows[i]["FULLNAME"], dictionary,
					Array.Find(classes, delegate(TableSetClassName c) { return (c.Code & fileCode) != 0; }));
			}
		}

		/// <summary>
		/// The names of the classes whose bit is in code, in code order.
		/// </summary>
		public string[] CodeNames(int code)
		{
			ArrayList result = new ArrayList();
			foreach (TableSetClassName c in classes)
				if (InCode(c, code))
					result.Add(c.Name);
			return (string[]) result.ToArray(typeof(string));
		}

		public int Code(string name)
		{
			foreach (TableSetClassName c in classes)
				if (string.Compare(c.Name, name, true) == 0)
					return c.Code;
			throw new ArgumentException(string.Format("No class {0} in {1}.", name, dictionary), "name");
		}

		/// <summary>
		/// The files of the classes whose bit is in code.
		/// </summary>
		public TableSetName[] SelectNames(int code)
		{
			return Array.FindAll(names, delegate(TableSetName n) { return InCode(n.ClassName, code); });
		}

		/// <summary>
		/// The dictionary's file of that name, ignoring case; null when there is none.
		/// </summary>
		public TableSetName FindName(string name)
		{
			return Array.Find(names, delegate(TableSetName n) { return string.Compare(n.Name, name, true) == 0; });
		}

		static bool InCode(TableSetClassName c, int code)
		{
			return code == 0 || (c != null && (c.Code & code) != 0);
		}
	}

	public class TableSetClassName
	{
		string name;
		int code;

		public TableSetClassName(string name, int code)
		{
			this.name = name;
			this.code = code;
		}

		public string Name
		{
			get { return name; }
		}

		public int Code
		{
			get { return code; }
		}
	}

	/// <summary>
	/// One file (table set) of a dictionary: its tables are named {Name}_{Dictionary}_{base}.
	/// </summary>
	public class TableSetName
	{
		string name;
		string fullName;
		string dictionary;
		TableSetClassName className;

		public TableSetName(string name, string fullName, string dictionary, TableSetClassName className)
		{
			this.name = name;
			this.fullName = fullName;
			this.dictionary = dictionary;
			this.className = className;
		}

		public string Name
		{
			get { return name; }
		}

		public string FullName
		{
			get { return fullName; }
		}

		public TableSetClassName ClassName
		{
			get { return className; }
		}

		public string TableName(string baseName)
		{
			return string.Format("{0}_{1}_{2}", name, dictionary, baseName);
		}
	}
}
