/*
 * Label that takes its look from the application's CellHeader style resource.
 */
using Microsoft.Maui.Controls;

namespace Debate.Controls;

public class CellHeader : Label
{
    public CellHeader()
    {
        Style = (Style)Application.Current.Resources["CellHeader"];
    }
}
