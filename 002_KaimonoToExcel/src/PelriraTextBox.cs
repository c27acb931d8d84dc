/*
 * Text box with optional digit-only typing, a number format applied on leaving, and a highlight
 * shared by a group. Entering a box turns every flagged box of its TextControls white and itself
 * pale yellow. PelriraFocused is the flag the boxes of a group read and reset on one another, so a
 * box keeps its highlight after leaving until another box of the group is entered.
 */
using System.Drawing;
using System.Windows.Forms;

namespace KaimonoToExcel
{
    class PelriraTextBox : TextBox
    {
        public bool IsNumber;
        public string FormatString = "";

        public PelriraTextBox()
        {
        }

        public bool PelriraFocused;
        Control[] _textControls;
        public Control[] TextControls
        {
            get { return _textControls; }
            set
            {
                if (value == null)
                {
                    _textControls = value;
                    return;
                }

                // The array is copied, so later changes to the caller's array don't change the
                // group.
                _textControls = new Control[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    _textControls[i] = value[i];
                }
            }
        }

        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            if (IsNumber)
            {
                if (e.KeyChar < '0' || e.KeyChar > '9')
                {
                    // Digits and backspace (char 8) are let through; every other typed character
                    // is dropped.
                    if (e.KeyChar != (char)8)
                        e.Handled = true;
                }
            }
            base.OnKeyPress(e);
        }
        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
        }



        /// <summary>
        /// Only boxes in TextControls get reset to white; with no group set, the highlight is
        /// skipped and only the Enter handlers run.
        /// </summary>
        protected override void OnEnter(System.EventArgs e)
        {
            //最後に入力使用としたTextBox以外のすべてをフォーカスを外し、白い背景にする
            if (TextControls == null)
            {
                base.OnEnter(e);
                return;
            }

            foreach (Control control in TextControls)
            {
                if (control is PelriraTextBox)
                {
                    PelriraTextBox box = (PelriraTextBox)control;
                    if (box.PelriraFocused)
                    {
                        box.PelriraFocused = false;
                        box.BackColor = Color.White;
                    }
                }
            }


            PelriraFocused = true;

            this.BackColor = Color.FromArgb(255, 255, 200);

            base.OnEnter(e);
        }
        protected override void OnLeave(System.EventArgs e)
        {
            // Only number boxes that have a format are formatted; Leave handlers run for every box.
            if (FormatString == "" || !IsNumber)
            {
                base.OnLeave(e);
                return;
            }

            try
            {
                // Text that doesn't parse as an int stays as it is. For example, with FormatString
                // "#,0", 12345 becomes 12,345, which a second leave can't parse and so leaves
                // alone.
                this.Text = int.Parse(this.Text).ToString(FormatString);
            }
            catch
            {
            }
            base.OnLeave(e);
        }
    }
}
