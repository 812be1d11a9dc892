// Stand-in for DevExpress's WPF controls (not served by any package registry): only the members
// the Gateway program uses, built on WPF's own controls. The real DevExpress assemblies replace it.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A text editor: WPF's TextBox.
    /// </summary>
    public class TextEdit : TextBox
    {
    }
}
