/*
 * Declares the managed entry points into the USBToken.dll native library, plus a few byte
 * constants passed to it. Every member is a static extern method bound by platform invoke on its
 * first call, so a missing DLL or export shows up only then, as DllNotFoundException or
 * EntryPointNotFoundException. The caller opens the reader with one of the Initial calls, passes a
 * reader number to nearly every later call, and reads results from arrays and ref parameters it
 * supplied. Return codes come back unchanged. Nothing here checks them, keeps state or serialises
 * calls from several threads.
 */
using System;
using System.Runtime.InteropServices;

namespace CardLogonClientSerive
{
	/// <summary>
	/// Holds only static members, so an instance is never needed. No import sets CallingConvention
	/// or CharSet, so all of them use the platform-invoke defaults: the Winapi calling convention
	/// and ANSI marshalling of char.
	/// </summary>
	public class RFIDReader
	{
		/// <summary>
		/// Takes no reader number, so it can run before any port or HID device is opened.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_GetDLLVersion();

		/// <summary>
		/// Byte arrays marshal as a pointer to their first element and are pinned for the call, so
		/// what the native code writes into outData is visible afterwards. No length is passed, so
		/// the caller must allocate outData at least as large as the native routine writes.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int DES(byte cModel, byte[] pkey, byte[] inData, byte[] outData);

		[DllImport("USBToken.dll")]
		public static extern int DES3(byte cModel, byte[] pKey, byte[] pInData, byte[] pOutData);

		/// <summary>
		/// The same buffer rule as DES applies to pOutData; pIV is one more caller-owned array
		/// passed by pointer.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int DES3_CBC(byte cModel, byte[] pKey, byte[] pInData, byte[] pOutData, byte[] pIV);

		/// <summary>
		/// The Initial and Free calls come in pairs for the port path and the USB HID path. The
		/// class records nothing about which one is open, so the caller must pair them and open one
		/// before any call that takes a ReaderID.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ComInitial(int PortIndex, int Bound);

		[DllImport("USBToken.dll")]
		public static extern int YW_ComFree();

		[DllImport("USBToken.dll")]
		public static extern int YW_USBHIDInitial();

		[DllImport("USBToken.dll")]
		public static extern int YW_USBHIDFree();

		[DllImport("USBToken.dll")]
		public static extern int YW_ComNewBound(int ReaderID, int NewBound);

		/// <summary>
		/// Nothing here stores the reader number, so a caller that changes it must update the value
		/// it passes to later calls.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_SetReaderID(int OldID, int NewID);

		/// <summary>
		/// These two take no buffer, so whatever they report comes back only in the int return
		/// value.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_GetReaderID(int ReaderID);

		[DllImport("USBToken.dll")]
		public static extern int YW_GetReaderVersion(int ReaderID);

		/// <summary>
		/// ReaderSerial is filled by native code with no length passed, so the caller must supply
		/// an array large enough.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_GetReaderSerial(int ReaderID, byte[] ReaderSerial);

		/// <summary>
		/// The array length is not marshalled, so seriallen alone tells the native side how many
		/// bytes of ReaderSerial to take.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_SetReaderSerial(int ReaderID, int seriallen, byte[] ReaderSerial);

		[DllImport("USBToken.dll")]
		public static extern int YW_GetReaderNo(int ReaderID, byte[] ReadeNo);

		/// <summary>
		/// Time_ON, Time_OFF and Cycle are passed through unchanged; their units are defined by the
		/// native library.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Buzzer(int ReaderID, int Time_ON, int Time_OFF, int Cycle);

		/// <summary>
		/// Uses the same timing triple as YW_Buzzer, with LEDIndex and LedIndexOn added.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Led(int ReaderID, int LEDIndex, int Time_ON, int Time_OFF, int Cycle, int LedIndexOn);

		/// <summary>
		/// LEDText is raw bytes, not a string, so the caller chooses the text encoding. No
		/// terminator or length is added here.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_LEDDisplay(int ReaderID, int Alignment, byte[] LEDText);

		/// <summary>
		/// bool marshals by default as a four-byte Win32 BOOL, so true arrives as a nonzero int and
		/// false as zero.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_AntennaStatus(int ReaderID, bool Status);

		/// <summary>
		/// The byte SEARCHMODE_ constants at the end of the class widen implicitly to this int
		/// Mode.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_SearchCardMode(int ReaderID, int Mode);

		[DllImport("USBToken.dll")]
		public static extern int YW_SearchCardModeEx(int ReaderID, int Mode, int Param);

		[DllImport("USBToken.dll")]
		public static extern int YW_WriteReaderMemory(int ReaderID, int AddrBegin, int DataLen, byte[] DataToWrite);

		/// <summary>
		/// DataRead must hold at least DataLen bytes, because the native side receives only the
		/// pointer.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ReadReaderMemory(int ReaderID, int AddrBegin, int DataLen, byte[] DataRead);

		/// <summary>
		/// CardType is written back through a ref ushort. C# requires a ref argument to be
		/// definitely assigned, so pass an initialised local.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_RequestCard(int ReaderID, byte RequestMode, ref ushort CardType);

		/// <summary>
		/// LenSNO is in/out: the native side writes the serial length there and the serial bytes
		/// into SNO. The two values can be passed unchanged to YW_CardSelect, which takes the same
		/// types by value.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_AntiCollide(int ReaderID, ref byte LenSNO, byte[] SNO);

		[DllImport("USBToken.dll")]
		public static extern int YW_CardSelect(int ReaderID, byte LenSNO, byte[] SNO);

		/// <summary>
		/// PASSWORD_A and PASSWORD_B are bytes and widen to this int KeyMode. Key has no length
		/// argument, so its size is whatever the native routine reads.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_KeyAuthorization(int ReaderID, int KeyMode, int BlockAddr, byte[] Key);

		/// <summary>
		/// LenData gives how many bytes move. pData must be at least that long, both when reading
		/// into it and when writing from it.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ReadaBlock(int ReaderID, int BlockAddr, int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_WriteaBlock(int ReaderID, int BlockAddr, int LenData, byte[] pData);

		/// <summary>
		/// The purse calls each address one block and carry values as 32-bit ints; YW_Purse_Read
		/// returns the value through ref Money.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Purse_Initial(int ReaderID, int BlockAddr, int IniMoney);

		[DllImport("USBToken.dll")]
		public static extern int YW_Purse_Read(int ReaderID, int BlockAddr, ref int Money);

		[DllImport("USBToken.dll")]
		public static extern int YW_Purse_Decrease(int ReaderID, int BlockAddr, int Decrement);

		[DllImport("USBToken.dll")]
		public static extern int YW_Purse_Charge(int ReaderID, int BlockAddr, int Charge);

		[DllImport("USBToken.dll")]
		public static extern int YW_Restore(int ReaderID, int BlockAddr);

		[DllImport("USBToken.dll")]
		public static extern int YW_Transfer(int ReaderID, int BlockAddr);

		/// <summary>
		/// Stores key bytes under KeyIndex. YW_KeyDown_Authorization takes only an index and no key
		/// array, so it works with keys placed this way.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_DownLoadKey(int ReaderID, int KeyIndex, byte[] Key);

		/// <summary>
		/// KeyMode is a C# char. Under the default ANSI CharSet it marshals as one byte, so only
		/// characters that fit one ANSI byte pass through intact. KeyIndex is a byte while
		/// YW_DownLoadKey takes an int, so only indices 0–255 can be referenced from here.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_KeyDown_Authorization(int ReaderID, char KeyMode, int BlockAddr, byte KeyIndex);

		[DllImport("USBToken.dll")]
		public static extern int YW_CardHalt(int ReaderID);

		/// <summary>
		/// Leveln is passed through unchanged. LenSNO and SNO follow the in/out pattern of
		/// YW_AntiCollide, and SAK in the select call is a caller-allocated output array.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_AntiCollide_Level(int ReaderID, int Leveln, ref byte LenSNO, byte[] SNO);

		[DllImport("USBToken.dll")]
		public static extern int YW_SelectCard_Level(int ReaderID, int Leveln, byte[] SAK);

		/// <summary>
		/// CardMem, SNLen and ATQA return through ref parameters, so each must be an initialised
		/// local. SN and SAK must be sized for what the native side writes.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_AntiCollideAndSelect(int ReaderID, byte MultiCardMode, ref byte CardMem, ref byte SNLen, byte[] SN);

		[DllImport("USBToken.dll")]
		public static extern int YW_RequestAntiandSelect(int ReaderID, int SearchMode, int MultiCardMode, ref short ATQA, byte[] SAK, ref byte LenSNO, byte[] SNO);

		[DllImport("USBToken.dll")]
		public static extern int YW_WriteM1MultiBlock(int ReaderID, int StartBlock, int BlockNums, int LenData, byte[] pData);

		/// <summary>
		/// LenData is ref in the read form: pass an initialised int and read back the byte count
		/// written to pData. The write form takes it by value.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ReadM1MultiBlock(int ReaderID, int StartBlock, int BlockNums, ref int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_UltraLightRead(int ReaderID, int BlockID, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_UltraLightWrite(int ReaderID, int BlockID, byte[] pData);

		/// <summary>
		/// rtLen receives the length of the reply placed in pData, so only that many bytes of pData
		/// are meaningful.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_TypeA_Reset(int ReaderID, byte Mode, byte MultiMode, ref int rtLen, byte[] pData);

		/// <summary>
		/// LenCOS gives how many bytes of Com_COS are sent. The reply returns as in YW_TypeA_Reset:
		/// length in rtLen, bytes in pData.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_TypeA_COS(int ReaderID, int LenCOS, byte[] Com_COS, ref int rtLen, byte[] pData);

		/// <summary>
		/// No length accompanies pData, SwitchKey or Key in these calls, so their sizes are fixed
		/// by the native side.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L0_WritePerso(int ReaderID, int Address, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L0_CommitPerso(int ReaderID);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_SwitchToLevel(int ReaderID, int DesLevel, byte[] SwitchKey);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Authorization(int ReaderID, int KeyMode, int BlockID, byte[] Key);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Read(int ReaderID, int StartBlock, int BlockNums, ref int DataLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Write(int ReaderID, int StartBlock, int BlockNums, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Purse_Initial(int ReaderID, int BlockID, int InitialValue);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Purse_Read(int ReaderID, int BlockID, ref int Value);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Purse_Charge(int ReaderID, int BlockID, int Value);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Purse_Decrease(int ReaderID, int BlockID, int Value);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_L3_Purse_Backup(int ReaderID, int BlockID, int DesBlockID);

		/// <summary>
		/// First and Follow share one parameter shape, and AESKey has no length argument.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_Authorization_First(int ReaderID, int AESKeyAddr, byte[] AESKey);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_Authorization_Follow(int ReaderID, int AESKeyAddr, byte[] AESKey);

		/// <summary>
		/// DataLen returns by ref with the bytes read. The write form takes only BlockNums and
		/// pData.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_CommonRead(int ReaderID, int BlockID, int BlockNums, ref int DataLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_MFP_CommonWrite(int ReaderID, int BlockID, int BlockNums, byte[] pData);

		/// <summary>
		/// Mode is a byte. The Ex form adds a caller-supplied Attrib array, and both forms report
		/// the reply length through rtLen.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_TypeB_Reset(int ReaderID, byte Mode, ref int rtLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_TypeB_ResetEx(int ReaderID, byte Mode, byte[] Attrib, ref int rtLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_TypeB_COS(int ReaderID, int LenCOS, byte[] Com_COS, ref int DataLen, byte[] pData);

		/// <summary>
		/// Key and Signature in the AT88RF020 calls carry no lengths, so their sizes are set by the
		/// native side.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_Check(int ReaderID, byte[] Key);

		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_Read(int ReaderID, int BlockID, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_Write(int ReaderID, int BlockID, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_Lock(int ReaderID, byte[] LockByte);

		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_Count(int ReaderID, byte[] Signature);

		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_DeSel(int ReaderID);

		/// <summary>
		/// These multi-block forms follow the M1 pattern: LenData is ref when reading and by value
		/// when writing.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_ReadMulti(int ReaderID, int BlockID, int BlockNums, ref int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_AT88RF020_WriteMulti(int ReaderID, int BlockID, int BlockNums, int LenData, byte[] pData);

		/// <summary>
		/// ChipID comes back through a ref byte.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ST_Active(int ReaderID, ref byte ChipID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ST_DeActive(int ReaderID);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_GetUID(int ReaderID, byte[] UID);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_Read(int ReaderID, int BlockID, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_Write(int ReaderID, int BlockID, byte[] pData);

		/// <summary>
		/// The SR176 lock takes a byte and reports status into an array. The SR512 pair below uses
		/// a short, by value and by ref.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_Lock(int ReaderID, byte LockByte);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_LockStatus(int ReaderID, byte[] LockByte);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_ReadMulti(int ReaderID, int BlockID, int BlockNums, ref int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR176_WriteMulti(int ReaderID, int BlockID, int BlockNums, int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_GetUID(int ReaderID, byte[] UID);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_Read(int ReaderID, int BlockID, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_Write(int ReaderID, int BlockID, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_Lock(int ReaderID, short LockByte);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_LockStatus(int ReaderID, ref short LockByte);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_ReadMulti(int ReaderID, int BlockID, int BlockNums, ref int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SR512_WriteMulti(int ReaderID, int BlockID, int BlockNums, int LenData, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SRIX4K_Check(int ReaderID, byte[] Key, byte[] Signature);

		[DllImport("USBToken.dll")]
		public static extern int YW_TypeB_Halt(int ReaderID, byte[] PUPI);

		/// <summary>
		/// PLen is ref byte and on return holds the count written to PData. Being a byte, it can
		/// never report more than 255.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Inventory(int ReaderID, byte[] PData, ref byte PLen);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Stay_Quiet(int ReaderID, byte[] PUID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Select(int ReaderID, byte Model, byte[] PUID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Reset_To_Ready(int ReaderID, byte Model, byte[] PUID);

		/// <summary>
		/// Every ISO15693 call after the inventory takes Model and PUID, so a UID gathered there
		/// can address one tag. StartBlockID and BlockNums are bytes, which limits both to 0–255.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Read(int ReaderID, byte Model, byte[] PUID, byte StartBlockID, byte BlockNums, byte[] PData, ref byte PLen);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Write(int ReaderID, byte Model, byte[] PUID, byte BlockID, byte DataLen, byte[] PData);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Lock_Block(int ReaderID, byte Model, byte[] PUID, byte BlockID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Write_AFI(int ReaderID, byte Model, byte[] PUID, byte AFI);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Lock_AFI(int ReaderID, byte Model, byte[] PUID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Write_DSFID(int ReaderID, byte Model, byte[] PUID, byte DSFID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Lock_DSFID(int ReaderID, byte Model, byte[] PUID);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Get_System_Information(int ReaderID, byte Model, byte[] PUID, byte[] PData, ref byte PLen);

		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Get_Block_Security(int ReaderID, byte Model, byte[] PUID, byte StartBlockID, byte BlockNums, byte[] PData, ref byte PLen);

		/// <summary>
		/// AFIEnable and AFI pass through as bytes, and results return in PData and PLen as in
		/// YW_ISO15693_Inventory.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ISO15693_Multi_Inventory(int ReaderID, byte AFIEnable, byte AFI, byte[] PData, ref byte PLen);

		[DllImport("USBToken.dll")]
		public static extern int YW_SAM_ResetBaud(int ReaderID, int SAMIndex, int BaudIndex);

		/// <summary>
		/// rtLen receives the reply length for pData. The Ex form adds SAMVoltage as a byte.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_SAM_Reset(int ReaderID, int SAMIndex, ref int rtLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SAM_ResetEx(int ReaderID, int SamIndex, byte SAMVoltage, ref int rtLen, byte[] pData);

		/// <summary>
		/// SAMIndex picks the slot on each call, and LenCOS and Com_COS work as in YW_TypeA_COS.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_SAM_COS(int ReaderID, int SAMIndex, int LenCOS, byte[] Com_COS, ref int rtLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_SAM_PPSBaud(int ReaderID, int SAMIndex, int BaudIndex);

		[DllImport("USBToken.dll")]
		public static extern int YW_SAM_PPSBaudEx(int ReaderID, int SamIndex, int BaudIndex, int Protocol);

		/// <summary>
		/// HR0, HR1 and the UID length in DataLenRet return by ref. Later TOPAZ calls take UID as
		/// an input array.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_ReadUID(int ReaderID, ref byte HR0, ref byte HR1, ref int DataLenRet, byte[] pUID);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_ReadAll(int ReaderID, byte[] UID, ref int DataLenRet, byte[] pDataRet);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_ReadByte(int ReaderID, byte[] UID, byte BlockID, byte ByteAddr, byte[] pDataRet);

		/// <summary>
		/// The single byte goes in by value as DataWrite, and the byte returned comes back through
		/// ref pDataRet. The block variants use arrays for both.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_WriteByteAfterErase(int ReaderID, byte[] UID, byte BlockID, byte ByteAddr, byte DataWrite, ref byte pDataRet);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_WriteByteWithoutErase(int ReaderID, byte[] UID, byte BlockID, byte ByteAddr, byte DataWrite, ref byte pDataRet);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_ReadSegment(int ReaderID, byte[] UID, byte Segment, ref int DataLenRet, byte[] pDataRet);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_ReadBlock(int ReaderID, byte[] UID, byte BlockID, byte[] pDataRet);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_WriteBlockAfterErase(int ReaderID, byte[] UID, byte BlockID, byte[] DataWrite, byte[] pDataRet);

		[DllImport("USBToken.dll")]
		public static extern int YW_TOPAZ_WriteBlockWithoutErase(int ReaderID, byte[] UID, byte BlockID, byte[] DataWrite, byte[] pDataRet);

		/// <summary>
		/// SystemCode is a ushort that FELICA_SYSTEMCODE_WILDCARD fits, and RequestCode takes a
		/// FELICA_REQUESTCODE_ byte. IDM is then passed as input to every later FeliCa call.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Felica_Polling(int ReaderID, ushort SystemCode, byte RequestCode, byte Slot, byte[] IDM, byte[] PMm, byte[] RequestData);

		[DllImport("USBToken.dll")]
		public static extern int YW_Felica_RequestService(int ReaderID, byte[] IDM, byte NumbersOfCode, byte[] NodeList, byte[] NodeKeyList);

		[DllImport("USBToken.dll")]
		public static extern int YW_Felica_RequestResponse(int ReaderID, byte[] IDM, byte[] Mode);

		/// <summary>
		/// The counts and list lengths are bytes given by the caller. Status1 and Status2 return by
		/// ref next to the block data.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Felica_ReadWithoutEncryption(int ReaderID, byte[] IDM, byte NumberofService, byte[] ServiceCodeList, byte NumberofBlock, byte LengthofBlockList, byte[] BlockList, ref byte Status1, ref byte Status2, byte[] pBlockData);

		[DllImport("USBToken.dll")]
		public static extern int YW_Felica_WriteWithoutEncryption(int ReaderID, byte[] IDM, byte NumberofService, byte[] ServiceCodeList, byte NumberofBlock, byte LengthofBlockList, byte[] BlockList, byte[] pBlockData, ref byte Status1, ref byte Status2);

		/// <summary>
		/// LengthOfCardNo returns by ref, and CardNo must be large enough for it.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ChinaIDV2_RequestCardNo(int ReaderID, ref byte LengthOfCardNo, byte[] CardNo);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_GetVersion(int ReaderID, byte[] pData);

		/// <summary>
		/// DataLen is ref in both read forms. FastRead takes both StartPage and EndPage, so pData
		/// must be sized for the whole range requested.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_Read(int ReaderID, int StartPage, ref int DataLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_FastRead(int ReaderID, int StartPage, int EndPage, ref int DataLen, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_Write(int ReaderID, int PageIndex, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_CompatibleWrite(int ReaderID, int PageIndex, byte[] pData);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_ReadCounter(int ReaderID, ref int Counter);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_Password_Auth(int ReaderID, byte[] PWD, byte[] AuthResult);

		[DllImport("USBToken.dll")]
		public static extern int YW_NTag_ReadSignature(int ReaderID, byte[] Signature);

		/// <summary>
		/// The NDEF Initial, Free, AddRecord, GetRecord and ClearRecords calls take no reader or
		/// handle. Whatever they build therefore belongs to the loaded library for the whole
		/// process and is shared by every caller.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_Initial();

		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_Free();

		/// <summary>
		/// sLen tells the native side how many bytes of s to take.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_AddRecord(byte uri, int sLen, byte[] s);

		/// <summary>
		/// uri and Len return by ref, and s must be large enough for Len bytes.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_GetRecord(int Index, ref byte uri, ref int Len, byte[] s);

		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_ClearRecords();

		/// <summary>
		/// Save and Read are the only NDEF calls that take a ReaderID.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_Save(int ReaderID);

		[DllImport("USBToken.dll")]
		public static extern int YW_NDEF_Read(int ReaderID);

		[DllImport("USBToken.dll")]
		public static extern int YW_WriteFlash(int ReaderID, int BeginAddr, int len, byte[] Data);

		/// <summary>
		/// len is ref here, so the caller passes an initialised int and reads back the count
		/// returned.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ReadFlash(int ReaderID, int BeginAddr, int BytesCount, ref int len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_WriteFlashEx(int ReaderID, int BeginAddr, int len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_ReadFlashEx(int ReaderID, int BeginAddr, int BytesCount, int len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_Clock_Set(int ReaderID, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_Clock_Get(int ReaderID, byte[] Data);

		/// <summary>
		/// Each Config Set call has a Get twin with the same parameters taken by ref, so settings
		/// come back in the shape they were written.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Config_TimeDisplay_Set(int ReaderID, byte Enable, byte Line, byte Column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_TimeDisplay_Get(int ReaderID, ref byte Enable, ref byte Line, ref byte Column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_DateDisplay_Set(int ReaderID, byte Enable, byte Line, byte Column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_DateDisplay_Get(int ReaderID, ref byte Enable, ref byte Line, ref byte Column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_Font_Set(int ReaderID, byte Font);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_Font_Get(int ReaderID, ref byte Font);

		/// <summary>
		/// FormPowerOn and FormRun share one six-byte layout: config, timespan, width, height, line
		/// and column.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Config_FormPowerOn_Set(int ReaderID, byte config, byte timespan, byte width, byte height, byte line, byte column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_FormPowerOn_Get(int ReaderID, ref byte config, ref byte timespan, ref byte width, ref byte height, ref byte line, ref byte column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_FormRun_Set(int ReaderID, byte config, byte timespan, byte width, byte height, byte line, byte column);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_FormRun_Get(int ReaderID, ref byte config, ref byte timespan, ref byte width, ref byte height, ref byte line, ref byte column);

		/// <summary>
		/// len is a byte, so one text block holds at most 255 bytes. The Get form returns len by
		/// ref, and the caller must size Data for it.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Config_TextPowerOn_Set(int ReaderID, byte len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_TextPowerOn_Get(int ReaderID, ref byte len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_TextRun_Set(int ReaderID, byte len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_TextRun_Get(int ReaderID, ref byte len, byte[] Data);

		/// <summary>
		/// width and height are bytes, and Data carries the image with no separate length.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_Config_ImagePowerOn_Set(int ReaderID, byte width, byte height, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_Config_ImageRun_Set(int ReaderID, byte width, byte height, byte[] Data);

		/// <summary>
		/// Data is raw bytes, so the caller picks the encoding. YW_ShowEnText takes the same shape.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ShowText(int ReaderID, byte Config, byte line, byte column, byte len, byte[] Data);

		/// <summary>
		/// FlashAddr is a uint, unlike the int addresses of YW_WriteFlash and YW_ReadFlash.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_ShowImageFromFlash(int ReaderID, byte config, byte line, byte column, byte width, byte height, uint FlashAddr);

		[DllImport("USBToken.dll")]
		public static extern int YW_ShowImage(int ReaderID, byte config, byte line, byte column, byte width, byte height, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_ShowEnText(int ReaderID, byte Config, byte line, byte column, byte len, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_ControlLCDBackLight(int ReaderID, byte Config, byte timespan);

		[DllImport("USBToken.dll")]
		public static extern int YW_ClearLCDByLine(int ReaderID, byte lines);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_SamReset(int ReaderID, byte SamIndex, ref byte DataLen, byte[] Data);

		/// <summary>
		/// KeyFrom defaults to 255 through a C# optional parameter. The default is compiled into
		/// each call site, so callers must be recompiled if it changes.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_SamInitial(int ReaderID, byte SamIndex, byte SamPrivilege, byte[] Teminate, byte[] key, byte KeyFrom = 255);

		/// <summary>
		/// OrderNo returns by ref.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_SamGetInfo(int ReaderID, byte SamIndex, byte[] Teminate, ref int OrderNo);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_Request(int ReaderID, byte[] CardNo);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_ChangeKey(int ReaderID, byte[] Oldkey, byte OldkeyFrom, byte[] Newkey, byte NewkeyFrom, byte[] CardNo);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_ReadPublicFile(int ReaderID, ref int len, byte[] data);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_WritePublicFile(int ReaderID, byte SamIndex, byte[] data);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_ReadHolderFile(int ReaderID, byte SamIndex, ref int len, byte[] data);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_WriteHolderFile(int ReaderID, byte SamIndex, byte[] data);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_ReadUserFile(int ReaderID, byte SamIndex, int Addr, int Count, ref int len, byte[] data);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_WriteUserFile(int ReaderID, byte SamIndex, int Addr, int Count, byte[] data);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_Balance(int ReaderID, ref int Value);

		/// <summary>
		/// Debit and Consume share one parameter shape: SamIndex, an int Value and two
		/// caller-supplied arrays.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_Debit(int ReaderID, byte SamIndex, int Value, byte[] Date, byte[] Result);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_Consume(int ReaderID, byte SamIndex, int Value, byte[] Date, byte[] Result);

		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_Record(int ReaderID, ref int RecordLen, byte[] transRecord);

		/// <summary>
		/// Mode defaults to 0 the same compile-time way. This call and the USBToken calls below
		/// take no ReaderID.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_EY5K_GetStatus(int Mode = 0);

		[DllImport("USBToken.dll")]
		public static extern int YW_USBToken_Set(int datalen, byte[] Data);

		[DllImport("USBToken.dll")]
		public static extern int YW_USBToken_GetKey(byte[] seed, byte[] Key);

		/// <summary>
		/// DataLen returns by ref with the count written to Data.
		/// </summary>
		[DllImport("USBToken.dll")]
		public static extern int YW_USBToken_Get(ref int DataLen, byte[] Data);

		/// <summary>
		/// The SEARCHMODE_ values go to native code as they are, so changing one changes what the
		/// reader is asked to do.
		/// </summary>
		public const byte SEARCHMODE_14443A = 65;

		public const byte SEARCHMODE_14443B = 66;

		public const byte SEARCHMODE_15693 = 49;

		public const byte SEARCHMODE_ST = 83;

		public const byte SEARCHMODE_AT88RF020 = 82;

		public const byte SEARCHMODE_TOPAZ = 84;

		public const byte SEARCHMODE_FELICA = 70;

		/// <summary>
		/// The REQUESTMODE_ constants fit the byte RequestMode of YW_RequestCard directly.
		/// </summary>
		public const byte REQUESTMODE_ALL = 82;

		public const byte REQUESTMODE_ACTIVE = 38;

		/// <summary>
		/// The SAM_BOUND_ bytes widen to the int BaudIndex of the SAM baud calls.
		/// </summary>
		public const byte SAM_BOUND_9600 = 0;

		public const byte SAM_BOUND_38400 = 1;

		/// <summary>
		/// The PASSWORD_ bytes widen to the int KeyMode of YW_KeyAuthorization.
		/// </summary>
		public const byte PASSWORD_A = 96;

		public const byte PASSWORD_B = 97;

		/// <summary>
		/// 65535 is ushort.MaxValue, with every bit set, and fits SystemCode of YW_Felica_Polling.
		/// </summary>
		public const ushort FELICA_SYSTEMCODE_WILDCARD = 65535;

		/// <summary>
		/// The FELICA_REQUESTCODE_ values fit the byte RequestCode of YW_Felica_Polling.
		/// </summary>
		public const byte FELICA_REQUESTCODE_NOREQUEST = 0;

		public const byte FELICA_REQUESTCODE_SYSTEMCODEREQUEST = 1;

		public const byte FELICA_REQUESTCODE_CPR = 2;
	}
}
