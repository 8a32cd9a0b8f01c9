using System.Windows;
using System.Windows.Threading;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace RefreshGroupSummaries
{
    public partial class App : Application
    {
    }
}
