/*
 * Holds the logon fields stored on a card and converts them to and from a checksummed, XOR-masked
 * byte block. ToBytes writes a 4-byte length, a check byte, the type and the validity number.
 * After these come the text fields as UTF-16 joined by U+FFFE, then 21 Int32 time values.
 * DecodeAllBytes strips the length, unmasks the data, verifies the check byte and passes the rest
 * to FromBytes, so both sides must be given the same chk argument.
 */
using System;
using System.Linq;
using System.Text;

namespace CardLogonClientSerive.M1Card
{
    /// <summary>
    /// 卡中的内容
    /// </summary>
    public struct CardMem
    {
        public Int32 Len;
        public byte CardType;
        public string ConfigKey;
        public string UserName;
        public string Password;
        public string Domain;
        public string Server;
        public string ValidDate;
        /// <summary>
        /// Seven rows of three Int32 values, 84 bytes when serialized. FromBytes writes into this
        /// array, so it must already be allocated, as both constructors do.
        /// </summary>
        public Int32[,] ValidTime;
        public CardMem(byte cardtype)
        {
            this.Len = 0;
            this.CardType = cardtype;
            this.ConfigKey = "";
            this.UserName = "";
            this.Password = "";
            this.Domain = "";
            this.Server = "";
            // Default validity is ten years ahead as a yyyyMMdd string, which ToBytes stores as a
            // number.
            this.ValidDate = DateTime.Now.AddYears(10).ToString("yyyyMMdd");
            ValidTime = new Int32[7, 3];
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ValidTime[i, j] = 0;
                }
            }
        }
        public CardMem(string configkey, string user, string pwd, string domain)
        {
            this.Len = 0;
            this.CardType = 2;
            this.ConfigKey = configkey;
            this.UserName = user;
            this.Password = pwd;
            this.Domain = domain;
            this.Server = "";
            this.ValidDate = DateTime.Now.AddYears(10).ToString("yyyyMMdd");
            ValidTime = new Int32[7, 3];
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ValidTime[i, j] = 0;
                }
            }
        }
        public byte[] ToBytes(byte chk)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ConfigKey);
            sb.Append('\xfffe');
            sb.Append(UserName);
            sb.Append('\xfffe');
            sb.Append(Password);
            sb.Append('\xfffe');
            sb.Append(Domain);
            sb.Append('\xfffe');
            sb.Append(Server);
            sb.Append('\xfffe');
            sb.Append("MIREVIK");
            byte[] data = Encoding.Unicode.GetBytes(sb.ToString());
            // The header takes 10 bytes and the times 84. For 20 bytes of text, Len is 114: the
            // text fills offsets 10 to 29 and the times fill 30 to 113.
            Len = data.Length + 6 + 84 + 4;
            // 0-3==Len
            // 4==CHK
            // 5==->type
            // 6-9 datetime
            // 10-..->username 
            byte[] dataArr = new byte[Len];
            Array.Copy(BitConverter.GetBytes(Len), dataArr, 4);
            dataArr[5] = CardType;
            UInt32 ui;
            // A non-numeric ValidDate is stored as 0, which FromBytes reads back as "0".
            if (!UInt32.TryParse(ValidDate, out ui))
            {
                ui = 0;
            }
            Array.Copy(BitConverter.GetBytes(ui), 0, dataArr, 6, 4);
            Array.Copy(data, 0, dataArr, 10, data.Length);
            Int32 pos = data.Length + 10;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Array.Copy(BitConverter.GetBytes(ValidTime[i, j]), 0, dataArr, pos, 4);
                    pos += 4;
                }
            }
           
           
            // The check byte is the XOR of the plaintext from offset 5 to the end, computed before
            // masking. Masking covers the same range with key check^chk, while the length and
            // check byte stay in clear so the reader can rebuild the key.
            dataArr[4] = GetCheck(dataArr, 5, Len-5);
            Encode(dataArr, 5, Len-5, (byte)(dataArr[4] ^ chk));
            return dataArr;
        }
        public bool DecodeAllBytes(byte[] Data, byte chk)
        {
            lg.Add(Data);
            if (Data == null)
            {
                return false;
            }
            // Dropping the length prefix makes tp[0] the check byte, and the rest lines up with
            // ToBytes from offset 5 onward.
            int Len = Data.Length-4;
            byte[] tp = new byte[Len];
            Array.Copy(Data, 4, tp, 0, Len);
            byte bt = tp[0]; //记录卡之所在的校验码。
            // Masking tp[0] as well does no harm, because bt keeps its clear value and the
            // comparison skips index 0.
            Encode(tp, 0, Len, (byte)(bt ^ chk));
            byte gen = GetCheck(tp, 1, Len - 1);
            // A mismatch means the data or the chk argument differs from what ToBytes used, and
            // FromBytes is then not called.
            if (bt != gen)
            {
                return false;
            }
            return this.FromBytes(tp);

        }
        public bool FromBytes(byte[] Data)
        {
            int Len = Data.Length;

            // Text length is the block minus the check byte, the type, the 4 validity bytes and
            // the 84 time bytes, that is Len - 90.
            byte[] data = new byte[Len - 84 - 2 - 4];
            CardType = Data[1];
            UInt32 ui = BitConverter.ToUInt32(Data, 2);
            ValidDate = ui.ToString();
            Array.Copy(Data, 6, data, 0, data.Length);

            string s = Encoding.Unicode.GetString(data);
            string[] ss = s.Split('\xfffe');
            // Five fields plus the trailer give six parts; a field containing U+FFFE changes the
            // count and fails the decode.
            if (ss.Length != 6)
            {
                return false;
            }

            ConfigKey = ss[0];
            UserName = ss[1];
            Password = ss[2];
            Domain = ss[3];
            Server = ss[4];
            Int32 count = 0;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Times are read from the last 84 bytes, in the same row-major order that
                    // ToBytes wrote them.
                    ValidTime[i, j] = BitConverter.ToInt32(Data, Len  - 84+ count);
                    lg.Add(String.Format("ValidTime From Decode,i={0},j={1},value={2}", i, j, ValidTime[i, j]));
                    count += 4;

                }
            }
            return true;
        }
        public static byte GetCheck(byte[] src, int from, int count)
        {
            byte chk = 0;
            // XOR of count bytes starting at from; for bytes 0x01, 0x02 and 0x04 it gives 0x07.
            for (int i = from; i < from + count; i++)
            {
                chk ^= src[i];
            }
            return chk;
        }
        /// <summary>
        /// XORs in place, so calling it twice with the same key restores the input.
        /// </summary>
        public static void Encode(byte[] src, int from, int count, byte CHK)
        {
            for (int i = from; i < from + count; i++)
            {
                src[i] ^= CHK;
            }
        }



    }
}
