/*
 * Wraps one OLE DB connection to a Jet database file and answers queries against the welmevan_*
 * tables as plain strings. The constructor opens the connection once, and every public method then
 * reuses the shared oleDb field, so queries only work if that open succeeded. Most read methods
 * load a whole table into a DataTable and build a delimited string from chosen columns. Write
 * methods execute SQL passed in by the caller and report a fixed success text. Every method
 * catches exceptions and returns the exception message followed by "失败" instead of throwing, so
 * callers must compare return strings to tell the outcomes apart.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace IIS_DB
{
    public class DBOperation
    {
        /// <summary>
        /// Shared connection that ConnectDB creates and opens, used by every query method; it stays
        /// null if creating the connection object throws.
        /// </summary>
        private OleDbConnection oleDb;
        /// <summary>
        /// Connection string prefix; ConnectDB appends the database file path to it.
        /// </summary>
        private string strConnection = "Provider = Microsoft.Jet.OLEDB.4.0; Data Source = ";
        public DBOperation(string strDBFilePath)
        {
            #region 连接数据库代码
            // The bool from ConnectDB is discarded, so a failed open only shows up when a later
            // query throws and returns its error text.
            ConnectDB(strDBFilePath);
            #endregion
        }
        ~DBOperation()
        {

        }
        #region 连接数据库代码

        /// <summary>
        /// Appends the path to the prefix, then creates and opens the connection; returns true only
        /// if Open succeeds and false on any exception, which leaves oleDb null or unopened.
        /// </summary>
        private bool ConnectDB(string strDBFilePath)
        {
            bool bRet = false;

            try
            {
                strConnection += strDBFilePath;
                oleDb = new OleDbConnection(strConnection);
                oleDb.Open();
                bRet = true;
            }
            catch (System.Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        #endregion

        /// <summary>
        /// Returns every iisid value from welmevan_host, each followed by "|"; for example rows "a"
        /// and "b" give "a|b|", and an empty table gives "".
        /// </summary>
        public string GetAllSiteName()
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_host";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    strRet += dr["iisid"].ToString() + "|";
                }
            }

            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }

        public string GetSystemRootPath()
        {
            return GetSystemItem("wwwroot");
        }

        public string GetSystemDefaultDoc()
        {
            return GetSystemItem("defaultdoc");
        }

        public string GetSqlServerInstance()
        {
            return GetSystemItem("sqlinstance");
        }

        public string GetSqlServerDirPath()
        {
            return GetSystemItem("sqlpath");
        }

        /// <summary>
        /// Reads the named column from the first row of welmevan_system; the four public getters
        /// above only choose the column. An empty table makes Rows[0] throw, and an unknown column
        /// name also throws, so both come back as error text.
        /// </summary>
        private string GetSystemItem(String strItem)
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_system";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);
                DataRow dr = dt.Rows[0];
                strRet = dr[strItem].ToString();
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }


        /// <summary>
        /// Runs any non-query SQL on the shared connection; returns "添加成功" when at least one row
        /// was affected, "" when none were, or the error text.
        /// </summary>
        public string OptDBItem(String strSql)
        {
            String strRet = "";
            try
            {
                OleDbCommand comm = new OleDbCommand(strSql, oleDb);
                int iRet = comm.ExecuteNonQuery();

                if (iRet > 0)
                {
                    strRet = "添加成功";
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }
            return strRet;
        }

        /// <summary>
        /// Reuses OptDBItem and only relabels its success text as "修改成功"; zero affected rows still
        /// gives "" and error text passes through unchanged.
        /// </summary>
        public string SetDBItem(String strSql)
        {
            String strRet = OptDBItem(strSql);
            if (strRet == "添加成功")
            {
                strRet = "修改成功";
            }
            return strRet;
        }

        public string IsPool(String strPoolName)
        {
            return IsTableItem("welmevan_pool", "poolName", strPoolName);
        }

        public string IsSite(String strSiteName)
        {
            return IsTableItem("welmevan_host", "iisid", strSiteName);
        }

        /// <summary>
        /// Loads the whole table and compares each row's column, as a string, with strValue using
        /// exact ordinal equality; returns "1" at the first match, "0" when no row matches or the
        /// table is empty, or the error text.
        /// </summary>
        private string IsTableItem(String strTable, String strItem, String strValue)
        {
            String strRet = "0";
            try
            {
                String strSql = "select * from " + strTable;
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    if (dr[strItem].ToString() == strValue)
                    {
                        strRet = "1";
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }
            return strRet;
        }

        /// <summary>
        /// Builds a JSON-shaped string by hand, one object per welmevan_pool row carrying the
        /// poolName, pool32 and aspnet columns; with zero rows the result is {"pool":[]}.
        /// </summary>
        public string GetObrovikPoolInfo()
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_pool";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                strRet += "{";
                strRet += "\"pool\":[";

                int iCount = dt.Rows.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    DataRow dr = dt.Rows[i];
                    strRet += "{";
                    strRet += "\"name\":\"" + dr["poolName"] + "\"" + ",";
                    strRet += "\"bit\":\"" + dr["pool32"] + "\"" + ",";
                    strRet += "\"mode\":\"" + dr["aspnet"] + "\"";
                    strRet += "}";
                    // Adds a comma after every object except the last: with 3 rows, i = 0 and 1
                    // give iCount - i of 3 and 2, while i = 2 gives 1 and no comma.
                    if (iCount - i != 1)
                    {
                        strRet += ",";
                    }
                }

                strRet += "]}";
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }
            return strRet;
        }

        /// <summary>
        /// Each welmevan_php row becomes "version|path*", so two rows give "v1|p1*v2|p2*"; callers
        /// split on "*" first, then on "|".
        /// </summary>
        public string GetPHPVer()
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_php";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; ++i)
                {
                    strRet = strRet + dt.Rows[i]["phpVer"].ToString() + "|" + dt.Rows[i]["phpPath"].ToString() + "*";
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }

        /// <summary>
        /// Same pattern as OptDBItem, but the success text is "删除成功"; when no rows are affected the
        /// result is "".
        /// </summary>
        public string DeleteSql(String strSql)
        {
            String strRet = "";
            try
            {
                OleDbCommand comm = new OleDbCommand(strSql, oleDb);
                int iRet = comm.ExecuteNonQuery();

                if (iRet > 0)
                {
                    strRet = "删除成功";
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }
            return strRet;
        }

        /// <summary>
        /// Returns the id of the first welmevan_host row whose comm column equals strName exactly,
        /// or "" when no row matches.
        /// </summary>
        public string GetMainID(String strName)
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_host";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);


                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["comm"].ToString() == strName)
                    {
                        strRet = dr["id"].ToString();
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }

        /// <summary>
        /// Lists the database column of every welmevan_mysql row, each followed by "|"; an empty
        /// table gives "".
        /// </summary>
        public string GetMySQL()
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_mysql";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    strRet = strRet + dr["database"] + "|";
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }

        /// <summary>
        /// Same as GetMySQL but reads welmevan_sqlserver.
        /// </summary>
        public string GetSQLServer()
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_sqlserver";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    strRet = strRet + dr["database"] + "|";
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }

        /// <summary>
        /// Concatenates the root column of every welmevan_system row with no separator; with a
        /// single row this is just that row's value.
        /// </summary>
        public string GetMySQLPass()
        {
            String strRet = "";
            try
            {
                String strSql = "select * from welmevan_system";
                OleDbDataAdapter comm = new OleDbDataAdapter(strSql, oleDb);
                DataTable dt = new DataTable();
                comm.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    strRet = strRet + dr["root"];
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }

            return strRet;
        }

        public string SetMySQLPass(String strPass)
        {
            String strRet = "";
            try
            {
                String strSql = "UPDATE welmevan_system SET root = ?";
                strSql += "  WHERE id = 1";

                OleDbCommand comm = new OleDbCommand(strSql, oleDb);
                comm.Parameters.AddWithValue("@root", (object)strPass ?? DBNull.Value);
                int iRet = comm.ExecuteNonQuery();

                if (iRet > 0)
                {
                    strRet = "修改成功";
                }
            }
            catch (System.Exception e)
            {
                strRet = e.Message.ToString() + "失败";
            }
            return strRet;
        }
    }
}
