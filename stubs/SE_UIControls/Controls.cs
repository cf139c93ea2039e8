// Stand-in for the maker's SE_UIControls library: its controls, as the plain WPF controls they extend.
using System.Windows.Controls;

namespace SE_UIControls
{
    public class SE_FloatingIconButton : Button
    {
    }

    public class SE_IconButton : Button
    {
    }

    public class SE_ComboBox : ComboBox
    {
    }

    public class SE_TextBox : TextBox
    {
    }

    public class SE_RoundProgressBar : ProgressBar
    {
    }
}
