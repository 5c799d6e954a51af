/*
 * Docks two sibling controls on one parent with a 3-pixel silver Splitter between them, side by
 * side when vertical is true and stacked otherwise. AddSplitter creates the splitter and keeps it
 * in the splitter field. ResizeSplitter reuses that field, so it must be called after AddSplitter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ixvarel.UltraSlim
{
	/// <summary>
	/// Summary description for ControlUtil.
	/// </summary>
	public class ControlUtil
	{
		MainForm mainform;
		public Splitter splitter;

		public ControlUtil(MainForm form)
		{
			mainform = form;
		}

		public Splitter AddSplitter(Control control1, Control control2, bool vertical, int pos)
		{
			// Make sure both controls are on the same parent:
			Control container = control1.Parent;
			if (container != control2.Parent)
				throw new ArgumentException("Both controls must be placed on the same Containter");

			// The check counts the parent's children before the splitter is added, so the parent
			// must hold just these two.
			if (container.Controls.Count > 2)
				throw new ArgumentException("There may only be 2 controls on the Container");


			// Ensure correct Z-Order:
			container.SuspendLayout();
			// WinForms docks children from the back of the z-order forward, so the Fill control is
			// moved to index 0 to take only the space left after control1 and the splitter are
			// docked.
			if (container.Controls.IndexOf(control2) > container.Controls.IndexOf(control1))
				container.Controls.SetChildIndex(control2, 0);


			// Create the Splitter:
			splitter = new Splitter();
			
			// Set Dock Attribute for all 3 Controls:
			splitter.Dock = DockStyle.Left;
			splitter.BackColor = Color.Silver;
			splitter.BorderStyle =  BorderStyle.FixedSingle;
			control2.Dock = DockStyle.Fill;
			if (vertical)
			{
				control1.Dock = DockStyle.Left;
				splitter.Dock = DockStyle.Left;
				splitter.Width = 3;
			}
			else
			{
				control1.Dock = DockStyle.Top;
				splitter.Dock = DockStyle.Top;
				splitter.Height = 3;
				splitter.Cursor = Cursors.HSplit;
			}


			container.Controls.Add(splitter);
			// Index 1 sits between control2 at 0 and control1 behind it, so the splitter docks
			// next to control1.
			container.Controls.SetChildIndex(splitter, 1);
			container.ResumeLayout();
			return splitter;
		}

		public void ResizeSplitter(Control control1, Control control2, bool vertical, int pos)
		{
			Control container = control1.Parent;

			// Ensure correct Z-Order:
			container.SuspendLayout();
			if (container.Controls.IndexOf(control2) > container.Controls.IndexOf(control1))
				container.Controls.SetChildIndex(control2, 0);

			// Set Dock Attribute for all 3 Controls:
			splitter.Dock = DockStyle.Left;
			splitter.BackColor = Color.Silver;
			splitter.BorderStyle =  BorderStyle.FixedSingle;
			control2.Dock = DockStyle.Fill;
			if (vertical)
			{
				control1.Dock = DockStyle.Left;
				splitter.Dock = DockStyle.Left;
				splitter.Width = 3;
				splitter.Location = new Point(90,90);
			}
			else
			{
				control1.Dock = DockStyle.Top;
				splitter.Dock = DockStyle.Top;
				splitter.Height = 3;
				splitter.Cursor = Cursors.HSplit;
				splitter.Location = new Point(90,90);
			}


			container.Controls.Add(splitter);
			container.Controls.SetChildIndex(splitter, 1);
			// Leaves 40 pixels below control1; a 400-pixel container gives it a height of 360.
			control1.Height = container.Height - 40;
			container.ResumeLayout();




		}

	}
}
