/*
 * Two modes from the command line. "config" with a DSN, SQL user and password saves them to the
 * INI and tests a login with them. Two codes look up a client's delivery location in the ERP, then
 * print and log it. Exit code 0 means success, 2 wrong arguments and 1 any exception, whose
 * message is printed and written to the file log.
 */
using System;

using CaltaRa;

namespace Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string sMsg;

            // UTF-8 without a byte-order mark, so redirected output does not start with BOM bytes.
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            try
            {
                // Loaded first, so that pSaveIni in config mode writes the stored values of the
                // other settings back along with the three new ones.
                cAppUtils.pLoadIni();
                if (args.Length == 4 && args[0] == "config")
                {
                    cAppUtils.ODBC = args[1];
                    cAppUtils.UTILIZADOR_SQL = args[2];
                    cAppUtils.PASSWORD_SQL = args[3];
                    // Saved before the login test, so a failed login still leaves the new settings
                    // in the INI.
                    cAppUtils.pSaveIni();
                    if (!cDatabase.ERP_ConnectTest(args[1], args[2], args[3], cAppUtils.SERVIDOR, cAppUtils.BD, out sMsg))
                    {
                        throw new Exception("O login falhou: " + sMsg);
                    }
                    Console.WriteLine("Definições gravadas; o login funciona.");
                    return 0;
                }
                if (args.Length != 2)
                {
                    Console.WriteLine("Uso: Example.exe config <DSN> <utilizador> <password>  |  Example.exe <ClientCode> <DeliveryCode>");
                    return 2;
                }

                string sClientCode = args[0];
                string sDeliveryCode = args[1];
                // They stay null when no row matches, because GetDadosDescarga then leaves its ref
                // arguments as they came; a null sName marks "not found" below.
                string sName = null, sAddress1 = null, sAddress2 = null, sCity = null, sPostalCode = null;
                string sPostalCodeAddress = null, sAreaCode = null, sCountry = null, sCountryName = null;

                if (!cDatabase.ERP_Connect(out sMsg))
                {
                    throw new Exception(sMsg);
                }
                // The delivery code comes before the client code in this call.
                cAppUtils.GetDadosDescarga(ref sDeliveryCode, ref sClientCode, ref sName, ref sAddress1, ref sAddress2, ref sCity,
                    ref sPostalCode, ref sPostalCodeAddress, ref sAreaCode, ref sCountry, ref sCountryName);

                string sResultado = sName == null
                    ? "Nenhum local de descarga " + sDeliveryCode + " para o cliente " + sClientCode + "."
                    : "Local de descarga " + sDeliveryCode + " do cliente " + sClientCode + ": " + sName + ", " + sAddress1 + " " + sAddress2
                        + ", " + sPostalCode + " " + sPostalCodeAddress + ", " + sCity + ", " + sCountryName;
                Console.WriteLine(sResultado);
                cAppUtils.AddLog("Consulta de local de descarga", sResultado, (int)cAppUtils.LogTypes.Log_ToPC, out sMsg);
                cDatabase.ERP_Disconnect(out sMsg);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                cAppUtils.pWriteLog(ex.Message);
                return 1;
            }
        }
    }
}
