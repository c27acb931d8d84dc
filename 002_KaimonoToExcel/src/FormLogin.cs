/*
 * Shows a login dialog titled with the caller's caption, fills in the ID and password, and after
 * it closes leaves the entered values in internal fields for the caller to read. Before that, the
 * constructor shows a message and calls Application.Exit in three cases: another running process
 * has a main window titled exactly like the caption, the ID is the string "undefined", or the
 * password is. A "###@###" marker in the ID decides how the ID field is shown. The Load handler
 * then moves focus to the first usable box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace KaimonoToExcel
{
	public class FormLogin : System.Windows.Forms.Form
	{
      /// <summary>
      /// The caller reads these after the dialog closes. Only the login button sets loginId,
      /// password and rememberMeValue, and loginConfirmed tells whether that happened.
      /// </summary>
      internal  string loginId;
	  internal string  password;
	  internal string  rememberMeValue;
	  internal  bool loginConfirmed;
	  private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Button cmdログイン;
      private System.Windows.Forms.Button cmdキャンセル;
      private System.Windows.Forms.Label lblID;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.TextBox txtID;
      private TextBox txtPass;
      internal CheckBox rememberMeCheckBox;
      private Label lblTitle;
      public FormLogin(string ploginid, string pPass, string pRememberMe,string pCaption)
      {

            //pPassがunデサインドやった場合は、セキュリティ強化方法をせまれてるので・・・
          InitializeComponent();
          // Processes without a titled window have an empty MainWindowTitle and are skipped. The
          // title comparison is exact and case-sensitive.
          foreach (Process process in System.Diagnostics.Process.GetProcesses())
          {
              if (process.MainWindowTitle.Length != 0)
              {
                  if (process.MainWindowTitle == pCaption)
                  {
                      MessageBox.Show(pCaption + "から、通常のログインでなくセキュリティ強化ログインを求められています。" + Environment.NewLine +
                          "アプリを起動しなおせば、通常のログインが行える可能性が大きいです。" + Environment.NewLine +
                          "いったんアプリを終了しますので、再度、アプリを起動し直してください。"); 

                      Application.Exit();
                  }
              }
          }
          if (ploginid == "undefined")
          {
              MessageBox.Show(pCaption + "から、通常のログインでなくセキュリティ強化ログインを求められています。" + Environment.NewLine +
                  "アプリを起動しなおせば、通常のログインが行える可能性が大きいです。" + Environment.NewLine +
                  "いったんアプリを終了しますので、再度、アプリを起動し直してください。");
            
              Application.Exit();
              
          }
          if (pPass == "undefined")
          {
              MessageBox.Show(pCaption + "から、通常のログインでなくセキュリティ強化ログインを求められています。" + Environment.NewLine +
                  "アプリを起動しなおせば、通常のログインが行える可能性が大きいです。" + Environment.NewLine +
                  "いったんアプリを終了しますので、再度、アプリを起動し直してください。");
              Application.Exit();


             
          }
          // An ID of exactly the marker hides the ID row, so only the password is asked for. An ID
          // that starts with the marker shows the rest as a fixed ID: "###@###abc" puts "abc" in a
          // disabled box.
          if (ploginid == "###@###")
          {
              this.lblID.Visible = false;
              this.txtID.Visible = false;
              this.txtPass.Focus();
          }
          else if (ploginid.StartsWith("###@###"))
          {
              this.lblID.Enabled = false;
              this.txtID.Enabled = false;
              this.txtID.Text = ploginid.Replace("###@###", "");
              this.txtPass.Focus();
          }
          else
          {
              this.txtID.Text = ploginid;
              this.txtID.Focus();
          }
          this.txtPass.Text = pPass;
          this.Text = pCaption;
          this.lblTitle.Text = pCaption;
        }


		/// <summary>
		/// This also runs when Enter is pressed, because this button is the form's AcceptButton.
		/// The remember-me box is hidden in the designer, so rememberMeValue stays "False" unless
		/// other code checks the box.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
		  this.loginId=this.txtID.Text;
		  this.password=this.txtPass.Text;
		  this.rememberMeValue = this.rememberMeCheckBox.Checked.ToString();
		  this.loginConfirmed = true;
		  this.Close();
		}

		/// <summary>
		/// This also runs when Escape is pressed, because this button is the form's CancelButton.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.loginConfirmed = false;
			this.Close();
		}

		private void FormLogin_Load(object sender, System.EventArgs e)
		{
            // The Focus calls in the constructor run before the form is shown, so the choice is
            // made again here.
            this.Focus();
            if (this.txtID.Visible && this.txtID.Enabled)
            {
                this.txtID.Focus();
            }
            else
            {
               
                this.txtPass.Focus();

            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLogin));
            this.cmdログイン = new System.Windows.Forms.Button();
            this.cmdキャンセル = new System.Windows.Forms.Button();
            this.lblID = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtID = new System.Windows.Forms.TextBox();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.rememberMeCheckBox = new System.Windows.Forms.CheckBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cmdログイン
            // 
            this.cmdログイン.Location = new System.Drawing.Point(75, 197);
            this.cmdログイン.Name = "cmdログイン";
            this.cmdログイン.Size = new System.Drawing.Size(148, 45);
            this.cmdログイン.TabIndex = 0;
            this.cmdログイン.TabStop = false;
            this.cmdログイン.Text = "ログイン";
            this.cmdログイン.UseVisualStyleBackColor = true;
            this.cmdログイン.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cmdキャンセル
            // 
            this.cmdキャンセル.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdキャンセル.Location = new System.Drawing.Point(288, 197);
            this.cmdキャンセル.Name = "cmdキャンセル";
            this.cmdキャンセル.Size = new System.Drawing.Size(148, 45);
            this.cmdキャンセル.TabIndex = 1;
            this.cmdキャンセル.TabStop = false;
            this.cmdキャンセル.Text = "キャンセル";
            this.cmdキャンセル.UseVisualStyleBackColor = true;
            this.cmdキャンセル.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblID
            // 
            this.lblID.AutoSize = true;
            this.lblID.Location = new System.Drawing.Point(81, 63);
            this.lblID.Name = "lblID";
            this.lblID.Size = new System.Drawing.Size(28, 24);
            this.lblID.TabIndex = 2;
            this.lblID.Text = "ID";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 111);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 24);
            this.label2.TabIndex = 3;
            this.label2.Text = "パスワード";
            // 
            // txtID
            // 
            this.txtID.Location = new System.Drawing.Point(115, 60);
            this.txtID.Name = "txtID";
            this.txtID.Size = new System.Drawing.Size(333, 31);
            this.txtID.TabIndex = 4;
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(115, 108);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(333, 31);
            this.txtPass.TabIndex = 5;
            // 
            // rememberMeCheckBox
            // 
            this.rememberMeCheckBox.AutoSize = true;
            this.rememberMeCheckBox.Location = new System.Drawing.Point(120, 153);
            this.rememberMeCheckBox.Name = "chkRememberMe";
            this.rememberMeCheckBox.Size = new System.Drawing.Size(205, 28);
            this.rememberMeCheckBox.TabIndex = 6;
            this.rememberMeCheckBox.TabStop = false;
            this.rememberMeCheckBox.Text = "ログインしたままにする";
            this.rememberMeCheckBox.UseVisualStyleBackColor = true;
            this.rememberMeCheckBox.Visible = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblTitle.ForeColor = System.Drawing.Color.Navy;
            this.lblTitle.Location = new System.Drawing.Point(9, 7);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(37, 28);
            this.lblTitle.TabIndex = 7;
            this.lblTitle.Text = "ID";
            // 
            // FormLogin
            // 
            this.AcceptButton = this.cmdログイン;
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdキャンセル;
            this.ClientSize = new System.Drawing.Size(508, 268);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.rememberMeCheckBox);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.txtID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblID);
            this.Controls.Add(this.cmdキャンセル);
            this.Controls.Add(this.cmdログイン);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLogin";
            this.Text = "frmLogin";
            this.Load += new System.EventHandler(this.FormLogin_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
