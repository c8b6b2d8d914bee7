/*
 * A picture element bound to a TS signal, with the border off and its own type label in the
 * property grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ARM
{
    [Serializable]
    public class TSObject : ElectroList 
    {
        public TSObject(int x, int y, int x1, int y1, List<ScadaVar.MetafileStruct> mfl, String _denom)
            : base(x, y, x1, y1, mfl, _denom)
        {      
            // mfl and _denom go to the base, which uses them to choose pictures.
            signType = SignalType.TS;
            showBorder = false;
        }

        #region Измененные свойства
        [Category(" ")]
        [Description("TS object")]
        public string ObjectType 
        {
            get
            {
                return "TS object";
            }
        }
        #endregion
    }
}
