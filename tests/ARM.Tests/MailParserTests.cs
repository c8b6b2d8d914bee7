/*
 * Runs the mail server's import and export jobs end to end against a local PostgreSQL database.
 * Each test creates task and transport rows through Task and writes a maket file in code page
 * 1251, or an Excel sheet, into its own temp folder. It then runs MailProgram.ReadFile, ReadFolder
 * or WriteMaket and checks the rows in d_gr30, d_gr, d_autoread and d_quality, or the text written
 * back. The constructor loads mail.sql and sets the MainVar and dbManager statics once per
 * process, then resets every row keyed 9601 to 9699. Tests therefore share one database and stay
 * apart only by those ids.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ARM;
using Common;
using Npgsql;
using OfficeOpenXml;
using Xunit;
using MailProgram = MailServer.Program;

namespace ARM.Tests
{
    /// <summary>
    /// The mail server's jobs on maket files made here, through its parsers into PostgreSQL
    /// (database ARM_DB_NAME, default arm, on 127.0.0.1). Feeders 9601.. and tasks 9601.. are the
    /// tests' own; each test clears their data first.
    /// </summary>
    public class MailParserTests
    {
        /// <summary>
        /// The database name and password can be set from the environment; host, port and user stay
        /// fixed in ConnStr.
        /// </summary>
        static readonly string DbName = Environment.GetEnvironmentVariable("ARM_DB_NAME") ?? "arm";
        static readonly string DbPwd = Environment.GetEnvironmentVariable("ARM_DB_PASSWORD") ?? "postgres";
        static readonly string ConnStr = $"Server=127.0.0.1;Port=5432;Database={DbName};User Id=postgres;Password={DbPwd};";
        /// <summary>
        /// Day is the one day every maket here describes; its yyMMdd form is the second header
        /// field of the makets below.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 1);
        /// <summary>
        /// Init guards ready, so only the first instance built in the process runs the schema
        /// script and sets the statics, even when instances are created in parallel.
        /// </summary>
        static readonly object Init = new object();
        static bool ready;
        /// <summary>
        /// Each instance gets its own folder, so files from one test never appear in another test's
        /// ReadFolder or Directory.GetFiles checks.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "mailtest_" + Guid.NewGuid().ToString("N"));

        public MailParserTests()
        {
            // The code under test runs with the invariant culture; the Datahub test swaps in a
            // comma culture for its own call only.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            lock (Init)
            {
                if (!ready)
                {
                    // The schema script lies four folders above the test output folder, under
                    // 005_ARM/db, so the path depends on the depth of the build output.
                    string sql = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "005_ARM", "db", "mail.sql");
                    Sql(File.ReadAllText(sql));
                    // These statics point the application's data layer at the same database the
                    // helpers use. MailProgram.dbManager is what Task and the parsers read tasks
                    // through, so it must be set before any task is built.
                    MainVar.cDB_TYPE = "PG";
                    MainVar.ConStr = ConnStr;
                    MainVar.localDM = new DM();
                    MainVar.localDM.Connect(null);
                    MailProgram.dbManager = new dbManager(MainVar.localDM);
                    ready = true;
                }
            }
            // Deletes everything in the test id range from the child tables before t_fiders and
            // t_schet, then seeds four feeders with one meter each. Only 9603 has an eiccode and
            // calcdatadr, which the Datahub test depends on; the RB and spreadsheet files name the
            // meters by these serials.
            Sql(@"delete from d_gr where idfiders between 9601 and 9699; delete from d_gr30 where idfiders between 9601 and 9699;
delete from d_autoread where idfiders between 9601 and 9699; delete from d_quality where idfiders between 9601 and 9699;
delete from d_jurnal where idfiders between 9601 and 9699; delete from t_fiders where idfiders between 9601 and 9699;
delete from t_schet where idschet between 9601 and 9699; delete from ms_tasks where idtask between 9601 and 9699;
delete from ms_transport where idtransport between 9601 and 9699; delete from ms_mailfiders where idtask between 9601 and 9699;
delete from sp_sob where idsob between 9601 and 9699; delete from ms_arcdata where idfiders between 9601 and 9699;
insert into t_fiders (idfiders, namefider, idtypefider, eiccode, calcdatadr) values
 (9601, 'f1', 1, null, null), (9602, 'f2', 1, null, null), (9603, 'hub', 10, '62Z9601', 1), (9604, 'md', 1, null, null);
insert into t_schet (idschet, idfiders, serial, idtypeschet, idgrcom, dt_start) values
 (9601, 9601, 96010001, 9601, 1, '2020-01-01'), (9602, 9602, 96020002, 9601, 1, '2020-01-01'),
 (9603, 9603, 96030003, 9601, 1, '2020-01-01'), (9604, 9604, 96040004, 9601, 1, '2020-01-01');");
            // Created after the cleanup so each test starts with an empty folder; exported files
            // and the error and done subfolders go under it.
            Directory.CreateDirectory(dir);
        }

        static void Sql(string sql, params object[] args)
        {
            using (var c = new NpgsqlConnection(ConnStr))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                {
                    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row; count(*) comes back as a long, which is why
        /// counts are compared with 48L.
        /// </summary>
        static object Scalar(string sql)
        {
            using (var c = new NpgsqlConnection(ConnStr))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>A task of the given maket on a transport of its own, with the given feeders (idfiders, dr, code).</summary>
        MailTaskRecord Task(int id, int maket, string direction, string extra, params object[] fiders)
        {
            // The transport shares the task's id and uses the test folder as its outbox, so
            // WriteMaket output lands beside the input files.
            Sql("insert into ms_transport (idtransport, transportname, direction, outbox) values (@p0, 't', @p1, @p2)", id, direction, dir);
            // objectid 1234 must match the third header field of the makets here. The filemask
            // names exported files <yyMMdd>_<task id>.txt, and the number mask with a decimal
            // comma matches what Hours and Sum produce.
            Sql("insert into ms_tasks (idtask, idmaket, idtransport, taskname, objectid, datemask, numbermask, decseparator, zerovalue, nullvalue, finalcr, finalcolon, filemask) " +
                "values (@p0, @p1, @p0, 't', '1234', 'yyMMdd', '0.000000', ',', '0', '', 1, 1, @p2)", id, maket, "<yyMMdd>_" + id + ".txt");
            // extra is SQL assignment text such as sendfulldataonly = 1, applied after the insert.
            if (extra != null) Sql("update ms_tasks set " + extra + " where idtask = @p0", id);
            // fiders is read in triples of feeder id, dr and code in maket, so its length must be
            // a multiple of three; passing none gives a task with no mapped feeders.
            for (int i = 0; i < fiders.Length; i += 3)
                Sql("insert into ms_mailfiders (idtask, subelement_id, dr, codeinmaket) values (@p0, @p1, @p2, @p3)", id, fiders[i], fiders[i + 1], fiders[i + 2]);
            // The task is read back through the same dbManager the server uses, resolved for Day.
            return MailProgram.dbManager.GetTaskById(id, Day);
        }

        string File1251(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            // Lines are joined with CRLF and the file ends with one, so lines L1 and L2 give L1
            // CRLF L2 CRLF; the 30817 test compares its export against exactly this shape.
            File.WriteAllText(path, String.Join("\r\n", lines) + "\r\n", Encoding.GetEncoding(1251));
            return path;
        }

        static string Hours(Func<int, double> val, int count = 24)
        {
            // Formats count hourly values with six decimals and a decimal comma, joined by colons;
            // for h => 1.5 + h this starts 1,500000:2,500000:3,500000.
            return String.Join(":", Enumerable.Range(0, count).Select(h => val(h).ToString("0.000000", CultureInfo.InvariantCulture).Replace('.', ',')));
        }

        static string Sum(Func<int, double> val, int count = 24)
        {
            // Sums the same values and formats the total the same way; for h => 1.5 + h over 24
            // hours that is 36 + 276 = 312,000000.
            return Enumerable.Range(0, count).Sum(val).ToString("0.000000", CultureInfo.InvariantCulture).Replace('.', ',');
        }

        [Fact]
        public void Maket30817_IsStoredAsHalfHoursAndWrittenBackEqual()
        {
            // Each hour has its own value, so a swapped feeder mapping or a shifted hour would
            // change the written text.
            Func<int, double> a = h => 1.5 + h, b = h => 10 - h * 0.25;
            string[] maket =
            {
                "((//30817:240301:1234:++",
                "(0011):" + Sum(a) + ":" + Hours(a) + ":",
                "(0021):" + Sum(b) + ":" + Hours(b) + ":",
                "",
                "==))"
            };
            // Import task of maket 1 mapping code 001 to feeder 9601 and code 002 to feeder 9602,
            // both under dr 1.
            MailTaskRecord import = Task(9601, 1, "I", null, 9601, 1, "001", 9602, 1, "002");
            Assert.True(MailProgram.ReadFile(import, File1251("in.817", maket)));
            // 24 hourly values become 48 half-hour rows.
            Assert.Equal(48L, Scalar("select count(*) from d_gr30 where idfiders = 9601 and dr = 1"));
            // Hour 1 carries 2.5, split evenly between 01:00 and 01:30, so each half-hour holds
            // 1.25.
            Assert.Equal(2.5 / 2, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9601 and dt = '2024-03-01 01:30'")));

            // An export task with the same mapping must reproduce the imported text exactly, the
            // empty line and CRLF endings included.
            MailTaskRecord export = Task(9602, 1, "O", null, 9601, 1, "001", 9602, 1, "002");
            string written = MailProgram.WriteMaket(export, Day, dir);
            Assert.Equal(String.Join("\r\n", maket) + "\r\n", File.ReadAllText(written, Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void Maket30900_IsStoredBySupplierCodeAndWrittenBackEqual()
        {
            // b's hours add up to their sum only with rounding
            Func<int, double> a = h => 2 + h * 0.5, b = h => 0.1;
            // Each row carries a 25th hour field of zero after its 24 hours.
            string h25 = "0,000000";
            string[] maket =
            {
                "((//30900:240301:1234:1:++",
                "(3.1):" + Sum(h => a(h) + b(h)) + ":" + Hours(h => a(h) + b(h)) + ":" + h25 + ":==",
                "(3.1.N):" + Sum(a) + ":" + Hours(a) + ":" + h25 + ":SUPA:==",
                "(3.1.N):" + Sum(b) + ":" + Hours(b) + ":" + h25 + ":SUPB:==",
                "",
                "==))"
            };
            // Maket 2 rows are matched by the supplier code in the row: SUPA to 9601 and SUPB to
            // 9602.
            MailTaskRecord import = Task(9601, 2, "I", null, 9601, 1, "SUPA", 9602, 1, "SUPB");
            Assert.True(MailProgram.ReadFile(import, File1251("in.900", maket)));
            // Hour 23 of b is 0.1, halved into 23:30 as 0.05.
            Assert.Equal(0.1 / 2, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9602 and dt = '2024-03-01 23:30'")));

            MailTaskRecord export = Task(9602, 2, "O", null, 9601, 1, "SUPA", 9602, 1, "SUPB");
            // Compared line by line, so the line endings are not part of this check.
            Assert.Equal(maket, File.ReadAllLines(MailProgram.WriteMaket(export, Day, dir), Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void MoldovaRB_ReadingsGiveTheDailyReadingAndTheProfile()
        {
            // The RB task has no feeder triples; the test expects meters to be found by the serial
            // in the first field, which t_schet links to feeders 9601 and 9602.
            MailTaskRecord task = Task(9601, 6, "I", null);
            // two meters, and a line that cannot be read between them
            Assert.True(MailProgram.ReadFile(task, File1251("RB2024-03-01-00-00.txt", "96010001|A|B|1|8|x|y|100.5", "96010001|A|B|31|0|x|y|5", "junk", "96020002|A|B|1|8|x|y|200")));
            // The second file is a quarter hour after the first; the expected profile is the
            // difference of the two readings.
            Assert.True(MailProgram.ReadFile(task, File1251("RB2024-03-01-00-15.txt", "96010001|A|B|1|8|x|y|102.75", "96020002|A|B|1|8|x|y|202")));
            // The first reading of the day, 100.5, is expected as the daily reading.
            Assert.Equal(100.5, Convert.ToDouble(Scalar("select zn1 from d_autoread where idfiders = 9601 and dr = 1 and dt = '2024-03-01'")));
            // 9601 at 00:00 is 102.75 − 100.5 = 2.25, and 9602 gives 202 − 200 = 2.0, even with
            // the junk line between them.
            Assert.Equal(2.25, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9601 and dr = 1 and dt = '2024-03-01'")));
            Assert.Equal(2.0, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9602 and dr = 1 and dt = '2024-03-01'")));
            // Only the 9601 line with 31 in its fourth field carries 5; it is expected in
            // d_quality under idparam 8.
            Assert.Equal(5.0, Convert.ToDouble(Scalar("select val from d_quality where idfiders = 9601 and idparam = 8")));
        }

        [Fact]
        public void DatahubSpreadsheet_TakesTheHoursOfAReceivingChannel()
        {
            // Hours go in rows 11 to 34 with text timestamps ending +02:00; each value column has
            // a channel code in row 2 and a label in row 9.
            string path = Path.Combine(dir, "hub.xlsx");
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("1");
                for (int h = 0; h < 24; h++)
                {
                    ws.Cells[11 + h, 1].Value = Day.AddHours(h).ToString("dd.MM.yyyy HH:mm") + "+02:00";
                    ws.Cells[11 + h, 2].Value = 4.0 + h;
                    ws.Cells[11 + h, 3].Value = 7.0;
                }
                // Both columns carry feeder 9603's eiccode, so only the row 9 label can tell which
                // column is read.
                ws.Cells[2, 2].Value = "62Z9601";
                ws.Cells[9, 2].Value = "Прийом";
                ws.Cells[2, 3].Value = "62Z9601";
                ws.Cells[9, 3].Value = "Віддача";
                p.SaveAs(new FileInfo(path));
            }
            // on a machine whose numbers are written with a decimal comma
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // The comma culture is set only around the read and restored in finally.
            Thread.CurrentThread.CurrentCulture = comma;
            try { Assert.True(MailProgram.ReadFile(Task(9601, 5, "I", null), path)); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            // 24 hours give 48 half-hour rows for 9603.
            Assert.Equal(48L, Scalar("select count(*) from d_gr30 where idfiders = 9603"));
            // Hour 5 of column 2 is 4 + 5 = 9, halved into 05:30 as 4.5, so column 2 is the one
            // read.
            Assert.Equal((4.0 + 5) / 2, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9603 and dr = 1 and dt = '2024-03-01 05:30'")));
        }

        [Fact]
        public void MoldovaSpreadsheet_StoresPowerReadingsAndQuality()
        {
            // Headers go in row 11 from column 3 on; values in column 3 + c belong to names[c].
            string[] names = { "AD+", "AD-", "RD+", "RD-", "AEC+", "AEC-", "REC+", "REC-", "Vph1", "Vph2", "Vph3", "Iph1", "Iph2", "Iph3" };
            string path = Path.Combine(dir, "md.xlsx");
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("1");
                // Rows 6 and 7 of column 3 hold the period start and end as text, and row 9 holds
                // the serial of feeder 9604's meter.
                ws.Cells[6, 3].Value = "3/1/2024 12:00:00 AM";
                ws.Cells[7, 3].Value = "3/1/2024 01:00:00 AM";
                ws.Cells[9, 3].Value = 96040004.0;
                for (int c = 0; c < 14; c++) ws.Cells[11, 3 + c].Value = names[c];
                for (int r = 0; r < 4; r++)
                {
                    int row = 13 + r + (r < 2 ? 0 : 2); // rows 15 and 16 are left for the off-grid rows
                    ws.Cells[row, 2].Value = Day.AddMinutes(15 * r).ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                    // AEC+ (c = 4) rises by 100 per quarter, Vph1 (c = 8) is 230, and every other
                    // column is 400.
                    for (int c = 0; c < 14; c++) ws.Cells[row, 3 + c].Value = c == 4 ? 1000.0 + 100 * r : c == 8 ? 230.0 : 400.0;
                }
                // two rows off the quarter-hour grid, both carried into 00:30
                for (int r = 0; r < 2; r++)
                {
                    // The off-grid rows fall at 00:20 and 00:25 with AD+ 10; their other columns
                    // stay empty.
                    ws.Cells[15 + r, 2].Value = Day.AddMinutes(20 + 5 * r).ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                    ws.Cells[15 + r, 3].Value = 10.0;
                }
                p.SaveAs(new FileInfo(path));
            }
            Assert.True(MailProgram.ReadFile(Task(9601, 7, "I", null), path));
            // AD+ 400 at 00:00 and at 00:15 give 200, which fits a quarter of each value being
            // added into the half-hour.
            Assert.Equal(200.0, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9604 and dr = 1 and dt = '2024-03-01 00:00'")));
            // In the same way, the 00:30 and 00:45 rows give 200, and the two off-grid 10s add 2.5
            // each, for 205.
            Assert.Equal(205.0, Convert.ToDouble(Scalar("select val from d_gr30 where idfiders = 9604 and dr = 1 and dt = '2024-03-01 00:30'")));
            // The last AEC+ value, 1000 + 100 × 3 = 1300 at 00:45, is expected as the reading at
            // 01:00.
            Assert.Equal(1300.0, Convert.ToDouble(Scalar("select val_pokaz from d_gr where idfiders = 9604 and dr = 1 and dt = '2024-03-01 01:00'")));
            // Vph1 230 at 00:15 is expected as 230000 under idparam 11.
            Assert.Equal(230000.0, Convert.ToDouble(Scalar("select val from d_quality where idfiders = 9604 and idparam = 11 and dt = '2024-03-01 00:15'")));
        }

        [Fact]
        public void Journal30700_WritesTheEventsOfTheDayByPhase()
        {
            // The three event types get codes 11, 16 and 12 for the test meters' type. The last
            // journal row belongs to the next day and must not appear in the output.
            Sql(@"insert into sp_sob (idsob, idtypeschet, gostcode) values (9601, 9601, 11), (9602, 9601, 16), (9603, 9601, 12);
insert into d_jurnal (idfiders, dt, idsob) values (9601, '2024-03-01 07:05:09', 9601), (9601, '2024-03-01 07:09:00', 9602),
 (9601, '2024-03-01 08:00:00', 9603), (9602, '2024-03-01 01:02:03', 9601), (9601, '2024-03-02 00:00:00', 9601);");
            // The feeder triples have empty codes; the expected lines use the meter serials.
            string written = MailProgram.WriteMaket(Task(9601, 3, "O", null, 9601, 1, "", 9602, 1, ""), Day, dir);
            // Events are grouped by meter serial plus one digit, and each time is written as
            // hhmmss plus one digit; for example, 07:05:09 with code 11 gives 0705091.
            Assert.Equal(new[] { "((//30700:240301:1234:++", "(960100011):0705091:0709000:", "(960100012):0800001:", "(960200021):0102031:", ":==" },
                File.ReadAllLines(written));
        }

        [Fact]
        public void MalformedMakets_AreReportedAndMovedToError()
        {
            MailTaskRecord task = Task(9601, 1, "I", null, 9601, 1, "001");
            Func<int, double> a = h => 1;
            // a has maket number 30818 instead of the task's 30817, and b has objectid 9999
            // instead of 1234; c matches both.
            File1251("a_wrongtype.817", "((//30818:240301:1234:++", "(0011):" + Sum(a) + ":" + Hours(a) + ":", "==))");
            File1251("b_otherobject.817", "((//30817:240301:9999:++", "(0011):" + Sum(a) + ":" + Hours(a) + ":", "==))");
            File1251("c_good.817", "((//30817:240301:1234:++", "(0011):" + Sum(a) + ":" + Hours(a) + ":", "==))");
            // ReadFolder reads every file in the folder and moves each into an error or done
            // subfolder.
            MailProgram.ReadFolder(dir, task);
            Assert.Equal(new[] { "a_wrongtype.817", "b_otherobject.817" }, Directory.GetFiles(Path.Combine(dir, "error")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new[] { "c_good.817" }, Directory.GetFiles(Path.Combine(dir, "done")).Select(Path.GetFileName));
            // Only the good file's 24 hours reach the database, as 48 half-hour rows.
            Assert.Equal(48L, Scalar("select count(*) from d_gr30 where idfiders = 9601"));
        }

        [Fact]
        public void IncompleteDay_IsNotWrittenForATaskThatSendsFullDataOnly()
        {
            // Stores one value for the day and rebuilds its half-hour table, leaving the day
            // incomplete.
            Sql("select addtodata(9601, '01.03.2024 00:00:00', 1, 1, 1, 1, 29, 0, 255, 102, 1); select fupdate_gr30(9601, '2024-03-01', '2024-03-02')");
            Assert.NotNull(MailProgram.WriteMaket(Task(9601, 1, "O", null, 9601, 1, "001"), Day, dir));
            // With sendfulldataonly set, the same incomplete day yields no file and null.
            Assert.Null(MailProgram.WriteMaket(Task(9602, 1, "O", "sendfulldataonly = 1", 9601, 1, "001"), Day, dir));
            // Directory.GetFiles does not look into subfolders, so one file in the folder shows
            // the second task wrote nothing.
            Assert.Single(Directory.GetFiles(dir));
        }
    }
}
