/*
 * A shared xUnit class fixture points the program's global settings (MainVar and Config.Instance)
 * at the PostgreSQL test database named by TreeDb. It connects a DM, checks the database user with
 * PasswF.CheckUser, seeds rows whose ids are 9700 to 9702, adds a web user whose password is
 * encrypted with Cryptor_AES, and starts an ApiServer on a free loopback port. Each test then
 * talks to that server over HTTP through Call. It signs in either with a token from /api/v1/login
 * or with HTTP Basic credentials, and it compares the JSON tables, text or PNG that come back with
 * numbers worked out from the seed. Config.Instance is global and some tests swap in a temporary
 * settings file, so the test constructor calls Apply before each test and DropConfig puts the
 * fixture's settings back afterwards.
 */
extern alias api;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using Npgsql;
using Newtonsoft.Json.Linq;
using Xunit;
using ApiProgram = api::ARM.Program;
using ApiServer = api::ARM.ApiServer;

namespace ARM.Tests
{
    /// <summary>
    /// The REST server (007) created behind the licence check, as Init does after a passed check,
    /// listening on a free local port and answering from PostgreSQL.
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        /// <summary>
        /// These are the credentials of the web user the constructor inserts. Token sends them as
        /// query parameters to /api/v1/login, and Basic sends them as an HTTP Basic header.
        /// </summary>
        public const string ApiUser = "api-test", ApiPass = "api-pass";
        public readonly int HttpPort;
        public readonly ApiServer Server;

        public ApiServerFixture()
        {
            // These globals are set before anything creates a DM or reads Config, because the DM,
            // the login check and the server all read them.
            MainVar.isService = true;
            MainVar.cDB_TYPE = "PG";
            MainVar.CurrentAppName = AppList.APIServer;
            MainVar.ConStr = TreeDb.ConStr(TreeDb.Db);
            // The port is picked before Apply because Apply copies it into
            // Config.Instance.PortAPI, which the server listens on.
            HttpPort = FreePort();
            Apply();
            // the database account's first login creates ecrole, through which web users sign in
            MainVar.DbPort = int.Parse(TreeDb.Port);
            MainVar.localDM = new DM();
            // If Connect or CheckUser fails here, the fixture is never built and every test in the
            // class fails. CheckUser is expected to return 0.
            Assert.True(MainVar.localDM.Connect());
            MainVar.UserInfo = MainVar.UserInfo ?? new sUserInfo();
            Assert.Equal(0, PasswF.CheckUser(TreeDb.User, TreeDb.Pwd, TreeDb.Host, TreeDb.Db, MainVar.UserInfo));
            // The seed deletes its own ids before inserting them, so it can run again on a
            // database an earlier run has left filled.
            Sql(Seed);
            Sql("DELETE FROM web_users WHERE un = @p0", ApiUser);
            // Deleting first means a leftover api-test row never doubles the user. The new id is
            // max(id)+1 worked out in the same statement, and coalesce makes it 1 when web_users
            // is empty. The password is stored as Cryptor_AES.Enc(ApiPass), not as plain text.
            Sql("INSERT INTO web_users (id, un, pwd, fio, grid, isblocked, dbun, dbpwd) SELECT coalesce(max(id), 0) + 1, @p0, @p1, 'API', 1, 0, '', '' FROM web_users",
                ApiUser, Cryptor_AES.Enc(ApiPass));
            ApiProgram.Logger = new ecLogger(Path.Combine(Path.GetTempPath(), "api-test-log"), MsgType.DEBUG) { AddPort = false };
            // The server shares the fixture's DM and the logger just set on ApiProgram.Logger,
            // which writes to the temp folder at DEBUG level.
            Server = new ApiServer(MainVar.localDM, ApiProgram.Logger);
            Server.Start();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free loopback port. The listener is
        /// stopped again at once, so the caller can bind that number itself.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The settings the server reads on each request (other tests reload Config).</summary>
        public void Apply()
        {
            // Config.Reload replaces these in-memory values from the settings file, so DropConfig
            // and the test constructor call Apply again after any reload.
            Config.Instance.DB_TYPE = "PG";
            Config.Instance.Server = TreeDb.Host;
            Config.Instance.DataBase = TreeDb.Db;
            Config.Instance.PortAPI = HttpPort;
            Config.Instance.MaxThreads = 3;
            Config.Instance.SaveLogToDB = false;
            Config.Instance.TaskWaitDataTimeoutSec = 5;
        }

        // Two metering points (9701 with an EIC code, 9702 without) under one object, a meter each,
        // a day of half-hour profile and midnight readings, quality values, an event, vector data,
        // a port with its USPD, and two makets (a text template and an SQL one).
        const string Seed = @"
DELETE FROM t_conftree WHERE idnode IN (9700, 9701, 9702); DELETE FROM t_nodeparam WHERE idnode IN (9700, 9701);
DELETE FROM t_fiders WHERE idfiders IN (9701, 9702); DELETE FROM t_schet WHERE idschet IN (9701, 9702);
DELETE FROM d_gr30 WHERE idfiders IN (9701, 9702); DELETE FROM d_gr WHERE idfiders IN (9701, 9702);
DELETE FROM d_autoread WHERE idfiders IN (9701, 9702); DELETE FROM d_quality WHERE idfiders = 9701;
DELETE FROM d_jurnal WHERE idfiders = 9701; DELETE FROM d_multim WHERE idfiders = 9701;
DELETE FROM ms_maket WHERE idmaket IN (9701, 9702); DELETE FROM ms_template WHERE idmaket IN (9701, 9702);
DELETE FROM t_ports WHERE idports = 9701; DELETE FROM t_systemuspd WHERE iduspd = 9701; DELETE FROM t_reqtree WHERE idnode = 9701;
DELETE FROM remotetasks WHERE idport = 9701; DELETE FROM sp_usertypeschet WHERE idsubtype = 9701;
DELETE FROM sp_typeport WHERE idtypeport = 9701; DELETE FROM t_portdescr WHERE idports = 9701;
INSERT INTO t_conftree (idnode, typedenom, nodename, objref, parentref) VALUES
  (9700, 'OBJECT', 'API test object', 0, 0), (9701, 'FIDER', 'Point 1', 9701, 9700), (9702, 'FIDER', 'Point 2', 9702, 9700);
INSERT INTO t_nodeparam (idnode, paramdenom, paramval, dateval) VALUES (9700, 'REGION', 'North', NULL), (9701, 'CONTRACT', 'C-1', NULL);
INSERT INTO t_fiders (idfiders, namefider, etype, idtypefider, eiccode) VALUES (9701, 'Point 1', 1, 1, 'EIC-9701'), (9702, 'Point 2', 1, 1, NULL);
INSERT INTO sp_usertypeschet (idsubtype, nametype) VALUES (9701, 'API test meter');
INSERT INTO t_schet (idschet, idfiders, serial, idtypeschet, idsubtypeschet, idgrcom, dt_start) VALUES
  (9701, 9701, 970001, 1, 9701, 1, '2020-01-01'), (9702, 9702, 970002, 1, 9701, 1, '2020-01-01');
INSERT INTO d_gr30 (idfiders, dt, ind, dr, h25, val, real_val, rcode)
  SELECT 9701, timestamp '2024-03-10' + n * interval '30 min', 0, 1, 0, n + 1, n + 1, 0 FROM generate_series(0, 47) n;
INSERT INTO d_gr (idfiders, dt, ind, dr, h25, val, rcode)
  SELECT 9701, timestamp '2024-03-10' + n * interval '30 min', 0, 1, 0, n + 1, 0 FROM generate_series(0, 47) n;
INSERT INTO d_autoread (idfiders, dt, dr, zn1, zn2, zn3, zn4, rcode) VALUES
  (9701, '2024-03-10', 1, 1000, 600, 400, 0, 0), (9701, '2024-03-11', 1, 2176, 1200, 976, 0, 0);
INSERT INTO d_quality (idfiders, dt, idparam, val) SELECT 9701, '2024-03-10 12:00', idparam, 230 FROM sp_quality;
INSERT INTO d_jurnal (idfiders, dt, idsob, info, duration) VALUES (9701, '2024-03-10 08:00', 1, 'cover opened', 0);
INSERT INTO d_multim (idfiders, dt, ua, ub, uc, ia, ib, ic, pfanga, pfangb, pfangc, phangb, phangc, wa, wb, wc, vaa, vab, vac, freq)
  VALUES (9701, '2024-03-10 12:00', 230, 231, 229, 5, 6, 4, 10, 20, 30, 120, 240, 1.1, 1.3, 0.9, 1.2, 1.4, 1.0, 50);
INSERT INTO ms_maket (idmaket, maketname, is_sql) VALUES (9701, 'api-test-text', 0), (9702, 'api-test-sql', 1);
INSERT INTO ms_template (idmaket, templatemaket) VALUES
  (9701, 'MAKET <%Group;by=fider%><%EIC%>;<%Node_Param;nodedenom=OBJECT;paramname=REGION%>;<%Gr60%><%EndGroup%>'),
  (9702, 'SELECT idfiders, dt, zn1 FROM d_autoread WHERE idfiders IN ({0}) AND dr IN ({1}) AND dt >= {2} AND dt <= {3} ORDER BY dt');
INSERT INTO sp_typeport (idtypeport, nametypeport) VALUES (9701, 'API test port type');
INSERT INTO t_ports (idports, nameports, idtypeport, active, portmode) VALUES (9701, 'API test port', 9701, 1, 0);
INSERT INTO t_portdescr (idports, idfiders) VALUES (9701, 9701);
INSERT INTO t_systemuspd (iduspd, idports, nameuspd, asdu) VALUES (9701, 9701, 'USPD 1', '1');
INSERT INTO t_reqtree (idnode, typenode, namenode, objref, parentref) VALUES (9701, 'PORT', 'API test port', 9701, 0);
";

        public static object Sql(string sql, params object[] args)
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

        public void Dispose()
        {
            // This runs once, after the last test of the class, because xUnit shares one fixture
            // instance across the whole class.
            Server.Stop(true);
        }
    }

    public class ApiServerTests : IClassFixture<ApiServerFixture>
    {
        readonly ApiServerFixture f;

        /// <summary>
        /// xUnit builds a new instance for each test. Re-applying the fixture's settings here
        /// undoes anything a previous test loaded with Config.Reload.
        /// </summary>
        public ApiServerTests(ApiServerFixture fixture)
        {
            f = fixture;
            f.Apply();
        }

        HttpStatusCode Call(string method, string path, out string text, string auth = null, string body = null, int port = 0)
        {
            var req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + (port == 0 ? f.HttpPort : port) + path);
            req.Method = method;
            req.Timeout = 60000;
            if (auth != null) req.Headers["Authorization"] = auth;
            // A body is written as UTF-8. A POST without a body still gets an explicit
            // Content-Length of 0.
            if (body != null)
                using (var s = req.GetRequestStream()) { var b = Encoding.UTF8.GetBytes(body); s.Write(b, 0, b.Length); }
            else if (method == "POST") req.ContentLength = 0;
            HttpWebResponse resp;
            // An HTTP error status arrives as a WebException that carries the response. It is
            // unwrapped here so tests can assert 401 and similar codes. A WebException without a
            // response, such as a refused connection or a timeout, still propagates.
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
            using (resp)
            using (var ms = new MemoryStream())
            {
                resp.GetResponseStream().CopyTo(ms);
                // Only a content type of exactly image/png is base64-encoded, so the bytes of a
                // drawn diagram survive in a string. Every other reply is decoded as UTF-8.
                text = resp.ContentType == "image/png" ? Convert.ToBase64String(ms.ToArray()) : Encoding.UTF8.GetString(ms.ToArray());
                return resp.StatusCode;
            }
        }

        /// <summary>
        /// Each call logs in again, asserts 200 and returns the header value "Token &lt;token&gt;"
        /// that the token-protected routes expect.
        /// </summary>
        string Token()
        {
            Assert.Equal(HttpStatusCode.OK, Call("POST", "/api/v1/login?user=" + ApiServerFixture.ApiUser + "&pass=" + ApiServerFixture.ApiPass, out var t));
            return "Token " + (string)JObject.Parse(t)["Token"];
        }

        /// <summary>
        /// This is "Basic " followed by base64 of "api-test:api-pass".
        /// </summary>
        static string Basic => "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ApiServerFixture.ApiUser + ":" + ApiServerFixture.ApiPass));

        /// <summary>
        /// The reply must have the shape {"data":{"&lt;table&gt;":[rows]}}. The named table comes
        /// back as a JArray of row objects.
        /// </summary>
        static JArray Rows(string reply, string table) => (JArray)JObject.Parse(reply)["data"][table];

        /// <summary>Points the settings at a new temporary file; DropConfig deletes it and restores the fixture's settings.</summary>
        static string TempConfig()
        {
            // The assignment both sets the settings file name and returns it. A Guid keeps the
            // name unique for each test.
            return MainVar.cConfFileName = Path.Combine(Path.GetTempPath(), "api-test-" + Guid.NewGuid().ToString("N") + ".cfg");
        }

        void DropConfig(string cfg)
        {
            // The file name is cleared and the file deleted before Reload, so the reload no longer
            // reads the test's temporary settings. Apply runs last so the fixture's database and
            // port override whatever Reload loaded.
            MainVar.cConfFileName = null;
            File.Delete(cfg);
            Config.Reload();
            f.Apply();
        }

        [Fact]
        public void NormalStart_RefusesWithoutLicenceKey()
        {
            string cfg = TempConfig();
            // The DM is kept here because Init can replace MainVar.localDM. The finally block puts
            // it back for later tests.
            var dm = MainVar.localDM;
            try
            {
                Config.Instance.UserName = TreeDb.User;
                Config.Instance.Password = TreeDb.Pwd;
                Config.Instance.isStorePwd = true;
                Config.Instance.AutoLoginTimeout = 1;
                // Clearing Server first lets the Assert.Null below show that the failed Init did
                // not create a server.
                ApiProgram.Server = null;
                // logs in, then the master-key record (UseBaseKeyData, the default) is missing
                Assert.False(ApiProgram.Init());
                // After the refused start, the DM can still connect.
                Assert.True(MainVar.localDM.Connect());
                Assert.Null(ApiProgram.Server);
                // the Guardant key is asked instead: none is attached
                Config.Instance.UseBaseKeyData = false;
                Assert.False(ApiProgram.HaspCheck());
            }
            finally
            {
                // The finally block resets every global this test changed: the running flag, the
                // DM and the settings.
                ApiProgram.ProgRunning = false;
                MainVar.localDM = dm;
                DropConfig(cfg);
            }
        }

        [Fact]
        public void Window_StartsAndStopsTheServerAndSavesItsSettings()
        {
            string cfg = TempConfig();
            Config.Reload(); // a first start: no settings file yet
            // The server runs on port, while newPort is only typed into the settings tab to check
            // that Save writes it.
            int port = ApiServerFixture.FreePort(), newPort = ApiServerFixture.FreePort();
            Config.Instance.PortAPI = port;
            // The same server object is stored in ApiProgram.Server and kept in server, so the
            // test can check the state the window's Start and Stop buttons leave it in.
            var server = ApiProgram.Server = new ApiServer(MainVar.localDM, ApiProgram.Logger);
            var form = new api::ARM.Main();
            // This reads a field of the form by reflection, public or not, which is how the test
            // reaches the log box, the tabs and the settings controls.
            T Field<T>(string name) => (T)typeof(api::ARM.Main).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
            try
            {
                form.Show();
                // Pumping the message queue lets the form's Shown handling run before the asserts.
                Application.DoEvents();
                // a service start (MainVar.isService) presses Start when the window is shown
                Assert.True(server.IsRunning);
                // The request goes to port, the value in Config, rather than the fixture's
                // HttpPort.
                Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/callbacktest", out var t, port: port));
                form.btnStop.PerformClick();
                Assert.False(server.IsRunning);
                Application.DoEvents();
                Assert.NotEqual("", Field<TextBoxBase>("txtLog").Text); // the server's log lines reach the log tab

                // The settings controls are edited after switching to the second tab and pumping
                // messages.
                Field<TabControl>("tcnMain").SelectedIndex = 1;
                Application.DoEvents();
                Field<Control>("txtPort").Text = newPort.ToString();
                Field<CheckBox>("chbAutostartServer").Checked = true;
                Field<Button>("btnSave").PerformClick();
                // Reloading from the file shows that Save wrote the port and autostart flag to
                // disk, not only to memory.
                Config.Reload();
                Assert.Equal(newPort, Config.Instance.PortAPI);
                Assert.True(Config.Instance.AutoStart);
                // a port that is not a number is reported and leaves the saved one
                Field<Control>("txtPort").Text = "abc";
                // Saving "abc" must leave newPort, as the previous save wrote it, in the reloaded
                // settings.
                Field<Button>("btnSave").PerformClick();
                Config.Reload();
                Assert.Equal(newPort, Config.Instance.PortAPI);
            }
            finally
            {
                // The form is disposed before the server is stopped, and the settings are restored
                // last.
                form.Dispose();
                server.Stop(true);
                ApiProgram.Server = null;
                DropConfig(cfg);
            }
        }

        [Fact]
        public void Login_TokenOpensTreeRoutes_BadPasswordAndMissingTokenRefused()
        {
            // A wrong password gets 401 with the text "Incorrect password".
            Assert.Equal(HttpStatusCode.Unauthorized, Call("POST", "/api/v1/login?user=" + ApiServerFixture.ApiUser + "&pass=wrong", out var t));
            Assert.Contains("Incorrect password", t);
            // A tree route with no Authorization header, and one with the unknown token "x", both
            // get 401, while callbacktest answers 200 with no credentials.
            Assert.Equal(HttpStatusCode.Unauthorized, Call("GET", "/api/v1/vviewtree?sid=-1&etype=0", out t));
            Assert.Equal(HttpStatusCode.Unauthorized, Call("GET", "/api/v1/tnodeparam", out t, "Token x"));
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/callbacktest", out t));

            string token = Token();
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/vviewtree?sid=-1&etype=0", out t, token));
            // Point 9701 appears in the tree with the EIC code seeded in t_fiders.
            Assert.Contains(Rows(t, "v_View_Tree"), r => (int)r["idnode"] == 9701 && (string)r["eiccode"] == "EIC-9701");
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/tnodeparam", out t, token));
            // C-1 is the CONTRACT node parameter seeded for node 9701.
            Assert.Contains(Rows(t, "param"), r => (string)r["paramval"] == "C-1");
            // Substring(6) strips "Token ", which is six characters, and checkToken reports the
            // token as the string "True" under data.Token.
            Call("POST", "/api/v1/checkToken?token=" + token.Substring(6), out t);
            Assert.Equal("True", (string)JObject.Parse(t)["data"]["Token"]);
        }

        [Fact]
        public void Consumption_SumsTheProfileByDay()
        {
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/consumption?isdt=true&pcons=0&istech=false&iscalcdate=false&isautoread=false&isregular=true" +
                "&iswithloss=true&iswithoutloss=false&time=00:00&fiders=9701&dtbeg=10.03.2024&dtend=11.03.2024&dr=1&ismw=false", out var t, Token()));
            // On 10 March, point 9701 has 48 half-hour rows whose real_val is n+1 for n = 0..47.
            // Their day total is 1 + 2 + … + 48 = 48·49/2 = 1176.
            Assert.Equal(1176.0, (double)Rows(t, "tblResult").Single(r => ((DateTime)r["dts"]).Day == 10)["real_val"]);
            Call("GET", "/api/v1/zones", out t, Token());
            // The tblSeasonW table of /api/v1/zones includes a row with idstree -1.
            Assert.Contains(Rows(t, "tblSeasonW"), r => (int)r["idstree"] == -1);
            // zones with the calculation day: the profile and the parameter table both hold idfiders
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/zonesconsumption?isdt=true&pcons=0&istech=false&iscalcdate=true&iswithloss=true&iswithoutloss=false" +
                "&time=00:00&fiders=9701&dtbeg=10.03.2024&dtend=11.03.2024&dr=1&zcons=-1&ismw=false", out t, Token()));
        }

        [Fact]
        public void Meterages_ReadMidnightAndLatestReadings()
        {
            // This query string (point 9701, dr 1) is shared by both meterage routes.
            string token = Token(), q = "fiders=9701&dr=1&isregular=true&ismw=false";
            Call("GET", "/api/v1/meteragesdaybeg?dtbeg=10.03.2024&dtend=11.03.2024&" + q, out var t, token);
            // The two seeded midnight readings are zn1 1000 on 10 March and 2176 on 11 March.
            // PostgreSQL names an unnamed expression column "?column?". 2176 equals 1000 plus the
            // day's profile total of 1176.
            Assert.Equal(new[] { 1000.0, 2176.0 }, Rows(t, "tblAutoreadB").Select(r => (double)r["?column?"]));
            Call("GET", "/api/v1/meteragescurrent?" + q, out t, token);
            // The latest reading of 9701 is the 11 March one, 2176.
            Assert.Equal(2176.0, (double)Rows(t, "tblAutoreadA").Single()["?column?"]);
        }

        [Fact]
        public void DailyChart_SumsTheDayAndReadsTheNextDay()
        {
            string token = Token(), q = "fiders=9701&dr=1&time=00:00&dtbeg=10.03.2024&dtend=10.03.2024&stype=0&istech=false";
            Call("GET", "/api/v1/dailychart?zone=-1&ismw=false&ism=false&is30min=true&is60min=false&" + q, out var t, token);
            // With dtbeg and dtend both 10 March, the chart's single row is the day's profile
            // total, 1176.
            Assert.Equal(1176.0, (double)Rows(t, "tblResult").Single()["val"]);
            Call("GET", "/api/v1/dailychartnext?" + q, out t, token);
            // dailychartnext gives the reading at the following midnight, 11 March, whose zn1 is
            // 2176.
            Assert.Equal(2176.0, (double)Rows(t, "tblAutoread").Single()["zn1"]);
        }

        [Fact]
        public void QualityAndEventJournal_ReadTheDay()
        {
            string token = Token(), q = "fiders=9701&dtbeg=10.03.2024&dtend=11.03.2024";
            Call("GET", "/api/v1/energyparams?time=00:00&etype=0&dtype=0&ptype=0&" + q, out var t, token);
            // The seed stores 230 for every parameter in sp_quality at 12:00 on 10 March, so every
            // returned value must be 230.
            Assert.All(Rows(t, "d_quality"), r => Assert.Equal(230.0, (double)r["val"]));
            Call("GET", "/api/v1/eventjournal?type=0&" + q, out t, token);
            // The journal holds the single seeded event of 9701, with idsob 1.
            Assert.Equal(1, (int)Rows(t, "d_Jurnal").Single()["idsob"]);
        }

        [Fact]
        public void VectorDiagram_DrawsThePngOfTheMoment()
        {
            string token = Token();
            Call("GET", "/api/v1/datesvd?fiders=9701&dtbeg=10.03.2024&dtend=10.03.2024", out var t, token);
            // The only vector moment seeded for 9701 is 12:00 on 10 March, in d_multim.
            Assert.Equal(new DateTime(2024, 3, 10, 12, 0, 0), (DateTime)Rows(t, "par_time").Single()["dt"]);
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/vectordiagram?fiders=9701&iskoefgraf=false&dt=2024-03-10T12:00:00", out t, token));
            // Call has base64-encoded the PNG, so it is decoded back into bytes to read the image
            // size.
            using (var img = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(t))))
                Assert.Equal(new System.Drawing.Size(1920, 1080), img.Size);
        }

        [Fact]
        public void RemotePolling_TaskAddedShownStoppedDeleted()
        {
            string token = Token();
            Call("GET", "/api/v1/matters?ports=9701", out var t, token);
            // The matters reply for port 9701 names its seeded USPD, "USPD 1".
            Assert.Contains("USPD 1", t);
            Assert.Equal(HttpStatusCode.OK, Call("POST", "/api/v1/remotetask?devs=9701&pid=9701", out t, token));
            // The id of the new remote task is read from data.id and used by the three routes that
            // follow.
            int id = (int)JObject.Parse(t)["data"]["id"];
            Call("GET", "/api/v1/taskinfo?tid=" + id, out t, token);
            Assert.Equal(9701, (int)Rows(t, "TaskInfo").Single()["idport"]);
            Call("POST", "/api/v1/taskstop?tid=" + id, out t, token);
            // After taskstop, the task row is checked directly in remotetasks, where isdone must
            // be 1.
            Assert.Equal(1, Convert.ToInt32(ApiServerFixture.Sql("SELECT isdone FROM remotetasks WHERE idtask = @p0", id)));
            Call("POST", "/api/v1/taskdelete?tid=" + id, out t, token);
            // After taskdelete the row is gone, so Sql's ExecuteScalar returns null.
            Assert.Null(ApiServerFixture.Sql("SELECT idtask FROM remotetasks WHERE idtask = @p0", id));
        }

        [Fact]
        public void Analysis_CountsProfileAndReadingsPerDay()
        {
            string token = Token();
            Call("GET", "/api/v1/data30gr?fiders=9701&dr=1&dtstart=10.03.2024&dtend=11.03.2024", out var t, token);
            // Only 10 March has profile rows, so the range 10–11 March gives a single row counting
            // the 48 half-hours.
            Assert.Equal(48, (int)Rows(t, "DataAnalysisGr30Info").Single()["cnt"]);
            Call("GET", "/api/v1/analysisLastAutoread?fiders=9701&dtstart=10.03.2024&dtend=11.03.2024", out t, token);
            // The last midnight reading of 9701 in the range is on 11 March.
            Assert.Equal(new DateTime(2024, 3, 11), (DateTime)Rows(t, "DataAnalysisLastAutoread").Single()["dts"]);
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/api/v1/monitoring", out t, token));
        }

        [Fact]
        public void SapRoutes_BasicAuth_MaketEicAndAsyncRequest()
        {
            // Basic credentials with a wrong password get 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Call("GET", "/api/v1/ping", out var t, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("api-test:wrong"))));
            Call("GET", "/api/v1/ping", out t, Basic);
            // Ping reports the name of the connected database in response.data[0].dbname.
            Assert.Equal(TreeDb.Db, (string)JObject.Parse(t)["response"]["data"][0]["dbname"]);

            // the text maket: one line per point, its object's node parameter and the hourly sum
            Call("POST", "/api/v1/getsapmaket", out t, Basic, "{\"maket\":9701,\"pointofdelivery\":\"EIC-9701\",\"dr\":\"1\",\"datefrom\":\"10.03.2024\",\"days\":1}");
            // The reply is the single line "MAKET EIC-9701;North;1176,000000". It holds the
            // point's EIC, then REGION "North" from its object 9700, then the hourly values of the
            // day, which sum to 1176.
            Assert.Equal("MAKET EIC-9701;North;1176,000000", t);

            Call("GET", "/api/v1/getfiderswithouteiccodes", out t, Basic);
            // Point 9702 was seeded with a NULL EIC code.
            Assert.Contains(Rows(t, "FidersWithoutEICCodes"), r => (int)r["idfiders"] == 9702);
            // The meter with serial 970002 and type 1 is t_schet 9702, so its point gets EIC-9702,
            // and result code 0 is expected. geteiccodes then lists that code.
            Call("POST", "/api/v1/setfidersparam", out t, Basic, "{\"filter\":{\"serial\":\"970002\",\"meter_type\":\"1\"},\"param_value\":{\"param\":\"eic\",\"value\":\"EIC-9702\"}}");
            Assert.Equal(0, (int)JObject.Parse(t)["result"]["code"]);
            Call("GET", "/api/v1/geteiccodes", out t, Basic);
            Assert.Contains(Rows(t, "DataAnalysisEICCodes"), r => (string)r["eiccode"] == "EIC-9702");

            // with a transaction id the export runs as a task; the same id asks for it again
            string req = "{\"request\":{\"type\":\"profile\",\"transactionID\":\"api-test-" + Guid.NewGuid().ToString("N") +
                         "\",\"dtstart\":\"20240310 00:00:00\",\"dtend\":\"20240310 01:00:00\",\"dtInclude\":\"false\",\"singlefilter\":{\"eiccode\":\"EIC-9701\"}}}";
            Call("POST", "/api/v1/saprequest", out t, Basic, req);
            // The range 00:00–01:00 with dtInclude false gives the half-hours at 00:00 (val 1) and
            // 00:30 (val 2). The 01:00 value, 3, is left out.
            Assert.Equal(new[] { 1.0, 2.0 }, JObject.Parse(t)["response"]["data"].Select(r => (double)r["val"]));
            // The second request carries only the transaction id, yet it must get back exactly the
            // first reply.
            Call("POST", "/api/v1/saprequest", out var again, Basic, "{\"transactionID\":\"" + JObject.Parse(req)["request"]["transactionID"] + "\"}");
            Assert.Equal(t, again);
            // node parameters of the point with that EIC only
            Call("POST", "/api/v1/saprequest", out t, Basic, "{\"type\":\"nodeparam\",\"dtstart\":\"20240101 00:00:00\",\"param\":{\"paramDenom\":\"CONTRACT\"},\"singlefilter\":{\"eiccode\":\"EIC-9701\"}}");
            // Only node 9701 has the CONTRACT parameter and the EIC EIC-9701, so only it is
            // returned.
            Assert.Equal(new[] { 9701 }, JObject.Parse(t)["response"]["data"].Select(r => (int)r["idnode"]));
            Call("POST", "/api/v1/saprequest", out t, Basic, "{\"type\":\"autoread\",\"singlefilter\":{\"eiccode\":\"EIC-9701\"}}");
            // An autoread request without dtstart is answered with the error text "Start date is
            // not defined".
            Assert.Contains("Start date is not defined", t);
        }

        [Fact]
        public void SqlMaket_RunsTheTemplateAsCsvAndJson()
        {
            string token = Token(), q = "&dr=1&dtstart=10.03.2024&dtend=11.03.2024";
            // The maket is chosen here by its name. Its SQL template matches the two 9701 readings
            // of 10 and 11 March, and the CSV reply has three non-empty lines.
            Call("GET", "/api/v1/getsqlmaket?maket=api-test-sql&fiders=9701&type=csv" + q, out var t, token);
            Assert.Equal(3, t.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length);
            // The same maket, chosen by id 9702 and filtered by EIC instead of point id, returns
            // the two zn1 values 1000 and 2176 as JSON.
            Call("GET", "/api/v1/getsqlmaket?maket=9702&eic=EIC-9701&type=json" + q, out t, token);
            Assert.Equal(new[] { 1000.0, 2176.0 }, Rows(t, "SQLMaket").Select(r => (double)r["zn1"]));
        }

        [Fact]
        public void SetAutoread_StoresReadingsAndReportsEachBadItem()
        {
            // Removing rows from 12 March on means the first item is a fresh insert on every run.
            Sql("DELETE FROM d_autoread WHERE idfiders = 9701 AND dt >= '2024-03-12'");
            // This existing 13 March row has rcode 100 and zn1 5. The fourth item tries to
            // overwrite it.
            Sql("INSERT INTO d_autoread (idfiders, dt, dr, zn1, rcode) VALUES (9701, '2024-03-13', 1, 5, 100)");
            Call("POST", "/api/v1/setautoread", out var t, Token(), "{\"data\":[" +
                "{\"idfiders\":9701,\"dt\":\"12.03.2024 00:00:00\",\"dr\":1,\"zn1\":2300,\"zn2\":1300}," +
                "{\"idfiders\":9799,\"dt\":\"12.03.2024 00:00:00\",\"dr\":1,\"zn1\":1}," +
                "{\"idfiders\":9701,\"dt\":\"12.03.2024\",\"dr\":1,\"zn1\":1}," +
                "{\"idfiders\":9701,\"dt\":\"13.03.2024 00:00:00\",\"dr\":1,\"zn1\":7}," +
                "{\"dt\":\"12.03.2024 00:00:00\",\"dr\":1}]}");
            // One status comes back per item, in order. The stored item gets 0, unknown point 9799
            // gets 2, the date without a time gets 3, the 13 March item gets 4, and the item
            // without idfiders gets 1.
            Assert.Equal(new[] { 0, 2, 3, 4, 1 }, JObject.Parse(t)["data"].Select(r => (int)r["status"]));
            Assert.Equal(2300.0, Convert.ToDouble(Sql("SELECT zn1 FROM d_autoread WHERE idfiders = 9701 AND dt = '2024-03-12' AND dr = 1")));
            // The 13 March reading keeps its 5, not the 7 that was sent.
            Assert.Equal(5.0, Convert.ToDouble(Sql("SELECT zn1 FROM d_autoread WHERE idfiders = 9701 AND dt = '2024-03-13' AND dr = 1")));
            // This removes what the test added, so the 12 and 13 March rows do not stay in the
            // shared seed data.
            Sql("DELETE FROM d_autoread WHERE idfiders = 9701 AND dt >= '2024-03-12'");
        }

        static object Sql(string sql, params object[] args) => ApiServerFixture.Sql(sql, args);
    }
}
