// Stand-in for the outside agent framework (Sage.AOF): agents run against a working set of values.
using System.Collections;
using System.ComponentModel;

namespace Sage.AOF
{
	public abstract class Agent : Component
	{
		protected WorkingSet workingSet;

		public void Activate(WorkingSet workingSet)
		{
			this.workingSet = workingSet;
			OnActivate();
		}

		protected abstract void OnActivate();
	}

	/// <summary>
	/// Activates its agents in the order they were added, each with the working set it was given.
	/// </summary>
	public class CompositeAgent : Agent
	{
		ArrayList agents = new ArrayList();

		public void Add(Agent agent)
		{
			agents.Add(agent);
		}

		protected override void OnActivate()
		{
			foreach (Agent agent in agents)
				agent.Activate(workingSet);
		}
	}

	public class WorkingSet
	{
		Hashtable values = new Hashtable();

		public void SetValue(string key, object value)
		{
			values[key] = value;
		}

		/// <summary>
		/// null when nothing is kept under the key.
		/// </summary>
		public object GetValue(string key)
		{
			return values[key];
		}
	}
}
