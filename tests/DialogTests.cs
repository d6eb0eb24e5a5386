/*
 * Xunit tests that drive the resolver's dialogs on the sample accounting database that
 * ResolverTest sets up. Each test builds a resolver for one dictionary and code and runs it while
 * WithDialogs answers each dialog or message box in the order the steps are given. It then checks
 * the resolved FileName, Status or database rows. When a message step is followed by a dialog
 * step, the test proves that the dialog stays open after the message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Interop.HoverTool;
using Sage.Presentation.CRE;
using Xunit;

namespace Tests
{
	public class DialogTests : ResolverTest
	{
		/// <summary>
		/// Enter arrives as a typed WM_CHAR, so the dialog accepts from the key as a user would,
		/// not from the OK button.
		/// </summary>
		static void Enter(Form dialog, string name)
		{
			TextBox box = Find<TextBox>(dialog, "textBox");
			box.Text = name;
			Type(box, "\r");
		}

		[Fact]
		public void SeveralClassesAskWhichOneAndADoubleClickPicks()
		{
			// Code 3 sets two class bits, so the dialog asks which class; the second entry,
			// Current, resolves to current.jct.
			TableSetResolver resolver = Resolver("JCT", 3);
			WithDialogs(() => Activate(resolver), dialog =>
			{
				ListBox list = Find<ListBox>(dialog, "listBox");
				Assert.Equal("Which JC Transaction data file?", Find<Label>(dialog, "label").Text);
				Assert.Equal(new object[] { "New", "Current" }, list.Items.Cast<object>());
				list.SelectedIndex = 1;
				DoubleClick(list);
			});
			Assert.Equal("current.jct", resolver.FileName);
		}

		[Fact]
		public void CancellingTheClassCancelsEvenAnOptionalResolver()
		{
			TableSetResolver resolver = Resolver("JCT", 0);
			resolver.Optional = true;
			// Code 0 means every class, so three are listed; Cancel still throws
			// ResolveCancelException although Optional is set.
			WithDialogs(() => Assert.Throws<ResolveCancelException>(() => Activate(resolver)), dialog =>
			{
				Assert.Equal(3, Find<ListBox>(dialog, "listBox").Items.Count);
				Click(dialog, "Cancel");
			});
			Assert.Equal(ResolveStatus.Cancelled, resolver.Status);
		}

		[Fact]
		public void NamedFilesAreListedAndTheBoxPicksOne()
		{
			TableSetResolver resolver = Resolver("GLS", 1);
			resolver.NoCancel = resolver.NoHelp = true;
			WithDialogs(() => Activate(resolver), dialog =>
			{
				ListView list = Find<ListView>(dialog, "listView");
				TextBox box = Find<TextBox>(dialog, "textBox");
				Assert.Equal(new[] { "Feb current", "Jan current" }, list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
				Assert.False(Find<Button>(dialog, "buttonCancel").Enabled);
				Assert.False(Find<Button>(dialog, "buttonHelp").Visible);
				// Selecting a row fills the box, typing a name selects its row whatever its case,
				// and an empty box disables OK.
				list.Items[1].Selected = true;
				Assert.Equal("Jan", box.Text);
				box.Text = "feb";
				Assert.True(list.Items[0].Selected);
				box.Text = "";
				Assert.False(Find<Button>(dialog, "buttonOK").Enabled);
				// "." is refused with a message, then "feb" resolves with the listed name's case,
				// Feb.gls.
				Enter(dialog, ".");
			}, message =>
			{
				Assert.Equal("You must type a filename.", MessageText(message));
				Click(message, "OK");
			}, dialog => Enter(dialog, "feb"));
			Assert.Equal("Feb.gls", resolver.FileName);
		}

		[Fact]
		public void TheLastChoiceIsRememberedForEachLabelAndCode()
		{
			WithDialogs(() => Resolver("GLS", 1).Resolve(), dialog => Enter(dialog, "Jan"));
			TableSetResolver other = Resolver("GLS", 2), again = Resolver("GLS", 1);
			other.Creatable = true;
			// The code-2 dialog ignores Jan, chosen under code 1, and keeps its own text Old; the
			// second code-1 dialog gives Jan.gls from OK alone.
			WithDialogs(() => { other.Resolve(); again.Resolve(); }, dialog =>
			{
				Assert.Equal("Old", Find<TextBox>(dialog, "textBox").Text);
				Click(dialog, "OK");
			}, dialog => Click(dialog, "OK"));
			Assert.Equal("Old.gls", other.FileName);
			Assert.Equal("Jan.gls", again.FileName);
		}

		[Fact]
		public void ABadCharacterIsSwallowedWhileATipShowsThenHides()
		{
			TableSetResolver resolver = Resolver("GLS", 1);
			WithDialogs(() => Activate(resolver), dialog =>
			{
				TextBox box = Find<TextBox>(dialog, "textBox");
				box.Text = "Ja";
				box.SelectionStart = 2;
				// The "*" is dropped but the "n" is kept; the loop then pumps events for up to
				// eight seconds so the tip can hide by itself.
				Type(box, "*n");
				Assert.Equal("Jan", box.Text);
				IToolTip2 tip = Application.OpenForms.OfType<IToolTip2>().Single(t => t.IsVisible() == 1);
				Stopwatch shown = Stopwatch.StartNew();
				while (tip.IsVisible() == 1 && shown.ElapsedMilliseconds < 8000)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				Assert.Equal(0, tip.IsVisible());
				Type(box, "\r");
			});
			Assert.Equal("Jan.gls", resolver.FileName);
		}

		[Fact]
		public void AnUnknownNameIsNotFoundAndOnlyTheDictionarysExtensionIsStripped()
		{
			TableSetResolver resolver = Resolver("GLS", 1);
			// Only the dictionary's own ending is stripped, whatever its case: Jan.txt becomes
			// Jan.txt.gls and is not found, while jan.GLS finds Jan.
			WithDialogs(() => Activate(resolver), dialog => Enter(dialog, "Jan.txt"), message =>
			{
				Assert.Equal("Jan.txt.gls" + Environment.NewLine + Environment.NewLine + "File not found.", MessageText(message));
				Click(message, "OK");
			}, dialog => Enter(dialog, "jan.GLS"));
			Assert.Equal("Jan.gls", resolver.FileName);
		}

		[Fact]
		public void AnUnknownNameIsCreatedOnYesAndKeptOnNo()
		{
			TableSetResolver resolver = Resolver("GLS", 1);
			resolver.Creatable = true;
			int created = 0;
			resolver.FileCreated += delegate { created++; };
			// No returns to the dialog; Yes creates the file once, adds a FILE_SCAN row with code
			// 1 and a table named Mar_GLS_TRANS.
			WithDialogs(() => Activate(resolver), dialog => Enter(dialog, "Mar"), message =>
			{
				Assert.EndsWith("File not found. Okay to create?", MessageText(message));
				Click(message, "No");
			}, dialog => Enter(dialog, "Mar"), message => Click(message, "Yes"));
			Assert.Equal(1, created);
			Assert.Equal("Mar.gls", resolver.FileName);
			Assert.Equal(new[] { "Mar_GLS_TRANS" }, resolver.ResolvedTableNames);
			Assert.Equal("Mar.gls 1", Sql("SELECT FULLNAME || ' ' || FILE_CODE FROM FILE_SCAN WHERE FILENAME = 'Mar'"));
		}

		[Fact]
		public void ACorruptListedNameWarnsAndKeepsTheDialog()
		{
			// With this row added, entering Bad warns and returns to the dialog, and no FILE_SCAN
			// row for Bad is made although the resolver is Creatable.
			Sql("INSERT INTO ZZ_FILE_SCAN_CORRUPT_DATA VALUES ('Bad.gls', 'Bad', 'GLS')");
			TableSetResolver resolver = Resolver("GLS", 1);
			resolver.Creatable = true;
			WithDialogs(() => Activate(resolver), dialog => Enter(dialog, "Bad"), message =>
			{
				Assert.StartsWith("GL Sample data file may be corrupt.", MessageText(message));
				Click(message, "OK");
			}, dialog => Enter(dialog, "Feb"));
			Assert.Equal("Feb.gls", resolver.FileName);
			Assert.Equal(0L, Sql("SELECT COUNT(*) FROM FILE_SCAN WHERE FILENAME = 'Bad'"));
		}

		[Fact]
		public void HelpShowsTheFormsPageAndF1AControlsPage()
		{
			string log = Path.GetTempFileName(), viewer = log + ".sh";
			// The script, set as the help viewer, appends its first argument to the log, one line
			// per help shown.
			File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" >> " + log + "\n");
			Process.Start("chmod", "+x " + viewer).WaitForExit();
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
			WithDialogs(() => Resolver("JCT", 3).Resolve(), dialog =>
			{
				Click(dialog, "Help");
				// Help leaves the dialog open, so the step closes it.
				dialog.DialogResult = DialogResult.Cancel;
			});
			WithDialogs(() => Resolver("GLS", 1).Resolve(), dialog =>
			{
				Click(dialog, "Help");
				Send(Find<TextBox>(dialog, "textBox"), 0x53, 0); // WM_HELP, as for F1
				Click(dialog, "Cancel");
			});
			string[] expected = { "CORE.CHM", "tsPath://Help/Core.chm::/FileName_box.htm", "tsPath://Help/Core.chm::/otherwin/9760_0.htm" };
			// The viewer runs as its own process, so the log is polled for up to five seconds and
			// compared sorted, since the order of its lines is not fixed.
			for (int i = 0; i < 50 && File.ReadAllLines(log).Length < expected.Length; i++)
				Thread.Sleep(100);
			Assert.Equal(expected, File.ReadAllLines(log).OrderBy(line => line, StringComparer.Ordinal));
		}
	}
}
