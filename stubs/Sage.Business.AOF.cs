// Stand-in for the outside entity service (Sage.Business.AOF): runs a "service:command" as the
// method command of the loaded class that service names, with '_' read as '.'.
using System;
using System.Collections;
using System.Reflection;
using Sage.Data.AOF;

namespace Sage.Business.AOF
{
	public class EntityService
	{
		IConnectionInfo connectionInfo;

		public EntityService(IConnectionInfo connectionInfo)
		{
			this.connectionInfo = connectionInfo;
		}

		public void Execute(string command, Hashtable parameters)
		{
			string[] parts = command.Split(':');
			string typeName = parts[0].Replace('_', '.');
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					object service = Activator.CreateInstance(type, connectionInfo);
					type.InvokeMember(parts[1], BindingFlags.InvokeMethod, null, service, new object[] { parameters });
					return;
				}
			}
			throw new ArgumentException(string.Format("No service {0}.", parts[0]), "command");
		}
	}
}
