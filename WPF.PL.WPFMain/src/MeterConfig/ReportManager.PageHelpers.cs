/*
 * Helps build PDF reports with iTextSharp: it fills a results table's header row with localized
 * titles, turns a WPF bitmap into JPEG bytes, and starts new pages with optional top spacing. The
 * header text comes from the static mLanguage field declared in the other ReportManager part.
 */
using System.Linq;

using System.IO;
using Midafen.Languages;
using PrireRia;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Windows.Media.Imaging; 

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {
        private static void WriteHeaders(PdfPTable resultstable)
        {
            // Cells are added in column order, so these five titles fill one row when the table
            // has five columns.
            resultstable.AddCell(mLanguage.GetText("Test"));
            resultstable.AddCell(mLanguage.GetText("UpperLimit"));
            resultstable.AddCell(mLanguage.GetText("LowerLimit"));
            resultstable.AddCell(mLanguage.GetText("Measured"));
            resultstable.AddCell(mLanguage.GetText("StatusValue"));
        }
        public static byte[] GetByteArrayFromBitmapImage(BitmapImage image)
        {
            byte[] result;
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                result = ms.ToArray();
            }
            return result;
        }

        private static void MakeNewPage(Document pdfdoc, bool addspacing = true)
        {
            pdfdoc.NewPage();
            if (addspacing)
            {
                pdfdoc.Add(new Paragraph(" ") { Font = { Size = 10 } });
                pdfdoc.Add(new Paragraph(" ") { Font = { Size = 10 } });
            }
        }
    }
}
