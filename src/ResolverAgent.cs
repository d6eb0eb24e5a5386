/*
 * Runs a list of table set resolvers in order and turns each failure into a typed exception.
 * ResolverAgent calls Resolve on each one. A resolved one is put into a shared working set under
 * ResolverKey, and the validation agents are activated with it. TableAccessibleValidationAgent
 * reads it back from there to open every resolved table. Optional resolvers that fail or are not
 * available are skipped, while a cancel always stops the run; the resolver-based exceptions keep
 * the resolver so a handler can inspect it.
 */
using System;
using Sage.Data.CRE;
using Sage.Diagnostics;
using Sage.AOF;
using Sage.Data.CRE.Transactional;

namespace Sage.Presentation.CRE
{
	/// <summary>
	/// Base for the failures that carry a resolver; its constructors are protected, so only the
	/// subclasses below can be created.
	/// </summary>
	public class ResolveException : ApplicationException
	{
		private TableSetResolver resolver;

    protected ResolveException(string message, TableSetResolver resolver)
      : base(message, resolver.ResolvedException)
    {
      this.resolver = resolver;
    }

    protected ResolveException(string message, Exception innerException, TableSetResolver resolver)
      : base(message, innerException)
    {
      this.resolver = resolver;
    }

    public TableSetResolver Resolver
    {
      get { return resolver; }
    }
  }

  public class ResolveErrorException : ResolveException
  {
    /// <summary>
    /// Prefers the message of ResolvedException's own inner exception, one level down, and falls
    /// back to ResolvedException's message when there is none.
    /// </summary>
    static string FormatMessage(TableSetResolver resolver)
    {
      return string.Format("An error occurred resolving file for {0}: {1}",
        resolver.Dictionary,
        ((resolver.ResolvedException.InnerException == null) ? resolver.ResolvedException.Message : resolver.ResolvedException.InnerException.Message));
    }

    public ResolveErrorException(TableSetResolver resolver)
      : base(FormatMessage(resolver), resolver)
    {
    }
  }

  public class TableSetNotAvailableException : ResolveException
  {
    static string FormatMessage(TableSetResolver resolver)
    {
      return string.Format("No files available for {0}.", resolver.Dictionary);
    }

    public TableSetNotAvailableException(TableSetResolver resolver)
      : base(FormatMessage(resolver), resolver)
    {
    }
  }

  public class ResolveGeneralException : ResolveException
  {
    public ResolveGeneralException(TableSetResolver resolver, string message)
      : base(message, resolver)
    {
    }
  }

  public class ResolveValidationException : ResolveException
  {
    public ResolveValidationException(string message, Exception innerException, TableSetResolver resolver)
      : base(message, innerException, resolver)
    {
    }
  }

  /// <summary>
  /// Not a ResolveException, so it carries no resolver, and a handler that catches ResolveException
  /// does not catch a cancel.
  /// </summary>
  public class ResolveCancelException : ApplicationException
  {
    public ResolveCancelException()
      : base("Resolve was cancelled.")
    {
    }
  }

	public class ResolverAgent : Sage.AOF.Agent
	{
    public const string ResolverKey = "Resolver";

    private CompositeAgent validationAgents;

    private ResolverCollection resolvers;

    public ResolverAgent() 
		{
      validationAgents = new CompositeAgent();
      resolvers = new ResolverCollection();
		}

    [System.ComponentModel.Browsable(false)]
    public CompositeAgent ValidationAgents
    {
      get { return validationAgents; }
    }

    /// <summary>
    /// Makes the designer serialize the resolvers inside the collection rather than assign a new
    /// collection object.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public ResolverCollection Resolvers
    {
      get { return resolvers; }
    }

    protected override void OnActivate()
    {
      // One working set is shared by every resolver; each resolved one overwrites ResolverKey, so
      // the validation agents see only the resolver just resolved.
      WorkingSet ws = new WorkingSet();

      // Resolvers run in collection order, and the first exception thrown stops the rest from
      // being resolved.
      foreach (TableSetResolver r in resolvers)
      { 
        r.Resolve();

        switch (r.Status)
        {
          case ResolveStatus.Resolved:
            ws.SetValue(ResolverKey, r);
            this.ValidationAgents.Activate(ws);
            break;
          case ResolveStatus.Error:
            // Error and NotAvailable throw only for resolvers that are not optional; an optional
            // one is skipped without validation.
            if (!r.Optional)
              throw new ResolveErrorException(r);
            break;
          case ResolveStatus.NotAvailable:
            if (!r.Optional)
              throw new TableSetNotAvailableException(r);
            break;
          case ResolveStatus.Cancelled:
            // Thrown even for an optional resolver.
            throw new ResolveCancelException();
          case ResolveStatus.BypassResolved:
            //nothing has to be done
            break;
        }
      }
    }
	}

  [Serializable()]
  public class ResolverCollection : System.Collections.CollectionBase
  {
    public ResolverCollection()
    { 
    }

    public TableSetResolver this[int index]
    {
      get { return (TableSetResolver)this.List[index]; }
      set { this.List[index] = value; }
    }

    public void Add(TableSetResolver resolver)
    { 
      this.List.Add(resolver);
    }

    public void Remove(TableSetResolver resolver)
    { 
      this.List.Remove(resolver);
    }
  }
  
  /// <summary>
  /// Opens the resolver's database and reads the first row of every resolved table to prove each
  /// can be opened.
  /// </summary>
  public class TableAccessibleValidationAgent : Agent
  {
    public TableAccessibleValidationAgent()
    {
    }

    protected override void OnActivate()
    {
      // The as cast yields null when the key is missing or holds another type, and the check runs
      // before anything uses the resolver.
      TableSetResolver resolver = this.workingSet.GetValue(ResolverAgent.ResolverKey) as TableSetResolver; 
      ArgumentValidator.ValidateNonNullReference(resolver, ResolverAgent.ResolverKey, "TableAccessibleValidationAgent");
      
      // Any failure, from parsing the connection string to reading a row, is rethrown as
      // ResolveValidationException with the original as inner exception and its message kept.
      try
      {
        tsDbConnectionString c = new tsDbConnectionString(resolver.ConnectionInfo.ConnectionString);
        using (IDataConnection conn = ConnectionFactory.CreateConnection(c.Provider))
        {
          conn.DatabaseQualifier = c.Database;
          conn.UserID = c.UserID;
          conn.Password = c.Password;
          conn.Open(); 
          // Opening a read-only cursor and fetching the first row is the test for each table; each
          // cursor is disposed before the next table is opened.
          foreach (string tableName in resolver.ResolvedTableNames)
          {
            using (IDataCursor cursor = conn.CreateCursor(tableName, CursorMode.ReadOnly, false))
              cursor.FetchFirst();
          }
        }
      }
      catch (Exception e)
      {
        throw new ResolveValidationException(e.Message, e, resolver);
      }
    }
  }
}
