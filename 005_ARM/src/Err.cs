/*
 * Shows an error in a modal ErrForm owned by MainVar.mainForm. Each shorter overload fills in what
 * it omits (an empty detail, showFullStack true, the CommonResource.cError text as title) and then
 * calls the five-argument overload.
 */
using System.Windows.Forms;

namespace ARM
{
    public static class Err
    {
        public static void ShowError(string title, string err, string detail, bool showFullStack, string btOKText = "")
        {
            // When MainVar.isService is set, the call returns at once, so it neither blocks nor
            // shows anything.
            if (MainVar.isService) return;
            
            ErrForm erF = new ErrForm(title, err, detail, showFullStack, btOKText);
            // Setting the owner ties the dialog to the main form, and ShowDialog blocks until the
            // dialog is closed.
            erF.Owner = MainVar.mainForm;            
            erF.ShowDialog();

        }
        public static void ShowError(string title, string err, string detail)
        {
            ShowError(title, err, detail, true);
        }
        public static void ShowError(string title, string err)
        {
            ShowError(title, err, string.Empty);
        }
        public static void ShowError(string title, string err, bool showFullStack)
        {
            ShowError(title, err, string.Empty, showFullStack);
        }
        public static void ShowError(string err)
        {
            ShowError(Properties.CommonResource.cError, err, string.Empty);
        }
    }
}
