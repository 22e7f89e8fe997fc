/*
 * Shows a 240 by 268 form whose menu holds a single "close" item that
 * closes it. The designer setup builds that menu and wires the load and mouse handlers, and
 * Dispose releases the designer's component container.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AllaVo
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private  System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;

		/// <summary>
		/// Required for Windows Form Designer support
		/// </summary>
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Components are released only when disposing is true; the base call runs in both cases so
		/// the form's own resources are freed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "close";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Form1";
			this.MouseMove += new MouseEventHandler(Form1_MouseMove);
			this.MouseDown += new MouseEventHandler(Form1_MouseDown);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void Form1_Load(object sender, EventArgs e)
		{

		}

		private void Form1_MouseDown(object sender, MouseEventArgs e)
		{	
			
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// Form.Close raises the closing events before the window goes away.
			Close();
		}

		private void Form1_MouseMove(object sender, MouseEventArgs e)
		{
			
		}
	}
}
