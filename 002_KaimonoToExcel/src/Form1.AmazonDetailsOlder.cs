/*
 * Fills the purchase grid with one order's details taken from an order page. The page text is
 * copied and pasted into txtHtml. It is first searched as a whole for payment-method markers, then
 * read line by line. The order header fixes the order number, the date and the grid rows that
 * share that number, and labelled amounts (subtotal, shipping, billed total, points, gift card,
 * discount) are taken from the lines after each label. Once the billed total is seen, the rest of
 * the text is read twice: first for quantities printed beside item images, then for each item's
 * name, price and quantity, filling existing rows and inserting new ones. Order-level amounts go
 * on the order's last row, the summary boxes grow, and currentRow moves past the order, so calls
 * go one order at a time in grid order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Management;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Web;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using Microsoft.Web.WebView2.Core;
using HtmlAgilityPack;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.Util;
using Microsoft.Web.WebView2.WinForms;


namespace KaimonoToExcel
{
    /// <summary>
    /// Amazonから注文履歴を読み込み
    /// 購入リストに可能な限り転載
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Reads the order page that is on screen and writes into dgv from currentRow onward. The
        /// text comes from CopyPageTextAsync followed by a paste, not from url. url is only used
        /// for the item id and for AmazonKeepItemUrl at the end. currentRow must point at the first
        /// grid row of the order being read.
        /// </summary>
        private async Task ReadOrderDetailsAsync(string url)
        {
            // itemName holds the item name found in the item pass; an empty name ends that pass.
            string
                itemName = "";

            // Positions in url, used to cut out the text between the two query keys.
            int
                itemIdPosition = 0,
                orderIdPosition = 0;

            // ************************************
            // Amazonで、自分のアカウントを押して、注文履歴を押す。
            // ログインしていて、画面に注文履歴が表示されているのが見えているとしたうえで、

            // AmazonからのUrl取得
            if (fetchShippingEnabled && chk追跡.Visible && chk追跡.Checked)
            {
                // Takes the text between "itemId=" and "&orderId=", accepting either the
                // HTML-escaped or the plain ampersand. If orderId is missing, orderIdPosition is -1,
                // Substring throws, and the id is cleared.
                itemIdPosition = url.IndexOf("itemId=");
                // A url without itemId leaves detailItemId empty.
                if (itemIdPosition == -1)
                {
                    detailItemId = "";
                }
                else
                {
                    // The search starts after the 7 characters of itemId= so an orderId placed
                    // before itemId is not taken. For ...itemId=ABC&orderId=..., with itemId= at
                    // position 20, the id starts at 27 and orderId sits at 30, so the length is
                    // 30-20-7=3 and the id is ABC.
                    orderIdPosition = url.IndexOf("&amp;orderId=", itemIdPosition + 7);
                    if (orderIdPosition == -1)
                    {
                        orderIdPosition = url.IndexOf("&orderId=", itemIdPosition + 7);
                    }

                    try
                    {
                        detailItemId = url.Substring(itemIdPosition + "itemId=".Length, orderIdPosition - itemIdPosition - "itemId=".Length);
                    }
                    catch
                    {
                        detailItemId = "";
                    }
                }
            }

            // ***************************************
            txtHtml.Text = "";
            // 現在のデータをクリップボードにコピー
            await CopyPageTextAsync();

            // 宅配などの注文コードの修正
            if (dgv["注文番号", currentRow].Value.ToString() == "123-4567890-1234567")
            {
                dgv["注文番号", currentRow].Value = "123-4567890-1234567";
            }
            if (dgv["注文番号", currentRow].Value.ToString() == "987-6543210-9876543")
            {
                dgv["注文番号", currentRow].Value = "987-6543210-9876543";
            }

            // 以下データをコピー＆貼付でデータを作り表とデータを合わせる
            txtHtml.Paste();


            // text first holds the whole page for the position searches below, then is reused as
            // the current line inside the reading loop.
            string text;
            text = this.txtHtml.Text;



            StringReader sr;
            // sr walks the same page text line by line; it is replaced later by a reader over the
            // text left after the billed amount.
            sr = new StringReader(text);


            new ParseState().Reset();

            DateTime orderDate;
            // Today's date stays as the order date when no 年月日 date appears on a header line.
            orderDate = DateTime.Now;


            // Each list receives at most one value per call, because the method stops after
            // writing the first order whose billed amount it finds; the summary boxes then add
            // that value.
            List<double> billedList;
            billedList = new List<double>();

            List<double> fee_list;
            fee_list = new List<double>();

            List<double> point_list;
            point_list = new List<double>();

            List<double> gifts_list;
            gifts_list = new List<double>();

            List<double> coupon_list;
            coupon_list = new List<double>();

            double product_price;
            // -1 marks an amount not found yet; later steps test for -1 rather than 0, so a real
            // price of 0 is still written.
            product_price = -1;

            double itemQuantity;
            itemQuantity = -1;

            double imageQuantity;
            // imageQuantity is -1 when no quantity came from an image label; every quantity
            // written to the grid uses it in place of itemQuantity unless it is -1.
            imageQuantity = -1;

            double unit_product_price;
            unit_product_price = -1;

            // Keeps the figure after the subtotal label; it stands in as the price when no price
            // is found beside an item.
            double product_price_sum0;
            product_price_sum0 = -1;

            // billedAmount leaving -1 is what starts the item pass and the writing of the order.
            double billedAmount;
            billedAmount = -1;

            double shippingFee;
            // Shipping, points, gift card and discount default to 0. Shipping is written as 0 when
            // no fee line appears; the others are only written when above 0.
            shippingFee = 0;


            string tender;
            // tender gathers payment methods as a comma-separated list built from page markers and
            // the payment block.
            tender = "";

            string cardLastDigits;
            cardLastDigits = "";

            double dDiscount;
            dDiscount = 0;
            double giftCardAmount;
            giftCardAmount = 0;
            double partnerPoints;
            partnerPoints = 0;
            double amazonPoints;
            amazonPoints = 0;

            string orderNumber;
            orderNumber = "";


            // nSeq numbers rows inserted for this order; nLine bounds the line loop of the item
            // pass.
            int nSeq;
            nSeq = 0;
            int nLine;
            nLine = 0;
            int markerPosition;
            markerPosition = -1;
            int fullWidthPointPosition;
            fullWidthPointPosition = -1;
            int nHaitaSonota;
            nHaitaSonota = -1;
            int nCrpnIkari;
            // Position of the first 注文番号. Each marker below counts only when found after it, so
            // text earlier in the page adds no payment method. If 注文番号 is absent this is -1 and
            // any found marker counts.
            nCrpnIkari = text.IndexOf("注文番号");

            // 定期おトク便
            bool bTeiki;
            bTeiki = false;
            markerPosition = text.IndexOf("定期おトク便を表示する");
            // A subscription marker after the order number later makes a discount be labelled 定期便.
            if (markerPosition > nCrpnIkari)
            {
                bTeiki = true;
            }

            // ギフト券・ショッピングカード
            markerPosition = text.IndexOf("Amazonギフト券・Amazonショッピングカードの金額");
            // The combined gift-card label itself contains Amazonショッピングカード. The first occurrence
            // of that word therefore lies before the label only when the word also appears on its
            // own earlier, and only then is the method named shopping card; otherwise gift card.
            nHaitaSonota = text.IndexOf("Amazonショッピングカード");
            if (markerPosition > nCrpnIkari)
            {
                if (nHaitaSonota > nCrpnIkari && markerPosition > nHaitaSonota)
                {
                    tender += "Amazonショッピングカード";
                }
                else
                {
                    tender += "Amazonギフト券";
                }
            }

            // パートナーポイント
            markerPosition = text.IndexOf("パートナーポイント：");
            // A comma goes in only when tender already holds a name, so a name added first has no
            // leading comma.
            if (markerPosition > nCrpnIkari)
            {
                if (tender != "")
                {
                    tender += ",";
                }
                tender += "パートナーポイント";
            }

            // Amazonポイント
            markerPosition = text.IndexOf("Amazonポイント:");
            fullWidthPointPosition = text.IndexOf("Amazonポイント：");
            // Both the half-width and the full-width colon forms of the points label are accepted.
            if (markerPosition > nCrpnIkari || fullWidthPointPosition > nCrpnIkari)
            {
                if (tender != "")
                {
                    tender += ",";
                }
                tender += "Amazonポイント";
            }

            int startRow;
            // startRow keeps the order's first row, because the header scan below moves currentRow
            // to the order's last row and the item pass must start from the first.
            startRow = currentRow;



            // Main pass: each line is tested against every label in turn. A label block may read
            // further lines, and the tests after it in the same pass see the last line read.
            while (sr.Peek() >= 0)
            {
                Match m;

                text = sr.ReadLine();

                // おすすめ商品が出てきたら、そこが領収書の終わり
                if (text == "おすすめ商品")
                {
                    // Reaching this line before any billed amount means nothing is written to the
                    // grid's amount columns for this order.
                    break;
                }



                // Both header forms are accepted; the order number and the date may be on the same
                // line.
                if (text.IndexOf("注文 #") >= 0 || text.IndexOf("注文番号") >= 0)
                {

                    // The first three characters may be the letter D as well as digits.
                    if ((m = Regex.Match(text, "([D0-9]{3}-[0-9]{7}-[0-9]{7})")) != Match.Empty)
                    {
                        orderNumber = m.Groups[0].Value;

                        int scanRow;
                        // Moves currentRow to the last row of the consecutive run, starting at
                        // currentRow, that carries this order number. With rows 5 to 7 holding the
                        // number and row 8 another, a start at 5 stops at 8 and sets currentRow to
                        // 7; a run reaching the end of the grid gives the last row.
                        for (scanRow = currentRow; scanRow < dgv.Rows.Count; scanRow++)
                        {
                            if (dgv["注文番号", scanRow].Value.ToString() != orderNumber)
                            {
                                // 新規
                                currentRow = scanRow - 1;
                                break;
                            }
                        }
                        if (scanRow >= dgv.Rows.Count)
                        {
                            currentRow = dgv.Rows.Count - 1;
                        }

                    }

                    // Year, month and day come from the first 年月日 pattern on the header line; the
                    // DateTime constructor throws if they form no valid date.
                    if ((m = Regex.Match(text, "([0-9]+)年([0-9]+)月([0-9]+)日")) != Match.Empty)
                    {
                        int year = int.Parse(m.Groups[1].Value);
                        int month = int.Parse(m.Groups[2].Value);
                        int day = int.Parse(m.Groups[3].Value);
                        orderDate = new DateTime(year, month, day);
                    }
                }

                // Lines before the first order number are skipped, so labels above the header are
                // ignored.
                if (orderNumber == "")
                    continue;


                // Payment block: up to five following lines are read, stopping at the receipt
                // link, the gift balance option or a change link; blank lines are skipped.
                if (text.IndexOf("支払い方法") >= 0)
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        text = sr.ReadLine();
                        if (text.IndexOf("領収書/購入明細書") != -1 || text.IndexOf("Amazonギフト券残高を使用する") != -1 || text.IndexOf("変更") != -1)
                            break;
                        if (text.Trim() == "")
                            continue;

                        // 「クレジットカード (VISA) 下4桁 5690」パターン
                        int k4ketaIndex = text.IndexOf("****");
                        if (k4ketaIndex != -1)
                        {
                            // 「****」の5文字後から4桁取り出す
                            try
                            {
                                cardLastDigits = text.Substring(k4ketaIndex + 5, 4);
                            }
                            catch
                            {
                                cardLastDigits = "";
                            }

                            if (tender != "")
                            {
                                tender += ",";
                            }

                            // 「クレジットカード (」から「****」の1文字前までを取り出す
                            try
                            {
                                // The name is the text before the space ahead of ****, so the
                                // example yields クレジットカード(VISA). A line starting with **** makes
                                // the length negative, and nothing is added.
                                tender += "クレジットカード(" + text.Substring(0, k4ketaIndex - 1) + ")";
                            }
                            catch
                            {
                                ;
                            }

                            // 次の行、決済方法名
                            text = sr.ReadLine();
                        }

                        // 後半、下4桁にあたるもので、かつ、「****」が含まれない場合…クレカ以外
                        if (tender == "")
                        {
                            // With nothing collected yet, the converted line itself becomes the
                            // method. A 下4桁 pattern replaces it with the normalised card name and
                            // takes the digits after it.
                            tender = AmazonToHalfWidthWords(text, 5);
                            if ((m = Regex.Match(tender, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
                            {
                                tender = AmazonNormalizeCardName(m.Groups[1].Value.Trim());
                                cardLastDigits = m.Groups[2].Value;
                            }
                        }
                        else
                        {
                            // 既に支払方法に入っている名称は行から除いておく

                            if (tender.IndexOf("Amazonギフト券") >= 0)
                            {
                                // Names already added from the page markers are removed from the
                                // line so they are not listed twice.
                                text = text.Replace("Amazonギフト券", "");
                            }
                            if (tender.IndexOf("Amazonショッピングカード") >= 0)
                            {
                                text = text.Replace("Amazonショッピングカード", "");
                            }
                            if (tender.IndexOf("パートナーポイント") >= 0)
                            {
                                text = text.Replace("パートナーポイント", "");
                            }
                            if (tender.IndexOf("Amazonポイント") >= 0)
                            {
                                text = text.Replace("Amazonポイント", "");
                            }

                            // Removing names can leave runs of commas. Each pass turns pairs into
                            // one, so three passes shrink a run of up to eight commas to one.
                            text = text.Replace(",,", ",");
                            text = text.Replace(",,", ",");
                            text = text.Replace(",,", ",");
                            // A separator is added only when something is left to append.
                            if (tender != "" && text != "")
                            {
                                tender += ",";
                            }


                            string paymentText;
                            paymentText = AmazonToHalfWidthWords(text, 5);

                            // A card pattern adds the normalised card name and its last digits;
                            // continue then stops the raw line from being added as well.
                            if ((m = Regex.Match(paymentText, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
                            {
                                tender += AmazonNormalizeCardName(m.Groups[1].Value.Trim());
                                cardLastDigits = m.Groups[2].Value;
                                continue;
                            }
                            tender += paymentText;
                        }

                    }

                }



                // Subtotal block: the amount is looked for on the label line and up to four lines
                // after it. Spaces are removed first so that ￥ 1,234 matches.
                if (text.IndexOf("商品の小計：") >= 0 || text.IndexOf("商品の小計:") >= 0)
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                        {
                            product_price_sum0 = Convert.ToDouble(m.Groups[1].Value);
                            unit_product_price = Convert.ToDouble(m.Groups[1].Value);
                            if (product_price_sum0 != 1072)
                            {
                                break;
                            }
                            else
                            {
                                product_price_sum0 = 1072;
                                break;
                            }
                        }
                        text = sr.ReadLine();
                    }
                }



                // Same scan for the shipping fee, which is later written on the order's last row.
                if (text.IndexOf("配送料・手数料：") >= 0 || text.IndexOf("配送料・手数料:") >= 0)
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                        {
                            shippingFee = Convert.ToDouble(m.Groups[1].Value);
                            break;
                        }
                        text = sr.ReadLine();
                    }
                }


                // 申し込み合計
                if (text.IndexOf("ご請求額：") >= 0 || text.IndexOf("ご請求額:") >= 0)
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                        {
                            billedAmount = Convert.ToDouble(m.Groups[1].Value);
                            break;
                        }
                        text = sr.ReadLine();
                    }
                }


                //割引-パートナーポイント
                if (tender.IndexOf("") >= 0 && text.IndexOf("パートナーポイント: ") >= 0 || text.IndexOf("パートナーポイント:") >= 0 || text.IndexOf("パートナーポイント：") >= 0)
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                        {
                            partnerPoints = Convert.ToDouble(m.Groups[1].Value);
                            break;
                        }
                        text = sr.ReadLine();
                    }
                }

                //割引-Amazonポイント
                if (tender.IndexOf("") >= 0 && text.IndexOf("Amazonポイント: ") >= 0 || (text.IndexOf("Amazonポイント:") >= 0 || text.IndexOf("Amazonポイント：") >= 0))
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                        {
                            amazonPoints = Convert.ToDouble(m.Groups[1].Value);
                            break;
                        }
                        text = sr.ReadLine();
                    }
                }


                //割引-ギフト券
                if (text.IndexOf("Amazonギフト券・Amazonショッピングカードの金額：") >= 0 || text.IndexOf("Amazonギフト券・Amazonショッピングカードの金額:") >= 0)
                {
                    for (int i4 = 0; i4 < 5; i4++)
                    {
                        if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                        {
                            giftCardAmount = Convert.ToDouble(m.Groups[1].Value);
                            break;
                        }
                        text = sr.ReadLine();
                    }
                }


                //割引-クーポン
                if (dgv["割引", currentRow].Value == null)
                {
                    if (text.IndexOf("割引：") >= 0 || text.IndexOf("割引:") >= 0)
                    {
                        for (int i4 = 0; i4 < 5; i4++)
                        {
                            if ((m = Regex.Match(text.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                            {
                                dDiscount = Convert.ToDouble(m.Groups[1].Value);
                                break;
                            }
                            text = sr.ReadLine();
                        }
                    }
                }


                // From here the rest of the page is handled, and the loop ends after the order is
                // written.
                if (billedAmount != -1)
                {
                    string remainingText;
                    // The rest of the text is kept as a string because it is read twice: once for
                    // image-label quantities and once for the items.
                    remainingText = sr.ReadToEnd();

                    StringReader labelReader;
                    labelReader = new StringReader(remainingText);

                    Hashtable labelQuantities;
                    // Maps an item name found beside an image to the quantity printed with it,
                    // stored as a boxed double; the cast made when rows are inserted relies on
                    // that type.
                    labelQuantities = new Hashtable();

                    // Gift card items count as one.
                    if (dgv["商品名", currentRow].Value != null && ((string)dgv["商品名", currentRow].Value).Contains("Amazonギフト"))
                    {
                        imageQuantity = 1;
                    }


                    else if (imageQuantity < 2 && dgv["商品名", currentRow].Value != null)
                    {
                        string gridItemName;
                        gridItemName = dgv["商品名", currentRow].Value.ToString();

                        if (gridItemName.Contains("U2C-JE30BK"))
                        {
                            imageQuantity = 1;
                        }
                        else
                        {
                            imageQuantity = 1;
                        }

                        // Looks through the remaining text for a line that starts with the same
                        // six characters as the grid's item name. After it, looks for a pair of
                        // lines where the first ends in digits and the second equals the first
                        // without those digits.
                        while (true)
                        {
                            string candidateLine;
                            candidateLine = labelReader.ReadLine();
                            if (candidateLine == null)
                                break;
                            if (candidateLine.Length >= 6 && gridItemName.Length >= 6 && candidateLine.Substring(0, 6) == gridItemName.Substring(0, 6))
                            {
                                // stack
                                string prevLine;
                                prevLine = null;
                                string matchedName;
                                matchedName = null;

                                string nextLine;
                                nextLine = candidateLine;
                                string pattern;
                                // A lazy name part followed by greedy trailing digits: Widget 12
                                // splits into Widget and 12 after TrimEnd.
                                pattern = @"^(.+?)(\d+)$";

                                while (nextLine != null)
                                {

                                    if (prevLine == null)
                                    {
                                        prevLine = nextLine;
                                        nextLine = labelReader.ReadLine();
                                    }

                                    else
                                    {
                                        Match numMatch;
                                        numMatch = Regex.Match(prevLine, pattern);

                                        if (numMatch.Success)
                                        {
                                            string baseName;
                                            baseName = numMatch.Groups[1].Value.TrimEnd();

                                            // Example: Widget 3 followed by Widget sets
                                            // imageQuantity to 3 and stores Widget with 3.
                                            if (nextLine == baseName)
                                            {
                                                matchedName = nextLine;
                                                imageQuantity = int.Parse(numMatch.Groups[2].Value);
                                                labelQuantities.Add(matchedName, imageQuantity);
                                                break;
                                            }
                                        }
                                        prevLine = nextLine;
                                        nextLine = labelReader.ReadLine();
                                    }
                                }
                                // When no such pair follows a matching line, the quantity is reset
                                // to 1.
                                if (matchedName == null)
                                {
                                    imageQuantity = 1;
                                }
                            }

                            // 再度購入 and コンディション mark the end of the item area for this scan.
                            if (candidateLine.Contains("再度購入") || candidateLine.Contains("コンディション"))
                            {
                                break;
                            }
                        }
                    }

                    // A second reader over the same remaining text, for the item pass.
                    sr = new StringReader(remainingText);

                    int itemRow;
                    // itemRow walks from the order's first row; rows up to currentRow are filled
                    // in place.
                    itemRow = startRow;

                    bool continuationRow;
                    // Turns true on a row with no item name. Such empty rows under the order take
                    // the next items one by one, and a named row after them ends the pass.
                    continuationRow = false;

                    while (true)
                    {
                        itemName = "";
                        nLine = 0;
                        // The 10000 limit bounds the line scan when no item trigger appears.
                        for (; nLine < 10000; nLine++)
                        {
                            // Stops at the first row whose order number differs from orderNumber.
                            // This keeps item lines from spilling into the next order's rows.
                            if (dgv["注文番号", itemRow].Value.ToString() != orderNumber)
                            {
                                break;
                            }

                            // Entities such as &amp; are decoded before matching. The first line
                            // tested is the one left over from the label scans.
                            text = HttpUtility.HtmlDecode(text);
                            // A null line means the text has run out.
                            if (text == null)
                            {
                                break;
                            }

                            if (dgv["商品名", itemRow].Value == null)
                            {
                                continuationRow = true;
                            }
                            else
                            {
                                if (continuationRow)
                                {
                                    break;
                                }
                                continuationRow = false;
                            }




                            // An item block starts after the billed line, or after the previous
                            // item's 再度購入 or コンディション line.
                            if (text.Contains("ご請求額：") || text.Contains("再度購入") || text.Contains("コンディション"))
                            {
                                string lineBefore;
                                lineBefore = "";
                                string lastLine;
                                lastLine = "";


                                imageQuantity = -1;

                                // Up to ten lines are read, keeping the two before the current
                                // one. The line just above 販売: is the item name, and the one above
                                // that may be a quantity.
                                for (int i = 0; i < 10; i++)
                                {
                                    lineBefore = lastLine;
                                    lastLine = text;
                                    text = sr.ReadLine();
                                    if (text == null)
                                    {
                                        break;
                                    }
                                    if (text.Contains("販売:"))
                                    {
                                        // All half-width spaces, tabs and full-width spaces are
                                        // removed from the name.
                                        itemName = lastLine.Replace(" ", "").Replace("\t", "").Replace("　", "");

                                        if (imageQuantity >= 2)
                                        {
                                            break;
                                        }
                                        int qty;
                                        // A quantity of 0 or 1, or a non-numeric line, gives 1.
                                        // For example, "3" above the name sets imageQuantity to 3
                                        // and leaves the loop.
                                        if (int.TryParse(lineBefore, out qty))
                                        {
                                            if (qty >= 2)
                                            {
                                                imageQuantity = qty;
                                                break;
                                            }
                                            else
                                            {
                                                imageQuantity = 1;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            imageQuantity = 1;
                                            break;
                                        }
                                    }
                                }

                                // A name containing Amazonギフト is kept rather than replaced.
                                if (dgv["商品名", itemRow].Value == null || !((string)dgv["商品名", itemRow].Value).Contains("Amazonギフト"))
                                {
                                    dgv["商品名", itemRow].Value = itemName;
                                }

                                // Defaults for each item: quantity 1 unless a 数量: line says
                                // otherwise, and no price yet.
                                itemQuantity = 1;
                                product_price = -1;

                                // Up to 20 lines of the item are read until the next end marker.
                                // The first ￥ amount is the item price; any later one goes to
                                // unit_product_price.
                                for (int i = 0; i < 20; i++)
                                {
                                    if (text == null || text.Contains("コンディション") || text.Contains("再度購入"))
                                    {
                                        break;
                                    }


                                    // 単価
                                    if ((m = Regex.Match(text, "￥([,0-9]+)")) != Match.Empty)
                                    {
                                        if (product_price == -1)
                                        {
                                            product_price = Convert.ToDouble(m.Groups[1].Value);
                                        }
                                        else
                                        {
                                            unit_product_price = Convert.ToDouble(m.Groups[1].Value);
                                        }

                                    }

                                    // 数量
                                    if ((m = Regex.Match(text.Replace(" ", ""), "数量:([,0-9]+)")) != Match.Empty)
                                    {
                                        itemQuantity = Convert.ToDouble(m.Groups[1].Value);
                                    }

                                    text = sr.ReadLine();
                                }

                                // Without a second amount, the unit price equals the item price.
                                if (unit_product_price == -1)
                                    unit_product_price = product_price;


                                if (product_price != -1)
                                {
                                    dgv["単価", itemRow].Value = product_price;
                                    // imageQuantity of -1 means no quantity came from the image
                                    // label, so the "数量:" value is used instead. For example,
                                    // price 1,200 with 数量:2 gives a subtotal of 2,400.
                                    dgv["数量", itemRow].Value = (imageQuantity == -1) ? itemQuantity : imageQuantity;
                                    dgv["小計", itemRow].Value = product_price * ((imageQuantity == -1) ? itemQuantity : imageQuantity);
                                }
                                else
                                {
                                    // No price was found next to the item, so the subtotal read
                                    // earlier stands in as the unit price. It is divided by itemQuantity
                                    // so that the subtotal comes out at the same amount.
                                    if (product_price_sum0 >= 0)
                                    {
                                        dgv["単価", itemRow].Value = product_price_sum0;
                                    }
                                    // Convert.ToInt32 gives 0 for an empty cell, so a row with no
                                    // subtotal and no price gets 0.
                                    unit_product_price = Convert.ToInt32(dgv["単価", itemRow].Value);
                                    product_price = Convert.ToInt32(dgv["単価", itemRow].Value) / itemQuantity;
                                    dgv["数量", itemRow].Value = (imageQuantity == -1) ? itemQuantity : imageQuantity;
                                    dgv["小計", itemRow].Value = product_price * ((imageQuantity == -1) ? itemQuantity : imageQuantity);
                                }

                                // In continuation mode the next row with an empty name takes the
                                // next item; otherwise this item fills only the current row.
                                if (continuationRow && dgv.RowCount > itemRow + 1 && dgv["商品名", itemRow + 1].Value == null)
                                {
                                    itemRow++;
                                }
                                else
                                {
                                    break;
                                }


                            }
                            else
                            {
                                text = sr.ReadLine();
                            }
                        }


                        // The pass ends when the row after the filled ones belongs to another
                        // order, or when no item name was found.
                        if (dgv["注文番号", itemRow].Value.ToString() != orderNumber || itemName == "")
                        {
                            break;
                        }


                        // On the order's last existing row the values are written again and the
                        // pass ends.
                        if (itemRow == currentRow)
                        {
                            dgv["単価", itemRow].Value = product_price;
                            dgv["数量", itemRow].Value = (imageQuantity == -1) ? itemQuantity : imageQuantity;
                            dgv["小計", itemRow].Value = product_price * ((imageQuantity == -1) ? itemQuantity : imageQuantity);
                            imageQuantity = -1;

                            break;
                        }

                        // Past the order's last row a new row is inserted for each further item.
                        // Its No is the No of currentRow with -nSeq appended, so 12 gives 12-1.
                        // currentRow then follows the new row, so the order totals land on the
                        // last row.
                        if (itemRow > currentRow)
                        {
                            nSeq++;

                            dgv.Rows.Insert(itemRow, 1);
                            string rowNo = dgv["No", currentRow].Value.ToString() + "-" + nSeq.ToString();
                            dgv["No", itemRow].Value = rowNo;
                            dgv["注文番号", itemRow].Value = orderNumber;
                            dgv["注文日", itemRow].Value = orderDate;
                            if (dgv["商品名", itemRow].Value == null || !((string)dgv["商品名", itemRow].Value).Contains("Amazonギフト"))
                            {
                                dgv["商品名", itemRow].Value = itemName;
                            }



                            // Above 1, the quantity is looked up by the row's item name in
                            // labelQuantities; a name with no entry gives 1.
                            if (imageQuantity > 1)
                            {
                                if (labelQuantities[dgv["商品名", itemRow].Value.ToString()] == null)
                                {
                                    imageQuantity = 1;
                                }
                                else
                                {
                                    imageQuantity = (double)labelQuantities[dgv["商品名", itemRow].Value];
                                }
                            }


                            // A negative price leaves the new row's 単価 cell empty.
                            if (product_price >= 0)
                            {
                                dgv["単価", itemRow].Value = product_price;
                            }


                            dgv["数量", itemRow].Value = (imageQuantity == -1) ? itemQuantity : imageQuantity;
                            dgv["小計", itemRow].Value = product_price * ((imageQuantity == -1) ? itemQuantity : imageQuantity);

                            // Reset so the next item does not inherit this quantity.
                            imageQuantity = -1;




                            currentRow = itemRow;
                        }

                        itemRow++;
                    }
                    // When no price was found at all, the subtotal is written as one unit on the
                    // order's last row.
                    if (product_price == -1)
                    {
                        dgv["単価", currentRow].Value = product_price_sum0;
                        dgv["数量", currentRow].Value = 1;
                        dgv["小計", currentRow].Value = product_price_sum0;
                    }

                    //送料・手数料
                    dgv["配送料_手数料", currentRow].Value = shippingFee;
                    fee_list.Add(shippingFee);

                    if (amazonPoints > 0 || partnerPoints > 0)
                    {
                        double pointsUsed;
                        // Amazon points and partner points are summed into one 利用ポイント value.
                        pointsUsed = amazonPoints + partnerPoints;
                        dgv["利用ポイント", currentRow].Value = pointsUsed;
                        point_list.Add(pointsUsed);
                    }


                    //ギフト券
                    if (giftCardAmount > 0)
                    {
                        dgv["ギフト券", currentRow].Value = giftCardAmount;
                        gifts_list.Add(giftCardAmount);
                    }



                    //クーポン割引
                    if (dDiscount > 0)
                    {
                        dgv["割引", currentRow].Value = dDiscount;
                        if (bTeiki)
                        {
                            dgv["割引種類", currentRow].Value = "定期便";
                        }
                        else if (Convert.ToString(dgv["割引種類", currentRow].Value) == "セール")
                        {
                            double unitPrice;
                            unitPrice = Convert.ToDouble(dgv["単価", currentRow].Value);
                            double quantity;
                            quantity = Convert.ToDouble(dgv["数量", currentRow].Value);
                            dgv["単価", currentRow].Value = unitPrice + dDiscount;
                            dgv["小計", currentRow].Value = (unitPrice + dDiscount) * quantity;
                        }
                        else
                        {
                            dgv["割引種類", currentRow].Value = "クーポン";
                        }

                        coupon_list.Add(dDiscount);
                    }

                    dgv["請求金額", currentRow].Value = billedAmount;
                    billedList.Add(billedAmount);

                    dgv["カード番号の一部", currentRow].Value = cardLastDigits;

                    // Drops a trailing comma left by the payment block.
                    if (tender.EndsWith(","))
                    {
                        try
                        {
                            tender = tender.Substring(0, tender.Length - 1);
                        }
                        catch
                        {
                            ;
                        }
                    }
                    dgv["支払方法", currentRow].Value = tender;
                    // The receipt address is built from the order number.
                    dgv["領収証URL", currentRow].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNumber;

                    // The summary boxes hold N0-formatted totals, and each adds this order's
                    // value. The lists hold one value here, so their first and last elements are
                    // the same.
                    num請求金額.Text = (Convert.ToDouble(num請求金額.Text) + billedList[0]).ToString("N0");
                    if (fee_list.Count > 0)
                    {
                        num配送料_手数料.Text = (Convert.ToDouble(num配送料_手数料.Text) + fee_list[fee_list.Count - 1]).ToString("N0");
                    }
                    if (point_list.Count > 0)
                    {
                        num利用ポイント.Text = (Convert.ToDouble(num利用ポイント.Text) + point_list[point_list.Count - 1]).ToString("N0");
                    }
                    if (gifts_list.Count > 0)
                    {
                        numギフト券.Text = (Convert.ToDouble(numギフト券.Text) + gifts_list[gifts_list.Count - 1]).ToString("N0");
                    }
                    if (coupon_list.Count > 0)
                    {
                        num割引.Text = (Convert.ToDouble(num割引.Text) + coupon_list[coupon_list.Count - 1]).ToString("N0");
                    }
                    // Moves to the row after the order so the next call starts on the next order;
                    // break ends the main pass.
                    currentRow++;
                    break;
                }
            }

            // Runs whether or not a billed amount was found.
            AmazonKeepItemUrl(url);
            ShowCurrentRow(null, null);

        }


    }
}
