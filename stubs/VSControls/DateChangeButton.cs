// Stand-in for the VSControls library: DateChangeButton, a small Krypton button that steps the
// date of the date picker it is bound to (DateControl) by a day or a month on each click.
using System;
using ComponentFactory.Krypton.Toolkit;

namespace VSControls
{
    public enum DateOper { AddDay, DelDay, AddMonth, DelMonths }

    public class DateChangeButton : KryptonButton
    {
        public KryptonDateTimePicker DateControl { get; set; }

        public DateOper DateOperation { get; set; }

        protected override void OnClick(EventArgs e)
        {
            if (DateControl != null)
            {
                DateTime d = DateControl.Value;
                switch (DateOperation)
                {
                    case DateOper.AddDay: d = d.AddDays(1); break;
                    case DateOper.DelDay: d = d.AddDays(-1); break;
                    case DateOper.AddMonth: d = d.AddMonths(1); break;
                    case DateOper.DelMonths: d = d.AddMonths(-1); break;
                }
                DateControl.Value = d;
            }
            base.OnClick(e);
        }
    }
}
