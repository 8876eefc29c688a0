/*
 * Turns results received over a server connection into log entries and object state changes. Each
 * public or internal handler takes a MessageReceiveResult and resolves the sending object through
 * server.GetSender, falling back to the server itself. It then checks the action and body type.
 * Depending on the case it adds a DeviceLog or Alarm to Kernel.Instance, sets or clears states
 * such as alarmProgram or damage, switches a phone's connected state, or disconnects the server.
 * The only shared state is the server reference from the constructor, which is used both to
 * classify actions and as the default sender. Private helpers pull the Message out of outgoing or
 * incoming packages so that send, delete and result entries can quote its subject and body.
 */
using Logs.Enum;
using System;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Holds no state besides the server, so no handler depends on another having run first.
	/// </summary>
	public class UniteStateManager
	{
		/// <summary>
		/// Formatters that honour this attribute skip the field when serializing. The reference is
		/// set once in the constructor and never reassigned.
		/// </summary>
		[NonSerialized]
		UniteServer server;

		/// <summary>
		/// The server classifies actions (IsMessageRequest, IsSubscriptionStart and others) and is
		/// also the fallback sender in every handler, so it must be non-null before any handler
		/// runs.
		/// </summary>
		public UniteStateManager(UniteServer Serv)
		{
			server = Serv;
		}

		/// <summary>
		/// Branches on the kind of status, checked in this order: acceptance, then availability,
		/// then delivery; at most one branch runs. Within each branch, IsError separates failures
		/// from successes, and IsErrorRequireRestart separates failures that break a connection
		/// from those that are only logged. Called only from SetStatus, with ob already resolved to
		/// the sender or the server.
		/// </summary>
		void setLogByResponseStatus(CalreVan.Response.ResponseStatus s, CalreVan.MessageReceiveResult r, AppObject ob)
		{
			// Most entries below use the server message's generated date. The subscription start
			// and stop entries use the local clock instead.
			DateTime d = r.MessageFromServer.GeneratedDate;

			if (s.IsAcceptance)
			{
				if (s.IsError)
				{
					// s.Desc is used as a translation key, and command or subscription details are
					// appended to the translated text.
					string errText = Translation.dictionary.Instance[s.Desc];
					// A restart-level error on an action that is not a subscription action is
					// logged against the server, not the sender. It then breaks a connection: the
					// whole server when the sender resolved to the server, or just that phone for
					// a phone. Other sender types are logged but stay connected.
					if (s.IsErrorRequireRestart && !r.IsSubscriptionAction)
					{
						errText += " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
						DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, server, server.Name, errText, d, true);
						Kernel.Instance.AddLog(log);
						if (ob is UniteServer)
						{
							// Called with null because the entry carrying the error text was
							// already added above.
							server.DisconnectServer(null);
						}
						else if (ob is UnitePhone)
						{
							ob.SetConnectedState(false);
						}
					}
					else
					{
						// This branch covers non-restart errors and restart errors on subscription
						// actions. They are sorted by the action that was sent. Message requests
						// get an ошибкаПередачиСообщения entry prefixed with its type description.
						// Subscription actions get subscription-specific text. Every other action
						// gets a plain нетОбменаДанными entry.
						if (server.IsMessageRequest(r.ActionToServer))
						{
							errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
							DeviceLog logsend = new DeviceLog(LogType.ошибкаПередачиСообщения, ob, ob.Name, Log.GetTypeDescription(LogType.ошибкаПередачиСообщения) + errText, d, true);
							Kernel.Instance.AddLog(logsend);
						}
						else if (server.IsAnySubscriptionAction(r.ActionToServer))
						{
							// For a failed start, the text is built in this order: the translated
							// description, the translated "Subscription error", "Command
							// subscriptionStart", and finally the subscription name. The start and
							// stop checks are independent, so an action matching both would get
							// both suffixes.
							errText += " " + Translation.dictionary.Instance["Subscription error"];
							if (server.IsSubscriptionStart(r.ActionToServer))
							{
								errText += " " + Translation.dictionary.Instance["Command"] + " subscriptionStart";
							}
							if (server.IsSubscriptionStop(r.ActionToServer))
							{
								errText += " " + Translation.dictionary.Instance["Command"] + " subscriptionStop";
							}
							errText += " " + Translation.dictionary.Instance["Subscription"] + ": " + r.SubscriptionName;
							DeviceLog sublog = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, errText, d, true);
							Kernel.Instance.AddLog(sublog);
						}
						else
						{
							errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
							DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, errText, d, true);
							Kernel.Instance.AddLog(log);
						}
					}
				}
				else
				{
					// On a successful acceptance, subscription start and stop each get their own
					// entry against the server, stamped with DateTime.Now.
					if (r.IsSubscriptionAction)
					{
						if (server.IsSubscriptionStart(r.ActionToServer))
						{
							DeviceLog sublog = new DeviceLog(LogType.подпискаЗапущена, server, server.Name, Log.GetTypeDescription(LogType.подпискаЗапущена) + " " + r.SubscriptionName, DateTime.Now, true);
							if (sublog != null)
							{
                                Kernel.Instance.AddLog(sublog);
                            }
						}
						if (server.IsSubscriptionStop(r.ActionToServer))
						{
							DeviceLog sublog = new DeviceLog(LogType.подпискаОстановлена, server, server.Name, Log.GetTypeDescription(LogType.подпискаОстановлена) + " " + r.SubscriptionName, DateTime.Now, true);
							if (sublog != null)
							{
                                Kernel.Instance.AddLog(sublog);
                            }
						}
					}
					// For message requests to a phone or phone group, the sent message is
					// recovered from the outgoing item so the Отправлено entry can quote its title
					// and body. If it cannot be recovered, only the type description is logged.
					// Other sender types get no entry.
					if (ob is UnitePhone)
					{
						if (server.IsMessageRequest(r.ActionToServer))
						{
							CalreVan.OAXMLMessages.Message m = GetSendingMessage(r);
							string shortmsg = "";
							if (m != null)
							{
								shortmsg = " " + Translation.dictionary.Instance["Title"] + ": " + m.Subject + " " + Translation.dictionary.Instance["Message"] + ": " + m.Body;
							}
							DeviceLog log = new DeviceLog(LogType.Отправлено, ob, ob.Name, Log.GetTypeDescription(LogType.Отправлено) + shortmsg, d, true);
							Kernel.Instance.AddLog(log);
						}
					}
					else if (ob is UnitePhoneGroup)
					{
						if (server.IsMessageRequest(r.ActionToServer))
						{
							CalreVan.OAXMLMessages.Message m = GetSendingMessage(r);
							string shortmsg = "";
							if (m != null)
							{
								shortmsg = " " + Translation.dictionary.Instance["Title"] + ": " + m.Subject + " " + Translation.dictionary.Instance["Message"] + ": " + m.Body;
							}
							DeviceLog log = new DeviceLog(LogType.Отправлено, ob, ob.Name, Log.GetTypeDescription(LogType.Отправлено) + shortmsg, d, true);
							Kernel.Instance.AddLog(log);
						}
					}
				}
			}
			else if (s.IsAvailability)
			{
				// The availability and delivery branches handle errors the same way. A
				// restart-level error disconnects the server, but only while it is still
				// connected; for a connected phone it logs and then marks the phone disconnected.
				// Other senders are ignored. Non-restart errors are always logged.
				string errText = Translation.dictionary.Instance[s.Desc];
				if (s.IsError)
				{
					if (s.IsErrorRequireRestart)
					{
						if (ob is UniteServer)
						{
							errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
							// Because of this check, a repeated restart error does not call
							// DisconnectServer on a server that is already disconnected.
							if (server.IsConnected)
							{
								server.DisconnectServer(errText);
							}
						}
						else if (ob is UnitePhone)
						{
							if (ob.IsConnected)
							{
								errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
								DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, errText, d, true);
								Kernel.Instance.AddLog(log);
								ob.SetConnectedState(false);
							}
						}
					}
					else
					{
						errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
						DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, errText, d, true);
						Kernel.Instance.AddLog(log);
					}
				}
				else
				{
					// A successful availability status only updates a phone's state from its
					// status code, and only while both the server and that phone are connected.
					// Non-phone senders are ignored.
					if (server.IsConnected)
					{
						if (ob is UnitePhone ph)
						{
							if (ph.IsConnected)
							{
								ph.SetPhoneStateByCodeNumber(s.StatusCode, d);
							}
						}
					}
				}
			}
			else if (s.IsDelivery)
			{
				string errText = Translation.dictionary.Instance[s.Desc];
				if (s.IsError)
				{
					if (s.IsErrorRequireRestart)
					{
						if (ob is UniteServer)
						{
							errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
							if (server.IsConnected)
							{
								server.DisconnectServer(errText);
							}
						}
						else if (ob is UnitePhone)
						{
							if (ob.IsConnected)
							{
								errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
								DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, errText, d, true);
								Kernel.Instance.AddLog(log);
								ob.SetConnectedState(false);
							}
						}
					}
					else
					{
						errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
						DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, errText, d, true);
						Kernel.Instance.AddLog(log);
					}
				}
				else
				{
					// The text is built for every action, but a successful delivery produces a
					// Доставлено entry only for message requests.
					errText = errText + " " + Translation.dictionary.Instance["Command"] + " " + r.ActionToServer.ToString();
					if (server.IsMessageRequest(r.ActionToServer))
					{
						DeviceLog log = new DeviceLog(LogType.Доставлено, ob, ob.Name, errText, d, true);
						Kernel.Instance.AddLog(log);
					}
				}
			}
		}
		/// <summary>
		/// Maps a status-log severity to a log type. info and debug share one type; warning, error
		/// and critical each have their own. Any other level falls through and returns the zero
		/// value of LogType.
		/// </summary>
		LogType getLogTypeforLogStatus(CalreVan.OAXMLMessages.LogStatusLevel level)
		{
			LogType logtype = 0;
			switch (level)
			{
				case CalreVan.OAXMLMessages.LogStatusLevel.info:
				case CalreVan.OAXMLMessages.LogStatusLevel.debug:
					logtype = LogType.Информация;
					break;
				case CalreVan.OAXMLMessages.LogStatusLevel.warning:
					logtype = LogType.неисправность;
					break;
				case CalreVan.OAXMLMessages.LogStatusLevel.error:
					logtype = LogType.нетОбменаДанными;
					break;
				case CalreVan.OAXMLMessages.LogStatusLevel.critical:
					logtype = LogType.неисправностьСоединения;
					break;
			}
			return logtype;
		}

		/// <summary>
		/// Handles an incoming alarm. Because the sender falls back to the server, an unknown
		/// sender number still produces an entry. Nothing happens if the action is not an alarm or
		/// the body is not an Alarm.
		/// </summary>
		public void SetAlarm(CalreVan.MessageReceiveResult r)
		{
			AppObject ob = server.GetSender(r.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}

			if (server.IsAlarm(r.MessageFromServer.Action))
			{
				CalreVan.OAXMLMessages.Alarm alarm = r.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.Alarm;
				if (alarm != null)
				{
					// This initial value is always replaced. TryParseExact assigns either the
					// parsed value or default, and on failure the next line substitutes the
					// message date. The expected format is six two-digit fields separated by
					// colons: year, month, day, hour, minute, second. The null provider means the
					// current culture.
					DateTime t = DateTime.Now;
					// The format string is case-sensitive; when parsing fails the generated date
					// of the server message is used instead.
					if (!DateTime.TryParseExact(alarm.Time, "yy:MM:dd:HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out t))
					{
						t = r.MessageFromServer.GeneratedDate;
					}

					Log log = null;
					// When the result carries an error, a connection-fault entry is recorded
					// instead of the alarm content. The alarm state is still raised below.
					if (r.HasError)
					{
						log = new Alarm(LogType.неисправностьСоединения, ob, ob.Name, Log.GetTypeDescription(LogType.неисправностьСоединения), t);
					}
					else
					{
						// The text is the alarm type name, followed by a space and the description
						// when there is one.
						string str = alarm.Type.ToString() + (!string.IsNullOrEmpty(alarm.Description) ? (" " + alarm.Description) : "");
						// A present LowBattery element takes precedence over the alarm type when
						// choosing the log type.
						if (alarm.LowBattery != null)
						{
							log = new Alarm(LogType.низкийЗарядБатареи, ob, ob.Name, str, t);
						}
						else
						{
							// Alarm types not listed below keep the connection-fault type. relay
							// and timer share one type.
							LogType tlog = LogType.неисправностьСоединения;
							if (alarm.Type == CalreVan.OAXMLMessages.AlarmType.regular) { tlog = LogType.обычнаяТревога; }
							else if (alarm.Type == CalreVan.OAXMLMessages.AlarmType.medical) { tlog = LogType.медицина; }
							else if (alarm.Type == CalreVan.OAXMLMessages.AlarmType.fire) { tlog = LogType.пожар; }
							else if (alarm.Type == CalreVan.OAXMLMessages.AlarmType.security) { tlog = LogType.безопасность; }
							else if (alarm.Type == CalreVan.OAXMLMessages.AlarmType.relay || alarm.Type == CalreVan.OAXMLMessages.AlarmType.timer) { tlog = LogType.умныйДом; }
							else if (alarm.Type == CalreVan.OAXMLMessages.AlarmType.noConnectionAlert) { tlog = LogType.плохаяСвязь; }
                            log = new Alarm(tlog, ob, ob.Name, str, t);
						}
					}
					// Every parsed alarm both adds its entry and sets alarmProgram on the resolved
					// object, whether or not the result had an error.
					Kernel.Instance.AddLog(log);
					Kernel.Instance.SetState(ob, State.alarmProgram, true);
                }
			}
		}

		/// <summary>
		/// Logs the raw Data string of a UserData body, dated by the server message. Any other body
		/// type is ignored without an entry.
		/// </summary>
		public void SetUserDataMessage(CalreVan.MessageReceiveResult r)
		{
			AppObject ob = server.GetSender(r.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			CalreVan.OAXMLMessages.UserData ud = r.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.UserData;
			if (ud != null)
			{
				DeviceLog log = new DeviceLog(LogType.данныеПользователя, ob, ob.Name, ud.Data, r.MessageFromServer.GeneratedDate, true);
				Kernel.Instance.AddLog(log);
			}
		}

		/// <summary>
		/// An error result only marks a phone disconnected; servers and other objects are left
		/// unchanged. A successful response goes to OnAvailabilityResponse only while the server is
		/// connected and only for objects implementing IUniteElement, so the HasError value passed
		/// there is always false.
		/// </summary>
		public void SetAvailabilityResponse(CalreVan.MessageReceiveResult r)
		{
			AppObject ob = server.GetSender(r.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			CalreVan.OAXMLMessages.AvailabilityResponse ar = r.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.AvailabilityResponse;
			if (r.HasError)
			{
				if (ob is UnitePhone ph)
				{
					ph.SetConnectedState(false);
				}
			}
			else
			{
				if (server.IsConnected)
				{
					if (ar != null)
					{
						if (ob is IUniteElement ue)
						{
							ue.OnAvailabilityResponse(ar, r.MessageFromServer.GeneratedDate, r.HasError);
						}
					}
				}
			}
		}
		/// <summary>
		/// Entry point for status messages, dispatched by action. Response statuses go to
		/// setLogByResponseStatus. Log statuses become entries and damage state changes.
		/// Availability statuses go to the element. An action matching none of these is ignored.
		/// </summary>
		public void SetStatus(CalreVan.MessageReceiveResult r)
        {
			AppObject ob = server.GetSender(r.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			if (server.IsResponseStatus(r.MessageFromServer.Action))
			{
				CalreVan.Response.ResponseStatus s = r.MessageFromServer.ResponseStatus;
				if (s != null)
				{
					setLogByResponseStatus(s, r, ob);
				}
			}
			else if (server.IsLogStatus(r.MessageFromServer.Action))
			{
				CalreVan.OAXMLMessages.StatusLog slog = r.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.StatusLog;
				if (slog != null)
				{
					DeviceLog log = null;
					// The description is the status text, with the app-specific text and info
					// appended when that part is present.
					string descr = slog.Text;
					if (slog.AppSpec != null)
					{
						descr = descr + " " + slog.AppSpec.Text + " " + slog.AppSpec.Info;
					}
					LogType logtype = getLogTypeforLogStatus(slog.Level);
					// With the error flag set, warning, error and critical levels are logged by
					// severity. The remaining levels are handled by status code in the else
					// branch.
					if (r.HasError)
					{
						if (slog.Level == CalreVan.OAXMLMessages.LogStatusLevel.critical || slog.Level == CalreVan.OAXMLMessages.LogStatusLevel.error || slog.Level == CalreVan.OAXMLMessages.LogStatusLevel.warning)
						{
							log = new DeviceLog(logtype, ob, ob.Name, descr, r.MessageFromServer.GeneratedDate, true);
							// A lost connection on either the sender or receiver side disconnects
							// a phone. For any other object it raises damage once and replaces the
							// severity entry with a критическаяОшибка entry. If damage is already
							// active, the severity entry created above is kept.
							if (slog.Code == CalreVan.OAXMLMessages.LogStatusCode.senderNoConnection || slog.Code == CalreVan.OAXMLMessages.LogStatusCode.recieverNoConnection)
							{
								UnitePhone ph = ob as UnitePhone;
								if (ph != null)
								{
									ph.SetConnectedState(false);
								}
								else
								{
									if (!ob.HasActive(State.damage))
									{
										Kernel.Instance.SetState(ob, State.damage, true);
										log = new DeviceLog(LogType.критическаяОшибка, ob, ob.Name, descr, r.MessageFromServer.GeneratedDate, true);
									}
								}
							}
						}
						else
						{
							// For the remaining levels with a non-ok code, a central-restart
							// request in the app-specific part disconnects the server and adds no
							// entry. Otherwise an entry is logged by severity.
							if (slog.Code != CalreVan.OAXMLMessages.LogStatusCode.ok)
							{
								if (slog.AppSpec != null && slog.AppSpec.CentralRestart)
								{
									server.DisconnectServer(descr);
								}
								else
								{
									log = new DeviceLog(logtype, ob, ob.Name, descr, r.MessageFromServer.GeneratedDate, true);
								}
							}
							else
							{
								if (slog.Code == CalreVan.OAXMLMessages.LogStatusCode.ok)
								{
									// An ok code clears an active damage state and records a
									// restore entry. If no damage is active, nothing is logged.
									if (ob.HasActive(State.damage))
									{
										Kernel.Instance.SetState(ob, State.damage, false);
										log = new DeviceLog(LogType.случилосьВосстановление, ob, ob.Name, descr, r.MessageFromServer.GeneratedDate, true);
									}
								}
							}
						}
					}
					else
					{
						// Without the error flag, a phone that sends a log status is marked
						// connected again before the entry is chosen.
						UnitePhone ph = ob as UnitePhone;
						if (ph != null)
						{
							if (!ph.IsConnected)
							{
								ph.SetConnectedState(true);
							}
						}
						// Here a non-ok code always produces an entry, whatever the level. A level
						// with no mapping gives LogType zero.
						if (slog.Code != CalreVan.OAXMLMessages.LogStatusCode.ok)
						{
							log = new DeviceLog(logtype, ob, ob.Name, descr, r.MessageFromServer.GeneratedDate, true);
						}
						else
						{
							if (slog.Code == CalreVan.OAXMLMessages.LogStatusCode.ok)
							{
								if (ob.HasActive(State.damage))
								{
									Kernel.Instance.SetState(ob, State.damage, false);
									log = new DeviceLog(LogType.случилосьВосстановление, ob, ob.Name, descr, r.MessageFromServer.GeneratedDate, true);
								}
							}
						}
					}

					// log stays null when nothing needs recording, for example an ok code with no
					// active damage, or a central restart.
					if (log != null)
					{
						Kernel.Instance.AddLog(log);
					}
				}
			}

			else if (server.IsAvailabilityStatus(r.MessageFromServer.Action))
			{
				CalreVan.OAXMLMessages.AvailabilityStatus aval = r.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.AvailabilityStatus;
				if (aval != null)
				{
					// An error result logs the result's ErrorText. A successful status goes to the
					// element only while the server is connected.
					if (r.HasError)
					{
						DeviceLog logerr = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, r.ErrorText, r.MessageFromServer.GeneratedDate, true);
						if (logerr != null)
						{
							Kernel.Instance.AddLog(logerr);
						}
					}
					else
					{
						if (server.IsConnected)
						{
							if (ob is IUniteElement ue)
							{
								ue.OnAvailabilityStatus(aval, r.MessageFromServer.GeneratedDate, r.HasError);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the body as a Message when it is one, otherwise null. It is used both for
		/// incoming packages and for the data of the item that was sent.
		/// </summary>
		CalreVan.OAXMLMessages.Message GetMessage(CalreVan.Interfaces.IOAPXMLPackage e)
		{
			CalreVan.OAXMLMessages.Message msg = null;
			CalreVan.OAPServiceBody body = e.Body.OAService.MessageBody;
			if (body is CalreVan.OAXMLMessages.Message)
			{
				msg = body as CalreVan.OAXMLMessages.Message;
			}
			return msg;
		}

		/// <summary>
		/// Returns the Message nested inside a confirmation-request wrapper, or null when the body
		/// is of another type.
		/// </summary>
		CalreVan.OAXMLMessages.Message GetMessageWithRequest(CalreVan.Interfaces.IOAPXMLPackage e)
		{
			CalreVan.OAXMLMessages.Message msg = null;
			CalreVan.OAXMLMessages.MessageWithConfirmationRequest mrequired = e.Body.OAService.MessageBody as CalreVan.OAXMLMessages.MessageWithConfirmationRequest;
			if (mrequired != null)
			{
				msg = mrequired.Message;
			}
			return msg;
		}

		/// <summary>
		/// Returns the Message nested inside an interactive wrapper, or null when the body is of
		/// another type.
		/// </summary>
		CalreVan.OAXMLMessages.Message GetInteractive(CalreVan.Interfaces.IOAPXMLPackage e)
		{
			CalreVan.OAXMLMessages.Message msg = null;
			CalreVan.OAXMLMessages.InteractiveMessage inter = e.Body.OAService.MessageBody as CalreVan.OAXMLMessages.InteractiveMessage;
			if (inter != null)
			{
				msg = inter.Message;
			}
			return msg;
		}

		/// <summary>
		/// Logs a message received from a device. For interactiveMessage and
		/// messageWithConfirmationRequest, Interactive is set and the inner message is unwrapped. A
		/// plain message body is taken directly. Any other action leaves msg null, which is logged
		/// as an unknown-message alarm.
		/// </summary>
		public void SetMessageLog(CalreVan.MessageReceiveResult e)
		{
			bool Interactive = false;
			CalreVan.OAXMLMessages.Message msg = null;
			if (e.MessageFromServer.Action == CalreVan.OAPMessageAction.interactiveMessage)
			{
				Interactive = true;
				msg = GetInteractive(e.MessageFromServer);
			}
			else
			{
				if (e.MessageFromServer.Action == CalreVan.OAPMessageAction.messageWithConfirmationRequest)
				{
					Interactive = true;
					msg = GetMessageWithRequest(e.MessageFromServer);
				}
			}
			if (e.MessageFromServer.Action == CalreVan.OAPMessageAction.message)
			{
				msg = GetMessage(e.MessageFromServer);
			}

			Log log = null;
			AppObject fromWho = server.GetSender(e.SenderNumber);
			if (fromWho == null)
			{
				fromWho = server;
			}
			if (msg == null)
			{
				log = new Alarm(LogType.неисправностьСоединения, fromWho, fromWho.Name, Translation.dictionary.Instance["Unknown message"], e.MessageFromServer.GeneratedDate);
			}
			else
			{
				string str = msg.ToString();
				// Alerts, and any message with Priority 4 or lower, become alarms. For example,
				// Priority 3 gives ТревожноеСообщение, while Priority 5 gives прочитаноУведомление
				// when interactive and просмотреноУведомление otherwise.
				if (msg.IsAlert())
				{
					log = new Alarm(LogType.ТревожноеСообщение, fromWho, fromWho.Name, str, e.MessageFromServer.GeneratedDate);
				}
				else
				{
					if (msg.Priority <= 4)
					{
						log = new Alarm(LogType.ТревожноеСообщение, fromWho, fromWho.Name, str, e.MessageFromServer.GeneratedDate);
					}
					else if (Interactive)
					{
						log = new DeviceLog(LogType.прочитаноУведомление, fromWho, fromWho.Name, str, e.MessageFromServer.GeneratedDate, true);
					}
					else
					{
						log = new DeviceLog(LogType.просмотреноУведомление, fromWho, fromWho.Name, str, e.MessageFromServer.GeneratedDate, true);
					}
				}
			}
			if (log != null)
			{
				Kernel.Instance.AddLog(log);
				// Only Alarm entries set alarmProgram on the sender; this includes the
				// unknown-message case.
				if (log is Alarm)
				{
					Kernel.Instance.SetState(fromWho, State.alarmProgram, true);
				}
			}
		}
		/// <summary>
		/// Recovers the message the application sent. ActionToServer picks the unwrapper, and the
		/// sending item's data is the package. Any other action returns null.
		/// </summary>
		CalreVan.OAXMLMessages.Message GetSendingMessage(CalreVan.MessageReceiveResult e)
		{
			CalreVan.OAXMLMessages.Message msg = null;
			if (e.ActionToServer == CalreVan.OAPMessageAction.interactiveMessage)
			{
				msg = GetInteractive(e.SendingItem.Data);
			}
			else
			{
				if (e.ActionToServer == CalreVan.OAPMessageAction.messageWithConfirmationRequest)
				{
					msg = GetMessageWithRequest(e.SendingItem.Data);
				}
				else
				{
					if (e.ActionToServer == CalreVan.OAPMessageAction.message)
					{
						msg = GetMessage(e.SendingItem.Data);
					}
				}
			}
			return msg;
		}

		/// <summary>
		/// Logs the result of a deletion. The deleted message's subject and body are quoted when
		/// the sent item can be unwrapped; otherwise only the type description is logged. Errors
		/// log ErrorText instead.
		/// </summary>
		public void SetEraseMessage(CalreVan.MessageReceiveResult e)
		{
			AppObject ob = server.GetSender(e.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			if (e.HasError)
			{
				DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, e.ErrorText, e.MessageFromServer.GeneratedDate, true);
				Kernel.Instance.AddLog(log);
			}
			else
			{
				CalreVan.OAXMLMessages.Message msg = null;
				msg = GetSendingMessage(e);
				if (msg != null)
				{
					string report = "";
					report = Log.GetTypeDescription(LogType.Удалено) + " " + msg.Subject + ": " + msg.Body;
					DeviceLog log = new DeviceLog(LogType.Удалено, ob, ob.Name, string.IsNullOrEmpty(report) ? Log.GetTypeDescription(LogType.Удалено) : report, e.MessageFromServer.GeneratedDate, true);
					Kernel.Instance.AddLog(log);
				}
				else
				{
                    DeviceLog log = new DeviceLog(LogType.Удалено, ob, ob.Name, Log.GetTypeDescription(LogType.Удалено), e.MessageFromServer.GeneratedDate, true);
                    Kernel.Instance.AddLog(log);
                }
			}
		}

		/// <summary>
		/// Handles actions that have no dedicated handler. On error, a phone is disconnected and
		/// gets a translated error entry, while a server is disconnected with no text. On success,
		/// any disconnected IUniteElement is marked connected again and the action name is logged
		/// as information.
		/// </summary>
		internal void SetOtherLog(CalreVan.MessageReceiveResult e)
		{
			AppObject ob = server.GetSender(e.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			if (e.HasError)
			{
				DeviceLog log = null;
				Kernel.Instance.AddLog(log);
				if (ob is UnitePhone ph)
				{
					ph.SetConnectedState(false);
					// Here ErrorText is used as a translation key, whereas the other handlers log
					// it as it stands.
					log = new DeviceLog(LogType.ошибка, ob, ob.Name, Translation.dictionary.Instance[e.ErrorText], e.MessageFromServer.GeneratedDate, true);
				}
				else if (ob is UniteServer)
				{
					server.DisconnectServer(null);
				}
				if (log != null)
				{
					Kernel.Instance.AddLog(log);
				}
			}
			else
			{
				if (ob is IUniteElement ue)
				{
					if (!ue.IsConnected)
					{
						ue.SetConnectedState(true);
					}
				}
				DeviceLog log = new DeviceLog(LogType.информация, ob, ob.Name, e.MessageFromServer.Action.ToString(), e.MessageFromServer.GeneratedDate, true);
				Kernel.Instance.AddLog(log);
			}
		}

		/// <summary>
		/// Location data is handled the same way as location responses below. An error logs the
		/// error text; otherwise each location in the list gets its own entry. A null list or
		/// another body type logs nothing.
		/// </summary>
		internal void SetLocationData(CalreVan.MessageReceiveResult e)
		{
			AppObject ob = server.GetSender(e.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			if (e.HasError)
			{
				DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, e.ErrorText, e.MessageFromServer.GeneratedDate, true);
				Kernel.Instance.AddLog(log);
			}
			else
			{
				CalreVan.OAXMLMessages.LocationData ld = e.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.LocationData;
				if (ld != null)
				{
					if (ld.Locations != null)
					{
						foreach (var l in ld.Locations)
						{
							setLocationLog(l, ob, e.MessageFromServer.GeneratedDate);
						}
					}
				}
			}
		}
		internal void SetLocationResponse(CalreVan.MessageReceiveResult e)
		{
			AppObject ob = server.GetSender(e.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			if (e.HasError)
			{
				DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, e.ErrorText, e.MessageFromServer.GeneratedDate, true);
				Kernel.Instance.AddLog(log);
			}
			else
			{
				CalreVan.OAXMLMessages.LocationResponse ld = e.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.LocationResponse;
				if (ld != null)
				{
					if (ld.Locations != null)
					{
						foreach (var l in ld.Locations)
						{
							setLocationLog(l, ob, e.MessageFromServer.GeneratedDate);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the text from description, type and code in that order, including each part only
		/// when it is non-empty. For example, description "gate", type "zone" and code "7" give the
		/// translated labels joined directly as "Description: gateType: zoneCode: 7".
		/// </summary>
		void setLocationLog(CalreVan.OAXMLMessages.Location l, AppObject ob, DateTime d)
		{
			string code = !string.IsNullOrEmpty(l.Code) ? (Translation.dictionary.Instance["Code"] + ": " + l.Code) : "";
			string type = !string.IsNullOrEmpty(l.Type) ? (Translation.dictionary.Instance["Type"] + ": " + l.Type) : "";
			string temp = (!string.IsNullOrEmpty(l.Description) ? (Translation.dictionary.Instance["Description"] + ": " + l.Description) : "") + type + code;
			DeviceLog log = new DeviceLog(LogType.информацияОМесте, ob, ob.Name, temp, d, true);
			Kernel.Instance.AddLog(log);
		}

		/// <summary>
		/// Logs the outcome of a message that was sent. shortsend quotes the title and body of the
		/// sent message when it can be recovered from the outgoing item; otherwise it stays empty
		/// and only the response text is logged.
		/// </summary>
		internal void SetMessageResult(CalreVan.MessageReceiveResult e)
		{
			AppObject ob = server.GetSender(e.SenderNumber);
			if (ob == null)
			{
				ob = server;
			}
			if (e.HasError)
			{
				DeviceLog log = new DeviceLog(LogType.нетОбменаДанными, ob, ob.Name, e.ErrorText, e.MessageFromServer.GeneratedDate, true);
				Kernel.Instance.AddLog(log);
			}
			else
			{
				CalreVan.OAXMLMessages.Message msg = null;
				msg = GetSendingMessage(e);
				string shortsend = "";
				if (msg != null)
				{
					shortsend = " " + Translation.dictionary.Instance["Title"] + ": " + msg.Subject + " " + Translation.dictionary.Instance["Message"] + ": " + msg.Body;
				}

				// A confirmed status maps to прочитано and distributed to доставлено. Any other
				// confirmation status, or a body of another type, adds no entry.
				if (e.ActionFromServer == CalreVan.OAPMessageAction.messageConfirmationResponse)
				{
					CalreVan.OAXMLMessages.MessageConfirmationResponse response = e.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.MessageConfirmationResponse;
					if (response != null)
					{
						DeviceLog log = null;
						if (response.Status == CalreVan.OAXMLMessages.MCResponseStatus.confirmed)
						{
							log = new DeviceLog(LogType.прочитано, ob, ob.Name, Log.GetTypeDescription(LogType.прочитано) + shortsend, e.MessageFromServer.GeneratedDate, true);
						}
						else if (response.Status == CalreVan.OAXMLMessages.MCResponseStatus.distributed)
						{
							log = new DeviceLog(LogType.доставлено, ob, ob.Name, Log.GetTypeDescription(LogType.доставлено) + shortsend, e.MessageFromServer.GeneratedDate, true);
						}
						if (log != null)
						{
							Kernel.Instance.AddLog(log);
						}
					}
				}
				else if (e.ActionFromServer == CalreVan.OAPMessageAction.interactiveMessageResponse)
				{
					// The text is the translated "Answer", followed by the data response and the
					// user response, each only when non-empty.
					CalreVan.OAXMLMessages.InteractiveMessageResponse response = e.MessageFromServer.Body.OAService.MessageBody as CalreVan.OAXMLMessages.InteractiveMessageResponse;
					if (response != null)
					{
						string str = Translation.dictionary.Instance["Answer"];
						if (!string.IsNullOrEmpty(response.DataResponse))
						{
							str = str + " " + response.DataResponse;
						}
						if (!string.IsNullOrEmpty(response.UserResponse))
						{
							str = str + " " + response.UserResponse;
						}
						DeviceLog log = new DeviceLog(LogType.просмотреноУведомление, ob, ob.Name, str + shortsend, e.MessageFromServer.GeneratedDate, true);
						Kernel.Instance.AddLog(log);
					}
				}
				else
				{
					// For any other action, the incoming message's subject and body replace
					// "Answer" when the body is a plain Message. Otherwise only "Answer" and
					// shortsend are logged.
					string str = Translation.dictionary.Instance["Answer"];
					CalreVan.OAXMLMessages.Message message = GetMessage(e.MessageFromServer);
					if (message != null)
					{
						str = message.Subject + " " + message.Body;
					}
					DeviceLog log = new DeviceLog(LogType.просмотреноУведомление, ob, ob.Name, str + shortsend, e.MessageFromServer.GeneratedDate, true);
					Kernel.Instance.AddLog(log);
				}
			}
		}
	}
}
