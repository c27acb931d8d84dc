using System;
using System.Windows.Forms;

namespace KaimonoToExcel
{
	/// <summary>
	/// テンキー用のボタン
	/// </summary>
	public class  PaoKeyButton: System.Windows.Forms.Button
	{
		private Control[] opTextControls;//テキストコントロール

		public string FormatString = "0000";

		/// <summary>
		/// Not selectable, so a click leaves focus and selection in the text box.
		/// </summary>
		public PaoKeyButton(){
			//フォーカスを受け取らない
			this.SetStyle(ControlStyles.Selectable , false);
		}
		
		/// <summary>
		/// テキストボックスの被ないせコントロールを設定
		/// </summary>
		public  Control[] TextControls 
		{
			get{ return opTextControls; }
			set{
				if( value==null )
				{
					opTextControls = value;
				}
				else
				{
					//パオ用のテキストコントロールのコピー
					opTextControls = new Control[value.Length];
					for(int cnt = 0 ; cnt < value.Length ; cnt++){
						opTextControls[cnt] = value[cnt];
					}
				}
			}
		}

		protected  override void OnClick(EventArgs e)
		{
			if( this.opTextControls == null )
			{
				return;
			}
      	
			//パオの選択しているテキストボックスを取得
			InputControls.NumericTextBox pctrl = null;
			foreach(Control ctl in this.TextControls)
			{
				if( ctl is InputControls.NumericTextBox)
				{
					InputControls.NumericTextBox txt = (InputControls.NumericTextBox)ctl;
					if( txt.Highlighted )
					{
						pctrl = txt;
						break;
					}
				}
			}
			//パオの選択しているコントロールを取得できない場合は処理を抜ける
			if( pctrl == null )
			{
				return;
			}
			//パオの選択しているテキストコントロールのテキスト情報を抽出
			int pos = pctrl.SelectionStart ;
			string botton = this.Text;
			//選択しているテキストらの選択開始位置前のテキスト取得
			string before = pctrl.Text.Substring(0,pos) ;
			//選択しているテキストの選択開始位置,選択位置threetウラムテキスト
			string after = pctrl.Text.Substring(pos + pctrl.SelectionLength ,
				pctrl.Text.Length - (pos + pctrl.SelectionLength)) ;

			// A one-character key replaces the selection. It is dropped when the result would
			// exceed MaxLength, so with MaxLength 4 and text 1234 a fifth digit is ignored.
			if (botton.Length ==1)
			{
				if( (( before + botton + after).Length <= pctrl.MaxLength  )) //修正20060530最大桁数だけ入力できるように
				{
					pctrl.Text = before + botton + after;
					pctrl.SelectionStart = (before + botton ).Length;
				}
			}
			else if (botton.ToLower ().IndexOf("docomo")>=0)
			{
				//cell phone
				botton = "@docomo.ne.jp" ;
				pctrl.Text = before + after + botton ;
				pctrl.SelectionStart = (before +after).Length ;
				pctrl.SelectionLength = botton.Length ;
			}
			else if (botton.ToLower ().IndexOf("softbank")>=0)
			{
				//cell phone
				botton = "@softbank.ne.jp" ;
				pctrl.Text = before + after + botton ;
				pctrl.SelectionStart = (before +after).Length ;
				pctrl.SelectionLength = botton.Length ;
			}
			else if (botton.ToLower ().IndexOf("au")>=0)
			{
				//cell phone
				botton = "@ezweb.ne.jp" ;
				pctrl.Text = before + after + botton ;
				pctrl.SelectionStart = (before +after).Length ;
				pctrl.SelectionLength = botton.Length ;
			}
			else if (botton.ToLower ().IndexOf("back")>=0) //BACK
			{
				// With no selection, this deletes the character before the caret. At the start of
				// the text nothing changes.
				if (pctrl.SelectionLength == 0)
				{
					if (before.Length > 0 )
					{
						pctrl.Text = before.Substring(0,before.Length-1)  + after;
						pctrl.SelectionStart = before.Length -1;
					}
				}
				else
				{
					pctrl.Text = before  + after;
					pctrl.SelectionStart = before.Length;
				}
			}
			else if (botton.ToLower ().IndexOf("del")>=0) //DEL
			{
				if (pctrl.SelectionLength == 0)
				{
					if (after.Length > 0 )
					{
						pctrl.Text = before  + after.Substring(1, after.Length-1);
					}
				}
				else
				{
					pctrl.Text = before  + after;
				}
					pctrl.SelectionStart = before.Length;
			}
			// This is a separate test, not else-if. FormatString 0000 turns 12 into 0012, and text
			// that fails to parse stays.
			if (botton.ToLower ().IndexOf("enter")>=0)
			{
				if (this.FormatString!= "")
				{
					try
					{
						pctrl.Text = Int32.Parse(pctrl.Text).ToString(this.FormatString) ;
					}
					catch
					{
						//何もしない
					}
				}
			}
			// The early returns skip base.OnClick, so Click handlers run only when a target box
			// was found.
			base.OnClick (e);
		}
	}
}
