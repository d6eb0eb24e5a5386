// Stand-in for the outside balloon-tip control (Interop.HoverTool): a small borderless window that
// shows the tip text at the point given.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Interop.HoverTool
{
	public enum BALLOON_TYPE
	{
		BALLOON_TYPE_ROUNDED
	}

	public enum ICON_TYPE
	{
		ICON_EXEC
	}

	public interface IToolTip2
	{
		BALLOON_TYPE BalloonType { get; set; }
		ICON_TYPE IconType { get; set; }
		int ShowX { get; set; }
		int WindowHandle { get; }
		void SetTip(string tip);
		void Show(int x, int y, int width, int height, int ownerWindow);
		int IsVisible();
		void Hide();
	}

	/// <summary>
	/// The window sizes itself to its text: balloon and icon types, the close box (ShowX), width
	/// and height are kept or passed over. The owner window keeps the focus.
	/// </summary>
	public class ToolTipClass : Form, IToolTip2
	{
		Label tip = new Label();

		public ToolTipClass()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			BackColor = SystemColors.Info;
			tip.AutoSize = true;
			Controls.Add(tip);
		}

		public BALLOON_TYPE BalloonType { get; set; }
		public ICON_TYPE IconType { get; set; }
		public int ShowX { get; set; }

		public int WindowHandle
		{
			get { return (int) Handle; }
		}

		public void SetTip(string text)
		{
			tip.Text = text;
		}

		public void Show(int x, int y, int width, int height, int ownerWindow)
		{
			Location = new Point(x, y);
			Show();
			// Mono focuses a form when it shows it: the focus goes back to the owner.
			Control owner = Control.FromHandle(new IntPtr(ownerWindow));
			if (owner != null)
				owner.Focus();
		}

		public int IsVisible()
		{
			return Visible ? 1 : 0;
		}
	}
}
