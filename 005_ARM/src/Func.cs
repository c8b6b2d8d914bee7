using System;
using System.Collections;
using System.Linq;

namespace ARM
{
    /// <summary>
    /// Script-callable functions for scheme diagrams. Numeric arguments arrive as double and are
    /// cast to int or short where an integer is needed, so fractional parts are dropped.
    /// </summary>
    public static class Func
    {
        /// <summary>
        /// Returned by GetState and GetStateTS when no state can be looked up. SetTS(id, denom)
        /// compares against it after a cast to int.
        /// </summary>
        private const int ErrorState = -111;
        /// <summary>
        /// Start times keyed by element object, created on the first StartWait. Each holds
        /// milliseconds since midnight as an int.
        /// </summary>
        private static Hashtable waitHt;

        /// <summary>
        /// Dynamic: Установить значение ТИ. Синтаксис: SetTI(element, val) val - значение ТИ.
        /// </summary>
        public static bool SetTI(object ele, double val)
        {
            if (ele != null && ele is Ele && ((Ele)ele).SignType == SignalType.TI)
            {
                Ele e = (Ele)ele;
                e.SetData(val, e.LastDt, 107);
                return true;
            }
            return false;
        }
        /// <summary>
        /// ТУ автоматическое. Синтаксис: SetTU(id, val) где: id - код сигнала, val - команда ТУ.
        /// </summary>
        public static bool SetTU(double id, double val)
        {
            // Stays -1 only when the current form is not an fShowScheme. If the path is not an
            // integer, TryParse sets it to 0.
            int schKod = -1;
            if (ScadaVar.curSchemeForm != null && ScadaVar.curSchemeForm is fShowScheme)
            {
                string s = ((fShowScheme)ScadaVar.curSchemeForm).Control.getSchemePath();
                if (int.TryParse(s, out schKod)) { }
            }
             // Writes only when the value differs from what GetVal_TU returns. Sending the value
             // already stored returns false.
             if (val != MainVar.localDM.GetDoubleV2("select {2}GetVal_TU({0},{1})", new object[] { id, ScadaVar.DefaultManualAlarmTimeout, MainVar.FuncPrefix })) // если значение в БД отличается от задаваемого
             {
                // MS databases run the procedure with exec, others select it as a function. The
                // argument order is the same for both.
                if (MainVar.localDM.ExecCommand(MainVar.cDB_TYPE == "MS" ? "exec {5}Set_TU {0},{1},null,{2},{3},{4}" : "select {5}Set_TU({0},{1},null,{2},{3},{4})"
                    ,id, val, (short)107, MainVar.UserInfo.userId, schKod, MainVar.FuncPrefix)) return true;
             }
             return false;
        }
        /// <summary>
        /// Получить значение ТУ из БД. Синтаксис: GetTU(id) где: id - код сигнала.
        /// </summary>
        public static double GetTU(double id)
        {
            // Reads GetLast_TU directly, with none of the time window that GetVal applies to TU.
            return MainVar.localDM.GetDoubleV2("select val from GetLast_TU({0})", new object[] { id });
        }
        /// <summary>
        /// ТС автоматическое. Синтаксис: SetTS(id, val) где: id - код сигнала, val - команда ТС.
        /// </summary>
        public static bool SetTS(double id, double val)
        {
            int schKod = -1;
            if (ScadaVar.curSchemeForm != null && ScadaVar.curSchemeForm is fShowScheme)
            {
                string s = ((fShowScheme)ScadaVar.curSchemeForm).Control.getSchemePath();
                if (int.TryParse(s, out schKod)) { }
            }
            // Unlike SetTU, this writes without comparing against the stored value.
            if (MainVar.localDM.ExecCommand(MainVar.cDB_TYPE == "MS" ? "exec {5}Set_TS {0},{1},null,{2},{3},{4}" : "select {5}Set_TS({0},{1},null,{2},{3},{4})"
                   , id, val, (short)107, MainVar.UserInfo.userId, schKod, MainVar.FuncPrefix)) return true;
            return false;
        }

        /// <summary>
        /// ТС автоматическое. Синтаксис: SetTS(id, denom) где: id - код сигнала, denom - имя состояния.
        /// </summary>
        public static bool SetTS(double id, string denom)
        {
            int schKod = -1;
            Ele e = null;
            if (ScadaVar.curSchemeForm != null && ScadaVar.curSchemeForm is fShowScheme)
            {
                string s = ((fShowScheme)ScadaVar.curSchemeForm).Control.getSchemePath();
                if (int.TryParse(s, out schKod)) { }

                // The state name is resolved on the scheme's selected element, not on the signal
                // id. With no selection the call returns false.
                e = (((fShowScheme)ScadaVar.curSchemeForm).Control.s).selEle;
            }
            if (e == null) return false;

            double val = GetState(e, denom);
            // The state list is looked up by name, so an unknown element yields ErrorState and
            // nothing is written.
            if ((int)val == ErrorState) return false; 
            if (MainVar.localDM.ExecCommand(MainVar.cDB_TYPE == "MS" ? "exec {5}Set_TS {0},{1},null,{2},{3},{4}" : "select {5}Set_TS({0},{1},null,{2},{3},{4})"
                   , id, val, (short)107, MainVar.UserInfo.userId, schKod, MainVar.FuncPrefix)) return true;
            return false;
        }
        /// <summary>
        /// Получить значение по SignalId. Синтаксис: GetVal(sId).
        /// </summary>
        public static double GetVal(string sId)
        {
            // Single quotes are doubled so sId is embedded as a literal. An unknown id gives null,
            // and the method returns NaN.
            object o = MainVar.localDM.GetObjectEx("select typesignal from v_signal where sId='" + (sId ?? "").Replace("'", "''") + "'", new object[] { });
            if (o != null)
            {
                SignalType st = Ele.typeToEnum(o.ToString());
                int id, ch;
                id = ScadaVar.ParseSignalId(sId, out ch);

                switch (st)
                {
                    case SignalType.TI: return MainVar.localDM.GetDoubleNEv2("select val from GetLast_Tx({0},null,0,{1})", new object[] { id, ch });
                    case SignalType.TS: return MainVar.localDM.GetDoubleNEv2("select val from GetLast_Tx({0},null,0,{1})", new object[] { id, ch });
                    case SignalType.TU:
                        {
                            // TU reads pass a time of now minus DefaultManualAlarmTimeout seconds.
                            // For example, 60 gives one minute back. TI and TS pass null there.
                            string t1 = MainVar.DateToDateTimeFormat(DateTime.Now.AddSeconds(-ScadaVar.DefaultManualAlarmTimeout));
                            return MainVar.localDM.GetDoubleNEv2("select val from GetLast_Tx({0},{2},0,{1})", new object[] { id, ch, t1 });
                        }
                }
            }
            // Also reached for signal types other than TI, TS and TU.
            return double.NaN;
        }
        public static double GetDataById(double id, double ch)
        {
            return MainVar.localDM.GetDoubleNEv2("select val from GetLast_Tx({0},null,0,{1})", new object[] { (int)id, (int)ch });
        }
        /// <summary>
        /// Получить количество ограничений в текущей схеме. Синтаксис: TranspCount(element, trType). trType = 0/1/2 - тип ограничения.
        /// </summary>
        public static double TranspCount(object ele, double trType)
        {
            // Returns 0 for non-Ele arguments, when the owner's Owner is not a SchemeControl, and
            // whenever ShowTransparant is true.
            if (ele is Ele)
            {
                SchemeControl owner = (ele as Ele).owner.Owner as SchemeControl;
                if (owner != null)
                {
                    if (!owner.ShowTransparant) // если ограничения на схеме"НЕ РАЗРЕШЕНО ПОКАЗЫВАТЬ"
                    {
                        if (trType > 0) // вернем количество активных ограничений по типу
                        {
                            int c = 0;
                            foreach (TransparantControl2 t in owner.TranspList)
                            {
                                // trType is truncated, so 1.7 counts markers of type 1.
                                if (t.Impotance == (int)trType) c++;
                            }
                            return c;
                        }
                        else // вернем все активные ограничения
                            return owner.TranspList.Count;
                    }
                    else return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Получить количество ограничений на схеме с заданным именем. Синтаксис: TranspOnScheme(sName, trType). trType = 0/1/2 - тип ограничения.
        /// </summary>
        public static double TranspOnScheme(string sName, double trType)
        {
            try
            {
                int c = 0;
                // Walks the global ActiveTransp list, matching the scheme by exact name. Any
                // exception yields 0.
                foreach (ScadaVar.trStruct t in ScadaVar.ActiveTransp)
                {
                    if (trType <= 0) // не указан тип ограничения - проверим все
                    {
                        if (t.schemename == sName) c++;
                    }
                    else if (t.trtype == (short)trType && t.schemename == sName)
                        c++; // один из ограничений
                }
                return c;
            }
            catch { return 0; }
        }
        /// <summary>
        /// Установить ограничение: SetTransp(ele, trCode, trType, reason). trCode - код причины;  trType(1/2) - тип ограничения (1-пр/2-сч)
        /// </summary>
        public static bool SetTransp(object ele, double trCode, double trType, string reason)
        {
            if (ele is Ele)
            {
                SchemeControl owner = (ele as Ele).owner.Owner as SchemeControl;
                if (owner != null)
                {
                    int trId;
                    // Passes 0 and the element caption. Only the success flag is returned; trId is
                    // discarded.
                    return owner.SaveTransparant(0, (ele as Ele).Caption, (int)trCode, reason, (int)trType, true, out trId);
                }
            }
            return false;
        }
        /// <summary>
        /// Закрыть ограничение: CloseTransp(ele, code, reason).
        /// trCode - код причины;  reason - причина закрытия ограничения
        /// </summary>
        public static bool CloseTransp(object ele, double trCode, string reason)
        {
            if (ele is Ele)
            {
                DM mDb = (ele as Ele).getDM();
                if (mDb != null)
                {
                    int schemeKod; // код схемы разместившей ограничение
                    // Falls back to 0 when the path is not a number or when the owner is not a
                    // SchemeControl, because that cast throws into the catch.
                    try { if (!int.TryParse(((SchemeControl)((Ele)ele).owner.Owner).getSchemePath(), out schemeKod)) schemeKod = 0; }
                    catch { schemeKod = 0; }

                    // Matches only a marker that is still open (closetime null), with signRef 0
                    // and the same caption, code and scheme. A result of 0 or less means none was
                    // found, and false is returned.
                    int idTr = mDb.GetNumberNE("select idtr from t_transparant where signRef={0} and objName='{1}' and tp={2} and SchemeRef={3} and closetime is null",
                        new object[] { 0, ((ele as Ele).caption ?? "").Replace("'", "''"), trCode, schemeKod });
                    if (idTr > 0) // если найденно такое ограничение, попробуем закрыть
                        return TransparantControl2.DelTransparant(mDb, idTr, reason);
                }
            }
            return false;
        }
        /// <summary>
        /// Получить порядковый номер выбраного состояния. Синтаксис: GetState(element, denom) denom - значние имени состояния.
        /// </summary>
        public static double GetState(object ele, string denom)
        {
            if (ele is Ele)
            {
                Shapes owner = (ele as Ele).owner;
                if (owner != null)
                {
                    return owner.FindStateByDenom((ele as Ele).stateRef, denom);
                }
            }
            return ErrorState;
        }
        /// <summary>
        /// Получить порядковый номер выбраного состояния ТС (испольюуется индекс таблицы SignStatesTS). Синтаксис: GetStateTS(element, denom) denom - значние имени состояния.
        /// </summary>
        public static double GetStateTS(object ele, string denom)
        {
            if (ele is Ele)
            {
                Shapes owner = (ele as Ele).owner;
                if (owner != null && (ele as Ele).IdTS > 0)
                {
                    // Uses stateRefTS instead of stateRef, and only when the element has a TS id.
                    return owner.FindStateByDenom((ele as Ele).stateRefTS, denom);
                }
            }
            return ErrorState;
        }
        /// <summary>
        /// Получить тип сигнала. Синтаксис: GetSignType(element) - Тип сигнала 1=TS, 2=TI, 3=TU
        /// </summary>
        public static double GetSignType(object ele)
        {
            if (ele is Ele)
            {
                Ele el = ele as Ele;
                int chId;
                // Returns -1 when Id does not parse to a positive signal number.
                if (ScadaVar.ParseSignalId(el.Id, out chId) > 0)
                    return (int)el.SignType;
            }
            return -1;
        }
        /// <summary>
        /// Получить состояние телесигнала. Синтаксис: GetSignMode(element) - Состояние телесигнала. Режим ввода ТС.
        /// 1 (блокировка программно)
        /// 2 (блокировка оператором)
        /// 3 (имитация программно)
        /// 4 (имитация оператором)
        /// 5 (телесигнализация)
        /// 6 (Разфиксация)
        /// 7 (Нарушение квитирования)
        /// 8 (Состояние неисправность канала связи)
        /// </summary>
        public static double GetSignMode(object ele)
        {
            if (ele is Ele)
            {
                Ele el = ele as Ele;
                // TS status wins over TI status. The general sigStatus is used only for a
                // parseable Id.
                if (el.IdTS > 0) return el.sigTS_Status;
                if (el.IdTI > 0) return el.sigTI_Status;
                int chId;
                if (ScadaVar.ParseSignalId(el.Id, out chId) > 0)
                    return el.sigStatus;
            }
            return -1;
        }
        /// <summary>
        /// Получить количество мсек от начала текущих суток. Синтаксис: GetMSec().
        /// </summary>
        public static double GetMSec()
        {
            TimeSpan ts = DateTime.Now - DateTime.Today;
            // Worked example: at 01:00:00.250 this returns 3600250. The value stays below
            // 86400000, so it fits in an int.
            return (int)ts.TotalMilliseconds;
        }

        /// <summary>
        /// Задержку в ожидании выполнения команды для элемента
        /// </summary>
        public static void StartWait(object ele)
        {
            if (ele != null)
            {
                if (waitHt == null) waitHt = new Hashtable();
                // A second StartWait on the same element restarts its timer.
                if (waitHt.Contains(ele)) waitHt.Remove(ele);
                waitHt.Add(ele, (int)GetMSec());
            }
        }
        /// <summary>
        /// Получить прошедшее время для элемента
        /// </summary>
        public static double Wait(object ele)
        {
            if (ele == null || waitHt == null || !waitHt.Contains(ele)) return 0;
            int t1 = (int)waitHt[ele];
            // Worked example: started at 3600000 and now at 3605500, this returns 5500 ms.
            return (int)GetMSec() - t1;
        }

        public static void ShowMessage(object ele, string mes, double tp)
        {
            if (ele != null && ele is Ele)
            {
                // The message box is parented to the scheme control's parent window.
                System.Windows.Forms.Control wnd = ((ele as Ele).owner.Owner as SchemeControl).Parent;
                System.Windows.Forms.MessageBoxIcon mBoxTp = System.Windows.Forms.MessageBoxIcon.Asterisk;
                // tp values 0 to 3 choose the icon. Any other value keeps Asterisk.
                switch ((int)tp)
                {
                    case 0: mBoxTp = System.Windows.Forms.MessageBoxIcon.Hand; break;
                    case 1: mBoxTp = System.Windows.Forms.MessageBoxIcon.Exclamation; break;
                    case 2: mBoxTp = System.Windows.Forms.MessageBoxIcon.Asterisk; break;
                    case 3: mBoxTp = System.Windows.Forms.MessageBoxIcon.Question; break;
                }
                Msg.Show(wnd, mes, "", mBoxTp);
            }
        }
    }
}
