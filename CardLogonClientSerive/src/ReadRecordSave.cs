/*
 * Opens the database, closes leftover hold records and, if the registry flag is nonzero, starts
 * USB file monitoring. It then polls the registry every 4 seconds for a sign-in written there.
 * Each sign-in becomes a sign-in row plus a hold row, the registry values are cleared, and a Watch
 * starts for the card. File events are recorded against the most recently seen card and holder.
 */
using System;
using System.Threading.Tasks;

namespace CardLogonClientSerive
{
    class ReadRecordSave
    {

        Task t;

        private DataConn conn;

        private string CurrentCardNo = "";

        private string CurrentUserName = "";

        private FileMon filemon;
        public ReadRecordSave()
        {
            conn = new DataConn();
            conn.DBOpen();
            conn.TryUpdate();
            // No Watch exists yet at this point, so every hold row still at DataStatus 3 is left
            // from an earlier run.
            conn.CompleteRecord_All();

            filemon = new FileMon(CardReg.GetUMonValue()!=0);
            filemon.FileChange += filemon_FileChange;


            t = new Task(() => {
                while (Working)
                {
                    System.Threading.Thread.Sleep(4000);
                    string CardTime = CardReg.GetRecordDateTime().Trim();
                    Log.Add("RegTime:" + CardTime);
                    if (!string.IsNullOrWhiteSpace(CardTime))
                    {
                        string Cardno = CardReg.GetValue("CardNo").Trim();
                        string UserName = CardReg.GetValue("UserName").Trim();
                        string LogonResult = CardReg.GetValue("Result").Trim();
                        CurrentCardNo = Cardno;
                        CurrentUserName = conn.GetCardHolderName(Cardno);
                        int Result=-1;
                        // A result value that is not an integer is stored as -1.
                        if(!int.TryParse(LogonResult,out Result))
                        {
                            Result = -1;
                        }
                        // If this insert affects no row, the registry values are kept, so the same
                        // sign-in is tried again on the next poll.
                        if (conn.AddNewRecord(CardNo: Cardno, 
                                        UserName: UserName, 
                                        StartTime: CardTime, 
                                        EndTime: "", 
                                        mins: 0, 
                                        result: Result,
                                        actiontype: (int)ActionType.SignIn) > 0)
                        {
                            //添加一条记录帮助跟踪时间
                            int recid=conn.AddRecord_Hold(CardNo: Cardno, 
                                        UserName: UserName, 
                                        StartTime: CardTime, 
                                        EndTime: DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 
                                        mins: 0, 
                                        result: 0, 
                                        actiontype: (int)ActionType.DefaultHolder);
                            // Clearing only after recording stops one sign-in from being written
                            // twice.
                            CardReg.ClearValues();
                            //开始监控
                            if (Cardno != "")
                            {
                                // The Watch is not kept here; its own task keeps it running. recid
                                // is 0 if the hold row could not be added.
                                new Watch(Cardno,CardTime,conn,recid);
                            }                            
                        }
                    }
                }
            });
            // A Task can be started only once, so calling Start again throws.
            Start();
        }

        public void Start()
        {
            t.Start();
        }

        public void Stop()
        {
            // Only clears the flag. The loop ends after its current pass, while running Watch
            // tasks and the file monitor keep going.
            Working = false;
        }

        public void SaveandExit()
        {
            Stop();
        }

        private void filemon_FileChange(int mode, string filename)
        {
            conn.AddFileMon(CardNo: CurrentCardNo,UserName: CurrentUserName, Actiontype: mode, FileName: filename);
        }

        public bool Working = true;
    }
}
