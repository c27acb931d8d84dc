/*
 * Check box that turns off its Selectable style, so it can't be selected.
 */
using System.Windows.Forms;

namespace KaimonoToExcel
{
    class PelriraCheckBoxNotFocus : CheckBox
    {
        public PelriraCheckBoxNotFocus()
        {
            this.SetStyle(ControlStyles.Selectable, false);
        }
    }
}
