using Sage.Business.CRE;

namespace Sage.Presentation.CRE
{
	/// <summary>
	/// The settings a TableSetResolver works with and the table set it resolved.
	/// </summary>
	public class TableSetResolverInfo
	{
		public string FileName = string.Empty;
		public string Dictionary;
		public int Code;
		public bool Creatable;
		public bool NoCancel;
		public bool NoHelp;
		public bool Optional;
		public string CreateCommand;
		public string CreateCommandNameParameter;
		public TableSetName ResolvedName;

		public bool Resolved
		{
			get { return ResolvedName != null; }
		}
	}
}
