/*
 * Runs SQL against a SQLite file in the application's Data folder, with each DataConn instance
 * holding one connection that it opens on first need. ExecuteCMD and GetFirstValue open the
 * connection if needed and run their command under a lock shared by all instances. A failing
 * command logs the error, marks the instance disconnected and closes the connection, so the next
 * call reopens it. AddNewRecord looks up the card holder's name with GetFirstValue, then inserts a
 * logon row through ExecuteCMD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace CardLogonClientSerive
{
    class DataConn
    {
        private SQLiteConnection conn;
        /// <summary>
        /// Static, so commands from every instance run one at a time even though each instance has
        /// its own connection.
        /// </summary>
        static private object objforlock = new object();

        private string DBFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Data\CardLogonData.db");

        /// <summary>
        /// Tells whether conn is usable; DBClose and any failing command clear it.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Returns true at once when already connected. Otherwise it opens a new connection and
        /// reports success, logging and returning false if opening throws.
        /// </summary>
        public bool DBOpen()
        {
            lock (objforlock)
            {
                if (connected) return true;
                string ConnectionString = String.Format("Data Source={0};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10", DBFileName);

                try
                {
                    conn = new SQLiteConnection(ConnectionString);
                    conn.Open();
                    connected = true;
                }
                catch (Exception e)
                {
                    lg.Add(e.ToString());
                    connected = false;
                }
                return connected;
            }
        }
        /// <summary>
        /// Runs without the lock and swallows any error from closing.
        /// </summary>
        public void DBClose()
        {
            try
            {
                connected = false;
                if (conn != null)
                {
                    conn.Close();
                }
            }
            catch
            {
            }
        }

        public int ExecuteCMD(string strcmd)
        {
            return ExecuteCMD(strcmd, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Returns the number of affected rows, or 0 when no connection could be opened or the
        /// command failed.
        /// </summary>
        private int ExecuteCMD(string strcmd, SQLiteParameter[] parameters)
        {
            // 调用用无数据返回的SQL
            int result = 0;
            // Checked before taking the lock, because DBOpen takes the lock itself.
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
                        lg.Add("SQL:" + strcmd);
                        using (SQLiteCommand cmd = new SQLiteCommand(strcmd, conn))
                        {
                            cmd.Parameters.AddRange(parameters);
                            result = cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        lg.Add(ex.ToString());
                        // Dropping the connection after an error makes the next call open a fresh
                        // one.
                        connected = false;
                        DBClose();
                    }
                }
            }
            
            return result;
        }
        public string GetFirstValue(string strsql)
        {
            return GetFirstValue(strsql, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Returns the first column of the first row as text, or "" when there is no row, no
        /// connection or an error.
        /// </summary>
        private string GetFirstValue(string strsql, SQLiteParameter[] parameters)
        {
            string result = "";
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
                        using (SQLiteCommand cmd = new SQLiteCommand(strsql, conn))
                        {
                            cmd.Parameters.AddRange(parameters);
                            object o = cmd.ExecuteScalar();
                            if (o != null)
                            {
                                result = Convert.ToString(o);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        lg.Add(ex.ToString());
                        connected = false;
                        DBClose();
                    }
                    
                }
            }
            
            return result;
        }
        

        public string GetCardHolderName(string CardNo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select CardHolderName from LogonCards where CardNo = @CardNo");
            return GetFirstValue(sb.ToString(), new SQLiteParameter[] { new SQLiteParameter("@CardNo", CardNo) });
        }

        /// <summary>
        /// Returns 1 when the row is inserted and 0 otherwise. result and actiontype are written
        /// into the SQL as integers, while the other values go in as parameters. Item1 of the
        /// address pair is stored as the IP and Item2 as the MAC. An unknown card number stores an
        /// empty holder name.
        /// </summary>
        public int AddNewRecord(string CardNo, string UserName,string Dt, int result,int actiontype=1)
        {
            string CardHolderName=GetCardHolderName(CardNo);
            Tuple<string, string> ipmac = Computer.GetMacByNetworkInterface();


            StringBuilder sb = new StringBuilder();
            sb.Append("insert into LogonClient ");
            sb.Append("(CardNo,CardHolderName,ComputerName,ComputerLogonName,ComputerMac,ComputerIP,LogonTime,LogonResult,ActionType)");
            sb.Append(" values(");
            sb.Append("@CardNo,");
            sb.Append("@CardHolderName,"); // 卡的名称

            sb.Append("@ComputerName,");

            sb.Append("@ComputerLogonName,");

            sb.Append("@ComputerMac,");

            sb.Append("@ComputerIP,");

            sb.Append("@LogonTime,");
            sb.Append(result.ToString());

            sb.Append(",");
            sb.Append(actiontype.ToString());
            sb.Append(")");

            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@CardNo", CardNo),
                new SQLiteParameter("@CardHolderName", CardHolderName),
                new SQLiteParameter("@ComputerName", Computer.GetComputerName()),
                new SQLiteParameter("@ComputerLogonName", UserName),
                new SQLiteParameter("@ComputerMac", ipmac.Item2),
                new SQLiteParameter("@ComputerIP", ipmac.Item1),
                new SQLiteParameter("@LogonTime", Dt)
            };

            return ExecuteCMD(sb.ToString(), parameters);
        }


    }
}
