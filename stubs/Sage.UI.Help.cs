// Stand-in for the outside help provider (Sage.UI.Help): hands on to
// System.Windows.Forms.Help.ShowHelp, which Mono runs with the viewer MONO_HELP_VIEWER names.
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sage.UI.Help
{
	public class HelpProvider : Component
	{
		Hashtable files = new Hashtable();
		Hashtable pages = new Hashtable();

		public HelpProvider()
		{
		}

		public HelpProvider(IContainer container)
		{
			container.Add(this);
		}

		public string FormHelpFile { get; set; }
		public string FormHelpTopicPage { get; set; }
		public Control Parent { get; set; }

		public void SetHelpFile(Control control, string file)
		{
			files[control] = file;
		}

		/// <summary>
		/// A control with a page shows it on F1 or the "?" button, from its own help file or else
		/// the form's.
		/// </summary>
		public void SetHelpPage(Control control, string page)
		{
			if (page != null && !pages.Contains(control))
				control.HelpRequested += new HelpEventHandler(ShowControlHelp);
			pages[control] = page;
		}

		public void ShowFormHelp()
		{
			System.Windows.Forms.Help.ShowHelp(Parent, FormHelpFile, FormHelpTopicPage);
		}

		void ShowControlHelp(object sender, HelpEventArgs e)
		{
			Control control = (Control) sender;
			string page = pages[control] as string;
			if (page == null)
				return;
			System.Windows.Forms.Help.ShowHelp(control, (files[control] as string) ?? FormHelpFile, page);
			e.Handled = true;
		}
	}
}
