/*
 * These tests drive the launcher end to end. Each one writes config.xml, and sometimes
 * listing.xml, next to the program, then starts Form1 through Start. It then finds controls by
 * name and calls their protected On… methods by reflection to act as the user would. Start pumps
 * messages while a timer closes any message box and stores its text in message, which tests then
 * check. Every test reuses the same files in the program folder and closes or ends its form before
 * returning.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoLauncher.Tests
{
	/// <summary>
	/// Each test writes config.xml into Application.StartupPath (this program's own folder under
	/// mono) and starts Form1 as Main does. A timer closes any MessageBox and keeps its text.
	/// </summary>
	public class LauncherTests
	{
		private static readonly string Dir = Application.StartupPath;
		/// <summary>
		/// Text of the last message box the timer closed during Start; null means no box appeared.
		/// </summary>
		private string message;

		private static void WriteConfig(string fullscreen, string extensions, string listingPath)
		{
			// Values are joined in without escaping, so they must not hold XML markup. The
			// extensions argument is a pipe-separated list such as ".avi|.mpg", and listingPath
			// may be empty. The window is always 640 by 480.
			File.WriteAllText(Path.Combine(Dir, "config.xml"), "<config><options><title>My films</title><fullscreen>" + fullscreen
				+ "</fullscreen><sizeWidth>640</sizeWidth><sizeHeight>480</sizeHeight><mediaToReadWithThisExtension>" + extensions
				+ "</mediaToReadWithThisExtension><listingPathTitles>" + listingPath + "</listingPathTitles></options></config>");
		}

		// Each row: title, url, mediaPath, coverPath; the description is "About " + title.
		private static string WriteListing(params string[] rows)
		{
			string xml = "<listing>";
			// Rows are read four strings at a time; a count that is not a multiple of four throws
			// IndexOutOfRangeException while the last row is built.
			for (int i = 0; i < rows.Length; i += 4)
				xml += "<movie><title>" + rows[i] + "</title><description>About " + rows[i] + "</description><url>" + rows[i + 1]
					+ "</url><mediaPath>" + rows[i + 2] + "</mediaPath><coverPath>" + rows[i + 3] + "</coverPath></movie>";
			string path = Path.Combine(Dir, "listing.xml");
			File.WriteAllText(path, xml + "</listing>");
			// The full path is returned so it can be passed straight to WriteConfig as
			// listingPath.
			return path;
		}

		private Form1 Start()
		{
			message = null;
			// Application.Exit in an earlier test leaves a quit message that would end the next modal loop at once.
			Application.DoEvents();
			// This is a Windows Forms timer, so Tick runs on this thread only while messages are
			// pumped, as inside a modal MessageBox loop or DoEvents.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				// Copying OpenForms first lets a box be closed without changing the collection
				// being enumerated.
				foreach (Form box in new ArrayList(Application.OpenForms))
				{
					// Only forms whose type has a non-public instance field msgbox_text count as
					// message boxes; Form1 and other forms get null and are skipped.
					FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text == null) continue;
					message = (string)text.GetValue(box);
					box.Close();
				}
			};
			timer.Start();
			Form1 form = new Form1();
			form.Show();
			Application.DoEvents();
			// Disposing stops the timer, so message reflects only boxes opened during start-up.
			timer.Dispose();
			return form;
		}

		private static Control Find(Control parent, string name)
		{
			// Searches all descendants and takes the first match; if no control has the name,
			// indexing [0] throws and the test fails there.
			return parent.Controls.Find(name, true)[0];
		}

		private static MediaControl Tile(Form1 form, string panel, int index)
		{
			// Index is the tile's position among the panel's direct children.
			return (MediaControl)Find(form, panel).Controls[index];
		}

		private static void Raise(Control control, string method, EventArgs e)
		{
			// Runs the handlers attached to that event with no real input; a wrong method name
			// makes GetMethod return null and Invoke then throws.
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		private static Image Cover(MediaControl tile)
		{
			return ((PictureBox)Find(tile, "picBox")).Image;
		}

		[Fact]
		public void StartShowsTitleInCentredWindowOrFullScreen()
		{
			WriteConfig("0", ".none", "");
			Form1 form = Start();
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			Assert.Equal("My films", Find(form, "lblTitle").Text);
			// Centred on the primary screen: a 1920 by 1080 screen gives (640, 300, 640, 480).
			Assert.Equal(new Rectangle(screen.Width / 2 - 320, screen.Height / 2 - 240, 640, 480), form.Bounds);
			form.Close();

			WriteConfig("1", ".none", "");
			form = Start();
			Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
			Assert.Equal(screen, form.Bounds);
			form.Close();
		}

		[Fact]
		public void MissingConfigNamesThePathAndEnds()
		{
			// With no config the form should show a box naming the full expected path, built with
			// a backslash here, and then dispose itself.
			File.Delete(Path.Combine(Dir, "config.xml"));
			Form1 form = Start();
			Assert.Contains(Dir + "\\config.xml", message);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void ListingShowsTilesTwoToALineAndLoadsCoversInTheBackground()
		{
			string cover = Path.Combine(Dir, "cover.png");
			new Bitmap(20, 30).Save(cover, System.Drawing.Imaging.ImageFormat.Png);
			WriteConfig("0", ".none", WriteListing("One", "http://localhost/one", "one", cover,
				"Two", "http://localhost/two", "two", "no-such-cover.png", "Three", "http://localhost/three", "three", "no-such-cover.png"));
			Form1 form = Start();
			MediaControl one = Tile(form, "pnlMedia", 0);
			// Waits up to 50 × 100 ms = 5 s for the first cover. Each pass pumps messages so work
			// posted back to the UI thread can run.
			for (int i = 0; i < 50 && Cover(one) == null; i++)
			{
				System.Threading.Thread.Sleep(100);
				Application.DoEvents();
			}
			Assert.Null(message);
			Assert.NotNull(one.Media);
			Assert.Equal(3, Find(form, "pnlMedia").Controls.Count);
			Assert.Equal("One", Find(one, "lblTitle").Text);
			Assert.Equal("About One", Find(one, "lblDescription").Text);
			Assert.Equal("http://localhost/one", Find(one, "linkLabel").Text);
			Assert.Equal(new Size(20, 30), one.Media.CoverFile.Size);
			Assert.Same(one.Media.CoverFile, Cover(one));
			// A cover file that does not exist still yields a 104 by 144 image.
			Assert.Equal(new Size(104, 144), Cover(Tile(form, "pnlMedia", 1)).Size);
			Assert.Equal(new Point(30, 10), one.Location);
			Assert.Equal(new Point(form.Width / 2, 10), Tile(form, "pnlMedia", 1).Location);
			Assert.Equal(new Point(30, 250), Tile(form, "pnlMedia", 2).Location);
			Assert.Equal(form.Width / 2 - 30, one.Width);
			form.Close();
		}

		[Fact]
		public void UnreadableListingShowsFolderListingAloneOrTheErrorAfterGoodRows()
		{
			// With an unreadable listing and an extension that matches nothing, only the folder
			// panel shows, with its placeholder text and no List button.
			WriteConfig("0", ".none", Path.Combine(Dir, "no-such-listing.xml"));
			Form1 form = Start();
			Assert.Null(message);
			Assert.Empty(form.Controls.Find("btnList", true));
			Assert.False(Find(form, "pnlMedia").Visible);
			Assert.True(Find(form, "pnlListing").Visible);
			Assert.Equal("No files found !", Find(form, "pnlListing").Controls[0].Text);
			form.Close();

			// The second row's relative URL should produce an "Error:" box mentioning URI, while
			// the row read before it is still shown.
			WriteConfig("0", ".none", WriteListing("Good", "http://localhost/good", "good", "", "Bad", "relative/url", "bad", ""));
			form = Start();
			Assert.StartsWith("Error:\n", message);
			Assert.Contains("URI", message);
			Assert.Equal("Good", Tile(form, "pnlMedia", 0).Media.Title);
			Assert.Single(Find(form, "pnlMedia").Controls);
			form.Close();
		}

		[Fact]
		public void FolderListingShowsMatchingFilesUnderTheProgramFolder()
		{
			string media = Path.Combine(Dir, "media");
			// Deleting first means files left by an interrupted run cannot add tiles.
			if (Directory.Exists(media)) Directory.Delete(media, true);
			Directory.CreateDirectory(Path.Combine(media, "sub"));
			File.WriteAllText(Path.Combine(media, "Film.AVI"), "");
			new Bitmap(20, 30).Save(Path.Combine(media, "Film.png"), System.Drawing.Imaging.ImageFormat.Png);
			File.WriteAllText(Path.Combine(media, "notes.txt"), "");
			File.WriteAllText(Path.Combine(media, "sub", "Clip.mpg"), "");
			// Expects Film.AVI to match ".avi" despite case, and sub/Clip.mpg to be found in a
			// subfolder. notes.txt and Film.png are not listed. Film.png becomes Film's 20 by 30
			// cover, while Clip gets the 104 by 144 default.
			WriteConfig("0", ".avi|.mpg", Path.Combine(Dir, "no-such-listing.xml"));
			Form1 form = Start();
			Assert.Equal(2, Find(form, "pnlListing").Controls.Count);
			MediaControl film = Tile(form, "pnlListing", 0);
			Assert.Equal("Film", film.Media.Title);
			Assert.Equal(Path.Combine(media, "Film.AVI"), film.Media.Description);
			Assert.Equal(new Size(20, 30), Cover(film).Size);
			MediaControl clip = Tile(form, "pnlListing", 1);
			Assert.Equal(Path.Combine(media, "sub", "Clip.mpg"), clip.Media.MediaPath);
			Assert.Equal(new Size(104, 144), Cover(clip).Size);
			form.Close();
			Directory.Delete(media, true);
		}

		[Fact]
		public void ListButtonShowsAndHidesTheFolderListing()
		{
			WriteConfig("0", ".none", WriteListing("One", "http://localhost/one", "one", ""));
			Form1 form = Start();
			Button btnList = (Button)Find(form, "btnList");
			Assert.False(Find(form, "pnlListing").Visible);
			btnList.PerformClick();
			Assert.True(Find(form, "pnlListing").Visible);
			btnList.PerformClick();
			Assert.False(Find(form, "pnlListing").Visible);
			form.Close();
		}

		[Fact]
		public void ClickingAnyPartOfATileStartsItsMediaAndClosesTheLauncher()
		{
			string plain = Path.Combine(Dir, "plain.txt");
			File.WriteAllText(plain, "");
			// Plain points at a text file and Runs at /bin/true. Clicking Plain should leave the
			// form open; clicking Runs should close it.
			WriteConfig("0", ".none", WriteListing("Plain", "http://localhost/plain", plain, "", "Runs", "http://localhost/runs", "/bin/true", ""));
			foreach (string part in new string[] { "", "picBox", "lblTitle", "lblDescription" })
			{
				Form1 form = Start();
				MediaControl plainTile = Tile(form, "pnlMedia", 0);
				// An empty part name means the click goes to the tile itself rather than a child.
				Raise(part == "" ? plainTile : Find(plainTile, part), "OnClick", EventArgs.Empty);
				Assert.False(form.IsDisposed, part);
				MediaControl runsTile = Tile(form, "pnlMedia", 1);
				Raise(part == "" ? runsTile : Find(runsTile, part), "OnClick", EventArgs.Empty);
				Assert.True(form.IsDisposed, part);
			}
		}

		[Fact]
		public void LinkOpensOnlyHttpAndGivesTheFocusBack()
		{
			// Mono starts a URL only as an executable file of that path: http:/localhost/open here.
			string work = Path.Combine(Path.GetTempPath(), "launcher-links");
			foreach (string scheme in new string[] { "http", "ftp" })
			{
				Directory.CreateDirectory(Path.Combine(work, scheme + ":", "localhost"));
				// For each scheme a script at <scheme>:/localhost/open creates "open.ran" beside
				// itself, so its file shows whether that URL was started.
				File.WriteAllText(Path.Combine(work, scheme + ":", "localhost", "open"), "#!/bin/sh\ntouch \"$0.ran\"\n");
				System.Diagnostics.Process.Start("chmod", "+x " + work + "/" + scheme + ":/localhost/open").WaitForExit();
			}
			WriteConfig("0", ".none", WriteListing("Web", "http://localhost/open", "web", "", "Ftp", "ftp://localhost/open", "ftp", ""));
			string current = Environment.CurrentDirectory;
			// The working directory becomes work so the URL path resolves under it.
			Environment.CurrentDirectory = work;
			Form1 form = Start();
			foreach (MediaControl tile in Find(form, "pnlMedia").Controls)
			{
				LinkLabel link = (LinkLabel)Find(tile, "linkLabel");
				// Focus is moved away first so the assertion shows that the link click moved it
				// back to the tile.
				Find(form, "btnList").Focus();
				Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
				Assert.Same(tile, form.ActiveControl);
			}
			for (int i = 0; i < 50 && !File.Exists(work + "/http:/localhost/open.ran"); i++) System.Threading.Thread.Sleep(100);
			// The directory is restored before asserting so a failure cannot leave it changed for
			// later tests.
			Environment.CurrentDirectory = current;
			Assert.True(File.Exists(work + "/http:/localhost/open.ran"));
			Assert.False(File.Exists(work + "/ftp:/localhost/open.ran"));
			Assert.False(form.IsDisposed);
			form.Close();
			Directory.Delete(work, true);
		}

		[Fact]
		public void PointerOverATileOrItsChildDrawsTheBorder()
		{
			WriteConfig("0", ".none", WriteListing("One", "http://localhost/one", "one", ""));
			Form1 form = Start();
			MediaControl tile = Tile(form, "pnlMedia", 0);
			foreach (Control part in new Control[] { tile, Find(tile, "picBox"), Find(tile, "lblTitle"), Find(tile, "lblDescription"), Find(tile, "linkLabel") })
			{
				Raise(part, "OnMouseEnter", EventArgs.Empty);
				Bitmap shot = new Bitmap(tile.Width, tile.Height);
				tile.DrawToBitmap(shot, new Rectangle(0, 0, tile.Width, tile.Height));
				// Pixel row 1 at the tile's horizontal middle lies on the border: SkyBlue while
				// the pointer is over it, Navy after it leaves.
				Assert.Equal(Color.SkyBlue.ToArgb(), shot.GetPixel(tile.Width / 2, 1).ToArgb());
				Raise(part, "OnMouseLeave", EventArgs.Empty);
				tile.DrawToBitmap(shot, new Rectangle(0, 0, tile.Width, tile.Height));
				Assert.Equal(Color.Navy.ToArgb(), shot.GetPixel(tile.Width / 2, 1).ToArgb());
			}
			form.Close();
		}

		[Fact]
		public void EscapeOrExitInTheMenuEndsTheProgram()
		{
			WriteConfig("0", ".none", "");
			Form1 form = Start();
			// Releasing Escape should end the program and dispose the form.
			Raise(form, "OnKeyUp", new KeyEventArgs(Keys.Escape));
			Assert.True(form.IsDisposed);

			form = Start();
			// The first item of the media panel's context menu should also end the program.
			Find(form, "pnlMedia").ContextMenu.MenuItems[0].PerformClick();
			Assert.True(form.IsDisposed);
		}
	}
}
