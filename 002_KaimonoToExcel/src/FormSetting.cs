/*
 * Lists the WebView2 browser cache folders kept under ./KaimonoToExcel.exe.WebView2/ and lets the
 * user name, switch, clear or delete them. On Load, GetCacheInfo fills one grid row per folder and
 * stores the folder path and a matching k2e.dll file name in the path and k2e columns. Every
 * button then works on the single selected row through those columns. Clearing and switching start
 * a batch file and then end the application, and they do so only when the current EBWebView folder
 * exists. Each folder keeps its user-given name in a pao.txt file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Text;
using InputControls;

namespace KaimonoToExcel
{
	public class FormSetting : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnClr;
		private System.Windows.Forms.DataGridView dgv;
        private System.Windows.Forms.Button button4;
		private System.Windows.Forms.DataGridViewTextBoxColumn キャッシュクリア日;
		private System.Windows.Forms.DataGridViewTextBoxColumn キャッシュ名;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtName;
		
		public FormSetting()
		{
			InitializeComponent();
        }
        private void FormSetting_Load(object sender, System.EventArgs e)
        {
            // Rows are built once, when the form loads. After that, only button2_Click and
            // button4_Click change them.
            GetCacheInfo();
        }
        private void button1_Click(object sender, System.EventArgs e)
        {
            // The row for the live cache is recognised by "現在" in its date cell. GetCacheInfo
            // writes that text only into that row.
            if (this.dgv["キャッシュクリア日", this.dgv.SelectedRows[0].Index].Value.ToString().IndexOf("現在")>=0)
            {
                MessageBox.Show("選択行は、既に現在使用中のキャッシュです。");
                return;
            }
            // The default button is No (Button2), so pressing Enter cancels the change.
            if (MessageBox.Show("全てのネットショップのログイン等の情報を選択行のキャッシュに変更します。" + Environment.NewLine +
                "プログラム(KaimonoToExcel)は再起動されます。"+ Environment.NewLine +
                "よろしいですか？", "ブラウザキャッシュの変更",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            CacheChange();
        }

        private void FormSetting_Activated(object sender, System.EventArgs e)
		{

        }

		private void btnClr_Click(object sender, System.EventArgs e)
		{
            if (MessageBox.Show("全てのネットショップのログイン等の情報をクリアしてしまいます。" + Environment.NewLine +
                "プログラム(KaimonoToExcel)は再起動されます。" + Environment.NewLine +
                "よろしいですか？", "ブラウザキャッシュのクリア",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            CacheClear();
        }
        /// <summary>
        /// Nothing happens when the live cache folder is missing. MoveCache.bat is started without
        /// arguments, and the application exits right after, while the batch file keeps running.
        /// </summary>
        private void CacheClear()
        {
            //存在チェック
            if (Directory.Exists("./KaimonoToExcel.exe.WebView2/EBWebView"))
            {
                
                //起動コマンド
                //プロセスの作成
                Process p = new Process();
                //起動するファイルの絶対パスを取得
                p.StartInfo.FileName = "MoveCache.bat";
                //プロセスを起動する
                p.Start();
                //一回アプリケーションを終了する
                Application.Exit();
            }
        }
        /// <summary>
        /// Unlike CacheClear, this passes the selected row to ChangeCache.bat. The grid must have a
        /// selected row, because SelectedRows[0] is read.
        /// </summary>
        private void CacheChange()
        {
            //存在チェック
            if (Directory.Exists("./KaimonoToExcel.exe.WebView2/EBWebView"))
            {
                //起動コマンド                 
                string arguments = this.dgv["path", this.dgv.SelectedRows[0].Index].Value.ToString()+" " + this.dgv["k2e", this.dgv.SelectedRows[0].Index].Value.ToString();
                
                //プロセスを起動する
                Process.Start("ChangeCache.bat",arguments);

                //一回アプリケーションを終了する
                Application.Exit();
            }
        }
        private void GetCacheInfo()
        {
            // Clearing first keeps rows from an earlier call from piling up.
            dgv.Rows.Clear();
            // Before the browser's first start there is no cache folder and nothing to list.
            if (!Directory.Exists("./KaimonoToExcel.exe.WebView2/"))
                return;
            //フォルダ、ファイルを含めた一覧を取得する
            foreach (string folder in Directory.GetDirectories("./KaimonoToExcel.exe.WebView2/", "EBWebView.*"))
            {
              
                // A trailing ".*" in the search pattern also matches a name with no extension, so
                // the plain EBWebView folder is listed too. Its suffix is empty, and its row is
                // labelled as the current cache.
                string clearDate = folder.Replace("./KaimonoToExcel.exe.WebView2/EBWebView", "");
                string k2eName = "k2e.dll" + clearDate;
                if (clearDate == "")
                    clearDate = "現在のキャッシュ";
                else
                {
                    // The timestamp is the suffix with its dots removed, and it needs at least 12
                    // characters. For example, ".123456789012" becomes "1234/56/78 90:12", and
                    // that row's k2e name is "k2e.dll.123456789012".
                    clearDate = clearDate.Replace(".", "");
                    string y = clearDate.Substring(0, 4);
                    string m = clearDate.Substring(4, 2);
                    string dd = clearDate.Substring(6, 2);
                    string h = clearDate.Substring(8, 2);
                    string mi = clearDate.Substring(10, 2);
                    clearDate = y + "/" + m + "/" + dd + " " + h + ":" + mi;
                }

                //row add
                int index = dgv.Rows.Add();
                dgv["k2e", index].Value = k2eName;                
                dgv["キャッシュクリア日", index].Value = clearDate;                  
                // pao.txt is read and written as Shift_JIS. The line break that WriteLine adds in
                // button2_Click is dropped.
                if (File.Exists(folder + "/pao.txt"))
                {
                    //キャッシュ名をpao.txt から取ってくる
                    StreamReader sr = new System.IO.StreamReader(folder + "/pao.txt", Encoding.GetEncoding("Shift_JIS"));
                    string cacheName = sr.ReadToEnd().TrimEnd('\r', '\n');
                    sr.Close();
                    dgv["キャッシュ名", index].Value = cacheName;
                }
                else
                {
                    dgv["キャッシュ名", index].Value = "";
                }
                // The hidden path column is the value CacheChange, button2_Click and button4_Click
                // act on.
                dgv["path", index].Value = folder;
            }
            
        }

        /// <summary>
        /// Copies the entered row's name into txtName for editing. If the name cell is null, the
        /// box keeps its current text.
        /// </summary>
        private void dataGridView1_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if(dgv.RowCount==0)
                return ;

            if (dgv["キャッシュ名", e.RowIndex].Value == null)
                return;
            txtName.Text = dgv["キャッシュ名", e.RowIndex].Value.ToString();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            //キャッシュ名をpao.txt に保存する
            string namePath = this.dgv["path", this.dgv.SelectedRows[0].Index].Value.ToString() + "/pao.txt";
            // Overwrites pao.txt, or creates it if missing, since append is false. The grid cell
            // is then updated directly, so the list does not need reloading.
            StreamWriter sw = new System.IO.StreamWriter(namePath, false, Encoding.GetEncoding("Shift_JIS"));
            sw.WriteLine(txtName.Text);
            sw.Close();
            this.dgv["キャッシュ名", this.dgv.SelectedRows[0].Index].Value = txtName.Text;
            this.dgv.Refresh();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // The live cache cannot be removed here. It must first be replaced by clearing or
            // switching the cache.
            if (this.dgv["キャッシュクリア日", this.dgv.SelectedRows[0].Index].Value.ToString().IndexOf("現在") >= 0)
            {
                MessageBox.Show("現在使用中のキャッシュは物理削除できません。"+Environment.NewLine + 
                    "「キャッシュクリア」か「キャッシュ変更」を行ってから削除してください。");
                return;
            }
            if (MessageBox.Show("選択行のキャッシュ履歴情報を削除します。" + Environment.NewLine +
                   "よろしいですか？", "ブラウザキャッシュ履歴の削除",
                   MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            //フォルダの削除
            DirectoryInfo di = new System.IO.DirectoryInfo(this.dgv["path", this.dgv.SelectedRows[0].Index].Value.ToString());
            // A folder that cannot be deleted keeps its row (a folder already gone does not); a k2e
            // file that cannot be deleted is ignored.
            try
            {
                // Delete(true) removes the folder together with all its files and subfolders.
                di.Delete(true);
            }
            catch (Exception ex)
            {
                if (!(ex is DirectoryNotFoundException))
                {
                    MessageBox.Show("選択行のキャッシュ履歴を削除できませんでした。" + Environment.NewLine + ex.Message);
                    return;
                }
            }
            //kaimonoファイルの削除（同じ名前だけど拡張子消して）
            string kaimonoFile = this.dgv["k2e", this.dgv.SelectedRows[0].Index].Value.ToString();
            try
            {
                // The k2e name is a relative path, so it resolves against the current working
                // directory. File.Delete does nothing when the file does not exist.
                System.IO.File.Delete(kaimonoFile);
            }
            catch
            {
                //何もしない
            }

            //削除できたら、削除行
            this.dgv.Rows.RemoveAt(this.dgv.SelectedRows[0].Index);
            this.dgv.Refresh();
        }

        protected override void Dispose( bool disposing )
		  {
			  if( disposing )
			  {
				  if(components != null)
				  {
					  components.Dispose();
				  }
			  }
			  base.Dispose( disposing );
		  }

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSetting));
            this.button1 = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.btnClr = new System.Windows.Forms.Button();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.button4 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.キャッシュクリア日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.キャッシュ名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(45, 507);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(428, 68);
            this.button1.TabIndex = 6;
            this.button1.Text = "選択行のキャッシュ情報を現在のキャッシュに変更";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.DarkSlateGray;
            this.label4.Location = new System.Drawing.Point(42, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(727, 48);
            this.label4.TabIndex = 8;
            this.label4.Text = "↑このボタン↑をクリックすることで、これまでのログイン認証情報等はすべて消去されます。\r\nただし、消去のタイミングでキャッシュ情報を保存するため\r\n↓下の一覧↓より、消去したタイミングの認証情報の入ったキャッシュ情報を戻すことができます。";
            // 
            // btnClr
            // 
            this.btnClr.Location = new System.Drawing.Point(45, 12);
            this.btnClr.Name = "btnClr";
            this.btnClr.Size = new System.Drawing.Size(286, 52);
            this.btnClr.TabIndex = 9;
            this.btnClr.Text = "キャッシュクリア";
            this.btnClr.UseVisualStyleBackColor = true;
            this.btnClr.Click += new System.EventHandler(this.btnClr_Click);
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.キャッシュクリア日,
            this.キャッシュ名,
            this.Column1,
            this.Column2});
            this.dgv.Location = new System.Drawing.Point(45, 135);
            this.dgv.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dgv.MultiSelect = false;
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowHeadersWidth = 62;
            this.dgv.RowTemplate.Height = 21;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(810, 313);
            this.dgv.TabIndex = 10;
            this.dgv.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_RowEnter);
            // 
            // button4
            // 
            this.button4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button4.Location = new System.Drawing.Point(540, 507);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(315, 68);
            this.button4.TabIndex = 11;
            this.button4.Text = "選択行のキャッシュ情報を恒久的に削除";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button2.Location = new System.Drawing.Point(687, 455);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(168, 31);
            this.button2.TabIndex = 12;
            this.button2.Text = "キャッシュ名の変更";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(55, 462);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 16);
            this.label1.TabIndex = 13;
            this.label1.Text = "キャッシュ名";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(164, 460);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(517, 23);
            this.txtName.TabIndex = 14;
            // 
            // キャッシュクリア日
            // 
            dataGridViewCellStyle1.Format = "yyyy/MM/dd";
            this.キャッシュクリア日.DefaultCellStyle = dataGridViewCellStyle1;
            this.キャッシュクリア日.HeaderText = "キャッシュクリア日";
            this.キャッシュクリア日.MinimumWidth = 8;
            this.キャッシュクリア日.Name = "キャッシュクリア日";
            this.キャッシュクリア日.ReadOnly = true;
            this.キャッシュクリア日.Width = 200;
            // 
            // キャッシュ名
            // 
            dataGridViewCellStyle2.Format = "yyyy/MM/dd";
            this.キャッシュ名.DefaultCellStyle = dataGridViewCellStyle2;
            this.キャッシュ名.HeaderText = "キャッシュ名　  → お客様が管理用に名前を付けてください";
            this.キャッシュ名.MinimumWidth = 8;
            this.キャッシュ名.Name = "キャッシュ名";
            this.キャッシュ名.ReadOnly = true;
            this.キャッシュ名.Width = 600;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "path";
            this.Column1.Name = "path";
            this.Column1.Visible = false;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "k2e";
            this.Column2.Name = "k2e";
            // 
            // FormSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(906, 587);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.dgv);
            this.Controls.Add(this.btnClr);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("HGS創英角ｺﾞｼｯｸUB", 12F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSetting";
            this.Text = "キャッシュ管理 - マルチアカウント対応";
            this.Activated += new System.EventHandler(this.FormSetting_Activated);
            this.Load += new System.EventHandler(this.FormSetting_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

    }
}
