/*
 * Keeps a process-wide registry of background jobs keyed by transaction id, each with a state
 * string, info, data and start time. AddTask creates an entry in the Added state. SetTaskState
 * moves the entry on and replaces its info and data. Callers poll it with GetTaskState or GetTask.
 * Every access locks the same list, and ClearOldTasks purges finished entries past a given age.
 */
using System;
using System.Collections.Generic;
namespace ARM
{
    public static class AsyncDataList
    {
        public const string cAdded = "Added";
        public const string cProcess = "Process";
        public const string cDone = "Done";
        public const string cCanceled = "Canceled";
        public const string cError = "Error";
        private static List<AsyncData> dataList = new List<AsyncData>();

        public static bool AddTask(string trId)
        {
            lock (dataList)
            {
                // A duplicate id is rejected with false, so each transaction id has at most one
                // entry.
                if (dataList.FindIndex(x => x.TransactionId == trId) >= 0) return false;
                AsyncData d = new AsyncData() {TransactionId = trId, State = cAdded, Data = null, Info = null, StartDt = DateTime.Now};
                dataList.Add(d);
                return true;
            }
        }

        public static string GetTaskState(object trId)
        {
            if (trId == null) return null;
            lock (dataList)
            {
                int index = dataList.FindIndex(x => x.TransactionId == trId.ToString());
                // A missing id returns the text "Not found"; null is returned only for a null id.
                if (index < 0) return "Not found";
                return dataList[index].State;
            }
        }

        public static AsyncData GetTask(object trId)
        {
            if (trId == null) return null;
            lock (dataList)
            {
                int index = dataList.FindIndex(x => x.TransactionId == trId.ToString());
                if (index < 0) return null;
                // Returns the stored object itself, so later SetTaskState calls show through it.
                return dataList[index];
            }
        }

        public static bool SetTaskState(string trId, string state, string info = null, string data = null)
        {
            lock (dataList)
            {
                int index = dataList.FindIndex(x => x.TransactionId == trId);
                if (index < 0) return false;
                // All three fields are overwritten together, so omitting info or data clears them
                // to null.
                dataList[index].State = state;
                dataList[index].Info = info;
                dataList[index].Data = data;
                return true;
            }
        }

        public static bool DeleteTask(string trId)
        {
            lock (dataList)
            {
                int index = dataList.FindIndex(x => x.TransactionId == trId);
                if (index < 0) return false;
                dataList.RemoveAt(index);
                return true;
            }
        }

        public static void ClearOldTasks(int deepInMinutes)
        {
            lock (dataList)
            {
                DateTime dt = DateTime.Now;
                // Entries still in Added or Process are kept at any age. For example, with
                // deepInMinutes 60, a Done task started 61 minutes ago is removed, while a Process
                // task started a day ago stays.
                dataList.RemoveAll(x => x.State != cAdded && x.State != cProcess && (dt - x.StartDt).TotalMinutes > deepInMinutes);
            }
        }
    }

    public class AsyncData
    {
        public string TransactionId;
        public string State;
        public string Info;
        public string Data;
        public DateTime StartDt;
    }
}
