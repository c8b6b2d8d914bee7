// Stand-in for the client of the concentrators' (DCU) REST API that MassOperationsF drives.
// No concentrator is reachable here, so the devices themselves are kept in memory: each DCU (by its
// base address) holds its meters (by logical name) with a relay state and a power limit. The
// devices are read once from the file named by CLIENTAPI_DEVICES, or ClientAPI.devices beside this
// assembly, one meter per line: "<https://ip:port> <meter LN> <connected|disconnected> [limit W]".
// A DCU that is not listed refuses the connection; a meter its DCU does not hold ends in error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace ClientAPI
{
    /// <summary>The owner of a job, told the progress of each DCU.</summary>
    public interface IApiTask
    {
        void SetProgress(int dcuId, int? idOnDcu, float percent);
    }

    public class cApiObj
    {
        public string ln;
        public string state;
        public string error;

        public string GetDataString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public void LoadFromString(string data)
        {
            if (!string.IsNullOrEmpty(data))
                JsonConvert.PopulateObject(data, this);
        }
    }

    public class cApiDisconnectControl : cApiObj
    {
        public string output_state;
        public string before_output_state;
    }

    public class cApiLimiter : cApiObj
    {
        public string output_state;
        public int? threshold_normal;
        public int? threshold_active;
    }

    public class ClientAPI
    {
        private class Meter { public string relay = "connected"; public int? limit; }
        private class Device
        {
            public readonly Dictionary<string, Meter> meters = new Dictionary<string, Meter>();
            public readonly Dictionary<int, List<cApiObj>> jobs = new Dictionary<int, List<cApiObj>>();
        }

        private static readonly object sync = new object();
        private static Dictionary<string, Device> devices;

        private readonly string url;
        private bool authorized;

        public int TotalWaitSec { get; set; }

        public ClientAPI(string url, bool useDump, int timeout, object logger)
        {
            this.url = url.TrimEnd('/');
            TotalWaitSec = timeout > 0 ? timeout : 60;
            lock (sync)
            {
                if (devices == null)
                    devices = Load();
            }
        }

        private static Dictionary<string, Device> Load()
        {
            var res = new Dictionary<string, Device>(StringComparer.OrdinalIgnoreCase);
            string fn = Environment.GetEnvironmentVariable("CLIENTAPI_DEVICES");
            if (string.IsNullOrEmpty(fn))
                fn = Path.Combine(Path.GetDirectoryName(typeof(ClientAPI).Assembly.Location), "ClientAPI.devices");
            if (!File.Exists(fn))
                return res;
            foreach (var line in File.ReadAllLines(fn))
            {
                var p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length < 2 || p[0].StartsWith("#"))
                    continue;
                if (!res.TryGetValue(p[0].TrimEnd('/'), out Device d))
                    res.Add(p[0].TrimEnd('/'), d = new Device());
                var m = new Meter();
                if (p.Length > 2) m.relay = p[2];
                if (p.Length > 3 && int.TryParse(p[3], out int lim)) m.limit = lim;
                d.meters[p[1]] = m;
            }
            return res;
        }

        /// <summary>Logs in with "user;password".</summary>
        public bool GetToken(string pass, out string err)
        {
            err = null;
            var up = (pass ?? "").Split(';');
            if (!devices.ContainsKey(url))
                err = $"No connection could be made to {url}";
            else if (up.Length != 2 || up[0].Length == 0 || up[1].Length == 0)
                err = "Unauthorized";
            authorized = err == null;
            return authorized;
        }

        public List<cApiDisconnectControl> GetRelayState<T>(List<string> meters, Action<T, int, int> onIdOnDcu, T task, int dcuId, int? idOnDcu)
        {
            return Run(meters, onIdOnDcu, task, dcuId, idOnDcu, (ln, m) => new cApiDisconnectControl { output_state = m.relay });
        }

        public List<cApiDisconnectControl> SetRelayState<T>(cApiDisconnectControl set, List<string> meters, Action<T, int, int> onIdOnDcu, T task, int dcuId, int? idOnDcu)
        {
            if (set?.output_state != "connected" && set?.output_state != "disconnected")
                throw new Exception("Relay state to set is not defined");
            return Run(meters, onIdOnDcu, task, dcuId, idOnDcu, (ln, m) =>
            {
                var r = new cApiDisconnectControl { before_output_state = m.relay };
                m.relay = set.output_state;
                r.output_state = m.relay;
                return r;
            });
        }

        public List<cApiLimiter> GetLimiter<T>(List<string> meters, Action<T, int, int> onIdOnDcu, T task, int dcuId, int? idOnDcu)
        {
            return Run(meters, onIdOnDcu, task, dcuId, idOnDcu, (ln, m) => new cApiLimiter { output_state = m.relay, threshold_normal = m.limit, threshold_active = m.limit });
        }

        public List<cApiLimiter> SetLimiter<T>(cApiLimiter set, List<string> meters, Action<T, int, int> onIdOnDcu, T task, int dcuId, int? idOnDcu)
        {
            if (set?.threshold_normal == null)
                throw new Exception("Threshold to set is not defined");
            return Run(meters, onIdOnDcu, task, dcuId, idOnDcu, (ln, m) =>
            {
                m.limit = set.threshold_normal;
                return new cApiLimiter { output_state = m.relay, threshold_normal = m.limit, threshold_active = m.limit };
            });
        }

        /// <summary>
        /// One job on the DCU: it gets an id (told through onIdOnDcu), then each meter is done in
        /// turn and the progress reported. A job id already known to the DCU returns that job's results.
        /// </summary>
        private List<R> Run<T, R>(List<string> meters, Action<T, int, int> onIdOnDcu, T task, int dcuId, int? idOnDcu, Func<string, Meter, R> op) where R : cApiObj, new()
        {
            if (!authorized)
                throw new Exception("Unauthorized: call GetToken first");
            var dev = devices[url];
            List<cApiObj> done;
            int jobId;
            lock (sync)
            {
                if (idOnDcu != null && dev.jobs.TryGetValue(idOnDcu.Value, out done) && done.Count == meters.Count && done.All(x => x is R))
                {
                    (task as IApiTask)?.SetProgress(dcuId, idOnDcu, 100f);
                    return done.Cast<R>().ToList();
                }
                jobId = dev.jobs.Count == 0 ? 1 : dev.jobs.Keys.Max() + 1;
                dev.jobs[jobId] = done = new List<cApiObj>();
            }
            onIdOnDcu?.Invoke(task, dcuId, jobId);
            var res = new List<R>();
            for (int i = 0; i < meters.Count; i++)
            {
                R r;
                lock (sync)
                {
                    if (dev.meters.TryGetValue(meters[i], out Meter m))
                    {
                        r = op(meters[i], m);
                        r.state = "completed";
                    }
                    else
                        r = new R { state = "error", error = "Meter is not found on DCU" };
                    r.ln = meters[i];
                    done.Add(r);
                }
                res.Add(r);
                (task as IApiTask)?.SetProgress(dcuId, jobId, 100f * (i + 1) / meters.Count);
            }
            return res;
        }
    }
}
