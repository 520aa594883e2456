/*
 * Wraps registry access under HKEY_LOCAL_MACHINE using three keys. A record key holds the last
 * card event's values, a config key holds binary card data named by card number, and a settings
 * key holds integer options. Each method opens the base key itself, reads or writes one key, and
 * turns any exception into a neutral result: false, an empty string, null or zero. ReadRecordSave
 * polls the record values through GetRecordDateTime and GetValue, then removes them with
 * ClearValues once they are stored.
 */
using System;
using Microsoft.Win32;

namespace CardLogonClientSerive
{
    class CardReg
    {


        /// <summary>
        /// Record key: holds the string values CardNo, DateTime, Result and UserName, plus binary
        /// values named by card number that WriteValue writes.
        /// </summary>
        static string SoftKey = @"Software\MIREVIK\WinLogon\Record";
        static string WinKey = @"Software\MIREVIK\WinLogon\WinConfig";
        static string CardKey = @"Software\MIREVIK\WinLogon\Config";

        public static bool WriteValue(string CardNo, byte[] Data)
        {
            bool result = false;
            // Choosing the view by OS bitness makes a 32-bit build read the same native keys as a
            // 64-bit one, instead of the redirected 32-bit view.
            RegistryKey rg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                // CreateSubKey opens the key for writing and creates it if absent, so the first
                // write needs no setup.
                RegistryKey kg = rg.CreateSubKey(SoftKey);
                kg.SetValue(CardNo, Data, RegistryValueKind.Binary);
                kg.Close();
                result = true;
            }
            catch
            {


            }
            return result;

        }
        /// <summary>
        /// Each value is deleted independently, so a value that is already missing only makes that
        /// DelValue return false, and the remaining deletes still run.
        /// </summary>
        public static void ClearValues()
        {
            DelValue("CardNo");
            DelValue("DateTime");
            DelValue("Result");
            DelValue("UserName");
        }
        public static string GetRecordDateTime()
        {
            return CardReg.GetValue("DateTime");
        }
        public static bool DelValue(string ValueName)
        {
            bool result = false;
            RegistryKey rg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                RegistryKey kg = rg.CreateSubKey(SoftKey);

                // DeleteValue throws when the value does not exist; that lands in the catch and
                // yields false.
                kg.DeleteValue(ValueName);
                kg.Close();
                result = true;
            }
            catch
            {


            }
            return result;
        }
        public static string GetValue(string ValueName)
        {
            RegistryKey rg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                RegistryKey kg = rg.CreateSubKey(SoftKey);
                object t = kg.GetValue(ValueName);
                kg.Close();
                if (t == null)
                {
                    // A missing value and any failure both return an empty string, so callers test
                    // with IsNullOrWhiteSpace rather than for null.
                    return "";
                }
                return Convert.ToString(t);
            }
            catch
            {
                return "";
            }

        }
        public static byte[] GetbytesValue(string CardNo)
        {
            RegistryKey rg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                // Card data comes from the config key, not from the record key that WriteValue
                // uses.
                RegistryKey kg = rg.CreateSubKey(CardKey);
                lg.Add(String.Format("GetValue(CardNo)={0}", CardNo));
                object t = kg.GetValue(CardNo);
                kg.Close();
                if (t == null)
                {
                    return null;
                }
                // The cast throws if the value is not binary; the catch logs the exception and
                // returns null, which DecodeAllBytes rejects.
                return (byte[])t;
            }
            catch(Exception e)
            {
                lg.Add(e.ToString());

                return null;
            }

        }
        public static int GetUMonValue()
        {
            RegistryKey rg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                RegistryKey kg = rg.CreateSubKey(WinKey);
                object t = kg.GetValue("UMon");
                kg.Close();
                if (t == null)
                {
                    return 0;
                }
                // Convert.ToInt32 accepts a DWORD or a numeric string; anything else throws and
                // yields 0.
                return Convert.ToInt32(t);
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Reads three integers from the settings key, each defaulting to 0 when absent.
        /// </summary>
        public static void GetValue(out int Edition,out int OutofTime, out int CardLeave)
        {
            RegistryKey rg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            try
            {
                RegistryKey kg = rg.CreateSubKey(WinKey);
                object t1 = kg.GetValue("Edition");
                if (t1 == null)
                {
                    Edition = 0;
                }
                else
                {
                    Edition = Convert.ToInt32(t1);
                }
               object t2 = kg.GetValue("OutofTime");
               if (t2 == null)
               {
                   OutofTime = 0;
               }
               else
               {
                   OutofTime = Convert.ToInt32(t2);
               }
               object t3 = kg.GetValue("CardLeave");
               kg.Close();
               if (t3 == null)
               {
                   CardLeave = 0;
               }
               else
               {
                   CardLeave = Convert.ToInt32(t3);
               }

               
            }
            catch
            {
                // One failure resets all three outputs, including any already read, and every path
                // still assigns each out parameter.
                Edition = 0;
                OutofTime = 0;
                CardLeave = 0;
            }

        }

    }
}
