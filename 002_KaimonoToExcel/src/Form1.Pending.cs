// PLACEHOLDER: declarations the Amazon / NTT-Xストア work replaces; this file goes once it lands.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace KaimonoToExcel
{
    public partial class Form1
    {
        int ga;
        string ae() => throw new NotImplementedException();
        string aF() => throw new NotImplementedException();
        bool I(string s) => throw new NotImplementedException();
        bool i(string s) => throw new NotImplementedException();
        void Y() => throw new NotImplementedException();
        string af() => throw new NotImplementedException();
        Task af(string s) => throw new NotImplementedException();
        Task ah(string s) => throw new NotImplementedException();
        Task y() => throw new NotImplementedException();
        Task Z() => throw new NotImplementedException();
        string aG() => throw new NotImplementedException();
        void ag(string s) => throw new NotImplementedException();
        void RemoveDuplicateOrders(DataGridView d) => throw new NotImplementedException();
        bool R(string s) => throw new NotImplementedException();
        void r(string s) => throw new NotImplementedException();
        void S(string s) => throw new NotImplementedException();
        string @as() => throw new NotImplementedException();
        string aT() => throw new NotImplementedException();
        string at() => throw new NotImplementedException();
        string aI(string s) => throw new NotImplementedException();
        string NormalizePaymentMethod(string s) => throw new NotImplementedException();
        string b(string s, int n) => throw new NotImplementedException();
        void aE(string s) => throw new NotImplementedException();
        string NormalizeUrl(string s) => throw new NotImplementedException();
        string DecodeEntities(string s) => throw new NotImplementedException();
    }
}
