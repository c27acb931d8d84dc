/*
 * Saves and restores form control values and a few other settings in small files in the current
 * directory. Given a form, the constructor flattens all its controls depth-first. SaveSetting
 * writes each text box, check box and combo box to setting.txt as an XML element named after the
 * control with "txt", "chk" or "cbo" removed, and LoadSetting maps the elements back by name, so
 * both need that constructor. SaveQ and LoadQ keep one shop with its l and q in shops.txt,
 * LoadUseSetting reads the image limits from setting.txt, and SavePicno writes the selected grid
 * rows to an INI file through the Win32 profile API.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;

namespace KaimonoToExcel
{
    class PelriraXml
    {
        Control[] _Controls;

        /// <summary>
        /// Filled by LoadUseSetting; each keeps its previous value, 0 at first, when its element is
        /// missing or not a whole number.
        /// </summary>
        public int MaxWidth;             ///画像の取り出しの設定
        public int MaxHeight;
        public int Quality;

        /// <summary>
        /// Creates the INI file, section and key as needed; with default marshalling the strings
        /// are passed as ANSI text.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern
        uint WritePrivateProfileString(
        string lpAppName,
        string lpKeyName,
        string lpString,
        string lpFileName);

        /// <summary>
        /// Relative paths, so they resolve against the current directory; the settings and the shop
        /// query are kept in files of their own, so that saving one keeps the other.
        /// </summary>
        private string FNAME_SETTING_XML = "setting.txt";
        private string FNAME_SHOPS_XML = "shops.txt";

        public PelriraXml()
        {
            _Controls = null;
        }

        public PelriraXml(Form form)
        {
            _Controls = GetAllControls(form);
        }

        internal void SaveSetting()
        {
            XmlTextWriter xtw = null;
            try
            {
                // Each save rewrites the whole file, and the writer's XML declaration names
                // Encoding.Default, which the readers below pick up.
                xtw = new XmlTextWriter(FNAME_SETTING_XML, Encoding.Default);
                xtw.Formatting = Formatting.Indented;
                xtw.WriteStartDocument();
                xtw.WriteStartElement("setting");

                // Replace drops every occurrence of the prefix, e.g. txtMaxWidth becomes MaxWidth,
                // and a name without the prefix is written as is. A PelriraTextBox is a TextBox,
                // so each box is written once; check boxes are written as True or False.
                foreach (Control control in _Controls)
                {
                    if (control is TextBox || control is PelriraTextBox)
                    {
                        TextBox txt = ((TextBox)control);
                        xtw.WriteElementString(txt.Name.Replace("txt", ""), txt.Text);
                    }
                    if (control is CheckBox)
                    {
                        CheckBox chk = ((CheckBox)control);
                        xtw.WriteElementString(chk.Name.Replace("chk", ""), chk.Checked.ToString());
                    }
                    if (control is ComboBox)
                    {
                        ComboBox cbo = ((ComboBox)control);
                        xtw.WriteElementString(cbo.Name.Replace("cbo", ""), cbo.Text);
                    }
                }
                xtw.WriteEndElement();
                xtw.WriteEndDocument();
                // On an exception the catch below closes the writer.
                xtw.Close();
            }
            catch (Exception ex)
            {
                if (xtw != null)
                    xtw.Close();
                MessageBox.Show("Save XML: " + ex.Message);
            }
        }

        internal void LoadSetting()
        {
            if (!File.Exists(FNAME_SETTING_XML))
                return;

            using XmlTextReader xtr = new XmlTextReader(FNAME_SETTING_XML);
            // No external DTD or entity is fetched while reading.
            xtr.XmlResolver = null;
            // For each element, the first control in form order that matches takes the text and
            // the scan stops. Text boxes need the exact name with "txt" in front, while check
            // boxes and combo boxes match when their name merely contains the element name, e.g.
            // element Max matches chkMaxSize.
            while (xtr.Read())
            {
                if (xtr.NodeType == XmlNodeType.Element)
                {
                    foreach (Control control in _Controls)
                    {
                        if (control is TextBox || control is PelriraTextBox)
                        {
                            TextBox txt = ((TextBox)control);
                            if (txt.Name == "txt" + xtr.LocalName)
                            {
                                txt.Text = xtr.ReadString();
                                break;
                            }
                        }
                        if (control is CheckBox)
                        {
                            CheckBox chk = ((CheckBox)control);
                            if (chk.Name.IndexOf(xtr.LocalName) >= 0)
                            {
                                // Text other than True or False makes Convert.ToBoolean throw, and
                                // nothing here catches it.
                                chk.Checked = Convert.ToBoolean(xtr.ReadString());
                                break;
                            }
                        }
                        if (control is ComboBox)
                        {
                            ComboBox cbo = ((ComboBox)control);
                            if (cbo.Name.IndexOf(xtr.LocalName) >= 0)
                            {
                                cbo.Text = xtr.ReadString();
                                break;
                            }
                        }
                    }
                }
            }
            xtr.Close();
        }

        internal void SaveQ(string sShop, string l, string q)
        {
            try
            {
                // The file is rewritten on each call, so it keeps only the last shop saved.
                XmlTextWriter xtw = new XmlTextWriter(FNAME_SHOPS_XML, Encoding.Default);
                xtw.Formatting = Formatting.Indented;
                xtw.WriteStartDocument();
                xtw.WriteStartElement("shops");

                xtw.WriteElementString("shop", sShop);
                xtw.WriteElementString("l", l);
                xtw.WriteElementString("q", q);

                xtw.WriteEndElement();
                xtw.WriteEndDocument();
                xtw.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Save XML: " + ex.Message);
            }
        }

        /// <summary>
        /// l and q are ref values the caller sets beforehand; they stay unchanged when the file or
        /// the shop is missing. Once a shop element matches, the l and q after it are taken.
        /// </summary>
        internal void LoadQ(string sShop, ref string l, ref string q)
        {
            if (!File.Exists(FNAME_SHOPS_XML))
                return;

            using XmlTextReader xtr = new XmlTextReader(FNAME_SHOPS_XML);
            xtr.XmlResolver = null;
            bool shopFound = false;
            while (xtr.Read())
            {
                if (xtr.NodeType == XmlNodeType.Element)
                {
                    if (xtr.LocalName == "shop")
                    {
                        if (xtr.ReadString() == sShop)
                            shopFound = true;
                    }
                    else if (shopFound && xtr.LocalName == "l")
                    {
                        l = xtr.ReadString();
                    }
                    else if (shopFound && xtr.LocalName == "q")
                    {
                        q = xtr.ReadString();
                        // The read stops at q; the using closes the reader on every way out,
                        // also when the shop or its q is not in the file.
                        xtr.Close();
                        return;
                    }
                }
            }
        }

        internal void LoadUseSetting()
        {
            // Both sides are lowercased, so case doesn't matter and the elements SaveSetting
            // writes for e.g. txtMaxWidth or txtQuality are found.
            string[] words = { "MaxWidth", "MaxHeight", "Quality" };
            for (int i = 0; i < words.Length; i++)
                words[i] = words[i].ToLower();

            if (!File.Exists(FNAME_SETTING_XML))
                return;

            using XmlTextReader xtr = new XmlTextReader(FNAME_SETTING_XML);
            xtr.XmlResolver = null;
            while (xtr.Read())
            {
                if (xtr.NodeType == XmlNodeType.Element)
                {
                    string elementName = xtr.LocalName.ToLower();
                    if (words[0] == elementName)
                    {
                        try
                        {
                            // Int32.Parse rejects group separators, so text such as 1,200 leaves
                            // the field unchanged.
                            MaxWidth = Int32.Parse(xtr.ReadString());
                        }
                        catch
                        {
                        }
                    }
                    else if (words[1] == elementName)
                    {
                        try
                        {
                            MaxHeight = Int32.Parse(xtr.ReadString());
                        }
                        catch
                        {
                        }
                    }
                    else if (words[2] == elementName)
                    {
                        try
                        {
                            Quality = Int32.Parse(xtr.ReadString());
                        }
                        catch
                        {
                        }
                    }
                }
            }
            xtr.Close();
        }

        internal void SavePicno(string dir, DataGridView dgv)
        {
            string iniPath = dir + "\\Temp\\picindex.ini";

            // Deleting first keeps sections from an earlier, longer selection out of the new file;
            // a missing file is no error for File.Delete.
            File.Delete(iniPath);

            try
            {
                // Selected rows fill consecutive sections, e.g. with rows 0 and 2 selected, row 0
                // goes to pics0 and row 2 to pics1.
                int section = 0;
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    // A null cell value throws here; the catch shows a message, and sections
                    // already written stay in the file.
                    if (dgv["sel", i].Value.ToString() == "sel")
                    {
                        WritePrivateProfileString("pics" + section.ToString(), "no", dgv["no", i].Value.ToString(), iniPath);
                        WritePrivateProfileString("pics" + section.ToString(), "img", dgv["ImageFileName", i].Value.ToString(), iniPath);
                        section++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Save INI: " + ex.Message);
            }
        }
        #region Private Methods
        /// <summary>
        /// 指定したコントロールを再帰的に検索して、コントロール一覧を返す
        /// </summary>
        /// <param name="top">コントロール</param>
        /// <returns>指定したコントロール以下のすべてのコントロール</returns>
        private Control[] GetAllControls(Control top)
        {
            // Depth-first, with each control before its children; LoadSetting relies on this order
            // for its first match.
            ArrayList allControls = new ArrayList();
            foreach (Control control in top.Controls)
            {
                //コントロールを配列に追加する
                allControls.Add(control);

                //コントロール内のコントロールも追加する
                allControls.AddRange(GetAllControls(control));
            }
            return (Control[])allControls.ToArray(typeof(Control));
        }
        #endregion
    }
}
