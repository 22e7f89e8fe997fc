/*
 * Shows a modal picker that lists every non-system folder under the device root as a tree, with
 * files matching a pattern if requested, and can preselect a starting path. ShowBrowse must be
 * called to fill the tree before it opens the dialog. It stores the pattern and flag in fields
 * that the recursive ExamineDir reads. Each node's Text is the bare item name and its Tag is the
 * full path. The tree's FullPath is therefore the path without its leading backslash, which is
 * what EncontraNode matches against and what FilePath turns back into a path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace AllaVo
{
	public class formFileBrowse : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MenuItem menuGravar;
		private System.Windows.Forms.MenuItem menuCancelar;

		/// <summary>
		/// Set by ShowBrowse before any recursion and read by ExamineDir for every subfolder.
		/// </summary>
		private bool showfiles;
		private string m_path;

		public formFileBrowse()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();			
		}

		/// <summary>
		/// dirsel is expected to start with a backslash, because its first character is dropped
		/// before matching. An empty dirsel skips preselection.
		/// </summary>
		public DialogResult ShowBrowse(string dirsel, bool files, string filespattern)
		{
            filespatt = filespattern;
            showfiles = files;
            Cursor.Current = Cursors.WaitCursor;
            string[] dirs;
            // listar todos os directórios base
            dirs=Directory.GetDirectories("\\");

            TreeNode rootnode;
            DirectoryInfo di;
            foreach(string dir in dirs)
            {
                di=new DirectoryInfo(dir);
                // Top-level folders with the System attribute are left out entirely, along with
                // their subtrees.
                if ((di.Attributes & FileAttributes.System) != FileAttributes.System)
                {
                    rootnode = new TreeNode();
                    // Temporary folders use image 1 in both states. Other folders use image 2, or
                    // image 3 when selected.
                    if ((di.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)
                    {
                        rootnode.ImageIndex=2;
                        rootnode.SelectedImageIndex=3;
                    }
                    else
                    {
                        rootnode.ImageIndex=1;
                        rootnode.SelectedImageIndex=1;
                    }
					rootnode.Tag=dir;
                    rootnode.Text=Path.GetFileName(dir);
                    treeView1.Nodes.Add(rootnode);
                    // The whole subtree is read eagerly here, so the wait cursor covers a full
                    // recursive scan of the device.
                    ExamineDir(dir,rootnode);			
                }
            }
            // listar ficheiros em '\'
            if (showfiles)
            {
                TreeNode filenode;
                string[] fileList;
                FileInfo fi;
                fileList=Directory.GetFiles("\\",filespattern);
                foreach(string file in fileList)
                {
                    filenode = new TreeNode();
                    fi=new FileInfo(file);
                    // Files without the Archive attribute keep the tree's default image 0.
                    if ((fi.Attributes & FileAttributes.Archive) == FileAttributes.Archive)
                    {
                        filenode.ImageIndex= 4;
                        filenode.SelectedImageIndex=4;
                    }
                    filenode.Tag=file;
                    filenode.Text=Path.GetFileName(file);
                    treeView1.Nodes.Add(filenode);
                }
            }
            if (dirsel.Length>0)
            {
                // For example, "\My Documents\Notes" becomes "My Documents\Notes" and is compared
                // without regard to case against each node's FullPath.
                TreeNode node=EncontraNode(dirsel.Substring(1));
                if (node!=null)
                {
                    treeView1.SelectedNode=node;
                    node.EnsureVisible();
                }
            }
			Cursor.Current = Cursors.Default;
			return ShowDialog();
		}

		private void formFileBrowse_Load(object sender, System.EventArgs e)
		{

		}

		private void ExamineDir(string strDir, System.Windows.Forms.TreeNode node)
		{
			// The try wraps the whole loop: a folder whose subfolders cannot be read shows none.
			// A subfolder whose files cannot be read keeps its node, and its siblings are still
			// listed.
			try
			{
				System.Windows.Forms.TreeNode treenode;
				string[] strDirs = Directory.GetDirectories(strDir);
				string DirName;
                System.Windows.Forms.TreeNode filenode;
                string[] files;
                FileInfo fi;
                foreach(string itemdir in strDirs)
				{
					//Todos os tipos de pasta
					DirName = System.IO.Path.GetFileName(itemdir);
					treenode = node.Nodes.Add(DirName);
					treenode.ImageIndex=2; 
                    treenode.SelectedImageIndex=3;
					treenode.Tag=itemdir;
					// Recursing before adding files places a folder's subfolders ahead of its
					// files. These are the files that sit directly inside itemdir.
					ExamineDir(itemdir, treenode);
					if (showfiles)
					{
						try
						{
							files=Directory.GetFiles(itemdir,filespatt);
                            foreach(string file in files)
                            {
                                filenode = new TreeNode();
                                fi=new FileInfo(file);
                                if ((fi.Attributes & FileAttributes.Archive) == FileAttributes.Archive)
                                {
                                    filenode.ImageIndex= 4;
                                    filenode.SelectedImageIndex=4;
                                }
                                filenode.Tag=file;
                                filenode.Text=Path.GetFileName(file);
                                treenode.Nodes.Add(filenode);
                            }
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Searches the descendants of each root node before the root itself, and returns the first
		/// match in tree order. It returns null if nothing matches.
		/// </summary>
		private TreeNode EncontraNode(string path)
		{
			foreach(TreeNode no in treeView1.Nodes)
			{
				TreeNode no1=FindNode(no, path);
				if (no1!=null)
					return no1;
				if (no.FullPath.ToLower()==path.ToLower())
					return no;
			}
			return null;
		}

		/// <summary>
		/// Depth-first search comparing FullPath without regard to case. Any exception is swallowed
		/// and treated as not found.
		/// </summary>
		private TreeNode FindNode(TreeNode node, string path)
		{
            // find byfullpath
			try
			{
				foreach(TreeNode no in node.Nodes)
				{
					if (no.FullPath.ToLower()==path.ToLower())
						return no;
					else 
					{
						TreeNode found=FindNode(no, path);
						if (found!=null)
							return found;
					}
				}
			}
			catch
			{
			}
			return null;

		}

        /// <summary>
        /// Holds the file pattern from ShowBrowse, for use in ExamineDir.
        /// </summary>
        private string filespatt="";
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formFileBrowse));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuGravar = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuGravar);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuGravar
            // 
            this.menuGravar.Text = "Gravar";
            this.menuGravar.Click += new System.EventHandler(this.menuGravar_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Cancelar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(240, 268);
            this.treeView1.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource1"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource2"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource3"))));
            this.imageList1.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource4"))));
            // 
            // formFileBrowse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.treeView1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formFileBrowse";
            this.Load += new System.EventHandler(this.formFileBrowse_Load);
            this.ResumeLayout(false);

		}
		#endregion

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

		private void menuGravar_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, and ShowDialog returns this value.
			this.DialogResult=DialogResult.OK;
		}

		private void menuCancelar_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.Cancel;
		}

		/// <summary>
		/// Returns an empty string when nothing is selected. Otherwise it prefixes a backslash, so
		/// "My Documents\a.txt" becomes "\My Documents\a.txt". It gives a value whichever button
		/// closed the dialog, so the caller must check the result.
		/// </summary>
		public string FilePath
		{
			get
			{
				TreeNode node;
				node=this.treeView1.SelectedNode;
				if (node!=null)
					return String.Format("\\{0}",node.FullPath);
				return "";
			}
		}
	}
}
