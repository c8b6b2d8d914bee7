using System;
using System.Data;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Устройство сбора (t_device): адрес ASDU, протокол, глубина опроса и расхождение часов.
    /// Внутренние телесигналы устройства пишутся через addtodata по его ASDU.
    /// </summary>
    public class DbDevice
    {
        public enum Protocols { SK3, SK3_Statistic, Z5RNet, Granit }

        public DM Dm { get; set; }
        public int Id { get; set; }
        public int Asdu { get; set; }
        public string Denom { get; set; }
        public Protocols Protocol { get; set; }
        /// <summary> Глубина запроса архива </summary>
        public TimeSpan RequestDeep { get; set; } = TimeSpan.FromDays(3);
        /// <summary> Расхождение часов устройства с компьютером </summary>
        public TimeSpan TimeDiff { get; set; }
        /// <summary> Допустимое расхождение часов, больше - сообщается </summary>
        public TimeSpan SyncDiff { get; set; } = TimeSpan.FromSeconds(30);

        public DbDevice(DM dm)
        {
            Dm = dm;
        }

        /// <summary>
        /// Внутренний телесигнал устройства: значение val по адресу ioa сейчас
        /// </summary>
        public void SendInternalTS(int ioa, double val)
        {
            using (IDbConnection con = DM.getNewDbConnection(Dm.GetConnStr()))
            {
                con.Open();
                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "select " + MainVar.FuncPrefix + "addtodata(@asdu, @ioa, @dt, @val)";
                    object[] v = { Asdu, ioa, DateTime.Now, val };
                    string[] n = { "@asdu", "@ioa", "@dt", "@val" };
                    for (int i = 0; i < n.Length; i++)
                        MainVar.AddParameter(cmd, n[i], v[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
