// Stand-in for the WPF Toolkit's DataGrid (not served by the package registry): the toolkit's
// xmlns and namespace over WPF 4's own DataGrid, which does all the work.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public enum DataGridRowDetailsVisibilityMode
    {
        Collapsed,
        Visible,
        VisibleWhenSelected
    }

    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public new DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode
        {
            get { return (DataGridRowDetailsVisibilityMode)base.RowDetailsVisibilityMode; }
            set { base.RowDetailsVisibilityMode = (System.Windows.Controls.DataGridRowDetailsVisibilityMode)value; }
        }
    }
}
