#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using VSControls;

using ComponentFactory.Krypton.Toolkit;


#endregion




namespace ARM
{



  public partial class fViewGr
  {

    public override void AdjustControlsEx()
    {
      bool oldNoRefresh = noRefresh;
      noRefresh = true;
      try
      {
        panSut.SuspendLayout();
        setPanelHeigth();

        if (eType == 1)
        {
          rbPotr.Text = Properties.CommonResource.tabConsumption;
          rbPower.Text = Properties.CommonResource.cPower;
        }
        else
        {
          rbPotr.Text = Properties.CommonResource.cVolume;
          rbPower.Text = Properties.CommonResource.cConsumption;
        }

        panZoneSut.Visible =
        panUnits.Visible = eType == 1;

        if (!btnSum.Visible) { btnSum.Checked = false; }
        btInOut.Visible = !selFiders.Contains(",") && btGr1.Checked && rbPotr.Checked;

        if (!btInOut.Visible) btInOut.Checked = false;

        if (!rbPokaz.Visible && rbPokaz.Checked) rbPotr.Checked = true;

        btDateSet.Visible = false;
        labdtSut1.Visible = dtSutBeg.Visible = true;
        btDelMonthB_GR.Visible = btDelDayB_GR.Visible =
        btAddDayB_GR.Visible = btAddMonthB_GR.Visible = true;

        switch (SutType)
        {
          case 0:
            labdtSut1.Values.Text = Properties.CommonResource.lblToDate;
            DtSut1Changed();
            panDate.Width = dtSutBeg.Left + dtSutBeg.Width + 3;
            break;
          case 1:
            dtSutEnd.Enabled = false;
            btDelMonthE_GR.Enabled = btDelDayE_GR.Enabled =
            btAddDayE_GR.Enabled = btAddMonthE_GR.Enabled = false;
            labdtSut1.Values.Text = Properties.CommonResource.lblMonthStart;
            labdtSut2.Values.Text = Properties.CommonResource.lblMonthEnd;
            DtSut1Changed();
            panDate.Width = dtSutEnd.Left + dtSutEnd.Width + 3;
            break;
          case 3:
            labdtSut1.Values.Text = Properties.CommonResource.lblToDate;
            DateTime dd = getLastDataDate(this.selFiders, DataType.Gr);
            dtSutEnd.Value = dtSutBeg.Value = dd;
            panDate.Width = dtSutBeg.Left + dtSutBeg.Width + 3;
            break;
          case 4:
            btDateSet.Visible = true;
            labdtSut1.Visible =
            dtSutBeg.Visible =
            btDelMonthB_GR.Visible = btDelDayB_GR.Visible =
            btAddDayB_GR.Visible = btAddMonthB_GR.Visible = false;

            panDate.Width = dtSutBeg.Left + dtSutBeg.Width + 3;
            break;
          case 5:
            dtSutEnd.Enabled =
            btDelMonthE_GR.Enabled = btDelDayE_GR.Enabled =
            btAddDayE_GR.Enabled = btAddMonthE_GR.Enabled = !TimeRefreshChecked;
            labdtSut1.Values.Text = Properties.CommonResource.lblPeriodStartRN;
            labdtSut2.Values.Text = Properties.CommonResource.lblPeriodEndRN;
            panDate.Width = dtSutEnd.Left + dtSutEnd.Width + 3;
            break;
          default:
            dtSutEnd.Enabled =
            btDelMonthE_GR.Enabled = btDelDayE_GR.Enabled =
            btAddDayE_GR.Enabled = btAddMonthE_GR.Enabled = !TimeRefreshChecked;
            labdtSut1.Values.Text = Properties.CommonResource.lblPeriodStartRN;
            labdtSut2.Values.Text = Properties.CommonResource.lblPeriodEndRN;

            panDate.Width = dtSutEnd.Left + dtSutEnd.Width + 3;
            break;
        }

        cbTime.Visible = (SutType == 2 || SutType == 5);
        cbShiftTime.Visible = (SutType == 2 || SutType == 5);
        stmTime.Visible = (SutType == 5 || (SutType == 2 && cbTime.Checked));
        stmTime2.Visible = (SutType == 2 && cbTime.Checked);
        if (SutType != 5 && !(SutType == 2 && cbTime.Checked) && (stmTime.Value.Hours != 0 || stmTime.Value.Minutes != 0))
        {
          cbTime.Checked = false;
          cbShiftTime.Checked = false;
          stmTime.Value = new TimeSpan(0, 0, 0);
          stmTime2.Value = new TimeSpan(0, 0, 0);
        }

        panPred.Visible = true;
        cbUsePred.Visible = !rbTech.Checked && !rbPokaz.Checked;
        if (!cbUsePred.Visible) cbUsePred.Checked = false;

        panDS.Visible = false;
        try
        {
          nq.ExecQry(ds, "tblDRall", "select val, name_param from sp_list where denom = 'TYPESOURCE' ");
          panDS.Visible = ds.Tables["tblDRall"].Rows.Count > 0;
        }
        catch (Exception)
        {
          panDS.Visible = false;
        }

        panDate.Height = ((SutType == 5 || SutType == 2) ? (cbTime.Checked || cbShiftTime.Checked ? panSutHeightTime : panSutHeightTime2) : panSutHeight) - 5;
        panLim.Visible = panLim.Visible && isTxtMode();
        btDelMonthB_GR.Location = new Point(dtSutBeg.Location.X, dtSutBeg.Location.Y + dtSutBeg.Height + 1);
        btDelDayB_GR.Location = new Point(btDelMonthB_GR.Location.X + btDelMonthB_GR.Width, btDelMonthB_GR.Location.Y);
        btAddDayB_GR.Location = new Point(btDelDayB_GR.Location.X + btDelDayB_GR.Width, btDelMonthB_GR.Location.Y);
        btAddMonthB_GR.Location = new Point(btAddDayB_GR.Location.X + btAddDayB_GR.Width, btDelMonthB_GR.Location.Y);

        btDelMonthE_GR.Location = new Point(dtSutEnd.Location.X, dtSutEnd.Location.Y + dtSutEnd.Height + 1);
        btDelDayE_GR.Location = new Point(btDelMonthE_GR.Location.X + btDelMonthE_GR.Width, btDelMonthE_GR.Location.Y);
        btAddDayE_GR.Location = new Point(btDelDayE_GR.Location.X + btDelDayE_GR.Width, btDelMonthE_GR.Location.Y);
        btAddMonthE_GR.Location = new Point(btAddDayE_GR.Location.X + btAddDayE_GR.Width, btDelMonthE_GR.Location.Y);



        stmTime.Location = new Point(dtSutBeg.Location.X, btDelMonthB_GR.Location.Y + btDelMonthB_GR.Height + 5);
        lblTime.Location = new Point(stmTime.Location.X - lblTime.Width, stmTime.Location.Y + 2);
      }
      finally
      {
        noRefresh = oldNoRefresh;
        panSut.ResumeLayout();

      }
    }

    public static MainVar.Operations Integration2Operation(MainVar.Integration integration)
    {
        switch (integration)
        {
            case MainVar.Integration.Sum:
                return MainVar.Operations.Plus;
            case MainVar.Integration.Min:
                return MainVar.Operations.Min;
            case MainVar.Integration.Max:
                return MainVar.Operations.Max;
            case MainVar.Integration.Avg:
                return MainVar.Operations.Avg;
            case MainVar.Integration.Last:
                return MainVar.Operations.Max;
            case MainVar.Integration.Readings:
                return MainVar.Operations.Plus;
            default:
                return MainVar.Operations.Plus;
      }


    }

  }
}
