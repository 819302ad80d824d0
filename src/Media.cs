/*
 * Holds one item's title, description, launch path, optional link and cover image. Form1 fills it
 * and MediaControl displays it.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VideoLauncher
{
	public class Media
	{
		private string _title;
		/// <summary>
		/// Null until a cover is assigned. MediaControl keeps its current picture while it is null,
		/// and LoadListing uses null to start a background load.
		/// </summary>
		private Image _coverFile;
		private Uri _url;
		private string _description;
		private string _mediaPath;
		private ArrayList _media;
		private int _indexArray;

		public Media()
		{
			_title			= string.Empty;
			_coverFile		= null;
			_url			= null;
			_description	= string.Empty;
			_mediaPath		= string.Empty;
			_media			= new ArrayList();
			_indexArray		= 0;
		}

		public int Count
		{
			get { return _indexArray; } 
		}

		public ArrayList CollectionOfMedia 
		{
			get { return _media; } 
		}

		public string MediaPath
		{
			get { return _mediaPath; } 
			set { _mediaPath = value; }
		}

		public string Title
		{
			get { return _title; } 
			set { _title = value; }
		}

		public System.Drawing.Image CoverFile
		{
			get { return _coverFile; }
			set { _coverFile = value; }
		}

		public Uri Url 
		{
			get { return _url; } 
			set { _url = value; }
		}
		public string Description 
		{
			get { return _description; }
			set { _description = value; }
		}

	}
}
