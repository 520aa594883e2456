/*
 * Runs one check of the signed-in card against its limits each time a Watch is built. The
 * constructor starts a task that returns at once when no card number is set or the console session
 * is not unlocked, and otherwise reads Edition, OutofTime and CardLeave. A nonzero OutofTime loads
 * the time windows, either from the card or from bytes stored under the card number, and acts when
 * the clock is outside all of today's windows. A nonzero CardLeave re-reads the card and acts after
 * three mismatches.
 * CurrentCardNo is static, so every instance shares the last card number set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CardLogonClientSerive
{
    class Watch
    {
        /// <summary>
        /// CardMemery receives the time table when it is read from the card itself (Edition 0 or
        /// 2); M1CardMemery receives it when it is decoded from stored bytes (any other Edition).
        /// </summary>
        CardMem CardMemery = new CardMem(1);
        M1Card.CardMem M1CardMemery = new M1Card.CardMem(2);

        DataConn Conn;
        /// <summary>
        /// Static, so the constructor without a card number reuses whatever number an earlier Watch
        /// stored.
        /// </summary>
        public static string CurrentCardNo = "";
        int Edition;
        int OutofTime = 0;
        int CardLeave = 0;
        /// <summary>
        /// Seven days by three windows, with row 0 for Monday and row 6 for Sunday; each entry
        /// packs a start and an end time in the form TimeInPeriod reads.
        /// </summary>
        int[,] ValidTime = new int[7, 3];
        Task t;
        public Watch(string CardNo, DataConn conn)
        {
            CurrentCardNo = CardNo;
            this.Conn = conn;
            // The task is started but not awaited, so the constructor returns before any card or
            // time check runs.
            t = new Task(StartWatch);
            t.Start();
        }
        public Watch(DataConn conn)
        {
            Conn = conn;
            t = new Task(StartWatch);
            t.Start();
        }
        private void UpdateMParam()
        {
            CardReg.GetValue(out Edition,out OutofTime,out CardLeave);
            lg.Add(string.Format("Edition={0},M1={1},M2={2}", Edition, OutofTime, CardLeave));
        }
        private void StartWatch()
        {
            lg.Add("Start Watch");
            // An empty card number or a locked console session ends the check, with nothing
            // recorded and no action taken.
            if (CurrentCardNo == "") return;
            if (Winstatus.GetWinStatusUnLocked() == false) return;
            // Must come before both checks: Edition, OutofTime and CardLeave are set only here, and
            // Edition decides which reader calls are used below.
            UpdateMParam();
            if (OutofTime != 0)
            {
                lg.Add(string.Format("M1!=0,M1={0}", OutofTime));
                bool get = GetCardTimePeriod();
                lg.Add(string.Format("GetCardTimePeriod={0}", get));
                // The window read must succeed first, so a failed read never leads to a lock.
                if (get && CheckTimeOut())
                {
                    lg.Add("LockByTime");
                    LockByTime();
                }
            }
            if (CardLeave != 0)
            {
                int FailCount = 0;
                // At most three reads happen: a match breaks at once, and the third mismatch acts
                // and breaks.
                while (FailCount <= 3)
                {
                    string NowCard = GetThisCard();
                    if (CurrentCardNo.Equals(NowCard))
                    {
                        break;
                    }
                    FailCount++;
                    lg.Add(string.Format("CurrentCardNo={0}, NowCard={1},FailCount={2}", CurrentCardNo, NowCard, FailCount));
                    if (FailCount >= 3)
                    {
                        lg.Add("LockByCard");
                        LockByCard();
                        FailCount = 0;
                        break;
                    }
                }
            }
            lg.Add("Exit StartWatch");
        }

        private bool GetCardTimePeriod()
        {
            bool resp = false;
            // Editions 0 and 2 read the table from the card; every other Edition decodes it from
            // bytes stored for the card number.
            if (Edition == 0 || Edition == 2)
            {
                resp = GetCardMemFromCard();
                if (resp)
                {
                    for (int i = 0; i < 7; ++i)
                    {
                        for (int j = 0; j < 3; ++j)
                        {
                            ValidTime[i, j] = CardMemery.ValidTime[i, j];
                            lg.Add(string.Format("ValidTime[{0}, {1}] = {2}", i, j, ValidTime[i, j]));
                        }
                    }
                }
            }
            else
            {
                resp = GetCardMemFromReg();
                if (resp)
                {
                    for (int i = 0; i < 7; ++i)
                    {
                        for (int j = 0; j < 3; ++j)
                        {
                            ValidTime[i, j] = M1CardMemery.ValidTime[i, j];
                        }
                    }
                }
            }
            return resp;
        }

        private string GetThisCard()
        {
            string resp = "";
            // Edition 0 and Edition 2 each have their own reader request; any other value uses the
            // M1 request.
            if (Edition == 0)
            {
                Card.RequestCardAlone(out resp);
            }
            else if (Edition == 2)
            {
                resp = Card.ReadUSBSerial();
            }
            else
            {
                Card.RequestM1Card(out resp);
            }
            return resp;
        }

        private bool GetCardMemFromCard()
        {
            if (Edition == 0)
            {
                return Card.ReadFileAlone(ref CardMemery);
            }
            else
            {
                return Card.ReadUSBFileAlone(ref CardMemery);
            }
        }

        /// <summary>
        /// The check byte is the XOR of the four bytes of the card number read as a decimal UInt32.
        /// For "258" (0x102), the bytes 02 01 00 00 give 3. A number that is not numeric or does
        /// not fit in a UInt32 gives 0.
        /// </summary>
        private byte GetCardUIDCheck()
        {
            byte resp = 0;
            UInt32 UID;
            if(UInt32.TryParse(CurrentCardNo,out UID))
            {
                byte[] bs = BitConverter.GetBytes(UID);
                foreach(byte b in bs)
                {
                    resp ^= b;
                }
            }
            return resp;
        }
        /// <summary>
        /// Returns false when no bytes are stored for the card; otherwise it returns the result of
        /// decoding them with the card's check byte.
        /// </summary>
        private bool GetCardMemFromReg()
        {
            M1CardMemery.CardType = 2;
            lg.Add("读时间");
            byte[] bs = CardReg.GetbytesValue(CurrentCardNo);
            if(bs == null)
            {
                lg.Add("字节null");
                return false;
            }
            lg.Add(string.Format("字节长度={0}", bs.Length));
            return M1CardMemery.DecodeAllBytes(bs, GetCardUIDCheck());
        }

        private void LockByTime()
        {
            lg.Add(string.Format("Lock By Time={0}", OutofTime));
            // The event is recorded before acting. OutofTime values 1–4 give codes 12–15, which
            // stay apart from the 16–19 that LockByCard stores for CardLeave values 1–4.
            Conn.AddNewRecord(CurrentCardNo, Computer.GetUserName(), System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 0, OutofTime + 11);
            LockWin(OutofTime);
        }

        private void LockByCard()
        {
            lg.Add(string.Format("Lock By Card={0}", CardLeave));
            Conn.AddNewRecord(CurrentCardNo, Computer.GetUserName(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 0, CardLeave + 15);
            LockWin(CardLeave);
        }

        private void LockWin(int M)
        {
            lg.Add(string.Format("Lock Win={0}", M));
            // 0 and unknown values do nothing, 1 locks the workstation, 2 calls Logout, 3 calls
            // ShutDown, and 4 calls ShutDownByWindow.
            switch (M)
            {
                case 0:
                    return;
                case 1:
                    RunExe.LockWindows();
                    return;
                case 2:
                    RunExe.Logout();
                    return;
                case 3:
                    RunExe.ShutDown();
                    return;
                case 4:
                    RunExe.ShutDownByWindow();
                    return;
                default:
                    return;
            }
        }

        private bool CheckTimeOut()
        {
            // DayOfWeek counts Sunday as 0. Moving it to 7 and subtracting one gives Monday 0
            // through Sunday 6, so Sunday uses row 6.
            int weekday = (int)DateTime.Now.DayOfWeek;
            if (weekday == 0)
            {
                weekday = 7;
            }
            weekday = weekday - 1;
            for (int i = 0; i < 7; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    lg.Add(string.Format("i={0},j={1},Value={2}", i, j, ValidTime[i, j]));
                }
            }
            // True only when the current minute is outside all three of today's windows.
            return !TimeInPeriod(ValidTime[weekday, 0]) && !TimeInPeriod(ValidTime[weekday, 1]) && !TimeInPeriod(ValidTime[weekday, 2]);
        }

        private bool TimeInPeriod(int p)
        {
            byte[] bts = BitConverter.GetBytes(p);
            // On a little-endian machine bts[3] is the highest byte: the upper two bytes give the
            // start as hours and minutes, and the lower two give the end. 0x08001130 gives bytes
            // 30 11 00 08, a start of 480 (08:00) and an end of 1068 (17:48).
            int time1 = bts[3] * 60 + bts[2];
            int time2 = bts[1] * 60 + bts[0];
            int time = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            lg.Add(string.Format("time={0},time1={1},time2={2}", time, time1, time2));
            // Both ends are inclusive at minute resolution. A window whose start is after its end
            // never matches, and a zero value matches only 00:00.
            if ((time >= time1) && (time <= time2))
            {
                return true;
            }
            return false;
        }
    }
}
