/*
 * Combo box that selects its text on entry and, on leaving, replaces it with a whole number from
 * 10 to 200, using 100 for text that is out of range or not a number.
 */
using System;
using System.Windows.Forms;

namespace KaimonoToExcel
{
    class PelriraPersentComboBox : ComboBox
    {
        protected override void OnEnter(EventArgs e)
        {
            this.SelectAll();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            long n = 100;

            try
            {
                n = Int32.Parse(this.Text);
                if ((n < 10) || (n > 200))
                    n = 100;
            }
            catch
            {
                //:何もしない
            }
            this.Text = n.ToString("#,0");

            base.OnLeave(e);
        }
    }
}
