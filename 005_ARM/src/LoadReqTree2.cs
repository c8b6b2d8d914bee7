/*
 * Builds a WinForms request tree from database rows and later reads port ids back out of it.
 * LoadTree composes one SQL statement: a recursive query on PG in speed mode, otherwise the
 * v_ReqTree view. It adds the user-restriction and filter clauses and fetches a DataSet. It then
 * removes the node being refreshed and rebuilds it through loadTreeFromPoint, which recurses by
 * parentref and attaches rows via addNode, with images picked by GetNumImage. GetPortsList,
 * GetPortsListStr and GetSelectedPorts walk the built nodes or query the database for port ids.
 * The static fields haveNodetree2, p_group, p_port and allowedPorts are filled once and are not
 * reset anywhere in this class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ARM.Components.Tools;
using ARM.Properties;
using ARM.Tools.TreeImage;
using BelleTor;

namespace ARM
{
	public static class LoadReqTree2
	{
		/// <summary>
		/// Stays null until the first LoadTree that applies the UzelList restriction. It then holds
		/// true on PG; on MS it is true only when OBJECT_ID returns a non-null, non-DBNull value;
		/// otherwise it is false.
		/// </summary>
		public static bool? haveNodetree2 = null;
		
		/// <summary>
		/// Загрузка дерева объектов
		/// </summary>
		/// <param name="param">Параметры</param>
		public static void LoadTree(LoadTreeParams param)
		{
			var tree = param.treeView;
			
			// The tree is cleared unless this is a partial PG reload of one node. For example, PG
			// with findNode "15" and fullRefresh false keeps the other nodes so only that subtree
			// is replaced. findNode "-1" always forces a clear.
			if (!(Config.Instance.DB_TYPE == "PG" && param.findNode != "" && param.findNode != "0" && !param.fullRefresh) || param.findNode == "-1")
			{
				tree.Nodes.Clear();
				tree.ImageList = param.ilTree;
			}			
			
			bool IsRootNode = false;
			string sql;
			
			// An empty tree gets a synthetic root whose Name is "0", so rows with parentref=0
			// attach under it. IsRootNode makes the query start from the top-level rows, and
			// fullRefresh is forced on.
			if (tree.Nodes.Count <= 0)
			{
				var node = new ReqTreeNode();
				node.Text = CommonResource.cServer;
				node.Name = "0";
				node.ImageIndex = GetNumImage("ROOT","", true, 0, param.ilTree);
				node.SelectedImageIndex = node.ImageIndex;
				node.ContextMenuStrip = param.pMenu;
				node.IdReal = 0;
				node.TypeNode = "ROOT";
				node.IsActive = true;
				node.Mode = 0;
				node.IdSchet = 0;
				tree.Nodes.Add(node);
				IsRootNode = true;
				param.fullRefresh = true;
			}

			if (Config.Instance.DB_TYPE == "PG" && MainVar.UseSpeedTree)
			{
				string sqlTemplate = @"SELECT * FROM (
WITH RECURSIVE tree AS(SELECT v.*, 1 as level FROM t_ReqTree v WHERE {0}
		UNION ALL
		SELECT c.*, level + 1 as level
		FROM t_ReqTree c, tree t
		WHERE c.parentref = t.idnode
	) 
	Select
        t.*,
	    coalesce(coalesce(port.Active, coalesce(uspd.isActive, m.isActive)), 1) as Active,
        coalesce(port.portMode, coalesce(ts.schetMode, 0)) as Mode, serial,
        coalesce(asdu, cast(m.callnum as varchar)) as callnum, ts.nametypeschet, m.idSchet
	FROM tree t
   left join t_Ports port on port.idPorts=t.ObjRef and t.TypeNode='PORT'
   left join t_systemUSPD uspd on uspd.iduspd=t.ObjRef and t.TypeNode='USPD'
   left join t_fiders f on f.idfiders=t.ObjRef and t.TypeNode='FIDER'
   left join t_schet m on m.idfiders=f.idfiders and fgetidschet(f.idFiders, null)=m.idschet
   left join sp_typeSchet ts on ts.idTypeSchet=m.idtypeSchet	
{1}) tt where 1=1";

				// Sets the anchor of the recursive query: a root load starts from every row with
				// parentref=0. Otherwise the load starts from the requested node itself, with an
				// empty findNode treated as 0.
				string findNode = (!IsRootNode ? "idnode=" + (string.IsNullOrEmpty(param.findNode) ? "0" : param.findNode) : "parentref=0");
				// Limits depth: filterNodes replaces the level limit with the ids returned by
				// ReqTree2. Otherwise a root load uses StartTreeLevelCount, a readAllSubNodes load
				// uses 100, and a subtree load uses NextTreeLevelCount+1 because level 1 is the
				// anchor node itself.
				string treeLevel = (!string.IsNullOrEmpty(param.filterNodes) ? @"where idnode in (select ReqTree2('" + param.filterNodes+ @"',0))" : @"where level<=" + (IsRootNode ? TreeSql.StartTreeLevelCount : (param.readAllSubNodes ? 100 : TreeSql.NextTreeLevelCount + 1)));

				// {0} becomes the anchor condition and {1} the WHERE of the inner select. The
				// outer "tt where 1=1" lets every later clause start with AND.
				sql = string.Format(sqlTemplate, findNode, treeLevel);
			}
			else
			{			
				// Reads the whole view; 1=1 serves the same purpose as above, so the appended
				// clauses can begin with AND.
				sql = @"select * from v_ReqTree where 1=1";
			}
			
            // The restriction applies only on PG or MS, with a non-empty UzelList, a database
            // version of 4.1.3 or later, and no "0" entry in UzelList.
            if (((Config.Instance.DB_TYPE == "PG") || (Config.Instance.DB_TYPE == "MS")) && 
				!string.IsNullOrEmpty(MainVar.UserInfo.UzelList) && 
				MainVar.CompareVersion(MainVar.DB_VERS, "4.1.3")>=0 && 
				!(MainVar.FindInList(MainVar.UserInfo.UzelList, "0")))
            {
	            if (haveNodetree2 == null)
	            {
		            if (Config.Instance.DB_TYPE == "PG")
			            haveNodetree2 = true;
		            else
			            if (Config.Instance.DB_TYPE == "MS" && param.dm != null)
			            {
				            object objExist = param.dm.GetObject(false, "select OBJECT_ID('dbo.nodetree2')");
				            haveNodetree2 = (objExist != null) && !(objExist is DBNull);
			            }
			            else
				            haveNodetree2 = false;
	            }


	            // Only idnode values reached through nodetree2 of the user's UzelList are kept. On
	            // MS the union also takes reqtree results for master feeders linked to those
	            // feeders, for ports that have no t_portdescr rows, and for GROUP nodes with no
	            // PORT or GROUP child. The PG form covers the first two sets only.
	            if (haveNodetree2.Value)
	            {
		            if (MainVar.cDB_TYPE == "MS")
			            sql += $@" AND idnode in 
(
  SELECT r.id FROM
  (
   (select idnode from t_reqtree where typenode='FIDER' and objref in (select objref from t_conftree where idnode in 
 	 (select * from {MainVar.FuncPrefix}nodetree2('{MainVar.UserInfo.UzelList}', 1)) and typedenom='FIDER')) i
   CROSS APPLY (select distinct n.id from {MainVar.FuncPrefix}reqtree(i.idnode,0) n) r
  )
  UNION 
  SELECT u.id FROM
  (
   (select idnode from t_reqtree where typenode='FIDER' and objref in
	 (select distinct idmaster from t_fiderlink where idslave in (select objref from t_conftree where typedenom='FIDER' 
		and idnode in (select * from {MainVar.FuncPrefix}nodetree2('{MainVar.UserInfo.UzelList}', 1))))) i
   CROSS APPLY (select distinct n.id from {MainVar.FuncPrefix}reqtree(i.idnode,0) n) u
  )
  UNION
  SELECT distinct u.id from 
  (
	(SELECT idnode from t_reqtree t
	join t_ports p on t.typenode='PORT' and p.idports=t.objref and p.modify_date>={MainVar.DateToDateFormat(new DateTime(2000, 1, 1))} 
	left join t_portdescr d on d.idports=p.idports
	group by t.idnode having count(d.idports)=0) i
    CROSS APPLY (select distinct n.id from {MainVar.FuncPrefix}reqtree(i.idnode,0) n) u
  )
  UNION
  SELECT distinct u.id from 
  (
	(SELECT idnode from t_reqtree t where typenode='GROUP' and not exists (select 1 from t_reqtree where parentref=t.idnode and typenode in ('PORT','GROUP'))) i
	CROSS APPLY (select distinct n.id from {MainVar.FuncPrefix}reqtree(i.idnode,2) n) u
  )
)";
		            else
			            sql += $@" AND idnode in (select distinct reqtree(i.idnode,0) from(select idnode from t_reqtree where typenode='FIDER' and objref in (select objref from t_conftree where idnode in (select * from {MainVar.FuncPrefix}nodetree2('{MainVar.UserInfo.UzelList}', 1)) and typedenom='FIDER')) i) 
 OR idnode in (select distinct reqtree(z.idnode, 0) from(select idnode from t_reqtree where typenode='FIDER' and objref in
 (select distinct idmaster from t_fiderlink where idslave in (select objref from t_conftree where typedenom='FIDER' and idnode in (select * from {MainVar.FuncPrefix}nodetree2('{MainVar.UserInfo.UzelList}', 1))))) z)";
	            }
            }			
			// These filters act on the outer query. showMeters false drops FIDER and USPD rows,
			// and onlyReq keeps only ports whose mode is 0. The order by must stay last because it
			// closes the statement.
			if (!param.showMeters)
				sql += " AND typenode<>'FIDER' and typenode<>'USPD'";
			if (param.onlyReq)
				sql += " AND (typenode<>'PORT' or (typenode='PORT' and \"mode\"=0))";
			if (param.onlyActive)
				sql += " AND active=1";
			sql += " order by SortNum, ObjRef";
			
			
			DataSet ds;
			{
				// Filtered trees skip TreeData and run on param.dm, which fills a table named
				// "v_ReqTree" that loadTreeFromPoint reads by name. A null DataSet or a failed
				// query returns early, leaving any cleared tree empty.
				if (MainVar.UseSpeedTree && string.IsNullOrEmpty(param.filterNodes)) // фильтр дерева не скоростной
				{
					ds = TreeData.GetDataSet(TreeControl.eTreeType.ReqPoint, sql, param);
					if (ds == null)
						return;
				}
				else
				{
					ds = new DataSet();
					if (param.dm == null || !param.dm.ExecQry(ds, "v_ReqTree", sql))
						return;
				}
			}
			try
			{
				TreeNode parentNode = null;
				int parentIndex = -1;

				// On a partial reload the old node is removed, and its parent and position are
				// remembered. The fresh copy, a row whose parentref is the parent's id, is then
				// inserted at the same index.
				if (param.findNode != "" && param.findNode != "0" && tree.Nodes.Count>0)
				{
					var findNodeList = tree.Nodes.Find(param.findNode, true);
					if (findNodeList.Length>0)
					{
						parentNode = findNodeList[0].Parent;
						parentIndex = findNodeList[0].Index;
						tree.Nodes.Remove(findNodeList[0]);
					}
				}
				// Without a found node the rebuild starts under the root, whose Name "0" matches
				// parentref=0.
				if (parentNode == null && tree.Nodes.Count > 0)
					parentNode = tree.Nodes[0];
			
				// Any exception during building is swallowed, and whatever nodes were already
				// added remain.
				loadTreeFromPoint(tree, param.pMenu, ds, param.ilTree, parentNode, parentIndex, param.sort);
			}
			catch { }
			
			// "-1" only forces the clear above; it becomes "0" so the root can be found and
			// expanded below.
			if (param.findNode == "-1")
				param.findNode = "0";
			
			// After a filtered full refresh the root is shown. Otherwise the requested node is
			// expanded, and it is selected only with doSelectNode, except the speed-mode root "0",
			// which is expanded without selection.
			if (param.fullRefresh && !string.IsNullOrEmpty(param.filterNodes) && tree.Nodes.Count > 0)
			{
				if (param.doSelectNode)
					tree.SelectedNode = tree.Nodes[0];
				tree.Nodes[0].EnsureVisible();
				tree.Nodes[0].Expand();
			}
			else if (param.findNode != "")
			{
				TreeNode[] node = tree.Nodes.Find(param.findNode, true);
				if (node.Length > 0)
				{
					if(MainVar.UseSpeedTree && param.findNode == "0")
					{
						node[0].EnsureVisible();
						node[0].Expand();
					}else{
						if (param.doSelectNode)
							tree.SelectedNode = node[0];
						node[0].EnsureVisible();
						node[0].Expand();
					}
				}
			}
		}
        
		
        private static void loadTreeFromPoint(TreeView ReqTree, ContextMenuStrip pMenu, DataSet ds, ImageList ilTree, TreeNode parentNode, int parentIndex, TreeSortOrder sort)
        {
        	// Node Name holds the idnode, so it becomes the parentref to match, and a null parent
        	// matches 0. A non-numeric Name throws, which LoadTree's catch absorbs.
        	int parentID = parentNode == null ? 0 : Convert.ToInt32(parentNode.Name);
			
        	// For any other sort value orderby stays empty, and DataTable.Select applies its
        	// default row order.
        	string orderby = string.Empty;
			switch (sort) {
				case TreeSortOrder.Alphabet:
					orderby = "namenode, objref";
					break;
				case TreeSortOrder.Number:
					orderby = "sortnum, objref, namenode";
					break;
			}
			
        	DataRow[] childs = ds.Tables["v_ReqTree"].Select("parentref=" + parentID.ToString(),orderby);
        	if (childs.Length == 0) return;
        	// Depth-first: each child is attached, then its own children are loaded. Only the top
        	// call uses parentIndex; deeper calls pass -1 so children are appended.
        	for (int i = 0; i < childs.Length; i++)
        	{
        		TreeNode node = addNode(ReqTree, pMenu, childs[i], ilTree, parentNode, parentIndex);
        		loadTreeFromPoint(ReqTree, pMenu, ds, ilTree, node, -1, sort);
        	}
        }
		
        private static TreeNode addNode(TreeView ReqTree, ContextMenuStrip pMenu, DataRow row, ImageList ilTree, TreeNode parentNode, int parentIndex)
        {
		    string nodeName = row["NameNode"].ToString();
        	string idNode = row["IDNode"].ToString();
        	string typeNode = row["TypeNode"].ToString();
        	// Active counts as true only for the text "1". Mode, idSchet and objref use TryParse,
        	// so DBNull or non-numeric values become 0.
        	bool isActive = row["Active"].ToString() == "1";
        	int mode;
        	int.TryParse(row["Mode"].ToString(), out mode);
        	int idSchet;
        	int.TryParse(row["idSchet"].ToString(), out idSchet);
        	int objref;
        	int.TryParse(row["objref"].ToString(), out objref);

        	// For a USPD named "Node" with CallNum 12 the text becomes "Node (12)". For a FIDER
        	// whose mode is neither 0 nor 5, serial "123" with callnum "7" gives "123 (7)", serial
        	// alone gives "123 (!)", and no serial appends mMeterAbsent to the name.
        	switch (typeNode)
        	{
        		case "USPD":
        			nodeName = nodeName + " (" + row["CallNum"] + ")";
        			break;
        		case "FIDER":
					if (row["mode"].ToString() != "5" && row["mode"].ToString() != "0")
					{
						if (row["Serial"].ToString() != "")
						{
							if (row["CallNum"].ToString() != "")
								nodeName = row["Serial"] + " (" + row["CallNum"] + ")";
							else
								nodeName = row["Serial"] + " (!)";
						} else nodeName = nodeName + " " + CommonResource.mMeterAbsent;	
					}
        			break;
        	}
        	
        	ReqTreeNode node = new ReqTreeNode();
        	node.Text = nodeName;
        	node.IdReal = objref;
        	node.Name = idNode;
        	node.TypeNode = typeNode;
        	node.IsActive = isActive;
        	node.Mode = mode;
        	node.IdSchet = idSchet;
        	node.ImageIndex = GetNumImage(typeNode, row["nametypeschet"].ToString(), isActive, mode, ilTree);
        	node.SelectedImageIndex = node.ImageIndex;
        	node.ContextMenuStrip = pMenu;

			// A child whose Name already exists under the parent is not attached, but the new node
			// is still returned to the caller.
			if (parentNode != null)
			{
				if(parentNode.Nodes.Find(node.Name, false).Length == 0)
					if (parentIndex >= 0)
						parentNode.Nodes.Insert(parentIndex, node);
					else
						parentNode.Nodes.Add(node);
			}
			else
			{
				// Without a parent, the node goes to the top level, at parentIndex when that is
				// non-negative and otherwise at the end.
				if (parentNode == null && parentIndex >= 0)
					ReqTree.Nodes.Insert(parentIndex, node);
				else
					ReqTree.Nodes.Add(node);				
			}				

			return node;
        }
		
		/// <summary>
		/// These cache the image indexes for GROUP and for mode-0 PORT after the first lookup. They
		/// are not keyed by ImageList, so later calls reuse them whatever list is passed.
		/// </summary>
		private static int? p_group = null;
        private static int? p_port = null;
		
		/// <summary>
		/// A missing key (-1) falls back to "EMPTY". Otherwise an inactive node takes the next
		/// index, so each image is expected to be followed by its inactive variant; for example, an
		/// inactive mode-4 port with PORT_RES at 7 gets 8.
		/// </summary>
		private static int GetNumImage(string typeNode, string NameTypeSchet, bool isActive, int Mode, ImageList ilTree)
		{
			int ImageNum = 0;
			// определение картинки
			switch (typeNode)
			{
				// корень дерева
				case "ROOT":
					ImageNum = ilTree.Images.IndexOfKey("PORT_ROOT");
					break;
                // папка
				case "GROUP":
                    if (p_group == null)
                    {
                        ImageNum = ilTree.Images.IndexOfKey("PORT_GROUP");
                        p_group = ImageNum;
                    }
                    else
                        ImageNum = p_group.Value;
					// GROUP returns here, so it never receives the inactive shift or the EMPTY
					// fallback.
					return ImageNum;
                
				// USPD
				case "USPD":
					ImageNum = ilTree.Images.IndexOfKey("USPD");		
					break;
				// Порт УСПД
				case "PORT":
					// Port modes: 0 maps to PORT; 1, 2, 3 and 5 map to PORT_REP; 4 maps to
					// PORT_RES. Any other mode keeps ImageNum 0, which is not -1, so it shows
					// image 0, or 1 when inactive.
					if (Mode == 0)
                    {
                        if (p_port == null)
                        {
                            ImageNum = ilTree.Images.IndexOfKey("PORT");
                            p_port = ImageNum;
                        }
                        else
                            ImageNum = p_port.Value;
                    }					
					else
						if (Mode == 1 || Mode == 2 || Mode==3 || Mode==5)
							ImageNum = ilTree.Images.IndexOfKey("PORT_REP");
						else
							if (Mode == 4)
								ImageNum = ilTree.Images.IndexOfKey("PORT_RES");
					break;
				// Присоединение
				case "FIDER":
					// The meter type name is tried first as an image key. When it is missing, mode
					// 3 falls back to USPD and any other mode to METER.
					ImageNum = ilTree.Images.IndexOfKey(NameTypeSchet);
					if (ImageNum == -1)
						if(Mode == 3)
							ImageNum = ilTree.Images.IndexOfKey("USPD");					
						else
							ImageNum = ilTree.Images.IndexOfKey("METER");					
					break;
			}			
			
			// неопределенная картинка
			if (ImageNum == -1)
				ImageNum = ilTree.Images.IndexOfKey("EMPTY");
			else if (!isActive)
				ImageNum++;
			
			return ImageNum;
		}

    	/// <summary>
    	/// Возвращает все порты, расположенные на указанном узле и его подузлах
    	/// </summary>
		public static List<ReqTreeNode> GetPortsList(ReqTreeNode SelectedNode)
		{
			// A null node yields an empty list rather than null.
			List<ReqTreeNode> ports = new List<ReqTreeNode>();
			
			if (SelectedNode != null)
				GetPortsList(SelectedNode, ports);
			
			return ports;
		}

    	/// <summary>
    	/// Возвращает строку ID портов(разделитель - запятая), расположенных на указанном узле
    	/// </summary>
		public static string GetPortsListStr(ReqTreeNode SelectedNode)
		{
			// Joins IdReal with commas, for example ports 3 and 9 give "3,9". No ports gives "".
			if (SelectedNode == null) return "";

			List<ReqTreeNode> ports = GetPortsList(SelectedNode);

			string result = "";
			string tmp = "";
			foreach (ReqTreeNode p in ports)
			{
				result = result + tmp + p.IdReal.ToString();
				tmp = ",";
			}
			return result;
		}


    	/// <summary>
    	/// Рекурсивно обходит дерево от указанного узла и возвращает все порты
    	/// </summary>
    	/// <param name="Node">Узел, с которого начинается просмотр</param>
    	/// <param name="list">Список найденных портов</param>
		private static void GetPortsList(ReqTreeNode Node, List<ReqTreeNode> list)
		{
			// A node below a group climbs parents to its enclosing PORT, so a FIDER contributes
			// its port and a PORT adds itself. ROOT and GROUP take their direct PORT children and
			// recurse into every other child.
			if (Node.TypeNode != "ROOT" && Node.TypeNode != "GROUP") {
				ReqTreeNode p = Node; 
				while (p.TypeNode != "PORT") {
					p = (ReqTreeNode)p.Parent; 
				}
				list.Add(p); 			
			} else {
				foreach(TreeNode node in Node.Nodes)
				{
					if (((ReqTreeNode) node).TypeNode == "PORT") {
						list.Add((ReqTreeNode) node);				
					}
					else
						GetPortsList((ReqTreeNode) node,list);
				}
			}
		}
		
		/// <summary>
		/// The multi-select results are joined per selected node. In speed mode outside filter
		/// mode, readAll reloads the node's whole subtree and walks it, while otherwise the
		/// database supplies the ports. Other modes walk the nodes already loaded.
		/// </summary>
		public static string GetSelectedPorts(TreeControl tree, bool readAll = false)
		{
			string portsIDList = "";
			string tmpList;

			if (tree.UseMultiSelect)
			{
				foreach (MWTreeNodeWrapper w in tree.SelNodes.Values)
                {
					ReqTreeNode node = w.Node as ReqTreeNode;
                    if (MainVar.UseSpeedTree && node != null && !tree.OnFilterMode)
                    {
	                    if (readAll)
	                    {
		                    // doSelectNode is set but not restored, so it stays true for later
		                    // loads; readAllSubNodes is reset right after the load.
		                    tree.Param.doSelectNode = true;
		                    tree.Param.readAllSubNodes = true;
		                    tree.LoadTree(node.Name, node.Name == "0");
		                    tree.Param.readAllSubNodes = false;
		                    // LoadTree removed the old node instance and inserted a new one, so
		                    // the node is looked up again by Name, falling back to the old
		                    // reference when it is not found.
		                    var fresh = tree.Param.treeView.Nodes.Find(node.Name, true);
		                    tmpList = GetPortsListStr(fresh.Length > 0 ? fresh[0] as ReqTreeNode : node);
	                    }
	                    else
	                        tmpList = getNodeAllowedPorts(node.Name, tree.TreeDM);
                    }
                    else
                        tmpList = GetPortsListStr(node);
					// A comma is added only when both sides are non-empty: "" plus "3,9" gives
					// "3,9", then "12" gives "3,9,12", and an empty tmpList adds nothing.
					portsIDList = portsIDList + (portsIDList.Length > 0 && tmpList.Length > 0 ? "," : "") + tmpList;
				}
            }
			else
            {
                ReqTreeNode node = tree.SelectedNode as ReqTreeNode;
                if (MainVar.UseSpeedTree && node != null && !tree.OnFilterMode)
                {
	                if (readAll)
	                {
		                tree.Param.doSelectNode = true;
		                tree.Param.readAllSubNodes = true;
		                tree.LoadTree(node.Name, node.Name == "0");
		                tree.Param.readAllSubNodes = false;
		                var fresh = tree.Param.treeView.Nodes.Find(node.Name, true);
		                tmpList = GetPortsListStr(fresh.Length > 0 ? fresh[0] as ReqTreeNode : node);
	                }
	                else
	                {
	                    // Without readAll, a selected FIDER reports its parent's IdReal as the
	                    // port instead of querying the database.
	                    if (node.TypeNode == "FIDER")
	                        tmpList = ((ReqTreeNode)node.Parent).IdReal.ToString();
	                    else
	                        tmpList = getNodeAllowedPorts(node.Name, tree.TreeDM);
	                }
                }
                else
                    tmpList = GetPortsListStr(node);
                portsIDList = portsIDList + (portsIDList.Length > 0 && tmpList.Length > 0 ? "," : "") + tmpList;
            }

			return portsIDList;
		}
		
		/// <summary>
		/// Holds the port ids for the allowed fiders after the first query and is reused on later
		/// calls even when a different allowedFiders is passed.
		/// </summary>
		private static String allowedPorts = "";
		
		private static string getNodeAllowedPorts(string idNode, DM dm, string allowedFiders = null)
		{
			// {0} appears twice. The anchor takes the children of the given nodes plus the nodes
			// themselves when they are PORTs, the recursion walks all descendants, and only PORT
			// objrefs are returned.
			string sql = MainVar.cDB_TYPE == "MS" ? @"WITH tree (objref, idnode, typenode) AS (
    SELECT objref, idnode, typenode FROM t_reqtree WHERE parentref IN ({0}) or (idnode in ({0}) and typenode = 'PORT')
    UNION ALL
    SELECT t.objref, t.idnode, t.typenode FROM t_reqtree t
    INNER JOIN tree ON tree.idnode = t.parentref
) SELECT objref FROM tree WHERE typenode = 'PORT'" : @"WITH RECURSIVE tree(objref, idnode, typenode) as (
 SELECT objref, idnode, typenode FROM t_reqtree WHERE parentref in ({0})  or (idnode in ({0}) and typenode = 'PORT')
 UNION ALL
 SELECT t.objref, t.idnode, t.typenode FROM t_reqtree t
 INNER JOIN tree ON tree.idnode = t.parentref
)
SELECT objref FROM tree WHERE typenode = 'PORT'";
			sql = string.Format(sql, idNode);
			string ports = dm.GetStrObjectList(sql);
			// Without the EC role every port is returned. Otherwise a fider list containing "0"
			// means no limit, and an empty fider list returns "".
			if (!MainVar.UserInfo.useEcRole)
				return ports;
			
			if (string.IsNullOrEmpty(allowedFiders))
				allowedFiders = MainVar.UserInfo.getAllowedFiders(dm, false);
			if (!string.IsNullOrEmpty(allowedFiders))
			{
				if (MainVar.FindInList(allowedFiders, "0"))
					return ports; 
				if (string.IsNullOrEmpty(allowedPorts))
					allowedPorts = dm.GetStrObjectList("select distinct idports from t_portdescr where idfiders in (" + allowedFiders + ")");
				// Intersect keeps allowedPorts order without duplicates, for example allowed
				// "5,2,8" and ports "1,2,5" give "5,2".
				String[] arrPorts = allowedPorts.Split(',').Intersect(ports.Split(',')).ToArray();
				ports = string.Join(",", arrPorts);
				return ports;
			} else return string.Empty;
		}
	}
}
