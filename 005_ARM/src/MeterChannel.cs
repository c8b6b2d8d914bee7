/*
 * Builds the list of measurement channels for a meter, either from channel rows returned by a
 * query or from a bit mask of enabled channels. The two outer LoadChannels overloads choose the
 * source and catch any failure, falling back to channels 1 through 4; the reader overload turns
 * rows into objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace ARM
{
    public class MeterChannel
    {
        /// <summary>
        /// Channel number; the mask path and the fallback set only this field.
        /// </summary>
        public int dr;
        public int id;
        public string name;
        public int integration;
        public int unit;
        public int useKoef;

        /// <summary>
        /// Chooses the source from MainVar.UseNewChannels and queries with the given id.
        /// </summary>
        public static List<MeterChannel> LoadChannels(DM dm, int idFider)
        {
            List<MeterChannel> list;
            try
            {
                if (MainVar.UseNewChannels)
                {
                    IDataReader reader = dm.Select(string.Format("select * from {0}channels_get({1})", MainVar.FuncPrefix, idFider), false);
                    list = MeterChannel.LoadChannels(reader);
                    reader.Close();
                }
                else
                {
                    list = new List<MeterChannel>();
                    int drMeter = dm.GetNumberNE("select drMeter from t_schet where idschet={0}fgetidschet({1}, null)", MainVar.FuncPrefix, idFider);
                    // Bit values 1, 2, 4 and 8 enable channels 1 to 4; for example drMeter 5 gives
                    // channels 1 and 3, and 0 gives an empty list.
                    if ((drMeter & 1) > 0) list.Add(new MeterChannel { dr = 1 });
                    if ((drMeter & 2) > 0) list.Add(new MeterChannel { dr = 2 });
                    if ((drMeter & 4) > 0) list.Add(new MeterChannel { dr = 3 });
                    if ((drMeter & 8) > 0) list.Add(new MeterChannel { dr = 4 });
                }
            }
            catch 
            { 
                // Any exception, from the query or from parsing, yields all four channels instead
                // of an error.
                list = new List<MeterChannel>();
                for (int i=1; i<=4; i++) list.Add(new MeterChannel { dr = i });
            }
            return list;
        }
        /// <summary>
        /// Same selection as above, but the caller supplies the reader and the mask, and the reader
        /// is not closed here.
        /// </summary>
        public static List<MeterChannel> LoadChannels(bool useChannels, IDataReader reader, int drMeter)
        {
            List<MeterChannel> list;
            try
            {
                if (useChannels)
                {
                    list = MeterChannel.LoadChannels(reader);
                }
                else
                {
                    list = new List<MeterChannel>();
                    if ((drMeter & 1) > 0) list.Add(new MeterChannel { dr = 1 });
                    if ((drMeter & 2) > 0) list.Add(new MeterChannel { dr = 2 });
                    if ((drMeter & 4) > 0) list.Add(new MeterChannel { dr = 3 });
                    if ((drMeter & 8) > 0) list.Add(new MeterChannel { dr = 4 });
                }
            }
            catch
            {
                list = new List<MeterChannel>();
                for (int i = 1; i <= 4; i++) list.Add(new MeterChannel { dr = i });
            }
            return list;
        }
        public static List<MeterChannel> LoadChannels(IDataReader reader)
        {
            List<MeterChannel> list = new List<MeterChannel>();
            while (reader.Read())
            {
                // Rows with dr zero or below are skipped; every numeric field goes through
                // int.Parse, so a null or non-numeric value throws and ends the whole load.
                if (int.Parse(reader["dr"].ToString()) > 0)
                {
                    MeterChannel channel = new MeterChannel
                    {
                        dr = int.Parse(reader["dr"].ToString()),
                        id = int.Parse(reader["paramref"].ToString()),
                        name = reader["cname"].ToString(),
                        integration = int.Parse(reader["integration"].ToString()),
                        unit = int.Parse(reader["unit"].ToString()),
                        useKoef = int.Parse(reader["usekoef"].ToString())
                    };
                    list.Add(channel);
                }
            }
            return list;
        }
    }
}
