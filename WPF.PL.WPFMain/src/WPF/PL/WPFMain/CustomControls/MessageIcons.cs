/*
 * The icon a FrmMessage shows beside its text.
 */
namespace WPF.PL.WPFMain.CustomControls
{
    public enum MessageIcons
    {
        Error
    }
}
