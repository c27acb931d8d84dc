using System;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml.Serialization;
using HtmlAgilityPack;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using Microsoft.Web.WebView2.WinForms;

namespace KaimonoToExcel
{
    public partial class Form1 : Form
    {
        private void btnURL_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is ignored, so NavigateTo only receives text with at least one
            // visible character.
            if (!string.IsNullOrWhiteSpace(txtURL.Text))
            {
                NavigateTo(txtURL.Text);
            }
        }

        /// <summary>
        /// Releases components only when disposing is true, since a finalizer call must not touch other
        /// managed objects; base.Dispose still runs on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
