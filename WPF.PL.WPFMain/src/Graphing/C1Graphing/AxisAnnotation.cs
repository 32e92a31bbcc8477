/*
 * Plain data holder pairing a template name, arbitrary data, a test outcome and display text.
 */
namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    using EvdeNia;

    public class AxisAnnotation
    {
        public string Template;
        public object Data { get; set; }

        public EHealthcareTestOutcome Outcome { get; set; }

        public string Text  { get; set; }
    }
}
