// Stand-in for the outside connection layer (Sage.Data.CRE): the accounting connection comes from
// the environment variable ACCOUNTING_CONNECTION, e.g.
// Provider=SQLite;Database=acct.db;UserID=;Password=
using System;
using System.Collections;
using Mono.Data.Sqlite;
using Sage.Data.AOF;

namespace Sage.Data.CRE
{
	public class CurrentConnectionInfo : IConnectionInfo
	{
		string connectionString = Environment.GetEnvironmentVariable("ACCOUNTING_CONNECTION");

		public static IConnectionInfo GetAccountingInfo()
		{
			return new CurrentConnectionInfo();
		}

		public string ConnectionString
		{
			get { return connectionString; }
		}
	}

	/// <summary>
	/// The parts of a connection string of Key=Value; pairs.
	/// </summary>
	public class tsDbConnectionString
	{
		Hashtable parts = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public tsDbConnectionString(string connectionString)
		{
			foreach (string pair in connectionString.Split(';'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
					parts[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
			}
		}

		public string Provider { get { return parts["Provider"] as string; } }
		public string Database { get { return parts["Database"] as string; } }
		public string UserID { get { return parts["UserID"] as string; } }
		public string Password { get { return parts["Password"] as string; } }
	}
}

namespace Sage.Data.CRE.Transactional
{
	public enum CursorMode
	{
		ReadOnly
	}

	public interface IDataConnection : IDisposable
	{
		string DatabaseQualifier { get; set; }
		string UserID { get; set; }
		string Password { get; set; }
		void Open();
		IDataCursor CreateCursor(string tableName, CursorMode mode, bool exclusive);
	}

	public interface IDataCursor : IDisposable
	{
		/// <summary>
		/// Reads the table's first row: false when the table is empty; a missing table throws.
		/// </summary>
		bool FetchFirst();
	}

	public class ConnectionFactory
	{
		public static IDataConnection CreateConnection(string provider)
		{
			if (string.Compare(provider, "SQLite", true) != 0)
				throw new NotSupportedException(string.Format("No data provider {0}.", provider));
			return new SqliteDataConnection();
		}
	}

	/// <summary>
	/// A SQLite file has no users: UserID and Password are kept but not used.
	/// </summary>
	class SqliteDataConnection : IDataConnection
	{
		SqliteConnection connection;

		public string DatabaseQualifier { get; set; }
		public string UserID { get; set; }
		public string Password { get; set; }

		public void Open()
		{
			connection = new SqliteConnection("Data Source=" + DatabaseQualifier);
			connection.Open();
		}

		/// <summary>
		/// Every cursor here only reads, so the mode and exclusive are not used.
		/// </summary>
		public IDataCursor CreateCursor(string tableName, CursorMode mode, bool exclusive)
		{
			return new SqliteDataCursor(connection, tableName);
		}

		public void Dispose()
		{
			if (connection != null)
				connection.Dispose();
		}
	}

	class SqliteDataCursor : IDataCursor
	{
		SqliteCommand command;

		public SqliteDataCursor(SqliteConnection connection, string tableName)
		{
			command = new SqliteCommand(string.Format("SELECT * FROM \"{0}\" LIMIT 1", tableName.Replace("\"", "\"\"")), connection);
		}

		public bool FetchFirst()
		{
			using (SqliteDataReader reader = command.ExecuteReader())
				return reader.Read();
		}

		public void Dispose()
		{
			command.Dispose();
		}
	}
}
