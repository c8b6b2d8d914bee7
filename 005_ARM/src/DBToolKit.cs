/*
 * Keeps one shared connection with its connection string, and opens, checks and closes connections
 * against it. OpenConnection falls back to sqlConn when given null and opens whatever it ends up
 * with if BrokenConnection says it needs opening. BrokenConnection treats null, Closed and Broken
 * as needing an open, and closes a Broken one first. CloseConnection leaves sqlConn open.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ARM
{
    public class DBToolKit
    {
        public static string strCon = "";
        public static DbConnection sqlConn = null;

        public static void CloseConnection(DbConnection _DbConnection)
        {
          // A null connection counts as broken, so it is skipped here, as is one that is already
          // closed.
          if(! BrokenConnection(_DbConnection))
          {if(_DbConnection !=sqlConn)  
              _DbConnection.Close();
          }
        }

        public static IDbConnection OpenConnection(IDbConnection _DbConnection)
        {
            try
            {
                if (_DbConnection == null)
                    _DbConnection = sqlConn;
                if (BrokenConnection( _DbConnection))
                {
                  // A new connection is made only when both the argument and sqlConn are null; it
                  // is returned but not stored in sqlConn.
                  if(_DbConnection ==null)
                  { _DbConnection =DM.getNewDbConnection(strCon);
                    _DbConnection.Open();
                  }
                  else
                      _DbConnection.Open();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return _DbConnection;
        }

        public static bool BrokenConnection(IDbConnection con)
        {
            bool retVal = false;
            
            if (con == null) retVal = true;
            else
            {
                switch (con.State)
	              {
		            case System.Data.ConnectionState.Broken:
		                    // A Broken connection has to be closed before Open can be called on it
		                    // again.
		                    con.Close();
                            retVal = true;
		            break;
                case System.Data.ConnectionState.Closed:
                    retVal = true;
                    break;
                default:
		            break;
	              }
            }
            return retVal;
        }
    }
}
