/*
 * Edits a two-level library of elements and their images kept in sc_elementmenu and
 * sc_ElementImage, using the shared MainVar.localDM connection. Selecting a tree node stores its
 * id and parent id in fields, decides from imgType whether the element is a user object, and
 * refills the image grid. Entering a grid row writes that image's blob to a file named after the
 * denomination and shows it either in picInDB or, for objects, in sControl. Every edit sets
 * isChanged and reloads the tree or grid so the selection and buttons follow the database.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ARM
{
  public partial class fMenuEditor : KryptonForm
  {
    DataSet ds = new DataSet();

    /// <summary>
    /// sControl is laid exactly over picInDB, and resizing and input are switched off, so the two
    /// can take turns as a read-only preview in the same spot.
    /// </summary>
    public fMenuEditor()
    {
      InitializeComponent();
      sControl.Visible = false;
      sControl.A4 = false;
      sControl.Width = picInDB.Width;
      sControl.Height = picInDB.Height;
      sControl.Top = picInDB.Top;
      sControl.Left = picInDB.Left;
      sControl.CanResize = false;
      sControl.Enabled = false;
    }

    /// <summary>
    /// Set only in menuTree_AfterSelect; selNodeParRef is 0 for a group and the group's id for a
    /// child element.
    /// </summary>
    private int selNodeId, selNodeParRef;
    public bool isChanged = false;
    string curNodeTxt, curNodeNote;
    public bool isObj = false;

    private void menuForm_Load(object sender, EventArgs e)
    {
      grImg.AutoGenerateColumns = false;
      LoadMenuTree(-1);
    }

    /// <summary>
    /// Only groups with idElement above 1 and their direct children are loaded. If nodeId matches a
    /// node's Name at either level, that node is selected, which fires menuTree_AfterSelect. With
    /// -1, nothing is selected.
    /// </summary>
    private void LoadMenuTree(int nodeId)
    {
      menuTree.Nodes.Clear();
      IDataReader rdr = MainVar.localDM.Select("select idelement,elementname,elementdenom,elementdescr from sc_elementmenu where elementdenom='GROUP' and idElement>1 order by 1");
      if (rdr == null) return;
      while (rdr.Read())
      {
        // The node Name holds idelement, and Tag holds elementdenom; AfterSelect reads both back.
        TreeNode rootNode = menuTree.Nodes.Add(rdr[0].ToString(), rdr[1].ToString());
        rootNode.Tag = rdr[2];
        rootNode.ToolTipText = rdr[3].ToString();
        IDataReader rdr1 = MainVar.localDM.Select("select idelement,elementname,elementdenom,elementdescr from sc_elementmenu where parentref=" + rdr[0]?.ToString() + " order by 1");
        // If a child query returns no reader, loading stops, and any remaining groups are left out
        // of the tree.
        if (rdr1 == null)
        {
          break;
        }
        while (rdr1.Read())
        {
          TreeNode subNode = rootNode.Nodes.Add(rdr1[0].ToString(), rdr1[1].ToString());
          subNode.Tag = rdr1[2];
          subNode.ToolTipText = rdr1[3].ToString();
        }
        rdr1.Close();
      }
      rdr.Close();
      if (nodeId > 0)
      {
        foreach (TreeNode nd in menuTree.Nodes)
        {
          if (nd.Name == nodeId.ToString())
          {
            menuTree.SelectedNode = nd;
            return;
          }
          foreach (TreeNode nds in nd.Nodes)
          {
            if (nds.Name == nodeId.ToString())
            {
              menuTree.SelectedNode = nds;
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// The file name comes from the denomination box in lower case, with extension scObj in ObjDir
    /// for objects and wmf in ImgDir otherwise. idEl is not read.
    /// </summary>
    private void ReadDbImg(int idIm, int idEl)
    {
      try
      {
        string rec = "select img from sc_ElementImage where idImage=" + idIm.ToString();
        string fn = isObj ? string.Format("{0}\\{1}.{2}", Config.Instance.ObjDir, edDenom.Text.ToLower(), "scObj") :
          string.Format("{0}\\{1}.{2}", Config.Instance.ImgDir, edDenom.Text.ToLower(), "wmf");
        // GDI+ opens the picture itself, so the path gets this system's separators.
        fn = fn.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        // The file is loaded only when Blob2Image returns 0. Otherwise objects get sControl.s
        // cleared and pictures get their image set to null.
        int KeepSizeIfMore = MainVar.localDM.Blob2Image(fn, rec, false);
        if (isObj)
        {
          if (KeepSizeIfMore == 0)
          {
            sControl.Visible = false;
            UserObject us;
            if (sControl.UserObjectLoader(fn, out us, true, true, false))
            {
              int imgH = us.Height;
              int imgW = us.Width;
              // The object is scaled to fit the longer side into the preview less 8 pixels. For
              // example, with sControl at 170x170 and an object 100x50, the zoom is 162/100 =
              // 1.62, dy = (166 - 81)/2/1.62 = 26, dx = 31 and dop = 15, giving PosX 31 and PosY
              // 41.
              if (imgW > imgH)
              {
                us.GrpZoomX = (float)(sControl.Width - 8) / (float)imgW;
                us.GrpZoomY = (us.GrpZoomX);
                int dy = (int)(((float)(sControl.Height - 4) - imgH * us.GrpZoomX) / 2 / (us.GrpZoomX));
                int dx = (int)(((float)imgW * us.GrpZoomX - imgW) / 2);
                int dop = (int)((imgH * us.GrpZoomY - imgH) / 2);
                us.PosX = dx; us.PosY = dy + dop;
              }
              else
              {
                // Square or taller objects fit by height. For 50x100 the zoom is 1.62, dx = ((170
                // - 81)/2 + 4)/1.62 = 29, dy = 15 and dop = 31, giving PosX 44 and PosY 31.
                us.GrpZoomY = (float)(sControl.Height - 8) / (float)imgH;
                us.GrpZoomX = us.GrpZoomY;
                int dx = (int)(((float)(sControl.Width - imgW * us.GrpZoomY) / 2 + 4) / (us.GrpZoomY));
                int dy = (int)(((float)imgW * us.GrpZoomX - imgW) / 2);
                int dop = (int)((imgH * us.GrpZoomY - imgH) / 2);
                us.PosX = dx + dy; us.PosY = dop;
              }
            }
          }
          else sControl.s.Clear();
        }
        else
        {
          if (KeepSizeIfMore == 0)
          {
            picInDB.Load(fn);
          }
          else picInDB.Image = null;
        }
        // Exactly one of the two previews is shown, chosen by isObj.
        picInDB.Visible = !isObj;
        sControl.Visible = isObj;
        if (sControl.Visible)
        {
          sControl.Invalidate();
          sControl.redraw(true);
        }
      }
      catch (Exception e)
      {
        Err.ShowError("Ошибка чтения", e.Message);
        picInDB.Image = null;
      }
    }

    /// <summary>
    /// NeedId is an image id to make current after reloading, or -1 for none. The grid is rebound
    /// to a new DataSet on each call.
    /// </summary>
    private void RefreshImGrid(int NeedId)
    {
      try
      {
        // The val column's lookup comes from the sp_TU_command rows whose objref is the element's
        // tuObjRef. The query takes selNodeId in {0}, MainVar.PrefixTop(1) in {1} and
        // MainVar.SuffixLimit(1) in {2}.
        if (MainVar.localDM.ExecQry(ds, "img_tp", "select val,txt from sp_TU_command where objref in (select {1} tuObjRef from sc_elementmenu where idelement={0} {2})", selNodeId, MainVar.PrefixTop(1), MainVar.SuffixLimit(1)))
        {
          // val and fVal are both bound to the same val field: this combo column shows the
          // looked-up txt, and fVal shows the raw number.
          val.DataSource = ds.Tables["img_tp"];
          val.ValueMember = "val";
          val.DisplayMember = "txt";
        }
        DataSet dsImg = new System.Data.DataSet();
        MainVar.localDM.ExecQry(dsImg, "timg", "select * from sc_ElementImage where ElementRef={0} order by val", selNodeId);
        grImg.DataSource = dsImg;
        grImg.DataMember = "timg";
        // With no images, the previews are emptied, and edit and delete are disabled. btNewImg
        // keeps the state AfterSelect gave it.
        if (grImg.Rows.Count == 0)
        {
          picInDB.Image = null;
          sControl.s.Clear();
          if (isObj)
          {
            sControl.Visible = false;
            sControl.Visible = true;
          }
          btDelImg.Enabled = false;
          btEditImg.Enabled = false;
        }
        else
        {
          if (isObj && grImg.Rows.Count == 1) btNewImg.Enabled = false;//один obj
          else
          {
            btNewImg.Enabled = true;
            sControl.s.Clear();
          }
          btDelImg.Enabled = true;
          btEditImg.Enabled = true;
          if (NeedId > 0)
          {
            // NeedId is an image id; the row holding it in column 0 is made current.
            foreach (DataGridViewRow row in grImg.Rows)
              if (row.Cells[0].Value != null && row.Cells[0].Value.ToString() == NeedId.ToString())
              {
                // CurrentCell must be a visible cell, and the id and elRef columns are hidden.
                // Making the row current raises RowEnter, which loads its preview.
                grImg.CurrentCell = row.Cells[grImg.Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index];
                break;
              }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Buttons follow the node's level. New item works only under a group, and new image only on a
    /// child. Delete is allowed for a child or for a group with no children, so deleting never
    /// leaves orphaned child rows.
    /// </summary>
    private void menuTree_AfterSelect(object sender, TreeViewEventArgs e)
    {
      curNodeTxt = e.Node.Text;
      edDenom.Text = e.Node.Tag.ToString();
      selNodeId = int.Parse(e.Node.Name);
      if (e.Node.Parent == null) selNodeParRef = 0; else selNodeParRef = int.Parse(e.Node.Parent.Name);
      curNodeNote = e.Node.ToolTipText;
      btNewItem.Enabled = selNodeParRef == 0;
      btEditTreeNode.Enabled = menuTree.Nodes.Count > 0;
      btDelTreeNode.Enabled = btEditTreeNode.Enabled && (selNodeParRef == 0 && e.Node.Nodes.Count == 0 || selNodeParRef > 0);
      btNewImg.Enabled = selNodeParRef > 0;
      // The element counts as an object only when imgType is exactly "O"; the grid is hidden then,
      // and sControl previews it instead.
      isObj = MainVar.localDM.GetString("select imgType from sc_elementMenu where idElement={0}", selNodeId) == "O";
      grImg.Visible = !isObj;
      RefreshImGrid(-1);
      menuTree.Invalidate();
      if (sControl.Visible) sControl.Invalidate();
    }

    /// <summary>
    /// Cell 0 is the hidden idImage column. Rows whose id is null are skipped.
    /// </summary>
    private void grImg_RowEnter(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
      {
        if (grImg.Rows[e.RowIndex].Cells[0].Value != null)
        {
          int idImage = Int32.Parse(grImg.Rows[e.RowIndex].Cells[0].Value.ToString());
          ReadDbImg(idImage, selNodeId);
        }
      }
    }

    /// <summary>
    /// Returns -1 when no row is current; callers check CurrentRow first.
    /// </summary>
    private int getIdImage()
    {
      if (grImg.CurrentRow != null)
        return int.Parse(grImg.CurrentRow.Cells[0].Value.ToString());
      else
        return -1;
    }

    private void btAdd_Click(object sender, EventArgs e)
    {
      if (isObj)
      {
        // A row with val 0 and a null img is inserted first, so ObjectEditor has an id to save
        // into. If no image was stored after the dialog closes, the row is deleted again.
        // GetNumberNE runs that delete.
        int maxId = MainVar.localDM.GetMaxInt("idimage", "sc_elementimage");
        MainVar.localDM.ExecCommand("insert into sc_ElementImage values ({0},{1},{2},null)", maxId, selNodeId, 0);
        using (ObjectEditor f = new ObjectEditor(maxId)) f.ShowDialog();
        int n = MainVar.localDM.GetNumberNE("select count(*) from sc_ElementImage where idimage={0} and img is not null", maxId);
        if (n <= 0) MainVar.localDM.GetNumberNE("delete from sc_ElementImage where idimage={0}", maxId);
        isChanged = true;
        RefreshImGrid(maxId);
      }
      else
      {
        // The first argument to fEditMenuImage is 0 here, with image id -1, and 1 in btEdit_Click,
        // with the current image id.
        using (var f = new fEditMenuImage(0, -1, selNodeId))
        {
          if (f.ShowDialog() == DialogResult.OK)
          {
            isChanged = true;
            RefreshImGrid(-1);
          }
        }
      }
    }

    private void btEdit_Click(object sender, EventArgs e)
    {
      if (grImg.CurrentRow != null)
      {
        int idimg = getIdImage();
        if (isObj)
        {
          // The dialog result is not checked, so isChanged is set and the grid reloaded however
          // the editor closes.
          using (ObjectEditor f = new ObjectEditor(idimg))
          {
            f.ShowDialog();
            isChanged = true;
            RefreshImGrid(idimg);
          }
        }
        else
        {
          using (var f = new fEditMenuImage(1, idimg, selNodeId))
          {
            if (f.ShowDialog() == DialogResult.OK)
            {
              isChanged = true;
              RefreshImGrid(idimg);
            }
          }
        }
      }
    }

    private void btDel_Click(object sender, EventArgs e)
    {
      if (grImg.CurrentRow != null)
        if (Msg.ShowQuestion(this, "Ви бажаєте видалити це зображення?", "Видалення"))
        {
          // Deletes only the image row, not the element.
          MainVar.localDM.ExecCommand("delete from sc_ElementImage where idImage={0}", getIdImage());
          isChanged = true;
          RefreshImGrid(-1);
        }
    }

    private void btNewGroup_Click(object sender, EventArgs e)
    {
      // The denomination GROUP and parent 0 match the filter LoadMenuTree uses for top-level
      // nodes. The tree reloads with the new id selected.
      using (var f = new fEditMenuItem(0, "GROUP", "", "", 0, -1))
      {
        if (f.ShowDialog() == DialogResult.OK)
        {
          isChanged = true;
          LoadMenuTree(f.GetId());
        }
      }
    }

    private void btNewItem_Click(object sender, EventArgs e)
    {
      // The new element is placed under selNodeId, which is a group because the button is enabled
      // only for top-level nodes.
      using (var f = new fEditMenuItem(0, "", "", "", selNodeId, -1))
      {
        if (f.ShowDialog() == DialogResult.OK)
        {
          isChanged = true;
          LoadMenuTree(f.GetId());
        }
      }
    }

    private void btEditTreeNode_Click(object sender, EventArgs e)
    {
      // Mode 1 passes the node's current denomination, name, note, parent and id to the dialog for
      // editing.
      using (var f = new fEditMenuItem(1, edDenom.Text, curNodeTxt, curNodeNote, selNodeParRef, selNodeId))
      {
        if (f.ShowDialog() == DialogResult.OK)
        {
          isChanged = true;
          LoadMenuTree(f.GetId());
        }
      }
    }

    private void btDelTreeNode_Click(object sender, EventArgs e)
    {
      if (Msg.ShowQuestion(this, "Ви бажаєте видалити поточний елемент?", "Видалення"))
      {
        // Images are deleted before their element row. The tree then tries to select id selNodeId
        // - 1. For example, deleting 15 selects 14 if it is still loaded; otherwise nothing is
        // selected.
        MainVar.localDM.ExecCommand("delete from sc_ElementImage where elementref={0}", selNodeId);
        MainVar.localDM.ExecCommand("delete from sc_elementmenu where idelement={0}", selNodeId);
        isChanged = true;
        LoadMenuTree(selNodeId - 1);
      }
    }

    /// <summary>
    /// Cancelling here keeps the grid from showing its default error dialog, for example when a val
    /// has no entry in the img_tp lookup.
    /// </summary>
    private void grImg_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      e.Cancel = true;
    }

    private void btLibExport_Click(object sender, EventArgs e)
    {
      MenuExportImport m = new MenuExportImport();
      if (m.DoExport())
      {
        Msg.ShowMessage(this, "Експорт бібліотеки елементів вдало завершено!", "Експорт", MessageBoxIcon.Information);
      }
    }

    private void btLibImport_Click(object sender, EventArgs e)
    {
      MenuExportImport m = new MenuExportImport();
      // Only a successful import reloads the tree and sets isChanged; export changes nothing here.
      if (m.DoImport())
      {
        LoadMenuTree(-1);
        isChanged = true;
        Msg.ShowMessage(this, "Імпорт бібліотеки елементів вдало завершено!", "Імпорт", MessageBoxIcon.Information);
      }
    }

    private void btObjEditor_Click(object sender, EventArgs e)
    {
      // Opened without an image id; the tree and grid are not reloaded afterwards.
      using (ObjectEditor oe = new ObjectEditor())
        oe.ShowDialog();
    }
  }
}
