// Replacement for the Telerik UI for WPF controls that 036 WebShopInstaller's XAML names (Telerik is
// not served): each derives from the WPF control it dresses up and adds nothing, so the XAML's
// Content, Click, Text, TextChanged, Minimum/Maximum/Value work as WPF's own.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadWatermarkTextBox : TextBox
    {
    }

    public class RadProgressBar : ProgressBar
    {
    }

    public class RadTransitionControl : ContentControl
    {
    }
}
