/*
 * Turns one parsed ANPR message into SQL statements that are appended to the shared
 * Pos_engine.Instance.SQLBuffer; nothing here executes them. A Detected frame takes a fresh
 * receipt index and inserts receipt, NumberOk and raw_line rows under it. Updated and Lost frames
 * rewrite those rows, found by runtimeId and by the raw line's DetectedTimestampMS suffix, so they
 * match only after their Detected frame has been written.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Static;
using System;
using System.Runtime.Remoting.Messaging;

namespace Quasaren.Pos.PosDevice.ANPR
{
	/// <summary>
	/// Klas interakcji z baza danych, wykorzystywana do ANPR
	/// </summary>
	static class ANPR_DB
	{
		internal static int WriteToDB(Pos pos, ANPR_message aNPRData, int index)
		{
			if (aNPRData.FrameType == NumberOkFrameType.Detected)
			{
				// The index is fetched only here, so a frame that is not Detected never uses up an
				// index.
				index = Pos_engine.Instance.GetDBReceiptIndex();


				//dodawanie linii receipt
				Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + index.ToString() +
								   ",'" + StaticTexts.text_posAndAnalytics + "',33," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");

				//irysowanie danych do tabeli numberok
				Pos_engine.Instance.SQLBuffer.Add("INSERT INTO NumberOk(receipt_id, plate, country, runtimeId, databaseId, passMode,access,confidence, zone,notes,channel,direction, date_time) VALUES (" + index.ToString() + ",'" + aNPRData.ToString() + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");

				//dodawanie surowych danych do receipt
				Pos_engine.Instance.SQLBuffer.Add("INSERT INTO raw_line (receipt_id, line, date_time) VALUES (" + index.ToString() +
								   ",'" + SqlText(aNPRData.mes) +  "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "');");
			}
			else if (aNPRData.FrameType == NumberOkFrameType.Updated)
			{
				// The stored raw text keeps saying State=Detected after an update, because the
				// raw_line row is matched by its timestamp suffix and not by its state.
				aNPRData.mes = aNPRData.mes.Replace("State=Updated", "State=Detected");

				//aktualizacja danych w tabeli numberok
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET plate = '" + SqlText(aNPRData.plate) +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET country = '" + SqlText(aNPRData.country) +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				// Swaps a decimal comma for a dot, so the numeric literal still parses under
				// cultures that print 87,5.
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET confidence = " + aNPRData.PlateConfidenceInPercent.ToString().Replace(",", ".") +
								   " where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				// Zone text is zero-based and is stored one-based, so "0" becomes '1'. int.Parse
				// throws on non-numeric text, and this frame's earlier statements are then already
				// in the buffer.
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET zone = '" + (int.Parse(aNPRData.ZoneIndex) + 1).ToString() +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET direction = '" + SqlText(Convert.ToString(aNPRData.CarDirection)) +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET notes= '" + SqlText(Convert.ToString(aNPRData.EtalonDescription)) +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET passMode = " + aNPRData.passMode +
								   " where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET access = '" + SqlText(Convert.ToString(aNPRData.access)) +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");

				//aktualizacja danych w tabeli raw_line
				Pos_engine.Instance.SQLBuffer.Add("update raw_line set line = '" + SqlText(aNPRData.mes) +
								   "' where line like '%DetectedTimestampMS=" + aNPRData.TimeStampInMilisecId + "'");
			}
			else if (aNPRData.FrameType == NumberOkFrameType.Lost)
			{
				// A Lost frame refreshes only the direction and the raw line in the stored rows.
				aNPRData.mes = aNPRData.mes.Replace("State=Lost", "State=Detected");

				//aktualizacja numbok
				Pos_engine.Instance.SQLBuffer.Add("UPDATE NumberOk SET direction = '" + SqlText(Convert.ToString(aNPRData.CarDirection)) +
								   "' where runtimeId = '" + aNPRData.TimeStampInMilisecId + "'");
				//aktualizacja raw_line
				Pos_engine.Instance.SQLBuffer.Add("update raw_line set line = '" + SqlText(aNPRData.mes) +
								   "' where line like '%DetectedTimestampMS=" + aNPRData.TimeStampInMilisecId + "'");
			}

			// Detected frames return the new receipt index, and other frame types return the
			// argument unchanged.
			return index;
		}

		/// <summary>
		/// Przygotowuje tekst do wstawienia w literal SQL
		/// </summary>
		private static string SqlText(string value)
		{
			// Doubles each apostrophe so the text stays inside a quoted literal, e.g. O'Neil
			// becomes O''Neil. Null stays null and concatenates as nothing, which gives ''.
			if (value == null) return null;
			return value.Replace("'", "''");
		}
	}
}
