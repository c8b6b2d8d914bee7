/*
 * Implements the scheme editor window: a Krypton-styled form with an element palette on the left,
 * document tabs in the middle and a property grid on the right. On load it pulls element images
 * and user objects from the database through dm into files and into imListObj. It then builds
 * palette groups and menu items keyed by the same names, so picking an item sets the current
 * scheme control's Option. Each tab is either a scheme page (a panel holding a SchemeControl) or a
 * project page (psProject), marked by the PageType name stored in the page's ToolTipBody.
 * curSchemeControl follows the selected tab, and every edit, zoom and grid command is sent to it,
 * while RefreshMenu and OnObjectSelected keep menu items and their toolbar twins in step.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Globalization;
using ComponentFactory.Krypton.Toolkit;
using ComponentFactory.Krypton.Navigator;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Scada.Model;
using Scada.Model.Model;
using System.Drawing;

namespace ARM
{
  // Редактор схем
	public class EditorF : Form
	{
    /// <summary>
    /// Counts the palette groups built by CreateElementMenus; menuHeader_Click walks the names
    /// "menu1" to "menu" plus this count. It is only ever incremented, so after the library editor
    /// rebuilds the palette it exceeds the number of groups, and the lookups of names that do not
    /// exist return null, which both loops skip.
    /// </summary>
    private int menuCount = 0;
    /// <summary>
    /// Applies the global Krypton palette mode; CreatePaletteMenu sets it to the mode stored in
    /// Config.Instance.PaletteMode.
    /// </summary>
    private ComponentFactory.Krypton.Toolkit.KryptonManager krMan;
		public System.Windows.Forms.MenuStrip mainMenu;

    private System.Windows.Forms.ToolStripMenuItem mnWork;
    private System.Windows.Forms.ToolStripMenuItem mnNew;
    private System.Windows.Forms.ToolStripMenuItem mnNewScheme;
    private System.Windows.Forms.ToolStripMenuItem mnNewProj;
    private System.Windows.Forms.ToolStripMenuItem mnNewTrend;
    private System.Windows.Forms.ToolStripMenuItem mnOpen;
    private System.Windows.Forms.ToolStripMenuItem mnOpenDisk;
    private System.Windows.Forms.ToolStripMenuItem mnOpenDB;
    private System.Windows.Forms.ToolStripMenuItem mnSave;
    private System.Windows.Forms.ToolStripMenuItem mnSaveAs;
    private System.Windows.Forms.ToolStripMenuItem mnSaveAsDisk;
    private System.Windows.Forms.ToolStripMenuItem mnSaveAsDB;
    private System.Windows.Forms.ToolStripMenuItem mnClosePage;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem15;
    private System.Windows.Forms.ToolStripMenuItem mnExport;
    private System.Windows.Forms.ToolStripMenuItem mnImport;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem16;
    private System.Windows.Forms.ToolStripMenuItem mnPalette;
    private System.Windows.Forms.ToolStripMenuItem mnTestScheme;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem12;
    private System.Windows.Forms.ToolStripMenuItem mnObjects;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem13;
    private System.Windows.Forms.ToolStripMenuItem mnBlocked;
    private System.Windows.Forms.ToolStripMenuItem mnExit;
    private System.Windows.Forms.ToolStripMenuItem mnEditMain;
    private System.Windows.Forms.ToolStripMenuItem mnDublicate;
    private System.Windows.Forms.ToolStripMenuItem mnCopy;
    private System.Windows.Forms.ToolStripMenuItem mnCut;
    private System.Windows.Forms.ToolStripMenuItem mnPaste;
    private System.Windows.Forms.ToolStripMenuItem mnDel;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem11;
    private System.Windows.Forms.ToolStripMenuItem mnUndo;
    private System.Windows.Forms.ToolStripMenuItem mnRedo;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem14;
    private System.Windows.Forms.ToolStripMenuItem mnGroup;
    private System.Windows.Forms.ToolStripMenuItem mnDelGroup;
    private System.Windows.Forms.ToolStripMenuItem mnBringToFront;
    private System.Windows.Forms.ToolStripMenuItem mnSendToBack;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem18;
    private System.Windows.Forms.ToolStripMenuItem mnRotateRight;
    private System.Windows.Forms.ToolStripMenuItem mnRotateLeft;
    private System.Windows.Forms.ToolStripMenuItem mnSetup;
    private System.Windows.Forms.ToolStripMenuItem mnMenuEditor;
    private System.Windows.Forms.ToolStripMenuItem mnObjTypes;
    private System.Windows.Forms.ToolStripMenuItem mnVocState;
    private System.Windows.Forms.ToolStripMenuItem mnScripts;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem19;
		private System.Windows.Forms.ToolStripMenuItem mnTranspEdit;
    private System.Windows.Forms.ToolStripMenuItem mnQuit;
    private System.Windows.Forms.ToolStripMenuItem mnExit2;
    private System.Windows.Forms.ToolStripMenuItem mnStay;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem mnUserChange;
    private System.Windows.Forms.ToolStripMenuItem mnPwdChange;
    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.ToolStripStatusLabel statusLab;
    protected System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripDropDownButton btNew;
    private System.Windows.Forms.ToolStripMenuItem btNewScheme;
    private System.Windows.Forms.ToolStripMenuItem btNewProj;
    private System.Windows.Forms.ToolStripMenuItem btNewTrend;
    private System.Windows.Forms.ToolStripButton btLoad2;
    private System.Windows.Forms.ToolStripSplitButton btLoad;
    private System.Windows.Forms.ToolStripButton btSave;
    private System.Windows.Forms.ToolStripDropDownButton btSaveAs;
    private System.Windows.Forms.ToolStripMenuItem btSaveAsDisk;
    private System.Windows.Forms.ToolStripMenuItem btSaveAsDB;
    private System.Windows.Forms.ToolStripButton btCloseScheme;
    protected System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton btDublicate;
    private System.Windows.Forms.ToolStripButton btCopy;
    private System.Windows.Forms.ToolStripButton btCut;
    private System.Windows.Forms.ToolStripButton btPaste;
    private System.Windows.Forms.ToolStripButton btDel;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton btUndo;
    private System.Windows.Forms.ToolStripButton btRedo;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripDropDownButton btZoom;
    private System.Windows.Forms.ToolStripMenuItem mnZoomIn;
    private System.Windows.Forms.ToolStripMenuItem mnZoomOut;
    private System.Windows.Forms.ToolStripMenuItem mnZoom;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem22;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem23;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem24;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem25;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem26;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem27;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem28;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem29;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem30;
    private System.Windows.Forms.ToolStripButton btZoomHeight;
    private System.Windows.Forms.ToolStripButton btZoomWidth;
    private System.Windows.Forms.ToolStripSplitButton btGrid;
    private System.Windows.Forms.ToolStripMenuItem mnGridOff;
    private System.Windows.Forms.ToolStripMenuItem mnGrid;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
    private System.Windows.Forms.ToolStripTextBox edGrid;
    private System.Windows.Forms.ToolStripButton btnGenerateLinks;
    private System.Windows.Forms.ToolStripButton btnRemoveLinks;
    protected System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripButton btTestScheme;
    private System.Windows.Forms.ToolStripButton btnCheckSignals;
    private System.Windows.Forms.ToolStripButton btnSetDefaultScheme;
    protected System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton btGroup;
    private System.Windows.Forms.ToolStripButton btDelGroup;
    private System.Windows.Forms.ToolStripButton btBringToFront;
    private System.Windows.Forms.ToolStripButton btSendToBack;
    private System.Windows.Forms.ToolStripSplitButton btnSpacing;
    private System.Windows.Forms.ToolStripMenuItem btnSpacingHorizontal;
    private System.Windows.Forms.ToolStripMenuItem btnSpacingVertical;
    private System.Windows.Forms.ToolStripSplitButton btnAlign;
    private System.Windows.Forms.ToolStripMenuItem btnAlignLeft;
    private System.Windows.Forms.ToolStripMenuItem btnAlignCenter;
    private System.Windows.Forms.ToolStripMenuItem btnAlignRight;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem17;
    private System.Windows.Forms.ToolStripMenuItem btnAlignTop;
    private System.Windows.Forms.ToolStripMenuItem btnAlignMiddle;
    private System.Windows.Forms.ToolStripMenuItem btnAlignBottom;
    private System.Windows.Forms.ToolStripButton btnRotateRight;
    private System.Windows.Forms.ToolStripButton btnRotateLeft;
		protected System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripButton btMenuEditor;
		private System.Windows.Forms.ToolStripButton btTranspEdit;
		private System.Windows.Forms.ToolStripButton btRenameAsSignal;
		protected System.Windows.Forms.ToolStripSeparator sepButton1;
		private System.Windows.Forms.ToolStripButton btAddUserObj;
		protected System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
    private System.Windows.Forms.ToolStripButton btConvertDB;
    private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer mainCont;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel menuPanel;
    private ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup test_menu;
    private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer grCont;
    /// <summary>
    /// Holds one page per open document. Each page's ToolTipBody carries a PageType name, and
    /// isNewPage, the open and save handlers, TCDoc_SelectedPageChanged and contextPageMenu_Opening
    /// read that text to tell scheme pages from project pages.
    /// </summary>
    private ComponentFactory.Krypton.Navigator.KryptonNavigator TCDoc;
    private ComponentFactory.Krypton.Navigator.KryptonPage tsDoc;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel DocPan;
    /// <summary>
    /// Shows either the selected elements or, when nothing is selected, the scheme control itself;
    /// edits made here are pushed back through propertyGrid_PropertyValueChanged.
    /// </summary>
    internal System.Windows.Forms.PropertyGrid propertyGrid;
    private ContextMenuStrip contextProperty;
    private ToolStripMenuItem mnResetProperty;
    private ContextMenuStrip mnNode;
    private ToolStripMenuItem pmnNodeNew;
    private ToolStripMenuItem pmnNodeEdit;
    private ToolStripMenuItem pmnNodeDel;
    private ToolStripSeparator pmnDiv;
    private ToolStripMenuItem pmnNodeCopy;
    private ToolStripMenuItem pmnNodePaste;
    /// <summary>
    /// Shared icon list: the designer fills it with built-in keys such as "UOBJ", and
    /// LoadMetafileList and LoadUserObjects add icons under element names and "OBJ_" names, which
    /// CreateOneMenu then looks up by key.
    /// </summary>
    internal System.Windows.Forms.ImageList imListObj;
    private System.Windows.Forms.ContextMenuStrip contextPageMenu;
    private System.Windows.Forms.ToolStripMenuItem mnClosePage2;
    private System.Windows.Forms.ToolStripMenuItem mnSchemeHistory;
    private Timer timSlider;
    private Timer timDevDrop;
    /// <summary>
    /// It is switched to editor mode and given the metafile list in the constructor, but the page
    /// that holds it, tsDoc, is disposed there, so no tab ever shows it.
    /// </summary>
    private SchemeControl schemeControl;//контрол схемы. Он запрятт навсегда в недрах формы)!
    /// <summary>
    /// Set by NewPage and by TCDoc_SelectedPageChanged, and null whenever a project page or no page
    /// is selected; every command handler checks it before use.
    /// </summary>
    private SchemeControl curSchemeControl = null;//текущий контрол схемы
    /// <summary>
    /// Received in the constructor and handed on to every new SchemeControl, psProject and
    /// TreeSchemesSelect dialog; all database queries in this form go through it.
    /// </summary>
    private DM dm = null;//класс работы с бд
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Enabled whenever a scheme page is created, loaded from the database or closed; its interval
    /// is 500 ms.
    /// </summary>
    public Timer timObjTree;

    /// <summary>
    /// Builds only the designer layout. dm, MainVar.mainForm, the palette menu and the cleanup of
    /// the placeholder page are done by the other constructor.
    /// </summary>
    public EditorF()
		{
			InitializeComponent();
		}

    /// <summary>
    /// The order matters: dm must be set before the Load event, because EditorF_Load queries
    /// through it, and MainVar.mainForm makes this form reachable from elsewhere in the program.
    /// </summary>
    public EditorF(DM _dm)
    {
      InitializeComponent();

      dm = _dm;
				schemeControl.EditorMode = true;

      SetLang();

      MainVar.mainForm = this;

      // Disposing the designer placeholders (a sample header group and the "Схема 1" page) and
      // clearing the pages leaves menuPanel and TCDoc empty. RefreshMenu therefore keeps page
      // commands disabled until a tab is opened.
      test_menu.Dispose();
      tsDoc.Dispose();
      TCDoc.Pages.Clear();

      // loading list of meta file
			schemeControl.metafileList = ScadaVar.MetafileList;

      // Creates the hidden palette submenu and applies the stored palette mode to krMan before the
      // form is shown.
      CreatePaletteMenu();
      fForm.useMDI=false;
    }

    private void SetLang() // установка языка для элеметов формы
    {
    }

    private void UpdateStatusText()
    {
    }
		#region MAIN EVENT

		/// <summary>
		/// Called after the user edits a value in the grid; the current scheme recomputes state
		/// from the changed property and redraws. Nothing happens on a project page, because
		/// curSchemeControl is null there.
		/// </summary>
		private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
      if (curSchemeControl != null)
      {
        curSchemeControl.propertyChanged();
        curSchemeControl.redraw(true);
      }
		}

    /// <summary>
    /// Images and user objects are loaded before CreateElementMenus because each palette item takes
    /// its icon index from imListObj by key. setStoredMenu then needs the groups to exist before it
    /// can reopen the saved one.
    /// </summary>
    private void EditorF_Load(object sender, EventArgs e)
    {
      UpdateStatusText();
      btnGenerateLinks.Visible = false;
      btnRemoveLinks.Visible = false;

      // Passing true lets dm.Blob2Image use files already on disk; the library editor path passes
      // false.
      LoadMetafileList(true);
      LoadUserObjects(true);

      CreateElementMenus(mnObjects);

      // The stored top-left point is used only if it lies within the primary screen, so (-5, 10)
      // or an X equal to the screen width leaves the designer's CenterParent position in place.
      if (Config.Instance.edwPoint.X >= 0 && Config.Instance.edwPoint.Y >= 0 &&
        Config.Instance.edwPoint.X < Screen.PrimaryScreen.Bounds.Width &&
        Config.Instance.edwPoint.Y < Screen.PrimaryScreen.Bounds.Height)
        Location = Config.Instance.edwPoint;

      // A stored size of 150 x 100 or smaller is ignored, because both sides must exceed these
      // limits before the stored value is used.
      if (Config.Instance.edwSize.Height > 100 && Config.Instance.edwSize.Width > 150)
        Size = Config.Instance.edwSize;

      // A stored Minimized state is never restored, so the editor always opens visible.
      if (Config.Instance.edwFormState != FormWindowState.Minimized) WindowState = Config.Instance.edwFormState;

      // Установка Splits 
      setStoredMenu();
      // Splitter widths saved by EditorF_FormClosed are restored last, after the panels have been
      // filled.
      mainCont.SplitterDistance = Config.Instance.edMenuWidth;
      grCont.SplitterDistance = Config.Instance.edDocWidth;

      // обновление команд меню и переключателей состояния
      RefreshMenu();
    }
    /// <summary>
    /// Загрузить метафайлы элементов
    /// </summary>
    private void LoadMetafileList(bool useFileCache)
    {
      // The first pass walks every 'I' image row with a non-null image, grouped by element and
      // ordered by val, and passes each image query and a target file name to dm.Blob2Image. The
      // second pass, below, reads the files by the same names.
      IDataReader rdr = dm.Select("select i.idimage,i.elementref,i.val,m.elementdenom from sc_elementimage i,sc_elementmenu m where m.imgType='I' and i.elementref=m.idelement and i.img is not null order by i.elementref,i.val");

      // nimg counts images within the current element; addstr is the file-name suffix derived from
      // it; oldref is the element id of the previous row, -1 so that the first row always starts a
      // new element.
      int nimg = -1;
      string addstr = "";
      int oldref = -1;
      while (rdr.Read())
      {
        // A new element id resets the counter. For example, three images of an element named PUMP
        // produce pump.wmf, pump_1.wmf and pump_2.wmf.
        if (int.Parse(rdr[1].ToString()) != oldref)
        {
          nimg = 0; addstr = ""; oldref = int.Parse(rdr[1].ToString());
        }
        else
        {
          nimg++; addstr = "_" + nimg.ToString();
        }

        // получение метафайла
        string sql = string.Format("select img from sc_elementimage where idimage={0}", Convert.ToInt64(rdr[0]));
        // The name is ImgDir, the lower-cased element name, the suffix and .wmf; the second pass
        // must build exactly the same string to find the file.
        string path = string.Format("{0}\\{1}{2}.{3}", Config.Instance.ImgDir, rdr[3].ToString().ToLower(), addstr, "wmf");
        dm.Blob2Image(path, sql, useFileCache);// загрузка картинки в файл
      }

			// The second query left-joins images onto menu elements with id 200 or more, so an
			// element with no image row still appears, with val 0 from coalesce. Its file then
			// usually does not exist and the row is skipped.
			ScadaVar.MetafileList.Clear();
			rdr = dm.Select("select m.elementdenom,coalesce(i.val,0) as val from sc_elementmenu m left join sc_elementimage i on m.idelement=i.elementref where m.idelement>=200 and m.imgType='I' order by i.elementref,i.val");
			nimg = 0;
			string oldDenom="";
			ScadaVar.MetafileStruct ms = default(ScadaVar.MetafileStruct);
			while (rdr.Read())
			{
				// The suffix is counted here by element name rather than by id. This relies on
				// rows of one element arriving together, which the order by elementref and val
				// gives.
				if (rdr[0].ToString() != oldDenom)
				{
					nimg = 0; addstr = ""; oldDenom = rdr[0].ToString();
				}
				else
				{
					nimg++; addstr = "_" + nimg.ToString();
				}

				// получение метафайла
				string path = string.Format("{0}\\{1}{2}.{3}", Config.Instance.ImgDir, oldDenom.ToLower(), addstr, "wmf");
				// GDI+ opens the file itself, so the path gets this system's separators.
				path = Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
				// A missing file is skipped silently, so that element gets neither a metafile
				// entry nor a palette icon.
				if (File.Exists(path))
				{
					// A file that GDI+ cannot open as a metafile is skipped through continue,
					// which leaves the remaining rows to load.
					try
					{
						ms.metafile = new System.Drawing.Imaging.Metafile(path);
					}
					catch (Exception)
					{
						continue;
					}
					if (ms.metafile != null)
					{
						ms.denom = oldDenom;
						// val is the image's own val column, or 0 for an element without images,
						// and the entry is added to the shared list under the element name.
						ms.val = double.Parse(rdr[1].ToString());
						ScadaVar.MetafileList.Add(ms);

						// Only the first image of each element, where nimg is 0, becomes its
						// palette icon; later images are only added to the metafile list.
						if (nimg == 0)
						{
							int width, height;
							// The metafile is fitted into the icon cell while keeping its aspect
							// ratio. For example, with a 32 x 32 cell and a metafile 100 wide and
							// 50 high, width is 32 and height is 50 / (100 / 32) = 16.
							if (ms.metafile.Width == ms.metafile.Height)
							{
								width = (int)imListObj.ImageSize.Width;
        	      	height = (int)imListObj.ImageSize.Height;
							}
							else
							{
								if (ms.metafile.Width < ms.metafile.Height)
								{
									width = (int)((float)ms.metafile.Width / ((float)ms.metafile.Height / (float)imListObj.ImageSize.Height));
									height = imListObj.ImageSize.Height;
								}
								else
								{
									width = imListObj.ImageSize.Width;
									height = (int)((float)ms.metafile.Height / ((float)ms.metafile.Width / (float)imListObj.ImageSize.Width));
								}		
							}

	          	// The bitmap always has the full cell size, and the scaled picture is centred in
	          	// it; in the example above it is drawn at y = (32 - 16) / 2 = 8.
	          	Bitmap bm = new Bitmap(imListObj.ImageSize.Width, imListObj.ImageSize.Height);
	          	using (Graphics g = Graphics.FromImage(bm))
	          	{
	          		g.DrawImage(ms.metafile, (int)(imListObj.ImageSize.Width-width)/2, (int)(imListObj.ImageSize.Height-height)/2, width, height);
	          	}
	          	// Removing an existing key first lets a reload from the library editor replace
	          	// icons instead of adding a second entry under the same name.
	          	if (imListObj.Images.ContainsKey(ms.denom)) imListObj.Images.RemoveByKey(ms.denom);
	          	imListObj.Images.Add(ms.denom, bm);
	          }
					}
				}
			}
			rdr.Close();
    }
    /// <summary>
    /// Загрузить пользовательские объекты
    /// </summary>
    private void LoadUserObjects(bool useFileCache)
    {
      // A scratch SchemeControl is needed only for its UserObjectLoader; it is disposed after the
      // loop, including when the catch block has handled an error.
      UserObject shape;
      SchemeControl sc = new SchemeControl();
      try
      {
        // получение объектов
        using (IDataReader rdr = dm.Select("select i.idimage,i.elementref,i.val,m.elementdenom from sc_elementimage i,sc_elementmenu m where m.imgType='O' and i.elementref=m.idelement and i.img is not null order by i.elementref,i.val"))
        {
          // Each 'O' row is fetched to ObjDir\name.scObj and, if it loads as a UserObject, drawn
          // into a 32 x 32 preview.
          while (rdr.Read())
          {
            // получение объекта
            string sql = string.Format("select img from sc_elementimage where idimage={0}", Convert.ToInt64(rdr[0]));
            string denom = rdr[3].ToString();
            string path = string.Format("{0}\\{1}.{2}", Config.Instance.ObjDir, denom.ToLower(), "scObj");
            dm.Blob2Image(path, sql, useFileCache);// загрузка объекта в файл
            if (sc.UserObjectLoader(path, out shape, true, true, false))
            {
              // The shape is deselected and moved to the origin so that the preview shows it
              // without selection marks and the x, y offsets passed to Draw alone decide where it
              // lands.
              shape.Selected = false;
              shape.PosX = 0;
              shape.PosY = 0;
              shape.canResize = true;

              // формирование картинки с объектом
              int x = 0;
              int y = 0;
              float scale;
              // The longer side is scaled to 31 pixels and the other side is centred. For a shape
              // 62 wide and 31 high, scale is 0.5, the scaled height is 15.5, and y = (int)(32 -
              // 15.5) / 2 = 16 / 2 = 8; a square shape takes the else branch and gets x = 0.
              if (shape.Width > shape.Height)
              {
                scale = (float)31 / shape.Width;
                y = (int)((float)32 - shape.Height * scale) / 2;
              }
              else
              {
                scale = (float)31 / shape.Height;
                x = (int)((float)32 - shape.Width * scale) / 2;
              }

              Image bm = new Bitmap(32, 32);
              using (Graphics g = Graphics.FromImage(bm))
              {
                shape.Draw(g, x, y, scale);
              }
              // The PNG is written next to the .scObj file, with the path separators converted for
              // this system.
              string pathpng = Path.ChangeExtension(path, ".png").Replace('\\', Path.DirectorySeparatorChar);

              // The "OBJ_" prefix keeps user-object icons apart from metafile icons that have the
              // same element name; CreateOneMenu adds the same prefix for 'O' rows.
              denom = "OBJ_" + denom;
              bm.Save(pathpng, ImageFormat.Png);
              if (imListObj.Images.ContainsKey(denom)) imListObj.Images.RemoveByKey(denom);
              Image img;
              // Image.FromFile keeps the file locked until the image is disposed. Copying it into
              // a new Bitmap and disposing the file image releases the PNG, so a later reload can
              // overwrite it.
              using (Image fileImg = Image.FromFile(pathpng)) img = new Bitmap(fileImg);
              imListObj.Images.Add(denom, img);
            }
          }
          rdr.Close();
        }
      }
      catch (Exception ex)
      {
        // The first failing object ends the loop, so objects after it get no icon; earlier icons
        // stay in imListObj.
        Msg.ShowError(this, "Помилка завантаження об'єкту користувача " + ex.Message);
      }
      sc.Dispose();
    }
    /// <summary>
    /// Создает контекстное меню с типовыми элементами схемы
    /// </summary>
    /// <param name="rootMenu"></param>
    private void CreateElementMenus(ToolStripDropDownItem rootMenu)
    {
      // Both the "Objects" drop-down and the palette panel are emptied first, so a rebuild after
      // the library editor does not duplicate groups.
      rootMenu.DropDownItems.Clear();
      menuPanel.Controls.Clear();

      int icount = 0;
      try
      {
        // The group count seeds the index given to each group, and each group takes one less than
        // the previous. Groups are read by id descending, so with group ids 5, 7 and 9, id 9
        // becomes menu3, id 7 menu2 and id 5 menu1.
        icount = dm.GetNumber("select count(*) from sc_elementmenu where ElementDenom='GROUP'");
        // выборка групп 
        IDataReader rdrGroup = dm.Select("select idElement,ElementName from sc_elementmenu where ElementDenom='GROUP' order by 1 desc");
        while (rdrGroup.Read())
        {
          ListView listView; ToolStripMenuItem mni;
          CreateOneGroup(rdrGroup[0].ToString(), rdrGroup[1].ToString(), icount--, out listView, out mni);

          // Inserting at position 0 while reading ids in descending order leaves the drop-down in
          // ascending id order.
          rootMenu.DropDownItems.Insert(0, mni);

          // выборка элементов в группе
          IDataReader rdr = dm.Select("select * from sc_elementmenu where visible = 0 and ParentRef=" + Convert.ToInt64(rdrGroup[0]).ToString());
          while (rdr.Read())
          {
            CreateOneMenu(rdr, listView, mni);
          }

          rdr.Close();
          menuCount++;
        }
        rdrGroup.Close();
      }
      catch (Exception ex)
      {
        // An exception stops the build at that point, so groups and items already created stay in
        // place.
        Msg.ShowError(this, "Помилка створення елемента меню " + ex.Message);
      }
    }

    /// <summary>
    /// Creates one collapsed accordion section in menuPanel and a matching drop-down menu item. Tag
    /// holds the group id, which setStoredMenu and menuHeader_Click parse as an int. The name
    /// "menu" plus idx is how menuHeader_Click finds the section, and TabIndex = idx decides
    /// whether the section docks at the top or the bottom.
    /// </summary>
    private void CreateOneGroup(string denom, string txt, int idx, out ListView listView, out ToolStripMenuItem mni)
    {
      KryptonHeaderGroup hg = new KryptonHeaderGroup();
      hg.Dock = System.Windows.Forms.DockStyle.Top;
      hg.HeaderStylePrimary = ComponentFactory.Krypton.Toolkit.HeaderStyle.Calendar;
      hg.HeaderStyleSecondary = ComponentFactory.Krypton.Toolkit.HeaderStyle.Secondary;
      hg.AutoSize = true;
      hg.CollapseTarget = ComponentFactory.Krypton.Toolkit.HeaderGroupCollapsedTarget.CollapsedToPrimary;
      hg.HeaderVisibleSecondary = false;
      hg.GroupBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlClient;
      hg.GroupBorderStyle = ComponentFactory.Krypton.Toolkit.PaletteBorderStyle.ButtonAlternate;
      hg.Panel.AutoScroll = false;
      hg.Panel.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ButtonAlternate;
      hg.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
      hg.Click += new System.EventHandler(this.menuHeader_Click);
      hg.ValuesPrimary.Heading = txt;
      hg.Name = "menu" + idx.ToString();
      hg.Tag = denom;
      hg.Collapsed = true;
      hg.TabIndex = idx;
      menuPanel.Controls.Add(hg);


      // добавление listview
      listView = new ListView();
      listView.Parent = hg.Panel;
      listView.Dock = DockStyle.Fill;
      listView.HideSelection = false;
      listView.MultiSelect = false;
      listView.LargeImageList = this.imListObj;
      // Click is routed to the same handler as the selection change, so clicking an already
      // selected item sets the option again.
      listView.SelectedIndexChanged += new EventHandler(mnListView_SelectedIndexChanged);
      listView.Click += new EventHandler(mnListView_SelectedIndexChanged);

      mni = new ToolStripMenuItem(txt);// добавление меню группы объектов
      mni.Image = ARM.Properties.Resources.group16_2;
      mni.Tag = denom;
    }

    /// <summary>
    /// Sends the selected palette item's Tag to the current scheme as its Option. When the
    /// selection is cleared, SelectedItems[0] throws, the exception is swallowed and the empty
    /// string is sent instead.
    /// </summary>
    private void mnListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (curSchemeControl == null) return;
      string option = "";
      try
      {
        ListView lv = sender as ListView;
        option = lv.SelectedItems[0].Tag.ToString();
      }
      catch { }
      curSchemeControl.Option = option;
    }

    /// <summary>
    /// Создает элемент контекстного меню
    /// </summary>
    /// <param name="rdr"></param>
    /// <param name="lvMenu"></param>
    /// <param name="tsmi"></param>
    private void CreateOneMenu(IDataReader rdr, ListView lvMenu, ToolStripDropDownItem tsmi)
    {
      // Column 1 of the row becomes the option key, with "OBJ_" added for user objects so that it
      // matches the icon key from LoadUserObjects.
      string opt = rdr[1].ToString();
      if (rdr["imgType"].ToString() == "O")
        opt = "OBJ_" + opt;
      // Элементы справа
      ListViewItem item = new ListViewItem();

      item.Text = rdr[2].ToString();
      item.Tag = opt;
      item.ToolTipText = rdr[3].ToString();
      // Returns -1 when no icon was built under that key; a user object that failed to load then
      // falls back to the built-in "UOBJ" icon, and any other item stays without an image.
      item.ImageIndex = getImgIdx(opt);
      if(item.ImageIndex < 0 && opt.StartsWith("OBJ_")) 
        item.ImageIndex = getImgIdx("UOBJ");
      // The item is added to the list view before item.ImageList is read below, because the item
      // only reaches an image list through its owning list view.
      lvMenu.Items.Add(item);

      // Еремещаемые объекты слева
      ToolStripMenuItem tsmiElem = new ToolStripMenuItem(item.Text);

      tsmiElem.Tag = opt;
      tsmiElem.Click += new System.EventHandler(this.mnElem_Click);
      if (item.ImageIndex >= 0)
        tsmiElem.Image = item.ImageList.Images[item.ImageIndex];
      tsmi.DropDownItems.Add(tsmiElem);
    }
    /// <summary>
    /// Same job as mnListView_SelectedIndexChanged for the drop-down copy of a palette item: its
    /// Tag becomes the scheme's Option, or the empty string if the cast fails.
    /// </summary>
    private void mnElem_Click(object sender, EventArgs e)
    {
      if (curSchemeControl == null) return;
      string option = "";
      try
      {
        ToolStripMenuItem mi = sender as ToolStripMenuItem;
        option = mi.Tag.ToString();
      }
      catch { }
      curSchemeControl.Option = option;
    }

    /// <summary>
    /// Key lookup in imListObj; returns -1 when the key is absent.
    /// </summary>
    private int getImgIdx(string denom)
    {
      return imListObj.Images.IndexOfKey(denom);
    }
    /// <summary>
    /// Показать выбранный таб
    /// </summary>
    private void setStoredMenu()
    {
      // nmTag holds the id of the section that was open at the last session, or -1 when all were
      // closed; the matching section is opened as if its header had been clicked.
      if (Config.Instance.nmTag >= 0)
      {
        foreach (Control c in menuPanel.Controls)
        {
          if (c is KryptonHeaderGroup)
          {
            KryptonHeaderGroup hg = (KryptonHeaderGroup)c;
            if (hg.Tag != null && int.Parse(hg.Tag.ToString()) == Config.Instance.nmTag)
            {
              menuHeader_Click(hg, null);
              break;
            }
          }
        }
      }
    }
    #endregion

    #region MENU SHEME

    /// <summary>
    /// Derives command availability from the number of tabs and from isNewPage. For a fresh scheme
    /// tab, Save and Export are disabled, the Save As button replaces the Save button, and Import
    /// is enabled; with no tabs, almost everything here is disabled.
    /// </summary>
    private void RefreshMenu()
    {
      // Отображение/доступность меню
      refreshUndoRedo();

      mnSave.Enabled = TCDoc.Pages.Count > 0 && !isNewPage();
      btSave.Enabled = mnSave.Enabled;
      mnSaveAs.Enabled = TCDoc.Pages.Count > 0;
      btSaveAs.Enabled = mnSaveAs.Enabled;
      btSaveAs.Visible = isNewPage();
      btSave.Visible = !btSaveAs.Visible;

      mnTestScheme.Enabled = TCDoc.Pages.Count > 0;
      btTestScheme.Enabled = mnTestScheme.Enabled;

      mnClosePage.Enabled = (TCDoc.Pages.Count > 0);
      btCloseScheme.Enabled = mnClosePage.Enabled;

      btZoomHeight.Enabled = btTestScheme.Enabled;
      btZoomWidth.Enabled = btTestScheme.Enabled;

      mnImport.Enabled = isNewPage();
      mnExport.Enabled = mnSave.Enabled;

      btnSetDefaultScheme.Enabled = btTestScheme.Enabled;
      btnCheckSignals.Enabled = btTestScheme.Enabled;

      mnZoom.Enabled = TCDoc.Pages.Count > 0;
      btZoom.Enabled = mnZoom.Enabled;
      mnGrid.Enabled = mnZoom.Enabled;
      btGrid.Enabled = mnZoom.Enabled;
    }

    /// <summary>
    /// Checks are made in this order: no page, project page (asks psProject.isNew), trend page,
    /// then a scheme page, whose first control is the panel holding the SchemeControl. Anything
    /// that cannot be identified counts as new, which keeps plain Save disabled.
    /// </summary>
    private bool isNewPage()
    {
      if (TCDoc.SelectedPage != null)
      {
        if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
        {
          psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
          if (SP != null) return SP.isNew;
          else return true;
        }
        if (TCDoc.SelectedPage.ToolTipBody == PageType.ptTREND.ToString())
        {
          return true;
        }
        if (TCDoc.SelectedPage.Controls[0].Controls.Count > 0)
        {
          SchemeControl SC = (TCDoc.SelectedPage.Controls[0].Controls[0] as SchemeControl);
          if (SC != null) return SC.isNew;
        }
        return true;
      }
      return true;
    }

    /// <summary>
    /// Menu items are set first and the toolbar buttons copy them, so both always agree.
    /// </summary>
    private void refreshUndoRedo()
    {
      // доступность Undo/Redo
      if (curSchemeControl == null)
      {
        mnRedo.Enabled = false;
        mnUndo.Enabled = false;
      }
      else
      {
        mnRedo.Enabled = curSchemeControl.RedoEnabled();
        mnUndo.Enabled = curSchemeControl.UndoEnabled();
      }

      // toolstrip
      btRedo.Enabled = mnRedo.Enabled;
      btUndo.Enabled = mnUndo.Enabled;
    }

    /// <summary>
    /// Works as an accordion. Clicking the open section closes it, docks every section at the top
    /// and stores -1. Clicking a closed section collapses all sections, docks those with a TabIndex
    /// up to its own at the top and the rest at the bottom, fills the middle with the clicked one
    /// and stores its id. With menu1 to menu3, clicking menu2 puts menu1 at the top, fills with
    /// menu2 and puts menu3 at the bottom.
    /// </summary>
    private void menuHeader_Click(object sender, EventArgs e)
		{
      menuPanel.BeginInit();
			KryptonHeaderGroup hgComp = (KryptonHeaderGroup) sender;
			if (!hgComp.Collapsed)
			{
				hgComp.Collapsed = true;

				for (int i = 1; i <= menuCount; i++)
				{
          object obj = menuPanel.Controls["menu" + i.ToString()];
          if (obj != null && obj is KryptonHeaderGroup)
          {
            KryptonHeaderGroup hg = (KryptonHeaderGroup)obj;
            if (hg.Dock != DockStyle.Top)
            {
              hg.Dock = DockStyle.Top;
              hg.BringToFront();
            }
          }
				}
				Config.Instance.nmTag = -1;
			}
			else
			{
				for (int i = 1; i <= menuCount; i++)
				{
					Control ctrl = menuPanel.Controls["menu" + i.ToString()];
          if (ctrl is KryptonHeaderGroup)
				  {
				    KryptonHeaderGroup hg = (KryptonHeaderGroup) ctrl;
				    hg.Collapsed = true;
				    if (hg.TabIndex <= hgComp.TabIndex)
				    {
				      hg.Dock = DockStyle.Top;
							hg.BringToFront();
				    }
				    else
				    {
				      hg.Dock = DockStyle.Bottom;
				      hg.SendToBack();
				    }
				  }
				}

				// AutoScroll stays off while the sections are rearranged between BeginInit and
				// EndInit and is switched on again after EndInit.
				hgComp.Panel.AutoScroll = false;
				hgComp.Collapsed = false;
				hgComp.Dock = DockStyle.Fill;
				Config.Instance.nmTag = int.Parse(hgComp.Tag.ToString());
			}
      menuPanel.EndInit();
      hgComp.Panel.AutoScroll = true;
    }

    private void mnPaletteItem_Click(object sender, System.EventArgs e)
    {
    }
    // создание меню со списком палитр
    private void CreatePaletteMenu()
    {
      // Builds one checkable item per Krypton palette mode, with the enum value in Tag; the
      // submenu is hidden in the designer.
      ToolStripMenuItem mnPal = mnPalette;
      mnPal.DropDownItems.Clear();

      ToolStripMenuItem tsmi;

      tsmi = new ToolStripMenuItem(PaletteModeManager.Office2007Black.ToString());
      tsmi.Tag = PaletteModeManager.Office2007Black;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.Office2007Blue.ToString());
      tsmi.Tag = PaletteModeManager.Office2007Blue;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.Office2007Silver.ToString());
      tsmi.Tag = PaletteModeManager.Office2007Silver;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.ProfessionalOffice2003.ToString());
      tsmi.Tag = PaletteModeManager.ProfessionalOffice2003;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.ProfessionalSystem.ToString());
      tsmi.Tag = PaletteModeManager.ProfessionalSystem;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.SparkleBlue.ToString());
      tsmi.Tag = PaletteModeManager.SparkleBlue;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.SparkleOrange.ToString());
      tsmi.Tag = PaletteModeManager.SparkleOrange;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);
      tsmi = new ToolStripMenuItem(PaletteModeManager.SparklePurple.ToString());
      tsmi.Tag = PaletteModeManager.SparklePurple;
      tsmi.CheckOnClick = true;
      tsmi.Click += new System.EventHandler(this.mnPaletteItem_Click);
      mnPal.DropDownItems.Add(tsmi);

      // Only the item equal to the stored mode is checked and applied to krMan; if none matches,
      // krMan keeps its current mode.
      foreach (ToolStripMenuItem tsmitem in mnPal.DropDownItems)
        if ((PaletteModeManager)tsmitem.Tag == Config.Instance.PaletteMode)
				{
					tsmitem.Checked = true;
					krMan.GlobalPaletteMode = (PaletteModeManager) tsmitem.Tag;
        }
    }
		#endregion

    /// <summary>
    /// A grid size of 0 switches the grid off.
    /// </summary>
    private void mnGridOff_Click(object sender, EventArgs e)
    {
      if(curSchemeControl != null)
        curSchemeControl.gridSize = 0;      
    }
    /// <summary>
    /// Shared by the preset grid items; each item's text is the size, so the item "15" sets a
    /// 15-pixel grid.
    /// </summary>
    private void mnGrid_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.gridSize = int.Parse(((ToolStripMenuItem)sender).Text);
    }

    /// <summary>
    /// Empty text or any non-digit character leaves the grid unchanged. TextChanged fires on each
    /// edit, so typing 1 and then 5 sets the grid to 1 and then to 15; MaxLength 4 keeps the value
    /// within Int16.
    /// </summary>
    private void edGrid_TextChanged(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
      {
        if (edGrid.Text != "")
        {
          string str = edGrid.Text;
          for (int i = 0; i < str.Length; i++)
          {
            char ch = str[i];
            if (!Char.IsNumber(ch)) return;
          }
          // только после комита записи в поле выполняем алгоритм изменения сетки
          curSchemeControl.gridSize = System.Convert.ToInt16(edGrid.Text);
          curSchemeControl.Refresh();
        }
      }
    }

    /// <summary>
    /// The Delete key removes the selection only when mnDel is enabled, which OnObjectSelected
    /// allows only while something is selected.
    /// </summary>
    private void schemeControl_KeyDown(object sender, KeyEventArgs e)
    { // нажатие клавиши на контроле схемы
      if (mnDel.Enabled && (e.KeyCode == Keys.Delete))
      {
        mnDel_Click(sender, null);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Raised by the scheme control whenever its selection changes. With an empty selection the
    /// grid shows the scheme control itself. Ordering, delete, copy and clone need at least one
    /// element, grouping needs two or more, and ungrouping and saving a user object are off or on
    /// for a single UserObject. Cut stays disabled, and Paste depends on Shapes.CopyList being
    /// non-empty.
    /// </summary>
    private void OnObjectSelected(object sender, PropertyEventArgs e)
    { 
      // Выделение элемента
      btAddUserObj.Enabled = false;

      // property
			if (e.ele.Length == 0) propertyGrid.SelectedObject = sender;
			else propertyGrid.SelectedObjects = e.ele;

      // Undo/Redo
      mnRedo.Enabled = e.Redoable;
      btRedo.Enabled = mnRedo.Enabled;
      mnUndo.Enabled = e.Undoable;
      btUndo.Enabled = mnUndo.Enabled;

      // Меню
      if (e.ele.Length != 0)
      {
				mnBringToFront.Enabled = true;
				mnSendToBack.Enabled = true;
				mnDel.Enabled = true;
				mnCopy.Enabled = true;
				mnDublicate.Enabled = true;
				if (e.ele.Length == 1 && e.ele[0] is UserObject)// Для групп и объекта пользователя скрываем Разгруппировать
					mnDelGroup.Enabled = false;
				else
					mnDelGroup.Enabled = true;

        // Rename-as-signal is enabled as soon as any selected element has a RealId greater than 0;
        // the loop stops at the first such element.
        foreach (Ele element in e.ele)
        {
          btRenameAsSignal.Enabled = element.RealId > 0;
          if (btRenameAsSignal.Enabled)
          {
            // Если есть привязка реального сигнала, то выходим из цикла
            break;
          }
        }
      }
      else
      {
				mnBringToFront.Enabled = false;
				mnSendToBack.Enabled = false;
				mnDel.Enabled = false;
				mnCopy.Enabled = false;
				mnDublicate.Enabled = false;
				mnDelGroup.Enabled = false;
        btRenameAsSignal.Enabled = false;
      }
      mnGroup.Enabled = e.ele.Length > 1;

      // ToolStrip
      btBringToFront.Enabled = mnBringToFront.Enabled;
      btSendToBack.Enabled = mnSendToBack.Enabled;
      btDel.Enabled = mnDel.Enabled;
      btCopy.Enabled = mnCopy.Enabled;
      btDublicate.Enabled = mnDublicate.Enabled;
      btGroup.Enabled = mnGroup.Enabled;
      btDelGroup.Enabled = mnDelGroup.Enabled;
      btnAlign.Enabled = btBringToFront.Enabled;
      btnSpacing.Enabled = btBringToFront.Enabled;
      btnRotateLeft.Enabled = mnBringToFront.Enabled;
      btnRotateRight.Enabled = mnBringToFront.Enabled;
      mnRotateLeft.Enabled = btnRotateLeft.Enabled;
      mnRotateRight.Enabled = btnRotateRight.Enabled;
      mnPaste.Enabled = Shapes.CopyList != null && Shapes.CopyList.Count > 0;
      btPaste.Enabled = mnPaste.Enabled;
      mnCut.Enabled = false; btCut.Enabled = mnCut.Enabled;
      btAddUserObj.Enabled = (e.ele.Length == 1) && (e.ele[0] is UserObject);
    }

    private void OnOptionChange(object sender, OptionEventArgs e)
    {
      // изменение опции
      if (e.option == "select")
      {
      }
    }

    /// <summary>
    /// Also called by schemeControl_KeyDown with null event arguments, which rmSelected does not
    /// receive.
    /// </summary>
    private void mnDel_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.rmSelected();
    }

    #region MAIN MENU
    private void mnNewScheme_Click(object sender, EventArgs e)
    {
      NewSchemeTab();
    }
    private void mnNewProj_Click(object sender, EventArgs e)
    {
      NewProjectTab();
    }

		/// <summary>
		/// The returned value is whatever NewPage returns, which the open handlers check before
		/// loading into the new tab.
		/// </summary>
		private bool NewSchemeTab()
		{
			return NewPage("Нова схема", PageType.ptSCHEME);
		}
		private bool NewProjectTab()
		{
			return NewPage("Новий проект", PageType.ptPROJECT);
		}

		/// <summary>
		/// Adds a page whose ToolTipBody records its PageType, then fills it. A scheme page gets an
		/// auto-scrolling panel holding a new SchemeControl of 814 x 1144 with no grid, wired to
		/// this form's key, wheel, selection and option handlers. A project page gets a psProject.
		/// Any other type leaves the added page empty and returns false.
		/// </summary>
		private bool NewPage(string newName, PageType pt)
    {
      try
      {
        // Создание нового таб 
        KryptonPage myPage = new KryptonPage(newName);
        myPage.ToolTipBody = pt.ToString();

        TCDoc.Pages.Add(myPage);
        switch (pt)
        {
					case PageType.ptSCHEME:
						// контрол
						SchemeControl sch = new SchemeControl();
						sch.KeyDown += new KeyEventHandler(this.schemeControl_KeyDown);
						sch.MouseWheel += new MouseEventHandler(this.SchemeControl_MouseWheel);

						NoAutoScrollPanel panel = new NoAutoScrollPanel();
						myPage.Controls.Add(panel);
						panel.Dock = DockStyle.Fill;
						panel.AutoScroll = true;
						panel.Controls.Add(sch);

						sch.EditorMode = true;
						sch.dm = dm;
						sch.metafileList = ScadaVar.MetafileList;
						sch.Location = new System.Drawing.Point(0, 0);
						sch.Size = new System.Drawing.Size(814, 1144);
						sch.A4 = false;
						sch.gridSize = 0;
						sch.BackColor = System.Drawing.Color.White;
						// события
						sch.objectSelected += new ObjectSelected(this.OnObjectSelected);
						sch.optionChanged += new OptionChanged(this.OnOptionChange);

						sch.SchemeName = newName;

						// curSchemeControl is assigned explicitly after the page is selected, so
						// it points at the new control whatever the selection-change handler
						// found.
						TCDoc.SelectedPage = myPage;
						sch.Focus();
						curSchemeControl = sch;

						RefreshMenu();
						timObjTree.Enabled = true;
            return true;
					case PageType.ptPROJECT:
						// The page holds the project composer itself, as the open and save
						// commands expect.
						psProject proj = new psProject(dm) { Dock = DockStyle.Fill };
						myPage.Controls.Add(proj);
						TCDoc.SelectedPage = myPage;
						// Scheme commands do nothing while a project page is current, because they
						// all check curSchemeControl for null.
						curSchemeControl = null;
						RefreshMenu();
						return true;
					default:
						break;
        }
        return false;
      }
      catch (Exception ex)
      {
        // The page may already have been added to TCDoc when the error occurs; the caller only
        // sees false.
        Err.ShowError("Помилка відкриття закладки", ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Изменение масштаба колёсиком мыши
    /// </summary>
    private void SchemeControl_MouseWheel(object sender, MouseEventArgs e)
    {
      // если нажат контрол
      if ((Control.ModifierKeys & Keys.Control) != Keys.Control) return;

      try
      {
      }
      catch { }
    }

    /// <summary>
    /// The file extension decides the path, and the comparison is case-sensitive, so "A.SCPROJ"
    /// takes the scheme branch. .scProj loads into a new project tab and takes its name and path
    /// from the file when the project sets none. .xml is imported into a new scheme tab behind a
    /// wait dialog. Anything else goes to LoaderFromFile. A failed load closes the tab it just
    /// opened.
    /// </summary>
    private void mnOpenDisk_Click(object sender, EventArgs e)
    {
      //Открытие схемы или проекта c файла

      using (OpenFileDialog ofd = new OpenFileDialog())
      {
        ofd.InitialDirectory = Config.Instance.LastDir;
        ofd.DefaultExt = "scProj";
        ofd.Title = "Відкриття схеми або проекту";
        ofd.Filter = "Файли проектів та схем (*.scProj; *.shape)|*.scProj;*.shape|Файли проектів (*.scProj)|*.scProj|Файли схем (*.shape)|*.shape|Файли імпорту (*.xml)|*.xml|Всі файли (*.*)|*.*";

        if (ofd.ShowDialog() == DialogResult.OK)
        {
          // The chosen folder is remembered in LastDir as the start folder for the next dialog,
          // and mnTestScheme_Click writes test.shape into it.
          Config.Instance.LastDir = Path.GetDirectoryName(ofd.FileName);

          if (Path.GetExtension(ofd.FileName) == ".scProj")
          {
            //проект загружается в новую схему
            if (NewProjectTab())
            {
              if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
              {// закладка проекта
                psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
                if (SP != null)
									if (SP.Loader(ofd.FileName))
									{	//загрузка выполнена
										if (String.IsNullOrEmpty(SP.ProjectName)) SP.ProjectName = Path.GetFileNameWithoutExtension(ofd.FileName);
										if (String.IsNullOrEmpty(SP.ProjectPath)) SP.ProjectPath = ofd.FileName;
										TCDoc.SelectedPage.Text = SP.ProjectName;
									}
									else
										CloseSelectedTab();
              }
            }
          }
          else
          {
            if (NewSchemeTab())
            {
              // закладка схемы
              // открытие схемы
              if (curSchemeControl == null) return;
              if (Path.GetExtension(ofd.FileName) == ".xml")
              {
                DoWait doWait = new DoWait(null, null, string.Empty) { FormStyle = DoWait.Style.Marquee };
                doWait.Busy("Йде імпорт схеми, будь ласка заждіть...");
                curSchemeControl.ImportFromXml(ofd.FileName, Config.Instance.XlsExportPath);
                doWait.NotBusy();
                // The import path returns before RefreshMenu, so the menu states are refreshed
                // only by later events.
                return;
              }
              else
              {
	              if(curSchemeControl.LoaderFromFile(ofd.FileName)) 
                  TCDoc.SelectedPage.Text = curSchemeControl.SchemeName;
                else
                  CloseSelectedTab();
              }
            }
          }
        }
      }
      RefreshMenu();
    }

    /// <summary>
    /// Lets the user pick a database element, downloads its content and opens it in a new tab by
    /// its type. For database documents the element id, as text, is stored as the project path or
    /// the scheme path, which mnTestScheme_Click later parses back for database schemes. An empty
    /// download only shows a warning.
    /// </summary>
    private void mnOpenDB_Click(object sender, EventArgs e)
    {
      //Открытие схемы или проекта in Bd
      DateTime dateTimeBeg = DateTime.Now;
      TreeSchemesSelect tssDlg = new TreeSchemesSelect(dm, SelectionMode.One,
        string.Empty, TreeSchemesSelect.EditMode.Disable, DbScheme.ElemType.NotGroup,string.Empty, true);

      if (tssDlg.ShowDialog() == DialogResult.OK)
      {
        if (tssDlg.SelectedNode.Scheme.DownloadFile())
        {
          if (tssDlg.SelectedNode.Scheme.File.Length == 0)
          {
            Msg.ShowMessage(this, Properties.Resources.msgEmptyElement, Properties.CommonResource.cWarning, MessageBoxIcon.Asterisk);
          }
          else
          {
						if (tssDlg.SelectedNode.Scheme.Type == DbScheme.ElemType.Project)
						{
							if (NewProjectTab())
							{
								if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
								{
									psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
									if (SP != null)
										if (SP.LoaderFromBd(tssDlg.SelectedNode.Scheme.File))
										{
											SP.ProjectPath = tssDlg.SelectedNode.Scheme.Id.ToString();
											TCDoc.SelectedPage.Text = SP.ProjectName;
										}
										else
											CloseSelectedTab();
								}
							}
						}
						else if (tssDlg.SelectedNode.Scheme.Type == DbScheme.ElemType.Scheme)
						{
							if (NewSchemeTab())
							{
								if (curSchemeControl == null) return;
								if (curSchemeControl.LoaderFromBd(tssDlg.SelectedNode.Scheme.File, tssDlg.SelectedNode.Scheme.Id))
								{
									curSchemeControl.setSchemePath(tssDlg.SelectedNode.Scheme.Id.ToString());
									curSchemeControl.SchemeName = tssDlg.SelectedNode.Scheme.Name;
									TCDoc.SelectedPage.Text = curSchemeControl.SchemeName;
									timObjTree.Enabled = true;
								}
								else
									CloseSelectedTab();
              }
            }
            // The downloaded stream is closed once the tab has been filled or closed.
            tssDlg.SelectedNode.Scheme.File.Close();
          }
        }
      }
      RefreshMenu();
      TimeSpan ts = DateTime.Now - dateTimeBeg;
    }
    /// <summary>
    /// Same flow as mnOpenDB_Click, used by the toolbar open buttons; only the title of the
    /// empty-element warning comes from a different resource.
    /// </summary>
    private void btLoadFromBd_Click(object sender, EventArgs e)
    {
      //Открытие схемы или проекта in Bd
      DateTime dateTimeBeg = DateTime.Now;
      TreeSchemesSelect tssDlg = new TreeSchemesSelect(dm, SelectionMode.One,
        string.Empty, TreeSchemesSelect.EditMode.Disable, DbScheme.ElemType.NotGroup,string.Empty, true);

      if (tssDlg.ShowDialog() == DialogResult.OK)
      {
        if (tssDlg.SelectedNode.Scheme.DownloadFile())
        {
          if (tssDlg.SelectedNode.Scheme.File.Length == 0)
            Msg.ShowMessage(this, Properties.Resources.msgEmptyElement, Properties.Resources.msgWarning, MessageBoxIcon.Asterisk);
          else
          {
						if (tssDlg.SelectedNode.Scheme.Type == DbScheme.ElemType.Project)
						{
							if (NewProjectTab())
							{
								if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
								{
									psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
									if (SP != null)
										if (SP.LoaderFromBd(tssDlg.SelectedNode.Scheme.File))
										{
											SP.ProjectPath = tssDlg.SelectedNode.Scheme.Id.ToString();
											TCDoc.SelectedPage.Text = SP.ProjectName;
										}
										else
											CloseSelectedTab();
								}
							}
						}
						else if (tssDlg.SelectedNode.Scheme.Type == DbScheme.ElemType.Scheme)
						{
							if (NewSchemeTab())
							{
								if (curSchemeControl == null) return;
								if (curSchemeControl.LoaderFromBd(tssDlg.SelectedNode.Scheme.File, tssDlg.SelectedNode.Scheme.Id))
								{
									curSchemeControl.setSchemePath(tssDlg.SelectedNode.Scheme.Id.ToString());
									curSchemeControl.SchemeName = tssDlg.SelectedNode.Scheme.Name;
									TCDoc.SelectedPage.Text = curSchemeControl.SchemeName;
									timObjTree.Enabled = true;
								}
								else
									CloseSelectedTab();
              }
            }
            tssDlg.SelectedNode.Scheme.File.Close();
          }
        }
      }
      RefreshMenu();
      TimeSpan ts = DateTime.Now - dateTimeBeg;
    }

		/// <summary>
		/// Saves the current tab into the database. The current name pre-fills the dialog, a scheme
		/// takes the chosen node's name and id before SaverToBd runs, and a project takes the
		/// node's Text and Name. The file is committed only after a successful save and then
		/// closed; a scheme's name and path are set again from the committed node.
		/// </summary>
		private void btSaveInBd_Click(object sender, EventArgs e)
		{
			//Сохранение схемы или проекта in Bd
			if (TCDoc.SelectedPage == null) return;
			string sName = string.Empty;
			DbScheme.ElemType etType = DbScheme.ElemType.Scheme;

			if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
			{ // закладка проекта
				etType = DbScheme.ElemType.Project;
				psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
				sName = SP.ProjectName;
			}
			else
			{// закладка схемы
				sName = curSchemeControl.SchemeName;
			}

			TreeSchemesSelect tssDlg = new TreeSchemesSelect(dm, SelectionMode.One,
				string.Empty, TreeSchemesSelect.EditMode.Saving, etType, sName, false);

			if (tssDlg.ShowDialog() == DialogResult.OK)
			{
				SchemeTreeNode stn = tssDlg.SelectedNode;
				bool fOk = false;

				if (etType == DbScheme.ElemType.Scheme)
				{ // закладка схемы
					DoWait doWait = new DoWait(null, null, string.Empty) { FormStyle = DoWait.Style.Marquee };
					doWait.Busy(Properties.Resources.msgSaveScheme);

					curSchemeControl.SchemeName = stn.Scheme.Name;
					curSchemeControl.setSchemePath(stn.Scheme.Id.ToString());
					fOk = curSchemeControl.SaverToBd(stn.Scheme.File, stn.Text);

					doWait.NotBusy();
				}
				else
				{ // закладка проекта
					psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
					if (SP != null)
					{
						SP.ProjectName = stn.Text;
						SP.ProjectPath = stn.Name;
						if (SP.SaverToBd(stn.Scheme.File, stn.Scheme.Name))
						{
							TCDoc.SelectedPage.Text = SP.ProjectName;
							fOk = true;
						}
					}
				}

				if (fOk && stn.Scheme.CommitFile())
				{
					stn.Scheme.File.Close();
					if (TCDoc.SelectedPage.ToolTipBody == PageType.ptSCHEME.ToString() && curSchemeControl != null)
					{
						curSchemeControl.SchemeName = stn.Scheme.Name;
						curSchemeControl.setSchemePath(stn.Scheme.Id.ToString());
					}
				}
			}
			RefreshMenu();
		}

		/// <summary>
		/// Writes the current tab to a file through its own Saver; trend pages are refused. It is
		/// attached to both Export and the toolbar "save to file" item, and after a scheme is saved
		/// the grid shows the scheme itself.
		/// </summary>
		private void mnSaveDisk_Click(object sender, EventArgs e)
    {
      //Сохранение схемы или проекта на диск (Файл)
      if (TCDoc.SelectedPage == null) return;
      if (TCDoc.SelectedPage.ToolTipBody == PageType.ptTREND.ToString())
      {
        Err.ShowError(Properties.Resources.msgErr, Properties.Resources.errSaveTrandNotSupport);
      }
      else if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
      { // закладка проекта
        psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject); 
        if (SP != null) if (SP.Saver()) TCDoc.SelectedPage.Text = SP.ProjectName;
      }
      else
      { // закладка схемы
        if (curSchemeControl != null) if (curSchemeControl.Saver())
        {
          TCDoc.SelectedPage.Text = curSchemeControl.SchemeName;
					propertyGrid.SelectedObject = curSchemeControl;
				}
      }
      RefreshMenu();
    }

    /// <summary>
    /// Same as mnSaveDisk_Click apart from the error title resource.
    /// </summary>
    private void mnSaveAsDisk_Click(object sender, EventArgs e)
    { // сохранение схемы как...
      if (TCDoc.SelectedPage == null) return;
      if (TCDoc.SelectedPage.ToolTipBody == PageType.ptTREND.ToString())
      {
        Err.ShowError(Properties.CommonResource.cError , Properties.Resources.errSaveTrandNotSupport);
      }
      else if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
      { // закладка проекта
        psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
        if (SP != null) if (SP.Saver()) TCDoc.SelectedPage.Text = SP.ProjectName;
      }
      else
      { // закладка схемы
        if (curSchemeControl != null) if (curSchemeControl.Saver())
        {
          TCDoc.SelectedPage.Text = curSchemeControl.SchemeName;
					propertyGrid.SelectedObject = curSchemeControl;
				}
      }
      RefreshMenu();
    }

    /// <summary>
    /// Same flow as btSaveInBd_Click, reached from the "Save as, database" menu item.
    /// </summary>
    private void mnSaveAsDB_Click(object sender, EventArgs e)
    {
      // Сохранение схемы или проекта в БД - как...
      if (TCDoc.SelectedPage == null) return;
      string sName = string.Empty;
      DbScheme.ElemType etType = DbScheme.ElemType.Scheme;

			if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
			{ // закладка проекта
				etType = DbScheme.ElemType.Project;
				psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
				sName = SP.ProjectName;
			}
			else
			{// закладка схемы
				sName = curSchemeControl.SchemeName;
			}

			TreeSchemesSelect tssDlg = new TreeSchemesSelect(dm, SelectionMode.One,
					string.Empty, TreeSchemesSelect.EditMode.Saving , etType, sName, false);

			if (tssDlg.ShowDialog() == DialogResult.OK)
			{
				SchemeTreeNode stn = tssDlg.SelectedNode;
				bool fOk = false;

				if (etType == DbScheme.ElemType.Scheme)
				{ // закладка схемы
					DoWait doWait = new DoWait(null, null, string.Empty) { FormStyle = DoWait.Style.Marquee };
					doWait.Busy(Properties.Resources.msgSaveScheme);

					curSchemeControl.SchemeName = stn.Scheme.Name;
					curSchemeControl.setSchemePath(stn.Scheme.Id.ToString());
					fOk = curSchemeControl.SaverToBd(stn.Scheme.File, stn.Text);

					doWait.NotBusy();
				}
				else
				{ // закладка проекта
					psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
					if (SP != null)
					{
						SP.ProjectName = stn.Text;
						SP.ProjectPath = stn.Name;
						if (SP.SaverToBd(stn.Scheme.File, stn.Scheme.Name))
						{
							TCDoc.SelectedPage.Text = SP.ProjectName;
							fOk = true;
						}
					}
				}

				if (fOk && stn.Scheme.CommitFile())
				{
					stn.Scheme.File.Close();
					if (TCDoc.SelectedPage.ToolTipBody == PageType.ptSCHEME.ToString() && curSchemeControl != null)
					{
						curSchemeControl.SchemeName = stn.Scheme.Name;
						curSchemeControl.setSchemePath(stn.Scheme.Id.ToString());
					}
				}
			}
			RefreshMenu();
		}

    // Сохранение
    private void mnSave_Click(object sender, EventArgs e)
    {
      //Сохранение схемы или проекта
      DateTime dateTimeBeg = DateTime.Now;
			// Saves in place through SaverFast. It relies on RefreshMenu, which enables this
			// command only when a tab exists and is not new; SelectedPage is read here without a
			// null check.
			if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
			{ // закладка проекта
				psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
				if (SP != null)
				{
					SP.SaverFast();
					RefreshMenu();
				}
			}
			else
			{
        if (curSchemeControl != null)
        {
          curSchemeControl.SaverFast("", false);
          RefreshMenu();
        }
			}
			TimeSpan ts = DateTime.Now - dateTimeBeg;
    }

    /// <summary>
    /// Asks for confirmation, with the page title placed inside the question text, before closing.
    /// </summary>
    private void mnClosePage_Click(object sender, EventArgs e)
    { // закрыть текущий таб
      if (TCDoc.SelectedPage != null)
      {
        if (Msg.ShowQuestion(this, Properties.Resources.msgCloseTab + TCDoc.SelectedPage.Text + "'?", Properties.Resources.msgQuestion))
        {
					CloseSelectedTab();
        }
      }
    }

    /// <summary>
    /// Same flow as mnOpenDisk_Click with localised dialog texts; the designer attaches it to
    /// Import, which RefreshMenu enables only on new pages.
    /// </summary>
    private void mnOpen_Click(object sender, EventArgs e)
    {
      //Открытие схемы или проекта c файла

      using (OpenFileDialog ofd = new OpenFileDialog())
      {
        ofd.InitialDirectory = Config.Instance.LastDir;
        ofd.DefaultExt = "scProj";
        ofd.Title = Properties.Resources.openProjOrScheme;
        ofd.Filter = Properties.Resources.ProjectAndSchemeFiles + " (*.scProj; *.shape)|*.scProj;*.shape|"
            + Properties.Resources.ProjectFiles + " (*.scProj)|*.scProj|"
            + Properties.Resources.SchemeFiles + " (*.shape)|*.shape|"
            + Properties.Resources.ImportFiles + " (*.xml)|*.xml|"
            + Properties.Resources.AllFiles + " (*.*)|*.*";

        if (ofd.ShowDialog() == DialogResult.OK)
        {
          Config.Instance.LastDir = Path.GetDirectoryName(ofd.FileName);

          if (Path.GetExtension(ofd.FileName) == ".scProj")
          {
            //проект загружается в новую схему
            if (NewProjectTab())
            {
              if (TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
              {// закладка проекта
                psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
                if (SP != null)
									if (SP.Loader(ofd.FileName))
                  {	//загрузка выполнена
                    if (String.IsNullOrEmpty(SP.ProjectName)) SP.ProjectName = Path.GetFileNameWithoutExtension(ofd.FileName);
                    if (String.IsNullOrEmpty(SP.ProjectPath)) SP.ProjectPath = ofd.FileName;
                    TCDoc.SelectedPage.Text = SP.ProjectName;
                  }
									else
										CloseSelectedTab();
              }
            }
          }
          else
          {
            if (NewSchemeTab())
            {
              // закладка схемы
              // открытие схемы
              if (curSchemeControl == null) return;
              if (Path.GetExtension(ofd.FileName) == ".xml")
              {
                DoWait doWait = new DoWait(null, null, string.Empty) { FormStyle = DoWait.Style.Marquee };
                doWait.Busy("Йде імпорт схеми, будь ласка заждіть...");
                curSchemeControl.ImportFromXml(ofd.FileName, Config.Instance.XlsExportPath);
                doWait.NotBusy();
                return;
              }
              else
              {
	              if(curSchemeControl.LoaderFromFile(ofd.FileName)) 
                  TCDoc.SelectedPage.Text = curSchemeControl.SchemeName;
                else
                  CloseSelectedTab();
              }
            }
          }
        }
      }
      RefreshMenu();
    }

    private void mnExit_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// For a scheme page, curSchemeControl is the control on the selected page, so it is disposed
    /// together with its tab; for a project page it is null and only the page is removed.
    /// </summary>
    private void CloseSelectedTab()
    {
			if (TCDoc.SelectedPage != null)
			{
        if(curSchemeControl != null)
          curSchemeControl.Dispose();
				TCDoc.Pages.Remove(TCDoc.SelectedPage);
				timObjTree.Enabled = true;
			}
      RefreshMenu();
    }
    #endregion

    #region EDIT MENU
    private void mnDublicate_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.cpSelected();
    }
    /// <summary>
    /// Paste is enabled at once, because the copy has just filled the shared copy list.
    /// </summary>
    private void mnCopy_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
      {
        curSchemeControl.Copy();
        mnPaste.Enabled = true;
        btPaste.Enabled = true;
      }
    }
    private void mnCut_Click(object sender, EventArgs e)
    {
    }
    private void mnPaste_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
      {
        curSchemeControl.Paste();
      }
    }

    /// <summary>
    /// The scheme control holds the undo history; refreshUndoRedo then reads its new Undo and Redo
    /// availability.
    /// </summary>
    private void mnUndo_Click(object sender, EventArgs e)
    {
      // UNDO
      if (curSchemeControl != null)
      {
        curSchemeControl.Undo();
        refreshUndoRedo();
      }
    }

    private void mnRedo_Click(object sender, EventArgs e)
    {
      // REDO
      if (curSchemeControl != null)
      {
        curSchemeControl.Redo();
        refreshUndoRedo();
      }
    }

    private void mnGroup_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.groupSelected();
    }

    private void mnDelGroup_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.deGroupSelected();
    }

    private void mnBringToFront_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.primoPiano();
    }

    private void mnSendToBack_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.secondoPiano();
    }

    private void mnRotateRight_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.RotateSelected90(true);
    }

    private void mnRotateLeft_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.RotateSelected90(false);
    }
    
    private void btnRotateRight_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.RotateSelected90(true);
    }

    private void btnRotateLeft_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.RotateSelected90(false);
    }

    /// <summary>
    /// Shared by the split button and its items. Choosing an item copies its text, image and tag
    /// onto the split button, so clicking the button itself repeats the last choice. Tag "0" is
    /// horizontal and "1" vertical spacing, and before any choice the button's Tag is null and
    /// nothing moves.
    /// </summary>
    private void btnSpacing_ButtonClick(object sender, EventArgs e)
    {
      ToolStripDropDownItem ddi = sender as ToolStripDropDownItem;
      if (ddi == null) return;

      btnSpacing.Text   = ddi.Text;
      btnSpacing.Image  = ddi.Image;
      btnSpacing.Tag    = ddi.Tag;

      if (curSchemeControl != null && ddi.Tag != null)
        curSchemeControl.MoveSelected(int.Parse(ddi.Tag.ToString()));
    }

    /// <summary>
    /// Same scheme as btnSpacing_ButtonClick, with tags 0 to 5 for the six alignments. The
    /// separator is also wired here, but it is not a ToolStripDropDownItem, so the cast gives null
    /// and the method returns.
    /// </summary>
    private void btnAlign_ButtonClick(object sender, EventArgs e)
    {
      ToolStripDropDownItem ddi = sender as ToolStripDropDownItem;
      if (ddi == null) return;
      
      btnAlign.Text = ddi.Text;
      btnAlign.Image = ddi.Image;
      btnAlign.Tag = ddi.Tag;

      if (curSchemeControl != null && ddi.Tag != null)
        curSchemeControl.AlignSelected(int.Parse(ddi.Tag.ToString()));
    }
    #endregion

    #region VIEW MENU
    /// <summary>
    /// Divides by the current zoom to get the unzoomed size, then fits its height to the page. With
    /// a page of 600 x 423 and an unzoomed size of 814 x 1144, the zoom is 423 / 1144 ≈ 0.37 and
    /// the width becomes 301, which fits. If the width would not fit, the page height is reduced by
    /// 18 before dividing.
    /// </summary>
    private void btZoomHeight_Click(object sender, EventArgs e)
    {
      if (curSchemeControl == null) return;
      Size real = new Size((int)(curSchemeControl.Width / curSchemeControl.Zoom),
                           (int)(curSchemeControl.Height / curSchemeControl.Zoom));

      float newzoom = (float)TCDoc.SelectedPage.Size.Height / (float)real.Height;
      if (real.Width * newzoom > TCDoc.SelectedPage.Size.Width)
        newzoom = (float)(TCDoc.SelectedPage.Size.Height - 18) / (float)real.Height;

      curSchemeControl.Zoom = (float)newzoom;
    }

    /// <summary>
    /// Mirror of btZoomHeight_Click for width. With a page of 626 x 423 and 814 x 1144 unzoomed,
    /// 626 / 814 ≈ 0.77 gives a height of about 880, which is taller than the page, so the zoom
    /// becomes (626 - 18) / 814 ≈ 0.75.
    /// </summary>
    private void btZoomWidth_Click(object sender, EventArgs e)
    {
      if (curSchemeControl == null) return;
      Size real = new Size((int)(curSchemeControl.Width / curSchemeControl.Zoom),
                           (int)(curSchemeControl.Height / curSchemeControl.Zoom));

      float newzoom = (float)TCDoc.SelectedPage.Size.Width / (float)real.Width;
      if (real.Height * newzoom > TCDoc.SelectedPage.Size.Height)
        newzoom = (float)(TCDoc.SelectedPage.Size.Width - 18) / (float)real.Width;

      curSchemeControl.Zoom = (float)newzoom;
    }

    /// <summary>
    /// In the designer this handler is attached to mnZoomOut, and mnZoomOut_Click to mnZoomIn.
    /// </summary>
    private void mnZoomIn_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.zoomIn();
    }
    private void mnZoomOut_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
        curSchemeControl.zoomOut();
    }

    /// <summary>
    /// Shared by the preset zoom items. The text is parsed with "." as the decimal separator
    /// whatever the culture, so "0.25" gives 0.25 and "3" gives 3.
    /// </summary>
    private void mnZoom_Click(object sender, EventArgs e)
    {
      if (curSchemeControl != null)
      {
        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.NumberDecimalSeparator = ".";
        curSchemeControl.Zoom = (float)Convert.ToDouble(((ToolStripMenuItem)sender).Text, nfi);
      }
    }


    #endregion

    private void mnResetProperty_Click(object sender, EventArgs e)
    {
      PropertyGrid PG = propertyGrid;
      if (PG != null) PG.ResetSelectedProperty();
    }

    /// <summary>
    /// Same as mnClosePage_Click, opened from the tab context menu.
    /// </summary>
    private void mnClosePage2_Click(object sender, EventArgs e)
    {
      if (TCDoc.SelectedPage != null)
      {
        if (Msg.ShowQuestion(this, Properties.Resources.msgCloseTab + TCDoc.SelectedPage.Text + "'?", Properties.Resources.msgQuestion))
        {
          CloseSelectedTab();
        }
      }
    }

    private void pmnNodeEdit_Click(object sender, EventArgs e)
    {
    }
    private void pmnNodeDel_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Cancels the menu when there is no page; the history item is enabled only for a scheme page
    /// whose control reports isDB.
    /// </summary>
    private void contextPageMenu_Opening(object sender, CancelEventArgs e)
    {
      if (TCDoc.SelectedPage != null)
      {
        mnSchemeHistory.Enabled = TCDoc.SelectedPage.ToolTipBody == PageType.ptSCHEME.ToString() &&
          curSchemeControl != null && curSchemeControl.isDB;
      }
      else e.Cancel = true;
    }

    private void mnNode_Opening(object sender, CancelEventArgs e)
    {
    }
    private void pmnNodeNew_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Stores what EditorF_Load reads back (window state, both splitter widths, location and size),
    /// then writes the configuration.
    /// </summary>
    private void EditorF_FormClosed(object sender, FormClosedEventArgs e)
		{
      Config.Instance.edwFormState = WindowState;
			Config.Instance.edMenuWidth = mainCont.SplitterDistance;
      Config.Instance.edDocWidth = grCont.SplitterDistance;
      Config.Instance.edwPoint = this.Location;
      Config.Instance.edwSize              = this.Size;

      Config.Instance.Save();
		}

    private void EditorF_LocationChanged(object sender, EventArgs e)
    {
    }

    private void EditorF_SizeChanged(object sender, EventArgs e)
    {

		}
    /// <summary>
    /// The scheme is first saved through SaverFast as test.shape in LastDir, which falls back to
    /// "." when the folder is missing. It then opens in a modal fShowScheme. For a database scheme,
    /// the path stored by setSchemePath holds the element id, which is parsed to an int to load
    /// that scheme's database information.
    /// </summary>
    private void mnTestScheme_Click(object sender, EventArgs e)
    {
      if (curSchemeControl == null) return;
      if (TCDoc.SelectedPage != null && TCDoc.SelectedPage.ToolTipBody == PageType.ptPROJECT.ToString())
      { // закладка проекта
        psProject SP = (TCDoc.SelectedPage.Controls[0] as psProject);
        if (SP != null) SP.Start(null);
      }
      else
      { // закладка схемы
        if (!Directory.Exists(Config.Instance.LastDir)) Config.Instance.LastDir = ".";
        string fn = Config.Instance.LastDir + "\\test.shape";
        if (curSchemeControl.SaverFast(fn, true))// сохранение схемы как test.shape
        { // открытие схемы на просмотр в окне fShowScheme(fn)
          using (fShowScheme fss = new fShowScheme(fn, dm))
          {
            fss.FormBorderStyle = FormBorderStyle.Sizable;
            fss.Text = Properties.Resources.SchemeTest;
            if (curSchemeControl.isDB)
            {
              fss.sControl.testId = int.Parse(curSchemeControl.getSchemePath());
              fss.sControl.ReadDBSchemeInfo(fss.sControl.testId);
            }
            fss.ShowInTaskbar = true;
            fss.ShowDialog(this);
          }
        }
      }
    }

    /// <summary>
    /// A scheme page is expected to hold one panel whose first child is the SchemeControl. A scheme
    /// page with a different control count leaves curSchemeControl as it was, and any other page
    /// clears it.
    /// </summary>
    private void TCDoc_SelectedPageChanged(object sender, EventArgs e)
    {
      // смена активной закладки
      if (TCDoc.SelectedPage != null && TCDoc.SelectedPage.ToolTipBody == PageType.ptSCHEME.ToString())
      {
        if (TCDoc.SelectedPage.Controls.Count == 1)
          curSchemeControl = TCDoc.SelectedPage.Controls[0].Controls[0] as SchemeControl;
      }
      else curSchemeControl = null;
    }

    /// <summary>
    /// When the library editor reports changes, images and user objects are fetched again with the
    /// file cache off, the palette is rebuilt and the saved section is reopened, under a wait
    /// cursor that is reset in finally.
    /// </summary>
    private void mnMenuEditor_Click(object sender, EventArgs e)
    {
      using (fMenuEditor menuEd = new fMenuEditor())
      {
        menuEd.ShowDialog();
        if (menuEd.isChanged)
        {
          try
          {
            this.Cursor = Cursors.WaitCursor;
            LoadMetafileList(false);
            LoadUserObjects(false);
            CreateElementMenus(mnObjects);
            setStoredMenu();
          }
          finally
          {
            this.Cursor = Cursors.Default;
          }
        }
      }
    }

    #region Component Designer generated code
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

		/// <summary>
		/// Builds the layout the constructor then adjusts: the menus, the toolbar, the palette and
		/// document split containers, the property grid and the icon list with its built-in keys.
		/// It also attaches the handlers, several of them shared: Export and the toolbar "save to
		/// file" item use mnSaveDisk_Click, Import uses mnOpen_Click, both toolbar open buttons use
		/// btLoadFromBd_Click, and the toolbar "save to database" item uses btSaveInBd_Click.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorF));
      this.krMan = new ComponentFactory.Krypton.Toolkit.KryptonManager(this.components);
      this.mainMenu = new System.Windows.Forms.MenuStrip();
      this.mnWork = new System.Windows.Forms.ToolStripMenuItem();
      this.mnNew = new System.Windows.Forms.ToolStripMenuItem();
      this.mnNewScheme = new System.Windows.Forms.ToolStripMenuItem();
      this.mnNewProj = new System.Windows.Forms.ToolStripMenuItem();
      this.mnNewTrend = new System.Windows.Forms.ToolStripMenuItem();
      this.mnOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.mnOpenDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.mnOpenDB = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSave = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSaveAs = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSaveAsDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSaveAsDB = new System.Windows.Forms.ToolStripMenuItem();
      this.mnClosePage = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem15 = new System.Windows.Forms.ToolStripSeparator();
      this.mnExport = new System.Windows.Forms.ToolStripMenuItem();
      this.mnImport = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem16 = new System.Windows.Forms.ToolStripSeparator();
      this.mnPalette = new System.Windows.Forms.ToolStripMenuItem();
      this.mnTestScheme = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
      this.mnObjects = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripSeparator();
      this.mnBlocked = new System.Windows.Forms.ToolStripMenuItem();
      this.mnExit = new System.Windows.Forms.ToolStripMenuItem();
      this.mnEditMain = new System.Windows.Forms.ToolStripMenuItem();
      this.mnDublicate = new System.Windows.Forms.ToolStripMenuItem();
      this.mnCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.mnCut = new System.Windows.Forms.ToolStripMenuItem();
      this.mnPaste = new System.Windows.Forms.ToolStripMenuItem();
      this.mnDel = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
      this.mnUndo = new System.Windows.Forms.ToolStripMenuItem();
      this.mnRedo = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripSeparator();
      this.mnGroup = new System.Windows.Forms.ToolStripMenuItem();
      this.mnDelGroup = new System.Windows.Forms.ToolStripMenuItem();
      this.mnBringToFront = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSendToBack = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem18 = new System.Windows.Forms.ToolStripSeparator();
      this.mnRotateRight = new System.Windows.Forms.ToolStripMenuItem();
      this.mnRotateLeft = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSetup = new System.Windows.Forms.ToolStripMenuItem();
      this.mnMenuEditor = new System.Windows.Forms.ToolStripMenuItem();
      this.mnObjTypes = new System.Windows.Forms.ToolStripMenuItem();
      this.mnVocState = new System.Windows.Forms.ToolStripMenuItem();
      this.mnScripts = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem19 = new System.Windows.Forms.ToolStripSeparator();
      this.mnTranspEdit = new System.Windows.Forms.ToolStripMenuItem();
      this.mnQuit = new System.Windows.Forms.ToolStripMenuItem();
      this.mnExit2 = new System.Windows.Forms.ToolStripMenuItem();
      this.mnStay = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnUserChange = new System.Windows.Forms.ToolStripMenuItem();
      this.mnPwdChange = new System.Windows.Forms.ToolStripMenuItem();
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.statusLab = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.btNew = new System.Windows.Forms.ToolStripDropDownButton();
      this.btNewScheme = new System.Windows.Forms.ToolStripMenuItem();
      this.btNewProj = new System.Windows.Forms.ToolStripMenuItem();
      this.btNewTrend = new System.Windows.Forms.ToolStripMenuItem();
      this.btLoad2 = new System.Windows.Forms.ToolStripButton();
      this.btLoad = new System.Windows.Forms.ToolStripSplitButton();
      this.btSave = new System.Windows.Forms.ToolStripButton();
      this.btSaveAs = new System.Windows.Forms.ToolStripDropDownButton();
      this.btSaveAsDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.btSaveAsDB = new System.Windows.Forms.ToolStripMenuItem();
      this.btCloseScheme = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btDublicate = new System.Windows.Forms.ToolStripButton();
      this.btCopy = new System.Windows.Forms.ToolStripButton();
      this.btCut = new System.Windows.Forms.ToolStripButton();
      this.btPaste = new System.Windows.Forms.ToolStripButton();
      this.btDel = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.btUndo = new System.Windows.Forms.ToolStripButton();
      this.btRedo = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.btZoom = new System.Windows.Forms.ToolStripDropDownButton();
      this.mnZoomIn = new System.Windows.Forms.ToolStripMenuItem();
      this.mnZoomOut = new System.Windows.Forms.ToolStripMenuItem();
      this.mnZoom = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem22 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem23 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem24 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem25 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem26 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem27 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem28 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem29 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem30 = new System.Windows.Forms.ToolStripMenuItem();
      this.btZoomHeight = new System.Windows.Forms.ToolStripButton();
      this.btZoomWidth = new System.Windows.Forms.ToolStripButton();
      this.btGrid = new System.Windows.Forms.ToolStripSplitButton();
      this.mnGridOff = new System.Windows.Forms.ToolStripMenuItem();
      this.mnGrid = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
      this.edGrid = new System.Windows.Forms.ToolStripTextBox();
      this.btnGenerateLinks = new System.Windows.Forms.ToolStripButton();
      this.btnRemoveLinks = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.btTestScheme = new System.Windows.Forms.ToolStripButton();
      this.btnCheckSignals = new System.Windows.Forms.ToolStripButton();
      this.btnSetDefaultScheme = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.btGroup = new System.Windows.Forms.ToolStripButton();
      this.btDelGroup = new System.Windows.Forms.ToolStripButton();
      this.btBringToFront = new System.Windows.Forms.ToolStripButton();
      this.btSendToBack = new System.Windows.Forms.ToolStripButton();
      this.btnSpacing = new System.Windows.Forms.ToolStripSplitButton();
      this.btnSpacingHorizontal = new System.Windows.Forms.ToolStripMenuItem();
      this.btnSpacingVertical = new System.Windows.Forms.ToolStripMenuItem();
      this.btnAlign = new System.Windows.Forms.ToolStripSplitButton();
      this.btnAlignLeft = new System.Windows.Forms.ToolStripMenuItem();
      this.btnAlignCenter = new System.Windows.Forms.ToolStripMenuItem();
      this.btnAlignRight = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem17 = new System.Windows.Forms.ToolStripSeparator();
      this.btnAlignTop = new System.Windows.Forms.ToolStripMenuItem();
      this.btnAlignMiddle = new System.Windows.Forms.ToolStripMenuItem();
      this.btnAlignBottom = new System.Windows.Forms.ToolStripMenuItem();
      this.btnRotateRight = new System.Windows.Forms.ToolStripButton();
      this.btnRotateLeft = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.btMenuEditor = new System.Windows.Forms.ToolStripButton();
      this.btTranspEdit = new System.Windows.Forms.ToolStripButton();
      this.btRenameAsSignal = new System.Windows.Forms.ToolStripButton();
      this.sepButton1 = new System.Windows.Forms.ToolStripSeparator();
      this.btAddUserObj = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
      this.btConvertDB = new System.Windows.Forms.ToolStripButton();
      this.mainCont = new ComponentFactory.Krypton.Toolkit.KryptonSplitContainer();
      this.menuPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.test_menu = new ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup();
      this.grCont = new ComponentFactory.Krypton.Toolkit.KryptonSplitContainer();
      this.TCDoc = new ComponentFactory.Krypton.Navigator.KryptonNavigator();
      this.tsDoc = new ComponentFactory.Krypton.Navigator.KryptonPage();
      this.DocPan = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.propertyGrid = new System.Windows.Forms.PropertyGrid();
      this.contextProperty = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnResetProperty = new System.Windows.Forms.ToolStripMenuItem();
      this.mnNode = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.pmnNodeNew = new System.Windows.Forms.ToolStripMenuItem();
      this.pmnNodeEdit = new System.Windows.Forms.ToolStripMenuItem();
      this.pmnNodeDel = new System.Windows.Forms.ToolStripMenuItem();
      this.pmnDiv = new System.Windows.Forms.ToolStripSeparator();
      this.pmnNodeCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.pmnNodePaste = new System.Windows.Forms.ToolStripMenuItem();
      this.imListObj = new System.Windows.Forms.ImageList(this.components);
      this.contextPageMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnClosePage2 = new System.Windows.Forms.ToolStripMenuItem();
      this.mnSchemeHistory = new System.Windows.Forms.ToolStripMenuItem();
      this.timSlider = new System.Windows.Forms.Timer(this.components);
      this.timDevDrop = new System.Windows.Forms.Timer(this.components);
      this.timObjTree = new System.Windows.Forms.Timer(this.components);
      this.schemeControl = new SchemeControl();
      this.mainMenu.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.toolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mainCont)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel1)).BeginInit();
      this.mainCont.Panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel2)).BeginInit();
      this.mainCont.Panel2.SuspendLayout();
      this.mainCont.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.menuPanel)).BeginInit();
      this.menuPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.test_menu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.test_menu.Panel)).BeginInit();
      this.test_menu.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grCont)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.grCont.Panel1)).BeginInit();
      this.grCont.Panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grCont.Panel2)).BeginInit();
      this.grCont.Panel2.SuspendLayout();
      this.grCont.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.TCDoc)).BeginInit();
      this.TCDoc.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tsDoc)).BeginInit();
      this.tsDoc.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DocPan)).BeginInit();
      this.DocPan.SuspendLayout();
      this.contextProperty.SuspendLayout();
      this.mnNode.SuspendLayout();
      this.contextPageMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainMenu
      // 
      this.mainMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnWork,
            this.mnEditMain,
            this.mnSetup,
            this.mnQuit});
      this.mainMenu.Location = new System.Drawing.Point(0, 0);
      this.mainMenu.MdiWindowListItem = this.mnSetup;
      this.mainMenu.Name = "mainMenu";
      this.mainMenu.Size = new System.Drawing.Size(1177, 24);
      this.mainMenu.TabIndex = 20;
      this.mainMenu.Text = "MenuStrip";
      // 
      // mnWork
      // 
      this.mnWork.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnNew,
            this.mnOpen,
            this.mnSave,
            this.mnSaveAs,
            this.mnClosePage,
            this.toolStripMenuItem15,
            this.mnExport,
            this.mnImport,
            this.toolStripMenuItem16,
            this.mnPalette,
            this.mnTestScheme,
            this.toolStripMenuItem12,
            this.mnObjects,
            this.toolStripMenuItem13,
            this.mnBlocked,
            this.mnExit});
      this.mnWork.Name = "mnWork";
      this.mnWork.Size = new System.Drawing.Size(48, 20);
      this.mnWork.Text = "&Файл";
      // 
      // mnNew
      // 
      this.mnNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnNewScheme,
            this.mnNewProj,
            this.mnNewTrend});
      this.mnNew.Name = "mnNew";
      this.mnNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
      this.mnNew.Size = new System.Drawing.Size(180, 22);
      this.mnNew.Text = "Створити...";
      // 
      // mnNewScheme
      // 
      this.mnNewScheme.Image = ((System.Drawing.Image)(resources.GetObject("mnNewScheme.Image")));
      this.mnNewScheme.Name = "mnNewScheme";
      this.mnNewScheme.Size = new System.Drawing.Size(114, 22);
      this.mnNewScheme.Text = "Схема";
      this.mnNewScheme.Click += new System.EventHandler(this.mnNewScheme_Click);
      // 
      // mnNewProj
      // 
      this.mnNewProj.Enabled = false;
      this.mnNewProj.Image = ((System.Drawing.Image)(resources.GetObject("mnNewProj.Image")));
      this.mnNewProj.Name = "mnNewProj";
      this.mnNewProj.Size = new System.Drawing.Size(114, 22);
      this.mnNewProj.Text = "Проект";
      this.mnNewProj.Click += new System.EventHandler(this.mnNewProj_Click);
      // 
      // mnNewTrend
      // 
      this.mnNewTrend.Enabled = false;
      this.mnNewTrend.Name = "mnNewTrend";
      this.mnNewTrend.Size = new System.Drawing.Size(114, 22);
      this.mnNewTrend.Text = "Тренд";
      this.mnNewTrend.Visible = false;
      // 
      // mnOpen
      // 
      this.mnOpen.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnOpenDisk,
            this.mnOpenDB});
      this.mnOpen.Name = "mnOpen";
      this.mnOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.mnOpen.Size = new System.Drawing.Size(180, 22);
      this.mnOpen.Text = "Відкрити...";
      // 
      // mnOpenDisk
      // 
      this.mnOpenDisk.Name = "mnOpenDisk";
      this.mnOpenDisk.Size = new System.Drawing.Size(144, 22);
      this.mnOpenDisk.Text = "З файлу";
      this.mnOpenDisk.Click += new System.EventHandler(this.mnOpenDisk_Click);
      // 
      // mnOpenDB
      // 
      this.mnOpenDB.Name = "mnOpenDB";
      this.mnOpenDB.Size = new System.Drawing.Size(144, 22);
      this.mnOpenDB.Text = "З бази даних";
      this.mnOpenDB.Click += new System.EventHandler(this.mnOpenDB_Click);
      // 
      // mnSave
      // 
      this.mnSave.Name = "mnSave";
      this.mnSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
      this.mnSave.Size = new System.Drawing.Size(180, 22);
      this.mnSave.Tag = "1";
      this.mnSave.Text = "Зберегти";
      this.mnSave.Click += new System.EventHandler(this.mnSave_Click);
      // 
      // mnSaveAs
      // 
      this.mnSaveAs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnSaveAsDisk,
            this.mnSaveAsDB});
      this.mnSaveAs.Name = "mnSaveAs";
      this.mnSaveAs.Size = new System.Drawing.Size(180, 22);
      this.mnSaveAs.Text = "Зберегти як...";
      // 
      // mnSaveAsDisk
      // 
      this.mnSaveAsDisk.Name = "mnSaveAsDisk";
      this.mnSaveAsDisk.Size = new System.Drawing.Size(143, 22);
      this.mnSaveAsDisk.Tag = "2";
      this.mnSaveAsDisk.Text = "Файл";
      this.mnSaveAsDisk.Click += new System.EventHandler(this.mnSaveAsDisk_Click);
      // 
      // mnSaveAsDB
      // 
      this.mnSaveAsDB.Name = "mnSaveAsDB";
      this.mnSaveAsDB.Size = new System.Drawing.Size(143, 22);
      this.mnSaveAsDB.Tag = "3";
      this.mnSaveAsDB.Text = "У базу даних";
      this.mnSaveAsDB.Click += new System.EventHandler(this.mnSaveAsDB_Click);
      // 
      // mnClosePage
      // 
      this.mnClosePage.Name = "mnClosePage";
      this.mnClosePage.Size = new System.Drawing.Size(180, 22);
      this.mnClosePage.Text = "Закрити";
      this.mnClosePage.Click += new System.EventHandler(this.mnClosePage_Click);
      // 
      // toolStripMenuItem15
      // 
      this.toolStripMenuItem15.Name = "toolStripMenuItem15";
      this.toolStripMenuItem15.Size = new System.Drawing.Size(177, 6);
      // 
      // mnExport
      // 
      this.mnExport.Name = "mnExport";
      this.mnExport.Size = new System.Drawing.Size(180, 22);
      this.mnExport.Text = "Експорт";
      this.mnExport.Click += new System.EventHandler(this.mnSaveDisk_Click);
      // 
      // mnImport
      // 
      this.mnImport.Name = "mnImport";
      this.mnImport.Size = new System.Drawing.Size(180, 22);
      this.mnImport.Text = "Імпорт";
      this.mnImport.Click += new System.EventHandler(this.mnOpen_Click);
      // 
      // toolStripMenuItem16
      // 
      this.toolStripMenuItem16.Name = "toolStripMenuItem16";
      this.toolStripMenuItem16.Size = new System.Drawing.Size(177, 6);
      // 
      // mnPalette
      // 
      this.mnPalette.Name = "mnPalette";
      this.mnPalette.Size = new System.Drawing.Size(180, 22);
      this.mnPalette.Text = "Кольорова палітра";
      this.mnPalette.Visible = false;
      // 
      // mnTestScheme
      // 
      this.mnTestScheme.Name = "mnTestScheme";
      this.mnTestScheme.Size = new System.Drawing.Size(180, 22);
      this.mnTestScheme.Text = "Тестування";
      this.mnTestScheme.Click += new System.EventHandler(this.mnTestScheme_Click);
      // 
      // toolStripMenuItem12
      // 
      this.toolStripMenuItem12.Name = "toolStripMenuItem12";
      this.toolStripMenuItem12.Size = new System.Drawing.Size(177, 6);
      // 
      // mnObjects
      // 
      this.mnObjects.Name = "mnObjects";
      this.mnObjects.Size = new System.Drawing.Size(180, 22);
      this.mnObjects.Text = "Об'єкти";
      // 
      // toolStripMenuItem13
      // 
      this.toolStripMenuItem13.Name = "toolStripMenuItem13";
      this.toolStripMenuItem13.Size = new System.Drawing.Size(177, 6);
      // 
      // mnBlocked
      // 
      this.mnBlocked.Enabled = false;
      this.mnBlocked.Name = "mnBlocked";
      this.mnBlocked.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
      this.mnBlocked.Size = new System.Drawing.Size(180, 22);
      this.mnBlocked.Text = "Блокування";
      this.mnBlocked.Visible = false;
      // 
      // mnExit
      // 
      this.mnExit.Image = ((System.Drawing.Image)(resources.GetObject("mnExit.Image")));
      this.mnExit.Name = "mnExit";
      this.mnExit.Size = new System.Drawing.Size(180, 22);
      this.mnExit.Text = "Вихід";
      this.mnExit.Click += new System.EventHandler(this.mnExit_Click);
      // 
      // mnEditMain
      // 
      this.mnEditMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnDublicate,
            this.mnCopy,
            this.mnCut,
            this.mnPaste,
            this.mnDel,
            this.toolStripMenuItem11,
            this.mnUndo,
            this.mnRedo,
            this.toolStripMenuItem14,
            this.mnGroup,
            this.mnDelGroup,
            this.mnBringToFront,
            this.mnSendToBack,
            this.toolStripMenuItem18,
            this.mnRotateRight,
            this.mnRotateLeft});
      this.mnEditMain.Name = "mnEditMain";
      this.mnEditMain.Size = new System.Drawing.Size(87, 20);
      this.mnEditMain.Text = "Р&едагування";
      // 
      // mnDublicate
      // 
      this.mnDublicate.Enabled = false;
      this.mnDublicate.Name = "mnDublicate";
      this.mnDublicate.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
      this.mnDublicate.Size = new System.Drawing.Size(198, 22);
      this.mnDublicate.Text = "Клонувати";
      this.mnDublicate.Click += new System.EventHandler(this.mnDublicate_Click);
      // 
      // mnCopy
      // 
      this.mnCopy.Enabled = false;
      this.mnCopy.Name = "mnCopy";
      this.mnCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
      this.mnCopy.Size = new System.Drawing.Size(198, 22);
      this.mnCopy.Text = "Копіювати";
      this.mnCopy.Click += new System.EventHandler(this.mnCopy_Click);
      // 
      // mnCut
      // 
      this.mnCut.Enabled = false;
      this.mnCut.Name = "mnCut";
      this.mnCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
      this.mnCut.Size = new System.Drawing.Size(198, 22);
      this.mnCut.Text = "Вирізати";
      this.mnCut.Visible = false;
      this.mnCut.Click += new System.EventHandler(this.mnCut_Click);
      // 
      // mnPaste
      // 
      this.mnPaste.Enabled = false;
      this.mnPaste.Name = "mnPaste";
      this.mnPaste.ShortcutKeyDisplayString = "Ctrl+V";
      this.mnPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.mnPaste.Size = new System.Drawing.Size(198, 22);
      this.mnPaste.Text = "Вставити";
      this.mnPaste.Click += new System.EventHandler(this.mnPaste_Click);
      // 
      // mnDel
      // 
      this.mnDel.Enabled = false;
      this.mnDel.Name = "mnDel";
      this.mnDel.ShortcutKeyDisplayString = "Del";
      this.mnDel.Size = new System.Drawing.Size(198, 22);
      this.mnDel.Text = "Видалити";
      this.mnDel.Click += new System.EventHandler(this.mnDel_Click);
      // 
      // toolStripMenuItem11
      // 
      this.toolStripMenuItem11.Name = "toolStripMenuItem11";
      this.toolStripMenuItem11.Size = new System.Drawing.Size(195, 6);
      // 
      // mnUndo
      // 
      this.mnUndo.Enabled = false;
      this.mnUndo.Name = "mnUndo";
      this.mnUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
      this.mnUndo.Size = new System.Drawing.Size(198, 22);
      this.mnUndo.Text = "Відмінити";
      this.mnUndo.Click += new System.EventHandler(this.mnUndo_Click);
      // 
      // mnRedo
      // 
      this.mnRedo.Enabled = false;
      this.mnRedo.Name = "mnRedo";
      this.mnRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
      this.mnRedo.Size = new System.Drawing.Size(198, 22);
      this.mnRedo.Text = "Застосувати";
      this.mnRedo.Click += new System.EventHandler(this.mnRedo_Click);
      // 
      // toolStripMenuItem14
      // 
      this.toolStripMenuItem14.Name = "toolStripMenuItem14";
      this.toolStripMenuItem14.Size = new System.Drawing.Size(195, 6);
      // 
      // mnGroup
      // 
      this.mnGroup.Enabled = false;
      this.mnGroup.Name = "mnGroup";
      this.mnGroup.Size = new System.Drawing.Size(198, 22);
      this.mnGroup.Text = "Групувати";
      this.mnGroup.Click += new System.EventHandler(this.mnGroup_Click);
      // 
      // mnDelGroup
      // 
      this.mnDelGroup.Enabled = false;
      this.mnDelGroup.Name = "mnDelGroup";
      this.mnDelGroup.Size = new System.Drawing.Size(198, 22);
      this.mnDelGroup.Text = "Разгрупувати";
      this.mnDelGroup.Click += new System.EventHandler(this.mnDelGroup_Click);
      // 
      // mnBringToFront
      // 
      this.mnBringToFront.Enabled = false;
      this.mnBringToFront.Name = "mnBringToFront";
      this.mnBringToFront.Size = new System.Drawing.Size(198, 22);
      this.mnBringToFront.Text = "На передній план";
      this.mnBringToFront.Click += new System.EventHandler(this.mnBringToFront_Click);
      // 
      // mnSendToBack
      // 
      this.mnSendToBack.Enabled = false;
      this.mnSendToBack.Name = "mnSendToBack";
      this.mnSendToBack.Size = new System.Drawing.Size(198, 22);
      this.mnSendToBack.Text = "На задній план";
      this.mnSendToBack.Click += new System.EventHandler(this.mnSendToBack_Click);
      // 
      // toolStripMenuItem18
      // 
      this.toolStripMenuItem18.Name = "toolStripMenuItem18";
      this.toolStripMenuItem18.Size = new System.Drawing.Size(195, 6);
      // 
      // mnRotateRight
      // 
      this.mnRotateRight.Enabled = false;
      this.mnRotateRight.Name = "mnRotateRight";
      this.mnRotateRight.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
      this.mnRotateRight.Size = new System.Drawing.Size(198, 22);
      this.mnRotateRight.Text = "Повернути +90";
      this.mnRotateRight.Click += new System.EventHandler(this.mnRotateRight_Click);
      // 
      // mnRotateLeft
      // 
      this.mnRotateLeft.Enabled = false;
      this.mnRotateLeft.Name = "mnRotateLeft";
      this.mnRotateLeft.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
      this.mnRotateLeft.Size = new System.Drawing.Size(198, 22);
      this.mnRotateLeft.Text = "Повернути -90";
      this.mnRotateLeft.Click += new System.EventHandler(this.mnRotateLeft_Click);
      // 
      // mnSetup
      // 
      this.mnSetup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnMenuEditor,
            this.mnObjTypes,
            this.mnVocState,
            this.mnScripts,
            this.toolStripMenuItem19,
            this.mnTranspEdit});
      this.mnSetup.Name = "mnSetup";
      this.mnSetup.Size = new System.Drawing.Size(77, 20);
      this.mnSetup.Text = "&Бібліотеки";
      // 
      // mnMenuEditor
      // 
      this.mnMenuEditor.Image = global::ARM.Properties.Resources.objects16;
      this.mnMenuEditor.Name = "mnMenuEditor";
      this.mnMenuEditor.Size = new System.Drawing.Size(212, 22);
      this.mnMenuEditor.Text = "Бібліотека об'єктів";
      this.mnMenuEditor.Click += new System.EventHandler(this.mnMenuEditor_Click);
      // 
      // mnObjTypes
      // 
      this.mnObjTypes.Image = global::ARM.Properties.Resources.menuedit16;
      this.mnObjTypes.Name = "mnObjTypes";
      this.mnObjTypes.Size = new System.Drawing.Size(212, 22);
      this.mnObjTypes.Text = "Довідник типів об'єктів";
      this.mnObjTypes.Visible = false;
      // 
      // mnVocState
      // 
      this.mnVocState.Image = global::ARM.Properties.Resources.menuedit16;
      this.mnVocState.Name = "mnVocState";
      this.mnVocState.Size = new System.Drawing.Size(212, 22);
      this.mnVocState.Text = "Довідник станів об'єктів";
      this.mnVocState.Visible = false;
      // 
      // mnScripts
      // 
      this.mnScripts.Image = global::ARM.Properties.Resources.menuedit16;
      this.mnScripts.Name = "mnScripts";
      this.mnScripts.Size = new System.Drawing.Size(212, 22);
      this.mnScripts.Text = "Довідник скриптів";
      this.mnScripts.Visible = false;
      // 
      // toolStripMenuItem19
      // 
      this.toolStripMenuItem19.Name = "toolStripMenuItem19";
      this.toolStripMenuItem19.Size = new System.Drawing.Size(209, 6);
      this.toolStripMenuItem19.Visible = false;
      // 
      // mnTranspEdit
      // 
      this.mnTranspEdit.Image = global::ARM.Properties.Resources.tr_warning;
      this.mnTranspEdit.Name = "mnTranspEdit";
      this.mnTranspEdit.Size = new System.Drawing.Size(212, 22);
      this.mnTranspEdit.Text = "Бібліотека транспарантів";
      this.mnTranspEdit.Visible = false;
      // 
      // mnQuit
      // 
      this.mnQuit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnExit2,
            this.mnStay,
            this.toolStripMenuItem1,
            this.mnUserChange,
            this.mnPwdChange});
      this.mnQuit.Name = "mnQuit";
      this.mnQuit.Size = new System.Drawing.Size(48, 20);
      this.mnQuit.Text = "Ви&хід";
      this.mnQuit.Visible = false;
      // 
      // mnExit2
      // 
      this.mnExit2.Image = ((System.Drawing.Image)(resources.GetObject("mnExit2.Image")));
      this.mnExit2.Name = "mnExit2";
      this.mnExit2.Size = new System.Drawing.Size(178, 22);
      this.mnExit2.Text = "Вийти";
      // 
      // mnStay
      // 
      this.mnStay.Name = "mnStay";
      this.mnStay.Size = new System.Drawing.Size(178, 22);
      this.mnStay.Text = "Залишитись";
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.Size = new System.Drawing.Size(175, 6);
      this.toolStripMenuItem1.Visible = false;
      // 
      // mnUserChange
      // 
      this.mnUserChange.Name = "mnUserChange";
      this.mnUserChange.Size = new System.Drawing.Size(178, 22);
      this.mnUserChange.Text = "Зміна користувача";
      // 
      // mnPwdChange
      // 
      this.mnPwdChange.Name = "mnPwdChange";
      this.mnPwdChange.Size = new System.Drawing.Size(178, 22);
      this.mnPwdChange.Text = "Зміна пароля";
      this.mnPwdChange.Visible = false;
      // 
      // statusStrip
      // 
      this.statusStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLab});
      this.statusStrip.Location = new System.Drawing.Point(0, 502);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
      this.statusStrip.Size = new System.Drawing.Size(1177, 22);
      this.statusStrip.TabIndex = 21;
      this.statusStrip.Text = "-";
      // 
      // statusLab
      // 
      this.statusLab.Name = "statusLab";
      this.statusLab.Size = new System.Drawing.Size(12, 17);
      this.statusLab.Text = "-";
      // 
      // toolStrip
      // 
      this.toolStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btNew,
            this.btLoad2,
            this.btLoad,
            this.btSave,
            this.btSaveAs,
            this.btCloseScheme,
            this.toolStripSeparator1,
            this.btDublicate,
            this.btCopy,
            this.btCut,
            this.btPaste,
            this.btDel,
            this.toolStripSeparator3,
            this.btUndo,
            this.btRedo,
            this.toolStripSeparator4,
            this.btZoom,
            this.btZoomHeight,
            this.btZoomWidth,
            this.btGrid,
            this.btnGenerateLinks,
            this.btnRemoveLinks,
            this.toolStripSeparator7,
            this.btTestScheme,
            this.btnCheckSignals,
            this.btnSetDefaultScheme,
            this.toolStripSeparator2,
            this.btGroup,
            this.btDelGroup,
            this.btBringToFront,
            this.btSendToBack,
            this.btnSpacing,
            this.btnAlign,
            this.btnRotateRight,
            this.btnRotateLeft,
            this.toolStripSeparator5,
            this.btMenuEditor,
            this.btTranspEdit,
            this.btRenameAsSignal,
            this.sepButton1,
            this.btAddUserObj,
            this.toolStripSeparator6,
            this.toolStripButton2,
            this.toolStripButton1,
            this.btConvertDB});
      this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.toolStrip.Location = new System.Drawing.Point(0, 24);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(1177, 28);
      this.toolStrip.TabIndex = 22;
      this.toolStrip.Text = "toolStrip";
      // 
      // btNew
      // 
      this.btNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btNewScheme,
            this.btNewProj,
            this.btNewTrend});
      this.btNew.Image = global::ARM.Properties.Resources.new16;
      this.btNew.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btNew.Name = "btNew";
      this.btNew.Size = new System.Drawing.Size(29, 25);
      this.btNew.Text = "Створити";
      // 
      // btNewScheme
      // 
      this.btNewScheme.Image = ((System.Drawing.Image)(resources.GetObject("btNewScheme.Image")));
      this.btNewScheme.Name = "btNewScheme";
      this.btNewScheme.Size = new System.Drawing.Size(114, 22);
      this.btNewScheme.Text = "Схема";
      this.btNewScheme.Click += new System.EventHandler(this.mnNewScheme_Click);
      // 
      // btNewProj
      // 
      this.btNewProj.Enabled = false;
      this.btNewProj.Image = ((System.Drawing.Image)(resources.GetObject("btNewProj.Image")));
      this.btNewProj.Name = "btNewProj";
      this.btNewProj.Size = new System.Drawing.Size(114, 22);
      this.btNewProj.Text = "Проект";
      this.btNewProj.Click += new System.EventHandler(this.mnNewProj_Click);
      // 
      // btNewTrend
      // 
      this.btNewTrend.Enabled = false;
      this.btNewTrend.Name = "btNewTrend";
      this.btNewTrend.Size = new System.Drawing.Size(114, 22);
      this.btNewTrend.Text = "Тренд";
      this.btNewTrend.Visible = false;
      // 
      // btLoad2
      // 
      this.btLoad2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btLoad2.Image = global::ARM.Properties.Resources.open16;
      this.btLoad2.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btLoad2.Name = "btLoad2";
      this.btLoad2.Size = new System.Drawing.Size(23, 25);
      this.btLoad2.Tag = "1";
      this.btLoad2.Text = "Відкрити";
      this.btLoad2.Click += new System.EventHandler(this.btLoadFromBd_Click);
      // 
      // btLoad
      // 
      this.btLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btLoad.Image = global::ARM.Properties.Resources.open16;
      this.btLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btLoad.Name = "btLoad";
      this.btLoad.Size = new System.Drawing.Size(32, 25);
      this.btLoad.Text = "Відкрити";
      this.btLoad.Visible = false;
      this.btLoad.Click += new System.EventHandler(this.btLoadFromBd_Click);
      // 
      // btSave
      // 
      this.btSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btSave.Image = global::ARM.Properties.Resources.save16;
      this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btSave.Name = "btSave";
      this.btSave.Size = new System.Drawing.Size(23, 25);
      this.btSave.Tag = "1";
      this.btSave.Text = "Зберегти";
      this.btSave.Click += new System.EventHandler(this.mnSave_Click);
      // 
      // btSaveAs
      // 
      this.btSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btSaveAs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btSaveAsDisk,
            this.btSaveAsDB});
      this.btSaveAs.Image = global::ARM.Properties.Resources.save16;
      this.btSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btSaveAs.Name = "btSaveAs";
      this.btSaveAs.Size = new System.Drawing.Size(29, 25);
      this.btSaveAs.Text = "Зберегти як";
      // 
      // btSaveAsDisk
      // 
      this.btSaveAsDisk.Image = global::ARM.Properties.Resources.save16;
      this.btSaveAsDisk.Name = "btSaveAsDisk";
      this.btSaveAsDisk.Size = new System.Drawing.Size(180, 22);
      this.btSaveAsDisk.Tag = "2";
      this.btSaveAsDisk.Text = "У файл";
      this.btSaveAsDisk.Click += new System.EventHandler(this.mnSaveDisk_Click);
      // 
      // btSaveAsDB
      // 
      this.btSaveAsDB.Image = global::ARM.Properties.Resources.database_save;
      this.btSaveAsDB.Name = "btSaveAsDB";
      this.btSaveAsDB.Size = new System.Drawing.Size(180, 22);
      this.btSaveAsDB.Tag = "3";
      this.btSaveAsDB.Text = "В базу даних";
      this.btSaveAsDB.Click += new System.EventHandler(this.btSaveInBd_Click);
      // 
      // btCloseScheme
      // 
      this.btCloseScheme.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btCloseScheme.Image = global::ARM.Properties.Resources.close16;
      this.btCloseScheme.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btCloseScheme.Name = "btCloseScheme";
      this.btCloseScheme.Size = new System.Drawing.Size(23, 25);
      this.btCloseScheme.Text = "Закрити";
      this.btCloseScheme.Click += new System.EventHandler(this.mnClosePage_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.AutoSize = false;
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(20, 28);
      // 
      // btDublicate
      // 
      this.btDublicate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btDublicate.Enabled = false;
      this.btDublicate.Image = global::ARM.Properties.Resources.copy16;
      this.btDublicate.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btDublicate.Name = "btDublicate";
      this.btDublicate.Size = new System.Drawing.Size(23, 25);
      this.btDublicate.Text = "Клонувати";
      this.btDublicate.Click += new System.EventHandler(this.mnDublicate_Click);
      // 
      // btCopy
      // 
      this.btCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btCopy.Enabled = false;
      this.btCopy.Image = global::ARM.Properties.Resources.copy16;
      this.btCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btCopy.Name = "btCopy";
      this.btCopy.Size = new System.Drawing.Size(23, 25);
      this.btCopy.Text = "Копіювати";
      this.btCopy.Click += new System.EventHandler(this.mnCopy_Click);
      // 
      // btCut
      // 
      this.btCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btCut.Enabled = false;
      this.btCut.Image = global::ARM.Properties.Resources.cut16;
      this.btCut.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btCut.Name = "btCut";
      this.btCut.Size = new System.Drawing.Size(23, 25);
      this.btCut.Text = "Вирізати";
      this.btCut.Visible = false;
      this.btCut.Click += new System.EventHandler(this.mnCut_Click);
      // 
      // btPaste
      // 
      this.btPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btPaste.Enabled = false;
      this.btPaste.Image = global::ARM.Properties.Resources.paste16;
      this.btPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btPaste.Name = "btPaste";
      this.btPaste.Size = new System.Drawing.Size(23, 25);
      this.btPaste.Text = "Вставити";
      this.btPaste.Click += new System.EventHandler(this.mnPaste_Click);
      // 
      // btDel
      // 
      this.btDel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btDel.Enabled = false;
      this.btDel.Image = global::ARM.Properties.Resources.delete16;
      this.btDel.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btDel.Name = "btDel";
      this.btDel.Size = new System.Drawing.Size(23, 25);
      this.btDel.Text = "Видалити";
      this.btDel.Click += new System.EventHandler(this.mnDel_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
      // 
      // btUndo
      // 
      this.btUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btUndo.Enabled = false;
      this.btUndo.Image = global::ARM.Properties.Resources.undo16;
      this.btUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btUndo.Name = "btUndo";
      this.btUndo.Size = new System.Drawing.Size(23, 25);
      this.btUndo.Text = "Відмінити";
      this.btUndo.Click += new System.EventHandler(this.mnUndo_Click);
      // 
      // btRedo
      // 
      this.btRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btRedo.Enabled = false;
      this.btRedo.Image = global::ARM.Properties.Resources.redo16;
      this.btRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btRedo.Name = "btRedo";
      this.btRedo.Size = new System.Drawing.Size(23, 25);
      this.btRedo.Text = "Застосувати";
      this.btRedo.Click += new System.EventHandler(this.mnRedo_Click);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
      // 
      // btZoom
      // 
      this.btZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.btZoom.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnZoomIn,
            this.mnZoomOut,
            this.mnZoom,
            this.toolStripMenuItem22,
            this.toolStripMenuItem23,
            this.toolStripMenuItem24,
            this.toolStripMenuItem25,
            this.toolStripMenuItem26,
            this.toolStripMenuItem27,
            this.toolStripMenuItem28,
            this.toolStripMenuItem29,
            this.toolStripMenuItem30});
      this.btZoom.Image = ((System.Drawing.Image)(resources.GetObject("btZoom.Image")));
      this.btZoom.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btZoom.Name = "btZoom";
      this.btZoom.Size = new System.Drawing.Size(58, 25);
      this.btZoom.Text = "Розмір";
      // 
      // mnZoomIn
      // 
      this.mnZoomIn.Name = "mnZoomIn";
      this.mnZoomIn.Size = new System.Drawing.Size(134, 22);
      this.mnZoomIn.Text = "Зменшити";
      this.mnZoomIn.Click += new System.EventHandler(this.mnZoomOut_Click);
      // 
      // mnZoomOut
      // 
      this.mnZoomOut.Name = "mnZoomOut";
      this.mnZoomOut.Size = new System.Drawing.Size(134, 22);
      this.mnZoomOut.Text = "Збільшити";
      this.mnZoomOut.Click += new System.EventHandler(this.mnZoomIn_Click);
      // 
      // mnZoom
      // 
      this.mnZoom.Name = "mnZoom";
      this.mnZoom.Size = new System.Drawing.Size(134, 22);
      this.mnZoom.Text = "0.25";
      this.mnZoom.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem22
      // 
      this.toolStripMenuItem22.Name = "toolStripMenuItem22";
      this.toolStripMenuItem22.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem22.Text = "0.5";
      this.toolStripMenuItem22.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem23
      // 
      this.toolStripMenuItem23.Name = "toolStripMenuItem23";
      this.toolStripMenuItem23.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem23.Text = "0.75";
      this.toolStripMenuItem23.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem24
      // 
      this.toolStripMenuItem24.Name = "toolStripMenuItem24";
      this.toolStripMenuItem24.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem24.Text = "1";
      this.toolStripMenuItem24.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem25
      // 
      this.toolStripMenuItem25.Name = "toolStripMenuItem25";
      this.toolStripMenuItem25.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem25.Text = "1.25";
      this.toolStripMenuItem25.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem26
      // 
      this.toolStripMenuItem26.Name = "toolStripMenuItem26";
      this.toolStripMenuItem26.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem26.Text = "1.5";
      this.toolStripMenuItem26.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem27
      // 
      this.toolStripMenuItem27.Name = "toolStripMenuItem27";
      this.toolStripMenuItem27.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem27.Text = "1.75";
      this.toolStripMenuItem27.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem28
      // 
      this.toolStripMenuItem28.Name = "toolStripMenuItem28";
      this.toolStripMenuItem28.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem28.Text = "2";
      this.toolStripMenuItem28.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem29
      // 
      this.toolStripMenuItem29.Name = "toolStripMenuItem29";
      this.toolStripMenuItem29.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem29.Text = "3";
      this.toolStripMenuItem29.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // toolStripMenuItem30
      // 
      this.toolStripMenuItem30.Name = "toolStripMenuItem30";
      this.toolStripMenuItem30.Size = new System.Drawing.Size(134, 22);
      this.toolStripMenuItem30.Text = "4";
      this.toolStripMenuItem30.Click += new System.EventHandler(this.mnZoom_Click);
      // 
      // btZoomHeight
      // 
      this.btZoomHeight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btZoomHeight.Image = ((System.Drawing.Image)(resources.GetObject("btZoomHeight.Image")));
      this.btZoomHeight.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btZoomHeight.Name = "btZoomHeight";
      this.btZoomHeight.Size = new System.Drawing.Size(23, 25);
      this.btZoomHeight.Text = "Підібрати масштаб за висотою схеми";
      this.btZoomHeight.Click += new System.EventHandler(this.btZoomHeight_Click);
      // 
      // btZoomWidth
      // 
      this.btZoomWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btZoomWidth.Image = ((System.Drawing.Image)(resources.GetObject("btZoomWidth.Image")));
      this.btZoomWidth.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btZoomWidth.Name = "btZoomWidth";
      this.btZoomWidth.Size = new System.Drawing.Size(23, 25);
      this.btZoomWidth.Text = "Підібрати масштаб за шириною схеми";
      this.btZoomWidth.Click += new System.EventHandler(this.btZoomWidth_Click);
      // 
      // btGrid
      // 
      this.btGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.btGrid.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnGridOff,
            this.mnGrid,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.toolStripMenuItem7,
            this.toolStripMenuItem8,
            this.toolStripMenuItem9,
            this.edGrid});
      this.btGrid.Image = ((System.Drawing.Image)(resources.GetObject("btGrid.Image")));
      this.btGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btGrid.Name = "btGrid";
      this.btGrid.Size = new System.Drawing.Size(51, 25);
      this.btGrid.Text = "Сітка";
      // 
      // mnGridOff
      // 
      this.mnGridOff.Name = "mnGridOff";
      this.mnGridOff.Size = new System.Drawing.Size(160, 22);
      this.mnGridOff.Text = "Відключити";
      this.mnGridOff.Click += new System.EventHandler(this.mnGridOff_Click);
      // 
      // mnGrid
      // 
      this.mnGrid.Name = "mnGrid";
      this.mnGrid.Size = new System.Drawing.Size(160, 22);
      this.mnGrid.Text = "3";
      this.mnGrid.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // toolStripMenuItem4
      // 
      this.toolStripMenuItem4.Name = "toolStripMenuItem4";
      this.toolStripMenuItem4.Size = new System.Drawing.Size(160, 22);
      this.toolStripMenuItem4.Text = "5";
      this.toolStripMenuItem4.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // toolStripMenuItem5
      // 
      this.toolStripMenuItem5.Name = "toolStripMenuItem5";
      this.toolStripMenuItem5.Size = new System.Drawing.Size(160, 22);
      this.toolStripMenuItem5.Text = "8";
      this.toolStripMenuItem5.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // toolStripMenuItem6
      // 
      this.toolStripMenuItem6.Name = "toolStripMenuItem6";
      this.toolStripMenuItem6.Size = new System.Drawing.Size(160, 22);
      this.toolStripMenuItem6.Text = "10";
      this.toolStripMenuItem6.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // toolStripMenuItem7
      // 
      this.toolStripMenuItem7.Name = "toolStripMenuItem7";
      this.toolStripMenuItem7.Size = new System.Drawing.Size(160, 22);
      this.toolStripMenuItem7.Text = "12";
      this.toolStripMenuItem7.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // toolStripMenuItem8
      // 
      this.toolStripMenuItem8.Name = "toolStripMenuItem8";
      this.toolStripMenuItem8.Size = new System.Drawing.Size(160, 22);
      this.toolStripMenuItem8.Text = "15";
      this.toolStripMenuItem8.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // toolStripMenuItem9
      // 
      this.toolStripMenuItem9.Name = "toolStripMenuItem9";
      this.toolStripMenuItem9.Size = new System.Drawing.Size(160, 22);
      this.toolStripMenuItem9.Text = "20";
      this.toolStripMenuItem9.Click += new System.EventHandler(this.mnGrid_Click);
      // 
      // edGrid
      // 
      this.edGrid.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.edGrid.MaxLength = 4;
      this.edGrid.Name = "edGrid";
      this.edGrid.Size = new System.Drawing.Size(100, 23);
      this.edGrid.TextChanged += new System.EventHandler(this.edGrid_TextChanged);
      // 
      // btnGenerateLinks
      // 
      this.btnGenerateLinks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnGenerateLinks.Image = ((System.Drawing.Image)(resources.GetObject("btnGenerateLinks.Image")));
      this.btnGenerateLinks.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnGenerateLinks.Name = "btnGenerateLinks";
      this.btnGenerateLinks.Size = new System.Drawing.Size(23, 25);
      this.btnGenerateLinks.Text = "Створити лінки";
      // 
      // btnRemoveLinks
      // 
      this.btnRemoveLinks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnRemoveLinks.Image = ((System.Drawing.Image)(resources.GetObject("btnRemoveLinks.Image")));
      this.btnRemoveLinks.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnRemoveLinks.Name = "btnRemoveLinks";
      this.btnRemoveLinks.Size = new System.Drawing.Size(23, 25);
      this.btnRemoveLinks.Text = "Видалити лінки";
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.AutoSize = false;
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      this.toolStripSeparator7.Size = new System.Drawing.Size(20, 28);
      // 
      // btTestScheme
      // 
      this.btTestScheme.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btTestScheme.Image = global::ARM.Properties.Resources.setting16;
      this.btTestScheme.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btTestScheme.Name = "btTestScheme";
      this.btTestScheme.Size = new System.Drawing.Size(23, 25);
      this.btTestScheme.Text = "Тестування";
      this.btTestScheme.Click += new System.EventHandler(this.mnTestScheme_Click);
      // 
      // btnCheckSignals
      // 
      this.btnCheckSignals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnCheckSignals.Image = global::ARM.Properties.Resources._1407239240_database_link;
      this.btnCheckSignals.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnCheckSignals.Name = "btnCheckSignals";
      this.btnCheckSignals.Size = new System.Drawing.Size(23, 25);
      this.btnCheckSignals.Text = "Перевірити прив\'язки сигналів";
      this.btnCheckSignals.ToolTipText = "Проверить привязки сигналов";
      this.btnCheckSignals.Visible = false;
      // 
      // btnSetDefaultScheme
      // 
      this.btnSetDefaultScheme.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnSetDefaultScheme.Image = global::ARM.Properties.Resources.check16;
      this.btnSetDefaultScheme.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnSetDefaultScheme.Name = "btnSetDefaultScheme";
      this.btnSetDefaultScheme.Size = new System.Drawing.Size(23, 25);
      this.btnSetDefaultScheme.Text = "Зберегти схему як базову всім сигналів";
      this.btnSetDefaultScheme.ToolTipText = "Сохранить схему как базовую для всех сигналов";
      this.btnSetDefaultScheme.Visible = false;
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.AutoSize = false;
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(20, 28);
      // 
      // btGroup
      // 
      this.btGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btGroup.Enabled = false;
      this.btGroup.Image = global::ARM.Properties.Resources.group16_2;
      this.btGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btGroup.Name = "btGroup";
      this.btGroup.Size = new System.Drawing.Size(23, 25);
      this.btGroup.Text = "Групувати";
      this.btGroup.Click += new System.EventHandler(this.mnGroup_Click);
      // 
      // btDelGroup
      // 
      this.btDelGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btDelGroup.Enabled = false;
      this.btDelGroup.Image = global::ARM.Properties.Resources.del_group16;
      this.btDelGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btDelGroup.Name = "btDelGroup";
      this.btDelGroup.Size = new System.Drawing.Size(23, 25);
      this.btDelGroup.Text = "Разгрупувати";
      this.btDelGroup.Click += new System.EventHandler(this.mnDelGroup_Click);
      // 
      // btBringToFront
      // 
      this.btBringToFront.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btBringToFront.Enabled = false;
      this.btBringToFront.Image = global::ARM.Properties.Resources.BringToFront;
      this.btBringToFront.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btBringToFront.Name = "btBringToFront";
      this.btBringToFront.Size = new System.Drawing.Size(23, 25);
      this.btBringToFront.Text = "На передній план";
      this.btBringToFront.Click += new System.EventHandler(this.mnBringToFront_Click);
      // 
      // btSendToBack
      // 
      this.btSendToBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btSendToBack.Enabled = false;
      this.btSendToBack.Image = global::ARM.Properties.Resources.SendToBack;
      this.btSendToBack.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btSendToBack.Name = "btSendToBack";
      this.btSendToBack.Size = new System.Drawing.Size(23, 25);
      this.btSendToBack.Text = "На задній план";
      this.btSendToBack.Click += new System.EventHandler(this.mnSendToBack_Click);
      // 
      // btnSpacing
      // 
      this.btnSpacing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnSpacing.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSpacingHorizontal,
            this.btnSpacingVertical});
      this.btnSpacing.Enabled = false;
      this.btnSpacing.Image = ((System.Drawing.Image)(resources.GetObject("btnSpacing.Image")));
      this.btnSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnSpacing.Name = "btnSpacing";
      this.btnSpacing.Size = new System.Drawing.Size(32, 25);
      this.btnSpacing.Text = "Розташування";
      this.btnSpacing.ButtonClick += new System.EventHandler(this.btnSpacing_ButtonClick);
      // 
      // btnSpacingHorizontal
      // 
      this.btnSpacingHorizontal.Image = ((System.Drawing.Image)(resources.GetObject("btnSpacingHorizontal.Image")));
      this.btnSpacingHorizontal.Name = "btnSpacingHorizontal";
      this.btnSpacingHorizontal.Size = new System.Drawing.Size(223, 22);
      this.btnSpacingHorizontal.Tag = "0";
      this.btnSpacingHorizontal.Text = "Рівномірно по горизонталі";
      this.btnSpacingHorizontal.Click += new System.EventHandler(this.btnSpacing_ButtonClick);
      // 
      // btnSpacingVertical
      // 
      this.btnSpacingVertical.Image = ((System.Drawing.Image)(resources.GetObject("btnSpacingVertical.Image")));
      this.btnSpacingVertical.Name = "btnSpacingVertical";
      this.btnSpacingVertical.Size = new System.Drawing.Size(223, 22);
      this.btnSpacingVertical.Tag = "1";
      this.btnSpacingVertical.Text = "Рівномірно по вертикалі";
      this.btnSpacingVertical.Click += new System.EventHandler(this.btnSpacing_ButtonClick);
      // 
      // btnAlign
      // 
      this.btnAlign.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnAlign.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAlignLeft,
            this.btnAlignCenter,
            this.btnAlignRight,
            this.toolStripMenuItem17,
            this.btnAlignTop,
            this.btnAlignMiddle,
            this.btnAlignBottom});
      this.btnAlign.Enabled = false;
      this.btnAlign.Image = ((System.Drawing.Image)(resources.GetObject("btnAlign.Image")));
      this.btnAlign.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnAlign.Name = "btnAlign";
      this.btnAlign.Size = new System.Drawing.Size(32, 25);
      this.btnAlign.Text = "Вирівнювання";
      this.btnAlign.ButtonClick += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnAlignLeft
      // 
      this.btnAlignLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignLeft.Image")));
      this.btnAlignLeft.Name = "btnAlignLeft";
      this.btnAlignLeft.Size = new System.Drawing.Size(185, 22);
      this.btnAlignLeft.Tag = "0";
      this.btnAlignLeft.Text = "По лівому краю";
      this.btnAlignLeft.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnAlignCenter
      // 
      this.btnAlignCenter.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignCenter.Image")));
      this.btnAlignCenter.Name = "btnAlignCenter";
      this.btnAlignCenter.Size = new System.Drawing.Size(185, 22);
      this.btnAlignCenter.Tag = "1";
      this.btnAlignCenter.Text = "По центру";
      this.btnAlignCenter.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnAlignRight
      // 
      this.btnAlignRight.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignRight.Image")));
      this.btnAlignRight.Name = "btnAlignRight";
      this.btnAlignRight.Size = new System.Drawing.Size(185, 22);
      this.btnAlignRight.Tag = "2";
      this.btnAlignRight.Text = "По правому краю";
      this.btnAlignRight.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // toolStripMenuItem17
      // 
      this.toolStripMenuItem17.Name = "toolStripMenuItem17";
      this.toolStripMenuItem17.Size = new System.Drawing.Size(182, 6);
      this.toolStripMenuItem17.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnAlignTop
      // 
      this.btnAlignTop.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignTop.Image")));
      this.btnAlignTop.Name = "btnAlignTop";
      this.btnAlignTop.Size = new System.Drawing.Size(185, 22);
      this.btnAlignTop.Tag = "3";
      this.btnAlignTop.Text = "По верхньому краю";
      this.btnAlignTop.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnAlignMiddle
      // 
      this.btnAlignMiddle.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignMiddle.Image")));
      this.btnAlignMiddle.Name = "btnAlignMiddle";
      this.btnAlignMiddle.Size = new System.Drawing.Size(185, 22);
      this.btnAlignMiddle.Tag = "4";
      this.btnAlignMiddle.Text = "По середині";
      this.btnAlignMiddle.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnAlignBottom
      // 
      this.btnAlignBottom.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignBottom.Image")));
      this.btnAlignBottom.Name = "btnAlignBottom";
      this.btnAlignBottom.Size = new System.Drawing.Size(185, 22);
      this.btnAlignBottom.Tag = "5";
      this.btnAlignBottom.Text = "По нижньому краю";
      this.btnAlignBottom.Click += new System.EventHandler(this.btnAlign_ButtonClick);
      // 
      // btnRotateRight
      // 
      this.btnRotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnRotateRight.Enabled = false;
      this.btnRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("btnRotateRight.Image")));
      this.btnRotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnRotateRight.Name = "btnRotateRight";
      this.btnRotateRight.Size = new System.Drawing.Size(23, 25);
      this.btnRotateRight.Text = "Повернути за годинниковою стрілкою";
      this.btnRotateRight.Click += new System.EventHandler(this.btnRotateRight_Click);
      // 
      // btnRotateLeft
      // 
      this.btnRotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnRotateLeft.Enabled = false;
      this.btnRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnRotateLeft.Image")));
      this.btnRotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnRotateLeft.Name = "btnRotateLeft";
      this.btnRotateLeft.Size = new System.Drawing.Size(23, 25);
      this.btnRotateLeft.Text = "Повернути проти годинникової стрілки";
      this.btnRotateLeft.Click += new System.EventHandler(this.btnRotateLeft_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.AutoSize = false;
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      this.toolStripSeparator5.Size = new System.Drawing.Size(20, 28);
      this.toolStripSeparator5.Visible = false;
      // 
      // btMenuEditor
      // 
      this.btMenuEditor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btMenuEditor.Image = global::ARM.Properties.Resources.menuedit16;
      this.btMenuEditor.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btMenuEditor.Name = "btMenuEditor";
      this.btMenuEditor.Size = new System.Drawing.Size(23, 25);
      this.btMenuEditor.Text = "Редактор меню";
      this.btMenuEditor.Visible = false;
      // 
      // btTranspEdit
      // 
      this.btTranspEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btTranspEdit.Image = global::ARM.Properties.Resources.tr_warning;
      this.btTranspEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btTranspEdit.Name = "btTranspEdit";
      this.btTranspEdit.Size = new System.Drawing.Size(23, 25);
      this.btTranspEdit.Text = "Типи транспарантів";
      this.btTranspEdit.Visible = false;
      // 
      // btRenameAsSignal
      // 
      this.btRenameAsSignal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btRenameAsSignal.Enabled = false;
      this.btRenameAsSignal.Image = global::ARM.Properties.Resources.signal16;
      this.btRenameAsSignal.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btRenameAsSignal.Name = "btRenameAsSignal";
      this.btRenameAsSignal.Size = new System.Drawing.Size(23, 25);
      this.btRenameAsSignal.ToolTipText = "Назвати за назвою сигналу";
      this.btRenameAsSignal.Visible = false;
      // 
      // sepButton1
      // 
      this.sepButton1.AutoSize = false;
      this.sepButton1.Name = "sepButton1";
      this.sepButton1.Size = new System.Drawing.Size(20, 28);
      this.sepButton1.Visible = false;
      // 
      // btAddUserObj
      // 
      this.btAddUserObj.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btAddUserObj.Enabled = false;
      this.btAddUserObj.Image = global::ARM.Properties.Resources.saveimage16;
      this.btAddUserObj.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btAddUserObj.Name = "btAddUserObj";
      this.btAddUserObj.Size = new System.Drawing.Size(23, 25);
      this.btAddUserObj.Text = "Зберегти об\'єкт користувача у файлі";
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.AutoSize = false;
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      this.toolStripSeparator6.Size = new System.Drawing.Size(20, 28);
      this.toolStripSeparator6.Visible = false;
      // 
      // toolStripButton2
      // 
      this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton2.Image = global::ARM.Properties.Resources.open16;
      this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButton2.Name = "toolStripButton2";
      this.toolStripButton2.Size = new System.Drawing.Size(23, 25);
      this.toolStripButton2.ToolTipText = "Завантажити  (по старому)";
      this.toolStripButton2.Visible = false;
      // 
      // toolStripButton1
      // 
      this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton1.Image = global::ARM.Properties.Resources.save16;
      this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButton1.Name = "toolStripButton1";
      this.toolStripButton1.Size = new System.Drawing.Size(23, 25);
      this.toolStripButton1.ToolTipText = "Зберегти (по старому)";
      this.toolStripButton1.Visible = false;
      // 
      // btConvertDB
      // 
      this.btConvertDB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btConvertDB.Image = global::ARM.Properties.Resources.objects16;
      this.btConvertDB.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btConvertDB.Name = "btConvertDB";
      this.btConvertDB.Size = new System.Drawing.Size(23, 25);
      this.btConvertDB.Text = "Переклад схем БД на новий формат зберігання";
      this.btConvertDB.Visible = false;
      // 
      // mainCont
      // 
      this.mainCont.Cursor = System.Windows.Forms.Cursors.Default;
      this.mainCont.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mainCont.Location = new System.Drawing.Point(0, 52);
      this.mainCont.Name = "mainCont";
      // 
      // mainCont.Panel1
      // 
      this.mainCont.Panel1.Controls.Add(this.menuPanel);
      // 
      // mainCont.Panel2
      // 
      this.mainCont.Panel2.Controls.Add(this.grCont);
      this.mainCont.Size = new System.Drawing.Size(1177, 450);
      this.mainCont.SplitterDistance = 250;
      this.mainCont.TabIndex = 23;
      // 
      // menuPanel
      // 
      this.menuPanel.Controls.Add(this.test_menu);
      this.menuPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.menuPanel.Location = new System.Drawing.Point(0, 0);
      this.menuPanel.Name = "menuPanel";
      this.menuPanel.Size = new System.Drawing.Size(250, 450);
      this.menuPanel.TabIndex = 20;
      // 
      // test_menu
      // 
      this.test_menu.AutoSize = true;
      this.test_menu.Dock = System.Windows.Forms.DockStyle.Top;
      this.test_menu.GroupBorderStyle = ComponentFactory.Krypton.Toolkit.PaletteBorderStyle.ButtonAlternate;
      this.test_menu.HeaderStylePrimary = ComponentFactory.Krypton.Toolkit.HeaderStyle.Calendar;
      this.test_menu.HeaderVisibleSecondary = false;
      this.test_menu.Location = new System.Drawing.Point(0, 0);
      this.test_menu.Name = "test_menu";
      // 
      // test_menu.Panel
      // 
      this.test_menu.Panel.AutoScroll = true;
      this.test_menu.Size = new System.Drawing.Size(250, 24);
      this.test_menu.TabIndex = 9;
      this.test_menu.ValuesPrimary.Description = " ";
      this.test_menu.ValuesPrimary.Heading = "меню 4";
      this.test_menu.ValuesPrimary.Image = ((System.Drawing.Image)(resources.GetObject("test_menu.ValuesPrimary.Image")));
      this.test_menu.ValuesSecondary.Description = " ";
      this.test_menu.Click += new System.EventHandler(this.menuHeader_Click);
      // 
      // grCont
      // 
      this.grCont.Cursor = System.Windows.Forms.Cursors.Default;
      this.grCont.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grCont.Location = new System.Drawing.Point(0, 0);
      this.grCont.Name = "grCont";
      // 
      // grCont.Panel1
      // 
      this.grCont.Panel1.Controls.Add(this.TCDoc);
      // 
      // grCont.Panel2
      // 
      this.grCont.Panel2.Controls.Add(this.propertyGrid);
      this.grCont.Size = new System.Drawing.Size(922, 450);
      this.grCont.SplitterDistance = 628;
      this.grCont.TabIndex = 0;
      // 
      // TCDoc
      // 
      this.TCDoc.Button.CloseButtonAction = ComponentFactory.Krypton.Navigator.CloseButtonAction.None;
      this.TCDoc.Button.CloseButtonDisplay = ComponentFactory.Krypton.Navigator.ButtonDisplay.Hide;
      this.TCDoc.Dock = System.Windows.Forms.DockStyle.Fill;
      this.TCDoc.Location = new System.Drawing.Point(0, 0);
      this.TCDoc.Name = "TCDoc";
      this.TCDoc.Pages.AddRange(new ComponentFactory.Krypton.Navigator.KryptonPage[] {
            this.tsDoc});
      this.TCDoc.SelectedIndex = 0;
      this.TCDoc.Size = new System.Drawing.Size(628, 450);
      this.TCDoc.TabIndex = 0;
      this.TCDoc.Text = "kryptonNavigator1";
      this.TCDoc.SelectedPageChanged += new System.EventHandler(this.TCDoc_SelectedPageChanged);
      // 
      // tsDoc
      // 
      this.tsDoc.AutoHiddenSlideSize = new System.Drawing.Size(200, 200);
      this.tsDoc.Controls.Add(this.DocPan);
      this.tsDoc.Flags = 65534;
      this.tsDoc.LastVisibleSet = true;
      this.tsDoc.MinimumSize = new System.Drawing.Size(50, 50);
      this.tsDoc.Name = "tsDoc";
      this.tsDoc.Size = new System.Drawing.Size(626, 423);
      this.tsDoc.Text = "Схема 1";
      this.tsDoc.ToolTipTitle = "Page ToolTip";
      this.tsDoc.UniqueName = "9468CEB2EDD8447D39B5A82944E2EB1F";
      // 
      // DocPan
      // 
      this.DocPan.AutoScroll = true;
      this.DocPan.Controls.Add(this.schemeControl);
      this.DocPan.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DocPan.Location = new System.Drawing.Point(0, 0);
      this.DocPan.Name = "DocPan";
      this.DocPan.Size = new System.Drawing.Size(626, 423);
      this.DocPan.TabIndex = 2;
      // 
      // propertyGrid
      // 
      this.propertyGrid.BackColor = System.Drawing.SystemColors.Window;
      this.propertyGrid.CategoryForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
      this.propertyGrid.CommandsBackColor = System.Drawing.SystemColors.Window;
      this.propertyGrid.ContextMenuStrip = this.contextProperty;
      this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
      // HelpBorderColor is set by reflection: Mono's PropertyGrid does not have it.
      typeof(System.Windows.Forms.PropertyGrid).GetProperty("HelpBorderColor")?.SetValue(this.propertyGrid, System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255))))), null);
      this.propertyGrid.HelpForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
      this.propertyGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(236)))), ((int)(((byte)(255)))));
      this.propertyGrid.Location = new System.Drawing.Point(0, 0);
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
      this.propertyGrid.Size = new System.Drawing.Size(289, 450);
      this.propertyGrid.TabIndex = 0;
      this.propertyGrid.ToolbarVisible = false;
      this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
      // 
      // contextProperty
      // 
      this.contextProperty.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.contextProperty.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnResetProperty});
      this.contextProperty.Name = "contextPageMenu";
      this.contextProperty.Size = new System.Drawing.Size(121, 26);
      // 
      // mnResetProperty
      // 
      this.mnResetProperty.Name = "mnResetProperty";
      this.mnResetProperty.Size = new System.Drawing.Size(120, 22);
      this.mnResetProperty.Text = "Скинути";
      this.mnResetProperty.Click += new System.EventHandler(this.mnResetProperty_Click);
      // 
      // mnNode
      // 
      this.mnNode.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.mnNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pmnNodeNew,
            this.pmnNodeEdit,
            this.pmnNodeDel,
            this.pmnDiv,
            this.pmnNodeCopy,
            this.pmnNodePaste});
      this.mnNode.Name = "shinaMenu";
      this.mnNode.Size = new System.Drawing.Size(135, 120);
      this.mnNode.Opening += new System.ComponentModel.CancelEventHandler(this.mnNode_Opening);
      // 
      // pmnNodeNew
      // 
      this.pmnNodeNew.Image = global::ARM.Properties.Resources.new16;
      this.pmnNodeNew.Name = "pmnNodeNew";
      this.pmnNodeNew.Size = new System.Drawing.Size(134, 22);
      this.pmnNodeNew.Text = "Додати";
      // 
      // pmnNodeEdit
      // 
      this.pmnNodeEdit.Image = global::ARM.Properties.Resources.edit16;
      this.pmnNodeEdit.Name = "pmnNodeEdit";
      this.pmnNodeEdit.Size = new System.Drawing.Size(134, 22);
      this.pmnNodeEdit.Text = "Редагувати";
      this.pmnNodeEdit.Click += new System.EventHandler(this.pmnNodeEdit_Click);
      // 
      // pmnNodeDel
      // 
      this.pmnNodeDel.Image = global::ARM.Properties.Resources.delete16;
      this.pmnNodeDel.Name = "pmnNodeDel";
      this.pmnNodeDel.Size = new System.Drawing.Size(134, 22);
      this.pmnNodeDel.Text = "Видалити";
      this.pmnNodeDel.Click += new System.EventHandler(this.pmnNodeDel_Click);
      // 
      // pmnDiv
      // 
      this.pmnDiv.Name = "pmnDiv";
      this.pmnDiv.Size = new System.Drawing.Size(131, 6);
      this.pmnDiv.Visible = false;
      // 
      // pmnNodeCopy
      // 
      this.pmnNodeCopy.Image = global::ARM.Properties.Resources.copy16;
      this.pmnNodeCopy.Name = "pmnNodeCopy";
      this.pmnNodeCopy.Size = new System.Drawing.Size(134, 22);
      this.pmnNodeCopy.Text = "Копіювати";
      this.pmnNodeCopy.Visible = false;
      // 
      // pmnNodePaste
      // 
      this.pmnNodePaste.Image = global::ARM.Properties.Resources.paste16;
      this.pmnNodePaste.Name = "pmnNodePaste";
      this.pmnNodePaste.Size = new System.Drawing.Size(134, 22);
      this.pmnNodePaste.Text = "Вставити";
      this.pmnNodePaste.Visible = false;
      // 
      // imListObj
      // 
      this.imListObj.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imListObj.ImageStream")));
      this.imListObj.TransparentColor = System.Drawing.Color.Transparent;
      this.imListObj.Images.SetKeyName(0, "PEN");
      this.imListObj.Images.SetKeyName(1, "IMG");
      this.imListObj.Images.SetKeyName(2, "CIRC");
      this.imListObj.Images.SetKeyName(3, "RECT");
      this.imListObj.Images.SetKeyName(4, "RRECT");
      this.imListObj.Images.SetKeyName(5, "TEXT");
      this.imListObj.Images.SetKeyName(6, "RTEXT");
      this.imListObj.Images.SetKeyName(7, "LINE");
      this.imListObj.Images.SetKeyName(8, "HLINE");
      this.imListObj.Images.SetKeyName(9, "VLINE");
      this.imListObj.Images.SetKeyName(10, "ELLIPS");
      this.imListObj.Images.SetKeyName(11, "LINK");
      this.imListObj.Images.SetKeyName(12, "ARC");
      this.imListObj.Images.SetKeyName(13, "TRNGL");
      this.imListObj.Images.SetKeyName(14, "POLY");
      this.imListObj.Images.SetKeyName(15, "CONTAINER");
      this.imListObj.Images.SetKeyName(16, "UPR");
      this.imListObj.Images.SetKeyName(17, "SIG");
      this.imListObj.Images.SetKeyName(18, "IZM");
      this.imListObj.Images.SetKeyName(19, "TR1");
      this.imListObj.Images.SetKeyName(20, "TR2");
      this.imListObj.Images.SetKeyName(21, "TR3");
      this.imListObj.Images.SetKeyName(22, "UOBJ");
      this.imListObj.Images.SetKeyName(23, "CON_POINT");
      // 
      // contextPageMenu
      // 
      this.contextPageMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.contextPageMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnClosePage2,
            this.mnSchemeHistory});
      this.contextPageMenu.Name = "contextPageMenu";
      this.contextPageMenu.Size = new System.Drawing.Size(166, 48);
      this.contextPageMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextPageMenu_Opening);
      // 
      // mnClosePage2
      // 
      this.mnClosePage2.Image = global::ARM.Properties.Resources.delete16_2;
      this.mnClosePage2.Name = "mnClosePage2";
      this.mnClosePage2.Size = new System.Drawing.Size(165, 22);
      this.mnClosePage2.Text = "Закрити вкладку";
      this.mnClosePage2.Click += new System.EventHandler(this.mnClosePage2_Click);
      // 
      // mnSchemeHistory
      // 
      this.mnSchemeHistory.Enabled = false;
      this.mnSchemeHistory.Image = global::ARM.Properties.Resources.history16;
      this.mnSchemeHistory.Name = "mnSchemeHistory";
      this.mnSchemeHistory.Size = new System.Drawing.Size(165, 22);
      this.mnSchemeHistory.Text = "Історія схеми";
      this.mnSchemeHistory.Visible = false;
      // 
      // timSlider
      // 
      this.timSlider.Interval = 500;
      // 
      // timDevDrop
      // 
      this.timDevDrop.Interval = 1000;
      // 
      // timObjTree
      // 
      this.timObjTree.Interval = 500;
      // 
      // schemeControl
      // 
      this.schemeControl.A4 = false;
      this.schemeControl.Active = false;
      this.schemeControl.AllowDrop = true;
      this.schemeControl.BackColor = System.Drawing.Color.White;
      this.schemeControl.BackGroundColor = System.Drawing.Color.White;
      this.schemeControl.CanResize = true;
      this.schemeControl.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
      this.schemeControl.dx = 0;
      this.schemeControl.dy = 0;
      this.schemeControl.Frozen = false;
      this.schemeControl.gridSize = 10;
      this.schemeControl.HistoryDate = new System.DateTime(0L);
      this.schemeControl.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
      this.schemeControl.IsEmbedded = false;
      this.schemeControl.Location = new System.Drawing.Point(17, 19);
      this.schemeControl.Name = "schemeControl";
      this.schemeControl.RefreshInterval = 1000;
      this.schemeControl.SchemeName = "Схема 1";
      this.schemeControl.SchemeSize = new System.Drawing.Size(429, 291);
      this.schemeControl.SchemeType = eSchemeType.None;
      this.schemeControl.ShowDebug = false;
      this.schemeControl.ShowTransparant = true;
      this.schemeControl.Size = new System.Drawing.Size(429, 291);
      this.schemeControl.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      this.schemeControl.TabIndex = 0;
      this.schemeControl.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
      this.schemeControl.Zoom = 1F;
      this.schemeControl.optionChanged += new OptionChanged(this.OnOptionChange);
      this.schemeControl.objectSelected += new ObjectSelected(this.OnObjectSelected);
      this.schemeControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.schemeControl_KeyDown);
      // 
      // EditorF
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1177, 524);
      this.Controls.Add(this.mainCont);
      this.Controls.Add(this.toolStrip);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.mainMenu);
      this.Name = "EditorF";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Редактор схеми";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditorF_FormClosed);
      this.Load += new System.EventHandler(this.EditorF_Load);
      this.LocationChanged += new System.EventHandler(this.EditorF_LocationChanged);
      this.SizeChanged += new System.EventHandler(this.EditorF_SizeChanged);
      this.mainMenu.ResumeLayout(false);
      this.mainMenu.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel1)).EndInit();
      this.mainCont.Panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel2)).EndInit();
      this.mainCont.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.mainCont)).EndInit();
      this.mainCont.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.menuPanel)).EndInit();
      this.menuPanel.ResumeLayout(false);
      this.menuPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.test_menu.Panel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.test_menu)).EndInit();
      this.test_menu.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grCont.Panel1)).EndInit();
      this.grCont.Panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grCont.Panel2)).EndInit();
      this.grCont.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grCont)).EndInit();
      this.grCont.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.TCDoc)).EndInit();
      this.TCDoc.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.tsDoc)).EndInit();
      this.tsDoc.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.DocPan)).EndInit();
      this.DocPan.ResumeLayout(false);
      this.contextProperty.ResumeLayout(false);
      this.mnNode.ResumeLayout(false);
      this.contextPageMenu.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

		}
		#endregion
	}
}
