using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Writes reports of logs, as PDF (PDFsharp) or CSV, and the PDF of trigger descriptions. The
    /// Raport* methods write to the given file (the server's report reaction); ExportPDF and
    /// ExportCSV ask the client's user where to save.
    /// </summary>
    public static class ReportGenerator
    {
        private const double Margin = 40;
        private const char CsvSeparator = ';';

        public static string CreateFileName()
        {
            return dictionary.Instance["Report"] + "_" + DateTime.Now.ToString("yyyy_MM_dd HH-mm-ss");
        }

        public static void ExportPDF(List<Log> logs)
        {
            string fileName = AskForFileName(".pdf", dictionary.Instance["PDF Documents"] + "|*.pdf");
            if (fileName != null)
                RaportExportPdf(logs, fileName, DateTime.Now);
        }

        public static void ExportCSV(List<Log> logs)
        {
            string fileName = AskForFileName(".csv", "CSV|*.csv");
            if (fileName != null)
                RaportExportCsv(logs, fileName, DateTime.Now);
        }

        /// <summary>
        /// One line a log: date, type, source and description, under a header line.
        /// </summary>
        public static void RaportExportCsv(List<Log> logs, string fileName, DateTime time)
        {
            var text = new StringBuilder();
            text.AppendLine(CsvLine(dictionary.Instance["Date"], dictionary.Instance["Type"], dictionary.Instance["Name"], dictionary.Instance["Description"]));
            foreach (var log in logs)
                text.AppendLine(CsvLine(DateText(log), log.TypeDescription, log.Name, log.Description));
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// A title with the time of the report, then one block a log: date, type and source in
        /// bold, the description below.
        /// </summary>
        public static void RaportExportPdf(List<Log> logs, string fileName, DateTime time)
        {
            var writer = new PdfWriter(dictionary.Instance["Report"] + " " + time.ToString("yyyy-MM-dd HH:mm:ss"));
            foreach (var log in logs)
            {
                writer.Write(DateText(log) + "   " + log.TypeDescription + "   " + log.Name, true);
                if (!string.IsNullOrEmpty(log.Description))
                    writer.Write(log.Description, false);
                writer.Space();
            }
            writer.Save(fileName);
        }

        /// <summary>
        /// Each name in bold with its description below, in the order given.
        /// </summary>
        public static void Export(List<string> names, List<string> descriptions, string fileName)
        {
            var writer = new PdfWriter(dictionary.Instance["Report"] + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            for (int i = 0; i < names.Count; i++)
            {
                writer.Write(names[i], true);
                if (i < descriptions.Count)
                    writer.Write(descriptions[i], false);
                writer.Space();
            }
            writer.Save(fileName);
        }

        private static string AskForFileName(string extension, string filter)
        {
            var dialog = new SaveFileDialog { FileName = CreateFileName(), DefaultExt = extension, Filter = filter };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private static string DateText(Log log)
        {
            return log.ExecutionDate.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static string CsvLine(params string[] values)
        {
            return string.Join(CsvSeparator.ToString(), values.Select(CsvValue));
        }

        private static string CsvValue(string value)
        {
            value = value ?? string.Empty;
            if (value.IndexOfAny(new[] { CsvSeparator, '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Lays text out down A4 pages, wrapping lines at the margin and starting a new page when
        /// one is full.
        /// </summary>
        private sealed class PdfWriter
        {
            private readonly PdfDocument document = new PdfDocument();
            private readonly XFont regular = new XFont("Arial", 9);
            private readonly XFont bold = new XFont("Arial", 9, XFontStyleEx.Bold);
            private XGraphics graphics;
            private PdfPage page;
            private double y;

            public PdfWriter(string title)
            {
                NewPage();
                var titleFont = new XFont("Arial", 14, XFontStyleEx.Bold);
                graphics.DrawString(title, titleFont, XBrushes.Black, Margin, y + titleFont.Height);
                y += titleFont.Height * 2;
            }

            public void Write(string text, bool isBold)
            {
                var font = isBold ? bold : regular;
                foreach (var paragraph in (text ?? string.Empty).Replace("\r", "").Split('\n'))
                {
                    foreach (var line in Wrap(paragraph, font))
                    {
                        if (y + font.Height > page.Height.Point - Margin)
                            NewPage();
                        graphics.DrawString(line, font, XBrushes.Black, Margin, y + font.Height);
                        y += font.Height * 1.2;
                    }
                }
            }

            public void Space()
            {
                y += regular.Height * 0.6;
            }

            public void Save(string fileName)
            {
                graphics.Dispose();
                document.Save(fileName);
            }

            private void NewPage()
            {
                graphics?.Dispose();
                page = document.AddPage();
                graphics = XGraphics.FromPdfPage(page);
                y = Margin;
            }

            private IEnumerable<string> Wrap(string paragraph, XFont font)
            {
                double width = page.Width.Point - 2 * Margin;
                var line = new StringBuilder();
                foreach (var word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && graphics.MeasureString(candidate, font).Width > width)
                    {
                        yield return line.ToString();
                        line.Clear().Append(word);
                    }
                    else
                    {
                        line.Clear().Append(candidate);
                    }
                }
                yield return line.ToString();
            }
        }
    }
}
