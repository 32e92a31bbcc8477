/*
 * Holds the static state that the ReportManager parts share, such as the language manager and the
 * current PDF writer.
 */
using System.Xml.Schema;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PrireRia.Parm;
using ISSLib;
using PrireRia.Utils;
using PrireRia;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public static partial class ReportManager
    {
        #region private DATA
        private static PrireRia.Parm.ParmTreeManager ParmTreeManager;
        private static string SonicUnit;
        private static bool Version28;
        private static PrireRia.Utils.Preferences Preferences;
        /// <summary>
        /// WriteHeaders reads this without a null check, so it must be assigned before headers are
        /// written.
        /// </summary>
        private static PrireRia.LanguageManagerEx mLanguage;
        private static PdfWriter currentwriter = null;
        #endregion
    }
}
