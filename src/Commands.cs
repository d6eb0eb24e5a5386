using System;
using System.Collections;
using System.Data;
using System.IO;
using Sage.Data.AOF;

namespace Sage.Business.CRE.Entity
{
	/// <summary>
	/// The entity commands TableSetResolver runs as Sage_Business_CRE_Entity_Commands:command.
	/// </summary>
	public class Commands
	{
		IConnectionInfo connectionInfo;

		public Commands(IConnectionInfo connectionInfo)
		{
			this.connectionInfo = connectionInfo;
		}

		/// <summary>
		/// Adds the file @name (with its extension) of @dictionary and class @fileCode to
		/// FILE_SCAN and creates its tables, one for each of the dictionary's FILE_TABLE rows.
		/// </summary>
		public void CreateFile(Hashtable parameters)
		{
			DataAccessor accessor = new DataAccessor(connectionInfo, DataAccessor.RawCommandsGroup);
			string fullName = (string) parameters["@name"];
			string dictionary = (string) parameters["@dictionary"];

			Hashtable row = new Hashtable();
			row["@fullName"] = fullName;
			row["@fileName"] = Path.GetFileNameWithoutExtension(fullName);
			row["@dictionary"] = dictionary;
			row["@fileCode"] = parameters["@fileCode"];
			accessor.Execute("INSERT INTO FILE_SCAN (FULLNAME, FILENAME, EXTENSION, FILE_CODE) VALUES (@fullName, @fileName, @dictionary, @fileCode)", row);

			TableSetName name = new TableSetName((string) row["@fileName"], fullName, dictionary, null);
			foreach (DataRow table in accessor.GetDataTable("SELECT TABLE_NAME, COLUMNS FROM FILE_TABLE WHERE EXTENSION = @dictionary", row).Rows)
			{
				// A table name cannot be a parameter: it is quoted instead.
				string tableName = name.TableName((string) table["TABLE_NAME"]).Replace("\"", "\"\"");
				accessor.Execute(string.Format("CREATE TABLE \"{0}\" ({1})", tableName, table["COLUMNS"]), null);
			}
		}
	}
}
