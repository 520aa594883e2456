/*
 * Watches one card session on its own task. It first loads the card's allowed time windows. Then,
 * while the workstation stays unlocked, it keeps refreshing the hold record's end time and
 * minutes, rereads the policy values, checks that the same card is still present, and checks that
 * the current time falls in one of today's windows. Two card mismatches in a row, or a time
 * outside every window, end the session. The hold record is then completed with an action code
 * offset by the policy value, and RunExe locks, logs off or shuts down.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace CardLogonClientSerive
{
    class Watch
    {
        string CurrentCardNo = "";
        /// <summary>
        /// Edition picks where the card's data comes from: 0 means the inserted card itself, and
        /// any other value means the bytes stored in the database. OutofTime and CardLeave are the
        /// action codes for leaving the allowed hours and for losing the card.
        /// </summary>
        private int Edition=0;
        private int OutofTime = 0;
        private int CardLeave = 0;
        private DataConn conn;
        /// <summary>
        /// Static, so every Watch shares RecordID and LogonTime, and constructing a new Watch
        /// replaces the values a running one uses.
        /// </summary>
        public static int RecordID = 0;
        public static string LogonTime = "";

        private Task t;

        CardMem CardMemery = new CardMem(CardType.I4442);

        M1Card.CardMem M1CardMemery = new M1Card.CardMem(CardType.M1);

        /// <summary>
        /// Rows 0 to 6 are Monday to Sunday, and each row holds up to three packed time windows
        /// that TimeInPeriod decodes.
        /// </summary>
        int[,] ValidTime = new int[7, 3];

        public Watch(string CardNo, string logontime, DataConn Conn, int Recordid)
        {
            CurrentCardNo = CardNo;
            conn = Conn;
            LogonTime = logontime;
            RecordID = Recordid;
            t = new Task(StartWatch);
            t.Start();
        }

        /// <summary>
        /// 更新策略参数
        /// </summary>
        private void UpdateMParam()
        {
            CardReg.GetValue(out Edition, out OutofTime, out CardLeave);
            Log.Add($"Edition={Edition},M1={OutofTime},M2={CardLeave}");
        }

        /// <summary>
        /// 启动监控
        /// </summary>
        private void StartWatch()
        {
            string thisCard;
            int FailCount = 0;
            // Edition has to be loaded before GetCardTimePeriod, because it decides which source
            // is read.
            UpdateMParam();
            //读取插入的卡数据
            bool ret = GetCardTimePeriod();
            // Without time windows the session is ended as if the card had been lost, using
            // CardLeave.
            if (!ret)
            {
                Log.Add("获取时间失败");
                LockByCard();
                return;
            }

            System.Threading.Thread.Sleep(5000);
            // The loop also ends when the workstation is no longer unlocked; that path leaves the
            // hold record at DataStatus 3.
            while (Winstatus.GetWinStatusUnLocked())
            {
                //更新数据记录
                conn.UpdateRecord_Hold(RecordID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), GetTimemins());

                //获取策略参数
                UpdateMParam();

                //验证是否是本卡
                thisCard = GetThisCard();
                // A mismatch skips the 3-second pause, so the second check follows right away. For
                // example, if the card is removed, the first pass sets FailCount to 1, and the
                // next pass reads again, reaches 2 and locks. One good read resets the count.
                if (!CurrentCardNo.Equals(thisCard))
                {
                    FailCount++;
                    Log.Add($"CurrentCardNo={CurrentCardNo}, NowCard={thisCard},FailCount={FailCount}");
                    if (FailCount>=2)
                    {
                        Log.Add("LockByCard");
                        LockByCard();
                        FailCount = 0;
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                System.Threading.Thread.Sleep(3000);
                FailCount = 0;

                //验证时间
                if (CheckTimeOut())
                {
                    Log.Add("LockByTime");
                    LockByTime();
                    break;
                }
            }
            Log.Add("Exit StartWatch");
        }

        private bool GetCardTimePeriod()
        {
            bool ret = false;
            if (Edition == 0)
            {
                ret = GetCardMemFromCard();
                if (ret)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            ValidTime[i, j] = CardMemery.ValidTime[i, j];
                        }
                    }                 
                }
            }
            else
            {
                ret = GetCardMemFromReg();
                if (ret)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            ValidTime[i, j] = M1CardMemery.ValidTime[i, j];
                        }
                    }
                }
            }
            return ret;
        }

        private string GetThisCard()
        {
            string CardNo = "";
            if (Edition == 0)
            {
                Card.RequestCardAlone(out CardNo);
            }
            else
            {
                Card.RequestM1Card(out CardNo);
            }
            return CardNo;
        }

        /// <summary>
        /// 从卡中读取信息
        /// </summary>
        /// <returns></returns>
        private bool GetCardMemFromCard()
        {
            return Card.ReadFileAlone(ref CardMemery);            
        }

        private byte GetCardUIDCheck()
        {
            // This is the XOR of the eight bytes of the card number parsed as an unsigned decimal.
            // For example, "258" gives bytes 0x02 and 0x01 plus zeros, so the result is 3. A
            // number that does not parse gives 0.
            byte tmp = 0;
            UInt64 CardNoU64;
            if (UInt64.TryParse(CurrentCardNo, out CardNoU64))
            {
                byte[] arr = System.BitConverter.GetBytes(CardNoU64);
                foreach (byte ii in arr)
                {
                    tmp = (byte)(tmp ^ ii);
                }
            }
            return tmp;
        }

        /// <summary>
        /// 从注册表中读取时间段
        /// </summary>
        /// <returns></returns>
        private bool GetCardMemFromReg()
        {
            M1CardMemery.CardType = CardType.M1;

            Log.Add("读时间");

            byte[] cardinfo = conn.GetCardInfoByte(CurrentCardNo);

            // Null covers both a card with no row and a database error, and either one makes
            // StartWatch end the session as a card loss.
            if (cardinfo == null)
            {
                Log.Add("字节null");
                return false;
            }

            Log.Add($"字节长度={cardinfo.Length}");

            return M1CardMemery.DecodeAllBytes(cardinfo,GetCardUIDCheck());
        }

        /// <summary>
        /// 被时间锁定
        /// </summary>
        private void LockByTime()
        {
            Log.Add($"Lock By Time={OutofTime}");
            // The stored action type is the base code plus OutofTime, so the record shows which
            // action was taken.
            conn.CompleteRecord_Hold(RecordID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),GetTimemins(),(int)(ActionType.ExpireSignOut+OutofTime));
            LockWin(OutofTime);
        }

        /// <summary>
        /// 被卡拔出
        /// </summary>
        private void LockByCard()
        {
            Log.Add($"Lock By Card={CardLeave}");
            conn.CompleteRecord_Hold(RecordID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),GetTimemins(),(int)(ActionType.CardLose+CardLeave));
            LockWin(CardLeave);
        }

        private void LockWin(int M)
        {
            Log.Add($"Lock Win={M}");
            // Values other than 1 to 4, including 0, run no action, although the record has
            // already been completed.
            switch (M)
            {
                case 1:
                    RunExe.LockWindows();
                    break;
                case 2:
                    RunExe.Logout();
                    break;
                case 3:
                    RunExe.ShutDown();
                    break;
                case 4:
                    RunExe.ShutDownByWindow();
                    break;
            }
        }

        /// <summary>
        /// 系统中强制退出
        /// </summary>
        public void LockBySystem()
        {
            // Only completes the record, with TimerOut, and runs no lock action.
            conn.CompleteRecord_Hold(RecordID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), GetTimemins(), (int)ActionType.TimerOut);
        }

        private bool CheckTimeOut()
        {
            int i = (int)DateTime.Now.DayOfWeek;
            // Maps DayOfWeek, where Sunday is 0, to a row index: Monday 1 becomes 0, and Sunday 0
            // becomes 7 and then 6.
            if (i == 0)
                i = 7;
            i--;

            // i 为周几
            for (int k = 0; k < 7; k++)
            {
                for (int l = 0; l < 3; l++)
                {
                    Log.Add($"i={k},j={l},Value={ValidTime[k, l]}");
                }
            }

            // Time is up only when none of today's three windows contains the current minute.
            return !TimeInPeriod(ValidTime[i, 0]) && !TimeInPeriod(ValidTime[i, 1]) && !TimeInPeriod(ValidTime[i, 2]);
        }

        /// <summary>
        /// 验证该时段代码是否能上机
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool TimeInPeriod(int p)
        {
            bool ret = false;
            byte[] ArrP = BitConverter.GetBytes(p);
            // On a little-endian machine, the top two bytes of p are the start hour and minute,
            // and the low two bytes are the end hour and minute; both ends are inclusive. For
            // example, 0x08001130 gives 480 to 1068, so 10:00 (600) is inside. A window whose
            // start comes after its end never matches.
            int time1 = ArrP[3] * 60 + ArrP[2];
            int time2 = ArrP[1] * 60 + ArrP[0];
            int time = DateTime.Now.Hour*60+DateTime.Now.Minute;
            Log.Add($"time={time},time1={time1},time2={time2}");
            if (time >= time1 && time <= time2)
            {
                ret = true;
            }
            return ret;
        }     

        /// <summary>
        /// 计算上机总时长
        /// </summary>
        /// <returns></returns>
        private int GetTimemins()
        {
            DateTime dt = DateTime.Now;
            string format = "yyyy-MM-dd HH:mm:ss";
            // Minutes are truncated: a logon at 08:00:30 checked at 08:45:10 gives 44. A LogonTime
            // not in this exact format gives 0.
            if (DateTime.TryParseExact(LogonTime, format, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dt))
            {
                int TotalMins = (int)(DateTime.Now - dt).TotalMinutes;
                Log.Add("TotalMinutes=" + TotalMins.ToString());
                return TotalMins;
            }
            else
            {
                Log.Add("Error LogonTime=" + LogonTime + ", start=" + dt.ToString());
                return 0;
            }
        }
    }
}
