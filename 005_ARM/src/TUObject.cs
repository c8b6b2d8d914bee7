/*
 * Shows a TU signal as centered, bordered text whose wording and pen color switch between an On
 * pair and an Off pair. UpdateValue picks the pair by comparing the value with tsBaseVal and
 * tsAlarmVal. The four property setters also apply their value to the display at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ARM
{
    [Serializable]
    public class TUObject : Stext 
    {
        /// <summary>
        /// Text and color pairs for the On and Off states; the constructor defaults them to On/Red
        /// and Off/Navy.
        /// </summary>
        private String textOn;
        private String textOff;
        private Color colorOn;
        private Color colorOff;

        /// <summary>
        /// mfl is not used; the initial text is the signal name until UpdateValue or a TextOn or
        /// TextOff setter replaces it.
        /// </summary>
        public TUObject(int x, int y, int x1, int y1, List<ScadaVar.MetafileStruct> mfl, String _denom)
            : base(x, y, x1, y1)
        {            
            signType = SignalType.TU;
            showBorder = true;
            text = _denom;
            StrAllignH = StringAlignment.Center;
            StrAllignV = StringAlignment.Center;
            colorOff = Color.Navy;
            colorOn = Color.Red;
            textOn = "On";
            textOff = "Off";
        }

        #region Измененные свойства
        [Category(" ")]
        [Description("TU object")]
        public string ObjectType 
        {
            get
            {
                return "TU object";
            }
        }

        [Description("TextOn"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Data")]
        public String TextOn
        {
            get
            {
                return textOn;
            }
            set
            {
                // Setting the text also shows it at once, so the display reflects the last edited
                // property until the next UpdateValue.
                textOn = value;
                text = textOn;
            }
        }

        [Description("TextOff"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Data")]
        public String TextOff
        {
            get
            {
                return textOff;
            }
            set
            {
                textOff = value;
                text = textOff;
            }
        }

        [Description("ColorOn"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Data")]
        public Color ColorOn
        {
            get
            {
                return colorOn;
            }
            set
            {
                // The same holds for colors: penColor follows the last color set until UpdateValue
                // runs.
                colorOn = value;
                penColor = colorOn;
            }
        }

        [Description("ColorOff"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Data")]
        public Color ColorOff
        {
            get
            {
                return colorOff;
            }
            set
            {
                colorOff = value;
                penColor = colorOff;
            }
        }
        #endregion

        public override void UpdateValue(double _val)
        {
            // unState overrides the value and shows black with NaN's text.
            if (unState)
            {
                penColor = Color.Black;
                text = double.NaN.ToString();
            }
            else
            {
                // Matching is exact equality, checked in this order, so if tsBaseVal and
                // tsAlarmVal are equal the On pair wins. Any other value, e.g. 2 when they are 1
                // and 0, shows black "Unknown state", and NaN never matches either.
                if (_val == tsBaseVal)
                {
                    penColor = colorOn;
                    text = textOn;
                }
                else if (_val == tsAlarmVal)
                {
                    penColor = colorOff;
                    text = textOff;
                }
                else
                {
                    penColor = Color.Black;
                    text = "Unknown state";
                }
            }
            // oldval records curval, not the _val passed in.
            oldval = curval;
        }
    }
}
