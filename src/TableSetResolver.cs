/*
 * Works out which data file (table set) a dictionary and file code refer to, prompting the user or
 * creating the file when needed. Resolve is the entry point: it skips all work when FileName is
 * already set, otherwise picks a class code through GetFileCode, then takes the only match, asks
 * through PromptName or creates through DoCreate. ValidateName and CorruptFileCheck run inside
 * those steps and stop a name from being accepted or created. Every outcome is recorded in a
 * shared status field, which the read-only properties check before handing out the resolved name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Sage.Business.AOF;
using Sage.Business.CRE;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.Diagnostics;

namespace Sage.Presentation.CRE
{
	/// <summary>
	/// Outcome of the last Resolve call; BypassResolved means FileName was already set, so no
	/// lookup ran.
	/// </summary>
	public enum ResolveStatus
	{
		Unresolved,
		Resolved,
		NotAvailable,
		Cancelled,
		Error,
		BypassResolved
	}

	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public class TableSetResolver : Component
	{
		/// <summary>
		/// Holds the parameters and the resolved name; constructors that take an info object store
		/// that same reference, so property setters change the caller's object.
		/// </summary>
		TableSetResolverInfo    _dataFileInfo;
		StringCollection        baseTableNames;
		IConnectionInfo         connectionInfo;

		ResolveStatus 		status;
		Exception 			resolvedException;

		public event EventHandler FileCreated;

		#region Constructors

		/// <summary>
		/// Uses the current accounting connection; the IConnectionInfo overloads use the one
		/// supplied instead.
		/// </summary>
		public TableSetResolver()
		{
			_dataFileInfo = new TableSetResolverInfo();
			status			= ResolveStatus.Unresolved;
			baseTableNames	= new StringCollection();
			connectionInfo = CurrentConnectionInfo.GetAccountingInfo();
		}

		public TableSetResolver(IConnectionInfo connectionInfo)
		{
			_dataFileInfo = new TableSetResolverInfo();
			this.connectionInfo = connectionInfo;
			status			= ResolveStatus.Unresolved;
			baseTableNames	= new StringCollection();
		}

		public TableSetResolver(string dictionary, int code,  IConnectionInfo connectionInfo)
		{
			_dataFileInfo = new TableSetResolverInfo();
			this.connectionInfo = connectionInfo;
			status			= ResolveStatus.Unresolved;
			baseTableNames	= new StringCollection();

			_dataFileInfo.Dictionary = dictionary;
			_dataFileInfo.Code			= code;
		}

		public TableSetResolver(TableSetResolverInfo dataFileInfo)
		{
			_dataFileInfo = dataFileInfo;
			status			= ResolveStatus.Unresolved;
			baseTableNames	= new StringCollection();
			connectionInfo = CurrentConnectionInfo.GetAccountingInfo();
		}

		public TableSetResolver(TableSetResolverInfo dataFileInfo, IConnectionInfo connectionInfo)
		{
			_dataFileInfo = dataFileInfo;
			this.connectionInfo = connectionInfo;
			status			= ResolveStatus.Unresolved;
			baseTableNames	= new StringCollection();
		}

		#endregion

		#region Properties - primary parameters

		public string FileName
		{
			get { return _dataFileInfo.FileName; }
			set { _dataFileInfo.FileName = value; }
		}

		public string Dictionary
		{
			get { return _dataFileInfo.Dictionary; }
			set { _dataFileInfo.Dictionary = value; }
		}

		public int Code
		{
			get { return _dataFileInfo.Code; }
			set { _dataFileInfo.Code = value; }
		}

		[DefaultValue(false)]
		public bool Creatable
		{
			get { return _dataFileInfo.Creatable; }
			set { _dataFileInfo.Creatable = value; }
		}

		[DefaultValue(false)]
		public bool NoCancel
		{
			get { return _dataFileInfo.NoCancel; }
			set { _dataFileInfo.NoCancel = value; }
		}

		[DefaultValue(false)]
		public bool NoHelp
		{
			get { return _dataFileInfo.NoHelp; }
			set { _dataFileInfo.NoHelp = value; }
		}

		[DefaultValue(false)]
		public bool Optional
		{
			get { return _dataFileInfo.Optional; }
			set { _dataFileInfo.Optional = value; }
		}

		[Browsable(false)]
		public StringCollection BaseTableNames
		{
			get { return baseTableNames; }
		}

		[DefaultValue(null)]
		public string CreateCommand 
		{
			get { return _dataFileInfo.CreateCommand; }
			set { _dataFileInfo.CreateCommand = value; }
		}

		[DefaultValue(null)]
		public string CreateCommandNameParameter 
		{
			get { return _dataFileInfo.CreateCommandNameParameter; }
			set { _dataFileInfo.CreateCommandNameParameter = value; }
		}
		#endregion
		
		#region Properties - secondary parameters

		[Browsable(false)]
		public IConnectionInfo ConnectionInfo
		{
			get { return connectionInfo; }
			set { connectionInfo = value; }
		}
		#endregion Properties - secondary parameters

		#region Properties - Read-only

		[Browsable(false)]
		public bool IsResolved
		{
			// Only true for Resolved, so a BypassResolved resolver reports false here.
			get { return (status == ResolveStatus.Resolved); }
		}

		[Browsable(false)]
		public ResolveStatus Status
		{
			get { return status; }
		}

		[Browsable(false)]
		public Exception ResolvedException
		{
			get { return resolvedException; }
		}

		[Browsable(false)]
		public TableSetName ResolvedName
		{
			get 
			{
				// Also throws after BypassResolved, because Resolve returns before setting the
				// resolved name in that case.
				if (status != ResolveStatus.Resolved)
					throw new NullReferenceException("TableSet is not resolved.", resolvedException);

				return _dataFileInfo.ResolvedName; 
			}
		}

		[Browsable(false)]
		public string[] ResolvedTableNames
		{
			get 
			{
				if (status != ResolveStatus.Resolved)
					throw new NullReferenceException("TableSet is not resolved.", resolvedException);

				// Maps each base table name through the resolved name, in the same order; no base
				// names gives an empty array.
				string[] result = new string[baseTableNames.Count];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = _dataFileInfo.ResolvedName.TableName(baseTableNames[i]);
				}
				return result; 
			}
		}
		#endregion 

		#region Private Methods

		/// <summary>
		/// Handles the name dialog's validation event; setting e.Cancel rejects the chosen name. An
		/// existing name passes at once, a corrupt-flagged name is warned about and rejected, and a
		/// missing name is offered for creation only when Creatable.
		/// </summary>
		private void ValidateName(object sender, CancelEventArgs e)
		{
			TableSetAskName askName = sender as TableSetAskName;

			TableSetName tableSetName = askName.ClassNames.FindName(askName.SelectedName);
			if (tableSetName != null)
				return;		// all good

			if (askName != null)
			{
				if (Creatable)
				{
					bool fCreateFile = true;

					try
					{
						// Throws ResolveGeneralException when the name is listed as corrupt, which
						// blocks creation below.
						CorruptFileCheck(askName.SelectedName, askName.ClassNames.Description);
					}
					catch (ResolveGeneralException x)
					{
						fCreateFile = false;

						e.Cancel = true;
						MessageBox.Show(askName, x.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					if (fCreateFile)
					{
						string msg = string.Format("{0}{1}File not found. Okay to create?", 
							askName.SelectedNameWithExtension,
							Environment.NewLine + Environment.NewLine);
						if (DialogResult.Yes == MessageBox.Show(askName, msg, string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						{
							// create a new entry in the file_scan table and create the data file
							DoCreate(askName.ClassNames, askName.SelectedName);
						}
						else
						{
							e.Cancel = true;
						}
					}
				}
				else
				{
					string msg = string.Format("{0}{1}File not found.", 
						askName.SelectedNameWithExtension,
						Environment.NewLine + Environment.NewLine);

					MessageBox.Show(askName, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Shows the selection dialog and turns its result into Resolved or Cancelled; Resolve
		/// reads status afterwards to decide whether to keep the returned name.
		/// </summary>
		private TableSetName PromptName(TableSetClassNames classNames, TableSetName[] names)
		{
			TableSetAskName askName = new TableSetAskName();
			askName.ClassNames = classNames;
			askName.Names = names;

            askName.NoCancel = _dataFileInfo.NoCancel;
            askName.NoHelp = _dataFileInfo.NoHelp;

			askName.ValidateSelectedName +=
				new CancelEventHandler(ValidateName);

			askName.Ready(_dataFileInfo.Code);
		
			DialogResult result = askName.ShowDialog();
			askName.Dispose();

            if (result == DialogResult.OK)
            {
                status = ResolveStatus.Resolved;
            }
            else
            {
                status = ResolveStatus.Cancelled;
            }

			return askName.SelectedTableSetName;
		}

		/// <summary>
		/// Adds the dictionary as a lower-case extension only when none is present, e.g. name
		/// "acct" with dictionary "CL" becomes "acct.cl".
		/// </summary>
		private void VerifyExtension(ref string name)
		{
            if (!System.IO.Path.HasExtension(name))
				name = Path.ChangeExtension(name, _dataFileInfo.Dictionary.ToLower());
		}

		/// <summary>
		/// Creates the data file through the entity service, then raises FileCreated and refreshes
		/// classNames so later FindName calls see the new entry.
		/// </summary>
		private void DoCreate(TableSetClassNames classNames, string name)
		{
			//call the business layer to create a database file
			//pass the required information including the connectionInfo

			ArgumentValidator.ValidateNonNullReference(name, "name", "TableSetResolver");

			Hashtable createParms = new Hashtable();

			// The name, dictionary and code parameters are filled only when the resolve is not
			// cancelled; code must be at least 1.
			if (status != ResolveStatus.Cancelled)
			{
				VerifyExtension(ref name);
				createParms["@name"] = name;
				createParms["@dictionary"] = classNames.Dictionary;

				//Validate the file_code against what Globals permits
				ArgumentValidator.ValidateMinIntegerValue(_dataFileInfo.Code, "code", "TableSetResolver", 1);
				
				createParms["@fileCode"] = _dataFileInfo.Code;
			}

			string cmd = _dataFileInfo.CreateCommand;
			// A null or empty CreateCommand falls back to the
			// "Sage_Business_CRE_Entity_Commands:CreateFile" command.
			if (cmd == null || cmd == string.Empty)
			{
				// use the entity service if no create command is available
				const string service = "Sage_Business_CRE_Entity_Commands";
				const string command = "CreateFile";
				cmd = string.Format("{0}:{1}", service, command);
			}

			EntityService dataService = new EntityService(connectionInfo);

			dataService.Execute(cmd, createParms);

			if (FileCreated != null)
				FileCreated(this, EventArgs.Empty);

			classNames.Refresh();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Exceptions are not rethrown; they end up in ResolvedException with status Cancelled or
		/// Error, so callers must check Status afterwards.
		/// </summary>
		public void Resolve()
		{
			// if the file name is already set, we must be ready to go
			if (_dataFileInfo.FileName.Length > 0)
			{
				status = ResolveStatus.BypassResolved;
				return;
			}

			// otherwise, start from ground zero
			status = ResolveStatus.Unresolved;
			_dataFileInfo.ResolvedName = null;
			resolvedException = null;

			try
			{
				TableSetClassNames classNames = new TableSetClassNames(_dataFileInfo.Dictionary);

				_dataFileInfo.Code = GetFileCode(_dataFileInfo.Code, classNames);

				TableSetName[] names = classNames.SelectNames(_dataFileInfo.Code);
				// Without Creatable, an empty name list cannot be resolved.
				if (names.Length == 0 && !this.Creatable)
				{
					status = ResolveStatus.NotAvailable;
				}
                else if (!classNames.AskName)
				{
					// no need to ask for the name, take what we've got
					string fileName = classNames.CodeNames(_dataFileInfo.Code)[0];

					// When the class does not ask for a name, the first name registered for the
					// code is used directly.
					_dataFileInfo.ResolvedName = classNames.FindName(fileName);
					if (_dataFileInfo.Resolved)
					{
						status = ResolveStatus.Resolved;
					}
					else
					{
						// A corrupt-flagged file throws here and ends as status Error instead of
						// being created.
						CorruptFileCheck(fileName, classNames.Description);

						if (this.Creatable)
						{
							DoCreate(classNames, fileName);
							_dataFileInfo.ResolvedName = classNames.FindName(fileName);
							status = ResolveStatus.Resolved;
						}
						else
							status = ResolveStatus.NotAvailable;
					}
				}
				else if (names.Length == 1 && !this.Creatable)
				{
					// if there is but one, use it
					_dataFileInfo.ResolvedName = names[0];
					status = ResolveStatus.Resolved;
				}
				else
				{
					// Prompt the user to create/select an variation of the file.
                    TableSetName promptedName = PromptName(classNames, names);

                    if (status != ResolveStatus.Cancelled)
                    {
                        _dataFileInfo.ResolvedName = promptedName;
                    }
                }
            }
			catch (ResolveCancelException x)
			{
				status = ResolveStatus.Cancelled;
				resolvedException = x;
			}
			catch (Exception x)
			{
				status = ResolveStatus.Error;
				resolvedException = x;
			}

			// Storing the full name makes a later Resolve call take the BypassResolved path.
			if (status == ResolveStatus.Resolved && _dataFileInfo.ResolvedName != null)
				_dataFileInfo.FileName = _dataFileInfo.ResolvedName.FullName;
		}

		/// <summary>
		/// Returns the stored code when it maps to one class; otherwise the user picks a class and
		/// its code is returned.
		/// </summary>
		private int GetFileCode(int code_in, TableSetClassNames classNames)
		{
			// ensure the classNames are current
			classNames.CodeNames(code_in);

			if (NumDerivedCodes(code_in, classNames) == 1)
				return _dataFileInfo.Code;

			// otherwise, prompt for the code
			using (FileSelectionForm fileSelection = new FileSelectionForm(classNames, code_in))
			{
				if (DialogResult.OK == fileSelection.ShowDialog())
				{
					string name = fileSelection.SelectedName;
					return classNames.Code(name);
				}
				else
				{
					throw new ResolveCancelException();
				}
			}
		}

		/// <summary>
		/// Treats a non-zero code as a bit mask over class indexes, e.g. code 5 (binary 101) with
		/// three classes counts 2 and so prompts, while code 4 counts 1. Code 0 counts every class.
		/// A mask with no bits inside the class range, such as 8 with three classes, throws
		/// "Illegal file code".
		/// </summary>
		private int NumDerivedCodes(int code_in, TableSetClassNames classNames)
		{
			int numCodes = 0;

			if (code_in == 0)
				numCodes = classNames.Length;
			else
			{
				// which defaults are derived from this char
				for (short i = 0; i < classNames.Length; i++)
				{
					if ((code_in & (1 << i)) != 0)
						numCodes++;
				}

				if (numCodes == 0)
					throw new ResolveGeneralException(this, "Illegal file code");
			}

			return numCodes;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. a'b becomes
		/// a''b.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Throws ResolveGeneralException with a File Doctor message when the file and dictionary
		/// appear in the corrupt-data scan table; otherwise returns quietly.
		/// </summary>
		private void CorruptFileCheck (String fileName, String fileDescription)
		{
			const string qfmtCorrupt = "{0} {1} {2} may be corrupt.{3}{3}Use File Doctor.{3}{3}{4}";

			DataTable corrupt = null;
			DataRow row;

			// A failed query is ignored and counts the same as finding no corrupt entry.
			try
			{
				DataAccessor accessor = new DataAccessor(connectionInfo, DataAccessor.RawCommandsGroup);
				corrupt = accessor.GetDataTable(String.Format("SELECT FULLNAME, FILENAME, EXTENSION FROM ZZ_FILE_SCAN_CORRUPT_DATA  WHERE FILENAME='{0}' AND EXTENSION='{1}'", EscapeSqlLiteral(fileName), EscapeSqlLiteral(_dataFileInfo.Dictionary)));
			}
			catch (Exception)
			{
			}

			if (corrupt == null || corrupt.Rows.Count == 0)
			{
				return;
			}

			row = corrupt.Rows[0];
			// Takes the first two characters of the stored extension in upper case, e.g. "abc"
			// gives "AB", as the message prefix.
			string dictionaryPrefix = ((string) row["EXTENSION"]).Substring(0, 2).ToUpper();
			string fullName = (string) row["FULLNAME"];

			String msg = String.Format(qfmtCorrupt,
				dictionaryPrefix,
				fileDescription,
				"data file",
				Environment.NewLine,
				fullName );
			throw new ResolveGeneralException(this, msg);
		}
		#endregion
	}

}
