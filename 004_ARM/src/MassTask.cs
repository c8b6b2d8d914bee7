using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ARM
{
    /// <summary>State of a mass task and of its work on one DCU (t_MassTasks.state, t_MassDCU.state).</summary>
    public enum eTaskState
    {
        [Description("")] None = 0,
        [Description("Підтверджено")] Confirmed = 1,
        [Description("Виконується")] InProcess = 2,
        [Description("Виконано")] Done = 3,
        [Description("Виконано з помилками")] DoneWithError = 4,
    }

    /// <summary>Kind of a mass task (t_MassTasks.type): switch or read the relay, set or read the power limit.</summary>
    public enum eTaskType
    {
        [Description("")] None = 0,
        [Description("Керування реле")] SetRelay = 1,
        [Description("Стан реле")] GetRelay = 2,
        [Description("Читання ліміту")] GetThreshold = 3,
        [Description("Встановлення ліміту")] SetThreshold = 4,
    }

    /// <summary>A task over meters grouped by DCU, run by MassOperationsF's engine.</summary>
    public class cMassTask : ClientAPI.IApiTask
    {
        public int id;
        public eTaskType tp;
        public string name;
        public string data;
        public string eicList;
        public bool useDump;
        public ClientAPI.cApiObj viewObj;
        public DM dm;
        public List<cMassDCU> dcuList;
        public Action<cMassTask, int?, int?, float> updateProgressFunc;
        public int? autoCheckInterval;
        public bool done;
        public Thread thread;
        public DateTime startDate;
        public DateTime nextStart;
        public string error;
        public Dictionary<int, string> dcuError;
        public List<Task> dcuTaskList;
        public CancellationTokenSource cts;

        public void SetProgress(int dcuId, int? idOnDcu, float percent)
        {
            var d = dcuList?.FirstOrDefault(x => x.idDCU == dcuId);
            if (d != null)
                d.progress = (int)percent;
            updateProgressFunc?.Invoke(this, dcuId, idOnDcu, percent);
        }
    }

    /// <summary>One DCU of a task with the logical names of its meters.</summary>
    public class cMassDCU
    {
        public int idDCU;
        public int? idOnDCU;
        public int progress;
        public List<string> metersList;
    }

    public static class EnumExt
    {
        /// <summary>Each value of the enum with the text of its Description attribute (or its name).</summary>
        public static Dictionary<T, string> GetDescriptionsMap<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToDictionary(v => v, v =>
                (typeof(T).GetField(v.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute)?.Description ?? v.ToString());
        }
    }
}

namespace ecRemote
{
    /// <summary>Request kind of a remote task (remotetasks.devlist "#type").</summary>
    public enum RequestType { }
}
