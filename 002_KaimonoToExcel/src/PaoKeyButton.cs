/*
 * An on-screen key that edits whichever NumericTextBox in its assigned group is highlighted,
 * without taking focus from it. The group is set through TextControls. NumericTextBox.OnEnter
 * marks the box it enters as Highlighted. OnClick finds the first highlighted box and rewrites its
 * text around the caret and selection according to this button's caption.
 */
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
			// The array is copied, so later changes to the caller's array do not change the group.
			// The controls themselves are still shared.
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
			// Without a group, the click returns before base.OnClick, so Click handlers do not
			// run.
			if( this.opTextControls == null )
			{
				return;
			}
      	
			//パオの選択しているテキストボックスを取得
			InputControls.NumericTextBox selectedBox = null;
			foreach(Control ctl in this.TextControls)
			{
				if( ctl is InputControls.NumericTextBox)
				{
					InputControls.NumericTextBox txt = (InputControls.NumericTextBox)ctl;
					if( txt.Highlighted )
					{
						selectedBox = txt;
						break;
					}
				}
			}
			//パオの選択しているコントロールを取得できない場合は処理を抜ける
			if( selectedBox == null )
			{
				return;
			}
			//パオの選択しているテキストコントロールのテキスト情報を抽出
			int pos = selectedBox.SelectionStart ;
			// Captions longer than one character are matched by case-insensitive substring, in the
			// order docomo, softbank, au, back, del, and only the first match applies.
			string keyText = this.Text;
			//選択しているテキストらの選択開始位置前のテキスト取得
			string before = selectedBox.Text.Substring(0,pos) ;
			//選択しているテキストの選択開始位置,選択位置threetウラムテキスト
			string after = selectedBox.Text.Substring(pos + selectedBox.SelectionLength ,
				selectedBox.Text.Length - (pos + selectedBox.SelectionLength)) ;

			// before and after leave out the selection. With text "1234", caret at 1 and 2
			// characters selected, they are "1" and "4". A one-character key "9" then gives "194"
			// with the caret at 2, unless the result would exceed MaxLength.
			if (keyText.Length ==1)
			{
				if( (( before + keyText + after).Length <= selectedBox.MaxLength  )) //修正20060530最大桁数だけ入力できるように
				{
					selectedBox.Text = before + keyText + after;
					selectedBox.SelectionStart = (before + keyText ).Length;
				}
			}
			else if (keyText.ToLower ().IndexOf("docomo")>=0)
			{
				//cell phone
				keyText = "@docomo.ne.jp" ;
				// The selection is dropped, and the domain is appended at the end and selected, so
				// pressing another domain key swaps it.
				selectedBox.Text = before + after + keyText ;
				selectedBox.SelectionStart = (before +after).Length ;
				selectedBox.SelectionLength = keyText.Length ;
			}
			else if (keyText.ToLower ().IndexOf("softbank")>=0)
			{
				//cell phone
				keyText = "@softbank.ne.jp" ;
				selectedBox.Text = before + after + keyText ;
				selectedBox.SelectionStart = (before +after).Length ;
				selectedBox.SelectionLength = keyText.Length ;
			}
			else if (keyText.ToLower ().IndexOf("au")>=0)
			{
				//cell phone
				keyText = "@ezweb.ne.jp" ;
				selectedBox.Text = before + after + keyText ;
				selectedBox.SelectionStart = (before +after).Length ;
				selectedBox.SelectionLength = keyText.Length ;
			}
			else if (keyText.ToLower ().IndexOf("back")>=0) //BACK
			{
				// Back with no selection deletes the character before the caret: "1234" with the
				// caret at 2 becomes "134" with the caret at 1. With a selection, it deletes only
				// the selection.
				if (selectedBox.SelectionLength == 0)
				{
					if (before.Length > 0 )
					{
						selectedBox.Text = before.Substring(0,before.Length-1)  + after;
						selectedBox.SelectionStart = before.Length -1;
					}
				}
				else
				{
					selectedBox.Text = before  + after;
					selectedBox.SelectionStart = before.Length;
				}
			}
			else if (keyText.ToLower ().IndexOf("del")>=0) //DEL
			{
				if (selectedBox.SelectionLength == 0)
				{
					if (after.Length > 0 )
					{
						selectedBox.Text = before  + after.Substring(1, after.Length-1);
					}
				}
				else
				{
					selectedBox.Text = before  + after;
				}
					selectedBox.SelectionStart = before.Length;
			}
			// This check stands apart from the chain above, so it runs after any edit. An Enter
			// caption reformats the whole text as an integer: "12" becomes "0012" with the default
			// "0000". Text that is not an integer stays as it is.
			if (keyText.ToLower ().IndexOf("enter")>=0)
			{
				if (this.FormatString!= "")
				{
					try
					{
						selectedBox.Text = Int32.Parse(selectedBox.Text).ToString(this.FormatString) ;
					}
					catch
					{
						//何もしない
					}
				}
			}
			base.OnClick (e);
		}
	}
}
