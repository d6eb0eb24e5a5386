// Stand-in for the outside data access layer (Sage.Data.AOF): runs SQL on the SQLite database that
// the connection string names, through Mono.Data.Sqlite.
using System.Collections;
using System.Data;
using Mono.Data.Sqlite;
using Sage.Data.CRE;

namespace Sage.Data.AOF
{
	public interface IConnectionInfo
	{
		string ConnectionString { get; }
	}

	public class DataAccessor
	{
		public const string RawCommandsGroup = "RawCommands";

		IConnectionInfo connectionInfo;

		/// <summary>
		/// The command group is not used by this stand-in: every command is raw SQL.
		/// </summary>
		public DataAccessor(IConnectionInfo connectionInfo, string group)
		{
			this.connectionInfo = connectionInfo;
		}

		public DataTable GetDataTable(string sql)
		{
			return GetDataTable(sql, null);
		}

		public DataTable GetDataTable(string sql, Hashtable parameters)
		{
			DataTable table = new DataTable();
			using (SqliteConnection connection = Open())
			using (SqliteDataAdapter adapter = new SqliteDataAdapter(CreateCommand(connection, sql, parameters)))
				adapter.Fill(table);
			return table;
		}

		public void Execute(string sql, Hashtable parameters)
		{
			using (SqliteConnection connection = Open())
				CreateCommand(connection, sql, parameters).ExecuteNonQuery();
		}

		SqliteConnection Open()
		{
			tsDbConnectionString c = new tsDbConnectionString(connectionInfo.ConnectionString);
			SqliteConnection connection = new SqliteConnection("Data Source=" + c.Database);
			connection.Open();
			return connection;
		}

		static SqliteCommand CreateCommand(SqliteConnection connection, string sql, Hashtable parameters)
		{
			SqliteCommand command = new SqliteCommand(sql, connection);
			if (parameters != null)
				foreach (DictionaryEntry parameter in parameters)
					command.Parameters.AddWithValue((string) parameter.Key, parameter.Value);
			return command;
		}
	}
}
