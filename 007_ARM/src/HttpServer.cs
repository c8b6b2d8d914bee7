/*
 * Runs a threaded HTTP server on HttpListener. One listener thread issues asynchronous accepts,
 * and the completion callback queues each accepted context. A fixed set of worker threads dequeues
 * contexts and raises ProcessRequest. A locked shared queue and two ManualResetEvents coordinate
 * them: ready signals pending work and stop ends every loop. Start is meant to run once per
 * instance, because the listener thread can only be started once and Stop joins the threads Start
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using ARM.RestHandlers;
namespace ARM {
    class HttpServer : IDisposable {
        private readonly HttpListener listener;
        private readonly Thread listenerThread;
        private readonly Thread[] workers;
        private readonly ManualResetEvent stop;
        private readonly ManualResetEvent ready;
        private readonly Queue<HttpListenerContext> queue;
        public bool IsRunning => listener.IsListening;

        private readonly bool useHttps;
        public event Action<HttpListenerContext> ProcessRequest;
        public HttpServer(int maxThreads, bool useHttps, int idleTimeoutMin) {
            this.useHttps = useHttps;
            workers = new Thread[maxThreads];
            queue = new Queue<HttpListenerContext>();
            stop = new ManualResetEvent(false);
            ready = new ManualResetEvent(false);
            listener = new HttpListener {IgnoreWriteExceptions = true};
            listenerThread = new Thread(HandleRequests);
        }
        public void Start(int port) {
            string comP = "http{0}://*:{1}/";
            if (useHttps) {
                listener.Prefixes.Add(string.Format(comP,"s",port));
            } else {
                listener.Prefixes.Add(string.Format(comP, string.Empty, port));
            }
            listener.Start();
            listenerThread.Start();
            for (int i = 0; i < workers.Length; i++) {
                workers[i] = new Thread(Worker);
                workers[i].Start();
            }
        }

        public void Dispose() {
            Stop();
        }

        public void Stop() {
            stop.Set();
            listenerThread.Join();
            foreach (Thread worker in workers)
                worker.Join();
            listener.Stop();
        }


        void HandleRequests() {
            while (listener.IsListening) {
                var context = listener.BeginGetContext(ContextReady, null);

                // Waits for stop (index 0, exit) or for the pending accept to complete, then loops
                // to issue the next accept.
                if (0 == WaitHandle.WaitAny(new[] { stop, context.AsyncWaitHandle }))
                    return;
            }
        }


        void ContextReady(IAsyncResult ar) {
            try {
                lock (queue) {
                    // Checked under the queue lock, so no context is queued once stop is
                    // signalled.
                    if (stop.WaitOne(0)) return;

                    queue.Enqueue(listener.EndGetContext(ar));
                    ready.Set();
                }
            }
            catch (Exception e) {
                RestHelper.Log(e);
                   //static. не пишем в историю
            }
        }

        void Worker() {
            WaitHandle[] wait = new WaitHandle[] { ready, stop };
            // WaitAny reports the lowest signalled index, so ready wins over stop and workers
            // drain queued contexts before exiting. Ready is reset only when a worker finds the
            // queue empty.
            while (0 == WaitHandle.WaitAny(wait)) {
                HttpListenerContext context;
                lock (queue) {
                    if (queue.Count > 0) {
                        context = queue.Dequeue();
                    } else {
                        ready.Reset();
                        continue;
                    }
                }
                try {
                    // Handler exceptions are logged so that one failed request does not end the
                    // worker thread.
                    ProcessRequest(context);
                }
                catch (Exception e) {
                    RestHelper.Log(e);
                }
            }
        }
    }
}
