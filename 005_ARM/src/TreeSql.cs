using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Класс для постоянных строк с SQL запросами, которые загружают дерево в разных режимах
    /// и параметры для загрузки дерева
    /// </summary>
    public static class TreeSql
    {
        /// <summary>
        /// Глубина загрузки дерева по умолчанию - 2 уровня
        /// </summary>
        public static byte StartTreeLevelCount = 2;

        /// <summary>
        /// Глубина загрузки узла в дереве конфигурации по умолчанию - 2 уровня
        /// </summary>
        public static byte NextTreeLevelCount = 2;


        /// <summary>
        /// Стартовая часть запроса загрузки для дерева вызывного окна ARM
        /// </summary>
        public static string ViewTreeLoadSql =
            @"WITH RECURSIVE tree AS(
   SELECT v.*, 1 as level FROM t_conftree v WHERE {0}
		UNION ALL
		SELECT c.*, level+1 as level
		FROM t_conftree c, tree t
		WHERE c.parentref=t.idnode AND c.typedenom!='METER'
	)
	SELECT
	  t.*,
	  mt.nametypeschet,    
	  m.serial,{3}
	  f.eiccode
	FROM tree t
    LEFT JOIN t_schet m ON(t.typedenom='FIDER' OR t.typedenom='LINK') AND m.idschet=fgetidschet(t.objref, NULL::timestamp without time zone) AND m.idfiders=t.objref
    LEFT JOIN sp_typeschet mt ON m.idtypeschet=mt.idtypeschet
    LEFT JOIN t_fiders f on  f.idfiders=t.objref AND t.typedenom in ('FIDER','CALCDATA')
    {4}
	where level<={1} {2}";


        /// <summary>
        /// Стартовая часть запроса загрузки дерева конфигурации
        /// </summary>
        public static string ConfTreeLoadSql =
            @"WITH RECURSIVE tree AS(
   SELECT v.*, 1 as level FROM t_conftree v WHERE {0}
		UNION ALL
		SELECT c.*, level+1 as level
		FROM t_conftree c, tree t
		WHERE c.parentref=t.idnode
	)
	SELECT
	  t.*,
	  tn.idtype,
	  tn.typename,
	  tn.parenttype,
	  null::text as typepic,
	  ts.nametypeschet,    
	  COALESCE(ts.schetmode::integer, 0) AS schetmode,
	  CASE WHEN sch.dt_end IS NULL THEN 0 ELSE 1 END AS del,
	  ser.serial,{3}
      p.paramval as rdonly{5}
	FROM tree t
	JOIN sp_typenode tn ON t.typedenom=tn.typedenom
	LEFT JOIN t_schet sch ON t.objref=sch.idschet AND t.typedenom='METER'
	LEFT JOIN t_schet ser ON(t.typedenom='FIDER' OR t.typedenom='LINK') AND ser.idschet=fgetidschet(t.objref, NULL::timestamp without time zone) AND ser.idfiders=t.objref
	LEFT JOIN sp_typeschet ts ON sch.idtypeschet=ts.idtypeschet
	LEFT JOIN t_nodeparam p on t.idnode=p.idnode and p.paramdenom='READONLY'{6}
    {4}
	where level<={1} {2}";

        /// <summary>
        /// Оригинальный запрос загрузки всего дерева
        /// </summary>
        public static string ConfTreeFullSql =
            "SELECT t.*, p.paramval as rdonly{1} FROM v_conf_tree t \r\n    left join t_nodeparam p on t.idnode= p.idnode and p.paramdenom= 'READONLY'{2} \r\n    WHERE 1=1 {0}";

        /// <summary>
        /// Оригинальный запрос загрузки узла
        /// </summary>
        public static string ConfTreeLoadNodeOld =
            "WITH RECURSIVE tree as (SELECT* FROM v_conf_tree WHERE idnode = {0} \r\n    UNION ALL SELECT v_conf_tree.* FROM v_conf_tree INNER JOIN tree ON tree.idnode = v_conf_tree.parentref) \r\n    SELECT t.*,p.paramval as rdonly{2} FROM tree t \r\n    left join t_nodeparam p on t.idnode=p.idnode and p.paramdenom='READONLY'{3} WHERE 1=1 {1}";

        /// <summary>
        /// Запрос загрузки узла для MS SQL
        /// </summary>
        public static string ConfTreeLoadNodeMS =
            "WITH Tree AS (\r\n    SELECT * FROM dbo.t_ConfTree WHERE idNode = {0}\r\n    UNION ALL\r\n    SELECT c.* FROM dbo.t_ConfTree c\r\n    INNER JOIN Tree t ON c.ParentRef = t.idNode\r\n)\r\nSELECT\r\n    t.idnode,\r\n    t.typedenom,\r\n    t.nodename,\r\n    t.objref,\r\n    t.parentref,\r\n    t.sortnum,\r\n    t.etype,\r\n    tn.idtype,\r\n    tn.typename,\r\n    tn.parenttype,\r\n    '' as typepic,\r\n    ts.nametypeschet,\r\n    COALESCE(ts.schetmode, 0) as schetmode,\r\n    CASE WHEN s.dt_end IS NULL THEN 0 ELSE 1 END AS del,\r\n    m.serial{2}\r\nFROM Tree t\r\nJOIN sp_typenode tn ON t.typedenom = tn.typedenom\r\nLEFT JOIN t_schet s ON t.objref = s.idschet AND t.typedenom = 'METER'\r\nLEFT JOIN t_schet m ON (t.typedenom = 'FIDER' OR t.typedenom = 'LINK')\r\n    AND m.idschet = dbo.fgetidSchet(t.objref, NULL) AND m.idFiders = t.objref\r\nLEFT JOIN sp_typeschet ts ON s.idtypeschet = ts.idtypeschet{3}\r\nWHERE 1=1 {1}";
    }
}
