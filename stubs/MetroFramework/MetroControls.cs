// Stand-in for the Metro UI control library (MetroFramework), which no package registry serves.
// It keeps only the members the project's forms use, on top of plain WinForms controls.
using System.Windows.Forms;

namespace MetroFramework
{
    public enum MetroColorStyle
    {
        Default,
        Black,
        White,
        Silver,
        Blue,
        Green,
        Lime,
        Teal,
        Orange,
        Brown,
        Pink,
        Magenta,
        Purple,
        Red,
        Yellow
    }
}

namespace MetroFramework.Forms
{
    public class MetroForm : Form
    {
        private bool resizable = true;

        /// <summary>
        /// Style is only stored in this stub and changes nothing on screen, unlike MetroFramework,
        /// which paints the form in that colour.
        /// </summary>
        public MetroColorStyle Style { get; set; }

        public bool Movable { get; set; } = true;

        public bool Resizable
        {
            get { return resizable; }
            set
            {
                resizable = value;
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
            }
        }
    }
}

namespace MetroFramework.Controls
{
    public class MetroTabControl : TabControl
    {
        public MetroColorStyle Style { get; set; }

        public bool UseSelectable { get; set; }
    }

    public class MetroTabPage : TabPage
    {
        public bool HorizontalScrollbarBarColor { get; set; }

        public bool HorizontalScrollbarHighlightOnWheel { get; set; }

        public int HorizontalScrollbarSize { get; set; }

        public bool VerticalScrollbarBarColor { get; set; }

        public bool VerticalScrollbarHighlightOnWheel { get; set; }

        public int VerticalScrollbarSize { get; set; }
    }
}
