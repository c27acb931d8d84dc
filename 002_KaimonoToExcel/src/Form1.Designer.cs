using InputControls;
using NullableDateTimePicker = KaimonoToExcel.PelriraDateTimePicker;

namespace KaimonoToExcel
{

    public partial class Form1 : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            var dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle18 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle19 = new System.Windows.Forms.DataGridViewCellStyle();
            label1 = new System.Windows.Forms.Label();
            splitContainer = new System.Windows.Forms.SplitContainer();
            this.btnURL = new System.Windows.Forms.Button();
            this.txtURL = new System.Windows.Forms.TextBox();
            this.chkビジネス = new System.Windows.Forms.CheckBox();
            this.chkReAmazon = new System.Windows.Forms.CheckBox();
            this.pnlContinue = new System.Windows.Forms.Panel();
            this.btnクレジットカード = new System.Windows.Forms.Button();
            this.txtContinue = new System.Windows.Forms.RichTextBox();
            this.btnGetList = new System.Windows.Forms.Button();
            this.cboSort = new System.Windows.Forms.ComboBox();
            this.cbo店頭 = new System.Windows.Forms.CheckBox();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.chkDeskTop = new System.Windows.Forms.CheckBox();
            this.chk追跡 = new System.Windows.Forms.CheckBox();
            this.cboDay2 = new System.Windows.Forms.ComboBox();
            this.btnサイト情報表示 = new System.Windows.Forms.Button();
            this.chkQ = new System.Windows.Forms.CheckBox();
            this.chkReLogin = new System.Windows.Forms.CheckBox();
            this.webPic = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.btnClr = new System.Windows.Forms.Button();
            this.chk色付 = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.btnVideo = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.cbo無料 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbo検索2 = new System.Windows.Forms.ComboBox();
            this.btn全表示 = new System.Windows.Forms.Button();
            this.btn絞り込み = new System.Windows.Forms.Button();
            this.lbl検索 = new System.Windows.Forms.Label();
            this.cbo検索 = new System.Windows.Forms.ComboBox();
            this.num決済手数料 = new NumericTextBox();
            this.lbl決済手数料 = new System.Windows.Forms.Label();
            this.num消費税 = new NumericTextBox();
            this.lbl消費税計 = new System.Windows.Forms.Label();
            this.numギフト券 = new NumericTextBox();
            this.lblギフト券計 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.lblから = new System.Windows.Forms.Label();
            this.num割引 = new NumericTextBox();
            this.lbl割引 = new System.Windows.Forms.Label();
            this.num利用ポイント = new NumericTextBox();
            this.num請求金額 = new NumericTextBox();
            this.num配送料_手数料 = new NumericTextBox();
            this.num小計 = new NumericTextBox();
            this.lbl請求金額 = new System.Windows.Forms.Label();
            this.lbl利用ポイント = new System.Windows.Forms.Label();
            this.lbl配送料_手数料 = new System.Windows.Forms.Label();
            this.lbl小計 = new System.Windows.Forms.Label();
            this.picImage = new System.Windows.Forms.PictureBox();
            this.lbl期間 = new System.Windows.Forms.Label();
            this.cboComp = new System.Windows.Forms.ComboBox();
            this.optCsv = new System.Windows.Forms.RadioButton();
            this.optExcel = new System.Windows.Forms.RadioButton();
            this.btnSetting = new System.Windows.Forms.Button();
            this.btnCaptureMap = new System.Windows.Forms.Button();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.No = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ImageUrl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemUrl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.店頭 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.注文日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.発送日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.出品者 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.社名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.注文番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.買物種類 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.注文コード = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.商品名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ストア = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.単価 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.数量 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.オプション = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.単体割引 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.小計 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.税別 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.消費税 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.配送料_手数料 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ギフトラッピング = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.利用ポイント = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ギフト券 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PayPay = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.割引種類 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.割引 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.請求金額 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.決済手数料 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.支払方法 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.請求日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.カード番号の一部 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.決済ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.オーダーID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.配送会社 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.追跡番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.到着日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.発送先 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.取引ナビURL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.領収証URL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtHtml = new System.Windows.Forms.TextBox();
            this.dtFrom = new NullableDateTimePicker();
            this.dtTo = new NullableDateTimePicker();
            this.cboDay1 = new System.Windows.Forms.ComboBox();
            this.optSpread = new System.Windows.Forms.RadioButton();
            this.webB = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this._ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.Timer9_2 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnlContinue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.webPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.webB)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(599, 1028);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(0, 36);
            label1.TabIndex = 31;
            // 
            // splitContainer
            // 
            splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer.Location = new System.Drawing.Point(0, 0);
            splitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.Controls.Add(this.btnURL);
            splitContainer.Panel1.Controls.Add(this.txtURL);
            splitContainer.Panel1.Controls.Add(this.chkビジネス);
            splitContainer.Panel1.Controls.Add(this.chkReAmazon);
            splitContainer.Panel1.Controls.Add(this.pnlContinue);
            splitContainer.Panel1.Controls.Add(this.btnGetList);
            splitContainer.Panel1.Controls.Add(this.cboSort);
            splitContainer.Panel1.Controls.Add(this.cbo店頭);
            splitContainer.Panel1.Controls.Add(this.button4);
            splitContainer.Panel1.Controls.Add(this.button3);
            splitContainer.Panel1.Controls.Add(this.chkDeskTop);
            splitContainer.Panel1.Controls.Add(this.chk追跡);
            splitContainer.Panel1.Controls.Add(this.cboDay2);
            splitContainer.Panel1.Controls.Add(this.btnサイト情報表示);
            splitContainer.Panel1.Controls.Add(this.chkQ);
            splitContainer.Panel1.Controls.Add(this.chkReLogin);
            splitContainer.Panel1.Controls.Add(this.webPic);
            splitContainer.Panel1.Controls.Add(this.btnClr);
            splitContainer.Panel1.Controls.Add(this.chk色付);
            splitContainer.Panel1.Controls.Add(this.button2);
            splitContainer.Panel1.Controls.Add(this.btnVideo);
            splitContainer.Panel1.Controls.Add(this.btnHelp);
            splitContainer.Panel1.Controls.Add(this.cbo無料);
            splitContainer.Panel1.Controls.Add(this.label3);
            splitContainer.Panel1.Controls.Add(this.cbo検索2);
            splitContainer.Panel1.Controls.Add(this.btn全表示);
            splitContainer.Panel1.Controls.Add(this.btn絞り込み);
            splitContainer.Panel1.Controls.Add(this.lbl検索);
            splitContainer.Panel1.Controls.Add(this.cbo検索);
            splitContainer.Panel1.Controls.Add(this.num決済手数料);
            splitContainer.Panel1.Controls.Add(this.lbl決済手数料);
            splitContainer.Panel1.Controls.Add(this.num消費税);
            splitContainer.Panel1.Controls.Add(this.lbl消費税計);
            splitContainer.Panel1.Controls.Add(this.numギフト券);
            splitContainer.Panel1.Controls.Add(this.lblギフト券計);
            splitContainer.Panel1.Controls.Add(this.button1);
            splitContainer.Panel1.Controls.Add(this.lblから);
            splitContainer.Panel1.Controls.Add(this.num割引);
            splitContainer.Panel1.Controls.Add(this.lbl割引);
            splitContainer.Panel1.Controls.Add(this.num利用ポイント);
            splitContainer.Panel1.Controls.Add(this.num請求金額);
            splitContainer.Panel1.Controls.Add(this.num配送料_手数料);
            splitContainer.Panel1.Controls.Add(this.num小計);
            splitContainer.Panel1.Controls.Add(this.lbl請求金額);
            splitContainer.Panel1.Controls.Add(this.lbl利用ポイント);
            splitContainer.Panel1.Controls.Add(this.lbl配送料_手数料);
            splitContainer.Panel1.Controls.Add(this.lbl小計);
            splitContainer.Panel1.Controls.Add(this.picImage);
            splitContainer.Panel1.Controls.Add(this.lbl期間);
            splitContainer.Panel1.Controls.Add(this.cboComp);
            splitContainer.Panel1.Controls.Add(this.optCsv);
            splitContainer.Panel1.Controls.Add(this.optExcel);
            splitContainer.Panel1.Controls.Add(this.btnSetting);
            splitContainer.Panel1.Controls.Add(this.btnCaptureMap);
            splitContainer.Panel1.Controls.Add(this.dgv);
            splitContainer.Panel1.Controls.Add(this.txtHtml);
            splitContainer.Panel1.Controls.Add(this.dtFrom);
            splitContainer.Panel1.Controls.Add(this.dtTo);
            splitContainer.Panel1.Controls.Add(this.cboDay1);
            splitContainer.Panel1.Controls.Add(this.optSpread);
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.Controls.Add(this.webB);
            splitContainer.Size = new System.Drawing.Size(1284, 691);
            splitContainer.SplitterDistance = 1081;
            splitContainer.TabIndex = 37;
            // 
            // btnURL
            // 
            this.btnURL.Location = new System.Drawing.Point(319, 160);
            this.btnURL.Name = "btnURL";
            this.btnURL.Size = new System.Drawing.Size(206, 32);
            this.btnURL.TabIndex = 1082;
            this.btnURL.Text = "URLへ(メルカリ認証用)";
            this.btnURL.UseVisualStyleBackColor = true;
            this.btnURL.Visible = false;
            this.btnURL.Click += new System.EventHandler(this.btnURL_Click);
            // 
            // txtURL
            // 
            this.txtURL.Location = new System.Drawing.Point(24, 160);
            this.txtURL.Name = "txtURL";
            this.txtURL.Size = new System.Drawing.Size(288, 43);
            this.txtURL.TabIndex = 1081;
            this.txtURL.Visible = false;
            // 
            // chkビジネス
            // 
            this.chkビジネス.AutoSize = true;
            this.chkビジネス.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkビジネス.Location = new System.Drawing.Point(291, 31);
            this.chkビジネス.Name = "chkビジネス";
            this.chkビジネス.Size = new System.Drawing.Size(106, 29);
            this.chkビジネス.TabIndex = 1080;
            this.chkビジネス.Text = "ビジネス";
            this._ToolTip1.SetToolTip(this.chkビジネス, "メルカリショップの取得");
            this.chkビジネス.UseVisualStyleBackColor = true;
            this.chkビジネス.Visible = false;
            // 
            // chkReAmazon
            // 
            this.chkReAmazon.AutoSize = true;
            this.chkReAmazon.BackColor = System.Drawing.Color.Transparent;
            this.chkReAmazon.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkReAmazon.Location = new System.Drawing.Point(229, 4);
            this.chkReAmazon.Name = "chkReAmazon";
            this.chkReAmazon.Size = new System.Drawing.Size(326, 29);
            this.chkReAmazon.TabIndex = 1077;
            this.chkReAmazon.Text = "取得できない時の対策(アラート表示)";
            this._ToolTip1.SetToolTip(this.chkReAmazon, "チェックを入れるとアラートが表示され、\r\nタイミング調整により取得しやすくなります。");
            this.chkReAmazon.UseVisualStyleBackColor = false;
            this.chkReAmazon.Visible = false;
            // 
            // pnlContinue
            // 
            this.pnlContinue.Controls.Add(this.btnクレジットカード);
            this.pnlContinue.Controls.Add(this.txtContinue);
            this.pnlContinue.Location = new System.Drawing.Point(45, 467);
            this.pnlContinue.Name = "pnlContinue";
            this.pnlContinue.Size = new System.Drawing.Size(751, 560);
            this.pnlContinue.TabIndex = 1071;
            // 
            // btnクレジットカード
            // 
            this.btnクレジットカード.BackColor = System.Drawing.Color.PaleTurquoise;
            this.btnクレジットカード.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnクレジットカード.Location = new System.Drawing.Point(23, 168);
            this.btnクレジットカード.Name = "btnクレジットカード";
            this.btnクレジットカード.Size = new System.Drawing.Size(553, 49);
            this.btnクレジットカード.TabIndex = 1022;
            this.btnクレジットカード.TabStop = false;
            this.btnクレジットカード.Text = "クレジットカードで年間利用料を支払うサイトへ";
            this.btnクレジットカード.UseVisualStyleBackColor = false;
            this.btnクレジットカード.Click += new System.EventHandler(this.btnクレジットカード_Click);
            // 
            // txtContinue
            // 
            this.txtContinue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.txtContinue.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtContinue.Location = new System.Drawing.Point(8, 13);
            this.txtContinue.Name = "txtContinue";
            this.txtContinue.ReadOnly = true;
            this.txtContinue.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.txtContinue.Size = new System.Drawing.Size(732, 540);
            this.txtContinue.TabIndex = 38;
            this.txtContinue.Text = resources.GetString("txtContinue.Text");
            this.txtContinue.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.txtContinue_LinkClicked);
            // 
            // btnGetList
            // 
            this.btnGetList.BackColor = System.Drawing.Color.PaleTurquoise;
            this.btnGetList.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnGetList.Location = new System.Drawing.Point(247, 110);
            this.btnGetList.Name = "btnGetList";
            this.btnGetList.Size = new System.Drawing.Size(257, 49);
            this.btnGetList.TabIndex = 1021;
            this.btnGetList.TabStop = false;
            this.btnGetList.Text = "購入履歴取得";
            this.btnGetList.UseVisualStyleBackColor = false;
            this.btnGetList.Click += new System.EventHandler(this.btnGetList_Click);
            // 
            // cboSort
            // 
            this.cboSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSort.FormattingEnabled = true;
            this.cboSort.Items.AddRange(new object[] { "昇順", "降順" });
            this.cboSort.Location = new System.Drawing.Point(19, 112);
            this.cboSort.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cboSort.Name = "cboSort";
            this.cboSort.Size = new System.Drawing.Size(185, 44);
            this.cboSort.TabIndex = 1018;
            this.cboSort.TabStop = false;
            // 
            // cbo店頭
            // 
            this.cbo店頭.AutoSize = true;
            this.cbo店頭.BackColor = System.Drawing.Color.Transparent;
            this.cbo店頭.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cbo店頭.Location = new System.Drawing.Point(252, 95);
            this.cbo店頭.Name = "cbo店頭";
            this.cbo店頭.Size = new System.Drawing.Size(276, 29);
            this.cbo店頭.TabIndex = 1072;
            this.cbo店頭.Text = "店頭で購入した商品も取得する";
            this._ToolTip1.SetToolTip(this.cbo店頭, "Amazonで途中で止まってしまうケースや\r\nデータを全部取得できない時に\r\nチェックを入れて「購入履歴取得」してください。\r\n\r\nAma" +
        "zon側の変更により、現在データ取得方法も大きく変更しております。\r\nこのチェックをすることで、変更前のデータ取得方法に戻り、\r\n大抵の方(アカウント)は、" +
        "これまで通り正常にデータが取得できるものと思われます。\r\nお試しください。");
            this.cbo店頭.UseVisualStyleBackColor = false;
            this.cbo店頭.Visible = false;
            this.cbo店頭.CheckedChanged += new System.EventHandler(this.cbo店頭_CheckedChanged);
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(228)))), ((int)(((byte)(235)))));
            this.button4.Font = new System.Drawing.Font("Courier New", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button4.Location = new System.Drawing.Point(887, 214);
            this.button4.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(158, 54);
            this.button4.TabIndex = 1070;
            this.button4.TabStop = false;
            this.button4.Text = "From CSV";
            this.button4.UseVisualStyleBackColor = false;
            this.button4.Visible = false;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(228)))), ((int)(((byte)(235)))));
            this.button3.Font = new System.Drawing.Font("Courier New", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button3.Location = new System.Drawing.Point(706, 214);
            this.button3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(158, 54);
            this.button3.TabIndex = 1069;
            this.button3.TabStop = false;
            this.button3.Text = "To CSV";
            this.button3.UseVisualStyleBackColor = false;
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // chkDeskTop
            // 
            this.chkDeskTop.AutoSize = true;
            this.chkDeskTop.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkDeskTop.Location = new System.Drawing.Point(839, 138);
            this.chkDeskTop.Name = "chkDeskTop";
            this.chkDeskTop.Size = new System.Drawing.Size(191, 29);
            this.chkDeskTop.TabIndex = 1068;
            this.chkDeskTop.Text = "デスクトップに保存";
            this._ToolTip1.SetToolTip(this.chkDeskTop, "メルカリで全権取得できなかった場合150件程度の範囲で取得してください。");
            this.chkDeskTop.UseVisualStyleBackColor = true;
            // 
            // chk追跡
            // 
            this.chk追跡.AutoSize = true;
            this.chk追跡.Checked = true;
            this.chk追跡.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk追跡.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chk追跡.Location = new System.Drawing.Point(342, 43);
            this.chk追跡.Name = "chk追跡";
            this.chk追跡.Size = new System.Drawing.Size(106, 29);
            this.chk追跡.TabIndex = 1067;
            this.chk追跡.Text = "追跡出力";
            this._ToolTip1.SetToolTip(this.chk追跡, "メルカリで全権取得できなかった場合150件程度の範囲で取得してください。");
            this.chk追跡.UseVisualStyleBackColor = true;
            this.chk追跡.CheckedChanged += new System.EventHandler(this.chk追跡_CheckedChanged);
            // 
            // cboDay2
            // 
            this.cboDay2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDay2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboDay2.FormattingEnabled = true;
            this.cboDay2.Items.AddRange(new object[] { "全て", "無料以外", "無料のみ" });
            this.cboDay2.Location = new System.Drawing.Point(443, 62);
            this.cboDay2.Name = "cboDay2";
            this.cboDay2.Size = new System.Drawing.Size(77, 44);
            this.cboDay2.TabIndex = 1066;
            this.cboDay2.TabStop = false;
            // 
            // btnサイト情報表示
            // 
            this.btnサイト情報表示.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnサイト情報表示.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnサイト情報表示.Location = new System.Drawing.Point(1046, 0);
            this.btnサイト情報表示.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnサイト情報表示.Name = "btnサイト情報表示";
            this.btnサイト情報表示.Size = new System.Drawing.Size(36, 172);
            this.btnサイト情報表示.TabIndex = 1022;
            this.btnサイト情報表示.Text = "サイト情報非表示";
            this.btnサイト情報表示.UseVisualStyleBackColor = true;
            this.btnサイト情報表示.Click += new System.EventHandler(this.btnサイト情報表示_Click);
            // 
            // chkQ
            // 
            this.chkQ.AutoSize = true;
            this.chkQ.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkQ.Location = new System.Drawing.Point(213, 18);
            this.chkQ.Name = "chkQ";
            this.chkQ.Size = new System.Drawing.Size(307, 29);
            this.chkQ.TabIndex = 1064;
            this.chkQ.Text = "旧バージョンで取得(Amazonのみ)";
            this._ToolTip1.SetToolTip(this.chkQ, "Amazonで途中で止まってしまうケースや\r\nデータを全部取得できない時に\r\nチェックを入れて「購入履歴取得」してください。\r\n\r\nAma" +
        "zon側の変更により、現在データ取得方法も大きく変更しております。\r\nこのチェックをすることで、変更前のデータ取得方法に戻り、\r\n大抵の方(アカウント)は、" +
        "これまで通り正常にデータが取得できるものと思われます。\r\nお試しください。");
            this.chkQ.UseVisualStyleBackColor = true;
            this.chkQ.Visible = false;
            // 
            // chkReLogin
            // 
            this.chkReLogin.AutoSize = true;
            this.chkReLogin.Checked = true;
            this.chkReLogin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkReLogin.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkReLogin.Location = new System.Drawing.Point(78, 94);
            this.chkReLogin.Name = "chkReLogin";
            this.chkReLogin.Size = new System.Drawing.Size(157, 29);
            this.chkReLogin.TabIndex = 1057;
            this.chkReLogin.Text = "ログインし直す";
            this._ToolTip1.SetToolTip(this.chkReLogin, "Amazonで途中で止まってしまうケースや\r\nデータを全部取得できない時に\r\nチェックを入れて「購入履歴取得」してください。\r\nログインの" +
        "画面で「ログインしたままにする」をチェックして\r\nログインしなおしてください。\r\n途中で再ログインを促されるときの対応です。\r\n不具合の改善に繋が" +
        "る可能性が大きいです。");
            this.chkReLogin.UseVisualStyleBackColor = true;
            this.chkReLogin.Visible = false;
            // 
            // webPic
            // 
            this.webPic.AllowExternalDrop = true;
            this.webPic.CreationProperties = null;
            this.webPic.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webPic.Location = new System.Drawing.Point(526, 14);
            this.webPic.MinimumSize = new System.Drawing.Size(20, 20);
            this.webPic.Name = "webPic";
            this.webPic.Size = new System.Drawing.Size(141, 141);
            this.webPic.TabIndex = 1055;
            this.webPic.Visible = false;
            this.webPic.ZoomFactor = 1D;
            // 
            // btnClr
            // 
            this.btnClr.Font = new System.Drawing.Font("メイリオ", 8F);
            this.btnClr.Location = new System.Drawing.Point(448, 12);
            this.btnClr.Name = "btnClr";
            this.btnClr.Size = new System.Drawing.Size(72, 44);
            this.btnClr.TabIndex = 1054;
            this.btnClr.Text = "キャッシュ管理";
            this._ToolTip1.SetToolTip(this.btnClr, "マルチアカウント用にもお使いいただけます。\r\n全てのログイン情報やブラウザのキャッシュをクリア・管理を行います。");
            this.btnClr.UseVisualStyleBackColor = true;
            this.btnClr.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // chk色付
            // 
            this.chk色付.AutoSize = true;
            this.chk色付.Checked = true;
            this.chk色付.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk色付.Location = new System.Drawing.Point(1011, 110);
            this.chk色付.Name = "chk色付";
            this.chk色付.Size = new System.Drawing.Size(89, 40);
            this.chk色付.TabIndex = 1053;
            this.chk色付.Text = "色付";
            this.chk色付.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(677, 102);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(47, 39);
            this.button2.TabIndex = 1052;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // btnVideo
            // 
            this.btnVideo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnVideo.BackgroundImage")));
            this.btnVideo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnVideo.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnVideo.ForeColor = System.Drawing.Color.Tomato;
            this.btnVideo.Location = new System.Drawing.Point(47, 0);
            this.btnVideo.Name = "btnVideo";
            this.btnVideo.Size = new System.Drawing.Size(47, 44);
            this.btnVideo.TabIndex = 1051;
            this.btnVideo.UseVisualStyleBackColor = true;
            this.btnVideo.Click += new System.EventHandler(this.btnVideo_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Font = new System.Drawing.Font("メイリオ", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnHelp.ForeColor = System.Drawing.Color.Tomato;
            this.btnHelp.Location = new System.Drawing.Point(1, 0);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(47, 44);
            this.btnHelp.TabIndex = 1050;
            this.btnHelp.Text = "?";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // cbo無料
            // 
            this.cbo無料.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbo無料.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbo無料.FormattingEnabled = true;
            this.cbo無料.Items.AddRange(new object[] { "全て", "無料以外", "無料のみ" });
            this.cbo無料.Location = new System.Drawing.Point(1011, 45);
            this.cbo無料.Name = "cbo無料";
            this.cbo無料.Size = new System.Drawing.Size(99, 44);
            this.cbo無料.TabIndex = 1049;
            this.cbo無料.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(673, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(111, 36);
            this.label3.TabIndex = 1048;
            this.label3.Text = "または、";
            // 
            // cbo検索2
            // 
            this.cbo検索2.FormattingEnabled = true;
            this.cbo検索2.ItemHeight = 36;
            this.cbo検索2.Items.AddRange(new object[] { "販売価格以下で支払(ポイントや割引等利用)", "ポイント利用で購入", "ギフト券利用で購入", "割引利用で購入", "クーポン利用で購入", "セール時購入", "定期便購入", "デジタル販売製品(KINDLE書籍/Amazonアプリ)", "デジタル販売製品以外" });
            this.cbo検索2.Location = new System.Drawing.Point(748, 45);
            this.cbo検索2.Name = "cbo検索2";
            this.cbo検索2.Size = new System.Drawing.Size(261, 44);
            this.cbo検索2.TabIndex = 4;
            this._ToolTip1.SetToolTip(this.cbo検索2, "スペース区切りでAND検索。あいまい検索(商品名、支払方法、カード番号の一部)");
            this.cbo検索2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cbo検索_KeyPress);
            // 
            // btn全表示
            // 
            this.btn全表示.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn全表示.Location = new System.Drawing.Point(1113, 49);
            this.btn全表示.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn全表示.Name = "btn全表示";
            this.btn全表示.Size = new System.Drawing.Size(120, 28);
            this.btn全表示.TabIndex = 1046;
            this.btn全表示.TabStop = false;
            this.btn全表示.Text = "全表示に戻す";
            this.btn全表示.UseVisualStyleBackColor = true;
            this.btn全表示.Click += new System.EventHandler(this.btn全表示_Click);
            // 
            // btn絞り込み
            // 
            this.btn絞り込み.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn絞り込み.Location = new System.Drawing.Point(1113, 10);
            this.btn絞り込み.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn絞り込み.Name = "btn絞り込み";
            this.btn絞り込み.Size = new System.Drawing.Size(120, 38);
            this.btn絞り込み.TabIndex = 1045;
            this.btn絞り込み.TabStop = false;
            this.btn絞り込み.Text = "絞り込み";
            this.btn絞り込み.UseVisualStyleBackColor = true;
            this.btn絞り込み.Click += new System.EventHandler(this.btn絞り込み_Click);
            // 
            // lbl検索
            // 
            this.lbl検索.AutoSize = true;
            this.lbl検索.Location = new System.Drawing.Point(673, 17);
            this.lbl検索.Name = "lbl検索";
            this.lbl検索.Size = new System.Drawing.Size(111, 36);
            this.lbl検索.TabIndex = 1044;
            this.lbl検索.Text = "検索キー";
            // 
            // cbo検索
            // 
            this.cbo検索.FormattingEnabled = true;
            this.cbo検索.ItemHeight = 36;
            this.cbo検索.Items.AddRange(new object[] { "販売価格以下で支払(ポイントや割引等利用)", "ポイント利用で購入", "ギフト券利用で購入", "割引利用で購入", "クーポン利用で購入", "セール時購入", "定期便購入", "デジタル販売製品(KINDLE書籍/Amazonアプリ)", "デジタル販売製品以外" });
            this.cbo検索.Location = new System.Drawing.Point(748, 12);
            this.cbo検索.Name = "cbo検索";
            this.cbo検索.Size = new System.Drawing.Size(363, 44);
            this.cbo検索.TabIndex = 3;
            this._ToolTip1.SetToolTip(this.cbo検索, "スペース区切りでAND検索。あいまい検索(商品名、支払方法、カード番号の一部)");
            this.cbo検索.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cbo検索_KeyPress);
            // 
            // num決済手数料
            // 
            this.num決済手数料.Location = new System.Drawing.Point(1016, 118);
            this.num決済手数料.Name = "num決済手数料";
            this.num決済手数料.ReadOnly = true;
            this.num決済手数料.Size = new System.Drawing.Size(94, 43);
            this.num決済手数料.TabIndex = 1041;
            this.num決済手数料.TabStop = false;
            this.num決済手数料.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbl決済手数料
            // 
            this.lbl決済手数料.AutoSize = true;
            this.lbl決済手数料.Location = new System.Drawing.Point(931, 111);
            this.lbl決済手数料.Name = "lbl決済手数料";
            this.lbl決済手数料.Size = new System.Drawing.Size(135, 36);
            this.lbl決済手数料.TabIndex = 1040;
            this.lbl決済手数料.Text = "決済手数料";
            // 
            // num消費税
            // 
            this.num消費税.Location = new System.Drawing.Point(1027, 54);
            this.num消費税.Name = "num消費税";
            this.num消費税.ReadOnly = true;
            this.num消費税.Size = new System.Drawing.Size(94, 43);
            this.num消費税.TabIndex = 1039;
            this.num消費税.TabStop = false;
            this.num消費税.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbl消費税計
            // 
            this.lbl消費税計.AutoSize = true;
            this.lbl消費税計.Location = new System.Drawing.Point(947, 66);
            this.lbl消費税計.Name = "lbl消費税計";
            this.lbl消費税計.Size = new System.Drawing.Size(111, 36);
            this.lbl消費税計.TabIndex = 1038;
            this.lbl消費税計.Text = "消費税計";
            // 
            // numギフト券
            // 
            this.numギフト券.Location = new System.Drawing.Point(951, 164);
            this.numギフト券.Name = "numギフト券";
            this.numギフト券.ReadOnly = true;
            this.numギフト券.Size = new System.Drawing.Size(94, 43);
            this.numギフト券.TabIndex = 1037;
            this.numギフト券.TabStop = false;
            this.numギフト券.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblギフト券計
            // 
            this.lblギフト券計.AutoSize = true;
            this.lblギフト券計.Location = new System.Drawing.Point(855, 168);
            this.lblギフト券計.Name = "lblギフト券計";
            this.lblギフト券計.Size = new System.Drawing.Size(135, 36);
            this.lblギフト券計.TabIndex = 1036;
            this.lblギフト券計.Text = "ギフト券計";
            this.lblギフト券計.Click += new System.EventHandler(this.lblギフト券計_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(1184, 24);
            this.button1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(113, 66);
            this.button1.TabIndex = 1035;
            this.button1.Text = "Setting";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // lblから
            // 
            this.lblから.AutoSize = true;
            this.lblから.Location = new System.Drawing.Point(271, 67);
            this.lblから.Name = "lblから";
            this.lblから.Size = new System.Drawing.Size(39, 36);
            this.lblから.TabIndex = 1034;
            this.lblから.Text = "～";
            // 
            // num割引
            // 
            this.num割引.Location = new System.Drawing.Point(797, 161);
            this.num割引.Name = "num割引";
            this.num割引.ReadOnly = true;
            this.num割引.Size = new System.Drawing.Size(94, 43);
            this.num割引.TabIndex = 1032;
            this.num割引.TabStop = false;
            this.num割引.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbl割引
            // 
            this.lbl割引.AutoSize = true;
            this.lbl割引.Location = new System.Drawing.Point(738, 166);
            this.lbl割引.Name = "lbl割引";
            this.lbl割引.Size = new System.Drawing.Size(87, 36);
            this.lbl割引.TabIndex = 1031;
            this.lbl割引.Text = "割引計";
            // 
            // num利用ポイント
            // 
            this.num利用ポイント.Location = new System.Drawing.Point(631, 163);
            this.num利用ポイント.Name = "num利用ポイント";
            this.num利用ポイント.ReadOnly = true;
            this.num利用ポイント.Size = new System.Drawing.Size(94, 43);
            this.num利用ポイント.TabIndex = 1030;
            this.num利用ポイント.TabStop = false;
            this.num利用ポイント.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // num請求金額
            // 
            this.num請求金額.Location = new System.Drawing.Point(1079, 160);
            this.num請求金額.Name = "num請求金額";
            this.num請求金額.ReadOnly = true;
            this.num請求金額.Size = new System.Drawing.Size(122, 43);
            this.num請求金額.TabIndex = 1029;
            this.num請求金額.TabStop = false;
            this.num請求金額.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.num請求金額.TextChanged += new System.EventHandler(this.num請求金額_TextChanged);
            // 
            // num配送料_手数料
            // 
            this.num配送料_手数料.Location = new System.Drawing.Point(396, 164);
            this.num配送料_手数料.Name = "num配送料_手数料";
            this.num配送料_手数料.ReadOnly = true;
            this.num配送料_手数料.Size = new System.Drawing.Size(94, 43);
            this.num配送料_手数料.TabIndex = 1028;
            this.num配送料_手数料.TabStop = false;
            this.num配送料_手数料.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // num小計
            // 
            this.num小計.Location = new System.Drawing.Point(123, 164);
            this.num小計.Name = "num小計";
            this.num小計.ReadOnly = true;
            this.num小計.Size = new System.Drawing.Size(122, 43);
            this.num小計.TabIndex = 1027;
            this.num小計.TabStop = false;
            this.num小計.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbl請求金額
            // 
            this.lbl請求金額.AutoSize = true;
            this.lbl請求金額.Location = new System.Drawing.Point(985, 164);
            this.lbl請求金額.Name = "lbl請求金額";
            this.lbl請求金額.Size = new System.Drawing.Size(111, 36);
            this.lbl請求金額.TabIndex = 1026;
            this.lbl請求金額.Text = "請求金額";
            this.lbl請求金額.Click += new System.EventHandler(this.lbl請求金額_Click);
            // 
            // lbl利用ポイント
            // 
            this.lbl利用ポイント.AutoSize = true;
            this.lbl利用ポイント.Location = new System.Drawing.Point(507, 167);
            this.lbl利用ポイント.Name = "lbl利用ポイント";
            this.lbl利用ポイント.Size = new System.Drawing.Size(183, 36);
            this.lbl利用ポイント.TabIndex = 1025;
            this.lbl利用ポイント.Text = "利用ポイント計";
            // 
            // lbl配送料_手数料
            // 
            this.lbl配送料_手数料.AutoSize = true;
            this.lbl配送料_手数料.Location = new System.Drawing.Point(258, 166);
            this.lbl配送料_手数料.Name = "lbl配送料_手数料";
            this.lbl配送料_手数料.Size = new System.Drawing.Size(207, 36);
            this.lbl配送料_手数料.TabIndex = 1024;
            this.lbl配送料_手数料.Text = "配送料・手数料計";
            // 
            // lbl小計
            // 
            this.lbl小計.AutoSize = true;
            this.lbl小計.Location = new System.Drawing.Point(15, 167);
            this.lbl小計.Name = "lbl小計";
            this.lbl小計.Size = new System.Drawing.Size(162, 36);
            this.lbl小計.TabIndex = 1023;
            this.lbl小計.Text = "単価×数量 計";
            // 
            // picImage
            // 
            this.picImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picImage.Location = new System.Drawing.Point(526, 14);
            this.picImage.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.picImage.Name = "picImage";
            this.picImage.Size = new System.Drawing.Size(141, 141);
            this.picImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picImage.TabIndex = 1004;
            this.picImage.TabStop = false;
            this.picImage.UseWaitCursor = true;
            this.picImage.WaitOnLoad = true;
            // 
            // lbl期間
            // 
            this.lbl期間.AutoSize = true;
            this.lbl期間.Location = new System.Drawing.Point(18, 66);
            this.lbl期間.Name = "lbl期間";
            this.lbl期間.Size = new System.Drawing.Size(63, 36);
            this.lbl期間.TabIndex = 1020;
            this.lbl期間.Text = "期間";
            // 
            // cboComp
            // 
            this.cboComp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboComp.FormattingEnabled = true;
            this.cboComp.Items.AddRange(new object[] { "Amazon", "ヤフオク", "Yahoo!ショッピング", "楽天市場", "ヨドバシ.com", "ポンパレモール", "au PAY マーケット", "Qoo10", "NTT-Xストア", "くまポン", "メルカリ", "ビックカメラ", "dショッピング", "サンプル百貨店(dショッピング)", "サンプル百貨店(本家)", "モノタロウ", "ひかりTVショッピング", "ラクマ", "タワーレコード" });
            this.cboComp.Location = new System.Drawing.Point(123, 14);
            this.cboComp.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cboComp.Name = "cboComp";
            this.cboComp.Size = new System.Drawing.Size(319, 44);
            this.cboComp.TabIndex = 1017;
            this.cboComp.SelectedIndexChanged += new System.EventHandler(this.cboComp_SelectedIndexChanged);
            // 
            // optCsv
            // 
            this.optCsv.AutoSize = true;
            this.optCsv.Font = new System.Drawing.Font("Courier New", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optCsv.Location = new System.Drawing.Point(735, 130);
            this.optCsv.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.optCsv.Name = "optCsv";
            this.optCsv.Size = new System.Drawing.Size(90, 36);
            this.optCsv.TabIndex = 1014;
            this.optCsv.Text = "CSV";
            this.optCsv.UseVisualStyleBackColor = true;
            // 
            // optExcel
            // 
            this.optExcel.AutoSize = true;
            this.optExcel.Checked = true;
            this.optExcel.Font = new System.Drawing.Font("Courier New", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optExcel.Location = new System.Drawing.Point(735, 78);
            this.optExcel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.optExcel.Name = "optExcel";
            this.optExcel.Size = new System.Drawing.Size(124, 36);
            this.optExcel.TabIndex = 1013;
            this.optExcel.TabStop = true;
            this.optExcel.Text = "Excel";
            this.optExcel.UseVisualStyleBackColor = true;
            // 
            // btnSetting
            // 
            this.btnSetting.Location = new System.Drawing.Point(1239, 101);
            this.btnSetting.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(113, 66);
            this.btnSetting.TabIndex = 1007;
            this.btnSetting.Text = "Setting";
            this.btnSetting.UseVisualStyleBackColor = true;
            this.btnSetting.Visible = false;
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // btnCaptureMap
            // 
            this.btnCaptureMap.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(228)))), ((int)(((byte)(235)))));
            this.btnCaptureMap.Font = new System.Drawing.Font("Courier New", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCaptureMap.Location = new System.Drawing.Point(839, 84);
            this.btnCaptureMap.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnCaptureMap.Name = "btnCaptureMap";
            this.btnCaptureMap.Size = new System.Drawing.Size(158, 54);
            this.btnCaptureMap.TabIndex = 1005;
            this.btnCaptureMap.TabStop = false;
            this.btnCaptureMap.Text = "To File";
            this.btnCaptureMap.UseVisualStyleBackColor = false;
            this.btnCaptureMap.Click += new System.EventHandler(this.btnCaptureMap_Click);
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.No, this.ImageUrl, this.ItemUrl, this.店頭, this.注文日, this.発送日, this.出品者, this.社名, this.注文番号, this.買物種類, this.注文コード, this.商品名, this.ストア, this.単価, this.数量, this.オプション, this.単体割引, this.小計, this.税別, this.消費税, this.配送料_手数料, this.ギフトラッピング, this.利用ポイント, this.ギフト券, this.PayPay, this.割引種類, this.割引, this.請求金額, this.決済手数料, this.支払方法, this.請求日, this.カード番号の一部, this.決済ID, this.オーダーID, this.配送会社, this.追跡番号, this.到着日, this.発送先, this.取引ナビURL, this.領収証URL });
            this.dgv.Location = new System.Drawing.Point(0, 201);
            this.dgv.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dgv.MultiSelect = false;
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowHeadersWidth = 62;
            this.dgv.RowTemplate.Height = 21;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(1074, 486);
            this.dgv.TabIndex = 0;
            this.dgv.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellDoubleClick);
            this.dgv.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_RowEnter);
            // 
            // No
            // 
            this.No.HeaderText = "No";
            this.No.MinimumWidth = 8;
            this.No.Name = "No";
            this.No.ReadOnly = true;
            this.No.Width = 150;
            // 
            // ImageUrl
            // 
            this.ImageUrl.HeaderText = "ImageUrl";
            this.ImageUrl.MinimumWidth = 6;
            this.ImageUrl.Name = "ImageUrl";
            this.ImageUrl.ReadOnly = true;
            this.ImageUrl.Visible = false;
            this.ImageUrl.Width = 125;
            // 
            // ItemUrl
            // 
            this.ItemUrl.HeaderText = "ItemUrl";
            this.ItemUrl.MinimumWidth = 6;
            this.ItemUrl.Name = "ItemUrl";
            this.ItemUrl.ReadOnly = true;
            this.ItemUrl.Visible = false;
            this.ItemUrl.Width = 125;
            // 
            // 店頭
            // 
            this.店頭.HeaderText = "店頭";
            this.店頭.MinimumWidth = 8;
            this.店頭.Name = "店頭";
            this.店頭.Visible = false;
            this.店頭.Width = 70;
            // 
            // 注文日
            // 
            dataGridViewCellStyle.Format = "yyyy/MM/dd";
            this.注文日.DefaultCellStyle = dataGridViewCellStyle;
            this.注文日.HeaderText = "注文日";
            this.注文日.MinimumWidth = 8;
            this.注文日.Name = "注文日";
            this.注文日.ReadOnly = true;
            this.注文日.Width = 110;
            // 
            // 発送日
            // 
            dataGridViewCellStyle2.Format = "yyyy/MM/dd";
            this.発送日.DefaultCellStyle = dataGridViewCellStyle2;
            this.発送日.HeaderText = "発送日";
            this.発送日.MinimumWidth = 8;
            this.発送日.Name = "発送日";
            this.発送日.ReadOnly = true;
            this.発送日.Visible = false;
            this.発送日.Width = 83;
            // 
            // 出品者
            // 
            this.出品者.HeaderText = "出品者";
            this.出品者.MinimumWidth = 8;
            this.出品者.Name = "出品者";
            this.出品者.Visible = false;
            this.出品者.Width = 140;
            // 
            // 社名
            // 
            this.社名.HeaderText = "社名";
            this.社名.MinimumWidth = 8;
            this.社名.Name = "社名";
            this.社名.ReadOnly = true;
            this.社名.Visible = false;
            this.社名.Width = 120;
            // 
            // 注文番号
            // 
            this.注文番号.HeaderText = "注文番号";
            this.注文番号.MinimumWidth = 8;
            this.注文番号.Name = "注文番号";
            this.注文番号.Width = 200;
            // 
            // 買物種類
            // 
            dataGridViewCellStyle3.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.買物種類.DefaultCellStyle = dataGridViewCellStyle3;
            this.買物種類.HeaderText = "買物種類";
            this.買物種類.MinimumWidth = 8;
            this.買物種類.Name = "買物種類";
            this.買物種類.ReadOnly = true;
            this.買物種類.Width = 150;
            // 
            // 注文コード
            // 
            this.注文コード.HeaderText = "注文コード";
            this.注文コード.MinimumWidth = 8;
            this.注文コード.Name = "注文コード";
            this.注文コード.Visible = false;
            this.注文コード.Width = 115;
            // 
            // 商品名
            // 
            this.商品名.HeaderText = "商品名";
            this.商品名.MinimumWidth = 8;
            this.商品名.Name = "商品名";
            this.商品名.Width = 320;
            // 
            // ストア
            // 
            this.ストア.HeaderText = "ストア";
            this.ストア.MinimumWidth = 6;
            this.ストア.Name = "ストア";
            this.ストア.Visible = false;
            this.ストア.Width = 50;
            // 
            // 単価
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle4.Format = "N0";
            this.単価.DefaultCellStyle = dataGridViewCellStyle4;
            this.単価.HeaderText = "単価";
            this.単価.MinimumWidth = 8;
            this.単価.Name = "単価";
            this.単価.Width = 80;
            // 
            // 数量
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle5.Format = "N0";
            this.数量.DefaultCellStyle = dataGridViewCellStyle5;
            this.数量.HeaderText = "数量";
            this.数量.MinimumWidth = 8;
            this.数量.Name = "数量";
            this.数量.Width = 40;
            // 
            // オプション
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle6.Format = "N0";
            this.オプション.DefaultCellStyle = dataGridViewCellStyle6;
            this.オプション.HeaderText = "オプション";
            this.オプション.MinimumWidth = 8;
            this.オプション.Name = "オプション";
            this.オプション.Visible = false;
            this.オプション.Width = 150;
            // 
            // 単体割引
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle7.Format = "N0";
            this.単体割引.DefaultCellStyle = dataGridViewCellStyle7;
            this.単体割引.HeaderText = "割引";
            this.単体割引.MinimumWidth = 8;
            this.単体割引.Name = "単体割引";
            this.単体割引.Visible = false;
            this.単体割引.Width = 150;
            // 
            // 小計
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle8.Format = "N0";
            this.小計.DefaultCellStyle = dataGridViewCellStyle8;
            this.小計.HeaderText = "小計";
            this.小計.MinimumWidth = 8;
            this.小計.Name = "小計";
            this.小計.Width = 80;
            // 
            // 税別
            // 
            this.税別.HeaderText = "税別";
            this.税別.MinimumWidth = 8;
            this.税別.Name = "税別";
            this.税別.Width = 80;
            // 
            // 消費税
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.消費税.DefaultCellStyle = dataGridViewCellStyle9;
            this.消費税.HeaderText = "消費税";
            this.消費税.MinimumWidth = 8;
            this.消費税.Name = "消費税";
            this.消費税.Width = 80;
            // 
            // 配送料_手数料
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle10.Format = "N0";
            this.配送料_手数料.DefaultCellStyle = dataGridViewCellStyle10;
            this.配送料_手数料.HeaderText = "送料";
            this.配送料_手数料.MinimumWidth = 8;
            this.配送料_手数料.Name = "配送料_手数料";
            this.配送料_手数料.Width = 75;
            // 
            // ギフトラッピング
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle11.Format = "N0";
            this.ギフトラッピング.DefaultCellStyle = dataGridViewCellStyle11;
            this.ギフトラッピング.HeaderText = "ギフトラッピング";
            this.ギフトラッピング.MinimumWidth = 8;
            this.ギフトラッピング.Name = "ギフトラッピング";
            this.ギフトラッピング.ReadOnly = true;
            this.ギフトラッピング.Visible = false;
            this.ギフトラッピング.Width = 150;
            // 
            // 利用ポイント
            // 
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle12.Format = "N0";
            this.利用ポイント.DefaultCellStyle = dataGridViewCellStyle12;
            this.利用ポイント.HeaderText = "利用ポイント";
            this.利用ポイント.MinimumWidth = 8;
            this.利用ポイント.Name = "利用ポイント";
            this.利用ポイント.Width = 85;
            // 
            // ギフト券
            // 
            dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle13.Format = "N0";
            this.ギフト券.DefaultCellStyle = dataGridViewCellStyle13;
            this.ギフト券.HeaderText = "ギフト券";
            this.ギフト券.MinimumWidth = 8;
            this.ギフト券.Name = "ギフト券";
            this.ギフト券.ReadOnly = true;
            this.ギフト券.Width = 75;
            // 
            // PayPay
            // 
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle14.Format = "N0";
            this.PayPay.DefaultCellStyle = dataGridViewCellStyle14;
            this.PayPay.HeaderText = "PayPay利用";
            this.PayPay.MinimumWidth = 8;
            this.PayPay.Name = "PayPay";
            this.PayPay.ReadOnly = true;
            this.PayPay.Width = 75;
            // 
            // 割引種類
            // 
            this.割引種類.HeaderText = "割引種類";
            this.割引種類.MinimumWidth = 8;
            this.割引種類.Name = "割引種類";
            this.割引種類.Width = 150;
            // 
            // 割引
            // 
            dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.割引.DefaultCellStyle = dataGridViewCellStyle15;
            this.割引.HeaderText = "割引額";
            this.割引.MinimumWidth = 8;
            this.割引.Name = "割引";
            this.割引.Width = 75;
            // 
            // 請求金額
            // 
            dataGridViewCellStyle16.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle16.Format = "N0";
            this.請求金額.DefaultCellStyle = dataGridViewCellStyle16;
            this.請求金額.HeaderText = "請求金額";
            this.請求金額.MinimumWidth = 8;
            this.請求金額.Name = "請求金額";
            this.請求金額.Width = 90;
            // 
            // 決済手数料
            // 
            dataGridViewCellStyle17.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle17.Format = "N0";
            this.決済手数料.DefaultCellStyle = dataGridViewCellStyle17;
            this.決済手数料.HeaderText = "決済手数料";
            this.決済手数料.MinimumWidth = 8;
            this.決済手数料.Name = "決済手数料";
            this.決済手数料.ReadOnly = true;
            this.決済手数料.Width = 90;
            // 
            // 支払方法
            // 
            this.支払方法.HeaderText = "支払方法";
            this.支払方法.MinimumWidth = 8;
            this.支払方法.Name = "支払方法";
            this.支払方法.Width = 250;
            // 
            // 請求日
            // 
            dataGridViewCellStyle18.Format = "yyyy/MM/dd";
            this.請求日.DefaultCellStyle = dataGridViewCellStyle18;
            this.請求日.HeaderText = "請求日";
            this.請求日.MinimumWidth = 8;
            this.請求日.Name = "請求日";
            this.請求日.Width = 110;
            // 
            // カード番号の一部
            // 
            this.カード番号の一部.HeaderText = "カード番号の一部";
            this.カード番号の一部.MinimumWidth = 8;
            this.カード番号の一部.Name = "カード番号の一部";
            this.カード番号の一部.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.カード番号の一部.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.カード番号の一部.Width = 80;
            // 
            // 決済ID
            // 
            this.決済ID.HeaderText = "決済ID";
            this.決済ID.MinimumWidth = 8;
            this.決済ID.Name = "決済ID";
            this.決済ID.ReadOnly = true;
            this.決済ID.Visible = false;
            this.決済ID.Width = 85;
            // 
            // オーダーID
            // 
            this.オーダーID.HeaderText = "オーダーID";
            this.オーダーID.MinimumWidth = 8;
            this.オーダーID.Name = "オーダーID";
            this.オーダーID.ReadOnly = true;
            this.オーダーID.Visible = false;
            this.オーダーID.Width = 117;
            // 
            // 配送会社
            // 
            this.配送会社.HeaderText = "配送会社";
            this.配送会社.MinimumWidth = 8;
            this.配送会社.Name = "配送会社";
            this.配送会社.ReadOnly = true;
            this.配送会社.Width = 150;
            // 
            // 追跡番号
            // 
            this.追跡番号.HeaderText = "追跡番号";
            this.追跡番号.MinimumWidth = 8;
            this.追跡番号.Name = "追跡番号";
            this.追跡番号.ReadOnly = true;
            this.追跡番号.Width = 160;
            // 
            // 到着日
            // 
            dataGridViewCellStyle19.Format = "yyyy/MM/dd";
            this.到着日.DefaultCellStyle = dataGridViewCellStyle19;
            this.到着日.HeaderText = "到着日";
            this.到着日.MinimumWidth = 8;
            this.到着日.Name = "到着日";
            this.到着日.ReadOnly = true;
            this.到着日.Width = 110;
            // 
            // 発送先
            // 
            this.発送先.HeaderText = "発送先";
            this.発送先.MinimumWidth = 8;
            this.発送先.Name = "発送先";
            this.発送先.ReadOnly = true;
            this.発送先.Width = 400;
            // 
            // 取引ナビURL
            // 
            this.取引ナビURL.HeaderText = "取引ナビURL";
            this.取引ナビURL.MinimumWidth = 8;
            this.取引ナビURL.Name = "取引ナビURL";
            this.取引ナビURL.Visible = false;
            this.取引ナビURL.Width = 131;
            // 
            // 領収証URL
            // 
            this.領収証URL.HeaderText = "領収証URL";
            this.領収証URL.MinimumWidth = 8;
            this.領収証URL.Name = "領収証URL";
            this.領収証URL.Visible = false;
            this.領収証URL.Width = 150;
            // 
            // txtHtml
            // 
            this.txtHtml.Location = new System.Drawing.Point(100, 10);
            this.txtHtml.MaxLength = 999999999;
            this.txtHtml.Multiline = true;
            this.txtHtml.Name = "txtHtml";
            this.txtHtml.Size = new System.Drawing.Size(50, 40);
            this.txtHtml.TabIndex = 1042;
            this.txtHtml.TabStop = false;
            this.txtHtml.Visible = false;
            // 
            // dtFrom
            // 
            this.dtFrom.CustomFormat = "yyyy年M月";
            this.dtFrom.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dtFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtFrom.Location = new System.Drawing.Point(66, 63);
            this.dtFrom.Name = "dtFrom";
            this.dtFrom.NoSelectValue = null;
            this.dtFrom.NullValue = "最初";
            this.dtFrom.Size = new System.Drawing.Size(116, 43);
            this.dtFrom.TabIndex = 1;
            this._ToolTip1.SetToolTip(this.dtFrom, "Escキーで始めの月");
            this.dtFrom.Value = new System.DateTime(2013, 9, 3, 14, 11, 56, 69);
            this.dtFrom.CloseUp += new System.EventHandler(this.dtp_CloseUp);
            this.dtFrom.ValueChanged += new System.EventHandler(this.dtp_ValueChanged);
            this.dtFrom.DropDown += new System.EventHandler(this.dtp_DropDown);
            // 
            // dtTo
            // 
            this.dtTo.CustomFormat = "yyyy年M月";
            this.dtTo.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dtTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtTo.Location = new System.Drawing.Point(303, 62);
            this.dtTo.Name = "dtTo";
            this.dtTo.NoSelectValue = null;
            this.dtTo.NullValue = "最後";
            this.dtTo.Size = new System.Drawing.Size(130, 43);
            this.dtTo.TabIndex = 2;
            this._ToolTip1.SetToolTip(this.dtTo, "Escキーで最終月");
            this.dtTo.Value = new System.DateTime(2013, 9, 3, 14, 11, 56, 69);
            this.dtTo.CloseUp += new System.EventHandler(this.dtp_CloseUp);
            this.dtTo.ValueChanged += new System.EventHandler(this.dtp_ValueChanged);
            this.dtTo.DropDown += new System.EventHandler(this.dtp_DropDown);
            // 
            // cboDay1
            // 
            this.cboDay1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDay1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboDay1.FormattingEnabled = true;
            this.cboDay1.Items.AddRange(new object[] { "全て", "無料以外", "無料のみ" });
            this.cboDay1.Location = new System.Drawing.Point(188, 63);
            this.cboDay1.Name = "cboDay1";
            this.cboDay1.Size = new System.Drawing.Size(77, 44);
            this.cboDay1.TabIndex = 1065;
            this.cboDay1.TabStop = false;
            // 
            // optSpread
            // 
            this.optSpread.AutoSize = true;
            this.optSpread.Font = new System.Drawing.Font("Comic Sans MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optSpread.Location = new System.Drawing.Point(735, 106);
            this.optSpread.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.optSpread.Name = "optSpread";
            this.optSpread.Size = new System.Drawing.Size(148, 28);
            this.optSpread.TabIndex = 1083;
            this.optSpread.Text = "スプレッドシート";
            this.optSpread.UseVisualStyleBackColor = true;
            // 
            // webB
            // 
            this.webB.AllowExternalDrop = true;
            this.webB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webB.CreationProperties = null;
            this.webB.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webB.Location = new System.Drawing.Point(4, 0);
            this.webB.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.webB.MinimumSize = new System.Drawing.Size(33, 40);
            this.webB.Name = "webB";
            this.webB.Size = new System.Drawing.Size(188, 689);
            this.webB.TabIndex = 2;
            this.webB.ZoomFactor = 1D;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timerColor_Tick);
            // 
            // Timer9_2
            // 
            this.Timer9_2.Tick += new System.EventHandler(this.timerDatePicker_Tick);
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1284, 691);
            this.Controls.Add(splitContainer);
            this.Controls.Add(label1);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.Name = "Form1";
            this.Text = "KaimonoToExcel ver. 15.0.0 (2026/03/31)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel1.PerformLayout();
            splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).EndInit();
            splitContainer.ResumeLayout(false);
            this.pnlContinue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.webPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.webB)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Button btnURL;
        private System.Windows.Forms.TextBox txtURL;
        private System.Windows.Forms.CheckBox chkビジネス;
        private System.Windows.Forms.CheckBox chkReAmazon;
        private System.Windows.Forms.Panel pnlContinue;
        private System.Windows.Forms.Button btnクレジットカード;
        private System.Windows.Forms.RichTextBox txtContinue;
        private System.Windows.Forms.Button btnGetList;
        private System.Windows.Forms.ComboBox cboSort;
        private System.Windows.Forms.CheckBox cbo店頭;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox chkDeskTop;
        private System.Windows.Forms.CheckBox chk追跡;
        private System.Windows.Forms.ComboBox cboDay2;
        private System.Windows.Forms.Button btnサイト情報表示;
        private System.Windows.Forms.CheckBox chkQ;
        private System.Windows.Forms.CheckBox chkReLogin;
        private Microsoft.Web.WebView2.WinForms.WebView2 webPic;
        private System.Windows.Forms.Button btnClr;
        private System.Windows.Forms.CheckBox chk色付;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button btnVideo;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.ComboBox cbo無料;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbo検索2;
        private System.Windows.Forms.Button btn全表示;
        private System.Windows.Forms.Button btn絞り込み;
        private System.Windows.Forms.Label lbl検索;
        private System.Windows.Forms.ComboBox cbo検索;
        private NumericTextBox num決済手数料;
        private System.Windows.Forms.Label lbl決済手数料;
        private NumericTextBox num消費税;
        private System.Windows.Forms.Label lbl消費税計;
        private NumericTextBox numギフト券;
        private System.Windows.Forms.Label lblギフト券計;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label lblから;
        private NumericTextBox num割引;
        private System.Windows.Forms.Label lbl割引;
        private NumericTextBox num利用ポイント;
        private NumericTextBox num請求金額;
        private NumericTextBox num配送料_手数料;
        private NumericTextBox num小計;
        private System.Windows.Forms.Label lbl請求金額;
        private System.Windows.Forms.Label lbl利用ポイント;
        private System.Windows.Forms.Label lbl配送料_手数料;
        private System.Windows.Forms.Label lbl小計;
        private System.Windows.Forms.PictureBox picImage;
        private System.Windows.Forms.Label lbl期間;
        private System.Windows.Forms.ComboBox cboComp;
        private System.Windows.Forms.RadioButton optCsv;
        private System.Windows.Forms.RadioButton optExcel;
        private System.Windows.Forms.Button btnSetting;
        private System.Windows.Forms.Button btnCaptureMap;
        private System.Windows.Forms.DataGridView dgv;
        private System.Windows.Forms.DataGridViewTextBoxColumn No;
        private System.Windows.Forms.DataGridViewTextBoxColumn ImageUrl;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemUrl;
        private System.Windows.Forms.DataGridViewTextBoxColumn 店頭;
        private System.Windows.Forms.DataGridViewTextBoxColumn 注文日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 発送日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 出品者;
        private System.Windows.Forms.DataGridViewTextBoxColumn 社名;
        private System.Windows.Forms.DataGridViewTextBoxColumn 注文番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 買物種類;
        private System.Windows.Forms.DataGridViewTextBoxColumn 注文コード;
        private System.Windows.Forms.DataGridViewTextBoxColumn 商品名;
        private System.Windows.Forms.DataGridViewTextBoxColumn ストア;
        private System.Windows.Forms.DataGridViewTextBoxColumn 単価;
        private System.Windows.Forms.DataGridViewTextBoxColumn 数量;
        private System.Windows.Forms.DataGridViewTextBoxColumn オプション;
        private System.Windows.Forms.DataGridViewTextBoxColumn 単体割引;
        private System.Windows.Forms.DataGridViewTextBoxColumn 小計;
        private System.Windows.Forms.DataGridViewTextBoxColumn 税別;
        private System.Windows.Forms.DataGridViewTextBoxColumn 消費税;
        private System.Windows.Forms.DataGridViewTextBoxColumn 配送料_手数料;
        private System.Windows.Forms.DataGridViewTextBoxColumn ギフトラッピング;
        private System.Windows.Forms.DataGridViewTextBoxColumn 利用ポイント;
        private System.Windows.Forms.DataGridViewTextBoxColumn ギフト券;
        private System.Windows.Forms.DataGridViewTextBoxColumn PayPay;
        private System.Windows.Forms.DataGridViewTextBoxColumn 割引種類;
        private System.Windows.Forms.DataGridViewTextBoxColumn 割引;
        private System.Windows.Forms.DataGridViewTextBoxColumn 請求金額;
        private System.Windows.Forms.DataGridViewTextBoxColumn 決済手数料;
        private System.Windows.Forms.DataGridViewTextBoxColumn 支払方法;
        private System.Windows.Forms.DataGridViewTextBoxColumn 請求日;
        private System.Windows.Forms.DataGridViewTextBoxColumn カード番号の一部;
        private System.Windows.Forms.DataGridViewTextBoxColumn 決済ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn オーダーID;
        private System.Windows.Forms.DataGridViewTextBoxColumn 配送会社;
        private System.Windows.Forms.DataGridViewTextBoxColumn 追跡番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 到着日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 発送先;
        private System.Windows.Forms.DataGridViewTextBoxColumn 取引ナビURL;
        private System.Windows.Forms.DataGridViewTextBoxColumn 領収証URL;
        private System.Windows.Forms.TextBox txtHtml;
        private NullableDateTimePicker dtFrom;
        private NullableDateTimePicker dtTo;
        private System.Windows.Forms.ComboBox cboDay1;
        private System.Windows.Forms.RadioButton optSpread;
        private Microsoft.Web.WebView2.WinForms.WebView2 webB;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolTip _ToolTip1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer Timer9_2;
    }
}
