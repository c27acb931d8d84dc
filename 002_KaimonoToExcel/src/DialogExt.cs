/*
 * Shows a form modally after yielding to the caller first; a form disposed meanwhile isn't shown,
 * and OK is returned.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace KaimonoToExcel
{
    static class DialogExt
    {
        public static async Task<DialogResult> ShowDialogAsync(this Form @this)
        {
            await Task.Yield();

            if (@this.IsDisposed)
            {
                return DialogResult.OK;
            }

            return @this.ShowDialog();
        }
    }
}
