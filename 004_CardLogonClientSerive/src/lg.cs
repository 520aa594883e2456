namespace CardLogonClientSerive
{
    public static class lg
    {
       static readonly object obj = new object();
       public static bool NeedAddLog = false;
       public static void Add(string strLog)
       {
           if (!NeedAddLog) return;
       }
       public static void Add(byte[] Data)
       {
           if (!NeedAddLog) return;
       }

    }
}
