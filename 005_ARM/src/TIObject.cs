/*
 * Shows a TI signal as centered, bordered text; it starts with the signal name, and UpdateValue
 * replaces that with the scaled, formatted value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ARM
{
    [Serializable]
    public class TIObject : Stext
    {
        /// <summary>
        /// mfl is not used; the base sets up the box.
        /// </summary>
        public TIObject(int x, int y, int x1, int y1, List<ScadaVar.MetafileStruct> mfl, String _denom)
            : base(x, y, x1, y1)
        {            
            signType = SignalType.TI;
            showBorder = true;
            text = _denom;
            StrAllignH = StringAlignment.Center;
            StrAllignV = StringAlignment.Center;
        }

        #region Измененные свойства
        [System.ComponentModel.Category(" ")]
        [System.ComponentModel.Description("TI object")]
        public string ObjectType 
        {
            get
            {
                return "TI object";
            }
        }
        #endregion

        public override void UpdateValue(double _val)
        {
            // NaN shows its own ToString text; otherwise valFormat gets value times unitKoef as
            // argument 0 and unitName as argument 1, e.g. 2.5, unitKoef 1000, "{0:F1} {1}", "V"
            // gives "2500.0 V" (decimal mark per culture).
            if (double.IsNaN(_val))
                text = _val.ToString();
            else
                text = String.Format(valFormat, _val*unitKoef, unitName);
            oldval = curval;
        }
    }
}
