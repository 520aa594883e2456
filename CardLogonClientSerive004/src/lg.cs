/*
 * Appends timestamped lines to log.txt beside the program, but only while NeedAddLog is true,
 * which it is not by default; the lock keeps concurrent writers from interleaving.
 */
namespace CardLogonClientSerive
{
    public static class lg
    {
       static readonly object obj = new object();
       public static bool NeedAddLog = false;
       public static void Add(string strLog)
       {
           if (!NeedAddLog) return;
           lock (obj)
           {
               System.IO.File.AppendAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "log.txt"), System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + strLog + System.Environment.NewLine);
           }
       }
       public static void Add(byte[] Data)
       {
           if (!NeedAddLog) return;
           // Bytes are logged as continuous hex, for example 0A1B.
           Add(Data == null ? "null" : System.BitConverter.ToString(Data).Replace("-", ""));
       }

    }
}
