/*
 * CardMem packs logon data (key, user, password, domain, server, a date and 21 integers) into one
 * byte record with a length and an XOR check. ReadFile and ReadUSBFile reverse that: they decode,
 * verify the check, parse, and accept only when the stored ConfigKey equals the given key. Card
 * wraps RFIDReader calls so the record can be written to and read from a card's user file or a USB
 * token. For the token, the check byte also mixes in a serial value. OpenReader comes first and
 * CloseReader last, as ResetCard shows.
 */
using System;
using System.Linq;
using System.Text;
using MIREVIK.CardLogon.CardManage;
using CardLogonClientSerive;

namespace MIREVIK.CardLogon.CPUCard
{
    /// <summary>
    /// The constructors allocate ValidTime as 7 by 3. CopyFrom and FromBytes then write into that
    /// array and do not create one.
    /// </summary>
    public struct CardMem
    {
        /// <summary>
        /// ToBytes sets this to the full record length in bytes.
        /// </summary>
        public int Len;
        public byte CardType;
        public string ConfigKey;
        public string UserName;
        public string Password;
        public string Domain;  //域

        public string Server;  //服务器
        public string ValidDate;
        public int[,] ValidTime;//[7][3],

        /// <summary>
        /// Copies ValidTime element by element into this struct's own array, so both arrays must
        /// already be 7 by 3.
        /// </summary>
        public void CopyFrom(CardMem cm)
        {
            this.Len = cm.Len;
            this.CardType = cm.CardType;
            this.ConfigKey = cm.ConfigKey;
            this.UserName = cm.UserName;
            this.Password = cm.Password;
            this.Domain = cm.Domain;
            this.Server = cm.Server;
            this.ValidDate = cm.ValidDate;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    this.ValidTime[i, j] = cm.ValidTime[i, j];
                }
            }
        }

        public CardMem(byte cardtype)
        {
            Len = 0;
            CardType = cardtype;
            ConfigKey = "";
            UserName = "";
            Password = "";
            Domain = "";
            Server = "";
            // Defaults to ten years from now as yyyyMMdd digits, which ToBytes parses into a uint.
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
        public CardMem(string configkey, string user, string pwd, string domain)
        {
            Len = 0;
            CardType = 1;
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
        /// Layout: bytes 0–3 hold Len, 4 the check, 5 CardType, 6–9 ValidDate as a uint, then the
        /// UTF-16 strings, then 84 bytes of ValidTime. The check is the XOR of bytes 5 onward.
        /// Those bytes are then XORed with it, and the stored check is XORed with GetSerialChk(sn),
        /// which is 0 when sn is 0.
        /// </summary>
        public byte[] ToBytes(uint sn = 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ConfigKey);
            // U+FFFE separates the fields, and "MIREVIK" is appended as a sixth part that
            // FromBytes counts.
            sb.Append((char)0xfffe);
            sb.Append(UserName);
            sb.Append((char)0xfffe);
            sb.Append(Password);
            sb.Append((char)0xfffe);
            sb.Append(Domain);
            sb.Append((char)0xfffe);
            sb.Append(Server);
            sb.Append((char)0xfffe);
            sb.Append("MIREVIK");

            byte[] strbyte = Encoding.Unicode.GetBytes(sb.ToString());
            // Adds 6 header bytes, 84 for 21 ints and 4 for the date; for example, 100 string
            // bytes give a Len of 194.
            Len = strbyte.Length + 6 + 84 + 4;
            byte[] retBytes = new byte[Len];
            Array.Copy(BitConverter.GetBytes(Len), retBytes, 4);
            retBytes[5] = CardType;
            uint vd;
            if (!UInt32.TryParse(ValidDate, out vd))
                vd = 0;
            Array.Copy(BitConverter.GetBytes(vd), 0, retBytes, 6, 4);
            Array.Copy(strbyte, 0, retBytes, 10, strbyte.Length);
            int pos = strbyte.Length + 10;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Array.Copy(BitConverter.GetBytes(ValidTime[i, j]), 0, retBytes, pos, 4);
                    pos += 4;
                }
            }
            // The check is taken before encoding, over the Len - 5 bytes from CardType to the end.
            retBytes[4] = GetCheck(retBytes, 5, Len - 5);
            Encode(retBytes, 5, Len - 5, retBytes[4]);
            retBytes[4] ^= GetSerialChk(sn);
            return retBytes;
        }
        /// <summary>
        /// Data is the record without its 4-byte length and already decoded: Data[0] is the check,
        /// Data[1] CardType, Data[2–5] the date, then the strings up to the last 84 bytes. It
        /// returns false unless the text splits into exactly six parts.
        /// </summary>
        public bool FromBytes(byte[] Data)
        {
            int len = Data.Length;
            // len - 90 is the string byte count: 84 for ValidTime, 2 for check and type, 4 for the
            // date.
            byte[] strbyte = new byte[len - 84 - 2 - 4];

            CardType = Data[1];
            uint vd = BitConverter.ToUInt32(Data, 2);
            ValidDate = vd.ToString();
            Array.Copy(Data, 6, strbyte, 0, strbyte.Length);
            string str = Encoding.Unicode.GetString(strbyte);
            string[] param = str.Split(new char[] { (char)0xfffe });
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
                    ValidTime[i, j] = BitConverter.ToInt32(Data, len - 84 + pos);
                    pos += 4;
                }
            }
            return true;
        }
        /// <summary>
        /// XOR of count bytes starting at from; a range that XORs to zero gives 0.
        /// </summary>
        public static byte GetCheck(byte[] src, int from, int count)
        {
            byte ret = 0;
            for (int i = from; i < from + count; i++)
                ret ^= src[i];
            return ret;
        }
        /// <summary>
        /// XORs in place. Applying it twice with the same byte restores the data, so it serves for
        /// both encoding and decoding.
        /// </summary>
        public static void Encode(byte[] src, int from, int count, byte CHK)
        {
            for (int i = from; i < from + count; i++)
                src[i] ^= CHK;
        }
        /// <summary>
        /// XOR of the four bytes of sn; for example, 0x01020304 gives 0x04.
        /// </summary>
        public static byte GetSerialChk(uint sn)
        {
            byte[] snbytes = BitConverter.GetBytes(sn);
            return GetCheck(snbytes, 0, 4);
        }
    }

    public class Card
    {
        /// <summary>
        /// Reader number passed to every RFIDReader call in this class.
        /// </summary>
        private static int ReaderID = 1;
        public static bool OpenReader()
        {
            // A positive return counts as success here, as with the other reader calls.
            return RFIDReader.YW_USBHIDInitial() > 0;
        }
        /// <summary>
        /// Hex of the first 8 of the 30 buffer bytes (16 characters), built whether or not the call
        /// succeeded.
        /// </summary>
        public static string GetReaderSerial()
        {
            byte[] readerSn = new byte[30];
            RFIDReader.YW_GetReaderSerial(ReaderID, readerSn);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 8; i++)
                sb.Append(readerSn[i].ToString("X2"));
            return sb.ToString();
        }
        public static void CloseReader()
        {
            RFIDReader.YW_USBHIDFree();
        }
        /// <summary>
        /// Reader memory at 0 holds a length byte and then the UTF-16 key, as SetConfigKeyToReader
        /// writes it. An empty string comes back when the read fails.
        /// </summary>
        public static string GetConfigKeyFromReader()
        {
            string ret = "";
            byte[] rdr = new byte[17];
            if (RFIDReader.YW_ReadReaderMemory(ReaderID, 0, 17, rdr) > 0)
            {
                byte len = rdr[0];
                ret = Encoding.Unicode.GetString(rdr, 1, len);
            }
            return ret;
        }
        public static bool SetConfigKeyToReader(string configkey)
        {
            byte[] buf = Encoding.Unicode.GetBytes(configkey);
            // GetConfigKeyFromReader reads back the length byte and at most 16 bytes (8 characters).
            if (buf.Length > 16) return false;
            // Length byte first, then the key bytes; "key1" is 8 bytes, so 9 bytes are written.
            byte[] wdr = new byte[1 + buf.Length];
            wdr[0] = (byte)buf.Length;
            Array.Copy(buf, 0, wdr, 1, buf.Length);
            return RFIDReader.YW_WriteReaderMemory(ReaderID, 0, wdr.Length, wdr) > 0;
        }
        public static bool GetBanlance(ref int Balance)
        {
            return RFIDReader.YW_EY5K_Balance(ReaderID, ref Balance) > 0;
        }
        public static bool AddValue(int Value)
        {
            return false;
        }
        public static string HexToStr(byte[] hexarr)
        {
            StringBuilder sb = new StringBuilder();
            if (hexarr == null) return "";
            foreach (byte b in hexarr)
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        public static bool WriteFile(CardMem mem)
        {
            // Built with sn 0, so the stored check carries no serial part.
            byte[] data = mem.ToBytes();


            return RFIDReader.YW_EY5K_WriteUserFile(ReaderID, 0, 0, data.Length, data) > 0;
        }
        public static bool RequestCard(out string CardUID)
        {
            byte[] Snr = new byte[8];
            // Turns the antenna off and then on before requesting the card.
            RFIDReader.YW_AntennaStatus(ReaderID, false);
            RFIDReader.YW_AntennaStatus(ReaderID, true);
            bool ret = RFIDReader.YW_EY5K_Request(ReaderID, Snr) > 0;
            // Hex of the 8-byte buffer, filled in even when the request fails.
            CardUID = HexToStr(Snr);
            return ret;
        }


        /// <summary>
        /// Makes two reads: first the 4-byte length, then the rest of the record from offset 4.
        /// After decoding with Data[0], bytes 1 onward XOR to the check, and Data[0] is that same
        /// check (its serial part is 0), so a sound record XORs to 0. When only the key differs,
        /// mem still holds the parsed data.
        /// </summary>
        public static bool ReadFile(ref CardMem mem, string Pwd)
        {
            int retlen = 4;
            byte[] headdata = new byte[4];
            if (RFIDReader.YW_EY5K_ReadUserFile(ReaderID, 0, 0, 4, ref retlen, headdata) <= 0)
                return false;
            // retlen is reused here as the total record length from the header.
            retlen = BitConverter.ToInt32(headdata, 0);
            // A blank card's length holds no data.
            if (retlen <= 4) return false;
            byte[] Data = new byte[retlen - 4];
            if (RFIDReader.YW_EY5K_ReadUserFile(ReaderID, 0, 4, retlen - 4, ref retlen, Data) <= 0)
                return false;
            CardMem.Encode(Data, 1, Data.Length - 1, Data[0]);
            if (CardMem.GetCheck(Data, 0, Data.Length) != 0)
                return false;
            if (!mem.FromBytes(Data)) return false;

            if (!mem.ConfigKey.Equals(Pwd))
                return false;
            return true;
        }
        /// <summary>
        /// Opens the reader itself, closes it again on every path after a successful open, and
        /// writes a fixed record.
        /// </summary>
        public static bool ResetCard()
        {
            string sn;
            bool ret = false;
            if (!OpenReader())
                return false;
            if (!RequestCard(out sn))
            {
                CloseReader();
                return false;
            }
            CardMem mem = new CardMem("8888", "ZENLETEC", "zenletec", "zenletec");
            ret = WriteFile(mem);
            CloseReader();
            return ret;
        }
        public static uint GetIntSerial(string sn)
        {
            uint ret = 0;
            // TryParse leaves 0 when sn is not a decimal uint.
            UInt32.TryParse(sn, out ret);
            return ret;
        }
        /// <summary>
        /// Returns the first 4 serial bytes as a decimal uint, the form GetIntSerial parses back.
        /// An empty string comes back when the call fails.
        /// </summary>
        public static string GetSerial()
        {
            string ret = "";
            byte[] sn = new byte[8];
            if (RFIDReader.YW_GetReaderSerial(ReaderID, sn) > 0)
            {
                ret = BitConverter.ToUInt32(sn, 0).ToString();
            }
            return ret;
        }
        /// <summary>
        /// The token data starts with the 4-byte length, so the record begins at byte 4. Its first
        /// byte is the check XORed with GetSerialChk(sn). Undoing that gives the decode byte, and a
        /// record written with the same sn then XORs to GetSerialChk(sn).
        /// </summary>
        public static bool ReadUSBFile(ref CardMem mem, string Pwd,uint sn)
        {
            int retlen = 0;
            byte[] Data = new byte[500];
            
            if (RFIDReader.YW_USBToken_Get(ref retlen, Data) <= 0)
                return false;
            // The length comes from the data, so padding added by WriteUSBFile is ignored.
            int dlen = BitConverter.ToInt32(Data, 0);
            dlen -= 4;
            byte[] cData = new byte[dlen];
            Array.Copy(Data, 4, cData, 0, dlen);

            CardMem.Encode(cData, 1, cData.Length - 1, (byte)(cData[0]^CardMem.GetSerialChk(sn)));
            if (CardMem.GetCheck(cData, 0, cData.Length) != CardMem.GetSerialChk(sn))
                return false;
            if (!mem.FromBytes(cData)) return false;

            if (!mem.ConfigKey.Equals(Pwd))
                return false;
            return true;
        }
        public static bool WriteUSBFile(CardMem mem,uint sn)
        {
            byte[] data = mem.ToBytes(sn);
            // Pads with zeros to a multiple of 8; for example, 194 bytes leave a remainder of 2,
            // so 6 are added for 200.
            int req = data.Length % 8;
            int left = 0;
            if (req > 0) left = 8 - req;
            byte[] Data = new byte[data.Length + left];
            Array.Copy(data, 0, Data, 0, data.Length);
           
            return RFIDReader.YW_USBToken_Set(Data.Length, Data) > 0;
        }
        /// <summary>
        /// Opens the reader and writes the same fixed record as ResetCard, but to the token under
        /// sn, and does not request a card first.
        /// </summary>
        public static bool ResetUSB(uint sn)
        {
            bool ret = false;

            if (!OpenReader())
                return false;

            CardMem mem = new CardMem("8888", "ZENLETEC", "zenletec", "zenletec");
            ret = WriteUSBFile(mem,sn);
            CloseReader();
            return ret;
        }
    }
}
