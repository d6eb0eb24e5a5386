using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Sage.AOF;
using Sage.Data.CRE;
using Sage.Presentation.CRE;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test gets a new accounting database made from src/schema.sql and example/sample.sql,
	/// and joins resolvers and agents as the example does.
	/// </summary>
	public abstract class ResolverTest
	{
		protected readonly string database = Path.GetTempFileName();

		protected ResolverTest()
		{
			Environment.SetEnvironmentVariable("ACCOUNTING_CONNECTION", "Provider=SQLite;Database=" + database + ";UserID=;Password=");
			Sql(File.ReadAllText("schema.sql") + File.ReadAllText("sample.sql"));
		}

		protected object Sql(string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
			{
				connection.Open();
				return new SqliteCommand(sql, connection).ExecuteScalar();
			}
		}

		protected static TableSetResolver Resolver(string dictionary, int code)
		{
			TableSetResolver resolver = new TableSetResolver(dictionary, code, CurrentConnectionInfo.GetAccountingInfo());
			resolver.BaseTableNames.Add("TRANS");
			return resolver;
		}

		protected static ResolverAgent Agent(params TableSetResolver[] resolvers)
		{
			ResolverAgent agent = new ResolverAgent();
			agent.ValidationAgents.Add(new TableAccessibleValidationAgent());
			foreach (TableSetResolver resolver in resolvers)
				agent.Resolvers.Add(resolver);
			return agent;
		}

		protected static void Activate(params TableSetResolver[] resolvers)
		{
			Agent(resolvers).Activate(new WorkingSet());
		}

		/// <summary>
		/// Runs action while a timer answers each modal dialog it opens with the next step, as a
		/// user would; a dialog still open after its step gets the step after. Every step must run.
		/// </summary>
		protected static void WithDialogs(Action action, params Action<Form>[] steps)
		{
			int next = 0;
			ArrayList running = new ArrayList();
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form top = Application.OpenForms.Count == 0 ? null : Application.OpenForms[Application.OpenForms.Count - 1];
				if (top == null || !top.Modal || !top.Visible || top.DialogResult != DialogResult.None || running.Contains(top))
					return;
				running.Add(top);
				// Run outside Tick: Mono does not tick a timer again while its Tick runs, and a step
				// may open the next dialog.
				top.BeginInvoke((MethodInvoker) delegate
				{
					try
					{
						if (failure != null || next == steps.Length)
							throw failure ?? new InvalidOperationException("Unexpected dialog " + top.Text);
						steps[next++](top);
					}
					catch (Exception x)
					{
						failure = x;
						top.DialogResult = DialogResult.Cancel;
					}
					finally
					{
						running.Remove(top);
					}
				});
			};
			timer.Start();
			try
			{
				action();
			}
			catch (Exception) when (failure != null)
			{
			}
			finally
			{
				timer.Dispose();
			}
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
			Assert.Equal(steps.Length, next);
		}

		protected static T Find<T>(Form form, string name) where T : Control
		{
			return (T) form.Controls.Find(name, true)[0];
		}

		protected static void Click(Form form, string button)
		{
			foreach (Control control in form.Controls)
				if (control is Button && control.Text.Replace("&", "") == button)
				{
					((Button) control).PerformClick();
					return;
				}
			throw new InvalidOperationException("No button " + button);
		}

		/// <summary>
		/// Sends each character to the control as the window system does for a key typed.
		/// </summary>
		protected static void Type(Control control, string keys)
		{
			foreach (char key in keys)
				Send(control, 0x102, key); // WM_CHAR
		}

		protected static void Send(Control control, int msg, int wParam)
		{
			object[] message = { Message.Create(control.Handle, msg, new IntPtr(wParam), IntPtr.Zero) };
			control.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, message);
		}

		protected static void DoubleClick(Control control)
		{
			typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// The text of one of Mono's message boxes.
		/// </summary>
		protected static string MessageText(Form messageBox)
		{
			return (string) messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(messageBox);
		}
	}
}
