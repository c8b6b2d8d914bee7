// Stand-in for the Telegram Bot API server, which cannot be reached from here. It listens on
// http://127.0.0.1:<port>/, takes POST /bot<token>/sendMessage (JSON or form body), keeps every
// message it accepted in memory (printed on stdout and listed by GET /received), and answers as the
// API does: {"ok":true,"result":<Message>} for a known chat, {"ok":false,"error_code":400,...} else.
// Usage: TelegramBotApi.exe <port> <known chat id> [<known chat id> ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace TelegramBotApi
{
    public static class Program
    {
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        private static readonly List<Dictionary<string, object>> Received = new List<Dictionary<string, object>>();

        public static void Main(string[] args)
        {
            HashSet<long> chats = new HashSet<long>(args.Skip(1).Select(long.Parse));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("listening on " + args[0]);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                int status;
                string reply = Answer(ctx.Request, chats, out status);
                byte[] body = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private static string Answer(HttpListenerRequest request, HashSet<long> chats, out int status)
        {
            string path = request.Url.AbsolutePath;
            status = 200;
            if (path == "/received")
                return Json.Serialize(Received);
            // The bot token between /bot and /sendMessage is never checked, so any token works
            // here. The real API answers 401 Unauthorized for an unknown token.
            if (!path.StartsWith("/bot") || !path.EndsWith("/sendMessage"))
                return Error(404, "Not Found", out status);

            string text;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            Dictionary<string, object> fields = (request.ContentType ?? "").StartsWith("application/json")
                ? Json.Deserialize<Dictionary<string, object>>(text)
                : System.Web.HttpUtility.ParseQueryString(text).AllKeys.ToDictionary(k => k, k => (object)System.Web.HttpUtility.ParseQueryString(text)[k]);

            long chatId;
            // Only the presence of the text field is checked, so an empty text is accepted, which
            // the real API refuses. A missing or non-numeric chat_id also gets the empty-text
            // description here.
            if (!fields.ContainsKey("chat_id") || !long.TryParse(Convert.ToString(fields["chat_id"]), out chatId) || !fields.ContainsKey("text"))
                return Error(400, "Bad Request: message text is empty", out status);
            if (!chats.Contains(chatId))
                return Error(400, "Bad Request: chat not found", out status);

            Dictionary<string, object> message = new Dictionary<string, object>
            {
                { "message_id", Received.Count + 1 },
                { "date", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds },
                { "chat", new Dictionary<string, object> { { "id", chatId }, { "type", "private" } } },
                { "text", Convert.ToString(fields["text"]) }
            };
            Received.Add(message);
            Console.WriteLine("chat " + chatId + ": " + message["text"]);
            return Json.Serialize(new Dictionary<string, object> { { "ok", true }, { "result", message } });
        }

        private static string Error(int code, string description, out int status)
        {
            status = code;
            return Json.Serialize(new Dictionary<string, object> { { "ok", false }, { "error_code", code }, { "description", description } });
        }
    }
}
