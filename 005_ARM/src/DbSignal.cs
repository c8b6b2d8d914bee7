/*
 * Maps one signal row to an object, saves it back through addSignal, and turns polled device
 * values into database calls. InitFields loads the fields from a row of v_signal and then asks
 * getdt for the time of the latest point. The polling side sets CurrentValue and then calls
 * CommitCurrentValue. That method picks one of two addtodata templates by protocol; for SK3
 * registers it hands the raw bytes to CommitSKValue, which builds one addtodata call per derived
 * value. NeedToRead and IsIntegrated decide which SK3 archive registers are worth requesting. The
 * serialization constructor and GetObjectData round-trip the stored fields under
 * "DbSignal."-prefixed keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using Npgsql;
using ARM.Commands.Signals;
using ARM.ScadaData;

namespace ARM
{
  [ Serializable ]
  public class DbSignal : DbTable, ISerializable
  {
    /// <summary>
    /// Values are fixed numbers so that QuantityRef read from the database can be cast straight to
    /// this enum.
    /// </summary>
    public enum QuantityType
    {
      NotSet = 0,
      Voltage = 10,
      Current = 20,
      Frequency = 30,
      Reading = 50
    }
    /// <summary> Ссылка на узел </summary>
    public int NodeRef { get; set; }
    /// <summary> Порядковый номер сигнала </summary>
    public int SortNum { get; set; }
    /// <summary>Ссылка на тип сигнала </summary>
    public int TypeSignalRef { get; set; }
    /// <summary> Ссылка на тип результата </summary>
    public int TypeResRef { get; set; }
    /// <summary> Значение коэффициента </summary>
    public double Koef { get; set; }
    public double BaseVal { get; set; }
    public double HighVal { get; set; }
    public double LowVal { get; set; }
    /// <summary> Ссылка на интервал опроса объекта, с которого он вычитывается </summary>
    public int IntervalRef { get; set; }
    public int QuantityRef { get; set; }
    /// <summary>
    /// A plain cast, so a QuantityRef with no matching member still comes through as an unnamed
    /// enum value instead of failing.
    /// </summary>
    public QuantityType Quantity => (QuantityType) QuantityRef;
    public int UnitRef { get; set; }
    public int RegNum { get; set; }
    public int DataTypeRef { get; set; }
    public int Ioa { get; set; }
    public int AlarmTimeout { get; set; }
    public int Status { get; set; }
    public int LinkSignalRef { get; set; }
    public int IntegrationRef { get; set; }

    /// <summary> Время последней принятой точки по сигналу</summary>
    public DateTime LastDataDate { get; set; }

    /// <summary>
    /// Placeholder {0} takes IntervalRef.
    /// </summary>
    private const string sqlGetInterval = "select val from sp_interval where idinterval = {0}";

    /// <summary> Интервал опроса сигнала </summary>
    public int Interval
    {
      // Runs the query on every read and keeps no cached copy, so each access costs one database
      // round trip.
      get { return Dm.GetNumberNE(sqlGetInterval, IntervalRef); }
    }

    /// <summary> Активность сигнала </summary>
    public bool Active { get { return Status == 1; } }
    /// <summary>  Значение сигнала </summary>
    public object CurrentValue { get; set; }
    
    /// <summary> Тип данных сигнала </summary>
    public Type DataType
    {
      get
      {
        // Only codes 0 to 3 map to concrete types; any other code gives object.
        switch (DataTypeRef)
        {
          case 0: return typeof(byte);
          case 1: return typeof(short);
          case 2: return typeof(int);
          case 3: return typeof(float);
          default: return typeof(object);
        }
      }
    }

    /// <summary>
    /// Direct cast of the stored reference, with no check that the value exists in SignalType.
    /// </summary>
    public SignalType TypeSignal { get { return (SignalType)TypeSignalRef; } }

    /// <summary>
    /// Decides whether this signal is requested in the next poll, and on every path it also resets
    /// LastDataDate to three days before today. The SK3 branch is reached only when IsIntegrated is
    /// true, and that already guarantees Device is not null.
    /// </summary>
    public bool NeedToRead
    {
      get
      {
        if (Active && IsIntegrated)
        {
          // RequestDeep is a TimeSpan; it sets how far back the archive may be asked for.
          var deep = Device.RequestDeep;
          if (Device.Protocol == DbDevice.Protocols.SK3)
          {
            if (RegNum == 56)
            {
              // Takes the latest day on which the device's regnum 8 signal has a point at exactly
              // 00, 06, 12 or 18 o'clock and adds one day. If there is no such day, it falls back
              // to current_date minus the request depth in days.
              var sqlQuery = @"select coalesce ((select max(dt)+interval '1 day' from (select dt::date from d_arcvalti where signalref = (select signalref from t_devicesignal ds, t_device d, t_signal s where iddevice = {0} and d.iddevice = ds.deviceref and s.idsignal = ds.signalref and regnum = 8) and date_part('hour',dt) in (0,6,12,18) and date_part('minute',dt) = 0 and date_part('second',dt)=0 group by dt::date) as t ), current_date - interval '{1} days')";
              var dt = Dm.GetDateTime(sqlQuery, Device.Id, deep.TotalDays);
              // Clamps the start to no earlier than the request depth. With a depth of 10 days and
              // no archive, dt becomes today minus 10 days.
              if (dt < DateTime.Today - deep) dt = DateTime.Today - deep;
              LastDataDate = DateTime.Today.AddDays(-3);
              // True only while the next expected day starts more than six hours before now. For
              // example, a last archived day of yesterday gives dt = today 00:00, which is true
              // after 06:00.
              return dt < DateTime.Now.AddHours(-6);
            }
            if (RegNum == 31)
            {
              LastDataDate = DateTime.Today.AddDays(-3);
              return true;
            }
          }
        }
        // Every other case, including SK3_Statistic devices, reduces to the Active flag.
        LastDataDate = DateTime.Today.AddDays(-3);
        return Active;
      }
    }

    /// <summary>
    /// Can be null; IsIntegrated treats a null device as not integrated.
    /// </summary>
    public DbDevice Device { get; set; }

    /// <summary> Размер данных </summary>
    public int ReadSize { get; set; }


    /// <summary> Всегда ли интегрируется хотя бы 1 раз в сутки </summary>
    public bool IsIntegrated
    {
      // Holds only for SK3 or SK3_Statistic devices and only for registers 56 and 31, the ones
      // CommitSKValue unpacks as multi-point archives.
      get
      {
        if (Device != null)
          if (Device.Protocol == DbDevice.Protocols.SK3 || Device.Protocol == DbDevice.Protocols.SK3_Statistic)
            return RegNum == 56 || RegNum == 31;
        return false;
      }
    }


    /// <summary>
    /// Hides the base constant of the same name; the constructor copies it into SqlGetRow so rows
    /// for this object are taken from v_signal.
    /// </summary>
    public new const string sqlGetRow =
      "select * from v_signal where idsignal = {0}";

    public DbSignal(DM dm)
      : base(dm)
    {
      SqlGetRow = sqlGetRow;
    }

    public override string ToString()
    {
      return Name;
    }

    public int SchemeRef { get; set; }

    public byte ReadMode { get; set; }

    public int DataSize { get; set; }
    /// <summary> Признак использования формулы в расчете значения сигнала </summary>
    public short UseFormula { get; set; }
    public string Formula { get; set; }

    /// <summary> Признак использования пароля в команде ТУ </summary>
    public short Usetupassw { get; set; }
    /// <summary> Пароль команды ТУ </summary>
    public string TUpassw { get; set; }
    public short UseArchive { get; set; }
    /// <summary> Ссылка на состояние объекта </summary>
    public int StateRef { get; set; }
    /// <summary> Дата создания объекта </summary>
    public DateTime Udt { get; set; }
    /// <summary> Глубина хранения объекта в часах </summary>
    public int ArcDepth { get; set; }
    /// <summary> Величина изменений для значений тревожных уставок </summary>
    public double AlarmArchiveTSval { get; set; }
    /// <summary> Глубина хранения объекта для тревожных уставок в часах </summary>
    public int AlarmArchiveDepth { get; set; }
    /// <summary> Ссылка на тип объекта </summary>
    public int UoTypeRef { get; set; }
    /// <summary> Интервал времени расчета сигнала по формуле </summary>
    public int FormulaPeriod { get; set; }

    /// <summary>
    /// Returns the distinct positive schemeref values of the given signals. Entries that are not
    /// integers are dropped before the id list is built, so ["5","x","7"] becomes "5,7".
    /// </summary>
    public static List<string> GetSchemas(DM localDm, List<string> signalList)
    {
      var varlist = string.Join(",", signalList.Where(s => { int n; return int.TryParse(s, out n); }).ToArray());
      var result = localDm.GetStringNE("select schemeref from t_signal where schemeref > 0 and idsignal in ({0}) group by schemeref",varlist);
      // The reply is split on commas with empty entries removed, so an empty reply gives an empty
      // list.
      return result.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    /// <summary> Инициализация </summary>
    public override bool InitFields(DataRow row)
    {
      // Cleared first so that, after a call, LastException only holds a failure from this call.
      LastException = null;
      // Any column with a different type than the cast, or any missing column, throws and makes
      // the method return false. The fields assigned before the failure keep their new values.
      try
      {
        Id = (int)row["idsignal"];
        NodeRef = (int)row["noderef"];
        SortNum = (int)row["sortnum"];
        TypeSignalRef = (int)row["typesignalref"];
        Name = (string)row["namesignal"];
        TypeResRef = (int)row["typeresref"];
        Koef = (double)row["koef"];
        // The limit values are nullable in the row; a missing value becomes NaN rather than 0, so
        // an unset limit cannot be mistaken for a real zero.
        BaseVal = row["baseval"] is DBNull ? double.NaN : (double)row["baseval"];
        LowVal = row["lowval"] is DBNull ? double.NaN : (double)row["lowval"];
        HighVal = row["highval"] is DBNull ? double.NaN : (double)row["highval"];
        IntervalRef = (int)row["intervalref"];
        QuantityRef = (int)row["quantityref"];
        UnitRef = (int)row["unitref"];
        RegNum = row["regnum"] is DBNull ? 0 : (int)row["regnum"];
        // The column is read as short but stored in an int property.
        DataTypeRef = (short)row["datatyperef"];
        Ioa = (int)row["ioa"];
        // A missing timeout becomes -1.
        AlarmTimeout = row["alarmtimeout"] is DBNull ? -1 : (int)row["alarmtimeout"];
        Status = (short)row["status"];
        LinkSignalRef = row["linksignalref"] is DBNull ? 0 : (int)row["linksignalref"];
        IntegrationRef = (short)row["integrationref"];
        // Gives the field a value before the getdt query, which may throw.
        LastDataDate = DateTime.Now;
        UseFormula = (short)row["useformula"];
        Formula = row["formula"] is DBNull ? string.Empty : (string)row["formula"];
        Usetupassw = (short)row["usetupassw"];
        TUpassw = row["tupassw"] is DBNull ? string.Empty : (string)row["tupassw"];
        UseArchive = (short)row["usearchive"];
        StateRef = (int)row["stateref"];
        Udt = (DateTime)row["udt"];
        ArcDepth = (int)row["arcdepth"];
        AlarmArchiveTSval = row["alarmarchivetsval"] is DBNull ? 0d : (double)row["alarmarchivetsval"];
        AlarmArchiveDepth = (int)row["alarmarchivedepth"];
        UoTypeRef = (int)row["uo_type_ref"];
        FormulaPeriod = (int)row["formulaperiod"];
        SchemeRef = (int)row["schemeref"];
        ReadMode = 3;//в комбайне задания на опрос больше не передаются  - всегда запрашиваем все существующие сигналы и сами фильтруем
        // Follows from DataType: 1 byte for code 0, 2 for code 1, and 4 for codes 2 and 3.
        DataSize = Marshal.SizeOf(DataType);
        // Replaces the provisional Now with the time that getdt returns for this signal id.
        LastDataDate = Dm.GetDateTime("select getdt({0},null)", Id);
        return true;
      }
      catch (Exception ex)
      {
        LastException = ex;
        return false;
      }
    }

    /// <summary> Добавление в базу </summary>
    public override bool CommitInsert()
    {
      try
      {
        // Numeric fields are converted to strings with ToString before the call. Formula and
        // TUpassw are passed as they are, and FormulaPeriod stays an int.
        addSignal.InsertSignal(Dm, Id, NodeRef, SortNum.ToString(), TypeSignalRef.ToString(), Name, Koef.ToString(), BaseVal.ToString(), HighVal.ToString(), LowVal.ToString(), IntervalRef.ToString(), IntegrationRef.ToString(), QuantityRef.ToString(), UnitRef.ToString(), RegNum.ToString(), DataTypeRef.ToString(), Status.ToString(), Ioa.ToString(), AlarmTimeout.ToString(), LinkSignalRef.ToString(), UseFormula.ToString(), Formula, Usetupassw.ToString(), TUpassw, UseArchive.ToString(), StateRef.ToString(), ArcDepth.ToString(), AlarmArchiveTSval.ToString(), AlarmArchiveDepth.ToString(), FormulaPeriod);
        return true;
      }
      catch (Exception ex)
      {
        LastException = ex;
        return false;
      }
    }

    /// <summary> Обновление базы </summary>
    public override bool CommitUpdate()
    {
      try
      {
        // Carries the same values as the insert except NodeRef, which this call does not send.
        addSignal.UpdateSignal(Dm, Id, SortNum.ToString(), TypeSignalRef.ToString(), Name, Koef.ToString(), BaseVal.ToString(), HighVal.ToString(), LowVal.ToString(), IntervalRef.ToString(), IntegrationRef.ToString(), QuantityRef.ToString(), UnitRef.ToString(), RegNum.ToString(), DataTypeRef.ToString(), Status.ToString(), Ioa.ToString(), AlarmTimeout.ToString(), LinkSignalRef.ToString(), UseFormula.ToString(), Formula, Usetupassw.ToString(), TUpassw, UseArchive.ToString(), StateRef.ToString(), ArcDepth.ToString(), AlarmArchiveTSval.ToString(), AlarmArchiveDepth.ToString(), FormulaPeriod);
        return true;
      }
      catch (Exception ex)
      {
        LastException = ex;
        return false;
      }
    }

    /// <summary> Удаление из базы </summary>
    public override bool CommitDelete()
    {
      try
      {
        // The last argument is passed as null.
        addSignal.DeleteSignal(Dm, Id, null);
        return true;
      }
      catch (Exception ex)
      {
        LastException = ex;
        return false;
      }
    }

    /// <summary> Новый параметр записывается без диалога </summary>
    public override bool New(IWin32Window owner)
    {
      // The owner window is ignored; the record is written directly.
      return CommitInsert();
    }

    /// <summary> Изменения параметра записываются без диалога </summary>
    public override bool Edit(IWin32Window owner)
    {
      return CommitUpdate();
    }

    /// <summary>
    /// Placeholders: {0} device ASDU, {1} IOA, {2} timestamp, {3} value.
    /// </summary>
    private const string sqlAddToData = "select addtodata({0},{1},'{2}',{3});";
    /// <summary>
    /// Placeholders: {0} device ASDU, {1} timestamp, {2} value, {3} device id, {4} register number.
    /// The IOA is looked up from that device's signal with the given regnum, so the order differs
    /// from sqlAddToData.
    /// </summary>
    public const string sqlAddToDataByRegNum =
      "select addtodata({0},(select ioa from t_devicesignal ds, t_device d, t_signal s where iddevice = {3} and d.iddevice = ds.deviceref and s.idsignal = ds.signalref and regnum = {4}),'{1}',{2});";

    #region Методы пересчета данных

    /// <summary>
    /// Writes CurrentValue for the given device and stores the generated SQL in LastSql. Returns
    /// false with no SQL when there is no value, and false with LastException set when formatting
    /// or execution throws.
    /// </summary>
    public bool CommitCurrentValue(DbDevice dev)
    {
      if (CurrentValue == null)
        return false;
      try
      {
        string sql = sqlAddToData;
        // Z5RNet stamps the value with LastDataDate, while Granit below uses the current time.
        // Both format it with FormatValueV3 and resolve the IOA by RegNum.
        if(dev.Protocol == DbDevice.Protocols.Z5RNet)
        {
          sql = sqlAddToDataByRegNum;
          LastSql = string.Format(sql, dev.Asdu, LastDataDate.ToString(MainVar.cDTimeMiSec), MainVar.FormatValueV3(CurrentValue), dev.Id, RegNum);
       }
        else if (dev.Protocol == DbDevice.Protocols.Granit)
        {
          sql = sqlAddToDataByRegNum;
          LastSql = string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValueV3(CurrentValue), dev.Id, RegNum);
        }
        else if ((dev.Protocol == DbDevice.Protocols.SK3 || dev.Protocol == DbDevice.Protocols.SK3_Statistic) && (RegNum == 2 || RegNum == 48
             || RegNum == 32 || RegNum == 56 || RegNum == 1 || RegNum == 31 || RegNum == 22)) //1 - регистры состояния, 2 - текущие параметры
        {
          // For these SK3 registers one reading expands into several rows, so the result is a
          // multi-line script rather than a single call.
          LastSql = CommitSKValue(dev);
        }
        else
          LastSql = string.Format(sql, dev.Asdu, Ioa, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(CurrentValue));
        // The first argument is passed as false.
        Dm.ExecCommand(false, LastSql);
        return true;
      }
      catch (Exception ex)
      {
        LastException = ex;
        return false;
      }
    }


    /// <summary>
    /// Expects CurrentValue to be a byte[]. Any other type leaves regbytes null, and the first
    /// index throws, which CommitCurrentValue catches. Each derived value becomes one addtodata
    /// line keyed by a target regnum on the same device. The builder starts with an empty line.
    /// </summary>
    string CommitSKValue(DbDevice dev)
    {
      string sql = sqlAddToDataByRegNum;
      byte[] regbytes = CurrentValue as byte[];
      var sb = new System.Text.StringBuilder();
      sb.AppendLine();
      // Bits 0 to 4 go to regnums 11 to 15. For example, 165 (binary 10100101) gives 1, 0, 1, 0,
      // 0.
      if (RegNum == 1) //регистры состояния
      {
        byte regByte = regbytes[0];
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(regByte & 1), dev.Id, 11));//состояния вводов защиты
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 2) >> 1), dev.Id, 12));
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 4) >> 2), dev.Id, 13));
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 8) >> 3), dev.Id, 14));
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 16) >> 4), dev.Id, 15));
        // For SK3_D, bits 5 and 6 go separately to 16 and 17; 165 gives 1 and 0. Other models send
        // the two-bit field of bits 5 and 6 (0 to 3) to 16 and bit 7 to 17; 165 gives 1 and 1.
        if (dev.Denom == "SK3_D")
        {
          sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 32) >> 5), dev.Id, 16));
          sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 64) >> 6), dev.Id, 17));
        }
        else
        {
          sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 96) >> 5), dev.Id, 16));
          sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((regByte & 128) >> 7), dev.Id, 17));
        }
      }
      // A separate if, so register 1 is handled above and falls through the whole chain below
      // without matching.
      if (RegNum == 2) //регистры текущих параметров
      {
        double val = regbytes[6]; //темп
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 1));
        // Offset by 40, so a raw byte of 65 stores 25.
        val = regbytes[8] - 40;
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 2));
        // Scaled by one tenth: 123 stores 12.3.
        val = regbytes[10] / 10d;
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 3)); //ток нагрузки
        val = regbytes[12] / 10d; //уровень ЭЛОУ
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 4));
      }
      else if (RegNum == 48) //регистры центров переключения 0x30
      {
        double val = regbytes[7]; //темп
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 5));
        val = regbytes[9]; //ЭЛОУ
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 6));
        // Offset by 50, so a raw byte of 70 stores 20.
        val = regbytes[11] - 50; //температура кабеля
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 7));
        // Goes through the potential decoding, so 255 yields NaN and bytes above 120 give negative
        // values.
        val = SK3_Byte2Potential(regbytes[13]); //Выравнивание потенциала по сравнению со слабым грунтом
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 8)); //Выравнивание потенциала
      }
      else if (RegNum == 32) //регистр текущих параметров ток и напряжение на кабеле 0х20
      {
        double val = regbytes[0]; //режим работы
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 9));
        // Mode byte 3 makes the value negative. Byte 45 gives -4.5, and 130 decodes to -1.0 and
        // stays -1.0. Any other mode stores the raw byte, so 45 stays 45.
        if (regbytes[0] == 3) //если компенсация
          val = -Math.Abs(SK3_Byte2Potential(regbytes[1])); //отрицательный режим запита
        else
          val = regbytes[1];//положительный режим запита 
        sb.AppendLine(string.Format(sql, dev.Asdu, DateTime.Now.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val), dev.Id, 10));
      }
      else if (RegNum == 56) //регистр значений за 6 часовой период (за сутки 4 записи) 0x38
      {
        // Byte 0 is skipped. Bytes 1 to 3 hold year (offset 2000), month and day, and a bad date
        // throws. Then come three blocks of four values, one for each of 00, 06, 12 and 18
        // o'clock.
        int bytePos = 1; //позиция байта в ответе
        var date = new DateTime(2000 + regbytes[bytePos], regbytes[bytePos+1], regbytes[bytePos+2]);
        bytePos += 3;
        double data;
        data = regbytes[bytePos++];//1 блок Ток защитного заземления
        // 255 marks an empty slot and is never stored. The first slot of each block is stored
        // without a time check, while the later slots are stored only when their hour has already
        // passed.
        if(data != 255)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 6));
        data = regbytes[bytePos++];
        // For example, with today's date and the clock at 10:00, only the 00:00 and 06:00 slots
        // are written.
        if(data != 255 && date.AddHours(6) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(6).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 6));
        data = regbytes[bytePos++];
        if (data != 255 && date.AddHours(12) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(12).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 6));
        data = regbytes[bytePos++];
        if (data != 255 && date.AddHours(18) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(18).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 6));
        data = regbytes[bytePos++];//2 блок Ток компенсации
        if (data != 255)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 5));
        data = regbytes[bytePos++];
        if (data != 255 && date.AddHours(6) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(6).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 5));
        data = regbytes[bytePos++];
        if (data != 255 && date.AddHours(12) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(12).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 5));
        data = regbytes[bytePos++];
        if (data != 255 && date.AddHours(18) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(18).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 5));
        // The third block is decoded as potentials, so the empty marker shows up as NaN instead of
        // 255.
        data = SK3_Byte2Potential(regbytes[bytePos++]); //3 блок Потенциалы
        if (!double.IsNaN(data))
          sb.AppendLine(string.Format(sql, dev.Asdu, date.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 8));
        data = SK3_Byte2Potential(regbytes[bytePos++]);
        if (!double.IsNaN(data) && date.AddHours(6) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(6).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 8));
        data = SK3_Byte2Potential(regbytes[bytePos++]);
        if (!double.IsNaN(data) && date.AddHours(12) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(12).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 8));
        data = SK3_Byte2Potential(regbytes[bytePos++]);
        if (!double.IsNaN(data) && date.AddHours(18) < DateTime.Now)
          sb.AppendLine(string.Format(sql, dev.Asdu, date.AddHours(18).ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(data), dev.Id, 8));
      }
      else if (RegNum == 31)//Регистр архива по времени 0x1f
      {
        // Layout: bytes 0 to 2 hold the date, byte 3 the record count, then four bytes per record
        // (hour, minute, an unused byte, and the state value). With a count of 2, records occupy
        // bytes 4 to 11.
        int i = 0;
        var startArchDt = new DateTime(2000 + regbytes[i], regbytes[i+1], regbytes[i+2]);
        i+=3;
        byte recCount = regbytes[i++];
        for (int j = 0; j < recCount; j++)
        {
          byte hour = regbytes[i++];
          byte minute = regbytes[i++];
          byte ms = regbytes[i++];
          var dtindex = i;
          byte val = regbytes[i++];
          // An hour or minute of 255 ends the list early, even if recCount promises more records.
          if (hour == 255 || minute == 255)
            break;
          // Adds the offset of the value byte as milliseconds, so records with the same hour and
          // minute still get distinct timestamps.
          var dt = startArchDt.AddMinutes(minute).AddHours(hour).AddMilliseconds(dtindex);
          // Skips records stamped later than the start of tomorrow.
          if (dt > DateTime.Today.AddDays(1))
            continue;
          // The state byte is split into regnums 11 to 17 with the same bit layout as register 1,
          // but stamped with the archive time.
          sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue(val & 1), dev.Id, 11));//состояния вводов защиты
          sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 2) >> 1), dev.Id, 12));
          sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 4) >> 2), dev.Id, 13));
          sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 8) >> 3), dev.Id, 14));
          sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 16) >> 4), dev.Id, 15));
          if (dev.Denom == "SK3_D")
          {
            sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 32) >> 5), dev.Id, 16));
            sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 64) >> 6), dev.Id, 17));
          }
          else
          {
            sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 96) >> 5), dev.Id, 16));
            sb.AppendLine(string.Format(sql, dev.Asdu, dt.ToString(MainVar.cDTimeMiSec), MainVar.FormatValue((val & 128) >> 7), dev.Id, 17));
          }
        }
      }
      else if (RegNum == 22)//Регистр времени
      {
        int i = 0;
        // Bytes 0 to 2 hold hour, minute and second; bytes 3 to 5 hold year (offset 2000), month
        // and day.
        var dt = new DateTime(2000 + regbytes[i+3], regbytes[i+4], regbytes[i+5], regbytes[i], regbytes[i+1], regbytes[i+2]);
        // Positive when the device clock is ahead of this machine.
        dev.TimeDiff = dt - DateTime.Now;
        // The offset is passed on only when it exceeds SyncDiff; otherwise 0 is sent. For example,
        // a device 30 s ahead with SyncDiff 10 s sends 30, while 5 s sends 0.
        var diff = Math.Abs(dev.TimeDiff.TotalSeconds) > dev.SyncDiff.TotalSeconds ? dev.TimeDiff.TotalSeconds : 0;
        dev.SendInternalTS(0xF20000, diff);
      }
      // For register 22 nothing is appended, so the result holds only the leading empty line.
      return sb.ToString();
    }

    /// <summary>
    /// 255 means no value. Bytes 121 to 254 are negative tenths above 120, and bytes up to 120 are
    /// positive tenths. For example, 130 gives -1.0 and 45 gives 4.5.
    /// </summary>
    public static double SK3_Byte2Potential(byte valByte)
    {
      if (valByte == 255) return double.NaN;
      if (valByte > 120) return -(valByte - 120) / 10d;
      return valByte / 10d;
    }

    /// <summary>
    /// Takes the magnitude times ten and drops the fraction and the sign; 4.56 and -4.56 both give
    /// 45.
    /// </summary>
    public static byte SK3_Potential2Byte(DbDevice dev, double in_val)
    {
      return (byte)(Math.Abs(in_val) * 10);
    }

    /// <summary>
    /// Queues every event-log record with this event type and this signal's id as objval for the
    /// device. The not-in filter skips records already queued for that device, so repeated calls
    /// add no duplicates.
    /// </summary>
    public bool CommitSendEvent(DbDevice activeDevice, DbAlarmLog change)
    {
      try
      {
        Dm.ExecCommand(false, "insert into d_event_send (recordref,deviceref) select idrecord, {0} from d_eventlog " +
                              " where eventtype = {1} and objval = {2} and idrecord not in (select recordref from d_event_send where deviceref = {0})", activeDevice.Id, (int)change.Type, Id);
        return true;
      }
      catch (Exception ex)
      {
        LastException = ex;
        return false;
      }
    }

    #endregion

    #region Constructor & ComVar

    /// <summary>
    /// Every key except ArcDepth must be present, since the typed getters throw on a missing key.
    /// </summary>
    public DbSignal(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      NodeRef = info.GetInt32("DbSignal.NodeRef");
      SortNum = info.GetInt32("DbSignal.SortNum");
      TypeSignalRef = info.GetInt32("DbSignal.TypeSignalRef");
      TypeResRef = info.GetInt32("DbSignal.TypeResRef");
      Koef = info.GetDouble("DbSignal.Koef");
      BaseVal = info.GetDouble("DbSignal.BaseVal");
      HighVal = info.GetDouble("DbSignal.HighVal");
      LowVal = info.GetDouble("DbSignal.LowVal");
      IntervalRef = info.GetInt32("DbSignal.IntervalRef");
      IntegrationRef = info.GetInt32("DbSignal.IntegrationRef");
      QuantityRef = info.GetInt32("DbSignal.QuantityRef");
      UnitRef = info.GetInt32("DbSignal.UnitRef");
      RegNum = info.GetInt32("DbSignal.RegNum");
      DataTypeRef = info.GetInt32("DbSignal.DataTypeRef");
      Ioa = info.GetInt32("DbSignal.Ioa");
      AlarmTimeout = info.GetInt32("DbSignal.AlarmTimeout");
      LinkSignalRef = info.GetInt32("DbSignal.LinkSignalRef");
      Status = info.GetInt32("DbSignal.Status");
      UseFormula = info.GetInt16("DbSignal.UseFormula");
      Formula = info.GetString("DbSignal.Formula");
      Usetupassw = info.GetInt16("DbSignal.Usetupassw");
      TUpassw = info.GetString("DbSignal.TUpassw");
      UseArchive = info.GetInt16("DbSignal.UseArchive");
      StateRef = info.GetInt32("DbSignal.StateRef");
      Udt = info.GetDateTime("DbSignal.Udt");
      AlarmArchiveDepth = info.GetInt32("DbSignal.AlarmArchiveDepth");
      AlarmArchiveTSval = info.GetDouble("DbSignal.AlarmArchiveTSval");
      SchemeRef = info.GetInt32("DbSignal.SchemeRef");
      // ArcDepth is read by scanning the entries, so a stream without that key leaves it at 0
      // instead of throwing.
      foreach (SerializationEntry entry in info) if (entry.Name == "DbSignal.ArcDepth") ArcDepth = Convert.ToInt32(entry.Value);
      UoTypeRef = info.GetInt32("DbSignal.UoTypeRef");
      FormulaPeriod = info.GetInt32("DbSignal.FormulaPeriod");
    }

    /// <summary>
    /// Writes the same key names the serialization constructor reads. Formula and TUpassw must not
    /// be null here because GetType is called on them; InitFields sets them to empty strings when
    /// the row has no value.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("DbSignal.NodeRef", NodeRef, NodeRef.GetType());
    info.AddValue("DbSignal.SortNum", SortNum, SortNum.GetType());
    info.AddValue("DbSignal.TypeSignalRef", TypeSignalRef, TypeSignalRef.GetType());
    info.AddValue("DbSignal.TypeResRef", TypeResRef, TypeResRef.GetType());
    info.AddValue("DbSignal.Koef", Koef, Koef.GetType());
    info.AddValue("DbSignal.BaseVal", BaseVal, BaseVal.GetType());
    info.AddValue("DbSignal.HighVal", HighVal, HighVal.GetType());
    info.AddValue("DbSignal.LowVal", LowVal, LowVal.GetType());
    info.AddValue("DbSignal.IntervalRef", IntervalRef, IntervalRef.GetType());
    info.AddValue("DbSignal.IntegrationRef", IntegrationRef, IntegrationRef.GetType());
    info.AddValue("DbSignal.QuantityRef", QuantityRef, QuantityRef.GetType());
    info.AddValue("DbSignal.UnitRef", UnitRef, UnitRef.GetType());
    info.AddValue("DbSignal.RegNum", RegNum, RegNum.GetType());
    info.AddValue("DbSignal.DataTypeRef", DataTypeRef, DataTypeRef.GetType());
    info.AddValue("DbSignal.Ioa", Ioa, Ioa.GetType());
    info.AddValue("DbSignal.AlarmTimeout", AlarmTimeout, AlarmTimeout.GetType());
    info.AddValue("DbSignal.LinkSignalRef", LinkSignalRef, LinkSignalRef.GetType());
    info.AddValue("DbSignal.Status", Status, Status.GetType());
    info.AddValue("DbSignal.UseFormula", UseFormula, UseFormula.GetType());
    info.AddValue("DbSignal.Formula", Formula, Formula.GetType());
    info.AddValue("DbSignal.Usetupassw", Usetupassw, Usetupassw.GetType());
    info.AddValue("DbSignal.TUpassw", TUpassw, TUpassw.GetType());
    info.AddValue("DbSignal.UseArchive", UseArchive, UseArchive.GetType());
    info.AddValue("DbSignal.StateRef", StateRef, StateRef.GetType());
    info.AddValue("DbSignal.Udt", Udt, Udt.GetType());
    info.AddValue("DbSignal.AlarmArchiveDepth", AlarmArchiveDepth, AlarmArchiveDepth.GetType());
    info.AddValue("DbSignal.AlarmArchiveTSval", AlarmArchiveTSval, AlarmArchiveTSval.GetType());
    info.AddValue("DbSignal.SchemeRef", SchemeRef, SchemeRef.GetType());
    info.AddValue("DbSignal.ArcDepth", ArcDepth, ArcDepth.GetType());
    info.AddValue("DbSignal.UoTypeRef", UoTypeRef, UoTypeRef.GetType());
    info.AddValue("DbSignal.FormulaPeriod", FormulaPeriod, FormulaPeriod.GetType());
    }



    #endregion
  }
}
