/*
 * Records thermal-printer cashier events by queueing SQL text on Pos_engine.Instance.SQLBuffer and
 * storing the raw input line through PosDB. Each public method first takes a new receipt id. It
 * then queues a receipt header row with that id and a fixed receipt_type: 11 for login, 12 for
 * logout, 13 and 14 for the two cash movements. Next it queues a detail row keyed by the same id,
 * and last it stores the raw line under that id. Sql and SqlNumber shape values before they are
 * concatenated into the statements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quasaren.Pos.PosDevice.Thermal
{
    public static class ThermalDbManager
    {
        /// <summary>
        /// Doubling single quotes keeps the text inside its literal; a null value returns null, and
        /// concatenation then puts nothing between the quotes.
        /// </summary>
        private static string Sql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses with the invariant culture and Float style, so "12.50" gives "12.50" and "1e2"
        /// gives "100". "12,50" or an empty string throws FormatException after the header row is
        /// already queued.
        /// </summary>
        private static string SqlNumber(string value)
        {
            return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        public static void ThermalLogout(Pos pos, List<string> Values, string line)
        {
            // The id is taken first because both queued rows and the raw line all reference it.
            int tempId = Pos_engine.Instance.GetDBReceiptIndex();
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + tempId + ",'" + Sql(Common.Static.StaticTexts.text_PosSearchLogOut) + "',12," + pos.Id + ",'" + Sql(pos.Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            // Values[0] is split on '\r': the first piece goes to kasjer, the second to kasa. A
            // value without '\r' throws ArgumentOutOfRangeException after the header row is
            // queued. Each DateTime.Now call is read separately.
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO thermal_logowania(receipt_id,kasjer, kasa, date_time) VALUES (" + tempId + ",'" + Sql(Values[0].Split('\r').ToList()[0]) + "','" + Sql(Values[0].Split('\r').ToList()[1]) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            PosDB.InsertDataIntoRawLineTable(tempId, line, DateTime.Now);
        }

        public static void ThermalLogin(Pos pos, List<string> Values, string line)
        {
            int tempId = Pos_engine.Instance.GetDBReceiptIndex();
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + tempId + ",'" + Sql(Common.Static.StaticTexts.text_PosSearchLogin) + "',11," + pos.Id + ",'" + Sql(pos.Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO thermal_logowania(receipt_id,kasjer, kasa, date_time) VALUES (" + tempId + ",'" + Sql(Values[0].Split('\r').ToList()[0]) + "','" + Sql(Values[0].Split('\r').ToList()[1]) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            PosDB.InsertDataIntoRawLineTable(tempId, line, DateTime.Now);
        }

        public static void ThermalPaymentFromCashMachine(Pos pos, List<string> Values, string line)
        {
            int tempId = Pos_engine.Instance.GetDBReceiptIndex();
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + tempId + ",'" + Sql(Common.Static.StaticTexts.text_PosSearchCashOut) + "',14," + pos.Id + ",'" + Sql(pos.Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            // The amount comes from Values[0], while kasjer and kasa come from the pos fields
            // rather than from Values.
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO thermal_wplaty(receipt_id,kasjer, kasa,kwota, date_time) VALUES (" + tempId + ",'" + Sql(pos.thermal_kasjer) + "','" + Sql(pos.thermal_kasa) + "'," + SqlNumber(Values[0]) + ",'" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            PosDB.InsertDataIntoRawLineTable(tempId, line, DateTime.Now);
        }

        public static void ThermalPaymentToCashMachine(Pos pos, List<string> Values, string line)
        {
            int tempId = Pos_engine.Instance.GetDBReceiptIndex();
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + tempId + ",'" + Sql(Common.Static.StaticTexts.text_PosSearchCashIn) + "',13," + pos.Id + ",'" + Sql(pos.Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO thermal_wplaty(receipt_id,kasjer, kasa,kwota, date_time) VALUES (" + tempId + ",'" + Sql(pos.thermal_kasjer) + "','" + Sql(pos.thermal_kasa) + "'," + SqlNumber(Values[0]) + ",'" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
            PosDB.InsertDataIntoRawLineTable(tempId, line, DateTime.Now);
        }
    }
}
