/*
 * Reads tab-separated device frames whose first field is a numeric type code, and pulls receipt
 * facts or display text out of them. The getters walk a list of Receipt_line_and_date entries in
 * order. For each entry they strip spaces from the line in place, classify it with GetFrameType,
 * and keep a field from the last frame that matches, falling back to a fixed string when none
 * does. PosnetFrameParser classifies a single frame the same way and renders it as a labelled line
 * with scaled amounts, returning the raw frame whenever it cannot. GetFrameType is the one
 * classifier every member shares, and PosnetFrameType names the codes it yields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Quasaren.Pos.PosDevice.Posnet
{
    /// <summary>
    /// Stateless helpers: every member is static and works only on its arguments and the list
    /// entries passed in.
    /// </summary>
    public static class Posnet
    {
        /// <summary>
        /// Answers whether the list holds a ReceiptCancelation frame (code 3). It returns "Tak" if
        /// at least one does and "Nie" otherwise. Nothing resets the result, so frames after a
        /// cancellation cannot clear it.
        /// </summary>
        public static string GetCancelation(List<Receipt_line_and_date> _receipt)
        {
            string[] tabs;

            string cancelation = "";

            foreach (Receipt_line_and_date tmp in _receipt)
            {
                // A line that is exactly a newline is skipped. Any other line with no tab still
                // reaches GetFrameType and comes back Unsuported.
                if (tmp.Line != "\n")
                {
                    // The stripped text is assigned back to the entry's Line and replaces what the
                    // entry held. Anything that reads the same list afterwards, including another
                    // getter, sees the line without spaces.
                    tmp.Line = tmp.Line.Replace(" ", "");
                    tabs = tmp.Line.Split('\t');

                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.ReceiptCancelation)
                    {

                        cancelation = "Tak";
                    }
                }
            }
            if (cancelation != "" && cancelation != null)
                return cancelation;
            return "Nie";
        }

        /// <summary>
        /// Returns field 1 of the last PaymentType frame (code 8), or "-1" when there is none; a
        /// later payment-type frame overwrites an earlier one. For "8\t2\tX\t..." the result is
        /// "2". PosnetFrameParser displays fields 3 and 4 of this frame but never field 1.
        /// </summary>
        public static string GetPaymentMethod(List<Receipt_line_and_date> _receipt)
        {
            string[] tabs;

            string paymentMethod = "";

            foreach (Receipt_line_and_date tmp in _receipt)
            {
                if (tmp.Line != "\n")
                {
                    tmp.Line = tmp.Line.Replace(" ", "");
                    tabs = tmp.Line.Split('\t');

                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.PaymentType)
                    {

                        // GetFrameType only reports a type for a line split into at least two
                        // fields. This split is of the same string, so field 1 always exists here.
                        paymentMethod = tabs[1];
                    }
                }
            }
            if (paymentMethod != "" && paymentMethod != null)
                return paymentMethod;
            return "-1";
        }
        /// <summary>
        /// Returns the raw field 2 of the last ReceiptCompleted or ReceiptCancelation frame, or
        /// "-1" if neither occurs. PosnetFrameParser labels that field as the amount to pay. The
        /// value is not scaled: for "2\t1500\t1250\t17\t3" this returns "1250", which the parser
        /// would show as 12.5.
        /// </summary>
        public static string GetPayment(List<Receipt_line_and_date> _receipt)
        {
            string[] tabs;

            string ToPay = "";

            foreach (Receipt_line_and_date tmp in _receipt)
            {
                if (tmp.Line != "\n")
                {
                    tmp.Line = tmp.Line.Replace(" ", "");
                    tabs = tmp.Line.Split('\t');

                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.ReceiptCompleted || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.ReceiptCancelation)
                    {

                        // Field 2 must exist. A matching frame with only two fields throws
                        // IndexOutOfRangeException, which leaves the method because nothing here
                        // catches it.
                        ToPay = tabs[2];
                    }
                }
            }
            if (ToPay != "" && ToPay != null)
                return ToPay;
            return "-1";
        }
        /// <summary>
        /// Returns the cashier field of the last frame in the list that carries one, or "brak
        /// informacji" when none does. The field index depends on the frame type and matches where
        /// PosnetFrameParser reads the cashier. For example, a SaleBegin "30\t5\tName" followed by
        /// "2\t1000\t1000\t12\t7" gives "7", because the later frame wins.
        /// </summary>
        public static string GetCashier(List<Receipt_line_and_date> _receipt)
        {
            string[] tabs;
            string Cashier = "";
            foreach (Receipt_line_and_date tmp in _receipt)
            {
                if (tmp.Line != "\n")
                {
                    tmp.Line = tmp.Line.Replace(" ", "");
                    tabs = tmp.Line.Split('\t');

                    // Completion, cancellation and ending-invoice frames hold the cashier in field
                    // 4, so they need at least five fields or the index throws out of the method.
                    // A line has a single type, so at most one of these separate ifs assigns per
                    // line.
                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.ReceiptCompleted || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.ReceiptCancelation || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.EndingInvoice)
                    {

                        Cashier = tabs[4];
                    }
                    // Package frames are read from field 2 here, as the parser labels field 2 of
                    // the same frames as the cashier number. The two must be kept in step on
                    // purpose if either changes.
                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.PackageComplete || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.PackageCancelation)
                    {

                        Cashier = tabs[2];
                    }
                    // Login, logout and the three start frames all carry the cashier number in
                    // field 1. GetFrameType already guarantees that field exists.
                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.CashierLogin || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.CashierLogout)
                    {

                        Cashier = tabs[1];
                    }
                    if (Posnet.GetFrameType(tmp.Line) == PosnetFrameType.SaleBegin || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.StartPacking || Posnet.GetFrameType(tmp.Line) == PosnetFrameType.StartInvoice)
                    {

                        Cashier = tabs[1];
                    }

                }
            }
            if (Cashier != "" && Cashier != null)
                return Cashier;
            return "brak informacji";
        }
        /// <summary>
        /// Names the numeric codes found in a frame's first field; GetFrameType casts the parsed
        /// number straight to this type. The codes are not contiguous. A number with no member
        /// here, such as 12, still becomes a PosnetFrameType value, and it matches none of the
        /// checks in this class.
        /// </summary>
        public enum PosnetFrameType
        {
            /// <summary>
            /// GetFrameType returns this for a frame with no tab or with a first field that is not
            /// a 16-bit integer. A frame whose first field is -1 also maps here.
            /// </summary>
            Unsuported = -1,
            ReceiptSale = 0,
            ReceiptReversal = 1,
            ReceiptCompleted = 2,
            ReceiptCancelation = 3,
            PackageComplete = 4,
            PackageCancelation = 5,
            Payment = 6,
            CashOut = 7,
            PaymentType = 8,
            ReceiptRestOfSale = 9,
            EndingInvoice = 10,
            CashierLogin = 20,
            CashierLogout = 21,
            SaleBegin = 30,
            StartPacking = 31,
            StartInvoice = 32,
            SubTotal = 40,
            LeaveSubTotal = 41,
            DiscountOrCoating1 = 50,
            DiscountOrCoating2 = 51,
            DiscountOrCoating3 = 55,
            DiscountOrCoating4 = 56,
            DiscountOrCoating5 = 57,
            DiscountNumberMxN = 58,
            DiscountCancelationMxN = 59,
            DiscountCard = 70,
            Drawer = 80,

            /// <summary>
            /// Alias with the same value as ReceiptSale, so a comparison against either name gives
            /// the same result.
            /// </summary>
            Sale = ReceiptSale
        }
        /// <summary>
        /// Classifies a frame by its first tab-separated field. A message with no tab is Unsuported
        /// even if it is a number: "5" alone is Unsuported, while "5\t1000\t3" is
        /// PackageCancelation. Text that is not an integer, or lies outside -32768..32767, makes
        /// Convert.ToInt16 throw; that is caught and also gives Unsuported. Any other integer is
        /// cast without a range check.
        /// </summary>
        public static PosnetFrameType GetFrameType(string message)
        {
            string[] tabs = message.Split('\t');

            if (tabs.Length > 1)
            {
                try
                {
                    return (PosnetFrameType)Convert.ToInt16(tabs[0]);
                }
                catch
                {
                    return PosnetFrameType.Unsuported;
                }
            }
            return PosnetFrameType.Unsuported;
        }

        /// <summary>
        /// Returns the last StartPacking frame (code 31) in the list, as the list entry itself.
        /// When the list has none, it returns a new default-constructed entry, so the result is
        /// never null. Unlike the getters above, it leaves the lines unchanged.
        /// </summary>
        public static Receipt_line_and_date GetCurrentPackageStart(List<Receipt_line_and_date> _receipt)
        {
            Receipt_line_and_date tmp = new Receipt_line_and_date();
            foreach (Receipt_line_and_date a_tmp in _receipt)
                if (Posnet.GetFrameType(a_tmp.Line) == PosnetFrameType.StartPacking)
                    tmp = a_tmp;

            return tmp;
        }
        /// <summary>
        /// Renders one frame as a display line: a bracketed label for the frame type followed by
        /// labelled fields, with the label texts taken from StaticTexts. Count fields are
        /// multiplied by 0.001 and money fields by 0.01, and the results are written in the current
        /// culture's number format. For a sale "0\t7\tx\tName\t2000\t250\t500" this gives count 2,
        /// price 2.5 and value 5.
        /// </summary>
        public static string PosnetFrameParser(string message)
        {
            try
            {
                // The message is split as given, without the space stripping the getters apply, so
                // field text keeps any spaces it still has.
                string[] tabs = message.Split('\t');

                PosnetFrameType type = Posnet.GetFrameType(message);

                // Sale and reversal frames share one layout. Field 2 is not displayed for either.
                if (type == PosnetFrameType.ReceiptSale)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserSale + "]"
                        + "  PLU: " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosConfigName + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCount + ": " + (Convert.ToDouble(tabs[4]) * 0.001).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchPrice + ": " + (Convert.ToDouble(tabs[5]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchValue + ": " + (Convert.ToDouble(tabs[6]) * 0.01).ToString();

                if (type == PosnetFrameType.ReceiptReversal)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserReversal + "]"
                        + "  PLU: " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosConfigName + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCount + ": " + (Convert.ToDouble(tabs[4]) * 0.001).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchPrice + ": " + (Convert.ToDouble(tabs[5]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchValue + ": " + (Convert.ToDouble(tabs[6]) * 0.01).ToString();

                // Completion, cancellation and ending-invoice frames share one layout: fiscal
                // total, amount to pay, receipt number and cashier in fields 1 to 4. GetPayment
                // reads field 2 of the first two, and GetCashier reads field 4 of all three.
                if (type == PosnetFrameType.ReceiptCompleted)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserCompletionReceipt + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserFiscalTotal + ": " + (Convert.ToDouble(tabs[1]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserToPay + ": " + (Convert.ToDouble(tabs[2]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserReceiptNo + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchCashier + ": " + tabs[4];

                if (type == PosnetFrameType.ReceiptCancelation)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserReceiptCancellation + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserFiscalTotal + ": " + (Convert.ToDouble(tabs[1]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserToPay + ": " + (Convert.ToDouble(tabs[2]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserReceiptNo + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchCashier + ": " + tabs[4];

                // Package frames carry only the amount to pay in field 1 and the cashier number in
                // field 2.
                if (type == PosnetFrameType.PackageComplete)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserCompletePackaging + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserToPay + ": " + (Convert.ToDouble(tabs[1]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[2];

                if (type == PosnetFrameType.PackageCancelation)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserCancellationPackaging + "]"
                        + "   " + Quasaren.Common.Static.StaticTexts.text_PosParserToPay + ": " + (Convert.ToDouble(tabs[1]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[2];

                // Payment and cash-out frames show fields 1 to 3 as they are, and field 4 as an
                // amount in hundredths.
                if (type == PosnetFrameType.Payment)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserPayment + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserPaymentForm + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserType + ": " + tabs[2] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosConfigName + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleAmount + ": " + (Convert.ToDouble(tabs[4]) * 0.01).ToString();

                if (type == PosnetFrameType.CashOut)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserCashOut + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserPaymentForm + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserType + ": " + tabs[2] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosConfigName + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleAmount + ": " + (Convert.ToDouble(tabs[4]) * 0.01).ToString();

                // Payment-type and rest-of-sale frames show only fields 3 and 4; fields 1 and 2
                // are not displayed.
                if (type == PosnetFrameType.PaymentType)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserPaymentType + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserPaymentName + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleAmount + ": " + (Convert.ToDouble(tabs[4]) * 0.01).ToString();

                if (type == PosnetFrameType.ReceiptRestOfSale)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserRestOfSale + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserPaymentName + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleAmount + ": " + (Convert.ToDouble(tabs[4]) * 0.01).ToString();

                if (type == PosnetFrameType.EndingInvoice)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserEndingInvoice + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserFiscalTotal + ": " + (Convert.ToDouble(tabs[1]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserToPay + ": " + (Convert.ToDouble(tabs[2]) * 0.01).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserReceiptNo + ": " + tabs[3] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchCashier + ": " + tabs[4];

                // Login, logout and the three start frames all show the cashier number from field
                // 1 and the cashier name from field 2.
                if (type == PosnetFrameType.CashierLogin)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosSearchLogin + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierName + ": " + tabs[2];

                if (type == PosnetFrameType.CashierLogout)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosSearchLogOut + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierName + ": " + tabs[2];

                if (type == PosnetFrameType.SaleBegin)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserSaleBegin + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierName + ": " + tabs[2];

                if (type == PosnetFrameType.StartPacking)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserStartPacking + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierName + ": " + tabs[2];

                if (type == PosnetFrameType.StartInvoice)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserStartInvoice + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierNo + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCashierName + ": " + tabs[2];

                // Subtotal, leave-subtotal and drawer frames need only their type code; their
                // other fields are ignored.
                if (type == PosnetFrameType.SubTotal)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserSubtotal + "] ";

                if (type == PosnetFrameType.LeaveSubTotal)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserLeaveSubtotal + "] ";

                // All five discount-or-coating codes share one layout. A field 3 of exactly "1"
                // selects the discount labels; any other value, including "01", selects the
                // coating labels. Fields 5 and 6 are shown in hundredths either way, so
                // "50\tx\tx\t1\tx\t1000\t150" reads as a base of 10 and a value of 1.5.
                if (type == PosnetFrameType.DiscountOrCoating1 || type == PosnetFrameType.DiscountOrCoating2 || type == PosnetFrameType.DiscountOrCoating3 || type == PosnetFrameType.DiscountOrCoating4 || type == PosnetFrameType.DiscountOrCoating5)
                {
                    if (tabs[3] == "1")
                        return "[" + Quasaren.Common.Static.StaticTexts.text_PosSearchDiscount + "]"
                            + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserPodstawaRabatu + ": " + (Convert.ToDouble(tabs[5]) * 0.01).ToString() + "  "
                            + Quasaren.Common.Static.StaticTexts.text_PosParserDiscountValue + ": " + (Convert.ToDouble(tabs[6]) * 0.01).ToString();
                    else
                        return "[" + Quasaren.Common.Static.StaticTexts.text_PosGridSaleCoating + "]"
                            + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserPodstawaNarzutu + ": " + (Convert.ToDouble(tabs[5]) * 0.01).ToString() + "  "
                            + Quasaren.Common.Static.StaticTexts.text_PosParserCoatingValue + ": " + (Convert.ToDouble(tabs[6]) * 0.01).ToString();
                }

                // MxN frames show M and N from fields 2 and 3 scaled by 0.001, a PLU from field 4,
                // field 5 in hundredths, and field 6 unscaled. The cancellation frame below uses
                // the same fields.
                if (type == PosnetFrameType.DiscountNumberMxN)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosSearchDiscount + " MxN]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserDiscountNumber + ": " + tabs[1] + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchValue + " M: " + (Convert.ToDouble(tabs[2]) * 0.001).ToString() + " "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchValue + " N: " + (Convert.ToDouble(tabs[3]) * 0.001).ToString()
                        + " PLU: " + tabs[4] + " "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserWartoscZPromocji + "1: " + (Convert.ToDouble(tabs[5]) * 0.01).ToString() + " "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserWartoscZPromocji + ": " + tabs[6];

                if (type == PosnetFrameType.DiscountCancelationMxN)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosSearchDiscount + " MxN " + Quasaren.Common.Static.StaticTexts.text_PosParserCancellation + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserDiscountNumber + ": " + tabs[1] + "  "
                        + " " + Quasaren.Common.Static.StaticTexts.text_PosSearchValue + " M: " + (Convert.ToDouble(tabs[2]) * 0.001).ToString() + "  "
                        + Quasaren.Common.Static.StaticTexts.text_PosSearchValue + " N: " + (Convert.ToDouble(tabs[3]) * 0.001).ToString()
                        + " PLU: " + tabs[4] + " "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserWartoscZPromocji + "1: " + (Convert.ToDouble(tabs[5]) * 0.01).ToString() + " "
                        + Quasaren.Common.Static.StaticTexts.text_PosParserWartoscZPromocji + ": " + tabs[6];

                // Only the card number in field 1 is shown.
                if (type == PosnetFrameType.DiscountCard)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosParserDiscountCard + "]"
                        + "  " + Quasaren.Common.Static.StaticTexts.text_PosParserCardNumber + ": " + tabs[1];

                if (type == PosnetFrameType.Drawer)
                    return "[" + Quasaren.Common.Static.StaticTexts.text_PosGridSaleDrawer + "] ";
                // Unsuported frames and codes with no branch above, for example 60 or 9999, come
                // back unchanged.
                return message;
            }
            catch
            {
                // Catches anything raised while building the text, such as a missing field or a
                // non-numeric amount. The caller then gets the raw frame instead of an exception.
                return message;
            }
        }
    }
}
