/*
 * Window settings with windowed 640x480 defaults. Form1_Load sets FullScreen from config.xml and
 * replaces the size only in windowed mode.
 */
namespace VideoLauncher
{
	public class Options
	{
		private bool _fullscreen;
		private int _sizeWidth;
		private int _sizeHeight;
		private string _backgroundImage = "";
	
		public Options()
		{
			_fullscreen = false;
			_sizeWidth  = 640;
			_sizeHeight = 480;
		}
		private string BackGroundImage 
		{
			get { return _backgroundImage; }
			set { _backgroundImage = value; }
		}

		public bool FullScreen 
		{
			get { return _fullscreen; }
			set { _fullscreen = value; }
		}

		public int SizeWidth 
		{
			get { return _sizeWidth; }
			set { _sizeWidth = value; }
		}

		public int SizeHeight
		{
			get { return _sizeHeight; }
			set { _sizeHeight = value; }
		}
	}
}
