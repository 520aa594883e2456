using System;
using System.Collections.Generic;
using System.IO;
using CardLogonClientSerive;
using Microsoft.Win32;

namespace MIREVIK.Param
{
    /// <summary>
    /// What every form of the admin program shares: the edition the service reads from the registry,
    /// the interface language, the signed-in user, and the forms' params, kept as FormName.Key=Value
    /// lines in one text file beside the program. User passwords are the params of the form "User".
    /// </summary>
    public class ZENLETECParam
    {
        public int Edition;
        public int Language;
        public string UserName = "";
        public string UserPwd = "";
        public int UserRight;

        private static string ParamFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CardLogonCommercial.ini");
        private Dictionary<string, string> Params = new Dictionary<string, string>();

        public ZENLETECParam()
        {
            object edition = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32)
                .CreateSubKey(@"Software\MIREVIK\WinLogon\WinConfig").GetValue("Edition");
            Edition = edition == null ? 0 : Convert.ToInt32(edition);
            if (File.Exists(ParamFile))
            {
                foreach (string line in File.ReadAllLines(ParamFile))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) Params[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
        }

        public string GetParam(string FormName, string Key)
        {
            string value;
            return Params.TryGetValue(FormName + "." + Key, out value) ? value : "";
        }

        public void EditParam(string FormName, string Key, string Value)
        {
            Params[FormName + "." + Key] = Value;
        }

        public void SaveParam()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> p in Params) lines.Add(p.Key + "=" + p.Value);
            File.WriteAllLines(ParamFile, lines);
        }

        /// <summary>
        /// 1 when the password is the one stored for the user; admin/admin while admin has none.
        /// </summary>
        public int UserLogon(string Name, string Pwd)
        {
            string stored = GetParam("User", Name);
            if (stored == "" && Name == "admin") stored = "admin";
            return stored != "" && stored == Pwd ? 1 : 0;
        }

        public void ChangePwd(string Name, string Pwd)
        {
            EditParam("User", Name, Pwd);
            SaveParam();
        }

        public int GetCardCount()
        {
            DataConn conn = new DataConn();
            conn.DBOpen();
            int count = conn.GetFirstIntValue("select count(*) from LogonCards");
            conn.DBClose();
            return count;
        }
    }
}
