/*
 * Converts text to and from Base64 through one character encoding chosen by name, so Decode
 * reverses Encode only with the same encoding.
 */
using System;
using System.Text;

namespace KaimonoToExcel
{
    public class MyBase64str
    {
        private Encoding EncordObj;

        public MyBase64str(string encStr)
        {
            this.EncordObj = Encoding.GetEncoding(encStr);
        }

        public string Encode(string str)
        {
            return Convert.ToBase64String(this.EncordObj.GetBytes(str));
        }

        public string Decode(string str)
        {
            return this.EncordObj.GetString(Convert.FromBase64String(str));
        }
    }
}
