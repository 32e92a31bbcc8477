// Stand-in for the control library's MaskedTextChangedEventHandler (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public delegate void MaskedTextChangedEventHandler(object sender, MaskedTextChangedEventArgs e);
}
