/*
 * Main window of the server host. It picks the UI language, loads settings from Config.Instance
 * into the controls and writes them back on save or close. It starts, stops or restarts
 * Program.Server through its buttons, and code also clicks those buttons on first show and on
 * close. While the server runs, a timer sends a trivial query to the database and counts failures.
 * The loggers get this form's handle, and WndProc handles two custom messages: it appends log
 * text, or it shows a request number in the title.
 */
namespace ARM
{
  using System;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using System.Security.Permissions;
  using System.Windows.Forms;
  using ComponentFactory.Krypton.Toolkit;
  using DataModel.enums;
  using Properties;

  /// <summary>
  /// Основний вигляд
  /// </summary>
  public class Main : KryptonForm
  {
    #region Властивості

    /// <summary>
    /// Запущений сервер?
    /// </summary>
    private bool isRunning => Program.Server.IsRunning;

    #endregion


    #region Члени класу

    /// <summary> Кількість запусків після відключення від БД </summary>
    private int intTry = 0;

    /// <summary> Назва програми </summary>
    private string _finalName = string.Empty;

    /// <summary> Highest availableID for request </summary>
    public int GlobalRequestID = -1;

    #endregion


    #region Конструктори
    /// <summary>
    /// CTOR
    /// </summary>
    public Main()
    {
      InitializeComponent();
      // Looks up the language whose ISOCode matches the saved setting. If none matches, the
      // setting itself is rewritten to "en" and the English entry is used, so a later save stores
      // the corrected value.
      var lang = Languages.List.Find(element => element.ISOCode == Config.Instance.activeLanguage);
      if (lang == null)
      {
        Config.Instance.activeLanguage = "en";
        lang = Languages.List.Find(element => element.ISOCode == "en");
      }

      // SetLang runs only after the language has been set globally, because it copies
      // CommonResource strings onto the controls.
      MainVar.SetLanguage(lang);
      SetLang();
    }
    #endregion


    #region Методи
    /// <summary>
    /// Copies the localized captions onto the tabs, buttons, group boxes and settings controls, and
    /// AddColon turns label texts into "Text:" form. It is public and only assigns text, so it can
    /// be called again to re-caption the form after a language change.
    /// </summary>
    public void SetLang()
    {
      this.tabLog.Text = Properties.CommonResource.cWorkLog;
      this.tabSettings.Text = Properties.CommonResource.mnConfig;
      this.btnStart.Text = Properties.CommonResource.cStart;
      this.btnStop.Text = Properties.CommonResource.cStop;
      this.btnSave.Text = Properties.CommonResource.cSave;
      this.grbAppSettings.Text = Properties.CommonResource.grbAppSettings;
      this.grbServerSettings.Text = Properties.CommonResource.grbServerSettings;
      // chbAutostart is a RegistryControl, so it takes a caption and an error text instead of a
      // plain Text value.
      this.chbAutostart.RegistryCaption = Properties.CommonResource.chbBackupAutoRun;
      this.chbAutostart.RegistryErrorText = Properties.CommonResource.cAutostartSetError;
      this.chbAutoConnect.Text = Properties.CommonResource.cAutoLog;
      this.chbAutostartServer.Text = Properties.CommonResource.cAutoStartServer;
      this.lblPort.Text = Properties.CommonResource.cPort.AddColon();
      this.lblMaxThreads.Text = Properties.CommonResource.lblMaxThreads.AddColon();
      this.lblRequestTimeout.Text = Properties.CommonResource.lblRequestTimeout.AddColon();
      this.chbUseHttps.Text = Properties.CommonResource.lblUseHttps;
      this.chbExtendedLog.Text = Properties.CommonResource.chbExtendedLog;
      lblNovaSysQueryMetersCount.Text = Properties.CommonResource.lblNovaSysQueryMetersCount.AddColon();
    }
    #region Події

    /// <summary>
    /// Обробник зміни розміру форми ("тихий режим")
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Main_SizeChanged(object sender, EventArgs e)
    {
      // Minimising hides the form completely, leaving only the tray icon.
      // notifyIcon_MouseDoubleClick brings it back.
      if (this.WindowState == FormWindowState.Minimized)
      {
        this.Hide();
      }
    }

    /// <summary>
    /// Обробник завантаження форми
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Main_Load(object sender, EventArgs e)
    {
      // Both loggers receive this form's window handle. WndProc below handles the LOG_MESSAGE and
      // REQUEST_NUMBER messages that reach this window.
      Program.Logger.WinPtr = this.Handle;
      Program.Server.Logger.WinPtr = this.Handle;
      this.LoadConfig();

      // The base title is kept in _finalName so WndProc can add a request count in parentheses and
      // later restore the plain title. The string.Empty part adds nothing.
      _finalName = "ecServer API" +
                   string.Empty + " " +
                   $"{CommonResource.cVers2} {Application.ProductVersion} " +
                   (Program.Is64BitProcess ? " (x64)" : "");
      this.Text = _finalName;
      // Прибираємо можливість регулювати лише TUCount
      lblNovaSysQueryMetersCount.Visible = nudNovaSysQueryMeterCount.Visible = false;
    }

    /// <summary>
    /// Обробник події створення форми
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Main_Shown(object sender, EventArgs e)
    {
      // The Save button's visibility depends on the selected tab, so it is set once here.
      // Auto-start, from the config or in service mode, goes through the Start button's handler,
      // so the timer and button states end up exactly as after a manual start.
      this.SetSaveVisibility();
      if (Config.Instance.AutoStart || MainVar.isService)
      {
        this.btnStart.PerformClick();
      }

      // With ToTray set, the form is hidden right after it first appears, once auto-start has
      // already run.
      if (Config.Instance.ToTray)
      {
        Hide();
      }
    }

    /// <summary>
    /// Обробник закриття форми
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Main_FormClosing(object sender, FormClosingEventArgs e)
    {
      // In service mode, or for any close not started by the user, the form closes with no prompt.
      // In that case this handler neither stops the server nor saves the config.
      if (MainVar.isService || e.CloseReason != CloseReason.UserClosing)
      {
        return;
      }

      // Choosing Cancel keeps the form open and leaves the server as it was.
      if (KryptonMessageBox.Show(CommonResource.mConfirmExit, CommonResource.mCloseProgram, MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question) == DialogResult.Cancel)
      {
        e.Cancel = true;
        return;
      }

      // Stopping goes through the button handler so the DB check timer stops too. After that, the
      // logout is written to the DB log, ProgRunning is cleared, and the full config, including
      // window geometry, is saved.
      this.btnStop.PerformClick();

      MainVar.ToDbLog(MainVar.DbLogMessageType.UserInfo, MainVar.UserInfo.userId,
                      string.Format(CommonResource.logUserLogout, MainVar.UserInfo.userName, MainVar.CurrentAppName));
      Program.ProgRunning = false;

      this.SaveConfig(false);
    }

    /// <summary>
    /// Обробник збереження налаштувань
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSave_Click(object sender, EventArgs e)
    {
      try
      {
        // If the port text is not a number, int.Parse in SaveConfig throws on both attempts. The
        // user then sees the message box, and the second failure goes only to the log.
        this.RestartServer();
      }
      catch (Exception ex)
      {
        if (!MainVar.isService)
        {
          MessageBox.Show(CommonResource.cSavingError + Environment.NewLine + ex.Message, CommonResource.cError,
                          MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        // After an error the restart is tried once more; a second failure is only logged.
        try
        {
          this.RestartServer();
        }
        catch (Exception retryEx)
        {
          Program.Logger.ToLog(CommonResource.cSavingError + Environment.NewLine + retryEx.Message);
        }
      }
    }

    /// <summary>
    /// Обробник старту серверу
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnStart_Click(object sender, EventArgs e)
    {
      // Button states follow IsRunning after the start. The DB check timer runs only when
      // CheckDBConnectionMin is positive, and that value is in minutes: 5 gives 5*60*1000 = 300000
      // ms.
      Program.Server.Start(false);
      this.SetStartStopEnabled();
      if (Config.Instance.CheckDBConnectionMin > 0)
      {
        this.tmrCheckDBConn.Interval = Config.Instance.CheckDBConnectionMin * 60 * 1000; // (в хвилинах.)
        if (!this.tmrCheckDBConn.Enabled)
        {
          this.tmrCheckDBConn.Start();
        }
      }
    }

    /// <summary>
    /// Обробник зупинки серверу
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnStop_Click(object sender, EventArgs e)
    {
      // Stopping also halts the DB check timer. intTry keeps whatever count it had reached.
      Program.Server.Stop(false);
      SetStartStopEnabled();
      if (this.tmrCheckDBConn.Enabled)
      {
        this.tmrCheckDBConn.Stop();
      }
    }

    /// <summary>
    /// Обробник натискання на іконку трею
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Show alone would leave the window minimised, so WindowState is also reset to Normal.
      // MouseClick is wired to this same handler, so a single click restores the window too.
      this.Show();
      this.WindowState = FormWindowState.Normal;
    }

    /// <summary>
    /// Обробник перемикання вкладок
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tcnMain_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.SetSaveVisibility();
    }

    /// <summary>
    /// Обробник події спрацювання таймера перевірки підключення до БД
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tmrCheckDBConn_Tick(object sender, EventArgs e)
    {
      // The timer is paused while the query runs and restarted afterwards, so the next interval
      // counts from the end of this check.
      this.tmrCheckDBConn.Stop();
      var ret = MainVar.localDM.GetNumberNE("SELECT 1{0}", MainVar.OraDual); //1-да на dual запит у таблицю від в орачл бд отримуємо помилку - "таблицы или представление не существует"
      // int.MinValue counts as a lost connection and adds one to intTry per failing tick. A result
      // of 1 resets the count, and any other value leaves it unchanged.
      if (ret == int.MinValue)
      {
        intTry++;
        Program.Logger.ToLog("DB connection lost!");
      }
      else if (ret == 1)
      {
        intTry = 0;
      }
      this.tmrCheckDBConn.Start();
    }

    /// <summary>
    /// Обробник переопрядки власної обробки повідомлень
    /// </summary>
    /// <param name="msg">Повідомлення</param>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    protected override void WndProc(ref Message msg)
    {
      switch (msg.Msg)
      {
        // WParam carries a BSTR holding the log text. It is read, appended and then released with
        // FreeBSTR here, so this handler frees that string after use. Once the box holds more than
        // 10000 lines, it is cleared before the new text is added.
        case (int)MessageTypes.LOG_MESSAGE:
          {
            // захист від переповнення лога
            if (txtLog.Lines.Length > 10000)
            {
              txtLog.Clear();
              GC.Collect();
            }

            txtLog.AppendText(Marshal.PtrToStringBSTR(msg.WParam));
            txtLog.Refresh();
            Marshal.FreeBSTR(msg.WParam);
            break;
          }

        // WParam carries the request count as an integer. A nonzero count, for example 3, gives
        // "<_finalName> (3)", and zero restores the plain title.
        case (int)MessageTypes.REQUEST_NUMBER:
          {
            var param = msg.WParam;
            if (param != IntPtr.Zero)
            {
              var reqNum = (int)param;
              // створюється текст титлу
              this.Text = $"{_finalName} ({reqNum})";
            }
            else
            {
              this.Text = _finalName;
            }
            break;
          }
      }

      // Every message, the two custom ones included, is still passed on to the base handler.
      base.WndProc(ref msg);
    }

    #endregion

    #region Доп. методи

    /// <summary>
    /// Push pop config from form
    /// </summary>
    private void LoadConfig()
    {
      // Грузимо збережену конфігурацію
      this.Location = Config.Instance.MainFormPoint;
      this.Size = Config.Instance.MainFormSize;
      this.WindowState = Config.Instance.MainFormFormState;
      this.chbAutoConnect.Checked = Config.Instance.AutoLogin;
      this.chbAutostartServer.Checked = Config.Instance.AutoStart;
      this.txtPort.Text = Config.Instance.PortAPI.ToString();
      this.nudMaxThreads.Value = Config.Instance.MaxThreads;
      this.chbUseHttps.Checked = Config.Instance.UseHttps;
      // The extended-log box is checked only when LogLevel is exactly DEBUG. SaveConfig writes
      // back DEBUG or INFO, so any other level becomes INFO on the next save.
      this.chbExtendedLog.Checked = Config.Instance.LogLevel == MsgType.DEBUG;
    }

    /// <summary>
    /// Збереження конфігу
    /// </summary>
    /// <param name="onlySettings">Якщо такий параметр true - зберігаються лише налаштування</param>
    private void SaveConfig(bool onlySettings)
    {
      Config.Instance.AutoLogin = this.chbAutoConnect.Checked;
      Config.Instance.AutoStart = this.chbAutostartServer.Checked;
      // int.Parse throws on empty or non-numeric text. The save then stops before
      // Config.Instance.Save, but the two fields assigned above are already changed in memory.
      Config.Instance.PortAPI = int.Parse(this.txtPort.Text);
      // nudMaxThreads is limited to 3 through 50 by its Minimum and Maximum, so the value always
      // fits in an int.
      Config.Instance.MaxThreads = Convert.ToInt32(this.nudMaxThreads.Value);
      Config.Instance.UseHttps = this.chbUseHttps.Checked;
      Config.Instance.LogLevel = chbExtendedLog.Checked ? MsgType.DEBUG : MsgType.INFO;

      if (!onlySettings)
      {
        // Window geometry is stored only on a full save, which happens on close. When the form is
        // maximised or minimised, RestoreBounds supplies the normal-state size and position, so
        // LoadConfig does not bring the window back at minimised bounds.
        Config.Instance.MainFormFormState = this.WindowState;

        Config.Instance.MainFormSize = this.WindowState == FormWindowState.Normal
                                         ? this.Size
                                         : this.RestoreBounds.Size;
        Config.Instance.MainFormPoint = this.WindowState == FormWindowState.Normal
                                          ? this.Location
                                          : this.RestoreBounds.Location;
      }

      Config.Instance.Save();
    }

    /// <summary>
    /// Застосувати налаштування
    /// </summary>
    private void RestartServer()
    {
      // Settings are always saved. The server is restarted only if it is running; a stopped server
      // picks up the new settings on its next Start.
      this.SaveConfig(true);
      if (this.isRunning)
      {
        Program.Server.Restart();
        // Restart may change IsRunning, so the button states are refreshed afterwards.
        this.SetStartStopEnabled();
      }
    }

    /// <summary>
    /// Відображати кнопку збереження?
    /// </summary>
    private void SetSaveVisibility()
    {
      // Index 1 is tabSettings, so Save appears only while the settings tab is selected.
      this.btnSave.Visible = this.tcnMain.SelectedIndex == 1;
    }

    /// <summary>
    /// Встановити дозволи для кнопок запуску і зупинки
    /// </summary>
    private void SetStartStopEnabled()
    {
      // Start and Stop are always in opposite states, driven by IsRunning.
      this.btnStart.Enabled = !this.isRunning;
      this.btnStop.Enabled = this.isRunning;
    }

    #region Component Designer generated code
    /// <summary>
    /// Release the unmanaged resources
    /// </summary>
    /// <param name="disposing">A flag to indicate whether to also dispose the managed resources</param>
    protected override void Dispose(bool disposing)
    {
      // components holds notifyIcon and tmrCheckDBConn, so disposing it releases the tray icon and
      // the timer.
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Дизайнерський метод
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
      this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
      this.tcnMain = new System.Windows.Forms.TabControl();
      this.tabLog = new System.Windows.Forms.TabPage();
      this.txtLog = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
      this.tabSettings = new System.Windows.Forms.TabPage();
      this.panSettings = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.nudRequestTimeout = new ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown();
      this.lblRequestTimeout = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
      this.grbServerSettings = new ComponentFactory.Krypton.Toolkit.KryptonGroupBox();
      this.nudNovaSysQueryMeterCount = new ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown();
      this.lblNovaSysQueryMetersCount = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
      this.chbUseHttps = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
      this.chbExtendedLog = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
      this.nudMaxThreads = new ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown();
      this.lblPort = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
      this.lblMaxThreads = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
      this.txtPort = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
      this.grbAppSettings = new ComponentFactory.Krypton.Toolkit.KryptonGroupBox();
      this.chbAutostart = new RegistryControl();
      this.chbAutoConnect = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
      this.chbAutostartServer = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
      this.tmrCheckDBConn = new System.Windows.Forms.Timer(this.components);
      this.btnStop = new ComponentFactory.Krypton.Toolkit.KryptonButton();
      this.btnStart = new ComponentFactory.Krypton.Toolkit.KryptonButton();
      this.btnSave = new ComponentFactory.Krypton.Toolkit.KryptonButton();
      this.panButtons = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.tcnMain.SuspendLayout();
      this.tabLog.SuspendLayout();
      this.tabSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panSettings)).BeginInit();
      this.panSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grbServerSettings)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.grbServerSettings.Panel)).BeginInit();
      this.grbServerSettings.Panel.SuspendLayout();
      this.grbServerSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grbAppSettings)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.grbAppSettings.Panel)).BeginInit();
      this.grbAppSettings.Panel.SuspendLayout();
      this.grbAppSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panButtons)).BeginInit();
      this.panButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // notifyIcon
      // 
      this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
      this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
      this.notifyIcon.Text = "API сервер";
      this.notifyIcon.Visible = true;
      this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
      this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
      // 
      // tcnMain
      // 
      this.tcnMain.Controls.Add(this.tabLog);
      this.tcnMain.Controls.Add(this.tabSettings);
      this.tcnMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tcnMain.Location = new System.Drawing.Point(0, 0);
      this.tcnMain.Margin = new System.Windows.Forms.Padding(0);
      this.tcnMain.Name = "tcnMain";
      this.tcnMain.Padding = new System.Drawing.Point(0, 0);
      this.tcnMain.SelectedIndex = 0;
      this.tcnMain.Size = new System.Drawing.Size(684, 371);
      this.tcnMain.TabIndex = 3;
      this.tcnMain.SelectedIndexChanged += new System.EventHandler(this.tcnMain_SelectedIndexChanged);
      // 
      // tabLog
      // 
      this.tabLog.Controls.Add(this.txtLog);
      this.tabLog.Location = new System.Drawing.Point(4, 22);
      this.tabLog.Margin = new System.Windows.Forms.Padding(0);
      this.tabLog.Name = "tabLog";
      this.tabLog.Size = new System.Drawing.Size(676, 345);
      this.tabLog.TabIndex = 0;
      this.tabLog.Text = "Логування роботи ";
      this.tabLog.UseVisualStyleBackColor = true;
      // 
      // txtLog
      // 
      this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtLog.Location = new System.Drawing.Point(0, 0);
      this.txtLog.Multiline = true;
      this.txtLog.Name = "txtLog";
      this.txtLog.ReadOnly = true;
      this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.txtLog.Size = new System.Drawing.Size(676, 345);
      this.txtLog.TabIndex = 2;
      // 
      // tabSettings
      // 
      this.tabSettings.Controls.Add(this.panSettings);
      this.tabSettings.Location = new System.Drawing.Point(4, 22);
      this.tabSettings.Margin = new System.Windows.Forms.Padding(0);
      this.tabSettings.Name = "tabSettings";
      this.tabSettings.Size = new System.Drawing.Size(676, 345);
      this.tabSettings.TabIndex = 1;
      this.tabSettings.Text = "Конфігурація";
      this.tabSettings.UseVisualStyleBackColor = true;
      // 
      // panSettings
      // 
      this.panSettings.Controls.Add(this.nudRequestTimeout);
      this.panSettings.Controls.Add(this.lblRequestTimeout);
      this.panSettings.Controls.Add(this.grbServerSettings);
      this.panSettings.Controls.Add(this.grbAppSettings);
      this.panSettings.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panSettings.Location = new System.Drawing.Point(0, 0);
      this.panSettings.Name = "panSettings";
      this.panSettings.Size = new System.Drawing.Size(676, 345);
      this.panSettings.TabIndex = 0;
      // 
      // nudRequestTimeout
      // 
      this.nudRequestTimeout.AlwaysActive = false;
      this.nudRequestTimeout.Location = new System.Drawing.Point(554, 315);
      this.nudRequestTimeout.Margin = new System.Windows.Forms.Padding(0);
      this.nudRequestTimeout.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
      this.nudRequestTimeout.Name = "nudRequestTimeout";
      this.nudRequestTimeout.Size = new System.Drawing.Size(125, 22);
      this.nudRequestTimeout.TabIndex = 11;
      this.nudRequestTimeout.Visible = false;
      // 
      // lblRequestTimeout
      // 
      this.lblRequestTimeout.Location = new System.Drawing.Point(379, 315);
      this.lblRequestTimeout.Name = "lblRequestTimeout";
      this.lblRequestTimeout.Size = new System.Drawing.Size(108, 20);
      this.lblRequestTimeout.TabIndex = 27;
      this.lblRequestTimeout.Values.Text = "Таймаут запросу:";
      this.lblRequestTimeout.Visible = false;
      // 
      // grbServerSettings
      // 
      this.grbServerSettings.Location = new System.Drawing.Point(307, 15);
      this.grbServerSettings.Margin = new System.Windows.Forms.Padding(0);
      this.grbServerSettings.Name = "grbServerSettings";
      // 
      // grbServerSettings.Panel
      // 
      this.grbServerSettings.Panel.Controls.Add(this.nudNovaSysQueryMeterCount);
      this.grbServerSettings.Panel.Controls.Add(this.lblNovaSysQueryMetersCount);
      this.grbServerSettings.Panel.Controls.Add(this.chbUseHttps);
      this.grbServerSettings.Panel.Controls.Add(this.chbExtendedLog);
      this.grbServerSettings.Panel.Controls.Add(this.nudMaxThreads);
      this.grbServerSettings.Panel.Controls.Add(this.lblPort);
      this.grbServerSettings.Panel.Controls.Add(this.lblMaxThreads);
      this.grbServerSettings.Panel.Controls.Add(this.txtPort);
      this.grbServerSettings.Size = new System.Drawing.Size(350, 180);
      this.grbServerSettings.TabIndex = 28;
      this.grbServerSettings.Values.Heading = "Налаштування серверу";
      // 
      // nudNovaSysQueryMeterCount
      // 
      this.nudNovaSysQueryMeterCount.AlwaysActive = false;
      this.nudNovaSysQueryMeterCount.Location = new System.Drawing.Point(197, 81);
      this.nudNovaSysQueryMeterCount.Margin = new System.Windows.Forms.Padding(0);
      this.nudNovaSysQueryMeterCount.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
      this.nudNovaSysQueryMeterCount.Name = "nudNovaSysQueryMeterCount";
      this.nudNovaSysQueryMeterCount.Size = new System.Drawing.Size(125, 22);
      this.nudNovaSysQueryMeterCount.TabIndex = 25;
      this.nudNovaSysQueryMeterCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // lblNovaSysQueryMetersCount
      // 
      this.lblNovaSysQueryMetersCount.Location = new System.Drawing.Point(11, 81);
      this.lblNovaSysQueryMetersCount.Name = "lblNovaSysQueryMetersCount";
      this.lblNovaSysQueryMetersCount.Size = new System.Drawing.Size(176, 20);
      this.lblNovaSysQueryMetersCount.TabIndex = 26;
      this.lblNovaSysQueryMetersCount.Values.Text = "Кількість ТУ у запиті NovaSys:";
      // 
      // chbUseHttps
      // 
      this.chbUseHttps.Location = new System.Drawing.Point(15, 55);
      this.chbUseHttps.Name = "chbUseHttps";
      this.chbUseHttps.Size = new System.Drawing.Size(160, 20);
      this.chbUseHttps.TabIndex = 12;
      this.chbUseHttps.Values.Text = "Використовувати HTTPS";
      // 
      // chbExtendedLog
      // 
      this.chbExtendedLog.Location = new System.Drawing.Point(197, 55);
      this.chbExtendedLog.Name = "chbExtendedLog";
      this.chbExtendedLog.Size = new System.Drawing.Size(117, 20);
      this.chbExtendedLog.TabIndex = 13;
      this.chbExtendedLog.Values.Text = "Розширений лог";
      // 
      // nudMaxThreads
      // 
      this.nudMaxThreads.AlwaysActive = false;
      this.nudMaxThreads.Location = new System.Drawing.Point(197, 29);
      this.nudMaxThreads.Margin = new System.Windows.Forms.Padding(0);
      this.nudMaxThreads.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
      this.nudMaxThreads.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
      this.nudMaxThreads.Name = "nudMaxThreads";
      this.nudMaxThreads.Size = new System.Drawing.Size(125, 22);
      this.nudMaxThreads.TabIndex = 10;
      this.nudMaxThreads.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
      // 
      // lblPort
      // 
      this.lblPort.Location = new System.Drawing.Point(11, 3);
      this.lblPort.Name = "lblPort";
      this.lblPort.Size = new System.Drawing.Size(42, 20);
      this.lblPort.TabIndex = 21;
      this.lblPort.Values.Text = "Порт:";
      // 
      // lblMaxThreads
      // 
      this.lblMaxThreads.Location = new System.Drawing.Point(11, 29);
      this.lblMaxThreads.Name = "lblMaxThreads";
      this.lblMaxThreads.Size = new System.Drawing.Size(147, 20);
      this.lblMaxThreads.TabIndex = 24;
      this.lblMaxThreads.Values.Text = "Макс. кількість з\'єднань:";
      // 
      // txtPort
      // 
      this.txtPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txtPort.Location = new System.Drawing.Point(197, 3);
      this.txtPort.Name = "txtPort";
      this.txtPort.Size = new System.Drawing.Size(125, 23);
      this.txtPort.TabIndex = 9;
      // 
      // grbAppSettings
      // 
      this.grbAppSettings.Location = new System.Drawing.Point(20, 15);
      this.grbAppSettings.Margin = new System.Windows.Forms.Padding(0);
      this.grbAppSettings.Name = "grbAppSettings";
      // 
      // grbAppSettings.Panel
      // 
      this.grbAppSettings.Panel.Controls.Add(this.chbAutostart);
      this.grbAppSettings.Panel.Controls.Add(this.chbAutoConnect);
      this.grbAppSettings.Panel.Controls.Add(this.chbAutostartServer);
      this.grbAppSettings.Size = new System.Drawing.Size(250, 180);
      this.grbAppSettings.TabIndex = 27;
      this.grbAppSettings.Values.Heading = "Налаштування додатку ";
      // 
      // chbAutostart
      // 
      this.chbAutostart.AutoSize = true;
      this.chbAutostart.BackColor = System.Drawing.Color.Transparent;
      this.chbAutostart.Location = new System.Drawing.Point(15, 3);
      this.chbAutostart.Name = "chbAutostart";
      this.chbAutostart.RegistryCaption = "Автозавантаження додатку";
      this.chbAutostart.RegistryCaptionColor = System.Drawing.Color.Empty;
      this.chbAutostart.RegistryErrorText = "Неможливо встановити значення!\r\nЗапустіть програму від імені адміністратора.";
      this.chbAutostart.RegistryKey = "APIServer";
      this.chbAutostart.RegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\";
      this.chbAutostart.RegistryState = false;
      this.chbAutostart.RegistryValue = null;
      this.chbAutostart.Size = new System.Drawing.Size(177, 20);
      this.chbAutostart.TabIndex = 6;
      // 
      // chbAutoConnect
      // 
      this.chbAutoConnect.Location = new System.Drawing.Point(15, 29);
      this.chbAutoConnect.Name = "chbAutoConnect";
      this.chbAutoConnect.Size = new System.Drawing.Size(162, 20);
      this.chbAutoConnect.TabIndex = 7;
      this.chbAutoConnect.Values.Text = "Автологін до бази даних";
      // 
      // chbAutostartServer
      // 
      this.chbAutostartServer.Location = new System.Drawing.Point(15, 55);
      this.chbAutostartServer.Name = "chbAutostartServer";
      this.chbAutostartServer.Size = new System.Drawing.Size(129, 20);
      this.chbAutostartServer.TabIndex = 8;
      this.chbAutostartServer.Values.Text = "Автостарт серверу";
      // 
      // tmrCheckDBConn
      // 
      this.tmrCheckDBConn.Interval = 10000;
      this.tmrCheckDBConn.Tick += new System.EventHandler(this.tmrCheckDBConn_Tick);
      // 
      // btnStop
      // 
      this.btnStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnStop.AutoSize = true;
      this.btnStop.Enabled = false;
      this.btnStop.Location = new System.Drawing.Point(585, 9);
      this.btnStop.Name = "btnStop";
      this.btnStop.Size = new System.Drawing.Size(87, 24);
      this.btnStop.TabIndex = 0;
      this.btnStop.Values.Text = "Зупинити";
      this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
      // 
      // btnStart
      // 
      this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnStart.AutoSize = true;
      this.btnStart.Location = new System.Drawing.Point(494, 9);
      this.btnStart.Name = "btnStart";
      this.btnStart.Size = new System.Drawing.Size(82, 24);
      this.btnStart.TabIndex = 0;
      this.btnStart.Values.Text = "Запуск";
      this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
      // 
      // btnSave
      // 
      this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSave.AutoSize = true;
      this.btnSave.Location = new System.Drawing.Point(405, 9);
      this.btnSave.Name = "btnSave";
      this.btnSave.Size = new System.Drawing.Size(82, 24);
      this.btnSave.TabIndex = 0;
      this.btnSave.Values.Text = "Зберегти";
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // panButtons
      // 
      this.panButtons.Controls.Add(this.btnSave);
      this.panButtons.Controls.Add(this.btnStart);
      this.panButtons.Controls.Add(this.btnStop);
      this.panButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panButtons.Location = new System.Drawing.Point(0, 371);
      this.panButtons.Name = "panButtons";
      this.panButtons.Size = new System.Drawing.Size(684, 40);
      this.panButtons.TabIndex = 4;
      // 
      // Main
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(684, 411);
      this.Controls.Add(this.tcnMain);
      this.Controls.Add(this.panButtons);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(680, 230);
      this.Name = "Main";
      this.Text = "ecServer API";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
      this.Load += new System.EventHandler(this.Main_Load);
      this.Shown += new System.EventHandler(this.Main_Shown);
      this.SizeChanged += new System.EventHandler(this.Main_SizeChanged);
      this.tcnMain.ResumeLayout(false);
      this.tabLog.ResumeLayout(false);
      this.tabLog.PerformLayout();
      this.tabSettings.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.panSettings)).EndInit();
      this.panSettings.ResumeLayout(false);
      this.panSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grbServerSettings.Panel)).EndInit();
      this.grbServerSettings.Panel.ResumeLayout(false);
      this.grbServerSettings.Panel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grbServerSettings)).EndInit();
      this.grbServerSettings.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grbAppSettings.Panel)).EndInit();
      this.grbAppSettings.Panel.ResumeLayout(false);
      this.grbAppSettings.Panel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grbAppSettings)).EndInit();
      this.grbAppSettings.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.panButtons)).EndInit();
      this.panButtons.ResumeLayout(false);
      this.panButtons.PerformLayout();
      this.ResumeLayout(false);

    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.NotifyIcon notifyIcon;
    private System.Windows.Forms.TabControl tcnMain;
    private System.Windows.Forms.TabPage tabLog;
    private System.Windows.Forms.TabPage tabSettings;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel panSettings;
    private RegistryControl chbAutostart;
    private ComponentFactory.Krypton.Toolkit.KryptonCheckBox chbAutoConnect;
    private ComponentFactory.Krypton.Toolkit.KryptonCheckBox chbUseHttps;
    private ComponentFactory.Krypton.Toolkit.KryptonCheckBox chbAutostartServer;
    private ComponentFactory.Krypton.Toolkit.KryptonLabel lblPort;
    private ComponentFactory.Krypton.Toolkit.KryptonTextBox txtPort;
    private System.Windows.Forms.Timer tmrCheckDBConn;
    private ComponentFactory.Krypton.Toolkit.KryptonTextBox txtLog;
    /// <summary>
    /// btnStop is public, unlike the other buttons, so code outside the form can reach it.
    /// </summary>
    public ComponentFactory.Krypton.Toolkit.KryptonButton btnStop;
    private ComponentFactory.Krypton.Toolkit.KryptonButton btnStart;
    private ComponentFactory.Krypton.Toolkit.KryptonButton btnSave;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel panButtons;
    private ComponentFactory.Krypton.Toolkit.KryptonCheckBox chbExtendedLog;
    private ComponentFactory.Krypton.Toolkit.KryptonLabel lblMaxThreads;
    private ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown nudMaxThreads;
    private ComponentFactory.Krypton.Toolkit.KryptonGroupBox grbAppSettings;
    private ComponentFactory.Krypton.Toolkit.KryptonGroupBox grbServerSettings;
    private ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown nudRequestTimeout;
    private ComponentFactory.Krypton.Toolkit.KryptonLabel lblRequestTimeout;
    private ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown nudNovaSysQueryMeterCount;
    private ComponentFactory.Krypton.Toolkit.KryptonLabel lblNovaSysQueryMetersCount;
    #endregion
    #endregion
    #endregion
  }
}
