// Stand-in for WPF's System.Windows.Visibility (PresentationCore), which doesn't run on Linux:
// the one enum that the library uses, with WPF's members in WPF's order.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
