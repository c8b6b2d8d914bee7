/*
 * Runs SQL text on a caller's connection: a reader, a scalar, or a batch of non-query statements,
 * with or without a transaction. Each method first calls DBToolKit.OpenConnection and builds its
 * command through DM.getNewDbCommand, with CommandTimeout 0, which ADO.NET treats as no time
 * limit. Both batch methods lock the same type object, so only one batch runs at a time across
 * threads. They skip empty strings and poll while the connection reports Executing. They return
 * the summed affected-row counts. Exceptions are passed on to the caller.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Threading;

namespace ARM
{
    public class SQLQuery
    {


        /// <summary>
        /// Выполняет запрос через отдельное соединение
        /// </summary>
        /// <param name="query">Строка запроса</param>
        /// <returns></returns>
        public static IDataReader Select(string query, IDbConnection tcon)
        {
            // Opens tcon in place when it is closed or broken; the command is bound to tcon, not
            // to the value OpenConnection returns.
            DBToolKit.OpenConnection(tcon);
            IDbCommand cmd = DM.getNewDbCommand(query, tcon);
            cmd.CommandTimeout = 0;
            try 
            { 
                // The reader goes back to the caller with the connection still open; closing it is
                // left to the caller.
                IDataReader reader = cmd.ExecuteReader();
                return reader;
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Скалярный запрос из отдельного соединения.
        /// </summary>
        /// <param name="query">Строка запроса</param>
        /// <returns></returns>
        public static object SelectScalar(string query, IDbConnection tcon)
        {
            DBToolKit.OpenConnection(tcon);
            IDbCommand cmd = DM.getNewDbCommand(query, tcon);
            cmd.CommandTimeout = 0;
            try
            {
                // ExecuteScalar gives the first column of the first row, or null when the query
                // returns no rows.
                object obj = cmd.ExecuteScalar();
               
                return obj;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
      
     
        /// <summary>
        /// Выполняет нескольо запросов через отдельное соединение
        /// </summary>
        /// <param name="query">Строка запроса</param>
        /// <returns></returns>
        public static int ExecNonQuery(IDbConnection tcon, params string[] query)
        {
            // Both batch overloads lock typeof(SQLQuery), so a transactional batch and a plain one
            // cannot interleave on a shared connection.
            lock (typeof(SQLQuery)) // если есть соединение безопасности то не виснет
            {
                DBToolKit.OpenConnection(tcon);
                IDbCommand cmd = DM.getNewDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = tcon;
                cmd.CommandTimeout = 0;
                int retVal = 0;
                try
                {
                    int i = 0;
                    // Index runs from 0 to Length-1; an empty array runs nothing and returns 0.
                    while (i <= query.Length - 1)
                    {
                        cmd.CommandText = query[i];
                        if (cmd.CommandText != "")
                        {
                            // Waits in 100 ms steps while the connection still reports a running
                            // command.
                            while (cmd.Connection.State == ConnectionState.Executing)
                                System.Threading.Thread.Sleep(100);
                            int res = cmd.ExecuteNonQuery();
                            // Counts add up: statements touching 2 and 3 rows give 5; statements
                            // reporting -1 lower the total.
                            retVal +=res;
                            // Prints "1" to the console for any statement that did not affect
                            // exactly one row.
                            if (res != 1) System.Console.Write(1);
                        }
                        i++;
                    }
                    return retVal;
                }
                catch (Exception err)
                {
                    throw err;
                }
            }
        }

        /// <summary>
        /// транзакционное исполнение
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="tran"></param>
        /// <returns></returns>
        public static int ExecNonQuery(string sql,IDbConnection tcon, IDbTransaction tran)
        {
            // Wraps the single statement in a list so it goes through the same locked,
            // transactional loop.
            ArrayList query = new ArrayList();
            query.Add( sql);
            return ExecNonQuery(tcon,  query, tran);
        }
        public static int ExecNonQuery(IDbConnection tcon,  ArrayList query, IDbTransaction tran)
        {
            lock (typeof(SQLQuery)) // если есть соединение безопасности то не виснет
            {
                DBToolKit.OpenConnection(tcon);
                IDbCommand cmd = DM.getNewDbCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = tcon;
                cmd.CommandTimeout = 0;
                int retVal = 0;
                try
                {
                    int i = 0;
                    while (i <= query.Count - 1)
                    {
                        // Elements must be strings; anything else fails the cast and throws.
                        cmd.CommandText = (string)query[i];
                        if (cmd.CommandText != "")
                        {
                            while (cmd.Connection.State == ConnectionState.Executing)
                                System.Threading.Thread.Sleep(100);
                            // The transaction is set on every statement; in ADO.NET it must belong
                            // to tcon. Committing or rolling back is left to the caller.
                            cmd.Transaction = tran;
                            retVal += cmd.ExecuteNonQuery();
                        }
                        i++;
                    }
                    return retVal;
                }
                catch (Exception err)
                {
                    throw err;
                }
            }
        }
    } //end of class SQLQuery
}
