/*
 * Turns the text lines received from a Posnet cash register into SQL INSERT statements, queues
 * them on Pos_engine.Instance.SQLBuffer instead of running them, and stores the raw lines through
 * PosDB.InsertDataIntoRawLineTable. Each line is split on tabs and classified with
 * Posnet.GetFrameType, and the frame type chooses the detail table and the receipt_type code: 0
 * sale, 1 login, 2 logout, 3 packages, 4 cash in, 5 cash out, 6 drawer. Receipt ids come from
 * Pos_engine.Instance.GetDBReceiptIndex, except for the sale row, whose id the caller passes in.
 * WritePosnetToDB runs AddSingularOperations first, and that call also strips spaces from the
 * shared line objects. Amounts arrive as whole hundredths or thousandths and are scaled and
 * written with a dot decimal separator.
 */
namespace Quasaren.Pos.PosDevice.Posnet
{
	using Quasaren.Common.Static;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Klasa odpowiadająca za interakcja z baza dancyh z danymi kasy
	/// </summary>
	public static class PosnetDbManager
	{
		/// <summary>
		/// Zapisuje pojedyncze operacje do bazy danych
		/// </summary>
		/// <param name="_receipt">lista linii tekstu z danymi wysłanyc przez kase</param>
		/// <param name="pos">kasa z ktorej sa pobierane linijki tekstu</param>
		public static void AddSingularOperations(List<Receipt_line_and_date> _receipt, Pos pos)
		{
			// A null list queues nothing.
			if (_receipt == null) _receipt = new List<Receipt_line_and_date>();
			else
			{
				// One try covers the whole loop. The first exception, such as a frame with too few
				// tab fields or a non-numeric amount, stops all later lines. Statements already
				// added to SQLBuffer stay queued.
				try
				{
					string[] _opcja;
					int _nr_wiersza = 0;
					foreach (Receipt_line_and_date _line in _receipt)
					{
						// Lines holding only a newline are skipped, but the row counter still
						// advances.
						if (_line.Line != "\n")
						{
							// Spaces are removed in place on the line object, so the caller's list
							// keeps the stripped text. Splitting comes after stripping, so the tab
							// fields carry no padding.
							_line.Line = _line.Line.Replace(" ", "");
							_opcja = _line.Line.Split('\t');

							// Each operation frame takes its own new receipt id, so one call can
							// use up several ids. The receipt row is queued before the detail row
							// that points to it through receipt_id. Field 1, the cashier number,
							// is written unquoted, and field 2, the cashier name, is written
							// quoted.
							if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.CashierLogin)
							{
								int _index = Pos_engine.Instance.GetDBReceiptIndex();

								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + _index.ToString() +
							   ",'" + StaticTexts.text_PosSearchLogin + "',1," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet_logowania (receipt_id,kasjer_numer, kasjer_nazwa, date_time) VALUES (" + _index.ToString() +
							   "," + _opcja[1] + ",'" + SqlText(_opcja[2]) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								// The raw frame text is kept under the same id as the rows built
								// from it.
								PosDB.InsertDataIntoRawLineTable(_index, _line.Line, _line.Date);
							}

							// Logout uses the same field layout and table as login and differs
							// only in the receipt name and type code 2.
							if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.CashierLogout)
							{
								int _index = Pos_engine.Instance.GetDBReceiptIndex();

								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + _index.ToString() +
							   ",'" + StaticTexts.text_PosSearchLogOut + "',2," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet_logowania(receipt_id,kasjer_numer, kasjer_nazwa, date_time) VALUES (" + _index.ToString() +
							   "," + _opcja[1] + ",'" + SqlText(_opcja[2]) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								PosDB.InsertDataIntoRawLineTable(_index, _line.Line, _line.Date);
							}

							if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.Payment)
							{
								int _index = Pos_engine.Instance.GetDBReceiptIndex();

								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + _index.ToString() +
							   ",'" + StaticTexts.text_PosSearchCashIn + "',4," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								// Field 4 is an amount in hundredths, so "1250" becomes 12.5. The
								// culture-dependent ToString may print "12,5", and the comma is
								// swapped for a dot because the value goes into the SQL unquoted.
								// Fields 1 and 2 are also unquoted, so they must be numeric.
								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet_wplaty(receipt_id, nr_formy_platnosci, typ_formy_platnosci, nazwa_formy_platnosci, kwota, date_time) VALUES (" + _index.ToString() +
							   "," + _opcja[1] + "," + _opcja[2] + ",'" + SqlText(_opcja[3]) + "'," + (Convert.ToDouble(_opcja[4]) * 0.01).ToString().Replace(',', '.') + ",'" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								PosDB.InsertDataIntoRawLineTable(_index, _line.Line, _line.Date);
							}

							if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.CashOut)
							{
								int _index = Pos_engine.Instance.GetDBReceiptIndex();
								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + _index.ToString() +
							   ",'" + StaticTexts.text_PosSearchCashOut + "',5," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								// Cash-out rows go to the same posnet_wplaty table as payments.
								// Only the receipt row's type (5 against 4) and name tell them
								// apart.
								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet_wplaty(receipt_id, nr_formy_platnosci, typ_formy_platnosci, nazwa_formy_platnosci, kwota, date_time) VALUES (" + _index.ToString() +
							   "," + _opcja[1] + "," + _opcja[2] + ",'" + SqlText(_opcja[3]) + "'," + (Convert.ToDouble(_opcja[4]) * 0.01).ToString().Replace(',', '.') + ",'" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								PosDB.InsertDataIntoRawLineTable(_index, _line.Line, _line.Date);
							}

							// A drawer frame gets only a receipt row and its raw line, with no
							// detail table.
							if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.Drawer)
							{
								int _index = Pos_engine.Instance.GetDBReceiptIndex();
								Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + _index.ToString() +
							   ",'" + StaticTexts.text_PosGridSaleDrawer + "',6," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

								PosDB.InsertDataIntoRawLineTable(_index, _line.Line, _line.Date);
							}
						}
						_nr_wiersza++;
					}
				}
				catch { }
			}
		}
		#region AddPackages
		/// <summary>
		/// Zapisuje do bazy danych informacje o opakowaniach
		/// </summary>
		/// <param name="_receipt">lista linii tekstu z danymi wysłanyc przez kase</param>
		/// <param name="pos">kasa z ktorej sa pobierane linijki tekstu</param>
		public static void AddPackages(List<Receipt_line_and_date> _receipt, Pos pos)
		{
			// The whole package list shares one id. Every line, not only the package frames, is
			// stored raw under it.
			int _index = Pos_engine.Instance.GetDBReceiptIndex();
			// The start time stays at the current time until a StartPacking line is seen. A
			// completion or cancellation that comes before any StartPacking records the call time
			// as its start.
			DateTime _date_time_start = DateTime.Now;

			// Reading _receipt[0] needs a non-empty list. Nothing here catches errors, so an empty
			// or null list throws to the caller.
			Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + _index.ToString() +
								  ",'" + StaticTexts.text_PosGridSalePackage + "',3," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _receipt[0].Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");
			string[] _opcja;
			foreach (Receipt_line_and_date _line in _receipt)
			{
				// Here lines are neither stripped of spaces nor skipped when they hold only a
				// newline.
				_opcja = _line.Line.Split('\t');

				if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.StartPacking)
					_date_time_start = _line.Date;

				// Completion and cancellation rows differ only in the status text. Field 1 is the
				// amount due in hundredths, and field 2 is the cashier number, written unquoted.
				if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.PackageComplete)
					Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet_opakowania(receipt_id, do_zaplaty, kasjer_numer,zakonczenie_opakowan,date_time_start, date_time) VALUES (" +
						_index.ToString() + "," + (Convert.ToDouble(_opcja[1]) * 0.01).ToString().Replace(',', '.') + "," + _opcja[2] + ",'Zakonczone','" + _date_time_start.ToString(StaticTools.FullDateAndTimeFormat) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

				if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.PackageCancelation)
					Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet_opakowania(receipt_id, do_zaplaty, kasjer_numer,zakonczenie_opakowan,date_time_start, date_time) VALUES (" +
						_index.ToString() + "," + (Convert.ToDouble(_opcja[1]) * 0.01).ToString().Replace(',', '.') + "," + _opcja[2] + ",'Anulowane','" + _date_time_start.ToString(StaticTools.FullDateAndTimeFormat) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

				PosDB.InsertDataIntoRawLineTable(_index, _line.Line, _line.Date);
			}
		}
		#endregion AddPackages
		#region WritePosnetToDB
		/// <summary>
		/// Zapisuje do bazy danych dane o z transakcji
		/// </summary>
		/// <param name="_receipt">lista linii tekstu z danymi wysłanyc przez kase</param>
		/// <param name="pos">kasa z ktorej sa pobierane linijki tekstu</param>
		public static void WritePosnetToDB(List<Receipt_line_and_date> _receipt, int index, Pos pos)
		{
			// The index parameter is used only for the sale's receipt and item rows. Logins,
			// payments and similar frames get separate ids inside AddSingularOperations.
			int _nr_wiersza = 0;
			// This must run before the loop below, which reads the same line objects after their
			// spaces have been removed here.
			AddSingularOperations(_receipt, pos);
			if (_receipt == null) _receipt = new List<Receipt_line_and_date>();
			else
			{
				try
				{
					// The sale header has type 0 and is dated by the first line. An empty list
					// throws here into the outer catch, so no item rows are queued.
					Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + index.ToString() +
						  ",'" + StaticTexts.text_PosGridSaleSale + "',0," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + _receipt[0].Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");
					string[] _opcja;
					// Cashier, cancellation, payment method and amount due are worked out once
					// from the whole receipt and repeated on every item row. The cashier value is
					// written unquoted.
					string _cashier = Posnet.GetCashier(_receipt);
					string _cancelation = Posnet.GetCancelation(_receipt);
					string _payMethod = Posnet.GetPaymentMethod(_receipt);
					string _rabat = "0";
					string _narzut = "0";
					string _do_zaplaty = "0";
					_do_zaplaty = Posnet.GetPayment(_receipt);
					string _narzut_typ_narzutu = " ";
					string _rabat_typ_rabatu = " ";
					_nr_wiersza = 0;
					foreach (Receipt_line_and_date _line in _receipt)
					{
						if (_line.Line != "\n")
						{
							_line.Line = _line.Line.Replace(" ", "");
							// This inner try limits a malformed line to losing its own row while
							// the loop continues.
							try
							{
								_opcja = _line.Line.Split('\t');
								if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.ReceiptSale)
								{
									// A discount or surcharge belongs to an item when the frame
									// right after it is DiscountOrCoating1 or DiscountOrCoating2.
									// Its fields are read from the line at the next position.
									if (_receipt.Count > _nr_wiersza && (Posnet.GetFrameType(_receipt[_nr_wiersza + 1].Line) == Posnet.PosnetFrameType.DiscountOrCoating1 || Posnet.GetFrameType(_receipt[_nr_wiersza + 1].Line) == Posnet.PosnetFrameType.DiscountOrCoating2))
									{
										string[] _rabnar_opcja = pos.receipt[_nr_wiersza + 1].Line.Split('\t');

										//narzucanie i rabatowanie
										_rabat = "0";
										_narzut = "0";
										// Field 3 picks the kind, "1" for discount and "0" for
										// surcharge. Field 5 is divided by 100, so "1500" gives
										// 15, and a zero value leaves "0". Field 4 holds the type
										// text.
										if (Convert.ToDouble(_rabnar_opcja[5]) != 0 && _rabnar_opcja[3] == "1") _rabat = (Convert.ToDouble(_rabnar_opcja[5]) / 100).ToString();
										if (Convert.ToDouble(_rabnar_opcja[5]) != 0 && _rabnar_opcja[3] == "0") _narzut = (Convert.ToDouble(_rabnar_opcja[5]) / 100).ToString();
										// The comma is turned into a dot because these values are
										// written unquoted.
										if (_rabnar_opcja[3] == "1") _rabat = _rabat.Replace(',', '.');
										if (_rabnar_opcja[3] == "0") _narzut = _narzut.Replace(',', '.');
										if (_rabnar_opcja[3] == "1") _rabat_typ_rabatu = _rabnar_opcja[4];
										if (_rabnar_opcja[3] == "0") _narzut_typ_narzutu = _rabnar_opcja[4];

										// Field 1 is the PLU, written unquoted, and field 3 is the
										// name. Fields 5 and 6, price and value, are hundredths,
										// and field 4, the quantity, is thousandths, so "1500"
										// becomes 1.5. Sale rows are marked 'Nie' in stornowanie.
										Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet(receipt_id,plu,nazwa,cena,wartosc,ilosc,forma_platnosci,stornowanie,kasjer,anulowanie,do_zaplaty,narzut,typ_narzutu,rabat,typ_rabatu,date_time) VALUES (" + index.ToString() +
													"," + _opcja[1] + ",'" + SqlText(_opcja[3]) + "','" + (Convert.ToDouble(_opcja[5]) * 0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[6]) * 0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[4]) * 0.001).ToString().Replace(',', '.') + "','" + SqlText(_payMethod) + "','Nie'," + _cashier +
													",'" + SqlText(_cancelation) + "','" + (Convert.ToDouble(_do_zaplaty) * 0.01).ToString().Replace(',', '.') + "'," + _narzut + ",'" + SqlText(_narzut_typ_narzutu) + "'," + _rabat + ",'" + SqlText(_rabat_typ_rabatu) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "');");

										// Resetting keeps the next item without its own discount
										// line from taking over this item's values.
										_rabat = "0";
										_narzut = "0";
										_rabat_typ_rabatu = " ";
										_narzut_typ_narzutu = " ";
									}
									else
									{
										// Without a following discount line, the row gets the
										// reset values, "0" for the amounts and a single space for
										// the types.
										Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet(receipt_id,plu,nazwa,cena,wartosc,ilosc,forma_platnosci,stornowanie,kasjer,anulowanie,do_zaplaty,narzut,typ_narzutu,rabat,typ_rabatu,date_time) VALUES (" + index.ToString() +
												 "," + _opcja[1] + ",'" + SqlText(_opcja[3]) + "','" + (Convert.ToDouble(_opcja[5]) * 0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[6]) * 0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[4]) * 0.001).ToString().Replace(',', '.') + "','" + SqlText(_payMethod) + "','Nie'," + _cashier +
												 ",'" + SqlText(_cancelation) + "','" + (Convert.ToDouble(_do_zaplaty) * 0.01).ToString().Replace(',', '.') + "'," + _narzut + ",'" + SqlText(_narzut_typ_narzutu) + "'," + _rabat + ",'" + SqlText(_rabat_typ_rabatu) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "');");
									}
								}

								// A reversal builds the same row as a sale, except that
								// stornowanie is 'Tak'.
								if (Posnet.GetFrameType(_line.Line) == Posnet.PosnetFrameType.ReceiptReversal)
								{
									if (_receipt.Count > _nr_wiersza && (Posnet.GetFrameType(_receipt[_nr_wiersza + 1].Line) == Posnet.PosnetFrameType.DiscountOrCoating1 || Posnet.GetFrameType(_receipt[_nr_wiersza + 1].Line) == Posnet.PosnetFrameType.DiscountOrCoating2))
									{
										string[] _rabnar_opcja = pos.receipt[_nr_wiersza + 1].Line.Split('\t');
										_rabat = "0";
										_narzut = "0";
										if (Convert.ToDouble(_rabnar_opcja[5]) != 0 && _rabnar_opcja[3] == "1") _rabat = (Convert.ToDouble(_rabnar_opcja[5]) / 100).ToString();
										if (Convert.ToDouble(_rabnar_opcja[5]) != 0 && _rabnar_opcja[3] == "0") _narzut = (Convert.ToDouble(_rabnar_opcja[5]) / 100).ToString();
										if (_rabnar_opcja[3] == "1") _rabat = _rabat.Replace(',', '.');
										if (_rabnar_opcja[3] == "0") _narzut = _narzut.Replace(',', '.');
										if (_rabnar_opcja[3] == "1") _rabat_typ_rabatu = _rabnar_opcja[4];
										if (_rabnar_opcja[3] == "0") _narzut_typ_narzutu = _rabnar_opcja[4];

										Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet(receipt_id,plu,nazwa,cena,wartosc,ilosc,forma_platnosci,stornowanie,kasjer,anulowanie,do_zaplaty,narzut,typ_narzutu,rabat,typ_rabatu,date_time) VALUES (" + index.ToString() +
													"," + _opcja[1] + ",'" + SqlText(_opcja[3]) + "','" + (Convert.ToDouble(_opcja[5]) * 0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[6]) * 0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[4]) * 0.001).ToString().Replace(',', '.') + "','" +
													SqlText(_payMethod) + "','Tak'," + _cashier + ",'" + SqlText(_cancelation) + "','" + (Convert.ToDouble(_do_zaplaty) * 0.01).ToString().Replace(',', '.') + "'," + _narzut + ",'" + SqlText(_narzut_typ_narzutu) + "'," +
													_rabat + ",'" + SqlText(_rabat_typ_rabatu) + "','" + _line.Date.ToString(StaticTools.FullDateAndTimeFormat) + "');");
										_rabat = "0";
										_narzut = "0";
										_rabat_typ_rabatu = " ";
										_narzut_typ_narzutu = " ";
									}
									else
									{
										Pos_engine.Instance.SQLBuffer.Add("INSERT INTO posnet(receipt_id,plu,nazwa,cena,wartosc,ilosc,forma_platnosci,stornowanie,kasjer,anulowanie,do_zaplaty,narzut,typ_narzutu,rabat,typ_rabatu,date_time) VALUES (" + index.ToString() +
																","+ _opcja[1] + ",'" + SqlText(_opcja[3]) + "','"+(Convert.ToDouble(_opcja[5]) *0.01).ToString().Replace(',', '.') + "','" + (Convert.ToDouble(_opcja[6]) * 0.01).ToString().Replace(',', '.') + "','"+(Convert.ToDouble(_opcja[4]) * 0.001).ToString().Replace(',', '.') + "','"+SqlText(_payMethod) + "','Tak',"+_cashier +",'"+SqlText(_cancelation) 
																+ "','"+(Convert.ToDouble(_do_zaplaty) * 0.01).ToString().Replace(',', '.') + "'," + _narzut + ",'"+SqlText(_narzut_typ_narzutu) + "'," + _rabat + ",'" + SqlText(_rabat_typ_rabatu) + "','"+_line.Date.ToString(StaticTools.FullDateAndTimeFormat)+"');");
									}
								}
							}
							catch { }
						}
						// The counter follows the position of _line in the list and also counts
						// skipped newline lines. This keeps the look-ahead at _nr_wiersza + 1
						// pointing to the next entry.
						_nr_wiersza++;
					}
				}
				catch { }
			}
		}
		#endregion WritePosnetToDB

		#region AddRawTextLine
		/// <summary>
		/// Zapisuje do bazy danych surowe dane linijki tekstu wysłane przez kase
		/// </summary>
		/// <param name="pos">kasa z ktorej sa pobierane linijki tekstu</param>
		/// <param name="index">indeks w bazie danych</param>
		public static void AddRawLine(Pos pos, ref int index)
		{
			// A new id is written back through ref so the caller can use the same id for other
			// rows of this receipt.
			index = Pos_engine.Instance.GetDBReceiptIndex();
			// A null receipt is replaced on the Pos object itself, so nothing is stored, yet
			// pos.receipt is no longer null afterwards.
			if (pos.receipt == null) pos.receipt = new List<Receipt_line_and_date>();

			foreach (Receipt_line_and_date _line in pos.receipt)
			{
				// Lines are stored exactly as received, with no stripping and no skipping.
				PosDB.InsertDataIntoRawLineTable(index, _line.Line, _line.Date);
			}
		}
		#endregion AddRawLine

		/// <summary>
		/// Przygotowuje tekst do wstawienia w literal SQL
		/// </summary>
		private static string SqlText(string value)
		{
			// Null comes back as null. Concatenated into a query it becomes an empty string, which
			// gives ''.
			if (value == null) return null;
			// Each single quote is doubled so the value stays inside its quoted SQL literal, so
			// it's becomes it''s.
			return value.Replace("'", "''");
		}
	}
}
