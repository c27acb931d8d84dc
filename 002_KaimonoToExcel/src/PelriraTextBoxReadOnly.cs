/*
 * Read-only text box that is neither selectable nor a tab stop, so it only shows text.
 */
using System.Windows.Forms;

namespace KaimonoToExcel
{
    class PelriraTextBoxReadOnly : TextBox
    {
        public PelriraTextBoxReadOnly()
        {
            this.SetStyle(ControlStyles.Selectable, false);
            this.ReadOnly = true;
            this.TabStop = false;
        }
    }
}
