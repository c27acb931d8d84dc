/*
 * Writes the visible grid to a Google Sheet and fills in sign-in forms on shopping sites inside
 * the browser control webB. GridRows turns the grid into a header row plus text rows.
 * UploadGridToSheetAsync writes that block, and FormatSheetAsync freezes its first row. For login,
 * the page markup is read into pageHtml and matched against the company text in cboComp. Fields
 * are then filled by injected script or by simulated keystrokes. The signInPasses field persists
 * across AutoLoginAsync calls.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;

namespace KaimonoToExcel
{
  public partial class Form1 : Form
  {
    private async Task UploadGridToSheetAsync(SheetsService service, string spreadsheetId)
    {
      ValueRange body = new ValueRange()
      {
        Values = this.GridRows()
      };
      // USER_ENTERED makes Sheets parse each text as if typed, so the slash-formatted dates and
      // numeric strings become real dates and numbers. Cells outside the written block keep their
      // old contents, so a shorter grid leaves earlier rows below it.
      SpreadsheetsResource.ValuesResource.UpdateRequest request = service.Spreadsheets.Values.Update(body, spreadsheetId, "A1");
      request.ValueInputOption = SpreadsheetsResource.ValuesResource.UpdateRequest.ValueInputOptionEnum.USERENTERED;
      await request.ExecuteAsync();
    }

    private async Task FormatSheetAsync(SheetsService service, string spreadsheetId)
    {
      // The header row stays in view while the orders scroll.
      BatchUpdateSpreadsheetRequest body = new BatchUpdateSpreadsheetRequest()
      {
        Requests = new List<Request>()
        {
          new Request()
          {
            // The Fields mask limits the change to frozenRowCount, so the otherwise empty
            // SheetProperties resets nothing else.
            UpdateSheetProperties = new UpdateSheetPropertiesRequest()
            {
              Properties = new SheetProperties() { GridProperties = new GridProperties() { FrozenRowCount = 1 } },
              Fields = "gridProperties.frozenRowCount"
            }
          }
        }
      };
      await service.Spreadsheets.BatchUpdate(body, spreadsheetId).ExecuteAsync();
    }

    /// <summary>
    /// The grid as the exports write it: the header texts, then each visible row as text.
    /// </summary>
    private List<IList<object>> GridRows()
    {
      List<IList<object>> values = new List<IList<object>>();
      List<object> header = new List<object>();
      for (int col = 0; col < this.dgv.ColumnCount; ++col)
      {
        // Hidden columns are skipped here and again inside each row, which keeps header and data
        // cells aligned column for column.
        if (this.dgv.Columns[col].Visible)
          header.Add(this.dgv.Columns[col].HeaderText);
      }
      values.Add(header);
      for (int row = 0; row < this.dgv.Rows.Count; ++row)
      {
        if (this.dgv.Rows[row].Visible)
        {
          List<object> rowValues = new List<object>();
          for (int col = 0; col < this.dgv.ColumnCount; ++col)
          {
            if (this.dgv.Columns[col].Visible)
            {
              object cellValue = this.dgv[col, row].Value;
              // Null cells become empty strings so every row stays as wide as the header.
              if (cellValue == null)
              {
                rowValues.Add("");
              }
              else if (this.dgv.Columns[col].HeaderText.EndsWith("日"))
              {
                // Any column whose caption ends in 日 is treated as a date. A non-date value there
                // makes Convert.ToDateTime throw and aborts the whole export. The format drops the
                // time of day.
                DateTime date = Convert.ToDateTime(cellValue);
                rowValues.Add(date.ToString("yyyy/MM/dd"));
              }
              else
              {
                rowValues.Add(cellValue.ToString());
              }
            }
          }
          values.Add(rowValues);
        }
      }
      return values;
    }

    private async void LoadPageHtml()
    {
      this.pageHtml = await this.webB.ExecuteScriptAsync("document.documentElement.innerHTML;");
      this.pageHtml = Regex.Unescape(this.pageHtml);
    }

    private async void ClickSubmitButton()
    {
      this.webB.Focus();
      await this.RefreshPageHtmlAsync();
      string html = this.pageHtml;
      // The script runs only when the markup is null or contains ブロック理由. It clicks just the first
      // submit INPUT in document order and then stops.
      if (html == null || html.IndexOf("ブロック理由") != -1)
      {
        string script = "function ElementClick()";
        script = script + Environment.NewLine + "{";
        script = script + Environment.NewLine + "  let items = document.getElementsByTagName(\"INPUT\");";
        script = script + Environment.NewLine + "  for (let i = 0; i < items.length; i++)";
        script = script + Environment.NewLine + "  {";
        script = script + Environment.NewLine + "    if (items[i].type == \"submit\")";
        script = script + Environment.NewLine + "    {";
        script = script + Environment.NewLine + "      items[i].click();";
        script = script + Environment.NewLine + "      break;";
        script = script + Environment.NewLine + "    }";
        script = script + Environment.NewLine + "  }";
        script = script + Environment.NewLine + "}";
        script = script + Environment.NewLine + "ElementClick();";
        await this.webB.ExecuteScriptAsync(script);
      }
    }

    private async Task<bool> AutoLoginAsync()
    {
      // For signInKind equal to 1 or 4 and above, no login is attempted; the browser is only shown and
      // reported as a success.
      if (this.signInKind == 1 || this.signInKind >= 4)
      {
        if (!this.webB.Visible)
        {
          this.webB.Visible = true;
          // This leaves the right-hand panel about 600 pixels wide, minus the splitter bar; for
          // example, a width of 1500 puts the splitter at 900.
          this.splitContainer.SplitterDistance = this.splitContainer.Width - 600;
          this.btnサイト情報表示.Text = "サイト情報非表示";
        }
        return true;
      }
      // Every check below uses this one snapshot, even after earlier scripts have changed the
      // page.
      await this.RefreshPageHtmlAsync();
      string pageSource = this.pageHtml;
      // This assumes a company is selected, because a SelectedIndex of -1 makes the logins lookup
      // fail.
      int userIndex = this.cboComp.SelectedIndex;
      this.loginId = this.logins[userIndex].uid;
      this.loginPassword = this.logins[userIndex].pass;
      // Only when the stored id or password is empty does ShowLoginAsync decide whether to go on; a false
      // result stops the login without touching the page.
      if ((this.loginId == "" || this.loginPassword == "") && !await this.ShowLoginAsync())
        return false;
      if (this.cboComp.Text.IndexOf("Amazon") >= 0 && (pageSource.IndexOf("Eメールまたは携帯電話番号") >= 0 || pageSource.IndexOf("ap-credential-autofill-hint") >= 0))
      {
        // JavaScriptStringEncode escapes quotes and backslashes, so an id like a'b is injected as
        // a\'b and cannot end the script literal early.
        await this.webB.ExecuteScriptAsync("document.getElementById('ap_email').value = '" + HttpUtility.JavaScriptStringEncode(this.loginId) + "';");
        await this.webB.ExecuteScriptAsync("document.getElementById('ap-credential-autofill-hint').value = '" + HttpUtility.JavaScriptStringEncode(this.loginPassword) + "';");
        // When the markup contains 文字列を入力, the fields are filled but the form is not submitted.
        if (pageSource.IndexOf("文字列を入力") == -1)
          await this.webB.ExecuteScriptAsync("document.signIn.submit();");
      }
      else if (this.cboComp.Text.IndexOf("Amazon") >= 0 && pageSource.IndexOf("ap_password") >= 0)
      {
        // On the password-only page ShowLoginAsync is always consulted first, even when both stored values are
        // filled in.
        if (!await this.ShowLoginAsync())
          return false;
        await this.webB.ExecuteScriptAsync("document.getElementById('ap_password').value = '" + HttpUtility.JavaScriptStringEncode(this.loginPassword) + "';");
        if (pageSource.IndexOf("文字列を入力") == -1)
          await this.webB.ExecuteScriptAsync("document.signIn.submit();");
      }
      // The company branches from here on are separate ifs, so a company text matching several
      // names runs each matching branch.
      if (this.cboComp.Text.IndexOf("楽天") >= 0 && pageSource.IndexOf("loginInner_u") >= 0 && pageSource.IndexOf("loginInner_p") >= 0)
      {
        await this.webB.ExecuteScriptAsync("document.getElementById('loginInner_u').value = '" + HttpUtility.JavaScriptStringEncode(this.loginId) + "';");
        await this.webB.ExecuteScriptAsync("document.getElementById('loginInner_p').value = '" + HttpUtility.JavaScriptStringEncode(this.loginPassword) + "';");
        // The fields are filled by script, then after the pause, Tab and Enter go as real
        // keystrokes to whichever element holds focus in webB.
        await Task.Delay(500);
        this.webB.Focus();
        SendKeys.SendWait("{TAB}");
        SendKeys.SendWait("{Enter}");
      }
      if (this.cboComp.Text.IndexOf("ヨドバシ") >= 0 && pageSource.IndexOf("ヨドバシ") >= 0 && pageSource.IndexOf("js_i_login") >= 0)
      {
        await this.webB.ExecuteScriptAsync("document.getElementById('memberId').value = '" + HttpUtility.JavaScriptStringEncode(this.loginId) + "';");
        await this.webB.ExecuteScriptAsync("document.getElementById('password').value = '" + HttpUtility.JavaScriptStringEncode(this.loginPassword) + "';");
        // Each of the three login buttons present in the snapshot is clicked in turn, from
        // js_i_login0 to js_i_login2.
        if (pageSource.IndexOf("js_i_login0") >= 0)
          await this.webB.ExecuteScriptAsync("document.getElementById('js_i_login0').click();");
        if (pageSource.IndexOf("js_i_login1") >= 0)
          await this.webB.ExecuteScriptAsync("document.getElementById('js_i_login1').click();");
        if (pageSource.IndexOf("js_i_login2") >= 0)
          await this.webB.ExecuteScriptAsync("document.getElementById('js_i_login2').click();");
      }
      // SendKeys' syntax characters in the id and password go in braces, so they are typed as themselves.
      string typed(string text) => Regex.Replace(text, "[+^%~(){}\\[\\]]", "{$0}");
      if (this.cboComp.Text.IndexOf("ビックカメラ") >= 0 && pageSource.IndexOf("次回からメールアドレスの入力を省略する") >= 0)
      {
        // The Tab counts reach the fields by position only, so a change in the page layout sends
        // the id and password into other elements.
        this.webB.Focus();
        SendKeys.SendWait("{TAB}");
        SendKeys.SendWait("{TAB}");
        // With the bracing, an id like a+b is sent as a{+}b and typed literally.
        SendKeys.SendWait(typed(this.loginId));
        SendKeys.SendWait("{TAB}");
        SendKeys.SendWait("{TAB}");
        SendKeys.SendWait("{TAB}");
        SendKeys.SendWait(typed(this.loginPassword));
        // Enter is sent only on the first pass (signInPasses is 0); every pass still increments signInPasses, so later
        // passes only refill the fields.
        if (this.signInPasses == 0)
          SendKeys.SendWait("{Enter}");
        // Nothing here resets the counter, so after the first pass this branch never presses Enter
        // again.
        ++this.signInPasses;
      }
      if (this.cboComp.Text.IndexOf("モノタロウ") >= 0 && (pageSource.IndexOf("MonotaROにログインする") >= 0 || pageSource.IndexOf("login_button") >= 0))
      {
        this.webB.Focus();
        // The id is typed into whatever already has focus, with no Tab beforehand.
        SendKeys.SendWait(typed(this.loginId));
        SendKeys.SendWait("{TAB}");
        SendKeys.SendWait(typed(this.loginPassword));
        // The login button is clicked only when the markup lacks セキュリティコード.
        if (pageSource.IndexOf("セキュリティコード") == -1)
          await this.webB.ExecuteScriptAsync("document.getElementById('login_button').click();");
      }
      // Returning true here includes the case where no branch matched the page.
      return true;
    }
  }
}
