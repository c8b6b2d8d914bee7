/*
 * Runs TelegramBotApi.Program on a free local port with chat 42 as its only known chat, then
 * points Config at it and sends through TelegramClass.SendMessagebyBot. The test checks the reply
 * for a known chat, an unknown chat and a token without a colon.
 */
using System.Threading;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// TelegramClass against the Bot API stand-in on this machine, which knows chat 42.
    /// </summary>
    public class TelegramTests
    {
        /// <summary>
        /// A free port is chosen once per class, so the server and every Send agree on it.
        /// </summary>
        static readonly string Port = ApiServerFixture.FreePort().ToString();

        static TelegramTests()
        {
            // A background thread does not keep the test process alive after the run. The
            // arguments are the port and the known chat id.
            new Thread(() => TelegramBotApi.Program.Main(new[] { Port, "42" })) { IsBackground = true }.Start();
            // Gives the server time to start listening before the first request.
            Thread.Sleep(1000);
        }

        static string Send(string token, long chat)
        {
            // Config.Instance is shared state, so every call sets both the token and the API
            // address before sending.
            Config.Instance.TG_BOT_ID = token;
            Config.Instance.TG_API_URL = "http://127.0.0.1:" + Port;
            // The text holds a literal backslash sequence, not a line break. Result blocks until
            // the send finishes.
            return TelegramClass.SendMessagebyBot(chat, "a\\r\\nb").Result;
        }

        [Fact]
        public void SendsToAKnownChatAndReportsTheApiErrorOrABadToken()
        {
            Assert.Equal("OK", Send("123:abc", 42));
            string error = Send("123:abc", 7);
            Assert.StartsWith("Telegram Error Code: 400", error);
            Assert.Contains("Bad Request: chat not found", error);
            Assert.Equal("BAD BOT_ID", Send("no-colon", 42));
        }
    }
}
