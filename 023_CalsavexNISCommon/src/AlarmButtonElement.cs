/*
 * A clickable panel button that opens a configured panel on a numbered monitor (outside edit mode)
 * and shows a monitor preview on hover; it can also blink between its normal background and an
 * alarm gradient. Init must run first: it installs the WPF button, wires the handlers, builds the
 * alarm brush and captures the normal background as Entry. Blink, called from OnLoad when a listed
 * alarm's device maps to PanelId, sets currentlyBlinking, creates a fresh AlarmFrame and registers
 * the element with its parent panel's animation. Each AnimateElement call asks that frame to
 * produce a step, which SetFrame applies on the UI thread. OnAlarmCommit clears the blink and
 * restores Entry.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
	[Serializable()]
	public class AlarmButtonElement : ButtonElement, IAlarmCommit, IAnimatableElement
	{
		/// <summary>
		/// Normal background captured in Init; restored by SetBrushOnButton and by SetFrame when
		/// the frame says Restore.
		/// </summary>
		[NonSerialized]
		private Brush Entry;
		[NonSerialized]
		private Brush CurrentEntry;
		[NonSerialized]
		private Brush AlarmEntry;
		/// <summary>
		/// Replaced on each Blink, so SetFrame calls queued for an older frame fail the identity
		/// check and change nothing; volatile because it is read from the animation side and the UI
		/// thread.
		/// </summary>
		[NonSerialized]
		protected volatile AlarmableElement.AlarmFrame _alarmFrame = default(AlarmableElement.AlarmFrame);

		[UserPropertyPanels("Panel")]
		public long PanelId
		{
			get;
			set;
		}

		[UserPropertyNumeric("MonitorNb", 1, 6, 1)]
		public int MonitorNb
		{
			get;
			set;
		}

		[UserPropertyBoolean("DisableMonitorPreview")]
		public bool DisableMonitorPreview
		{
			get;
			set;
		}

		public AlarmButtonElement()
		{
		}

		public bool currentlyBlinking
		{
			get; set;
		}

		/// <summary>
		/// Each channel comes from the client blinking-colour settings, and the gradient's second
		/// stop is that channel minus 50, clamped at 0; e.g. red 30 gives 0, red 200 gives 150. The
		/// subtraction is done in int, so the negative test works before the byte conversion.
		/// </summary>
		void CreateAlarmEntry()
		{
			var redInitValue = Convert.ToByte(ClientSide.ClientSide.Instance.RedButtonBlinkingColor);
			var greenInitValue = Convert.ToByte(ClientSide.ClientSide.Instance.GreenButtonBlinkingColor);
			var blueInitValue = Convert.ToByte(ClientSide.ClientSide.Instance.BlueButtonBlinkingColor);

			byte redOffsetValue = redInitValue - 50 < 0 ? (byte)0 : Convert.ToByte(redInitValue - 50);
			byte greenOffsetValue = greenInitValue - 50 < 0 ? (byte)0 : Convert.ToByte(greenInitValue - 50);
			byte blueOffsetValue = blueInitValue - 50 < 0 ? (byte)0 : Convert.ToByte(blueInitValue - 50);

			// Angle 90 runs the gradient from the configured colour at the top to the darker
			// colour at the bottom.
			AlarmEntry = new LinearGradientBrush(Color.FromRgb(redInitValue, greenInitValue, blueInitValue), Color.FromRgb(redOffsetValue, greenOffsetValue, blueOffsetValue), 90d);
		}

		/// <summary>
		/// Only this constructor sets MonitorNb to 1; the parameterless one leaves it at 0.
		/// </summary>
		public AlarmButtonElement(bool generateId)
			: base(generateId)
		{
			MonitorNb = 1;
		}

		public override void Init(VisualElementInitParameters initParameters)
		{
			WPFElement = new global::Common.Server.Visualization.VisualElements.AlarmButton.AnButton();
			base.Init(initParameters);
			MyButton.Click += button_Click;
			MyButton.MouseEnter += MyButton_MouseEnter;
			MyButton.MouseLeave += MyButton_MouseLeave;

			CreateAlarmEntry();
			_alarmFrame = new AlarmableElement.AlarmFrame();

			// Read after base.Init, so Entry is the background the button has at that point.
			Entry = MyButton.Background;
			CurrentEntry = MyButton.Background;
		}

		public override void OnLoad()
		{
			if (!imageIndexElement.defaultValue)
			{
				long imageIndex = imageIndexElement.number;
				LoadBitmapById(imageIndex);
			}

			var isControlActive = false;

			// Stops at the first alarm whose device maps to this button's panel; a null panel-id
			// list is skipped.
			foreach (var item in ClientSide.Visualization.Instance.AlarmList)
			{
				var PanelIds = ClientSide.UserPanels.Instance.GetIdsOfPanelsInAlarm(item.DeviceId);
				if (PanelIds != null && PanelIds.Contains(this.PanelId))
				{
					isControlActive = true;
					break;
				}
			}

			if (isControlActive)
			{
				Blink();
			}
		}

		void button_Click(object sender, RoutedEventArgs e)
		{
			if (!editedShownPanel.InEditMode)
			{
				// A PanelId of 0 means no panel is attached, so a message is shown instead of
				// opening one.
				if (PanelId == 0)
				{
					ClientSide.ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["No panel attached"]);
					return;
				}

				ClientSide.Visualization.Instance.OpenPanelOnMonitor(PanelId, TargetPanelMode.DontChange, MonitorNb);
			}
		}

		private void MyButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (!DisableMonitorPreview)
				ClientSide.Screens.ShowScreenPreview(MonitorNb);
		}

		void MyButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (!DisableMonitorPreview)
				ClientSide.Screens.HideScreenPreview(MonitorNb);
		}

		public void Blink()
		{
			if (!ClientSide.ClientSide.Instance.isButtonBlinkingEnabled)
			{
				Utilities.LogsTools.AddLogToFile("Blinking didnt start either because client disabled blinking in client settings");
			}

			// The currentlyBlinking guard keeps a second call from restarting an animation already
			// running.
			if (currentlyBlinking == false && ClientSide.ClientSide.Instance.isButtonBlinkingEnabled)
			{
				try
				{
					if (MyButton != null)
					{	
						CreateAlarmEntry();
						currentlyBlinking = true;
						// A new frame makes any SetFrame still queued for the previous frame a
						// no-op.
						_alarmFrame = new AlarmableElement.AlarmFrame();

						StartAnimation();
					}
				}
				catch (Exception ex)
				{
					Utilities.LogsTools.AddLogToFile("Blinking on start error " + ex.Message);
				}
			}
		}

		protected void StartAnimation()
		{
			// Without a parent panel there is nothing to register with, so the call does nothing.
			ShownPanel shownPanel = ParentShownPanel;
			if (shownPanel != null)
			{
				shownPanel.StartElementAnimation(this);
			}
		}

		protected void StopAnimataion()
		{
			ShownPanel shownPanel = ParentShownPanel;
			if (shownPanel != null)
			{
				shownPanel.StopElementAnimation(this);
			}
		}

		public void OnAlarmCommit(ILogAdapter alarm)
		{
            #region Unblink all buttons

            // An empty alarm list stops the blinking whatever PanelId is.
            if (ClientSide.Visualization.Instance.AlarmList.Count == 0)
			{
				currentlyBlinking = false;
				StopAnimataion();
				SetBrushOnButton(DispatcherPriority.Background, false);
				return;
			}
            #endregion

            // Otherwise blinking stops only when the committed alarm has a nonzero DeviceId whose
            // panels include PanelId.
            if (currentlyBlinking && alarm.DeviceId != 0)
			{
				var PanelIds = ClientSide.UserPanels.Instance.GetIdsOfPanelsInAlarm(alarm.DeviceId);

				if (PanelIds != null && PanelIds.Contains(this.PanelId))
				{
					currentlyBlinking = false;
					StopAnimataion();
					SetBrushOnButton(DispatcherPriority.Background, false);
				}
			}
		}

		/// <summary>
		/// Off the UI thread it re-posts itself with the same arguments; alarm true selects
		/// AlarmEntry and hides the image, false restores Entry and shows it.
		/// </summary>
		private void SetBrushOnButton(DispatcherPriority priority, bool alarm)
		{
			Brush brush = Entry;
			Visibility visibility = System.Windows.Visibility.Visible;
			if (alarm)
			{
				brush = AlarmEntry;
				visibility = System.Windows.Visibility.Collapsed;
			}

			if (MyButton != null)
			{
				if (!MyButton.Dispatcher.CheckAccess())
				{
					MyButton.Dispatcher.BeginInvoke(priority, new Action<DispatcherPriority, bool>(SetBrushOnButton), priority, alarm);
				}
				else
				{
					MyButton.Background = brush;
					MyButton.im.Visibility = visibility;
				}
			}
		}

		/// <summary>
		/// The image is toggled only when a non-default image is set; the background follows the
		/// frame's Restore flag.
		/// </summary>
		protected void SetFrame(DispatcherPriority priority, AlarmableElement.AlarmFrame frame)
		{
			if (MyButton != null)
			{
				if (!MyButton.Dispatcher.CheckAccess())
				{
					MyButton.Dispatcher.BeginInvoke(priority, new Action<DispatcherPriority, AlarmableElement.AlarmFrame>(SetFrame), priority, frame);
				}
				else if (frame == _alarmFrame && _alarmFrame.Consume())
				{
					if (!imageIndexElement.defaultValue)
					{
						if (MyButton.im.Visibility == Visibility.Collapsed)
						{
							MyButton.im.Visibility = Visibility.Visible;
						}
						else
						{
							MyButton.im.Visibility = Visibility.Collapsed;
						}
					}
					MyButton.Background = (_alarmFrame.Restore ? Entry : AlarmEntry);
				}
			}
		}

		private void UpdateButtonImage()
		{
			// The volatile field is read once, so the null test, Produce and SetFrame all use the
			// same frame.
			AlarmableElement.AlarmFrame currentFrame = _alarmFrame;
			if (currentFrame != null && currentFrame.Produce())
			{
				SetFrame(DispatcherPriority.Background, currentFrame);
			}
		}

		public void AnimateElement()
		{
			// Once blinking has been cleared the element unregisters itself, but still runs one
			// more UpdateButtonImage step.
			if (currentlyBlinking == false)
			{
				StopAnimataion();
			}
			UpdateButtonImage();
		}

		/// <summary>
		/// Muting leaves the button's blinking unchanged.
		/// </summary>
		public void OnMuteAlarm(ILogAdapter al)
		{
		}
	}
}
