/*
 * Wraps one SQLite connection per instance, opened on first use. All commands run under a lock
 * shared by every instance. An execution error closes the connection and clears the flag, so the
 * next call reopens it. Sessions are rows in LogonClient: sign-in rows are written finished, with
 * DataStatus 0. Hold rows start at DataStatus 3, are refreshed during the session and are finished
 * by setting 0. Holder names and stored card bytes come from LogonCards, and file activity goes to
 * FileMon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using System.Data.SQLite;

namespace CardLogonClientSerive
{
    class DataConn
    {
        private SQLiteConnection conn;

        /// <summary>
        /// The database lives in a Data folder under the service's base directory.
        /// </summary>
        private string DBFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data\\CardLogonData.db");

        /// <summary>
        /// Static, so commands from every DataConn instance are serialized, although each instance
        /// has its own connection.
        /// </summary>
        private static object objforlock = new object();

        /// <summary>
        /// Cleared on any command error, so the next call reopens the connection.
        /// </summary>
        private bool connected = false;


        public DataConn()
        {
        }

        /// <summary>
        /// 分割十六进制
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        private static byte[] hextobytes(string hex)
        {
            // Reads two hex digits per byte, so "0A1F" gives 0x0A and 0x1F. An odd final digit is
            // dropped, and a non-hex pair throws FormatException.
            int NumberChars = hex.Length;
            int numBytes = NumberChars / 2;
            byte[] bytes = new byte[numBytes];
            for (int i = 0; i < numBytes; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// 尝试进行数据库更新
        /// </summary>
        public void TryUpdate()
        {
            using (System.IO.Stream s = typeof(DataConn).Assembly.GetManifestResourceStream("CardLogonData.sql"))
            using (System.IO.StreamReader r = new System.IO.StreamReader(s))
            {
                foreach (string statement in r.ReadToEnd().Split(';'))
                {
                    if (statement.Trim() != "")
                    {
                        ExecuteCMD(statement);
                    }
                }
            }
        }


        /// <summary>
        /// 打开连接
        /// </summary>
        /// <returns></returns>
        public bool DBOpen()
        {
            lock (objforlock)
            {
                // Calling it while already connected keeps the current connection.
                if (connected)
                {
                    return true;
                }
                string str = $"Data Source={DBFileName};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10";
                try
                {
                    conn = new SQLiteConnection(str);
                    conn.Open();
                    connected = true;
                }
                catch (Exception ex)
                {
                    // An open failure is logged and reported as false, and the query helpers then
                    // return 0, an empty string or null.
                    Log.Add(ex.ToString());
                    connected = false;
                }
                return connected;
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void DBClose()
        {
            try
            {
                // The flag is cleared before closing, and errors while closing are ignored.
                connected = false;
                if (conn != null)
                {
                    conn.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// 执行访问
        /// </summary>
        /// <param name="strcmd"></param>
        /// <returns></returns>
        public int ExecuteCMD(string strcmd)
        {
            return ExecuteCMD(strcmd, null);
        }

        public int ExecuteCMD(string strcmd, SQLiteParameter[] parameters)
        {
            int rev = 0;
            // DBOpen takes the same lock, so a reopen never overlaps a command or an error
            // handler; the connected check is repeated inside the lock.
            if (!connected)
            {
                DBOpen();
            }
            // The polling task, Watch tasks and file events all reach the same connection, so this
            // lock keeps their commands from overlapping.
            lock (objforlock)
            {
                if (connected)
                {
                    try
                    {
                        Log.Add("SQL:" + strcmd);
                        using (SQLiteCommand command = new SQLiteCommand(strcmd, conn))
                        {
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters);
                            }
                            // Returns the affected row count. A result of 0 also means not
                            // connected or failed, and callers cannot tell these cases apart.
                            rev = command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Add(ex.ToString());
                        // After any error the connection is closed, so the next call opens a fresh
                        // one.
                        connected = false;
                        DBClose();
                    }
                }
            }
           
            return rev;
        }

        /// <summary>
        /// 查询获取数据集
        /// </summary>
        /// <param name="strcmd"></param>
        /// <returns></returns>
        public DataSet GetQuery(string strcmd)
        {
            DataSet ds = new DataSet();
            if (!connected)
            {
                DBOpen();
            }
            lock (objforlock)
            {
                // Unlike the other helpers, this one does not close the connection on error; a
                // failure is logged and gives an empty DataSet.
                if (connected)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(strcmd, conn))
                        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                        {
                            adapter.Fill(ds);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Add(ex.ToString());
                    }
                }
            }
           
            return ds;
        }

        /// <summary>
        /// 查询获取第一个结果集
        /// </summary>
        /// <param name="strsql"></param>
        /// <returns></returns>
        public string GetFirstValue(string strsql)
        {
            return GetFirstValue(strsql, null);
        }

        private string GetFirstValue(string strsql, SQLiteParameter[] parameters)
        {
            string rev = "";
            if (!connected)
            {
                DBOpen();
            }
            lock (objforlock)
            {
                if (connected)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(strsql, conn))
                        {
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters);
                            }
                            object obj = command.ExecuteScalar();
                            // A SQL NULL comes back as DBNull, which Convert.ToString turns into
                            // an empty string, the same result as no row.
                            if (obj != null)
                            {
                                rev = Convert.ToString(obj);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Add(ex.ToString());
                        connected = false;
                        DBClose();
                    }
                }
            }
            
            return rev;
        }

        /// <summary>
        /// 查询获取int结果集
        /// </summary>
        /// <param name="strsql"></param>
        /// <returns></returns>
        public int GetFirstIntValue(string strsql)
        {
            int rev = 0;
            if (!connected)
            {
                DBOpen();
            }
            lock (objforlock)
            {
                if (connected)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(strsql, conn))
                        {
                            // No row gives 0. A scalar that cannot be converted to int also gives 0,
                            // and the catch then closes the connection.
                            object obj = command.ExecuteScalar();
                            if (obj != null)
                            {
                                rev = Convert.ToInt32(obj);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Add(ex.ToString());
                        connected = false;
                        DBClose();
                    }
                }
            }
            
            return rev;
        }

        /// <summary>
        /// 查询获取第一个结果集
        /// </summary>
        /// <param name="strsql"></param>
        /// <returns></returns>
        public byte[] GetFirstValue_bytearr(string strsql)
        {
            return GetFirstValue_bytearr(strsql, null);
        }

        private byte[] GetFirstValue_bytearr(string strsql, SQLiteParameter[] parameters)
        {
            byte[] rev = null;
            if (!connected)
            {
                DBOpen();
            }
            lock (objforlock)
            {
                if (connected)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(strsql, conn))
                        {
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters);
                            }
                            object obj = command.ExecuteScalar();
                            if (obj != null)
                            {
                                // The cast works only for a blob. Any other value, DBNull
                                // included, throws here, which gives null and closes the
                                // connection.
                                rev = (byte[])obj;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Add(ex.ToString());
                        connected = false;
                        DBClose();
                    }
                }
            }

            return rev;
        }

        /// <summary>
        /// 从数据库中获取持卡人
        /// </summary>
        /// <param name="CardNo"></param>
        /// <returns></returns>
        public string GetCardHolderName(string CardNo)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select CardHolderName from LogonCards where CardNo =");
            sql.Append("@CardNo");
            // The card number is bound as a parameter, and an unknown card gives an empty name.
            return GetFirstValue(sql.ToString(), new SQLiteParameter[] { new SQLiteParameter("@CardNo", CardNo) });
        }

        /// <summary>
        /// 新建一个上下机纪录
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="UserName"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="mins"></param>
        /// <param name="result"></param>
        /// <param name="actiontype"></param>
        /// <returns></returns>
        public int AddNewRecord(string CardNo, string UserName, string StartTime, string EndTime, int mins, int result, int actiontype = 1)
        {
            // The holder name comes from a separate query before the insert, so the two statements
            // do not run under one lock.
            string CardHolderName = GetCardHolderName(CardNo);
            // The tuple's Item1 is stored as the IP address and Item2 as the MAC.
            var tupple = Computer.GetMacByNetworkInterface();
            StringBuilder sql = new StringBuilder();
            sql.Append("insert into LogonClient ");
            sql.Append("(CardNo,CardHolderName,ComputerName,ComputerLogonName,ComputerMac,ComputerIP,LogonTime,LogoutTime,TotalTime,LogonResult,ActionType,DataStatus)");
            sql.Append(" values(");
            sql.Append("@CardNo,");
            sql.Append("@CardHolderName,");
            sql.Append("@ComputerName,");
            sql.Append("@ComputerLogonName,");
            sql.Append("@ComputerMac,");
            sql.Append("@ComputerIP,");
            sql.Append("@LogonTime,");
            sql.Append("@LogoutTime,");
            // The three integers are written straight into the SQL text, while every string goes
            // through a parameter.
            sql.Append(mins.ToString());
            sql.Append(",");
            sql.Append(result.ToString());
            sql.Append(",");
            sql.Append(actiontype.ToString());
            // DataStatus 0 marks a finished record.
            sql.Append(",0");
            sql.Append(")");
            return ExecuteCMD(sql.ToString(), new SQLiteParameter[]
            {
                new SQLiteParameter("@CardNo", CardNo),
                new SQLiteParameter("@CardHolderName", CardHolderName),
                new SQLiteParameter("@ComputerName", Computer.GetComputerName()),
                new SQLiteParameter("@ComputerLogonName", UserName),
                new SQLiteParameter("@ComputerMac", tupple.Item2),
                new SQLiteParameter("@ComputerIP", tupple.Item1),
                new SQLiteParameter("@LogonTime", StartTime),
                new SQLiteParameter("@LogoutTime", EndTime)
            });
        }

        /// <summary>
        /// 新建一个备用纪录并返回ID
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="UserName"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="mins"></param>
        /// <param name="result"></param>
        /// <param name="actiontype"></param>
        /// <returns></returns>
        public int AddRecord_Hold(string CardNo, string UserName, string StartTime, string EndTime, int mins, int result, int actiontype = 21)
        {
            var tupple = Computer.GetMacByNetworkInterface();
            StringBuilder sql = new StringBuilder();
            sql.Append("insert into LogonClient ");
            sql.Append("(CardNo,CardHolderName,ComputerName,ComputerLogonName,ComputerMac,ComputerIP,LogonTime,LogoutTime,TotalTime,LogonResult,ActionType,DataStatus)");
            sql.Append(" values(");
            sql.Append("@CardNo,");
            sql.Append("@CardHolderName,");
            sql.Append("@ComputerName,");
            sql.Append("@ComputerLogonName,");
            sql.Append("@ComputerMac,");
            sql.Append("@ComputerIP,");
            sql.Append("@LogonTime,");
            sql.Append("@LogoutTime,");
            sql.Append(mins.ToString());
            sql.Append(",");
            sql.Append(result.ToString());
            sql.Append(",");
            sql.Append(actiontype.ToString());
            // DataStatus 3 marks a hold record, the only state that UpdateRecord_Hold changes and
            // CompleteRecord_All closes.
            sql.Append(",3");
            sql.Append(")");
            // The insert and the rowid query run under one hold of the lock, so no insert from
            // another task on this connection can come between them.
            lock (objforlock)
            {
                if (ExecuteCMD(sql.ToString(), new SQLiteParameter[]
                {
                    new SQLiteParameter("@CardNo", CardNo),
                    new SQLiteParameter("@CardHolderName", GetCardHolderName(CardNo)),
                    new SQLiteParameter("@ComputerName", Computer.GetComputerName()),
                    new SQLiteParameter("@ComputerLogonName", UserName),
                    new SQLiteParameter("@ComputerMac", tupple.Item2),
                    new SQLiteParameter("@ComputerIP", tupple.Item1),
                    new SQLiteParameter("@LogonTime", StartTime),
                    new SQLiteParameter("@LogoutTime", EndTime)
                }) > 0)
                {
                    // last_insert_rowid gives the rowid of the most recent insert on this connection.
                    // This point is reached only after the insert affected a row; otherwise 0 is
                    // returned.
                    return GetFirstIntValue("select last_insert_rowid()");
                }
                else
                {
                    return 0;
                }          
            }
        }

        /// <summary>
        /// 将备用纪录更新并不完成
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="EndTime"></param>
        /// <param name="mins"></param>
        /// <returns></returns>
        public bool UpdateRecord_Hold(int ID, string EndTime, int mins)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("update LogonClient ");
            sql.Append(" set LogoutTime=@LogoutTime,");
            // mins goes into the SQL text, while EndTime is bound as a parameter.
            sql.Append($" TotalTime ={mins}");
            sql.Append($" where ID=");
            sql.Append(ID.ToString());
            // With this filter, a record that has already been completed is no longer changed. The
            // result is true only when a row was updated.
            sql.Append(" and DataStatus=3");
            return ExecuteCMD(sql.ToString(), new SQLiteParameter[] { new SQLiteParameter("@LogoutTime", EndTime) }) > 0;
        }

        /// <summary>
        /// 完成备用纪录
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="EndTime"></param>
        /// <param name="mins"></param>
        /// <param name="actiontype"></param>
        /// <returns></returns>
        public bool CompleteRecord_Hold(int ID, string EndTime, int mins, int actiontype)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("update LogonClient ");
            sql.Append(" set LogoutTime=@LogoutTime,");
            // Sets DataStatus to 0 whatever the row's current state and overwrites ActionType with
            // the final code.
            sql.Append($" TotalTime ={mins},ActionType={actiontype}, DataStatus=0 ");
            sql.Append($" where ID=");
            sql.Append(ID.ToString());
            return ExecuteCMD(sql.ToString(), new SQLiteParameter[] { new SQLiteParameter("@LogoutTime", EndTime) }) > 0;
        }

        /// <summary>
        /// 将所有备用纪录全部改为已完成  机器启动时调用
        /// </summary>
        /// <returns></returns>
        public bool CompleteRecord_All()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("update LogonClient");
            sql.Append($" set DataStatus=0");
            sql.Append($" where DataStatus=3");
            // Returns false when there was nothing to close, not only on error.
            return ExecuteCMD(sql.ToString()) > 0;
        }

        /// <summary>
        /// 编辑一个纪录的状态
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool EditRecord(int ID, int status)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("update LogonClient ");
            sql.Append(" set DataStatus=");
            sql.Append(status.ToString());
            sql.Append(" where ID=");
            sql.Append(ID.ToString());
            // Both values are integers placed into the SQL text, and the result is true only when
            // the row exists.
            return ExecuteCMD(sql.ToString()) > 0;
        }

        /// <summary>
        /// 从数据库中获取卡信息
        /// </summary>
        /// <param name="CardNo"></param>
        /// <returns></returns>
        public byte[] GetCardInfoByte(string CardNo)
        {
            string s = "select CardInfoByte from LogonCards where CardNo=@CardNo";
            // Gives null for an unknown card, a non-blob value or a database error.
            return GetFirstValue_bytearr(s, new SQLiteParameter[] { new SQLiteParameter("@CardNo", CardNo) });
        }

        /// <summary>
        /// 增加一条文档监视记录
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="UserName"></param>
        /// <param name="Actiontype"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public int AddFileMon(string CardNo, string UserName, int Actiontype, string FileName)
        {
            string FileAction = "";
            // Codes 1, 2, 4 and 8 are the WatcherChangeTypes values Created, Deleted, Changed and
            // Renamed. 256 and 257 are the drive insert and remove codes raised by FileMon. Any
            // other code stores an empty action text.
            switch (Actiontype)
            {
                case (int)System.IO.WatcherChangeTypes.Created:
                    FileAction = "创建文件";
                    break;
                case (int)System.IO.WatcherChangeTypes.Deleted:
                    FileAction = "删除文件";
                    break;
                case (int)System.IO.WatcherChangeTypes.Changed:
                    FileAction = "修改文件";
                    break;
                case (int)System.IO.WatcherChangeTypes.Renamed:
                    FileAction = "改名";
                    break;
                case 256:
                    FileAction = "插入U盘";
                    break;
                case 257:
                    FileAction = "拔出U盘";
                    break;
            }
            StringBuilder sql = new StringBuilder();
            sql.Append("insert into FileMon ");
            sql.Append("(CardNo,UserName,FileAction,FileName,Actiontime)");
            sql.Append(" values(");
            sql.Append("@CardNo,");
            sql.Append("@UserName,");
            sql.Append("@FileAction,");
            sql.Append("@FileName,");
            sql.Append("@Actiontime");
            sql.Append(")");
            // The action time is local time stored as text, in the same format as the logon
            // records.
            return ExecuteCMD(sql.ToString(), new SQLiteParameter[]
            {
                new SQLiteParameter("@CardNo", CardNo),
                new SQLiteParameter("@UserName", UserName),
                new SQLiteParameter("@FileAction", FileAction),
                new SQLiteParameter("@FileName", FileName),
                new SQLiteParameter("@Actiontime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            });
        }
    }
}
