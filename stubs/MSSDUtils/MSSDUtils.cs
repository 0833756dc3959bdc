// Stand-in for the maker's MSSDUtils utility library, which no registry serves. It holds only the
// members that CaltaRa calls; the INI work is done by the ini-parser-netstandard package and the
// encryption by AES with a fixed key of this stand-in's own.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using IniParser;
using IniParser.Model;

namespace MSSDUtils
{
    public class cIniFile
    {
        public static string sysIniReadValue(string sFicheiro, string sSeccao, string sChave)
        {
            if (!File.Exists(sFicheiro))
            {
                return "";
            }
            IniData dtIni = new FileIniDataParser().ReadFile(sFicheiro, Encoding.UTF8);

            return dtIni[sSeccao]?[sChave] ?? "";
        }

        public static void sysIniWriteValue(string sFicheiro, string sSeccao, string sChave, string sValor)
        {
            FileIniDataParser parser = new FileIniDataParser();
            IniData dtIni = File.Exists(sFicheiro) ? parser.ReadFile(sFicheiro, Encoding.UTF8) : new IniData();

            dtIni.Sections.AddSection(sSeccao);
            dtIni[sSeccao][sChave] = sValor ?? "";
            parser.WriteFile(sFicheiro, dtIni, Encoding.UTF8);
        }
    }

    public class cUtils
    {
        private static readonly byte[] aChave = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("MSSDUtils stand-in"));
        private static readonly byte[] aVector = new byte[16];

        public static string sysEncrypt(string sTexto)
        {
            if (string.IsNullOrEmpty(sTexto))
            {
                return "";
            }
            byte[] aTexto = Encoding.UTF8.GetBytes(sTexto);

            using (Aes aes = Aes.Create())
            {
                return Convert.ToBase64String(aes.CreateEncryptor(aChave, aVector).TransformFinalBlock(aTexto, 0, aTexto.Length));
            }
        }

        public static string sysDecrypt(string sTexto)
        {
            if (string.IsNullOrEmpty(sTexto))
            {
                return "";
            }
            byte[] aTexto = Convert.FromBase64String(sTexto);

            using (Aes aes = Aes.Create())
            {
                return Encoding.UTF8.GetString(aes.CreateDecryptor(aChave, aVector).TransformFinalBlock(aTexto, 0, aTexto.Length));
            }
        }
    }

    public class cConversions
    {
        public static int sysStringToInt(string sTexto)
        {
            int iNumero;

            int.TryParse(sTexto, out iNumero);
            return iNumero;
        }

        public static string sysDateToMSSDate(DateTime dtData)
        {
            return dtData.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static string sysTimeToMSSTime(DateTime dtData, bool bSeparador, bool bMilissegundos)
        {
            return dtData.ToString((bSeparador ? "HH:mm:ss" : "HHmmss") + (bMilissegundos ? "fff" : ""), CultureInfo.InvariantCulture);
        }

        public static string sysDateToStringStamp(DateTime dtData, bool bHora)
        {
            return dtData.ToString(bHora ? "yyyyMMddHHmmss" : "yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }

    public class cStrings
    {
        public static string sysLeft(string sTexto, int iComprimento)
        {
            return sTexto.Substring(0, Math.Min(iComprimento, sTexto.Length));
        }

        public static string sysMiddle(string sTexto, int iInicio, int iComprimento)
        {
            return sTexto.Substring(iInicio, Math.Min(iComprimento, sTexto.Length - iInicio));
        }
    }
}
