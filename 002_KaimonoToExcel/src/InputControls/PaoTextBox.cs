using System;
using System.Windows.Forms;
using System.Drawing;

namespace InputControls
{
	/// <summary>
	/// 読み取り専用のＴｅｘｔＢｏｘ
	/// </summary>
    internal class ReadOnlyTextBox : System.Windows.Forms.TextBox
	{
		public ReadOnlyTextBox(){
			this.SetStyle(ControlStyles.Selectable , false);
			this.ReadOnly = true;
			this.TabStop = false;
		}
	}
	
	/// <summary>
	/// ＣｈｅｃｋＢｏｘ
	/// </summary>
    internal class NonSelectableCheckBox : System.Windows.Forms.CheckBox
	{
		public NonSelectableCheckBox(){
			this.SetStyle(ControlStyles.Selectable , false);
		}
	}
	/// <summary>
	/// Pao入力用のＴｅｘｔＢｏｘ
	/// </summary>
    internal class NumericTextBox : System.Windows.Forms.TextBox
	{
		// 数字入力にするフラグ
		public bool DigitsOnly;
		//
		private Control[] opTextControls;  //ＴｅｘｔｂｏｘコントロールＩＤ配列を格納
		//
		public bool Highlighted;
		
		/// <summary>
		/// 数字のみ入力のフォーマット（３ケタ区切り等）
		/// 例　#,0
		/// </summary>
		public  string NumberFormat = "";

    
		public NumericTextBox()
		{

		}

		/// <summary>
		/// パオ用のテキストを設定する
		/// </summary>
		public  Control[] TextControls 
		{
			get{ return opTextControls; }
			// Stores a copy of the array. The controls in it are shared, not copied.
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

		// キー押下時のイベント　OnKey～として発生
		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			//数字のみ入力の場合のチェック 数字とBSキー以外は、入力できない。
			if(this.DigitsOnly)
			{
				// Only digits and backspace (0x08) get through. Text set through Text is not
				// checked.
				if ( (e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 0x08 )
				{
					//OnKeyPress以下は動作させず処理を抜ける
					e.Handled = true ;
				}
			}
			base.OnKeyPress (e);
		}

		/// <summary>
		/// 入力値が変更された際のイベント
		/// </summary>
		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged (e);
		}

		/// <summary>
		/// フォーカスを受け取ったときのイベント
		/// </summary>
		protected override void OnEnter(System.EventArgs e)
		{
			// Without a group, the box is never highlighted and so never becomes the keypad
			// target; Enter handlers still run.
			if( this.opTextControls == null )
			{
				base.OnEnter (e);
				return;
			}
			//パオが選択している部分のテキストボックスを初期化
			foreach(Control ctl in this.TextControls)
			{
				// Clears the other highlights in the group so the keypad finds only this box.
				if( ctl is NumericTextBox)
				{
					NumericTextBox txt = (NumericTextBox)ctl;
					if( txt.Highlighted )
					{
						txt.Highlighted = false;
						txt.BackColor = Color.White;
					}
				}
			}
			//現在選択したテキストボックスの色を黄色くする
			this.Highlighted = true;
			this.BackColor = Color.FromArgb(255, 255 ,200);

			base.OnEnter (e);
		}

		/// <summary>
		/// フォーカスが外れた時のイベント
		/// </summary>
		protected override void OnLeave(System.EventArgs e)
		{
			// Only DigitsOnly boxes that have a format are formatted; Leave handlers run for every
			// box.
			if( this.NumberFormat == "" || !this.DigitsOnly )
			{
				base.OnLeave (e);
				return;
			}
			try
			{
				// With #,0, 1234 becomes 1,234. Empty, over-range or already formatted text fails
				// to parse and stays as it is.
				this.Text = Int32.Parse(this.Text).ToString(this.NumberFormat) ;
			}
			catch
			{
			   //何もしない
			}
			base.OnLeave (e);
		}

	}//TextBox
}
