/*
 * Runs the shared core against a live PostgreSQL database reached through TreeDb: the settings
 * file round trip, the SQL that dialect placeholders produce, one audit log row, the DB_VERSION
 * gate, font scaling and the login check. The static constructor sets the process-wide MainVar
 * globals once, so all tests here share one connection string and one DM. Rows a test inserts get
 * a Guid-based name or a max+1 id. A finally block deletes them, so reruns find the tables as
 * before.
 */
using System;
using System.IO;
using ARM;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The core every program starts with: settings file, dialect SQL against PostgreSQL, the
    /// audit log, the version gate and the login check.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Runs once, before the first test of the class; the globals it sets are static and stay
        /// in force for the rest of the process, other test classes included.
        /// </summary>
        static CoreTests()
        {
            MainVar.isService = true;
            MainVar.cDB_TYPE = "PG";
            MainVar.CurrentAppName = AppList.selteLix;
            MainVar.ConStr = TreeDb.ConStr(TreeDb.Db);
            MainVar.localDM = new DM();
        }

        static object Scalar(string sql, params object[] args) => ApiServerFixture.Sql(sql, args);

        [Fact]
        public void ConfigSavedAndReloaded_PasswordEncryptedInFileAndPlainInMemory()
        {
            // A fresh temp path per run keeps the test from writing the default settings file; the
            // finally block points the core back at it.
            string path = Path.Combine(Path.GetTempPath(), "core-test-" + Guid.NewGuid().ToString("N") + ".cfg");
            MainVar.cConfFileName = path;
            try
            {
                Config.Reload();
                Config.Instance.Password = "s3cret-pass";
                Config.Instance.DataBase = "testdb";
                Config.Instance.Save();
                // After Save the value in memory is still plain while the file text lacks it, so
                // only the written copy is encrypted.
                Assert.Equal("s3cret-pass", Config.Instance.Password);
                string text = File.ReadAllText(path);
                Assert.DoesNotContain("s3cret-pass", text);
                Assert.Contains("<DataBase>testdb</DataBase>", text);

                // Reload reads the file back: the password comes out decrypted, and the dialect
                // global is still PG.
                Config.Reload();
                Assert.Equal("s3cret-pass", Config.Instance.Password);
                Assert.Equal("testdb", Config.Instance.DataBase);
                Assert.Equal("PG", MainVar.cDB_TYPE);
            }
            finally
            {
                // cConfFileName is cleared before the last Reload, so Config.Instance is read
                // again from the default file and not from the deleted temp one.
                MainVar.cConfFileName = null;
                File.Delete(path);
                Config.Reload();
            }
        }

        [Fact]
        public void DialectQueriesRunOnPostgres()
        {
            string name = "core-test-" + Guid.NewGuid().ToString("N");
            // max+1 gives an id no row has at this moment; on an empty table it is 0 + 1 = 1.
            int id = Convert.ToInt32(Scalar("select coalesce(max(idscheme), 0) + 1 from sc_scheme"));
            Scalar("insert into sc_scheme (idscheme, schemedenom, schemename, schemedescr, parentref, userid, lastupdatedt) values (@p0, 'SCHEME', @p1, 'd', 0, 0, now())", id, name);
            try
            {
                // select {PrefixTop} ... where ... {SuffixLimit}
                DbScheme s = DbScheme.GetByName(MainVar.localDM, name);
                Assert.NotNull(s);
                Assert.Equal(id, s.Id);
                // SELECT count(*){OraDual} WHERE exists (...)
                Assert.True(MainVar.localDM.Exists("select 1 from sc_scheme where schemename = '{0}'", name));
                Assert.False(MainVar.localDM.Exists("select 1 from sc_scheme where schemename = '{0}'", name + "x"));
                // Round trip of a date literal: 2024-02-13 10:05:07 is written as SQL text, and
                // selecting it must give the same DateTime back, seconds included.
                Assert.Equal(new DateTime(2024, 2, 13, 10, 5, 7), MainVar.localDM.GetDateTime("select " + MainVar.DateToDateTimeFormatNoZone(new DateTime(2024, 2, 13, 10, 5, 7))));
            }
            finally
            {
                Scalar("delete from sc_scheme where idscheme = @p0", id);
            }
        }

        [Fact]
        public void ToDbLogWritesALogRow()
        {
            string msg = "core-test " + Guid.NewGuid();
            // The Guid text lets the count find exactly this row; idapp is compared with
            // AppList.selteLix cast to short, the application set in the static constructor.
            MainVar.ToDbLog(MainVar.DbLogMessageType.UserLogMessage, 42, msg);
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from d_log where mes = @p0 and val = 42 and idtypemes = @p1 and idapp = @p2",
                msg, (int)MainVar.DbLogMessageType.UserLogMessage, (short)AppList.selteLix)));
            Scalar("delete from d_log where mes = @p0", msg);
        }

        [Fact]
        public void VersionGate_PassesShippedDatabase_RefusesOlder()
        {
            // The shipped DB_VERSION is kept here and written back in finally; 4.6.9 is one patch
            // below the 4.7.0 minimum, so the gate must refuse it.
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

        [Fact]
        public void Scale_GrowsEachFontOnce()
        {
            // FormScale is a static value, so the finally below restores it even if Scale throws.
            float scale = ScadaVar.FormScale;
            using (var form = new System.Windows.Forms.Form())
            {
                var panel = new System.Windows.Forms.Panel();
                var label = new System.Windows.Forms.Label(); // takes the panel's font
                panel.Controls.Add(label);
                form.Controls.Add(panel);
                ScadaVar.FormScale = 1.5f;
                try { ScadaVar.Scale(form); }
                finally { ScadaVar.FormScale = scale; }
                // The expected sizes are 1.5 times the form font read after Scale; the label,
                // which has no font of its own, must match the panel and not be grown a second
                // time.
                Assert.Equal(form.Font.Size * 1.5f, panel.Font.Size, 3);
                Assert.Equal(form.Font.Size * 1.5f, label.Font.Size, 3);
            }
        }

        [Fact]
        public void Login_AcceptsRightPassword_RefusesWrong()
        {
            // CheckUser returns 0 on success; the server argument is host:port.
            string srv = TreeDb.Host + ":" + TreeDb.Port;
            // the database account (its first login also creates ecrole and stores RANDOM_STR)
            Assert.Equal(0, PasswF.CheckUser(TreeDb.User, TreeDb.Pwd, srv, TreeDb.Db, new sUserInfo()));
            Assert.NotEqual(0, PasswF.CheckUser(TreeDb.User, TreeDb.Pwd + "x", srv, TreeDb.Db, new sUserInfo()));

            // an application user of web_users, checked through ecrole
            string un = "core-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The stored pwd is Cryptor_AES.Enc of the plain text and dbun/dbpwd are empty.
            int id = Convert.ToInt32(Scalar("select coalesce(max(id), 0) + 1 from web_users"));
            Scalar("insert into web_users (id, un, pwd, fio, grid, isblocked, dbun, dbpwd) values (@p0, @p1, @p2, 'Test', 1, 0, '', '')", id, un, Cryptor_AES.Enc("op-pass"));
            try
            {
                var ui = new sUserInfo();
                Assert.Equal(0, PasswF.CheckUser(un, "op-pass", srv, TreeDb.Db, ui));
                Assert.True(ui.useEcRole);
                Assert.Equal(id, ui.userId);
                // A wrong password for an application user must give exactly 1; for the database
                // account above the test only requires a nonzero result.
                Assert.Equal(1, PasswF.CheckUser(un, "wrong", srv, TreeDb.Db, new sUserInfo()));
            }
            finally
            {
                Scalar("delete from web_users where id = @p0", id);
            }
        }
    }
}
