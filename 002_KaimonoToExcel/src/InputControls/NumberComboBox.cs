using System;
using System.Windows.Forms;

namespace InputControls
{
    /// <summary>
    /// A combo box that selects all its text on entry. On leaving, it rewrites the text as an
    /// integer from 10 to 200 and uses 100 for anything else, such as "250" or "abc".
    /// </summary>
    internal class NumberComboBox : System.Windows.Forms.ComboBox
	{
		public NumberComboBox()
		{

		}
		protected override void OnEnter(System.EventArgs e)
		{
			this.SelectAll();

			base.OnEnter (e);
		}

		protected override void OnLeave(System.EventArgs e)
		{
			long val = 100;
			try
			{
				val = Int32.Parse(this.Text);
				if( val < 10 || val > 200)
				{
					val = 100;
				}
			}
			catch
			{
			   //何もしない
			}
			this.Text = val.ToString("#,0");
			base.OnLeave (e);
		}
	}
}
