/*
 * Serializes a card record (type, validity date, five strings and a 7×3 integer table) into a
 * length-prefixed, checksummed, XOR-masked byte block and parses it back, and stores such blocks
 * and a few DWORD settings in the local-machine registry. The output of ToBytes is what
 * WriteValue(string, byte[]) stores and GetValue(string) returns, and DecodeAllBytes takes that
 * whole block, prefix included. Writing and reading must use the same chk byte. Each CardReg
 * method opens HKLM in the view matching the OS bitness and turns any exception into false, null
 * or 0.
 */
using System;
using System.Linq;
using System.Text;

namespace MIREVIK.CardLogon.CardManage
{
    public struct CardMem
    {
        public int Len;
        public byte CardType;
        public string ConfigKey;
        public string UserName;
        public string Password;
        public string Domain;  //域

        public string Server;  //服务器
        public string ValidDate;
        /// <summary>
        /// Seven rows of three ints, written in row-major order as the last 84 bytes of the
        /// serialized block.
        /// </summary>
        public int[,] ValidTime;//[7][3],
        public CardMem(byte cardtype)
        {
            Len = 0;
            CardType = cardtype;
            ConfigKey = "";
            UserName = "";
            Password = "";
            Domain = "";
            Server = "";
            // Kept as yyyyMMdd digits so ToBytes can parse it as an unsigned number, e.g.
            // "20350101" becomes 20350101.
            ValidDate = DateTime.Now.AddYears(10).ToString("yyyyMMdd");
            ValidTime = new int[7, 3];
            int i, j;
            for (i = 0; i < 7; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    // Every one of the 21 slots starts at 5947.
                    ValidTime[i, j] = 5947;
                }
            }
        }
        /// <summary>
        /// Same defaults as the other constructor, but with CardType fixed at 2 and the four given
        /// strings.
        /// </summary>
        public CardMem(string configkey,string user,string pwd,string domain)
        {
            Len = 0;
            CardType = 2;
            ConfigKey = configkey;
            UserName = user;
            Password = pwd;
            Domain = domain;
            Server = "";
            ValidDate = DateTime.Now.AddYears(10).ToString("yyyyMMdd");
            ValidTime = new int[7, 3];
            int i, j;
            for (i = 0; i < 7; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    ValidTime[i, j] = 5947;
                }
            }

        }
        /// <summary>
        /// Layout: bytes 0-3 total length, 4 check byte, 5 card type, 6-9 date, then the UTF-16
        /// strings, then 84 bytes of ValidTime. Sets Len as a side effect.
        /// </summary>
        public byte[] ToBytes(byte chk)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ConfigKey);
            // A field that itself contains U+FFFE changes the part count, so FromBytes rejects the
            // block.
            sb.Append((char)0xfffe);
            sb.Append(UserName);
            sb.Append((char)0xfffe);
            sb.Append(Password);
            sb.Append((char)0xfffe);
            sb.Append(Domain);
            sb.Append((char)0xfffe);
            sb.Append(Server);
            sb.Append((char)0xfffe);
            // The trailing literal is the sixth part that FromBytes counts.
            sb.Append("MIREVIK");

            byte[] strbyte = Encoding.Unicode.GetBytes(sb.ToString());
            // Each char takes 2 bytes; 40 chars give 80 bytes and Len = 80 + 94 = 174 (4 length, 1
            // check, 1 type, 4 date, 84 table).
            Len = strbyte.Length + 6+84+ 4;
            byte[] retBytes = new byte[Len];
            // BitConverter writes in the machine's byte order, as do the date and table copies
            // below.
            Array.Copy(BitConverter.GetBytes(Len), retBytes, 4);
            retBytes[5] = CardType;
            uint vd;
            if (!UInt32.TryParse(ValidDate, out vd))
                vd = 0;
            Array.Copy(BitConverter.GetBytes(vd),0, retBytes, 6, 4);
            Array.Copy(strbyte, 0, retBytes, 10, strbyte.Length);
            int pos = strbyte.Length+10;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Array.Copy(BitConverter.GetBytes(ValidTime[i, j]), 0, retBytes, pos, 4);
                    pos += 4;
                }
            }
            // The check is the XOR of bytes 5 to the end, taken before masking.
            retBytes[4] = GetCheck(retBytes, 5, Len - 5);
            // Bytes 0-4 stay unmasked so the reader can find the check byte and rebuild the mask
            // check ^ chk.
            Encode(retBytes, 5, Len - 5, (byte)(retBytes[4]^chk));
            return retBytes;
        }
        /// <summary>
        /// Returns false for null input or a check mismatch; inputs shorter than 5 bytes raise an
        /// exception instead.
        /// </summary>
        public bool DecodeAllBytes(byte[] Data, byte chk)
        {
            if (Data == null) return false;
            int len = Data.Length-4;
            byte[] cData = new byte[len];
            // Drops the length prefix, so every offset in cData is 4 less than in ToBytes.
            Array.Copy(Data, 4, cData, 0, len);
            byte CheckByte = cData[0];
            // The XOR also covers index 0, turning it into chk, so the original check byte is
            // saved first and GetCheck starts at index 1.
            Encode(cData, 0, len, (byte)(CheckByte ^ chk));
            byte check = GetCheck(cData, 1, len - 1);
            if (CheckByte != check)
                return false;
            // FromBytes may still return false if the string section does not split into six
            // parts.
            return FromBytes(cData);
        }
        /// <summary>
        /// 字节解析并不包含前四个字节长度
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool FromBytes(byte[] Data)
        {
            // Expects [0] check, [1] type, [2-5] date, strings, and the final 84 bytes as the time
            // table; the string length is len - 90.
            int len = Data.Length;
            // Data shorter than 90 bytes gives a negative size and an exception.
            byte[] strbyte = new byte[len - 84-2 - 4];

            // CardType and ValidDate are overwritten before the split is checked, so a false
            // return can leave them changed.
            CardType = Data[1];
            uint vd = BitConverter.ToUInt32(Data, 2);
            ValidDate = vd.ToString();
            Array.Copy(Data, 6, strbyte, 0, strbyte.Length);
            string str = Encoding.Unicode.GetString(strbyte);
            string[] param = str.Split(new char[] { (char)0xfffe });
            // Five fields plus the trailing literal make exactly six parts.
            if (param.Length != 6) return false;
            ConfigKey = param[0];
            UserName = param[1];
            Password = param[2];
            Domain = param[3];
            Server = param[4];

            int pos = 0;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // ValidTime must already be allocated, as both constructors do; a
                    // default-initialized struct has it null.
                    ValidTime[i, j]=BitConverter.ToInt32(Data, len - 84+pos);
                    pos += 4;
                }
            }
            return true;
        }
        /// <summary>
        /// XOR of count bytes from index from; a count of 0 gives 0.
        /// </summary>
        public static byte GetCheck(byte[] src,int from,int count)
        {
            byte ret = 0;
            for (int i = from; i < from + count; i++)
                ret ^= src[i];
            return ret;
        }
        /// <summary>
        /// XORs in place, so a second call with the same byte restores the data; DecodeAllBytes
        /// relies on this.
        /// </summary>
        public static void Encode(byte[] src, int from, int count, byte CHK)
        {
            for (int i = from; i < from + count; i++)
                src[i] ^= CHK;
        }

    }

    public class CardReg
    {
        /// <summary>
        /// Paths are relative to HKEY_LOCAL_MACHINE; the card-number values live under SoftKey, the
        /// settings under WinKey.
        /// </summary>
        private static string SoftKey = @"Software\MIREVIK\WinLogon\Config";
        private static string WinKey = @"Software\MIREVIK\WinLogon\WinConfig";
        private static string FilterKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Provider Filters\{F617AF08-2856-419F-B4E5-2889C6B71EA9}";
        public static bool WriteValue(string CardNo,byte[] Data)
        {
            bool ret = false;

            // Choosing the view from OS bitness puts 32-bit and 64-bit processes on the same keys.
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                // CreateSubKey opens the key, or creates it if missing; any failure, including
                // lack of rights, returns false.
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(SoftKey);
                key.SetValue(CardNo, Data,Microsoft.Win32.RegistryValueKind.Binary);
                key.Close();
                ret = true;
            }
            catch { }
            return ret;
        }
        public static bool WriteFilter()
        {
            bool ret = false;

            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(FilterKey);
                // An empty name sets the key's default value.
                key.SetValue("",  "ZENLETECCredProvider",Microsoft.Win32.RegistryValueKind.String);
                key.Close();
                ret = true;
            }
            catch { }
            return ret;
        }
        public static bool DelValue(string CardNo)
        {
            bool ret = false;
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(SoftKey);
                // Deleting a value that does not exist throws, so this returns false.
                key.DeleteValue(CardNo);
                key.Close();
                ret = true;
            }
            catch { }
            return ret;
        }
        public static byte[] GetValue(string CardNo)
        {
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {

                // Reading goes through CreateSubKey too, so it can create an empty key.
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(SoftKey);
                object data = key.GetValue(CardNo);
                key.Close();
                if (data == null) return null;
                // A value that is not binary fails the cast and yields null.
                return (byte[])data;
            }
            catch 
            {
                return null;
            }
        }


        /// <summary>
        /// Writes three DWORDs together; Edition can also be written alone with WriteEdition.
        /// </summary>
        public static bool WriteValue(int Edittion,int OutofTime,int CardLeave)
        {
            bool ret = false;

            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(WinKey);
                key.SetValue("Edition", Edittion, Microsoft.Win32.RegistryValueKind.DWord);
                key.SetValue("OutofTime", OutofTime, Microsoft.Win32.RegistryValueKind.DWord);
                key.SetValue("CardLeave", CardLeave, Microsoft.Win32.RegistryValueKind.DWord);
                key.Close();
                ret = true;
            }
            catch { }
            return ret;
        }
        public static void WriteUMonValue(int UMon)
        {

            // Returns nothing, so a failed write is silent.
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(WinKey);
                key.SetValue("UMon", UMon, Microsoft.Win32.RegistryValueKind.DWord);
                key.Close();
            }
            catch { }
        }
        public static int GetUMonValue()
        {
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(WinKey);
                object data = key.GetValue("UMon");
                key.Close();
                // Missing or unreadable UMon reads as 0, indistinguishable from a stored 0.
                return data == null ? 0 : Convert.ToInt32(data);
            }
            catch
            {
                return 0;
            }
        }
        public static bool WriteEdition(int Edittion)
        {
            bool ret = false;

            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {
                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(WinKey);
                key.SetValue("Edition", Edittion, Microsoft.Win32.RegistryValueKind.DWord);
                key.Close();
                ret = true;
            }
            catch { }
            return ret;

        }
        /// <summary>
        /// Both out values are always assigned; a failure after OutofTime was read still resets
        /// both to 0.
        /// </summary>
        public static void GetValue(out int OutofTime,out int CardLeave)
        {
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
            try
            {

                Microsoft.Win32.RegistryKey key = baseKey.CreateSubKey(WinKey);
                // A missing value gives 0 rather than an error.
                object data=key.GetValue("OutofTime");
                if(data==null)
                    OutofTime= 0;
                else
                    OutofTime=Convert.ToInt32( data);
                data = key.GetValue("CardLeave");
                key.Close();
                if (data == null)
                    CardLeave= 0;
                else
                    CardLeave = Convert.ToInt32(data);
            }
            catch       {
                OutofTime = 0;
                CardLeave = 0;
            }
        }
    }


}
