using System.Windows.Forms;
using ARM.Properties;

namespace ARM
{
    /// <summary>
    /// Статический класс для вывода сообщений
    /// </summary>
    public static class Msg
    {
        /// <summary>
        /// Вывод сообщения с заголовком по умлочанию
        /// </summary>
        /// <param name="owner">Родительский компонент</param>
        /// <param name="message">Сообщение</param>
        /// <returns></returns>
        public static DialogResult ShowMessage(Control owner, string message)
        {

            // Uses the default title and the information icon.
            return ShowMessage(owner, message, CommonResource.cMessage, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Вывод сообщения
        /// </summary>
        /// <param name="owner">Родительский компонент</param>
        /// <param name="message">Сообщение</param>
        /// <param name="title">Заголовок</param>
        /// <returns></returns>
        public static DialogResult ShowMessage(Control owner, string message, string title)
        {
            return ShowMessage(owner, message, title, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Вывод сообщения
        /// </summary>
        /// <param name="owner">Родительский компонент</param>
        /// <param name="message">Текст сообщения</param>
        /// <param name="title">Заголовок окна</param>
        /// <param name="icon">Имаджик</param>
        /// <returns></returns>
        public static DialogResult ShowMessage(Control owner, string message, string title, MessageBoxIcon icon)
        {
            MsgBox msgBox = new MsgBox(message, title, icon);
            // Only one button is shown, so the result is whatever that button returns or the close
            // result.
            msgBox.SetButtons(new string[] { CommonResource.btApply2 });
            // With no owner the dialog is made top-most so it cannot end up behind other windows.
            if (owner == null) msgBox.TopMost = true;
            return msgBox.ShowDialog(owner);
        }
        /// <summary>
        /// Вывод запроса пользователю
        /// </summary>
        /// <param name="owner">Родительский компонент</param>
        /// <param name="message">Сообщение</param>
        /// <param name="title">Заголовок</param>
        /// <returns>Ответ пользователя</returns>
        public static bool ShowQuestion(Control owner, string message, string title)
        {
            MsgBox msgBox = new MsgBox(message, title, MessageBoxIcon.Question);
            msgBox.SetButtons(new string[] { CommonResource.cYes, CommonResource.cNo },
                new DialogResult[] { DialogResult.Yes, DialogResult.No }, 2);
            if (owner == null) msgBox.TopMost = true;
            DialogResult dr = msgBox.ShowDialog(owner);
            // Anything but Yes, including closing the window, counts as a refusal.
            return dr == DialogResult.Yes;
        }

        /// <summary>
        /// Вывод ошибки
        /// </summary>
        /// <param name="owner">Родительский компонент</param>
        /// <param name="message">Сообщение</param>
        /// <returns>Код выбранной кнопки</returns>
        public static DialogResult ShowError(Control owner, string message)
        {
            return ShowError(owner, message, CommonResource.cError);
        }
        /// <summary>
        /// Вывод ошибки
        /// </summary>
        /// <param name="owner">Родительский компонент</param>
        /// <param name="message">Сообщение</param>
        /// <param name="title">Заголовок</param>
        /// <returns>Код выбранной кнопки</returns>
        public static DialogResult ShowError(Control owner, string message, string title)
        {
            MsgBox msgBox = new MsgBox(message, title, MessageBoxIcon.Hand);
            // An error without an owner is also centred on the screen, because there is no parent
            // to centre on.
            if (owner == null)
            {
                msgBox.TopMost = true;
                msgBox.StartPosition = FormStartPosition.CenterScreen;
            }
            msgBox.SetButtons(new string[] { CommonResource.btApply2 });
            return msgBox.ShowDialog(owner);
        }

        /// <summary>
        /// Вывести сообщение
        /// </summary>
        /// <param name="owner">Объект инициатор</param>
        /// <param name="message">Текст сообщения</param>
        /// <param name="title">Заголовок сообщения</param>
        /// <param name="icon">Изображение</param>
        public static void Show(Control owner, string message, string title, MessageBoxIcon icon)
        {
            // Modeless: returns at once and gives no result to the caller.
            MsgBox msgBox = new MsgBox(message, title, icon);
            msgBox.SetButtons(new string[] { CommonResource.btApply2 });
            if (owner == null) msgBox.TopMost = true;
            // Always centred on the screen, whether or not an owner is given.
            msgBox.StartPosition = FormStartPosition.CenterScreen;
            msgBox.Show(owner);
        }
        /// <summary>
        /// Показать сообщение об отсутствии реализации
        /// </summary>
        public static void noRelized()
        {
            // No owner is passed, so the dialog is top-most.
            ShowMessage(null, "Not realized", CommonResource.cInformation, MessageBoxIcon.Asterisk);
        }
    }

}
