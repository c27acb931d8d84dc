using System.Collections;
using System.Windows.Forms;
using InputControls;

namespace  KaimonoToExcel
{
	//引数に与えられたコントロールの全Textコントロールを返す
	public class TextBoxInControls
	{
		private ArrayList _paoTextBoxes;
		//コントロールコレクションを列挙
		private void CollectPaoTextBoxControls(Control top)
		{
	    
			// Every child is visited, so boxes inside panels or group boxes are found too.
			foreach(Control ctl in top.Controls)
			{
				if (ctl is NumericTextBox)
				{
					this._paoTextBoxes.Add(ctl);
				}
				this.CollectPaoTextBoxControls(ctl);
			}
		}
        //キャストオ書けーしてるやつ(PaoTextBox)全てを配列に格納して戻す
		public Control[] GetPaoTextBoxControls(Control top)
		{
			this._paoTextBoxes= new ArrayList();
			this.CollectPaoTextBoxControls(top)	;
			return (Control[])this._paoTextBoxes.ToArray(typeof(Control));
		}
	}

}
