/*
 * Renders a feeder's instantaneous meter reading as one image with two panes: a circular vector
 * diagram of voltages and currents, and a table of per-phase voltage, current, cos φ, angle,
 * active and full power, plus frequency and totals. DrawVectorDiagram first reads the phase count
 * and lays out the label column in the table pane. When a date is given, it then loads the meter
 * description for the title and one reading row, writes the values beside the labels and draws
 * arrows on the diagram pane. Label rows and value rows must share the same y positions (phase
 * blocks start at 85, 25 and -35, 10 apart). GetPossibleDates lists the reading times available in
 * a range.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;
using ARM.DataModel;
using ARM.Meter;
using ARM.MultidimensionalGraphs;
using ARM.Properties;
using ARM.RestModel;
using ComponentFactory.Krypton.Toolkit;
using ZedGraph;

namespace ARM.RestHandlers
{
	/// <summary>
	/// Each instance holds a database interface and draws from it on demand. The static helpers
	/// only add objects to a ZedGraph pane and touch no instance state.
	/// </summary>
	class RequestVectorDiagram
	{
		/// <remarks>Интерфейс к базе данных</remarks>
		DM _dm;

		#region public Методы

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="dm">Интерфейс к базе данных</param>
		public RequestVectorDiagram(DM dm)
		{
			_dm = dm;
		}

		/// <summary>
		/// Проверка, что строка содержит только список числовых идентификаторов
		/// </summary>
		/// <param name="value">Проверяемая строка</param>
		private static bool IsIdList(string value)
		{
			// Accepts one or more integers separated by commas, each with an optional minus sign
			// and surrounding spaces. For example "12, -3,7" passes, while "12a", "1;2" and an
			// empty string fail. This check runs before the string is formatted into SQL text.
			return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^\s*-?\d+(\s*,\s*-?\d+)*\s*$");
		}

		/// <summary>
		/// Число из значения поля; пустое значение даёт 0
		/// </summary>
		/// <param name="value">Значение поля</param>
		private static double ParseOrZero(object value)
		{
			string s = value.ToString();
			// A DBNull field converts to an empty string and so yields 0. Any other text goes
			// through double.Parse with the current culture, so non-numeric text throws.
			return s == string.Empty ? 0 : double.Parse(s);
		}

		/// <summary>
		/// Создание секции для одной фазы
		/// </summary>
		/// <param name="pane">Поле на котором рисуется схема</param>
		/// <param name="HorPosition">Горизонтальное смещение</param>
		/// <param name="VertPosition">Вертикальное смещение</param>
		/// <param name="UName">Имя напряжения</param>
		/// <param name="IName">Имя тока</param>
		private static void CreatePhaseSection(GraphPane pane, double HorPosition, double VertPosition, string UName, string IName)
		{
			// Five rows are placed 10 units apart, starting at VertPosition: U, I, cos φ, active
			// power and full power. The row captions are right-aligned at HorPosition, so values
			// written left-aligned just to the right of it line up with them.
			TextObj t = new TextObj(string.Format(CommonResource.cPhaseSectionU, UName), HorPosition, VertPosition, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
			{
				FontSpec = { Size = 19 }
			};
			t.FontSpec.Border.IsVisible = false;
			pane.GraphObjList.Add(t);

			t = new TextObj(string.Format(CommonResource.cPhaseSectionI, IName), HorPosition, VertPosition -= 10, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
			{
				FontSpec = { Size = 19 }
			};
			t.FontSpec.Border.IsVisible = false;
			pane.GraphObjList.Add(t);

			t = new TextObj(CommonResource.cPhaseSectionCos, HorPosition, VertPosition -= 10, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
			{
				FontSpec = { Size = 19 }
			};
			t.FontSpec.Border.IsVisible = false;
			pane.GraphObjList.Add(t);

			// This caption shares the cos φ row but sits 67 units further left. DrawVectorDiagram
			// writes the rounded angle at the same offset.
			t = new TextObj(CommonResource.cPhaseSectionPower, HorPosition - 67, VertPosition, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
			{
				FontSpec = { Size = 19 }
			};
			t.FontSpec.Border.IsVisible = false;
			pane.GraphObjList.Add(t);

			t = new TextObj(CommonResource.cPhaseSectionPowerActive, HorPosition, VertPosition -= 10, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
			{
				FontSpec = { Size = 19 }
			};
			t.FontSpec.Border.IsVisible = false;
			pane.GraphObjList.Add(t);

			t = new TextObj(CommonResource.cPhaseSectionPowerFull, HorPosition, VertPosition -= 10, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
			{
				FontSpec = { Size = 19 }
			};
			t.FontSpec.Border.IsVisible = false;
			pane.GraphObjList.Add(t);

			// After four decrements VertPosition is 40 below its start, so the top edge is start +
			// 15. For phase A (start 85) the frame spans y 100 down to 40 across the full width
			// -100..100. Its height of 60 matches one phase block and the colored stripe drawn
			// beside it.
			BoxObj phaseBox = new BoxObj(-100, VertPosition + 55, 200, 60)
			{
				ZOrder = ZOrder.E_BehindCurves
			};
			pane.GraphObjList.Add(phaseBox);
		}

		/// <summary>
		/// Добавление метки-цифры на вектор-схеме
		/// </summary>
		/// <param name="tmpPane">Поле на котором рисуется схема</param>
		/// <param name="degree">Угол</param>
		public static void AddTip(GraphPane tmpPane, double degree)
		{
			// Angles run clockwise from the top, because x uses sine and y uses cosine. The label
			// sits on the radius-100 circle; for example 90 lands at (100, 0) on the right and 180
			// at (0, -100) at the bottom.
			TextObj text = new TextObj(degree.ToString(CultureInfo.CurrentCulture), Math.Sin(degree * Math.PI / 180) * 100, Math.Cos(degree * Math.PI / 180) * 100);
			text.FontSpec.Border.IsVisible = false;
			text.FontSpec.Size = 17;
			tmpPane.GraphObjList.Add(text);
		}

		/// <summary>
		/// Нахождения максимально значения
		/// </summary>
		/// <param name="values">Значения</param>
		private double FindMax(params double[] values)
		{
			// The result starts at 0, so negative values are ignored and an empty or all-zero
			// input returns 0. For example (230, 0, 228) gives 230. Callers rely on the 0 result
			// to skip the division when scaling.
			double result = 0;
			foreach (double val in values)
			{ 	if (val > result)
					result = val;
			}
			return result;
		}

		/// <summary>
		/// Добавление метки вектора-напряжения или тока
		/// </summary>
		/// <param name="tmpPane">Поле на котором рисуется схема</param>
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		/// <param name="inStr">Строка метки</param>
		public static void AddVectorMark(GraphPane tmpPane, double x, double y, string inStr)
		{
			// The mark is raised 10 units above the arrow tip so that it does not cover the
			// arrowhead.
			TextObj text = new TextObj(inStr, x, y + 10);
			text.FontSpec.Border.IsVisible = false;
			text.FontSpec.Size = 14;
			tmpPane.GraphObjList.Add(text);
		}

		/// <summary>
		/// Отображения векторной диаграмы мгновенного значения сигила
		/// </summary>
		/// <param name="fiders">id фидера</param>
		/// <param name="isKoefGraf">Имеются ли коэффициенты трансформации</param>
		/// <param name="date">Дата, которая берется для ммыгновенного значения сигнала</param>
		public object DrawVectorDiagram(string fiders, bool isKoefGraf, DateTime date)
		{
			// tmpPane holds the circular vector diagram and pane holds the table of captions and
			// values. Both are combined into one image at the end.
			GraphPane tmpPane = new GraphPane();
			GraphPane pane = new GraphPane
			{
				Tag = "Vector"
			};

			try
			{
				// The thrown exception is caught by the empty catch at the end. An invalid list
				// therefore still returns an image, just one without diagram content.
				if (!IsIdList(fiders))
					throw new ArgumentException("fiders");
				// If the feeder has no PHASE_CNT parameter, coalesce falls back to '3', so a
				// three-phase layout is the default. A value of 2 selects the line-voltage (ab/cb)
				// drawing; 1 selects the single-phase path.
				int phaseCnt = _dm.GetNumberNE(@"select coalesce ((select val from t_fidersparam where idfiders = {0} and paramname = 'PHASE_CNT'), '3')", fiders);
				pane.XAxis.IsVisible = false;
				pane.YAxis.IsVisible = false;
				// The table pane uses fixed axis ranges, so every caption and value below is
				// positioned in these scale units: x from -100 to 100, y from -120 to 100.
				pane.XAxis.Scale.Min = -100;
				pane.XAxis.Scale.Max = 100;
				pane.YAxis.Scale.Min = -120;
				pane.YAxis.Scale.Max = 100;
				// The per-phase colors come from configuration. The two line-voltage colors, used
				// only when phaseCnt is 2, are fixed.
				Color colorUaIa = Color.FromArgb(Config.Instance.UaIaColorR, Config.Instance.UaIaColorG, Config.Instance.UaIaColorB);
				Color colorUbIb = Color.FromArgb(Config.Instance.UbIbColorR, Config.Instance.UbIbColorG, Config.Instance.UbIbColorB);
				Color colorUcIc = Color.FromArgb(Config.Instance.UcIcColorR, Config.Instance.UcIcColorG, Config.Instance.UcIcColorB);
				Color colorUab = Color.BlueViolet;
				Color colorUcb = Color.Brown;

				// start is the x position of the right-aligned captions. down walks downward
				// through the rows, beginning with the phase A header at 95.
				double start = 37;
				double down = 95;
				TextObj text;
				BoxObj phaseBox;

				string typeCount = string.Empty;
				string dateTimeQuery = date.ToString("dd.MM.yyyy HH:mm:ss");
				// DateTime.MinValue means no date was chosen, so no reading is loaded. A
				// single-phase meter then keeps typeCount empty and no phase block is drawn.
				if (phaseCnt == 1 && date != DateTime.MinValue)
				{
					string strQ;
					
					// With isKoefGraf the reading comes from v_multim_real joined with t_fiders;
					// otherwise the raw d_multim row is used. The same query is run again further
					// below to read the values.
					strQ = isKoefGraf
						? @"select m.* from v_multim_real as m, t_fiders as f where m.idfiders in ({0:S}) and m.dt = {1:S} and f.idfiders = m.idfiders"
						: @"select * from d_multim where idfiders in ({0:S}) and dt = {1:S}";
					DataSet dsMultim = new DataSet();
					_dm.ExecQry(dsMultim, "par_time", strQ,
						fiders, MainVar.StrToDateTimeFormat(dateTimeQuery));
					// Rows[0] expects the query to return a row. With none, the exception jumps to
					// the catch below and drawing stops.
					DataRow rMultim = dsMultim.Tables["par_time"].Rows[0];
					// The first non-empty voltage among ua, ub and uc decides which single phase
					// the meter measures. That phase is the only block shown and the only vector
					// drawn.
					if (rMultim["ua"].ToString() != string.Empty)
						typeCount = "A";
					else if (rMultim["ub"].ToString() != string.Empty)
						typeCount = "B";
					else if (rMultim["uc"].ToString() != string.Empty)
						typeCount = "C";
				}

				// Вывод диаграммы напряжений и тока первой фазы A.
				if (phaseCnt > 1 || typeCount == "A")
				{
					// For phaseCnt 2 the first block shows line voltage ab in its own color.
					// Otherwise it shows phase a.
					Color pColor = phaseCnt == 2 ? colorUab : colorUaIa;
					text = new TextObj(CommonResource.cPhaseA, -50, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center);
					// The colored stripe is 7 units wide at the left edge and covers y 100 to 40,
					// beside the frame that CreatePhaseSection draws for this block.
					phaseBox = new BoxObj(pane.XAxis.Scale.Min, pane.YAxis.Scale.Max, 7, 60, pColor, pColor)
					{
						Tag = @"Phase A"
					};
					pane.GraphObjList.Add(phaseBox);
					text.FontSpec.Size = 16;
					text.FontSpec.IsBold = true;
					pane.GraphObjList.Add(text);
					down = down - 10;
					// down now points at the U row (85 for phase A). Subtracting 50 afterwards
					// moves to the next block header, 60 below this block's header.
					CreatePhaseSection(pane, start, down, phaseCnt == 2 ? @"ab" : @"a", @"a");
					down = down - 50;
				}
				else
				{
					// A skipped block still consumes its 60 units, so the following blocks keep
					// their fixed positions.
					down = down - 60;
				}

				// Вывод диаграммы напряжений и тока второй фазы B.
				if (phaseCnt > 2 || typeCount == "B")
				{
					text = new TextObj(CommonResource.cPhaseB, -50, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center);
					phaseBox = new BoxObj(pane.XAxis.Scale.Min, pane.YAxis.Scale.Max - 60, 7, 60, colorUbIb, colorUbIb)
					{
						Tag = @"Phase B"
					};
					pane.GraphObjList.Add(phaseBox);
					text.FontSpec.Size = 16;
					text.FontSpec.IsBold = true;
					pane.GraphObjList.Add(text);
					down = down - 10;
					CreatePhaseSection(pane, start, down, @"b", @"b");
					down = down - 50;
				}
				else
				{
					down = down - 60;
				}

				// Вывод диаграммы напряжений и тока третей фазы C.
				if (phaseCnt > 1 || typeCount == "C")
				{
					Color pColor = phaseCnt == 2 ? colorUcb : colorUcIc;
					text = new TextObj(CommonResource.cPhaseC, -50, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center);
					phaseBox = new BoxObj(pane.XAxis.Scale.Min, pane.YAxis.Scale.Max - 120, 7, 60, pColor, pColor)
					{
						Tag = @"Phase C"
					};
					pane.GraphObjList.Add(phaseBox);
					text.FontSpec.Size = 16;
					text.FontSpec.IsBold = true;
					pane.GraphObjList.Add(text);
					down = down - 10;
					CreatePhaseSection(pane, start, down, phaseCnt == 2 ? @"cb" : @"c", @"c");
					down = down - 50;
				}
				else
				{
					down = down - 60;
				}
				
				// The frequency, total active power, total full power and overall cos φ captions
				// are stacked below the three blocks. When all three blocks are present, they
				// start at -85.
				if (phaseCnt > 0)
				{
					// Вывод частоты.
					text = new TextObj(CommonResource.cFreq + @":", start, down, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
					{
						FontSpec = { Size = 17 }
					};
					text.FontSpec.Border.IsVisible = false;
					pane.GraphObjList.Add(text);

					// Интегральная диаграмма
					down = down - 7;
					text = new TextObj(CommonResource.cPhaseSum, -50, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
					{
						FontSpec = { Size = 16, IsBold = true }
					};
					pane.GraphObjList.Add(text);

					// Вывод активной мощности
					down = down - 8;
					text = new TextObj(CommonResource.cActivePower, start, down, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
					{
						FontSpec = { Size = 17 }
					};
					text.FontSpec.Border.IsVisible = false;
					pane.GraphObjList.Add(text);

					// Вывыод полной мощности
					down = down - 8;
					text = new TextObj(CommonResource.cFullPower, start, down, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
					{
						FontSpec = { Size = 17 }
					};
					text.FontSpec.Border.IsVisible = false;
					pane.GraphObjList.Add(text);
					down = down - 8;

					// Вывод косинус фи
					text = new TextObj(@"Cos φ:", start, down, CoordType.AxisXYScale, AlignH.Right, AlignV.Center)
					{
						FontSpec = { Size = 17 }
					};
					text.FontSpec.Border.IsVisible = false;
					pane.GraphObjList.Add(text);
				}

				// Прорисовка круговой векторной диаграммы

				tmpPane.Title.Text = @" ";
				// The diagram pane is square, from -120 to 120, leaving room outside the
				// radius-100 circle for the degree labels and vector marks.
				tmpPane.XAxis.Scale.Min = -120;
				tmpPane.XAxis.Scale.Max = 120;
				tmpPane.YAxis.Scale.Min = -120;
				tmpPane.YAxis.Scale.Max = 120;
				tmpPane.XAxis.IsVisible = false;
				tmpPane.YAxis.IsVisible = false;
				tmpPane.Legend.FontSpec.Size = 17;

				// The outer circle has radius 100 and is centered on the origin; an EllipseObj is
				// given by its top-left corner and size. Voltage arrows reach at most 90 and
				// current arrows at most 70 inside it.
				EllipseObj circle = new EllipseObj(-100, 100, 200, 200, Color.DarkGray, Color.White)
				{
					ZOrder = ZOrder.F_BehindGrid
				};
				tmpPane.GraphObjList.Add(circle);

				LineObj line1 = new LineObj(Color.DarkGray, -110, 0, 110, 0);
				tmpPane.GraphObjList.Add(line1);

				LineObj line2 = new LineObj(Color.DarkGray, 0, -110, 0, 110);
				tmpPane.GraphObjList.Add(line2);

				line1.ZOrder = ZOrder.E_BehindCurves;
				line2.ZOrder = ZOrder.E_BehindCurves;
				// Labels are placed every 30 degrees around the circle, clockwise from 0 at the
				// top.
				AddTip(tmpPane, 0);
				AddTip(tmpPane, 30);
				AddTip(tmpPane, 60);
				AddTip(tmpPane, 90);
				AddTip(tmpPane, 120);
				AddTip(tmpPane, 150);
				AddTip(tmpPane, 180);
				AddTip(tmpPane, 210);
				AddTip(tmpPane, 240);
				AddTip(tmpPane, 270);
				AddTip(tmpPane, 300);
				AddTip(tmpPane, 330);
				// Everything below needs a reading time: the title, the values and all vectors.
				// Without one, only the empty circle and the captions are rendered.
				if (date != DateTime.MinValue)
				{
					// {0} is the reading time, {1} the feeder list and {2} MainVar.FuncPrefix,
					// which is put in front of each database function name. The functions return
					// the path, meter id and coefficients valid for that time.
					DataTable tschet = _dm.ExecQry((@"
select {2}fgetfiderpath(f.idfiders, 0) path, nameFider, serial,
	ty.nametype, {2}fgetfiderkoefuh(f.idfiders, {0}) kuh, {2}fgetfiderkoeful(f.idfiders, {0}) kul,
	{2}fgetfiderkoefih(f.idfiders, {0}) kih, {2}fgetfiderkoefil(f.idfiders, {0}) kil
from t_fiders f, t_Schet s, sp_usertypeschet ty where f.idFiders={1} and s.idSchet = {2}fgetidschet(f.idFiders, {0}) and s.idsubtypeschet = ty.idsubtype"), MainVar.StrToDateTimeFormatNoZone(dateTimeQuery), fiders, MainVar.FuncPrefix);
					// The title lists the path, feeder name, serial number, meter type, and the Ku
					// and Ki pairs as stored. The ?. operators only guard against null objects;
					// DBNull values print as empty text.
					string tschetStr = '\n' + tschet.Rows[0]["path"]?.ToString() + '\n' + tschet.Rows[0]["nameFider"]?.ToString() + "\nSN: " + tschet.Rows[0]["serial"]?.ToString() + ' ' + CommonResource.fType + ": " + tschet.Rows[0]["nametype"]?.ToString() + " Ku = " + tschet.Rows[0]["kuh"]?.ToString() + '/' + tschet.Rows[0]["kul"]?.ToString() + " Ki = " + tschet.Rows[0]["kih"]?.ToString() + '/' + tschet.Rows[0]["kil"]?.ToString();
					tmpPane.Title.FontSpec.Size = 14;
					tmpPane.Title.Text = dateTimeQuery + tschetStr;

					// Values are written left-aligned one unit to the right of the right-aligned
					// captions at x 37.
					start = start + 1;
					string strQ;

					strQ = isKoefGraf
						? @"select m.* from v_multim_real as m, t_fiders as f where m.idfiders in ({0:S}) and m.dt = {1:S} and f.idfiders = m.idfiders"
						: @"select * from d_multim where idfiders in ({0:S}) and dt = {1:S}";
					DataSet dsMultim = new DataSet();
					_dm.ExecQry(dsMultim, "par_time", strQ,
						fiders, MainVar.StrToDateTimeFormat(dateTimeQuery));
					// When there is no reading row, only the title and the empty circle are drawn.
					if (dsMultim.Tables["par_time"].Rows.Count != 0)
					{
						DataRow rMultim = dsMultim.Tables["par_time"].Rows[0];

						// An empty typeCount means a two- or three-phase meter. In that case, and
						// for a single-phase meter on A, the phase A values are written.
						if (typeCount == string.Empty || typeCount == "A")
						{
							down = 85;
							// Values are padded to 8 characters in a monospaced Courier font so
							// that the column stays right-justified. The y values 85, 75, 65, 55,
							// 45 match the caption rows created by CreatePhaseSection.
							text = new TextObj(rMultim["ua"].ToString().PadLeft(8, ' '), start, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							// A current whose text is exactly "0" is shown bold on an orange-red
							// background so that a dead phase stands out.
							if (rMultim["ia"].ToString() == @"0")
							{
								text = new TextObj(rMultim["ia"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
								{
									FontSpec = { Size = 19, Family = @"Courier", FontColor = Color.Black, IsBold = true, Fill = new Fill(Color.OrangeRed) }
								};
								pane.GraphObjList.Add(text);
							}
							else
							{
								text = new TextObj(rMultim["ia"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
								{
									FontSpec = { Size = 19, Family = @"Courier" }
								};
								pane.GraphObjList.Add(text);
							}
							// pfanga is an angle in degrees, and its cosine is shown with four
							// decimals. For example 30 gives 0.8660, with the decimal separator of
							// the current culture.
							text = new TextObj(Math.Cos(double.Parse(rMultim["pfanga"].ToString()) * Math.PI / 180).ToString(@"F04").PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							// The angle itself is rounded half away from zero and padded to 3
							// characters beside the caption 67 units to the left. For example 29.5
							// is shown as 30.
							text = new TextObj(Math.Round(double.Parse(rMultim["pfanga"].ToString()), 0, MidpointRounding.AwayFromZero).ToString().PadLeft(3, ' '), start - 67, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							text = new TextObj(rMultim["wa"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Family = @"Courier", Size = 19 }
							};
							pane.GraphObjList.Add(text);
							// The last row is written 10 below without updating down. The next
							// phase block resets down to its own fixed start anyway.
							text = new TextObj(rMultim["vaa"].ToString().PadLeft(8, ' '), start, down - 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
						}

						// Phase B values appear only for a three-phase meter or a single-phase
						// meter on B, matching the condition that drew the B captions.
						if (phaseCnt > 2 || typeCount == "B")
						{
							// down is reset to the fixed B start of 25 rather than continued from
							// A. This keeps the rows aligned even when phase A was skipped.
							down = 25;
							text = new TextObj(rMultim["ub"].ToString().PadLeft(8, ' '), start, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							if (rMultim[@"ib"].ToString() == @"0")
							{
								text = new TextObj(rMultim["ib"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
								{
									FontSpec = { Size = 19, Family = @"Courier", FontColor = Color.Black, IsBold = true, Fill = new Fill(Color.OrangeRed) }
								};
								pane.GraphObjList.Add(text);
							}
							else
							{
								text = new TextObj(rMultim["ib"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
								{
									FontSpec = { Size = 19, Family = @"Courier" }
								};
								pane.GraphObjList.Add(text);
							}
							text = new TextObj(Math.Cos(double.Parse(rMultim["pfangb"].ToString()) * Math.PI / 180).ToString(@"F04").PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							text = new TextObj(Math.Round(double.Parse(rMultim["pfangb"].ToString()), 0, MidpointRounding.AwayFromZero).ToString().PadLeft(3, ' '), start - 67, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							text = new TextObj(rMultim["wb"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							text = new TextObj(rMultim["vab"].ToString().PadLeft(8, ' '), start, down - 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
						}
						// Phase C values are written for every meter except a single-phase one on
						// A or B. The block ends with down at -75.
						if (phaseCnt != 1 || typeCount == "C")
						{
							down = -35;
							text = new TextObj(rMultim["uc"].ToString().PadLeft(8, ' '), start, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							if (rMultim["ic"].ToString() == @"0")
							{
								text = new TextObj(rMultim["ic"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
								{
									FontSpec = { Size = 19, Family = @"Courier", FontColor = Color.Black, IsBold = true, Fill = new Fill(Color.OrangeRed) }
								};
								pane.GraphObjList.Add(text);
							}
							else
							{
								text = new TextObj(rMultim["ic"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
								{
									FontSpec = { Size = 19, Family = @"Courier" }
								};
								pane.GraphObjList.Add(text);
							}
							text = new TextObj(Math.Cos(double.Parse(rMultim["pfangc"].ToString()) * Math.PI / 180).ToString(@"F04").PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							text = new TextObj(Math.Round(double.Parse(rMultim["pfangc"].ToString()), 0, MidpointRounding.AwayFromZero).ToString().PadLeft(3, ' '), start - 67, down, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							text = new TextObj(rMultim["wc"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
							// Unlike phases A and B, this row updates down, leaving it at -75. The
							// frequency row is then written at -85, level with its caption.
							text = new TextObj(rMultim["vac"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
							{
								FontSpec = { Size = 19, Family = @"Courier" }
							};
							pane.GraphObjList.Add(text);
						}
						else
						{
							// A skipped phase C still leaves down at -75, so the frequency and
							// totals keep the same rows.
							down = -75;
						}
						// This row sits at -85, and the totals follow at -98 and -106.5, near the
						// captions at -100 and -108.
						text = new TextObj(rMultim["freq"].ToString().PadLeft(8, ' '), start, down -= 10, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
						{
							FontSpec = { Size = 19, Family = @"Courier" }
						};
						pane.GraphObjList.Add(text);

						double wTotal;
						double vTotal;
						if (phaseCnt > 2)
						{
							// Three phases sum all of a, b and c. Otherwise a and c are added,
							// and b too for a single-phase meter on phase B.
							wTotal = double.Parse(rMultim["wa"].ToString()) + double.Parse(rMultim["wb"].ToString()) + double.Parse(rMultim["wc"].ToString());
							vTotal = double.Parse(rMultim["vaa"].ToString()) + double.Parse(rMultim["vab"].ToString()) + double.Parse(rMultim["vac"].ToString());
						}
						else
						{
							// For a single-phase meter on A or C, the other phases' empty fields
							// count as 0 through ParseOrZero.
							wTotal = ParseOrZero(rMultim["wa"]) + (typeCount == "B" ? ParseOrZero(rMultim["wb"]) : 0) + ParseOrZero(rMultim["wc"]);
							vTotal = ParseOrZero(rMultim["vaa"]) + (typeCount == "B" ? ParseOrZero(rMultim["vab"]) : 0) + ParseOrZero(rMultim["vac"]);
						}
						text = new TextObj(wTotal.ToString().PadLeft(8, ' '), start, down -= 13, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
						{
							FontSpec = { Size = 19, Family = @"Courier" }
						};
						pane.GraphObjList.Add(text);
						text = new TextObj(vTotal.ToString().PadLeft(8, ' '), start, down -= 8.5, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
						{
							FontSpec = { Size = 19, Family = @"Courier" }
						};
						pane.GraphObjList.Add(text);
						// The overall power factor is total active power divided by total full
						// power, rounded to four digits. For example 300 / 400 gives 0.75. A zero
						// full power shows " - " instead of dividing.
						text = new TextObj(vTotal != 0 ? Math.Round(wTotal / vTotal, 4, MidpointRounding.AwayFromZero).ToString().PadLeft(8, ' ') : @" - ", start, down - 8.5, CoordType.AxisXYScale, AlignH.Left, AlignV.Center)
						{
							FontSpec = { Size = 19, Family = @"Courier" }
						};
						pane.GraphObjList.Add(text);

						double fx = 0;
						double fy = 0;
						double ua = ParseOrZero(rMultim["ua"]);
						double ub = ParseOrZero(rMultim["ub"]);
						double uc = ParseOrZero(rMultim["uc"]);
						// The scale is taken from the largest voltage before any division by √3.
						// The longest voltage arrow is therefore 90 units long, and the others are
						// proportional.
						double voltMax = FindMax(new double[] { ua, ub, uc });
						// For phaseCnt 2 the measured ua and uc are line voltages. Dividing by √3
						// gives phase-voltage lengths drawn dashed, and ub reuses ua's value. For
						// example ua = uc = 100 with voltMax 100 gives dashed arrows of about 52
						// units, while Uab and Ucb below reach 90.
						if (phaseCnt == 2)
						{
							ua = (ua / Math.Sqrt(3));
							ub = ua;
							uc = uc / Math.Sqrt(3);
						}
						// Current arrows are scaled against the largest of the three currents, so
						// the longest one reaches 70 units, the radius of the dashed current
						// circle.
						double iMax = FindMax(new double[] { ParseOrZero(rMultim[@"ia"]), ParseOrZero(rMultim[@"ib"]), ParseOrZero(rMultim[@"ic"]) });
						double lineLength;
						// A single-phase meter draws one voltage arrow straight up and one current
						// arrow at that phase's pfang angle. Multi-phase meters go through the
						// else branch.
						if (typeCount != string.Empty)
						{
							double phase = 0;
							double p = 0;
							double i = 0;
							Color uColor = colorUaIa;
							string t = "";
							string t2 = "";

							// If typeCount is not A, B or C, the defaults leave p and i at 0, and
							// no arrow is added.
							switch (typeCount)
							{
								case "A":
									phase = double.Parse(rMultim["pfanga"].ToString());
									p = double.Parse(rMultim["ua"].ToString());
									i = double.Parse(rMultim["ia"].ToString());
									uColor = colorUaIa;
									t = "Ua";
									t2 = "Ia";
									break;
								case "B":
									phase = double.Parse(rMultim["pfangb"].ToString());
									p = double.Parse(rMultim["ub"].ToString());
									i = double.Parse(rMultim["ib"].ToString());
									uColor = colorUbIb;
									t = "Ub";
									t2 = "Ib";
									break;
								case "C":
									phase = double.Parse(rMultim["pfangc"].ToString());
									p = double.Parse(rMultim["uc"].ToString());
									i = double.Parse(rMultim["ic"].ToString());
									uColor = colorUcIc;
									t = "Uc";
									t2 = "Ic";
									break;
							}
							
							// Only the measured phase has a voltage, so voltMax equals p, and a
							// non-zero voltage arrow is always 90 long.
							lineLength = voltMax != 0 ? (double)(90 * p) / voltMax : 0;
							ArrowObj line = new ArrowObj(uColor, 15, 0, 0, 0, lineLength)
							{
								Line = { Width = 2 },
								Location = { CoordinateFrame = CoordType.AxisXYScale }
							};
							// The voltage arrow is drawn only when the phase has either a voltage
							// or a current.
							if (p != 0 || i != 0)
							{
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, 8, lineLength - 5, t);
							}

							if (p != 0 || i != 0)
							{
								// A zero current is still drawn as a stub 7 units long, pointing
								// along the phase angle, so the arrow stays visible.
								double length = iMax != 0 ? (double)(70 * i) / iMax : 0;
								if (length == 0)
								{
									length = 7;
								}
								fx = length * Math.Sin(phase * Math.PI / 180);
								fy = length * Math.Cos(phase * Math.PI / 180);
								line = new ArrowObj(uColor, 15, 0, 0, fx, fy)
								{
									Line = { Width = 2 },
									Location = { CoordinateFrame = CoordType.AxisXYScale }
								};								
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, fx, fy, t2);
							}

						}
						else
						{
							// Phase A is the reference and is always drawn straight up; B and C
							// are rotated by their measured angles.
							double u = ua;
							double i = Convert.ToDouble(rMultim["ia"].ToString());
							lineLength = voltMax != 0 ? (double)(90 * u) / voltMax : 0;
							ArrowObj line = new ArrowObj(colorUaIa, 15, 0, 0, 0, lineLength)
							{
								Line = { Width = 2 },
								Location = { CoordinateFrame = CoordType.AxisXYScale }
							};
							// For phaseCnt 2 the phase-voltage arrows are dashed (5 on, 5 off).
							// The solid line-voltage arrows are drawn further below.
							if (phaseCnt == 2)
							{
								line.Line.Style = DashStyle.Custom;
								line.Line.DashOn = 5;
								line.Line.DashOff = 5;
							}
							if (u != 0 || i != 0)
							{
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, 8, lineLength - 5, "Ua");
							}

							// phaseCnt 2 uses the fixed 120° for B. Otherwise phangb is used, and
							// a reading of 0 with a non-zero voltage falls back to 120° so that B
							// is not drawn on top of A.
							double phaseB = phaseCnt == 2 ? 120 : double.Parse(rMultim["phangb"].ToString());
							u = ub;
							i = double.Parse(rMultim["ib"].ToString());
							lineLength = voltMax != 0 ? (double)(90 * u) / voltMax : 0;
							if (phaseB == 0 && u != 0)
								phaseB = 120;
							fx = lineLength * Math.Sin(phaseB * Math.PI / 180);
							fy = lineLength * Math.Cos(phaseB * Math.PI / 180);
							line = new ArrowObj(colorUbIb, 15, 0, 0, fx, fy)
							{
								Line = { Width = 2 },
								Location = { CoordinateFrame = CoordType.AxisXYScale }
							};
							if (phaseCnt == 2)
							{
								line.Line.Style = DashStyle.Custom;
								line.Line.DashOn = 5;
								line.Line.DashOff = 5;
							}
							if (u != 0 || i != 0)
							{
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, fx, fy, "Ub");
							}

							// The C angle works like B: 240° is fixed for phaseCnt 2, or is used
							// as the fallback when phangc is 0 but uc is not.
							double phaseC = phaseCnt == 2 ? 240 : double.Parse(rMultim["phangc"].ToString());
							u = uc;
							i = double.Parse(rMultim["ic"].ToString());
							lineLength = voltMax != 0 ? (double)(90 * u) / voltMax : 0;
							if (phaseC == 0 && u != 0)
								phaseC = 240;
							fx = lineLength * Math.Sin(phaseC * Math.PI / 180);
							fy = lineLength * Math.Cos(phaseC * Math.PI / 180);
							line = new ArrowObj(colorUcIc, 15, 0, 0, fx, fy)
							{
								Line = { Width = 2 },
								Location = { CoordinateFrame = CoordType.AxisXYScale }
							};
							if (phaseCnt == 2)
							{
								line.Line.Style = DashStyle.Custom;
								line.Line.DashOn = 5;
								line.Line.DashOff = 5;
							}
							if (u != 0 || i != 0)
							{
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, fx, fy, "Uc");
							}
							// phaseMax holds the angle of the Ucb arrow, 270° by default. It is
							// later used to place Ic relative to Ucb.
							double phaseMax = 270;
							if (phaseCnt == 2)
							{
								// Uab is drawn at -30°, 30° before the dashed Ua, using the
								// undivided ua from the row, so it reaches full scale.
								double uAngle = -30;
								u = Convert.ToDouble(rMultim["ua"]);
								lineLength = voltMax != 0 ? (double)(90 * u) / voltMax : 0;
								fx = lineLength * Math.Sin(uAngle * Math.PI / 180);
								fy = lineLength * Math.Cos(uAngle * Math.PI / 180);
								line = new ArrowObj(colorUab, 15, 0, 0, fx, fy)
								{
									Line = { Width = 2 },
									Location = { CoordinateFrame = CoordType.AxisXYScale }
								};							
								// Here i still holds the phase C current read above, so Uab is
								// drawn when either the line voltage or that current is non-zero.
								if (u != 0 || i != 0)
								{
									tmpPane.GraphObjList.Add(line);
									AddVectorMark(tmpPane, fx + 10, fy - 10, "Uab");
								}
							
								// The Ucb angle is phangc shifted by -30°. Results outside
								// 260..280 are replaced by 270. For example, phangc 245 gives 215,
								// which becomes 270.
								uAngle = double.Parse(rMultim["phangc"].ToString());
								uAngle -= 30;
								if (uAngle < 260 || uAngle > 280)
									uAngle = 270;
								phaseMax = uAngle;
								
								u = Convert.ToDouble(rMultim["uc"]);
								lineLength = voltMax != 0 ? (double)(90 * u) / voltMax : 0;
								fx = lineLength * Math.Sin(uAngle * Math.PI / 180);
								fy = lineLength * Math.Cos(uAngle * Math.PI / 180);
								line = new ArrowObj(colorUcb, 15, 0, 0, fx, fy)
								{
									Line = { Width = 2 },
									Location = { CoordinateFrame = CoordType.AxisXYScale }
								};
								if (u != 0 || i != 0)
								{
									tmpPane.GraphObjList.Add(line);
									AddVectorMark(tmpPane, fx + 10, fy - 5, "Ucb");
								}
							}

							PointPairList pointPairs = new PointPairList();
							// For phaseCnt 2, Ia is measured against Uab, so its angle is shifted
							// by the same -30°.
							double phaseI = double.Parse(rMultim["pfanga"].ToString());
							if (phaseCnt == 2)
								phaseI -= 30;

							double firstFx = 0;
							double firstFy = 0;

							u = ua;
							i = double.Parse(rMultim["ia"].ToString());
							if (u != 0 || i != 0)
							{
								// Same scaling as above: 70 × i / iMax, with a 7-unit stub for a
								// zero current. For example i = 2.5 and iMax = 5 give 35 units.
								double length = iMax != 0 ? (double)(70 * i) / iMax : 0;
								if (length == 0)
								{
									length = 7;
								}
								firstFx = length*Math.Sin(phaseI*Math.PI/180);
								firstFy = length*Math.Cos(phaseI*Math.PI/180);
								pointPairs.Add(firstFx, firstFy);
								line = new ArrowObj(colorUaIa, 15, 0, 0, firstFx, firstFy)
								{
									Line = { Width = 2 },
									Location = { CoordinateFrame = CoordType.AxisXYScale }
								};								
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, firstFx, firstFy, "Ia");
							}
							// An Ib arrow is drawn only for three phases; a two-element meter has
							// no B current.
							if (phaseCnt == 3)
							{
								// The B current angle is taken relative to the B voltage vector,
								// so the two angles are added.
								phaseI = double.Parse(rMultim["pfangb"].ToString()) + phaseB;
								u = ub;
								i = double.Parse(rMultim["ib"].ToString());
								if (u != 0 || i != 0)
								{
									double length = iMax != 0 ? (double)(70 * i) / iMax : 0;
									if (length == 0)
									{
										length = 7;
									}
									fx = length * Math.Sin(phaseI * Math.PI / 180);
									fy = length * Math.Cos(phaseI * Math.PI / 180);
									if (firstFx == 0 && firstFy == 0)
									{
										firstFx = fx;
										firstFy = fy;
									}
									pointPairs.Add(fx, fy);
									line = new ArrowObj(colorUbIb, 15, 0, 0, fx, fy)
									{
										Line = { Width = 2 },
										Location = { CoordinateFrame = CoordType.AxisXYScale }
									};
									tmpPane.GraphObjList.Add(line);
									AddVectorMark(tmpPane, fx, fy, "Ib");
								}
							}
							phaseI = double.Parse(rMultim["pfangc"].ToString());
							if (phaseCnt == 2)
							{
								// For phaseCnt 2, Ic is placed relative to the Ucb arrow. With
								// phaseMax 270 and pfangc 10, (10 + 30) % 360 = 40, plus 240 gives
								// 280, which is 10° past Ucb.
								phaseI = (phaseI + phaseMax - 240) % 360;
							}
							phaseI += phaseC;
							u = uc;
							i = double.Parse(rMultim["ic"].ToString());
							if (u != 0 || i != 0)
							{
								double length = iMax != 0 ? (double)(70 * i) / iMax : 0;
								if (length == 0)
								{
									length = 7;
								}
								fx = length * Math.Sin(phaseI * Math.PI / 180);
								fy = length * Math.Cos(phaseI * Math.PI / 180);
								if (firstFx == 0 && firstFy == 0)
								{
									firstFx = fx;
									firstFy = fy;
								}
								pointPairs.Add(fx, fy);
								line = new ArrowObj(colorUcIc, 15, 0, 0, fx, fy)
								{
									Line = { Width = 2 },
									Location = { CoordinateFrame = CoordType.AxisXYScale }
								};
								tmpPane.GraphObjList.Add(line);
								AddVectorMark(tmpPane, fx, fy, "Ic");
							}
							pointPairs.Add(firstFx, firstFy);
							// u and i still hold phase C's values here, so the dashed circle
							// depends on phase C having a voltage or current.
							if (u != 0 || i != 0)
							{
								// The dashed circle of radius 70 marks the full length of a
								// current arrow, behind the curves.
								EllipseObj circleI = new EllipseObj(-70, 70, 140, 140, Color.DarkGray, Color.White)
								{
									ZOrder = ZOrder.E_BehindCurves
								};
								circleI.Border.Style = DashStyle.DashDot;
								circleI.Border.DashOff = 10;
								circleI.Border.DashOn = 10;
								EllipseObj circle2 = circleI;
								tmpPane.GraphObjList.Add(circle2);
							}
						}
					}
					tmpPane.Chart.Fill = new Fill(Color.White);
				}
			}
			catch
			{}
			// The diagram pane is added before the table pane, and the pair is rendered as a 1920
			// by 1080 image at 480 dpi. An image is returned even when drawing stopped early.
			MasterPane master = new MasterPane();
			master.Add(tmpPane);
			master.Add(pane);
			return master.GetImage(1920, 1080, 480);
		}

		/// <summary>
		/// Получение возможных дат
		/// </summary>
		/// <param name="fiders">id фидера</param>
		/// <param name="dtBeg">Начальная дата</param>
		/// <param name="dtEnd">Конечная дата</param>
		public DataSet GetPossibleDates(string fiders, DateTime dtBeg, DateTime dtEnd)
		{
			// An invalid feeder list returns null without touching the database.
			if (!IsIdList(fiders))
				return null;
			DataSet ds = new DataSet();
			// ExecQry returns false on failure, which yields null. Times are listed newest first.
			// The end bound is moved one day later so that readings during dtEnd's own day fall
			// inside the between range.
			return !_dm.ExecQry(ds, "par_time", @"select dt from d_multim where idfiders={0} and dt between {1} and {2} order by dt desc", fiders, MainVar.DateToDateFormat(dtBeg), MainVar.DateToDateFormat(dtEnd.AddDays(1))) ? null : ds;
		}

		#endregion
	}
}
