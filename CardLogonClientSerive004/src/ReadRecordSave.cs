/*
 * Runs a background loop that every four seconds checks the registry record left by a card event.
 * When a record is present, it stores the record through DataConn, clears the values and
 * constructs a Watch for the card.
 */
using System;
using System.Threading.Tasks;


namespace CardLogonClientSerive
{
    class ReadRecordSave
    {
        private Task t;
        public bool Working = true;
        DataConn conn;
        public ReadRecordSave()
        {
            conn = new DataConn();
            conn.DBOpen();
            // The loop checks Working only after each pass, so clearing the flag stops the task
            // after at most one more sleep and pass.
            t = new Task(() =>
            {
                while (Working)
                {
                    System.Threading.Thread.Sleep(4000);

                    string rt = CardReg.GetRecordDateTime();
                    lg.Add("RegTime:" + rt);
                        if (String.IsNullOrWhiteSpace(rt))
                        {
                            new Watch(conn);
                        }
                        else
                        {
                            string CardNo = CardReg.GetValue("CardNo").Trim();
                            string UserName = CardReg.GetValue("UserName").Trim();
                            string result = CardReg.GetValue("Result").Trim();


                            int res = -1;
                            if (!int.TryParse(result, out res))
                            {
                                // TryParse sets res to 0 on failure, so -1 is restored to mark a
                                // missing or non-numeric result.
                                res = -1;
                            }

                            // Values are cleared only after a successful insert; otherwise the
                            // same record is retried on the next pass.
                            if (conn.AddNewRecord(CardNo, UserName, rt,res) > 0)
                            {
                                CardReg.ClearValues();
                                if (CardNo != "")
                                {
                                    new Watch(CardNo,conn);
                                }
                            }
                        }
  
                }
            }
                );
            // The constructor already starts the task, and a Task can be started only once, so a
            // later call to Start throws.
            Start();
           
        }
        public void Start()
        {
            t.Start();
        }
        
    }
}
