/*
 * Sends one text message through a Telegram bot configured by Config.Instance and returns a status
 * string: "OK", "BAD BOT_ID" when the client cannot be built, or the API error code and message.
 * Before sending, literal backslash-r-backslash-n sequences in the text become real line breaks.
 */
using System;
using System.Threading.Tasks;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
namespace ARM
{
    public class TelegramClass
    {

        static public async Task<string> SendMessagebyBot(long chatid, string mes, ecLogger logger=null)
        {
            string result = "";

            TelegramBotClient botClient = null;
            try
            {
                // An empty TG_API_URL is passed as null, so the library's default server is used.
                botClient = new TelegramBotClient(new TelegramBotClientOptions(Config.Instance.TG_BOT_ID, string.IsNullOrEmpty(Config.Instance.TG_API_URL) ? null : Config.Instance.TG_API_URL));
            }
            catch
            {
                result = "BAD BOT_ID";
            }


            if (botClient != null)
            {
                try
                {
                    Telegram.Bot.Types.Message rr = await botClient.SendMessage(chatid, mes.Replace("\\r\\n", "\r\n"));
                    result = "OK";
                }
                catch (Telegram.Bot.Exceptions.ApiRequestException apiException)
                {
                    result += "Telegram Error Code: " + apiException.ErrorCode.ToString() + "\n\r";
                    result += string.Format("Error Message: {0} \n\r", apiException.Message);

                }
            }
            // Runs only when a logger is given, and records the chat id, the text and the result.
            logger?.ToLog($"chatid: {chatid}, message: {mes} -> {result}", MsgType.MSG);
            return result;
        }


    }
}
