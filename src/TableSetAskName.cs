/*
 * Dialog that lists table set names in a two-column list and lets the user pick one or type a
 * name, with the list and the text box kept in step. Ready can only match a remembered name
 * against rows already added through Names. The memory key is built from the label text set
 * through ClassNames plus the code given to Ready, and the memory is a static table shared by
 * every instance. OK, Enter and a double-click all go through ValidateSelectedFileName, which lets
 * ValidateSelectedName subscribers veto the choice before it is looked up and the dialog closes.
 * Characters not allowed in file names are blocked as they are typed and explained in a balloon
 * tip that a timer hides.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Sage.Business.CRE;
using System.Runtime.InteropServices;

namespace Sage.Presentation.CRE
{
	/// <summary>
	/// A form for allowing selection of a file (right now by name, later could be in this form
	/// for opening, saving, creating, duplicating...)
  /// </summary>
	internal class TableSetAskName : System.Windows.Forms.Form
	{
    /// <summary>
    /// Struct used just for layout
    /// </summary>
    protected struct POINT
    {
      /// <summary>
      /// Laid out as two ints to match the point structure WindowFromPoint takes by value.
      /// </summary>
      public int x;
      public int y;
    }
    /// <summary>
    /// System function used for determining what window is at the point x,y
    /// </summary>
    /// <param name="Point"></param>
    /// <returns></returns>
    [DllImport("user32.dll")]
    protected static extern IntPtr WindowFromPoint(POINT Point);

    /// <summary>
    /// Maps label text plus code to the last chosen TableSetName; being static, it lasts across
    /// dialogs for the life of the process.
    /// </summary>
    private static Hashtable _lastSelected = new Hashtable();
    Interop.HoverTool.IToolTip2 toolTip = new Interop.HoverTool.ToolTipClass();
    /// <summary>
    /// Drives hiding of the balloon tip; it is not in components, so Dispose disposes it
    /// explicitly.
    /// </summary>
    Timer _decayTimer = new Timer();

    private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader headerName;
		private System.Windows.Forms.ColumnHeader headerType;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Label label;
    private System.Windows.Forms.TextBox textBox;

    private System.ComponentModel.IContainer components;

    int _code;
    TableSetClassNames classNames;
    TableSetName selectedName;
    private System.Windows.Forms.Label label1;
    private TableSetName[] names;
    private Sage.UI.Help.HelpProvider helpProvider1;

    /// <summary>
    /// the new subscription for the event that the ok button's been hit
    /// </summary>
    public event System.ComponentModel.CancelEventHandler ValidateSelectedName;

    public TableSetAskName()
    {
      // These calls are needed for Windows Forms designer support.
      // Do not remove.
      //
      InitializeComponent();
      _decayTimer.Tick +=new EventHandler(_decayTimer_Tick);
      // Must follow InitializeComponent, which sets both properties to null.
      helpProvider1.FormHelpFile = "tsPath://Help/Core.chm";
      helpProvider1.FormHelpTopicPage = "otherwin/9760_0.htm";
    }

    private void SetDescription(string description)
    { 
			string desc = string.Format( "{0} {1}", description, "data file" );
      this.Text= FormattingService.ModifyString(
				desc + " Selection",
				"I" );
			label.Text = string.Format( 
				"Which {0}?",
				desc );
    }

    /// <summary>
    /// Property for the tableset classnames
    /// </summary>
    public TableSetClassNames ClassNames
    {
      get
      {
        return classNames;
      }
      set
      {
        classNames= value; //assign the class names
        // Example: Dictionary "abc" and Description "Batch" give "AB Batch", so the label becomes
        // "Which AB Batch data file?"; Substring needs at least two characters.
        SetDescription (string.Format( "{0} {1}", classNames.Dictionary.Substring( 0, 2 ).ToUpper(), this.classNames.Description)); //set the description up

      }
    }

    public TableSetName[] Names
    {
      get 
      {
        return this.names;
      }
      set
      {
        this.names = value; //assign name array

        // Each row shows the name and its class name and keeps the TableSetName in Tag, which
        // SetSelected and the selection handler read back.
        listView.Items.Clear();
        foreach (TableSetName name in names)
        {
          string [] itemText = new string[] {name.Name, name.ClassName.Name};
          ListViewItem item = new ListViewItem(itemText);
          item.Tag = name;
          this.listView.Items.Add(item);
        }
        if (this.listView.Items.Count>0) this.listView.Items[0].Selected = true;
      }
    }
    /// <summary>
    /// Stores the code used in the memory key, then highlights the row whose Name equals the
    /// remembered one; if no row matches, the remembered name is still made the choice and stored
    /// again.
    /// </summary>
    public void Ready(int code) 
    {
      bool setItem = false;
      _code = code;
      TableSetName lastSelected = this.GetLastTableSetName(); //setting name
      if (lastSelected!=null)
      {
        for (int i = 0; i < this.listView.Items.Count; i++)
        {
          ListViewItem item = listView.Items[i];
          // Exact, case-sensitive match here, unlike the case-insensitive match in
          // SetSelected(string).
          if (item!=null && item.Text==lastSelected.Name)
          {
            // Mono does not unselect the first item, which Names selected, until the list has a
            // handle.
            listView.Items[0].Selected = false;
            item.Selected = true;
            setItem = true;
            break;
          }
        }
      }

      if (setItem==false && lastSelected != null)
        SetSelected(lastSelected);

    }
    public bool NoCancel
    {
      get 
      {
        return !this.buttonCancel.Enabled;
      }
      set 
      {
        this.buttonCancel.Enabled = !value;
      }
    }

    public bool NoHelp
    {
      get
      {
        return !this.buttonHelp.Visible;
      }
      set
      {
        this.buttonHelp.Visible = !value;
      }
    }
    /// <summary>
    /// Returns the selected name without the extension .ext
    /// </summary>
    public string SelectedName
    {
      get 
      {
        // Strips the extension only when it equals Dictionary ignoring case: with Dictionary
        // "abc", "Main.ABC" gives "Main" while "Main.txt" stays as typed. GetExtension returns an
        // empty string when there is no extension, which the length check allows for.
        string temp = textBox.Text;
        string ext = Path.GetExtension(temp);
        if (ext.Length >= 1)
          ext = ext.Substring(1); //strip the '.'
        if (string.Compare(ext, this.classNames.Dictionary, true)==0)
          temp = Path.GetFileNameWithoutExtension(temp);
        return temp;
      }
      set 
      {
        // Unlike the getter, drops any extension, whatever it is.
        string temp = value;
        if (Path.HasExtension(temp))
          temp = Path.GetFileNameWithoutExtension(temp);
        textBox.Text = temp;
      }
    }

    /// <summary>
    /// Returns the file name with its extenstion
    /// </summary>
    public string SelectedNameWithExtension
    {
      get 
      {
        // Appends the lower-cased Dictionary: "Main" with Dictionary "ABC" gives "Main.abc".
        return string.Format("{0}.{1}", SelectedName, classNames.Dictionary.ToLower());
      }
    }

    public TableSetName SelectedTableSetName
    {
      get
      {
        return this.selectedName;
      }
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        _decayTimer.Dispose();
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.label = new System.Windows.Forms.Label();
      this.listView = new System.Windows.Forms.ListView();
      this.headerName = new System.Windows.Forms.ColumnHeader();
      this.headerType = new System.Windows.Forms.ColumnHeader();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.textBox = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.helpProvider1 = new Sage.UI.Help.HelpProvider(this.components);
      this.SuspendLayout();
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.helpProvider1.SetHelpFile(this.buttonOK, null);
      this.helpProvider1.SetHelpPage(this.buttonOK, "Common_okbutton.htm");
      this.buttonOK.Location = new System.Drawing.Point(64, 238);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.TabIndex = 4;
      this.buttonOK.Text = "&OK";
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.helpProvider1.SetHelpFile(this.buttonCancel, null);
      this.helpProvider1.SetHelpPage(this.buttonCancel, "Common_cancelbutton.htm");
      this.buttonCancel.Location = new System.Drawing.Point(144, 238);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.TabIndex = 5;
      this.buttonCancel.Text = "Cancel";
      // 
      // label
      // 
      this.label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.helpProvider1.SetHelpFile(this.label, null);
      this.helpProvider1.SetHelpPage(this.label, null);
      this.label.Location = new System.Drawing.Point(16, 8);
      this.label.Name = "label";
      this.label.Size = new System.Drawing.Size(280, 56);
      this.label.TabIndex = 0;
      this.label.Text = "Which GL Transaction file?";
      this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // listView
      // 
      this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                               this.headerName,
                                                                               this.headerType});
      this.listView.FullRowSelect = true;
      this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.helpProvider1.SetHelpFile(this.listView, null);
      this.helpProvider1.SetHelpPage(this.listView, "FileList.htm");
      this.listView.HideSelection = false;
      this.listView.Location = new System.Drawing.Point(16, 64);
      this.listView.MultiSelect = false;
      this.listView.Name = "listView";
      this.listView.Size = new System.Drawing.Size(280, 120);
      this.listView.TabIndex = 1;
      this.listView.View = System.Windows.Forms.View.Details;
      this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
      this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
      // 
      // headerName
      // 
      this.headerName.Text = "Name";
      this.headerName.Width = 135;
      // 
      // headerType
      // 
      this.headerType.Text = "Type";
      this.headerType.Width = 119;
      // 
      // buttonHelp
      // 
      this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.helpProvider1.SetHelpFile(this.buttonHelp, null);
      this.helpProvider1.SetHelpPage(this.buttonHelp, "FileSelection_HelpButton.htm");
      this.buttonHelp.Location = new System.Drawing.Point(224, 238);
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.TabIndex = 6;
      this.buttonHelp.Text = "&Help";
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // textBox
      // 
      this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.helpProvider1.SetHelpFile(this.textBox, null);
      this.helpProvider1.SetHelpPage(this.textBox, "FileName_box.htm");
      this.textBox.Location = new System.Drawing.Point(80, 198);
      this.textBox.Name = "textBox";
      this.textBox.Size = new System.Drawing.Size(216, 20);
      this.textBox.TabIndex = 3;
      this.textBox.Text = "";
      this.textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
      this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
      this.textBox.Leave += new System.EventHandler(this.textBox_Leave);
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpProvider1.SetHelpFile(this.label1, null);
      this.helpProvider1.SetHelpPage(this.label1, null);
      this.label1.Location = new System.Drawing.Point(16, 198);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 23);
      this.label1.TabIndex = 2;
      this.label1.Text = "File name:";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // helpProvider1
      // 
      this.helpProvider1.FormHelpFile = null;
      this.helpProvider1.FormHelpTopicPage = null;
      this.helpProvider1.Parent = this;
      // 
      // TableSetAskName
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(312, 312);
      this.ControlBox = false;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.textBox);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.listView);
      this.Controls.Add(this.label);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(320, 320);
      this.Name = "TableSetAskName";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Transaction File Selection";
      this.Load += new System.EventHandler(this.TableSetAskName_Load);
      this.ResumeLayout(false);

    }
    #endregion

    private void buttonHelp_Click(object sender, System.EventArgs e)
    {
      helpProvider1.ShowFormHelp();
    }

    private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (listView.SelectedItems.Count > 0)
      {
        TableSetName name = listView.SelectedItems[0].Tag as TableSetName;
        // Typing a name selects its item; the text is left as typed when it already names the item.
        if (string.Compare(textBox.Text, name.Name, true) != 0)
          textBox.Text = name.Name;
        }
      }

    private void listView_DoubleClick(object sender, System.EventArgs e)
    {
      ValidateSelectedFileName();
    }

    private void TableSetAskName_Load(object sender, System.EventArgs e)
    {
      // Focuses the text box with its text selected so typing replaces it; OK starts disabled
      // while the box is empty.
      textBox.Select();
      textBox.SelectAll();
      SetOKButtonEnabledState();

    }

    private void buttonOK_Click(object sender, System.EventArgs e)
    {
      ValidateSelectedFileName();
    }

    private void textBox_TextChanged(object sender, System.EventArgs e)
    {
      // Every edit looks for a row with that name and records it as the choice, or clears the
      // choice when none matches.
      SetSelected(textBox.Text);
      SetOKButtonEnabledState();
    }

    private void SetOKButtonEnabledState()
    {
      buttonOK.Enabled = textBox.Text.Length > 0;
    }

    private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      // Enter validates; the characters listed below are swallowed through e.Handled and explained
      // in a tip, while semicolon and equals pass through like any other key.
      switch((int)e.KeyChar) 
      {
        case 13://cr / enter
          ValidateSelectedFileName();
          break;
        case 34://"
        case 42://*
        case 47:/// /
        case 58://:
        case 60://<
        case 62://>
        case 63://?
        case 92://backslash
        case 124://|
          e.Handled = true;
          // The tip is set up and the 5-second timer restarted only when the tip is not already
          // showing, so repeated bad keys do not reshow it.
          if (toolTip.IsVisible()!=1)
          {
            _decayTimer.Interval = 5000;
            _decayTimer.Stop();
            _decayTimer.Start();
            toolTip.BalloonType = Interop.HoverTool.BALLOON_TYPE.BALLOON_TYPE_ROUNDED ;
            toolTip.IconType = Interop.HoverTool.ICON_TYPE.ICON_EXEC ;
            toolTip.ShowX = 1;
            toolTip.SetTip("A file name cannot contain any of the following characters:      \\ / : * ? \" < > |");
            Rectangle textR = textBox.RectangleToScreen(textBox.ClientRectangle);
            toolTip.Show( textR.Left+10, textR.Top, 100, 0, (int)textBox.Handle);
          }
          break;
        case 59://;
        case 61://=
          break;
      }
    }

    private void ClearSelected()
    {
      this.selectedName = null;
    }

    private TableSetName GetLastTableSetName()
    { 
      // Example: label "Which AB Batch data file?" and code 2 give the key "Which AB Batch data
      // file?2".
      string key = string.Format("{0}{1}", label.Text, this._code);
      return _lastSelected[key] as TableSetName;
    }

    private void SetLastTableSetName(TableSetName selectedName)
    {
      string key = string.Format("{0}{1}", label.Text, this._code);
      // Overwrites an existing entry, so the most recent choice for a key wins.
      if (_lastSelected.Contains(key)) //we've saved something before
        _lastSelected[key] = selectedName;
      else
        _lastSelected.Add(key, selectedName);
    }

    private void SetSelected (TableSetName name)
    {
      this.selectedName = name;
      SetLastTableSetName(this.selectedName);
    }

    private void SetSelected(string name)
    {
      // The first case-insensitive match wins, and every row's Tag must be a TableSetName, as the
      // Names setter makes it. No match clears the choice but leaves the list's highlight as it
      // was.
      foreach (ListViewItem item in listView.Items)
      {
        TableSetName tsn = item.Tag as TableSetName;
        if (string.Compare(tsn.Name, name, true)==0)
        {
          this.SetSelected(tsn);
          item.Selected = true;
          return;
        }
      }
      ClearSelected();
    }

    private bool StringIsAllDots(string str)
    {
      // Empty text is not all dots: "" gives false, "." and ".." give true, and "a." gives false.
      bool result = str.Length > 0;
      foreach (char c in str)
      {
        if (c != '.') { result = false; break; }
      }
      return result;
    }

    /// <summary>
    /// The OK button has already set the form's result to OK when its click handler runs, so the
    /// branches set None to keep the dialog open. With no subscriber and a real name, nothing here
    /// changes, so OK still closes while Enter and a double-click leave the dialog open.
    /// </summary>
    private void ValidateSelectedFileName()
    { 

      if (StringIsAllDots(textBox.Text))
      {
        MessageBox.Show(this, "You must type a filename.", this.Text, MessageBoxButtons.OK , MessageBoxIcon.Stop);
        this.DialogResult = DialogResult.None;
      }

      else if (ValidateSelectedName!=null)
      {
        System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
        ValidateSelectedName (this, 
          e);
        if (e.Cancel == false)
        { 
          // Looks up the typed name with the dictionary extension stripped and stores the result
          // as both the choice and the remembered name.
          TableSetName name =   classNames.FindName (this.SelectedName);
          SetSelected (name);
          this.DialogResult = DialogResult.OK;
          this.Close();
        }
        else // keep the form around
          this.DialogResult = DialogResult.None;
      }
    }

    private void textBox_Leave(object sender, System.EventArgs e)
    {
      if (toolTip.IsVisible()==1) 
      {
        toolTip.Hide();
      }
    }

    private void _decayTimer_Tick(object sender, System.EventArgs e)
    {
      POINT pnt;
      pnt = new POINT();
      // Converts the cursor position to the interop point so the window under it can be compared
      // with the tip's own window.
      System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
      pnt.x = p.X; 
      pnt.y = p.Y;
      IntPtr hWnd = WindowFromPoint(pnt);
      // The tip stays while the cursor is over it. The timer is stopped only when the dialog is
      // disposed, so this check repeats every 5 seconds.
      if ((int)hWnd != toolTip.WindowHandle) toolTip.Hide();
    }
  }
}
