/*
 * Reads config.xml beside the executable for a title, window mode, file extensions and the path of
 * an XML listing, then builds two panels of clickable MediaControl tiles. pnlMedia is filled from
 * the listing's rows, and pnlListing from every file under the startup folder whose extension is
 * configured. The small title-bar button toggles pnlListing over pnlMedia. If the listing cannot
 * be read, pnlListing is shown for good and the button is removed. Escape or the context-menu Exit
 * quits, and clicking a tile launches its file.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;

namespace VideoLauncher
{
	public class Form1 : Form
	{
		/// <summary>
		/// Created fresh in Form1_Load; config.xml can only switch FullScreen on and, in windowed
		/// mode, replace the size.
		/// </summary>
		public Options opt;
		private string fullScreenValue;
		private System.Windows.Forms.Button btnList;
		private System.Windows.Forms.Panel pnlListing;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.Panel pnlMedia;
		/// <summary>
		/// Holds the Media of the row LoadListing is currently building; after loading it refers to
		/// the last row's Media.
		/// </summary>
		private Media title;
		 private System.Windows.Forms.Label lblTitle;
		private ContextMenu contextMenu1;
		private MenuItem mnuExit;
		/// <summary>
		/// Extensions from config split on '|'. They are compared with FileInfo.Extension, which
		/// includes the leading dot, so an entry matches only when written with the dot, e.g.
		/// ".avi".
		/// </summary>
		private string[] _arrayOfExtensions;
		private System.ComponentModel.Container components = null;

		
		public Form1()
		{

			InitializeComponent();

			// Anchoring on all sides lets both content panels grow when Form1_Load resizes the
			// window or makes it full screen.
			pnlMedia.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | 
										  AnchorStyles.Left | AnchorStyles.Right;
			pnlListing.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | 
																AnchorStyles.Left | AnchorStyles.Right;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.pnlListing = new System.Windows.Forms.Panel();
			this.btnList = new System.Windows.Forms.Button();
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pnlMedia = new System.Windows.Forms.Panel();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.pnlTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlListing
			// 
			this.pnlListing.AutoScroll = true;
			this.pnlListing.ContextMenu = this.contextMenu1;
			this.pnlListing.Location = new System.Drawing.Point(0, 40);
			this.pnlListing.Name = "pnlListing";
			this.pnlListing.Size = new System.Drawing.Size(290, 230);
			this.pnlListing.TabIndex = 0;
			this.pnlListing.Visible = false;
			// 
			// btnList
			// 
			this.btnList.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnList.Location = new System.Drawing.Point(0, 0);
			this.btnList.Name = "btnList";
			this.btnList.Size = new System.Drawing.Size(16, 16);
			this.btnList.TabIndex = 1;
			this.btnList.Click += new System.EventHandler(this.btnList_Click);
			// 
			// pnlTitle
			// 
			this.pnlTitle.ContextMenu = this.contextMenu1;
			this.pnlTitle.Controls.Add(this.btnList);
			this.pnlTitle.Controls.Add(this.lblTitle);
			this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTitle.Location = new System.Drawing.Point(0, 0);
			this.pnlTitle.Name = "pnlTitle";
			this.pnlTitle.Size = new System.Drawing.Size(292, 40);
			this.pnlTitle.TabIndex = 2;
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblTitle.Font = new Font("Arial", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(8, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(288, 35);
			this.lblTitle.TabIndex = 2;
			this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// pnlMedia
			// 
			this.pnlMedia.AutoScroll = true;
			this.pnlMedia.ContextMenu = this.contextMenu1;
			this.pnlMedia.Location = new System.Drawing.Point(0, 40);
			this.pnlMedia.Name = "pnlMedia";
			this.pnlMedia.Size = new System.Drawing.Size(290, 230);
			this.pnlMedia.TabIndex = 3;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
																							this.mnuExit});
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 0;
			this.mnuExit.Text = "Exit       [Escape]";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Navy;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.pnlTitle);
			this.Controls.Add(this.pnlListing);
			this.Controls.Add(this.pnlMedia);
			this.KeyPreview = true;
			this.Name = "Form1";
			this.Text = "Media Launcher";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
			this.pnlTitle.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		/// <summary>
		/// Settings come from the first row of the first table in config.xml. A missing or
		/// unreadable file (IOException) shows a message and quits, while other read errors or
		/// missing columns are not caught here.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			opt = new Options();

			DataSet ds = new DataSet();

			try
			{
				ds.ReadXml(Application.StartupPath + "\\config.xml");
 
			}
			catch (System.IO.IOException ex)
			{
				MessageBox.Show("Don't found file config.xml !\n" + Application.StartupPath + "\\config.xml\n\n" + ex.Message);
				Application.Exit();
				return;
			}
                
			lblTitle.Text = ds.Tables[0].Rows[0]["title"].ToString();
			lblTitle.Font = new System.Drawing.Font("Arial",16,System.Drawing.FontStyle.Bold);

			fullScreenValue = ds.Tables[0].Rows[0]["fullscreen"].ToString();
			// Only the exact text "1" selects full screen; any other value keeps windowed mode.
			if (fullScreenValue == "1") opt.FullScreen = true;
			
			
			
			int screenWidth;
			int screenHeight;
			if (opt.FullScreen == false)
			{
				screenWidth = Screen.PrimaryScreen.Bounds.Size.Width;
				screenHeight = Screen.PrimaryScreen.Bounds.Size.Height;
				opt.SizeWidth = Convert.ToInt32(ds.Tables[0].Rows[0]["sizeWidth"]);
				opt.SizeHeight = Convert.ToInt32(ds.Tables[0].Rows[0]["sizeHeight"]);
				this.FormBorderStyle = FormBorderStyle.Sizable;
				// Centres the window on the primary screen: for a 1920x1080 screen and a 640x480
				// size, Left = 960 - 320 = 640 and Top = 540 - 240 = 300.
				this.Left = (screenWidth / 2) - (opt.SizeWidth / 2);
				this.Top = (screenHeight / 2) - (opt.SizeHeight / 2);
				this.Width = opt.SizeWidth;
				this.Height = opt.SizeHeight;
			}
			else
			{
				this.FormBorderStyle = FormBorderStyle.None;
				// A borderless window sized to the whole primary screen, taskbar area included.
				this.DesktopBounds = Screen.PrimaryScreen.Bounds;
			}

			this._arrayOfExtensions = ds.Tables[0].Rows[0]["mediaToReadWithThisExtension"].ToString().Split('|');

			// The listing is built before the DataSet is released because its path comes from it;
			// the folder scan afterwards needs only _arrayOfExtensions.
			bool okListing = LoadListing(ds.Tables[0].Rows[0]["listingPathTitles"].ToString());
			
			ds.Dispose();
			ds = null;
			LoadListingInText();
			// When the listing XML could not be loaded, the toggle button is removed and the
			// scanned-file panel replaces the listing panel permanently.
			if (!okListing)
			{
				pnlTitle.Controls.Remove(btnList);
				pnlMedia.Visible = false;
				pnlListing.Visible = true;
			}

			// Runs in both panel states; an empty scan gets a placeholder label so the panel is
			// not blank.
			if (pnlListing.Controls.Count == 0)
			{
				Label lbl = new Label();
				lbl.AutoSize = true;
				lbl.Text = "No files found !";
				lbl.Font = new System.Drawing.Font("Arial",72);
				lbl.ForeColor = System.Drawing.Color.SkyBlue;
				lbl.Left = pnlListing.Width / 2 - lbl.Width / 2;
				lbl.Top = pnlListing.Height / 2 - lbl.Height / 2;
				pnlListing.Controls.Add(lbl);
			}
			
			this.ShowInTaskbar = true;

		}

		/// <summary>
		/// Collects every file under the startup folder and keeps those whose extension matches a
		/// configured one, ignoring case. Each match gets a tile in pnlListing.
		/// </summary>
		private void LoadListingInText()
		{
			// One default cover is shared by every file that has no readable image beside it.
			Bitmap bitmap = new Bitmap(GetEmbeddedResourceStream("VideoLauncher.dvd.bmp"));
			bool br = true;
			int posTop = 10;
			int controls = 0;
			ArrayList arrayListOfMovies = new ArrayList();
			string directoryPath = Application.StartupPath;

			ScanDirectory(directoryPath, arrayListOfMovies);

			foreach (string moviePath in arrayListOfMovies)
			{
				bool isOkFileExtension = false;
				FileInfo fileInfo = new FileInfo(moviePath);
				foreach (string extension in this._arrayOfExtensions)
				{	
					if (fileInfo.Extension.ToLower() == extension.ToLower()) 
					{
						isOkFileExtension = true;
						break;
					}
				}

				if (isOkFileExtension)
				{
					Media tmpMedia = new Media();
					tmpMedia.Title = Path.GetFileNameWithoutExtension(moviePath);
					try
					{
						// The cover is an image with the same path and name as the media file,
						// tried as .jpg, .gif, .bmp, then .png. The first one that exists wins,
						// and any load that throws falls back to the default.
						if (File.Exists(Path.ChangeExtension(moviePath,".jpg"))) 
							tmpMedia.CoverFile = Image.FromFile(Path.ChangeExtension(moviePath,".jpg"));
						else if (File.Exists(Path.ChangeExtension(moviePath,".gif"))) 
							tmpMedia.CoverFile = Image.FromFile(Path.ChangeExtension(moviePath,".gif"));
						else if (File.Exists(Path.ChangeExtension(moviePath,".bmp"))) 
							tmpMedia.CoverFile = Image.FromFile(Path.ChangeExtension(moviePath,".bmp"));
						else if (File.Exists(Path.ChangeExtension(moviePath,".png"))) 
							tmpMedia.CoverFile = Image.FromFile(Path.ChangeExtension(moviePath,".png"));
						else tmpMedia.CoverFile = bitmap;
					}
					catch  
					{
						tmpMedia.CoverFile = bitmap;
					}
					tmpMedia.Description = moviePath;
					tmpMedia.MediaPath = moviePath;
				
					MediaControl mediaControl = new MediaControl();
					mediaControl.Media = tmpMedia;
					// Two columns: br alternates between the left column (x = 30) and the right
					// column (x = half the form width), each half the form width minus 30. For a
					// 640-wide form the columns start at 30 and 320, both 290 wide.
					if (br)
					{
						mediaControl.Left = 30;
						mediaControl.Width = base.Width/2 - 30;
						mediaControl.Top = posTop;
						br = false;
					}
					else
					{
						mediaControl.Left = base.Width/2 ;
						mediaControl.Width = base.Width/2 - 30;
						mediaControl.Top = posTop;
						br = true;
					}
					pnlListing.Controls.Add(mediaControl);

					controls++;
			
					// The row advances after every second tile: tiles 1-2 sit at top 10, tiles 3-4
					// at 250, tiles 5-6 at 490.
					if (controls % 2 == 0) posTop += 240;
				
				}
			}		
		}

		/// <summary>
		/// Depth-first: a folder's files are added before those of its subfolders. Exceptions from
		/// GetFiles or GetDirectories are not caught here.
		/// </summary>
		private void ScanDirectory(string path, ArrayList arrayList)
		{
			DirectoryInfo dirInfo = new DirectoryInfo(path);
			foreach (FileInfo file in dirInfo.GetFiles()) arrayList.Add(file.FullName);
			foreach (DirectoryInfo d in dirInfo.GetDirectories()) ScanDirectory(d.FullName, arrayList);
		}

		/// <summary>
		/// Reads the listing XML at listingPath and adds one tile per row of its first table to
		/// pnlMedia, using the same two-column layout as LoadListingInText. Returns false on any
		/// exception: an IOException fails silently, while other exceptions show a message box
		/// first. Tiles added before a failure remain in pnlMedia.
		/// </summary>
		private bool LoadListing(string listingPath)
		{
			bool ok = true;
			Bitmap bitmap = new Bitmap(GetEmbeddedResourceStream("VideoLauncher.dvd.bmp"));
			DataSet ds = new DataSet();

			try
			{
				ds.ReadXml(listingPath);
				bool br = true;
				int posTop = 10;
				int controls = 0;
				foreach (DataRow r in ds.Tables[0].Rows)
				{
					title = new Media();
					title.Title = r["title"].ToString();
					title.Description = r["description"].ToString();
					// new Uri needs an absolute URI. An empty or relative url value throws and
					// ends the whole listing through the general catch.
					title.Url = new Uri(r["url"].ToString());
					title.MediaPath = r["mediaPath"].ToString();

					MediaControl mediaControl = new MediaControl();

					// CoverFile stays null only when the cover file exists, and that null is what
					// starts the background load below.
					if (!File.Exists(r["coverPath"].ToString())) title.CoverFile = bitmap;
					
					if (br)
					{
						mediaControl.Left = 30;
						mediaControl.Width = base.Width/2 - 30;
						mediaControl.Top = posTop;
						br = false;
					}
					else
					{
						mediaControl.Left = base.Width/2 ;
						mediaControl.Width = base.Width/2 - 30;
						mediaControl.Top = posTop;
						br = true;
					}
					mediaControl.Media = title;
					pnlMedia.Controls.Add(mediaControl);

					if (title.CoverFile == null)
					{
						// The cover file exists and is loaded on a thread-pool thread so large images
						// do not hold up startup. The load begins once the tile has its Media and sits
						// in pnlMedia, so that LoadImage finds that Media and InvokeRequired is true.
						LoadImageDelegate loadImageDelegate = new LoadImageDelegate(this.LoadImage);
						loadImageDelegate.BeginInvoke(r["coverPath"].ToString(), mediaControl, null, null, null);
					}
					
					controls++;
			
					if (controls % 2 == 0) posTop += 240;

				}
				ok = true;
			}
			catch (System.IO.IOException)
			{
				ok = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:\n" + ex.Message,"Error");
				ok = false;
			}

			return ok;
		}

		/// <summary>
		/// The third argument is null when started from LoadListing and carries the loaded Media on
		/// the UI-thread pass.
		/// </summary>
		private delegate void LoadImageDelegate(string filename, MediaControl mediaControl, Media media); 
		
		/// <summary>
		/// Runs twice per cover. On the pool thread it loads the image into the tile's current
		/// Media and re-invokes itself on the UI thread with Invoke. On the UI thread, reassigning
		/// Media makes the tile refresh its picture.
		/// </summary>
		private void LoadImage(string filename, MediaControl mediaControl, Media media)
		{
			if (mediaControl.InvokeRequired)
			{
				Media m = mediaControl.Media;
				m.CoverFile = Image.FromFile(filename);
				LoadImageDelegate loadImageDelegate = new LoadImageDelegate(this.LoadImage);
				this.Invoke(loadImageDelegate, new object [] {filename, mediaControl, m});
			}
			else
			{
				mediaControl.Media = media;
			}
		}

		private void InitMediaControl(MediaControl mediaControl, Media media)
		{
			mediaControl.Media = media;
		}
		
		private void Form1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview, set in InitializeComponent, lets the form see Escape even when a tile or
			// panel has focus.
			if (e.KeyCode == Keys.Escape) Application.Exit();
		}

		private void btnList_Click(object sender, System.EventArgs e)
		{
			// pnlListing was added to Controls before pnlMedia, so it sits in front and covers the
			// listing tiles while visible.
			pnlListing.Visible = !pnlListing.Visible;
		}

		/// <summary>
		/// Returns null when no embedded resource has that name.
		/// </summary>
		protected Stream GetEmbeddedResourceStream(string ResourceName)
		{
			//retrieve the manifest resource stream
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			return executingAssembly.GetManifestResourceStream(ResourceName);
		}
		//This function returns all of the embedded resource names 
		public string[] GetEmbeddedResourceNames()
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			return executingAssembly.GetManifestResourceNames();
		}
		//used for debugging - will show available resources
		private void ShowResourceNames()
		{
			string[] resourceNames = GetEmbeddedResourceNames();
			// The capacity argument is only an initial size hint; the builder grows as names are
			// appended.
			StringBuilder sb = new StringBuilder(resourceNames.GetUpperBound(0));
			foreach (string resourceName in resourceNames)
				sb.AppendFormat("{0}\r\n", resourceName);
			MessageBox.Show(this, sb.ToString());
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			// Same effect as pressing Escape in Form1_KeyUp.
			Application.Exit();
		}


	}
}
