/*
 * Date picker with two blank states beside a date: empty, read from Value as null, and no-select,
 * read as the marker string "1800/01/01 0:00:00". The base control always uses a custom format.
 * The shadowed Format and CustomFormat only pick the pattern SetFormat writes into
 * base.CustomFormat, and the blank states overwrite it with literal text such as " 未定". Delete or
 * Escape empties the picker and a minus key sets no-select; typing into or opening a blank picker
 * puts today's date in. base.Value keeps the last date while the picker is blank.
 */
using System;   
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace KaimonoToExcel
{
 class PelriraDateTimePicker: DateTimePicker
    {
     /// <summary>
     /// Set by SetToNullValue and SetToNoSelectValue, each of which clears the other; both are
     /// cleared when a date is set.
     /// </summary>
     private bool _isNull;
     private string _nullValue;
     private bool _isNoSelect;
     private string _noSelectValue;
     private string _customFormat;
     /// <summary>
     /// Format as callers see it; base.Format stays Custom from the constructor on.
     /// </summary>
     private DateTimePickerFormat _format = DateTimePickerFormat.Long;
     private string _formatAsString;
        public PelriraDateTimePicker()
        {
            // Custom must be set on the base first, or the text written into base.CustomFormat
            // would not be shown.
            base.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.NullValue = " 未定";
            this.Format = DateTimePickerFormat.Long;
            this.Value = System.DateTime.Now;
        }
        /// <summary>
        /// Only stored here; it reaches the base control when SetFormat runs with Format set to
        /// Custom, e.g. on setting Format or on leaving a blank state.
        /// </summary>
        public new string CustomFormat
        {
            get { return _customFormat; }
            set
            {
                _customFormat = value;
            }
        }

        public new DateTimePickerFormat Format
        {
            get { return _format; }
            set
            {
                _format = value;
                SetFormat();
                OnFormatChanged(EventArgs.Empty);
            }
        }
        private string FormatAsString
        {
            get { return _formatAsString; }
            set
            {
                _formatAsString = value;
                base.CustomFormat = value;
            }
        }
        private void SetFormat()
        {
           // Patterns come from the current culture on each call, so a culture change shows only
           // when SetFormat next runs.
           DateTimeFormatInfo dtf = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
            switch (this._format)
        {
            case DateTimePickerFormat.Long:
                this.FormatAsString = dtf.LongDatePattern;
                break;
            case DateTimePickerFormat.Short:
                this.FormatAsString = dtf.ShortDatePattern;
                break;
            case DateTimePickerFormat.Time:
                this.FormatAsString = dtf.ShortTimePattern;
                break;
            case DateTimePickerFormat.Custom:
                this.FormatAsString = this.CustomFormat;
                break;

        }
    }
        public new object Value
        {
            get
            {
                // No-select returns a string, not a DateTime, so OnKeyDown tests for it through
                // ToString.
                if (this._isNull)
                    return null;
                if (this._isNoSelect)
                    return "1800/01/01 0:00:00";
                else
                    return base.Value;
            }
            set
            {
                if (value == null || System.Convert.IsDBNull(value))
                {
                    SetToNullValue();
                    return;
                }
                else if (value.ToString() == "1800/01/01 0:00:00" || value.ToString() == "1800/01/01 0:00:00")
                {
                    SetToNoSelectValue();
                    return;
                }
                else
                {
                    // Leaving a blank state first restores the pattern; any other value must be a
                    // boxed DateTime, or the cast throws, e.g. for a date passed as text.
                    SetToDateTimeValue();
                    base.Value = (DateTime)value;
                }

            }
        }

        private void SetToDateTimeValue()
        {

            if (this._isNull)
            {
                this.SetFormat();
                this._isNull = false;
                // ValueChanged is raised because the shown text changes from placeholder to date
                // even when base.Value stays the same.
                base.OnValueChanged(new EventArgs());
            }
            if (this._isNoSelect)
            {
                this.SetFormat();
                this._isNoSelect = false;
                base.OnValueChanged(new EventArgs());
            }
        }
        private void SetToNullValue()
        {
            this._isNull = true;
            this._isNoSelect = false;
            // The text defaults to " 未定", becomes " 未了" when NullValue is exactly "未了", and " －"
            // when NullValue trims to "－"; Trim needs NullValue to be non-null here.
            base.CustomFormat = _nullValue == " 未定" || _nullValue == "" || _nullValue == null || _nullValue == String.Empty ? " 未定" : " 未定";
            if (this.NullValue == "未了")
            {
                base.CustomFormat = " 未了";
            }
            else if(this.NullValue.Trim()=="－")
            {
                base.CustomFormat = " －";
            }

        }
        private void SetToNoSelectValue()
        {
            this._isNoSelect = true;
            this._isNull = false;
            base.CustomFormat = _noSelectValue == "1800/01/01 0:00:00" ? " －" : " －";
        }
        public string NullValue
        {
            get { return this._nullValue; }
            set { this._nullValue = value; }
        }
        public string NoSelectValue
        {
            get { return this._noSelectValue; }
            set { this._noSelectValue = value; }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Highlights only when the color is white or already the highlight, so a picker given
            // another BackColor keeps it; OnLeave undoes it under the same test.
            if (BackColor == Color.FromArgb(255, 255, 200) || BackColor == Color.White)
            {
                BackColor = Color.FromArgb(255, 255, 200);
            }
            base.OnEnter(e);
        }
        protected override void OnLeave(EventArgs e)
        {
            if (BackColor == Color.FromArgb(255, 255, 200) || BackColor == Color.White)
            {
                BackColor = Color.White;
            }
            base.OnLeave(e);
        }

        /// <summary>
        /// Overridden only to carry the attributes, which show BackColor in the designer and in
        /// code completion.
        /// </summary>
        [
        Browsable( true ),
        EditorBrowsable( EditorBrowsableState.Always ),
        ]            
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor=value;
            }
        }
       
        /// <summary>
        /// The caller owns the returned bitmap. The control is drawn, then the bitmap is redrawn
        /// onto itself through a remap table that turns the system window color into BackColor.
        /// </summary>
        public Bitmap GetControlImage()
        {
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            //コントロールを描画する
            this.DrawToBitmap(bmp, new Rectangle(0, 0, this.Width, this.Height));

            //Graphicsを作成する
            using (Graphics g = Graphics.FromImage(bmp))
            {
                //ColorMapを作成する
                ColorMap[] colorMap = new ColorMap[] { new ColorMap() };
                colorMap[0].OldColor = SystemColors.Window;
                colorMap[0].NewColor = this.BackColor;
                //ImageAttributesを作成する
                using ImageAttributes ia = new ImageAttributes();
                ia.SetRemapTable(colorMap);

                //イメージを描画し直す
                Rectangle destRect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                g.DrawImage(bmp, destRect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);
            }

            return bmp;
        }
 
        private void Redraw()
        {
            Size bsz = SystemInformation.Border3DSize;

            using (Graphics g = this.CreateGraphics())
            using (Bitmap bmp = GetControlImage())
            {
                g.DrawImage(bmp, -bsz.Width, -bsz.Height);
            }
        }

        protected override void OnCloseUp(EventArgs e)
        {
            // Closing the calendar with no mouse button held leaves a blank state and shows the
            // date again.
            if (Control.MouseButtons == 0 && this._isNull)
            {
                this.SetToDateTimeValue();
                this._isNull = false;
            }

            if (Control.MouseButtons == 0 && this._isNoSelect)
            {
                this.SetToDateTimeValue();
                this._isNoSelect = false;
            }
            base.OnCloseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete && e.KeyCode != Keys.Escape && e.KeyCode != Keys.OemMinus && e.KeyCode != Keys.Subtract)
            {
                // The key is replayed as SendKeys reads it: a digit key (D5, NumPad5) as its digit,
                // an arrow, Home or End key in braces ({UP}); a letter key's name is its letter.
                string key = e.KeyCode.ToString();
                if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9))
                    key = key.Substring(key.Length - 1);
                else if (e.KeyCode >= Keys.End && e.KeyCode <= Keys.Down)
                    key = "{" + key.ToUpper() + "}";
                // A blank picker is given today's date, then Right and the pressed key are sent
                // again through SendKeys so the key acts on the date now shown.
                if (this.Value == null || System.Convert.IsDBNull(this.Value))
                {
                    this.Value = System.DateTime.Today;
                    SendKeys.SendWait("{RIGHT}");
                    SendKeys.SendWait(key);
                }
                else if (this.Value.ToString() == "1800/01/01 0:00:00")
                {
                    this.Value = System.DateTime.Today;
                    SendKeys.SendWait("{RIGHT}");
                    SendKeys.SendWait(key);
                }
            }
            // When Value isn't null it is reset to day 1 of its month, e.g. the 17th of March
            // becomes the 1st; this runs for every key.
            if (Value != null)
            {
                DateTime dt = Convert.ToDateTime(Value);
                Value = new DateTime(dt.Year, dt.Month, 1);
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // ValueChanged is raised here because the blank setters don't raise it.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Escape)
            {
                this.Value = null;
                this.OnValueChanged(EventArgs.Empty);
            }
            else if (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract)
            {
                this.Value = "1800/01/01 0:00:00";
                this.OnValueChanged(EventArgs.Empty);
            }
            base.OnKeyUp(e);
        }
        protected override void OnDropDown(EventArgs e)
        {
            // A blank picker opens the calendar on today rather than on the hidden last date in
            // base.Value.
            if (this._isNull || this._isNoSelect)
            {
                this.Value = System.DateTime.Today;
            }
            base.OnDropDown(e);
        }

    }
}
