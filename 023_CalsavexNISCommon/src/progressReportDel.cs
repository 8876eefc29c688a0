/*
 * Progress callbacks, one with a number and one with text and a percent.
 */
using System;

namespace Calsavex.NIS.Common
{
    public delegate void progressReportDel(Int32 i);
    public delegate void progressTextPercentReportDel(String text, Int32 percent);
}
