/*
 * Shows one Media as a card with cover, title, description and an optional link. Clicking anywhere
 * except the link starts MediaPath and, if that succeeds, quits the application. Hovering draws a
 * rounded SkyBlue border. The Media setter is the only place that copies data into the child
 * controls, so a changed Media shows only once it is reassigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;


namespace VideoLauncher
{
	public class MediaControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox picBox;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblDescription;
		private LinkLabel linkLabel;
		private Media _media;
		private bool _drawBorder = false;
		private System.ComponentModel.Container components = null;

		public MediaControl()
		{
			InitializeComponent();

			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

			// The child controls cover most of the card, and entering one raises MouseLeave on the
			// card. Hooking the children too keeps the border drawn while the pointer is over
			// them.
			foreach (Control item in this.Controls)
			{
				item.MouseEnter += new EventHandler(this.MediaControl_MouseEnter);
				item.MouseLeave += new EventHandler(this.MediaControl_MouseLeave);
			}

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

		public Media Media 
		{
			get {	return _media; }
			set
			{
				_media  = value; 
				lblTitle.Text = _media.Title;
				// A null cover keeps whatever picture is already shown, so a tile stays blank
				// until LoadImage reassigns Media with its loaded cover.
				if (_media.CoverFile != null) picBox.Image = _media.CoverFile;

				lblDescription.Text = _media.Description;
				// With no Url the link is hidden, and nothing here makes it visible again.
				if (_media.Url != null) linkLabel.Text = _media.Url.ToString();
				else linkLabel.Visible = false;
			}
		}

		private void InitializeComponent()
		{
			this.picBox = new System.Windows.Forms.PictureBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// picBox
			// 
			this.picBox.Location = new System.Drawing.Point(16, 56);
			this.picBox.Name = "picBox";
			this.picBox.Size = new System.Drawing.Size(104, 144);
			this.picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBox.TabIndex = 0;
			this.picBox.TabStop = false;
			this.picBox.Click += new System.EventHandler(this.picBox_Click);
			this.picBox.Paint += new System.Windows.Forms.PaintEventHandler(this.picBox_Paint);
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(16, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(320, 32);
			this.lblTitle.TabIndex = 1;
			this.lblTitle.Click += new System.EventHandler(this.lblTitle_Click);
			// 
			// lblDescription
			// 
			this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblDescription.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDescription.ForeColor = System.Drawing.Color.White;
			this.lblDescription.Location = new System.Drawing.Point(128, 56);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(208, 144);
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Click += new System.EventHandler(this.lblDescription_Click);
			// 
			// linkLabel
			// 
			this.linkLabel.ForeColor = System.Drawing.Color.White;
			this.linkLabel.LinkColor = System.Drawing.Color.White;
			this.linkLabel.Location = new System.Drawing.Point(16, 208);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(320, 16);
			this.linkLabel.TabIndex = 3;
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// MediaControl
			// 
			this.BackColor = System.Drawing.Color.Navy;
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.picBox);
			this.Name = "MediaControl";
			this.Size = new System.Drawing.Size(344, 232);
			this.Click += new System.EventHandler(this.MediaControl_Click);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MediaControl_Paint);
			this.MouseEnter += new System.EventHandler(this.MediaControl_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.MediaControl_MouseLeave);
			this.ResumeLayout(false);

		}

		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Only http links are opened; https and other schemes are ignored, and Start failures
			// are swallowed. Focus returns to the card either way.
			if (_media.Url.Scheme == Uri.UriSchemeHttp) 
			{
				Process proc = new Process();
				proc.StartInfo.FileName = _media.Url.ToString();
				try
				{
					proc.Start(); 
					proc.Close();
					proc.Dispose();
				}
				catch
				{}
			}
			base.Focus();
		}

		private void MediaControl_MouseEnter(object sender, System.EventArgs e)
		{
			_drawBorder = true;
			base.Invalidate();
		}

		private void MediaControl_MouseLeave(object sender, System.EventArgs e)
		{
			_drawBorder = false;
			base.Invalidate();
		}

		private void MediaControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			
			if (_drawBorder)
			{
				SolidBrush brush = new SolidBrush(Color.SkyBlue);
				Pen pen = new Pen(brush, 3);
				// Subtracting 1 from Width and Height keeps the right and bottom edges of the path
				// inside the client area.
				DrawRoundRect(g, pen, 0, 0, base.Width - 1, base.Height - 1, 20);
				pen.Dispose();
				brush.Dispose();
			}
		
		}

		/// <summary>
		/// Builds a closed path of four straight edges and four quarter arcs, clockwise from the
		/// top edge, and strokes it. For radius 20 each corner arc lies in a 40x40 square. The
		/// overload below returns the same path without drawing it.
		/// </summary>
		public void DrawRoundRect(Graphics g, Pen p, float X, float Y, float width, float height, float radius)
		{
			GraphicsPath gp = new GraphicsPath();
			gp.AddLine(X + radius, Y, X + width - (radius * 2), Y);
			gp.AddArc(X + width - (radius * 2), Y, radius * 2, radius * 2, 270, 90);
			gp.AddLine(X + width, Y + radius, X + width, Y + height - (radius * 2));
			gp.AddArc(X + width - (radius * 2), Y + height - (radius * 2), radius * 2, radius * 2, 0, 90);
			gp.AddLine(X + width - (radius * 2), Y + height, X + radius, Y + height);
			gp.AddArc(X, Y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
			gp.AddLine(X, Y + height - (radius * 2), X, Y + radius);
			gp.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
			gp.CloseFigure();
			g.DrawPath(p, gp);
			gp.Dispose();
		}

		public System.Drawing.Drawing2D.GraphicsPath DrawRoundRect(Pen p, 
			float X, float Y, float width, float height, float radius)
		{
			System.Drawing.Drawing2D.GraphicsPath gp = new 
				System.Drawing.Drawing2D.GraphicsPath();
			gp.AddLine(X + radius, Y, X + width - (radius * 2), Y);
			gp.AddArc(X + width - (radius * 2), Y, radius * 2, radius * 2, 270, 90);
			gp.AddLine(X + width, Y + radius, X + width, Y + height - (radius * 2));
			gp.AddArc(X + width - (radius * 2), Y + height - 
				(radius * 2), radius * 2, radius * 2, 0, 90);
			gp.AddLine(X + width - (radius * 2), Y + height, X + radius, Y + height);
			gp.AddArc(X, Y + height - (radius * 2), radius * 2, 
				radius * 2, 90, 90);
			gp.AddLine(X, Y + height - (radius * 2), X, Y + radius);
			gp.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
			gp.CloseFigure();

			return gp;
		}

		private void picBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

			System.Drawing.Drawing2D.GraphicsPath objPath = new System.Drawing.Drawing2D.GraphicsPath();
			System.Drawing.Rectangle rc = picBox.ClientRectangle;

			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			System.Drawing.Pen thinPen = new System.Drawing.Pen(brush, 1);
			System.Drawing.Pen borderPen = new System.Drawing.Pen(brush, 3);
			// Each paint rebuilds the rounded path, strokes a 3-pixel black border just inside it,
			// and sets it as the picture box Region, which clips the image to rounded corners.
			System.Drawing.Drawing2D.GraphicsPath roundPath = DrawRoundRect(thinPen, 0, 0, rc.Width, rc.Height, 10);
			objPath.AddPath(roundPath, true);
			DrawRoundRect(e.Graphics, borderPen,0,0,rc.Width-1,rc.Height-1,10);
			picBox.Region =new System.Drawing.Region(objPath);
			roundPath.Dispose();
			borderPen.Dispose();
			thinPen.Dispose();
			brush.Dispose();
			objPath.Dispose();

		}

		private void MediaControl_Click(object sender, System.EventArgs e)
		{
			// The application quits only when Start does not throw; failures are swallowed so the
			// launcher stays open.
			Process proc = new Process();
			proc.StartInfo.FileName = _media.MediaPath;
			try
			{
				proc.Start(); 
				proc.Close();
				proc.Dispose();
				Application.Exit();
			}
			catch
			{}
		}

		private void picBox_Click(object sender, System.EventArgs e)
		{
			// Clicks on the picture, title and description all launch the media; the link label
			// has its own handler.
			MediaControl_Click(sender, e);
		}

		private void lblTitle_Click(object sender, System.EventArgs e)
		{
			MediaControl_Click(sender, e);
		}

		private void lblDescription_Click(object sender, System.EventArgs e)
		{
			MediaControl_Click(sender, e);
		}




	}
}
