/*
 * Turns ValbeBex response frames for one door into access events. The constructor creates a reader
 * builder for each reader of the door and re-raises their AccessResolved events as its own. Frames
 * are dispatched by event type. Card and PIN frames go only to the reader at the frame position.
 * Button, relay and command-result frames are offered to every reader, and the door may add an
 * event of its own.
 */
using ZENRIREN.Core.Communication;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;
using Server.Core.WeekSchedules;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessEvents;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Events.AccessEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Server.Core.Devices.ValbeBex
{
	internal class DoorEventBuilder
		: IValbeBexEventBuilder
	{
		public event EventHandler<AccessEventArgs> AccessResolved;

		public DoorEventBuilder(ValbeBexEventBuilder builder, ValbeBexDoor door)
		{
			Builder = builder;
			Door = door;
			Builders = new List<ValbeBexReaderEventBuilder>();
			SyncRoot = new object();
			// Readers are matched by ParentId, so a door with no readers makes every card and PIN
			// frame return false.
			var readers = Builder.GetElements<ValbeBexReader>()
				.Where(r => r.ParentId == Door.Id);

			foreach (var reader in readers)
			{
				var readerBuilder = new ValbeBexReaderEventBuilder(this, reader);
				Builders.Add(readerBuilder);
				// Forwarding goes through OnReaderAccessResolved, so subscribers see this door
				// builder as sender for reader results too.
				readerBuilder.AccessResolved += OnReaderAccessResolved;
			}
		}

		private void OnReaderAccessResolved(object sender, AccessEventArgs e)
		{
			OnAccessResolved(e);
		}

		public object SyncRoot { get; private set; }

		public ValbeBexDoor Door { get; private set; }

		public ValbeBexEventBuilder Builder { get; private set; }

		private List<ValbeBexReaderEventBuilder> Builders { get; set; }

		private User Operator { get; set; }

		private Order Command { get; set; }

		/// <summary>
		/// Every reader builder is offered the command, without stopping at the first one that
		/// accepts it, and the result is true if any accepted it.
		/// </summary>
		public bool Add(User @operator, IValbeBexSettableDoor door, Order command)
		{
			var result = false;
			foreach (var builder in Builders)
			{
				if (builder.Add(@operator, Door, command))
				{
					result = true;
				}
			}

			return result;
		}

		public bool Add(IValbeBexResponseFrameEvent frame)
		{
			bool result;
			switch (frame.EVENT_TYPE)
			{
				case VALBEBEX_RESPONSE_EVENT_TYPE.CARD:
					result = ProccessCard(frame, true);
					break;

				case VALBEBEX_RESPONSE_EVENT_TYPE.CARD_WITH_PIN:
					result = ProccessCard(frame, false);
					break;

				case VALBEBEX_RESPONSE_EVENT_TYPE.PIN_FOLLOWED_BY_STAR_OR_HASH:
					result = ProcessCode(frame, true);
					break;

				case VALBEBEX_RESPONSE_EVENT_TYPE.PIN_NOT_FOLLOWED_BY_STAR_OR_HASH:
					result = ProcessCode(frame, false);
					break;

				case VALBEBEX_RESPONSE_EVENT_TYPE.BUTTON:
					result = ProcesButton(frame);
					break;

				case VALBEBEX_RESPONSE_EVENT_TYPE.RESULT_OF_COMMAND_PC_392_058:
					result = ProcessDoorCode(frame);
					break;

				case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY:
					result = ProccessRelay(frame);
					break;

				// Frame types not listed here are ignored and reported as not handled.
				default:
					result = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Returns the first builder whose reader number equals the frame position, or null when
		/// none matches.
		/// </summary>
		private ValbeBexReaderEventBuilder GetBuilderFromReader(IValbeBexResponseFrameEvent frame)
		{
			foreach (var builder in Builders)
			{
				if (builder.Reader.Nb == frame.POSITION)
				{
					return builder;
				}
			}

			return null;
		}

		private bool ProccessCard(IValbeBexResponseFrameEvent frame, bool isDenied)
		{
			var builder = GetBuilderFromReader(frame);
			if (builder == null)
			{
				return false;
			}

			return builder.Add(frame);
		}

		private void OnAccessResolved(AccessEventArgs e)
		{
			AccessResolved?.Invoke(this, e);
		}

		/// <summary>
		/// Same routing as ProccessCard: only the reader at the frame position sees the frame.
		/// </summary>
		private bool ProcessCode(IValbeBexResponseFrameEvent frame, bool isDenied)
		{
			var builder = GetBuilderFromReader(frame);
			if (builder == null)
			{
				return false;
			}

			return builder.Add(frame);
		}

		private bool ProcessDoorCode(IValbeBexResponseFrameEvent frame)
		{
			// Jednako kao vrata doprinose pokretanju davanja pristupa na čitačima na tim vratima,
			// tako i čitači doprinose pokretanju davanja pristupa na istim vratima (kao da su na tim čitačima
			// vrata registrovana).
			foreach (var builder in Builders)
			{
				builder.Add(frame);
			}
			// After every reader has seen the frame, the door always raises its own event with the
			// frame's card number and time, whatever the readers returned.
			var context = new DeviceContext(Builder.Torlaren, Door.Id, false, frame.CARD_NB);
			var e = CreateEvent(context, frame.DATE_TIME);
			OnAccessResolved(new AccessEventArgs(e));
			return true;
		}

		private bool ProcesButton(IValbeBexResponseFrameEvent frame)
		{
			AccessEvent e = null;
			var result = false;

			foreach (var builder in Builders)
			{
				if (builder.Add(frame))
				{
					result = true;
				}
			}

			// The door reports the press itself only when no reader builder accepted the frame;
			// the method returns true in both cases.
			if (!result)
			{
				var context = new DeviceContext(Builder.Torlaren, Door.Id, true, 0);
				e = CreateEvent(context, frame.DATE_TIME);
			}

			if (e != null)
			{
				OnAccessResolved(new AccessEventArgs(e));
			}

			return true;
		}

		private bool ProccessRelay(IValbeBexResponseFrameEvent frame)
		{
			var result = false;
			foreach (var builder in Builders)
			{
				if (builder.Add(frame))
				{
					result = true;
				}
			}

			OperatorContext context = null;
			// Fires only when the relay state is true, no reader claimed the frame and an operator
			// is recorded; clearing Operator makes it fire once per recorded operator.
			if (frame.STATE && !result && Operator != null)
			{
				context = new OperatorContext(Builder.Torlaren, Door.Id, false, Operator.Id);
				Operator = null;
				var e = CreateEvent(context, DateTime.Now);
				OnAccessResolved(new AccessEventArgs(e));
			}

			return true;
		}

		public ValbeBexWeekScheduleCore GetDoorSchedule()
		{
			// Falls back to the week schedule with id 301 when the door's normal-open schedule is
			// not found.
			var schedule = Builder.WeekSchedules.Get(Door.NormalOpenAccessScheduleId);

			if (schedule == null)
				schedule = Builder.WeekSchedules.Get(301);

			return schedule.GetWeekSchedule<ValbeBexWeekScheduleCore>();
		}

		private AccessEvent CreateEvent(AccessContext context, DateTime time)
		{
			var e = new AccessEvent(context);
			// RegisteredDate is the time the server built the event, while ExecutionDate is the
			// time passed in.
			e.RegisteredDate = DateTime.Now;
			e.Id = Builder.LogIdProvider.CreateId();
			e.ExecutionDate = time;
			return e;
		}
	}
}
