/*
 * Shows a bounded, newest-first strip of image slides in a FlowLayoutPanel. Connect must run
 * before any Add: it stores the panel and hooks its ControlAdded event so each added slide is
 * scrolled into view. The string overloads of Add build a SlideImage from a Base64 string or a
 * file path and pass it to the SlideImage overload. That overload moves to the panel's thread,
 * evicts the oldest slide once Size is reached, and inserts the new one at the front.
 */
using Quasaren.Forms.CalviMex.Controls;
using Quasaren.Forms.CalviMex.Interfaces;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Quasaren.Forms.CalviMex.Manager
{
	public class SlideManager<T> : SlideImageControler
		where T : SlideImage
	{
		private FlowLayoutPanel sliderPanel;
		public SlideImage ActiveSlideImage { get; set; }

		public SlideManager(int size)
		{
			Size = size;
		}

		public int Size { get; private set; }

		public void Connect(FlowLayoutPanel panel)
		{
			sliderPanel = panel;
			sliderPanel.ControlAdded += Scroll;
		}

		private void Scroll(object sender, ControlEventArgs e)
		{
			sliderPanel.ScrollControlIntoView(e.Control);
		}

		public void Clear()
		{
			if (sliderPanel != null)
				sliderPanel.Controls.Clear();
		}

		public void Add(string imageAs64Base, string description, Color color, DateTime timeStamp)
		{
			Add(new SlideImage(Base64ToImage(imageAs64Base), description, color, timeStamp, this));
		}

		public void Add(string file)
		{
			Add(new SlideImage(file, this));
		}

		private delegate void SafeCallDelegate(SlideImage slide);

		public void Add(SlideImage slide)
		{
			try
			{
				// Calls from another thread are re-sent through Invoke to this same method. If
				// Connect was never called, sliderPanel is null and the resulting exception is
				// only logged by the catch below.
				if (sliderPanel.InvokeRequired)
				{
					SafeCallDelegate d = new SafeCallDelegate(Add);
					sliderPanel.Invoke(d, new object[] { slide });
				}
				else
				{
					// Each new slide goes to index 0, so the last control is the oldest. For
					// example, with Size 3 and three slides shown, a fourth Add removes the
					// control at index 2 and disposes its PictureBox images before adding the new
					// slide.
					if (sliderPanel.Controls.Count >= Size)
					{
						Control oldest = sliderPanel.Controls[sliderPanel.Controls.Count - 1];
						sliderPanel.Controls.Remove(oldest);
						foreach (Control child in oldest.Controls)
							if (child is PictureBox && ((PictureBox)child).Image != null)
								((PictureBox)child).Image.Dispose();
						oldest.Dispose();
					}

					sliderPanel.Controls.Add(slide);
					sliderPanel.Controls.SetChildIndex(slide, 0);
				}
			}
			catch (System.Exception ex)
			{
				Console.WriteLine("ImageEventsCtrl " + ex.Message);
			}
		}

		public Image Base64ToImage(string base64String)
		{
			try
			{
				// Convert Base64 String to byte[]
				byte[] imageBytes = Convert.FromBase64String(base64String);
				// The stream stays open for the image's lifetime, as Image.FromStream requires.
				var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
				// Convert byte[] to Image
				return Image.FromStream(ms, true);
			}
			catch (Exception)
			{
				// A malformed Base64 string or unreadable image data gives null, which the first
				// Add overload passes on to the SlideImage constructor.
				return null;
			}
		}
	}
}
