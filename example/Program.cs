/*
 * Builds one TableSetResolver per DICT:CODE argument and gives them all to a ResolverAgent that
 * also holds a TableAccessibleValidationAgent. It then activates the agent and prints one status
 * line per resolver. Flags stay set for every later argument, while --tables and --create-command
 * replace their earlier value. A ResolveException or ResolveCancelException prints its message and
 * returns 1; any other exception is not caught.
 */
using System;
using Sage.AOF;
using Sage.Data.CRE;
using Sage.Presentation.CRE;

namespace Example
{
	/// <summary>
	/// The host's part: Example.exe [--creatable] [--optional] [--nocancel] [--nohelp]
	/// [--tables T1,T2] [--create-command CMD] DICT:CODE[:FILENAME] ...
	/// Each option holds for the DICT:CODE arguments after it.
	/// </summary>
	class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			ResolverAgent agent = new ResolverAgent();
			agent.ValidationAgents.Add(new TableAccessibleValidationAgent());

			bool creatable = false, optional = false, noCancel = false, noHelp = false;
			string[] tables = new string[0];
			string createCommand = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--creatable": creatable = true; break;
					case "--optional": optional = true; break;
					case "--nocancel": noCancel = true; break;
					case "--nohelp": noHelp = true; break;
					// Takes the next argument, so "--tables A,B" gives the base names A and B.
					case "--tables": tables = args[++i].Split(','); break;
					case "--create-command": createCommand = args[++i]; break;
					default:
						string[] parts = args[i].Split(':');
						// "GLS:1:Jan.gls" gives dictionary GLS, code 1 and file name Jan.gls; any
						// fourth part is ignored.
						TableSetResolver resolver = new TableSetResolver(parts[0], int.Parse(parts[1]), CurrentConnectionInfo.GetAccountingInfo());
						if (parts.Length > 2)
							resolver.FileName = parts[2];
						resolver.Creatable = creatable;
						resolver.Optional = optional;
						resolver.NoCancel = noCancel;
						resolver.NoHelp = noHelp;
						resolver.CreateCommand = createCommand;
						resolver.BaseTableNames.AddRange(tables);
						// resolver is declared inside the loop body, so each handler names its own
						// resolver's dictionary.
						resolver.FileCreated += delegate { Console.WriteLine("{0}: file created", resolver.Dictionary); };
						agent.Resolvers.Add(resolver);
						break;
				}
			}

			int exitCode = 0;
			try
			{
				agent.Activate(new WorkingSet());
			}
			catch (Exception x) when (x is ResolveException || x is ResolveCancelException)
			{
				Console.WriteLine(x.Message);
				exitCode = 1;
			}

			foreach (TableSetResolver r in agent.Resolvers)
				Console.WriteLine("{0}: {1} {2} {3}", r.Dictionary, r.Status, r.FileName,
					r.IsResolved ? string.Join(",", r.ResolvedTableNames) : "");
			return exitCode;
		}
	}
}
