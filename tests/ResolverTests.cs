/*
 * Tests how TableSetResolver and ResolverAgent pick, create and check files, using helpers
 * inherited from ResolverTest. RecordingCommands and RecordingAgent let tests see what happens
 * inside an activation. RecordingCommands keeps the parameters it got in a static field, and
 * RecordingAgent lists each resolver it is handed during validation. Because Received is static,
 * it keeps its value from one test to the next.
 */
using System;
using System.Collections;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Presentation.CRE;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The create command CreateCommand names in CreateCommandRunsInPlaceOfTheDefault.
	/// </summary>
	public class RecordingCommands : Sage.Business.CRE.Entity.Commands
	{
		/// <summary>
		/// Static so a test can read what the resolver passed to a command instance it never sees;
		/// each Create call replaces the previous value.
		/// </summary>
		public static Hashtable Received;

		public RecordingCommands(IConnectionInfo connectionInfo) : base(connectionInfo)
		{
		}

		public void Create(Hashtable parameters)
		{
			// Stored before CreateFile runs, so the parameters are kept even if creating the file
			// fails.
			Received = parameters;
			CreateFile(parameters);
		}
	}

	class RecordingAgent : Agent
	{
		public ArrayList Seen = new ArrayList();

		protected override void OnActivate()
		{
			// Each validation activation adds the resolver stored under ResolverKey in the working
			// set, so Seen keeps the order in which the agent validated resolvers.
			Seen.Add(workingSet.GetValue(ResolverAgent.ResolverKey));
		}
	}

	public class ResolverTests : ResolverTest
	{
		[Fact]
		public void AutoResolveTakesTheClassFile()
		{
			TableSetResolver resolver = Resolver("JCT", 1);
			WithDialogs(() => Activate(resolver));
			Assert.Equal(ResolveStatus.Resolved, resolver.Status);
			Assert.Equal("new.jct", resolver.FileName);
			Assert.Equal(new[] { "new_JCT_TRANS" }, resolver.ResolvedTableNames);
		}

		[Fact]
		public void TheOneFileOfTheClassIsTakenWithoutAsking()
		{
			TableSetResolver resolver = Resolver("GLS", 2);
			WithDialogs(() => Activate(resolver));
			Assert.Equal("Old.gls", resolver.FileName);
		}

		[Theory]
		[InlineData(4, typeof(TableSetNotAvailableException), ResolveStatus.NotAvailable, "No files available for JCT.")]
		[InlineData(8, typeof(ResolveErrorException), ResolveStatus.Error, "An error occurred resolving file for JCT: Illegal file code")]
		public void AFailedResolverStopsTheAgentUnlessOptional(int code, Type exception, ResolveStatus status, string message)
		{
			// The later resolver shows whether the agent goes on after the failing one: it stays
			// Unresolved when the failure stops activation.
			TableSetResolver failing = Resolver("JCT", code), later = Resolver("JCT", 1);
			Assert.Equal(message, Assert.Throws(exception, () => Activate(failing, later)).Message);
			Assert.Equal(status, failing.Status);
			Assert.Equal(ResolveStatus.Unresolved, later.Status);

			// When Optional is set, the same failure still sets the status but no longer stops the
			// agent, so the later resolver gets Resolved.
			failing.Optional = true;
			Activate(failing, later);
			Assert.Equal(status, failing.Status);
			Assert.Equal(ResolveStatus.Resolved, later.Status);
		}

		[Fact]
		public void AMissingClassFileIsCreatedWhenCreatable()
		{
			TableSetResolver resolver = Resolver("JCT", 4);
			resolver.Creatable = true;
			int created = 0;
			resolver.FileCreated += delegate { created++; };
			Activate(resolver);
			Assert.Equal(1, created);
			Assert.Equal("history.jct", resolver.FileName);
			// Joining the two columns checks both the full name and the file code 4 passed to
			// Resolver in one value.
			Assert.Equal("history.jct 4", Sql("SELECT FULLNAME || ' ' || FILE_CODE FROM FILE_SCAN WHERE FILENAME = 'history' AND EXTENSION = 'JCT'"));
			Assert.Equal(0L, Sql("SELECT COUNT(*) FROM history_JCT_TRANS"));
		}

		[Fact]
		public void ACorruptListedFileIsAnErrorAndNotCreated()
		{
			// This row marks history.jct as corrupt, so the creatable resolver reports an error,
			// and the FILE_SCAN count below shows nothing was created.
			Sql("INSERT INTO ZZ_FILE_SCAN_CORRUPT_DATA VALUES ('history.jct', 'history', 'JCT')");
			TableSetResolver resolver = Resolver("JCT", 4);
			resolver.Creatable = true;
			ResolveErrorException x = Assert.Throws<ResolveErrorException>(() => Activate(resolver));
			Assert.Equal(ResolveStatus.Error, resolver.Status);
			Assert.Contains("JC Transaction data file may be corrupt." + Environment.NewLine + Environment.NewLine + "Use File Doctor.", x.Message);
			Assert.Equal(0L, Sql("SELECT COUNT(*) FROM FILE_SCAN WHERE FILENAME = 'history'"));
		}

		[Fact]
		public void CreateCommandRunsInPlaceOfTheDefault()
		{
			TableSetResolver resolver = Resolver("JCT", 4);
			resolver.Creatable = true;
			// Names RecordingCommands.Create in place of the default creation, so the asserts can
			// read the parameters it recorded.
			resolver.CreateCommand = "Tests_RecordingCommands:Create";
			Activate(resolver);
			Assert.Equal("history.jct", RecordingCommands.Received["@name"]);
			Assert.Equal("JCT", RecordingCommands.Received["@dictionary"]);
			Assert.Equal(4, RecordingCommands.Received["@fileCode"]);
			Assert.Equal("history.jct", resolver.FileName);
		}

		[Fact]
		public void TheAgentValidatesEachResolvedResolverInOrderAndBypassesAPresetFile()
		{
			TableSetResolver first = Resolver("JCT", 1), preset = Resolver("JCT", 2), last = Resolver("GLS", 2);
			// Because FileName is already set, the agent skips resolving this one: it ends as
			// BypassResolved and is never passed to the validation agent.
			preset.FileName = "current.jct";
			ResolverAgent agent = Agent(first, preset, last);
			RecordingAgent recorder = new RecordingAgent();
			agent.ValidationAgents.Add(recorder);
			agent.Activate(new WorkingSet());
			Assert.Equal(new object[] { first, last }, recorder.Seen.ToArray());
			Assert.Equal(ResolveStatus.BypassResolved, preset.Status);
		}

		[Fact]
		public void ATableThatCannotBeOpenedFailsValidation()
		{
			TableSetResolver resolver = Resolver("JCT", 1);
			// No table named NOPE exists, so opening new_JCT_NOPE fails and the exception names
			// both the table and the resolver.
			resolver.BaseTableNames.Add("NOPE");
			ResolveValidationException x = Assert.Throws<ResolveValidationException>(() => Activate(resolver));
			Assert.Contains("new_JCT_NOPE", x.Message);
			Assert.Same(resolver, x.Resolver);
		}
	}
}
