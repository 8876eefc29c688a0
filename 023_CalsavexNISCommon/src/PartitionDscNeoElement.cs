/*
 * Mimic element for a DscNeoPartition that picks one image from the partition's active states.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Partition elements present into the mimic
	/// </summary>
	[Serializable]
	public class PartitionDscNeoElement : AlarmableElement, IImages
	{
		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("alarm");
			bitmapEntries.Add("armed");
			bitmapEntries.Add("unarmed");
			// The file name is given explicitly because it differs from the key; the other keys
			// use the key followed by ".png".
			bitmapEntries.Add("notReady", "notready.png");
			bitmapEntries.Add("entry");
			bitmapEntries.Add("exit");
			bitmapEntries.Add("test");
			bitmapEntries.Add("quickExit");
		}

		public PartitionDscNeoElement()
		{
			this.ImagePath = "PartitionDscNeo\\";
			this.ImageFolder = "Default";
		}

		/// <summary>
		/// Chains to the parameterless constructor so the image path and folder are set before the
		/// partition is attached.
		/// </summary>
		public PartitionDscNeoElement(DscNeoPartition partition) : this()
		{
			this.appObject = partition;
		}

		protected override BitmapImage NormalImage
		{
			get
			{
				return this.ObtainImage("unarmed");
			}
		}

		/// <summary>
		/// States are checked in a fixed priority: entry delay, exit delay, quick exit, not ready,
		/// alarm, armed, test, then the unarmed image. For example, an armed partition in entry
		/// delay shows "entry", and an armed one in alarm shows AlarmImage.
		/// </summary>
		protected override void RedrawAction()
		{
			if (HasActive(State.entryDelay))
			{
				this.SetImageSourceAsync(this.ObtainImage("entry"));
			}
			else
			{
				if (HasActive(State.exitDelay))
				{
					this.SetImageSourceAsync(this.ObtainImage("exit"));
				}
				else
				{
					if (HasActive(State.quickExit))
					{
						this.SetImageSourceAsync(this.ObtainImage("quickExit"));
					}
					else
					{
						if (HasActive(State.notReady))
						{
							this.SetImageSourceAsync(this.ObtainImage("notReady"));
						}
						else
						{
							if (HasActive(State.alarm))
							{
								this.SetImageSourceAsync(this.AlarmImage);
							}
							else
							{
								if (HasActive(State.armed))
								{
									this.SetImageSourceAsync(this.ObtainImage("armed"));
								}
								else
								{
									if (HasActive(State.test))
									{
										this.SetImageSourceAsync(this.ObtainImage("test"));
									}
									else
									{
										this.SetImageSourceAsync(this.NormalImage);
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
