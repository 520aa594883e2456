/*
 * CardMem holds a logon record and converts it to and from a byte image. The image's first four
 * bytes give its total length, and the remaining bytes are XOR-encoded under a one-byte checksum.
 * Card wraps the reader calls, all on one fixed reader ID. The methods ending in Alone, and the
 * other methods that open the reader, close it again on every path after it opened. ReadFile,
 * WriteFile and RequestCard expect a reader that is already open. The card path stores the plain
 * checksum, while the USB token path XORs that checksum with a byte derived from a serial number,
 * so writing and reading must use the same number.
 */
using System;
using Cjwdev.WindowsApi;
using System.Text;


namespace CardLogonClientSerive
{
    /// <summary>
    /// Build this with one of the constructors: a default struct has a null ValidTime, and CopyFrom
    /// and FromBytes write into that array rather than allocating it.
    /// </summary>
    public struct CardMem
    {
        /// <summary>
        /// Total image length, set by ToBytes; FromBytes does not update it.
        /// </summary>
        public Int32 Len;
        public byte CardType;
        public string ConfigKey;
        public string UserName;
        public string Password;
        public string Domain;
        public string Server;
        /// <summary>
        /// Held as a yyyyMMdd string and stored in the image as the unsigned number those eight
        /// digits form; an unparsable value is stored as 0.
        /// </summary>
        public string ValidDate;
        /// <summary>
        /// 7 rows of 3 Int32 values, serialized row by row as the last 84 bytes of the image.
        /// </summary>
        public Int32[,] ValidTime;
        /// <summary>
        /// Copies element by element into this instance's existing array, so both arrays must be at
        /// least 7 by 3, and afterwards the two structs do not share one array.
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
            this.Len = 0;
            this.CardType = cardtype;
            this.ConfigKey = "";
            this.UserName = "";
            this.Password = "";
            this.Domain = "";
            this.Server = "";
            // Defaults to the date ten years from now in yyyyMMdd form.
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
        /// <summary>
        /// CardType is fixed at 1 here, whereas the other constructor takes it as an argument.
        /// </summary>
        public CardMem(string configkey, string user, string pwd, string domain)
        {
            this.Len = 0;
            this.CardType = 1;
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
        /// <summary>
        /// Joins the five text fields and a trailing marker with U+FFFE and encodes them as
        /// UTF-16LE, then frames them with length, check, type and date ahead and ValidTime after.
        /// With sn 0, GetSerialChk returns 0, so the stored check byte is the plain XOR that the
        /// card path expects.
        /// </summary>
        public byte[] ToBytes(UInt32 sn = 0)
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
            // The marker makes a sixth part, which FromBytes requires when it counts the split
            // results.
            sb.Append("MIREVIK");
            byte[] data = Encoding.Unicode.GetBytes(sb.ToString());
            // Adds 6 for check, type and date, 84 for ValidTime and 4 for the length itself; 40
            // text bytes give Len 134.
            Len = data.Length + 6 + 84 + 4;
            // 0-3==Len
            // 4==CHK
            // 5==->type
            // 6-9 datetime
            // 10-..->username 
            byte[] dataArr = new byte[Len];
            // The length bytes stay unencoded, so a reader can learn the size before decoding
            // anything.
            Array.Copy(BitConverter.GetBytes(Len), dataArr, 4);
            dataArr[5] = CardType;
            UInt32 ui;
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

            // The check byte is the XOR of bytes 5 to the end; encoding them all with it lets a
            // reader undo the encoding from the stored byte alone.
            dataArr[4] = GetCheck(dataArr, 5, Len - 5);
            Encode(dataArr, 5, Len - 5, dataArr[4]);

            // Folding in the serial check means only a reader using the same serial recovers the
            // plain check byte, as ReadUSBFile does.
            dataArr[4] = (byte)(dataArr[4] ^ GetSerialChk(sn));
            return dataArr;
        }
        /// <summary>
        /// Data is the decoded image without its four length bytes, so the check sits at 0, type at
        /// 1, date at 2 and text at 6, with the last 84 bytes being ValidTime. Returns false unless
        /// the text splits into exactly six parts; input shorter than 90 bytes makes the text
        /// buffer size negative and throws.
        /// </summary>
        public bool FromBytes(byte[] Data)
        {
            int Len = Data.Length;

            // Removes the 84 ValidTime bytes, 2 for check and type, and 4 for the date; a 130-byte
            // input leaves 40 text bytes.
            byte[] data = new byte[Len - 84 - 2 - 4];
            CardType = Data[1];
            UInt32 ui = BitConverter.ToUInt32(Data, 2);
            // Written back as the decimal form of the number, so a stored 0 becomes "0".
            ValidDate = ui.ToString();
            Array.Copy(Data, 6, data, 0, data.Length);

            string s = Encoding.Unicode.GetString(data);
            string[] ss = s.Split('\xfffe');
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
                    ValidTime[i, j] = BitConverter.ToInt32(Data, Len - 84 + count);
                    count += 4;
                }
            }
            return true;
        }
        /// <summary>
        /// XOR of count bytes starting at from; an empty range yields 0.
        /// </summary>
        public static byte GetCheck(byte[] src, int from, int count)
        {
            byte chk = 0;
            for (int i = from; i < from + count; i++)
            {
                chk ^= src[i];
            }
            return chk;
        }
        /// <summary>
        /// XOR with the same byte is its own inverse, so this call both encodes and decodes.
        /// </summary>
        public static void Encode(byte[] src, int from, int count, byte CHK)
        {
            for (int i = from; i < from + count; i++)
            {
                src[i] ^= CHK;
            }
        }
        /// <summary>
        /// XOR of the four bytes of sn, which byte order cannot change: 0x01020304 gives 0x04, and
        /// 0 gives 0.
        /// </summary>
        public static byte GetSerialChk(UInt32 sn)
        {

            byte[] bt = BitConverter.GetBytes(sn);
            return GetCheck(bt, 0, 4);
        }

    }
    public class Card
    {
        /// <summary>
        /// Every reader call in this class targets this single ID.
        /// </summary>
        static int ReaderID = 1;
        public static bool OpenReader()
        {
            // Initialisation reports a port number; zero or a negative value counts as failure.
            int port = RFIDReader.YW_USBHIDInitial();
            if (port <= 0) return false;
            return true;
        }
        /// <summary>
        /// Formats the first 8 bytes of the reader serial as 16 uppercase hex digits, whereas
        /// GetSerial turns the same serial into a decimal string.
        /// </summary>
        public static string GetReaderSerial()
        {
            // 8字节
            byte[] bt = new byte[30];
            RFIDReader.YW_GetReaderSerial(ReaderID, bt);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 8; i++)
            {
                sb.Append(bt[i].ToString("X2"));
            }
            return sb.ToString();
        }
        public static void CloseReader()
        {
            RFIDReader.YW_USBHIDFree();
        }
        /// <summary>
        /// Reads a length byte and up to 16 UTF-16 bytes from reader memory offset 0, the layout
        /// SetConfigKeyToReader writes; a failed read returns an empty string.
        /// </summary>
        public static string GetConfigKeyFromReader()
        {
            string configkey = "";
            byte[] rt = new byte[17];

            if (RFIDReader.YW_ReadReaderMemory(ReaderID, 0, 17, rt) > 0)
            {
                byte len = rt[0];
                configkey = Encoding.Unicode.GetString(rt, 1, len);
            }
            return configkey;
        }
        public static bool SetConfigKeyToReader(string configkey)
        {
            byte[] bt = Encoding.Unicode.GetBytes(configkey);
            // GetConfigKeyFromReader reads back the length byte and at most 16 bytes (8 characters).
            if (bt.Length > 16)
            {
                return false;
            }
            // The byte count goes first so the reading side knows how much of the 17-byte block is
            // key.
            byte[] btr = new byte[1 + bt.Length];
            btr[0] = (byte)bt.Length;
            Array.Copy(bt, 0, btr, 1, bt.Length);
            if (RFIDReader.YW_WriteReaderMemory(ReaderID, 0, btr.Length, btr) > 0)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Balance is filled by the reader call, and the method returns true only when that call
        /// returns a positive value.
        /// </summary>
        public static bool GetBanlance(ref int Balance)
        {
            if (RFIDReader.YW_EY5K_Balance(ReaderID, ref Balance) > 0)
            {
                return true;
            }
            return false;
        }
        public static bool AddValue(int Value)
        {
            return false;
        }
        /// <summary>
        /// Null gives an empty string; each byte becomes two uppercase hex digits, so {0x0A, 0xFF}
        /// gives "0AFF".
        /// </summary>
        public static string HexToStr(byte[] hexarr)
        {
            StringBuilder sb = new StringBuilder();
            if (hexarr == null)
            {
                return "";
            }

            foreach (byte bt in hexarr)
            {
                sb.Append(bt.ToString("X2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Needs an open reader with a card selected; writes the card image built with sn 0 at file
        /// offset 0.
        /// </summary>
        public static bool WriteFile(CardMem mem)
        {

            byte[] data = mem.ToBytes();
            if (RFIDReader.YW_EY5K_WriteUserFile(ReaderID, 0, 0, data.Length, data) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// CardUID is set from the 8-byte buffer even when the request fails.
        /// </summary>
        public static bool RequestCard(out string CardUID)
        {
            byte[] outbytes = new byte[8];

            bool result = (RFIDReader.YW_EY5K_Request(ReaderID, outbytes) > 0);
            CardUID = HexToStr(outbytes);
            return result;
        }
        public static bool RequestCardAlone(out string CardUID)
        {
            CardUID = "";
            if (!OpenReader())
            {
                return false;
            }
            if (!RequestCard(out CardUID))
            {
                CloseReader();
                return false;
            }
            CloseReader();
            return true;
        }
        /// <summary>
        /// Checks that the reader's identification string contains "YW-DL", then selects one card
        /// and returns its serial as a decimal number. Each failure after opening closes the
        /// reader, and the card is halted only on success.
        /// </summary>
        public static bool RequestM1Card(out string CardUID)
        {
            UInt16 TagType = 0;
            byte bActLen = 0;
            byte bSak = 0;
            byte[] readerNo = new byte[8];
            byte[] cardSerial = new byte[8];

            CardUID = "";
            if (!OpenReader())
            {
                return false;
            }
            RFIDReader.YW_SearchCardMode(ReaderID, 65);
            if (RFIDReader.YW_GetReaderNo(ReaderID, readerNo) < 0)
            {
                CloseReader();
                return false;
            }

            string devicestr = System.Text.Encoding.ASCII.GetString(readerNo);

            if (!devicestr.Contains(@"YW-DL"))
            {
                CloseReader();
                return false;
            }
            if (RFIDReader.YW_RequestCard(ReaderID, 38, ref TagType) < 0)
            {
                CloseReader();
                return false;
            }
            if (RFIDReader.YW_AntiCollideAndSelect(ReaderID, 1, ref bActLen, ref bSak, cardSerial) < 0)
            {
                CloseReader();
                return false;
            }
            // Only the first four of the eight serial bytes form the number.
            UInt32 ui32 = BitConverter.ToUInt32(cardSerial, 0);
            CardUID = ui32.ToString();
            RFIDReader.YW_CardHalt(ReaderID);
            CloseReader();

            return true;

        }
        /// <summary>
        /// Opens the reader, selects a card and reads its image into mem, closing the reader on
        /// every path after it opened.
        /// </summary>
        public static bool ReadFileAlone(ref CardMem mem)
        {
            string CardUID = "";
            if (!OpenReader())
            {
                return false;
            }
            if (!RequestCard(out CardUID))
            {
                CloseReader();
                return false;
            }
            if (!ReadFile(ref mem))
            {
                CloseReader();
                return false;
            }
            CloseReader();
            return true;

        }
        /// <summary>
        /// Reads the 4-byte length first, then the rest from offset 4, so data starts with the
        /// check byte. After decoding, the XOR over the whole buffer must be 0, because the check
        /// byte equals the XOR of everything after it.
        /// </summary>
        public static bool ReadFile(ref CardMem mem)
        {
            Int32 actlen = 4;
            byte[] outbytes = new byte[4];
            if (RFIDReader.YW_EY5K_ReadUserFile(ReaderID, 0, 0, 4, ref actlen, outbytes) <= 0)
            {
                return false;
            }

            actlen = BitConverter.ToInt32(outbytes, 0);
            // A blank card's length holds no data.
            if (actlen <= 4)
            {
                return false;
            }
            // actlen is passed by ref and overwritten with the count the second read reports.
            byte[] data = new byte[actlen - 4];
            if (RFIDReader.YW_EY5K_ReadUserFile(ReaderID, 0, 4, actlen - 4, ref actlen, data) <= 0)
            {
                return false;
            }
            CardMem.Encode(data, 1, data.Length - 1, data[0]);
            if (CardMem.GetCheck(data, 0, data.Length) != 0)
            {
                return false;
            }
            if (!mem.FromBytes(data))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes a CardMem built from fixed default key and account values onto the card that
        /// answers the request.
        /// </summary>
        public static bool ResetCard() // 初始化一个卡
        {
            string serial;
            bool result = false;

            if (!OpenReader())
            {
                return false;
            }
            if (!RequestCard(out serial))
            {
                CloseReader();
                return false;
            }
            CardMem mem = new CardMem("8888", "ZENLETEC", "zenletec", "zenletec");
            result = WriteFile(mem);

            CloseReader();
            return result;
        }
        /// <summary>
        /// Returns 0 when sn is not an unsigned decimal number, since TryParse sets its out value
        /// to 0 on failure.
        /// </summary>
        public static uint GetIntSerial(string sn)
        {
            uint ui = 0;
            uint.TryParse(sn, out ui);
            return ui;
        }
        /// <summary>
        /// The USB image is decoded with the reader serial read here, so it opens only under the
        /// serial it was written with.
        /// </summary>
        public static bool ReadUSBFileAlone(ref CardMem mem)
        {
            string serialstr = "";
            lg.Add("ReadUSBFileAlone");
            if (!OpenReader())
            {
                return false;
            }
            serialstr = GetSerial();
            lg.Add(String.Format("GetSerial={0}", serialstr));
            if (serialstr == "")
            {
                CloseReader();
                return false;
            }
            lg.Add("ReadUSBFile mem");
            if (!ReadUSBFile(ref mem, GetIntSerial(serialstr)))
            {
                CloseReader();
                return false;
            }
            CloseReader();
            return true;
        }
        /// <summary>
        /// Returns "" if the reader cannot be opened or yields no serial; the reader is closed
        /// after it opened.
        /// </summary>
        public static string ReadUSBSerial()
        {
            string serialstr = "";
            if (!OpenReader())
            {
                return serialstr;
            }
            serialstr = GetSerial();
            if (serialstr == "")
            {
                CloseReader();
                return serialstr;
            }
            CloseReader();
            return serialstr;
        }

        /// <summary>
        /// The first four of the eight serial bytes as a decimal number, or "" when the call fails.
        /// </summary>
        public static string GetSerial()
        {
            string serialstr = "";
            byte[] sn = new byte[8];
            if (RFIDReader.YW_GetReaderSerial(ReaderID, sn) > 0)
            {
                UInt32 ui32 = BitConverter.ToUInt32(sn, 0);
                serialstr = ui32.ToString();
            }
            return serialstr;
        }
        /// <summary>
        /// The first four token bytes give the stored length, including themselves. Decoding with
        /// data2[0] ^ GetSerialChk(sn) restores the plain check byte only when sn matches. The XOR
        /// over the decoded buffer then equals GetSerialChk(sn), because the plain check cancels
        /// the bytes it summarises. Any exception, such as a bad length, is logged and gives false.
        /// </summary>
        public static bool ReadUSBFile(ref CardMem mem, uint sn)
        {
            try
            {
                int DataLen = 0;
                byte[] data = new byte[500];
                if (RFIDReader.YW_USBToken_Get(ref DataLen, data) <= 0)
                {
                    return false;
                }

                // 头四个字节有效长度
                Int32 len = BitConverter.ToInt32(data, 0);
                // 后面是有效数据
                len -= 4;
                byte[] data2 = new byte[len];
                // data2接受有效数据
                Array.Copy(data, 4, data2, 0, len);
                // 组合将要使用的序列号校验码
                CardMem.Encode(data2, 1, data2.Length - 1, (byte)(data2[0] ^ CardMem.GetSerialChk(sn)));
                //检查整个卡的校验码是否为该校验码
                if (CardMem.GetCheck(data2, 0, data2.Length) != CardMem.GetSerialChk(sn))
                {
                    return false;
                }
                lg.Add("mem.FromBytes(Data2)");

                if (!mem.FromBytes(data2))
                {
                    return false;
                }
         
            }
            catch(Exception e)
            {
                lg.Add(e.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Pads the image with zero bytes to a multiple of 8, so a 131-byte image gets 5 more for
        /// 136. The padding lies past the stored length, so ReadUSBFile ignores it.
        /// </summary>
        public static bool WriteUSBFile(CardMem mem, uint sn)
        {

            byte[] data = mem.ToBytes(sn);
            int n1 = data.Length % 8;
            int n2 = 0;
            if (n1 > 0)
            {
                n2 = 8 - n1;
            }
            byte[] data2 = new byte[data.Length + n2];
            Array.Copy(data, 0, data2, 0, data.Length);
            if (RFIDReader.YW_USBToken_Set(data2.Length, data2) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// No serial is read here, so sn must equal the value GetSerial later returns, or
        /// ReadUSBFileAlone cannot decode the image.
        /// </summary>
        public static bool ResetUSB(uint sn) // 初始化一个USB
        {
            
            bool result = false;

            if (!OpenReader())
            {
                return false;
            }
            CardMem mem = new CardMem("8888", "ZENLETEC", "zenletec", "zenletec");
            result = WriteUSBFile(mem,sn);

            CloseReader();
            return result;
        }
    }
}
