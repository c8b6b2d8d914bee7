/*
 * Wraps HttpServer as the application's REST endpoint. Start reads the thread count, HTTPS flag,
 * timeout and port from Config. Each incoming request is then handed to RequestProcessing.Handle
 * with the shared DM and this server's logger, and SendReply writes the returned bytes back. Stop
 * pauses, clears the login dictionary and stops the listener. Restart chains Stop and Start
 * silently and logs a single restart entry.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using ARM.Properties;
using ARM.RestHandlers;
namespace ARM
{
    public class ApiServer
    {
        private readonly TimeSpan _waitStopInterval = new TimeSpan(0, 0, 0, 2);
        private readonly ecLogger _logger;
        private HttpServer _server;
        public DM LocalDm { get; protected set; }

        public bool IsRunning => _server?.IsRunning ?? false;
        public ecLogger Logger => _logger;

        public ApiServer(DM dm, ecLogger l)
        {
            LocalDm = dm;
            // Builds a separate logger from the given one's directory, level and window pointer,
            // with AddPort turned off.
            _logger = new ecLogger(l.LogDir, l.MaxType, l.WinPtr, null) {AddPort = false};
        }

        private void ServerOnProcessRequest(HttpListenerContext context)
        {
            context.Response.KeepAlive = true;
            byte[] result = RequestProcessing.Handle(context, LocalDm, Logger);
            SendReply(context, result);
        }

        public static void SendReply(HttpListenerContext context, byte[] bytes)
        {
            using (Stream output = context.Response.OutputStream)
            {
                using (Stream input = new MemoryStream(bytes))
                {
                    int cnt;
                    byte[] data = new byte[4096];
                    try
                    {
                        // The content length is set before any body bytes are written. Write
                        // errors, such as a client that has gone away, are logged and not
                        // rethrown.
                        context.Response.ContentLength64 = bytes.Length;
                        while ((cnt = input.Read(data, 0, data.Length)) > 0)
                            output.Write(data, 0, cnt);
                    }
                    catch (Exception e)
                    {
                        RestHelper.Log(e);
                    }
                }
            }
        }

        public void Start(bool isSilence = false)
        {
            if (IsRunning) return;

            if (!isSilence)
            {
                ApiLog.ToLog(null, MainVar.DbLogMessageType.APIStart, CommonResource.cStart);
                // The static RestHelper logger is switched to this one only on a non-silent start,
                // so Restart leaves the earlier setting in place.
                RestHelper.Logger = _logger;
            }
            _server = new HttpServer(Config.Instance.MaxThreads, Config.Instance.UseHttps,Config.Instance.RequestTimeoutMin);
            _server.ProcessRequest += ServerOnProcessRequest;
            _server.Start(Config.Instance.PortAPI);
        }

        public void Stop(bool isSilence = false)
        {
            if (!IsRunning) return;
            if (!isSilence)
                ApiLog.ToLog(null, MainVar.DbLogMessageType.APIStop, CommonResource.logStop);
            // Waits the two seconds from _waitStopInterval before sessions are cleared and the
            // listener stops.
            Thread.Sleep(_waitStopInterval);
            RequestLogin.SUserInfoDict.Clear();//широкий импакт
            _server.Stop();
        }

        public void Restart()
        {
            Stop(true);
            Start(true);
            ApiLog.ToLog(null, MainVar.DbLogMessageType.APIRestart, CommonResource.cRestart);
        }
    }
}
