using System;
using System.IO;
using ARM;
using Npgsql;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The core every program starts with: settings file, dialect SQL against PostgreSQL, the
    /// audit log, the version gate and the login check.
    /// </summary>
    public class CoreTests
    {
        static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) ?? def;
        static readonly string Host = Env("ARM_DB_HOST", "127.0.0.1"), Port = Env("ARM_DB_PORT", "5432"), Db = Env("ARM_DB_NAME", "arm"),
            User = Env("ARM_DB_USER", "postgres"), Pwd = Env("ARM_DB_PASSWORD", "postgres");

        static CoreTests()
        {
            MainVar.isService = true;
            MainVar.cDB_TYPE = "PG";
            MainVar.CurrentAppName = AppList.selteLix;
            MainVar.ConStr = string.Format(MainVar.GetConStr(), MainVar.GetProviderName(), User, Pwd, Host, Db, Port);
            MainVar.localDM = new DM();
        }

        static object Scalar(string sql, params object[] args)
        {
            using (var con = new NpgsqlConnection(MainVar.ConStr))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand(sql, con))
                {
                    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
                    return cmd.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void ConfigSavedAndReloaded_PasswordEncryptedInFileAndPlainInMemory()
        {
            string path = Path.Combine(Path.GetTempPath(), "core-test-" + Guid.NewGuid().ToString("N") + ".cfg");
            MainVar.cConfFileName = path;
            try
            {
                Config.Reload();
                Config.Instance.Password = "s3cret-pass";
                Config.Instance.DataBase = "testdb";
                Config.Instance.Save();
                Assert.Equal("s3cret-pass", Config.Instance.Password);
                string text = File.ReadAllText(path);
                Assert.DoesNotContain("s3cret-pass", text);
                Assert.Contains("<DataBase>testdb</DataBase>", text);

                Config.Reload();
                Assert.Equal("s3cret-pass", Config.Instance.Password);
                Assert.Equal("testdb", Config.Instance.DataBase);
                Assert.Equal("PG", MainVar.cDB_TYPE);
            }
            finally
            {
                MainVar.cConfFileName = null;
                File.Delete(path);
                Config.Reload();
            }
        }

        [Fact]
        public void DialectQueriesRunOnPostgres()
        {
            // SELECT count(*){OraDual} WHERE exists (...)
            Assert.True(MainVar.localDM.Exists("select 1 from t_sysparam where paramname = '{0}'", "DB_VERSION"));
            Assert.False(MainVar.localDM.Exists("select 1 from t_sysparam where paramname = '{0}'", "NO_SUCH_PARAM"));
            Assert.Equal(DateTime.Today, MainVar.localDM.GetDateTime("select " + MainVar.DateToDateFormat(DateTime.Today)));
            Assert.Equal(new DateTime(2024, 2, 13, 10, 5, 7), MainVar.localDM.GetDateTime("select " + MainVar.DateToDateTimeFormatNoZone(new DateTime(2024, 2, 13, 10, 5, 7))));
            Assert.Equal("a-b", MainVar.localDM.GetString("select 'a' {0} '-' {0} 'b'{1}", MainVar.DbPlus, MainVar.SuffixLimit(1)));
        }

        [Fact]
        public void ToDbLogWritesALogRow()
        {
            string msg = "core-test " + Guid.NewGuid();
            MainVar.ToDbLog(MainVar.DbLogMessageType.UserLogMessage, 42, msg);
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from d_log where mes = @p0 and val = 42 and idtypemes = @p1 and idapp = @p2",
                msg, (int)MainVar.DbLogMessageType.UserLogMessage, (short)AppList.selteLix)));
            Scalar("delete from d_log where mes = @p0", msg);
        }

        [Fact]
        public void VersionGate_PassesShippedDatabase_RefusesOlder()
        {
            string vers = (string)Scalar("select val from t_sysparam where paramname = 'DB_VERSION'");
            Assert.True(MainVar.CheckVersion("MIN_VERS_SCADA", "4.7.0"));
            try
            {
                Scalar("update t_sysparam set val = '4.6.9' where paramname = 'DB_VERSION'");
                Assert.False(MainVar.CheckVersion("MIN_VERS_SCADA", "4.7.0"));
            }
            finally
            {
                Scalar("update t_sysparam set val = @p0 where paramname = 'DB_VERSION'", vers);
            }
        }
    }
}
