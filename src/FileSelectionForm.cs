/*
 * Shows a fixed-size dialog listing the names that the class names object returns for one code,
 * and lets the user pick one with OK or by double-clicking a row. The constructor only stores the
 * class names and the code and creates the help provider. The Load handler then builds the
 * caption, the question and the list from them, so both must be ready before the form is shown.
 * Once the dialog closes with OK, the caller reads SelectedName.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sage.Business.CRE;

namespace Sage.Presentation.CRE
{
	/// <summary>
	/// Summary description for FileSelectionForm.
	/// </summary>
	public class FileSelectionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label;
		private TableSetClassNames _classNames;
		private System.Windows.Forms.ListBox listBox;
		private int _code;

		public FileSelectionForm(
			TableSetClassNames classNames,
			int code )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// wrap call to UI initailizer in a try block so application doesn't crash
			try
			{
				_classNames = classNames;
				_code = code;

				// set up help provider
				_Helper = new Sage.UI.Help.HelpProvider();
				_Helper.FormHelpFile =  HELP_FILE;
				_Helper.Parent = this;
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message);
			}
		}

		/// <summary>
		/// Reads the highlighted row's text; Load selects row 0, so after Load there is a selection
		/// as long as CodeNames returned a name.
		/// </summary>
		public string SelectedName 
		{
			get
			{
				return listBox.Items[listBox.SelectedIndex] as string;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private static readonly string HELP_FILE = "CORE.CHM";
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.listBox = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(8, 8);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(240, 32);
			this.label.TabIndex = 0;
			this.label.Text = "Which JC Transaction file?";
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listBox
			// 
			this.listBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listBox.Items.AddRange(new object[] {
														 "new",
														 "current",
														 "history"});
			this.listBox.Location = new System.Drawing.Point(8, 40);
			this.listBox.Name = "listBox";
			this.listBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.listBox.Size = new System.Drawing.Size(160, 43);
			this.listBox.TabIndex = 1;
			this.listBox.Tag = "1";
			this.listBox.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(8, 120);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Tag = "10003";
			this.btnOK.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(88, 120);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Tag = "10001";
			this.btnCancel.Text = "Cancel";
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(168, 120);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 4;
			this.btnHelp.Tag = "10002";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// FileSelectionForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(256, 158);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.listBox);
			this.Controls.Add(this.label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileSelectionForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Tag = "9760";
			this.Text = "FileSelectionForm";
			this.Load += new System.EventHandler(this.FileSelectionForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FileSelectionForm_Load(object sender, System.EventArgs e)
		{
			InitializeHelp();

			string description = string.Format( "{0} {1}", _classNames.Description, "data file" );

			Text = FormattingService.ModifyString(
				description + " Selection",
				"I" );
			// Substring(0, 2) needs a Dictionary of at least two characters, otherwise it throws.
			label.Text = string.Format( 
				"Which {0} {1}?",
				_classNames.Dictionary.Substring( 0, 2 ),
				description );

			// Removes the three placeholder rows added by the designer before the real names go
			// in.
			listBox.Items.Clear();

			string [] names = _classNames.CodeNames( _code );
			foreach( string name in names )
			{
				listBox.Items.Add( FormattingService.ModifyString( name, "I" ) );
			}
			// Assumes CodeNames returned at least one name; the first is highlighted so OK always
			// has a row to return.
			listBox.SelectedIndex = 0;

			// arrange form according to number of allowed selections
			int itemCount = ( listBox.Items.Count > 5 ? 5 : listBox.Items.Count );
			// Each row is 13 pixels plus 4 for the border, capped at five rows: 3 names give 4 +
			// 39 = 43, and 8 names give 4 + 65 = 69.
			Size size = listBox.Size;
			size.Height = 4 + ( itemCount * 13 );
			listBox.Size = size;
		}

		private void InitializeHelp()
		{
			_Helper.SetHelpFile( listBox, null );
			_Helper.SetHelpPage( listBox, "//TODO:" );

			_Helper.SetHelpFile( btnOK, null );
			_Helper.SetHelpPage( btnOK, "//TODO:" );

			_Helper.SetHelpFile( btnCancel, null );
			_Helper.SetHelpPage( btnCancel, "//TODO:" );

			_Helper.SetHelpFile( btnHelp, null );
			_Helper.SetHelpPage( btnHelp, "//TODO:" );
		}

		/// <summary>
		/// Acts like OK: sets the same result the OK button carries, then closes.
		/// </summary>
		private void listBox_DoubleClick(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private Sage.UI.Help.HelpProvider _Helper;

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			_Helper.ShowFormHelp();
		}
	}
}
