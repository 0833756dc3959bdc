/*
 * Holds process-wide settings and integration state in static fields, loads and saves them through
 * a config.ini beside the executing assembly, and runs SQL against the ERP database over one
 * shared connection. pLoadIni must run before cDatabase.ERP_Connect, which builds its connection
 * string from the loaded fields. Whether cAppUtils.ODBC is empty picks the provider: a DSN-based
 * ODBC connection when set, otherwise an OLE DB SQLOLEDB connection from server and database.
 * Every cDatabase method except ERP_ConnectTest repeats that test, so ODBC must not change between
 * connecting and disconnecting. The cAppUtils helpers build SQL by concatenation and turn the out
 * message of the cDatabase run methods into exceptions.
 */
using System;
using System.IO;
using System.Reflection;

using MSSDUtils;

using System.Data;
using System.Data.SqlClient;

using System.Data.Odbc;
using System.Data.OleDb;

namespace CaltaRa
{
    public class cAppUtils
    {
        /// <summary>
        /// Values are set explicitly from 0 and do not line up with LogTypes, so casting one enum's
        /// value to the other gives a different ERP (ERP_PHC is 7, Log_PHC is 10).
        /// </summary>
        public enum ERPType
        {
            ERP_Eticadata13 = 0,
            ERP_Eticadata16 = 1,
            ERP_Primavera = 2,
            ERP_Sage100c = 3,
            ERP_Sendys = 4,
            ERP_Sage50c = 5,
            ERP_Primavera10 = 6,
            ERP_PHC = 7,
            ERP_Eticadata19 = 8
        }

        /// <summary>
        /// Values start at 1, unlike ERPType.
        /// </summary>
        public enum LogTypes
        {
            Log_ToPC = 1,
            Log_Eticadata13 = 2,
            Log_Eticadata16 = 3,
            Log_Primavera = 4,
            Log_Sage100c = 5,
            Log_Sendys = 6,
            Log_Sage50c = 7,
            Log_Primavera10 = 8,
            Log_Eticadata19 = 9,
            Log_PHC = 10,
            Log_Personalizado = 11
        }

        /// <summary>
        /// ERP and connection settings filled by pLoadIni and written back by pSaveIni under the
        /// same keys in section "ERP". The two password fields hold what cUtils.sysDecrypt returns
        /// on load and go through cUtils.sysEncrypt on save.
        /// </summary>
        public static string ERP;
        public static string ODBC;
        public static string UTILIZADOR_SQL;
        public static string PASSWORD_SQL;
        public static string BD;
        public static string SERVIDOR;
        public static string PATH_API;
        public static string BDSISTEMA;
        public static string UTILIZADOR_ERP;
        public static string PASSWORD_ERP;
        public static string CODIGO_EMPRESA;
        public static string CODIGO_DOCUMENTO;
        /// <summary>
        /// pLoadIni turns a missing, empty or "0" config value into 1 before converting.
        /// </summary>
        public static int iPlataforma;
        /// <summary>
        /// pLoadIni sets "[YEAR]" when the config value is empty.
        /// </summary>
        public static string CODEXER;
        public static string ServiceURL;
        public static string WebRequestVendas;
        public static string WebRequestCompras;
        public static string WebRequestInventario;
        public static string WebRequestEntradaStock;
        public static string WebRequestTransferenciaStock;
        public static string SoapVendas;
        public static string SoapCompras;
        public static string SoapInventario;
        public static string SoapEntradaStock;
        public static string SoapTransferenciaStock;
        /// <summary>
        /// pLoadIni sets true when the config value is empty.
        /// </summary>
        public static bool SendysIntegraUnidade;

        public static string sDocTipo = "";
        public static string sInternalStamp = "";
        public static string sTipoDoc = "";
        public static string sFecha = "";
        public static string sSeccao = "";
        public static string sCFType = "";
        /// <summary>
        /// AddLog concatenates this value into its INSERT without quotes as a numeric column, so it
        /// starts at "0" and an empty value would leave the VALUES list with an empty last item.
        /// </summary>
        public static string sTerminalID = "0";

        public static string sModulo = "";
        public static bool bVendas = false;
        public static bool bEncomendas = false;
        public static bool bCompras = false;
        public static bool bInternos = false;
        public static bool bStock = false;
        public static bool bTransf = false;
        public static bool bLinhaEspecial = false;
        public static bool bLinhaComentario = false;
        public static bool bLinhaPortes = false;
        public static bool bNumerosSerieGrelha = false;
        public static bool bIgnoraMargemMinima = false;

        public static DataTable dtklinhas;

        public static bool bLinha_Manter = false;

        /// <summary>
        /// Written as the integrating user by ActualizaLinhas and ActualizaLinhasContagem.
        /// </summary>
        public static string sUserIntegracao = "";
        public static string sProcessIDSelecionado = "";
        public static string sERPSelecionado = "";
        public static short iImprimeDocumento = 0;
        public static short iNumeroCopias = 0;
        public static string sNomeReport = "";

        public static bool bContinua_AT_Error = false;

        public static bool bPermiteStocksNegativos = true;

        public static DataTable dtkCabInventarios;
        public static DataTable dtkLinInventarios;

        /// <summary>
        /// Process-wide counter that CriaTabelaTemporaria increments before each use, so the first
        /// table gets suffix 001.
        /// </summary>
        public static int tblNUM = 0;

        public static string ImprimeDoc;
        public static string sTipoContagem;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL single-quoted literal,
        /// e.g. O'Neil becomes O''Neil; null is returned unchanged.
        /// </summary>
        private static string EscapeSqlText(string sValor)
        {
            if (sValor == null)
            {
                return sValor;
            }
            return sValor.Replace("'", "''");
        }

        /// <summary>
        /// Appends to Log.txt in the assembly's folder, creating it if absent, with a separator
        /// line and then the local timestamp followed by the message. The file is opened and closed
        /// on each call.
        /// </summary>
        public static void pWriteLog(string sMsg)
        {
            string sCaminho = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            StreamWriter writer = new StreamWriter(sCaminho + "\\Log.txt", true);

            writer.WriteLine("************************************************************************************************");
            writer.WriteLine(DateTime.Now.ToString() + " - " + sMsg);

            writer.Flush();
            writer.Close();
            writer.Dispose();
        }

        /// <summary>
        /// Reads every value from section "ERP" of config.ini beside the assembly. The ODBC field
        /// comes from key "OBDC", the same spelling pSaveIni writes, so both must change together.
        /// </summary>
        public static void pLoadIni()
        {
            string sCaminho = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\config.ini";


            ERP = cIniFile.sysIniReadValue(sCaminho, "ERP", "ERP");
            ODBC = cIniFile.sysIniReadValue(sCaminho, "ERP", "OBDC");
            PATH_API = cIniFile.sysIniReadValue(sCaminho, "ERP", "PATHAPI");
            SERVIDOR = cIniFile.sysIniReadValue(sCaminho, "ERP", "SERVER");
            BDSISTEMA = cIniFile.sysIniReadValue(sCaminho, "ERP", "BDSISTEMA");
            BD = cIniFile.sysIniReadValue(sCaminho, "ERP", "BD");
            UTILIZADOR_SQL = cIniFile.sysIniReadValue(sCaminho, "ERP", "USER_SQL");
            PASSWORD_SQL = cUtils.sysDecrypt(cIniFile.sysIniReadValue(sCaminho, "ERP", "PASS_SQL"));
            UTILIZADOR_ERP = cIniFile.sysIniReadValue(sCaminho, "ERP", "USER_ERP");
            PASSWORD_ERP = cUtils.sysDecrypt(cIniFile.sysIniReadValue(sCaminho, "ERP", "PASS_ERP"));
            CODIGO_EMPRESA = cIniFile.sysIniReadValue(sCaminho, "ERP", "CODIGO_EMPRESA");

            string sPlatf;

            sPlatf = cIniFile.sysIniReadValue(sCaminho, "ERP", "PLATAFORMA");
            // A null, empty or "0" platform all become "1", so iPlataforma is 1 unless the config
            // names another value.
            if (sPlatf == null || sPlatf == "" || sPlatf == "0")
            {
                sPlatf = "1";
            }
            iPlataforma = cConversions.sysStringToInt(sPlatf);
            CODEXER = cIniFile.sysIniReadValue(sCaminho, "ERP", "CODEXERCICIO");
            if (CODEXER == "")
            {
                CODEXER = "[YEAR]";
            }

            ServiceURL = cIniFile.sysIniReadValue(sCaminho, "ERP", "SERVICE_URL");

            WebRequestVendas = cIniFile.sysIniReadValue(sCaminho, "ERP", "WEBREQUESTVENDAS");
            WebRequestCompras = cIniFile.sysIniReadValue(sCaminho, "ERP", "WEBREQUESTCOMPRAS");
            WebRequestInventario = cIniFile.sysIniReadValue(sCaminho, "ERP", "WEBREQUESTINVENTARIO");
            WebRequestEntradaStock = cIniFile.sysIniReadValue(sCaminho, "ERP", "WEBREQUESTENTSTOCK");
            WebRequestTransferenciaStock = cIniFile.sysIniReadValue(sCaminho, "ERP", "WEBREQUESTTRANSF");

            SoapVendas = cIniFile.sysIniReadValue(sCaminho, "ERP", "SOAPVENDAS");
            SoapCompras = cIniFile.sysIniReadValue(sCaminho, "ERP", "SOAPCOMPRAS");
            SoapInventario = cIniFile.sysIniReadValue(sCaminho, "ERP", "SOAPINVENTARIO");
            SoapEntradaStock = cIniFile.sysIniReadValue(sCaminho, "ERP", "SOAPENTSTOCK");
            SoapTransferenciaStock = cIniFile.sysIniReadValue(sCaminho, "ERP", "SOAPTRANSF");
            // bool.Parse accepts "True" or "False" in any letter case, which is what pSaveIni
            // writes via bool.ToString; any other non-empty text throws FormatException out of
            // pLoadIni.
            if (cIniFile.sysIniReadValue(sCaminho, "ERP", "SENDYSINTUNI") == "")
            {
                SendysIntegraUnidade = true;
            }
            else
            {
                SendysIntegraUnidade = bool.Parse(cIniFile.sysIniReadValue(sCaminho, "ERP", "SENDYSINTUNI"));
            }
        }

        /// <summary>
        /// Writes every setting back under the keys pLoadIni reads, passing both passwords through
        /// cUtils.sysEncrypt so a later pLoadIni decrypts them. iPlataforma is written as its
        /// number and SendysIntegraUnidade as "True" or "False".
        /// </summary>
        public static void pSaveIni()
        {
            string sCaminho = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\config.ini";

            cIniFile.sysIniWriteValue(sCaminho, "ERP", "ERP", ERP);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "OBDC", ODBC);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "PATHAPI", PATH_API);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SERVER", SERVIDOR);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "BDSISTEMA", BDSISTEMA);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "BD", BD);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "USER_SQL", UTILIZADOR_SQL);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "PASS_SQL", cUtils.sysEncrypt(PASSWORD_SQL));
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "USER_ERP", UTILIZADOR_ERP);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "PASS_ERP", cUtils.sysEncrypt(PASSWORD_ERP));
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "CODIGO_EMPRESA", CODIGO_EMPRESA);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "PLATAFORMA", iPlataforma.ToString());
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "CODEXERCICIO", CODEXER);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SERVICE_URL", ServiceURL);

            cIniFile.sysIniWriteValue(sCaminho, "ERP", "WEBREQUESTVENDAS", WebRequestVendas);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "WEBREQUESTCOMPRAS", WebRequestCompras);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "WEBREQUESTINVENTARIO", WebRequestInventario);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "WEBREQUESTENTSTOCK", WebRequestEntradaStock);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "WEBREQUESTTRANSF", WebRequestTransferenciaStock);

            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SOAPVENDAS", SoapVendas);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SOAPCOMPRAS", SoapCompras);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SOAPINVENTARIO", SoapInventario);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SOAPENTSTOCK", SoapEntradaStock);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SOAPTRANSF", SoapTransferenciaStock);
            cIniFile.sysIniWriteValue(sCaminho, "ERP", "SENDYSINTUNI", SendysIntegraUnidade.ToString());
        }


        public static int BoolToInt(bool bVal)
        {
            int iRetorno = 0;

            if (bVal == true)
            {
                iRetorno = 1;
            }
            else
            {
                iRetorno = 0;
            }

            return iRetorno;
        }

        /// <summary>
        /// Any non-zero value, including negatives, gives true; only 0 gives false.
        /// </summary>
        public static bool IntToBool(int iVal)
        {
            bool bRetorno = false;

            if (iVal == 0)
            {
                bRetorno = false;
            }
            else
            {
                bRetorno = true;
            }

            return bRetorno;
        }

        //Gravar na log
        public static void AddLog(string sMessage, string sDetail, int iType, out string sMsg,bool bthread=false)
        {
            string sQuery;

            sMsg = "";

            DateTime dateTime = DateTime.Now;
            // The stamp is the cConversions date string followed directly by its time string and
            // is stored as LogStamp.
            string stampData = cConversions.sysDateToMSSDate(dateTime) + cConversions.sysTimeToMSSTime(dateTime, false, true);


            sQuery = "INSERT INTO u_CyneFen_Log(LogStamp,LogType,LogMessage,LogDetail,LogTerminal) VALUES('";
            try
            {
                sQuery += stampData + "'";
                sQuery += "," + iType.ToString();
                // Single quotes in message and detail are replaced by an acute accent rather than
                // doubled, so the stored text differs from the input wherever it had a quote.
                sQuery += ",'" + sMessage.Replace("'", "´") + "'";
                sQuery += ",'" + sDetail.Replace("'", "´") + "'";
                sQuery += "," + sTerminalID + ")";

                cDatabase.ERP_RunQryNoResult(sQuery, out sMsg);

                // A failed insert is turned into an exception; the catch below rethrows any
                // failure as a new Exception carrying only the message, so callers see errors only
                // as exceptions.
                if (sMsg != "")
                {
                    throw new Exception(sMsg);
                }
                // Each successful call waits 10 ms before returning.
                System.Threading.Thread.Sleep(10);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                throw new Exception(sMsg);
            }


         
        }

        /// <summary>
        /// Looks up one delivery location in v_Cynefen_Customers_DeliveryLocations by client and
        /// delivery code. When a row is found, the ref arguments are overwritten from the first
        /// row; when none is found, they keep the caller's values. A query failure throws with the
        /// provider's message.
        /// </summary>
        public static void GetDadosDescarga(ref string sDeliveryCode, ref string sClientCode, ref string sName, ref string sAddress1, ref string sAddress2, ref string sCity,
            ref string sPostalCode, ref string sPostalCodeAddress, ref string sAreaCode, ref string sCountry, ref string sCountryName)
        {
            string sSQL = "";
            string sMsg = "";

            sSQL = "";
            sSQL = sSQL + "select DeliveryCode, ClientCode, Name, Address1, Address2, City, PostalCode,";
            sSQL = sSQL + "PostalCodeAddress, AreaCode, Country, CountryName ";
            sSQL = sSQL + "from v_Cynefen_Customers_DeliveryLocations ";
            sSQL = sSQL + "WHERE ClientCode='" + EscapeSqlText(sClientCode) + "' and DeliveryCode='" + EscapeSqlText(sDeliveryCode) + "'";

            DataTable dtDescarga = cDatabase.ERP_RunQryWithResult(sSQL, out sMsg);

            if (sMsg != "")
            {
                throw new Exception(sMsg);
            }

            if (dtDescarga != null && dtDescarga.Rows.Count > 0)
            {
                // Columns are read by position, so the SELECT list order above must be kept. Index
                // 1 (ClientCode) is skipped, so sClientCode always keeps the caller's value.
                sDeliveryCode = dtDescarga.Rows[0][0].ToString();
                sName = dtDescarga.Rows[0][2].ToString();
                sAddress1 = dtDescarga.Rows[0][3].ToString();
                sAddress2 = dtDescarga.Rows[0][4].ToString();
                sCity = dtDescarga.Rows[0][5].ToString();
                sPostalCode = dtDescarga.Rows[0][6].ToString();
                sPostalCodeAddress = dtDescarga.Rows[0][7].ToString();
                sAreaCode = dtDescarga.Rows[0][8].ToString();
                sCountry = dtDescarga.Rows[0][9].ToString();
                sCountryName = dtDescarga.Rows[0][10].ToString();
            }

            dtDescarga.Dispose();

            
        }


        /// <summary>
        /// Joins two two-character pieces taken by cStrings.sysMiddle at offsets 6 and 4 and then
        /// the first four characters, separated by '/'. Convert.ToDateTime parses that text with
        /// the current culture, so the culture decides which piece is day and which is month, and
        /// text that is not a valid date throws.
        /// </summary>
        public static DateTime CoverteStringData(string sData)
        {
            return Convert.ToDateTime(cStrings.sysMiddle(sData, 6, 2) + "/" + cStrings.sysMiddle(sData, 4, 2) + "/" + cStrings.sysLeft(sData, 4));
        }


        public static object ConverterUserField(string Valor, string sTipo)
        {
            object Resultado;

            if (sTipo == "d")
            {
                Resultado = Valor;
            }
            else if (sTipo == "n")
            {
                Resultado = Convert.ToDouble(Valor.Replace(".", ","));
            }
            else
            {
                Resultado = Valor.ToString();
            }

            return Resultado;
        }

        /// <summary>
        /// Name is "#Temp", the first eight characters of cConversions.sysDateToStringStamp, "_"
        /// and the counter padded to three digits, e.g. tblNUM going from 4 to 5 gives suffix
        /// "_005". PadLeft never truncates, so past 999 the suffix has four digits. The '#' makes
        /// it a SQL Server local temporary table, visible only to the session that created it, so
        /// the inserts, updates and drop must use the same shared connection.
        /// </summary>
        public static string CriaTabelaTemporaria()
        {
            string sSQL;
            string sMsg;
            string sData;

            sMsg = "";

            DateTime dateTime = DateTime.Now;
            sData = cStrings.sysLeft(cConversions.sysDateToStringStamp(dateTime, false), 8);

            tblNUM = tblNUM + 1;

            string sNomeTabela = "#Temp" + sData + "_" + tblNUM.ToString().PadLeft(3, '0');

            sSQL = "";
            sSQL = sSQL + "CREATE TABLE " + sNomeTabela + "(StampLin nvarchar(50), Serial nvarchar(50))";

            cDatabase.ERP_RunQryNoResult(sSQL, out sMsg);

            if (sMsg != "")
            {
                throw new Exception("Erro ao criar a tabela temporaria. " + sMsg);
            }

            return sNomeTabela;
        }

        /// <summary>
        /// Table name is concatenated as given, so it must be one returned by CriaTabelaTemporaria.
        /// The table has no key, so duplicate stamps are stored twice; the IN subqueries in the
        /// update methods still match each line once. Throws without the provider's message on
        /// failure and returns an empty string on success.
        /// </summary>
        public static string InsereStampTabelaTemporaria(string StampLin, string NomeTabelaTemporaria)
        {
            string sSQL;
            string sMsg;

            sMsg = "";

            sSQL = "";
            sSQL = sSQL + "INSERT INTO " + NomeTabelaTemporaria + "(StampLin) ";
            sSQL = sSQL + "VALUES ('" + EscapeSqlText(StampLin) + "')";

            cDatabase.ERP_RunQryNoResult(sSQL, out sMsg);

            if (sMsg != "")
            {
                throw new Exception("Erro ao inserir StampLin na tabela temporaria.");
            }
            return sMsg;
        }

        /// <summary>
        /// An empty name does nothing, so a caller that never created a table can pass "". A failed
        /// drop throws without the provider's message.
        /// </summary>
        public static void EliminaTabelaTemporaria(string sNomeTabela)
        {
            string sSQL;
            string sMsg;

            sMsg = "";

            if (sNomeTabela != "")
            {
                sSQL = "";
                sSQL = sSQL + "DROP TABLE " + sNomeTabela;

                cDatabase.ERP_RunQryNoResult(sSQL, out sMsg);

                if (sMsg != "")
                {
                    throw new Exception("Erro ao eliminar a tabela temporaria.");
                }
            }
        }

        /// <summary>
        /// Marks integrated dossier lines: each row whose StampLin is in the temporary table and
        /// whose Status is 'A' gets Status 'F', Integrada 'S', the generated document stamp and
        /// key, the user, and the client's current date and time. Only 'A' rows change, so running
        /// it again on the same table leaves rows already set to 'F' alone.
        /// </summary>
        public static string ActualizaLinhas(string sDocGerado, string NomeTabelaTemporaria, string sKeyDocGerado)
        {
            string sSQL;
            string sMsg;
            string sData;
            string sHora;

            sMsg = "";

            DateTime dateTime = DateTime.Now;
            sData = cStrings.sysLeft(cConversions.sysDateToStringStamp(dateTime, false), 8);
            // Time is the first six characters of the cConversions time string; date is the first
            // eight of the date stamp.
            sHora = cStrings.sysLeft(cConversions.sysTimeToMSSTime(dateTime, false, false), 6);

            sSQL = "";
            sSQL = sSQL + "UPDATE u_Cynefen_DossierLin SET StampDocGer = '" + EscapeSqlText(sDocGerado) + "', Status = 'F', Integrada = 'S', UserIntegracao='" + EscapeSqlText(sUserIntegracao) + "' ";
            sSQL = sSQL + ", DataIntegracao = '" + sData + "', HoraIntegracao = '" + sHora + "' ";
            // The key loses its braces and is upper-cased, e.g. "{ab-12}" becomes "AB-12".
            sSQL = sSQL + ", KeyDocGerado = '" + EscapeSqlText(sKeyDocGerado.Replace("{", "").Replace("}", "").ToUpper()) + "'";
            sSQL = sSQL + " WHERE StampLin in (select StampLin FROM " + NomeTabelaTemporaria + " ) AND Status = 'A'";

            cDatabase.ERP_RunQryNoResult(sSQL, out sMsg);

            if (sMsg != "")
            {
                throw new Exception("Erro ao actualizar o estado das linhas " + sMsg);
            }
            return sMsg;
        }

        /// <summary>
        /// Marks counted stock lines in the temporary table as synchronised and closed, using the
        /// server's GETDATE() for the date. Unlike the other helpers it does not throw: it returns
        /// the provider's message, empty on success, so the caller must check it.
        /// </summary>
        public static string ActualizaLinhasContagem(string NomeTabelaTemporaria)
        {
            string sSQL;
            string sMsg;

            sMsg = "";

            sSQL = "";
            sSQL = sSQL + "UPDATE u_Cynefen_StockLines SET Syncr = 'S', Status = 'C', SyncrDate=GETDATE(), SyncrUser='" + EscapeSqlText(sUserIntegracao) + "' ";
            // Under SQL comparison rules a NULL Syncr does not satisfy Syncr<>'S', so only rows
            // whose Syncr holds a value other than 'S' are updated, together with Status 'A'.
            sSQL = sSQL + "WHERE StampLin in (select StampLin FROM " + NomeTabelaTemporaria + " ) AND Status = 'A' and Syncr<>'S'";

            cDatabase.ERP_RunQryNoResult(sSQL, out sMsg);

            return sMsg;
        }
    }
    /// <summary>
    /// Static connection state: only the ODBC or the OLE DB pair is used, chosen by whether
    /// cAppUtils.ODBC is empty. Each method reports failure through its return value and out
    /// message instead of throwing, except ERP_RollBackTransaction, which has no message.
    /// </summary>
    public class cDatabase
    {
        public static OdbcConnection ERP_OdbcDatabase;
        /// <summary>
        /// Set only by ERP_BeginTransaction; while set, each command is joined to it.
        /// </summary>
        private static OdbcTransaction ERP_OdbcTransaction;

        public static OleDbConnection ERP_OleDBDatabase;
        private static OleDbTransaction ERP_OleDBTransaction;

        /// <summary>
        /// Set true after a successful open and false after a successful close in ERP_Disconnect.
        /// </summary>
        public static bool ERP_Connected;

        /// <summary>
        /// Opens the shared connection from the cAppUtils settings, so pLoadIni (or direct
        /// assignment) must come first. Any exception, such as bad credentials or an unreachable
        /// server, returns false with its message.
        /// </summary>
        public static bool ERP_Connect(out string sMsg)
        {
            sMsg = "";
            try
            {
                if (cAppUtils.ODBC != "")
                {
                    ERP_OdbcDatabase = new OdbcConnection("Dsn=" + cAppUtils.ODBC + "; Uid=" + cAppUtils.UTILIZADOR_SQL + ";" + "Pwd=" + cAppUtils.PASSWORD_SQL + ";");
                    ERP_OdbcDatabase.Open();
                    ERP_Connected = true;
                }
                else
                {
                    ERP_OleDBDatabase = new OleDbConnection("Provider=SQLOLEDB; Data Source = " + cAppUtils.SERVIDOR + "; Initial Catalog=" + cAppUtils.BD + "; User Id=" + cAppUtils.UTILIZADOR_SQL + ";Password=" + cAppUtils.PASSWORD_SQL + ";");
                    ERP_OleDBDatabase.Open();
                    ERP_Connected = true;
                }

                return true;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Opens and closes a throwaway connection with the given settings. Its connections are
        /// local, so the shared connection stays open and in use while it runs.
        /// </summary>
        public static bool ERP_ConnectTest(string ODBC, string Utilizador, string Password, string server, string bd, out string sMsg)
        {
            sMsg = "";
            try
            {

                // The provider follows the ODBC argument, not cAppUtils.ODBC, so the result
                // reflects the passed settings independent of the stored ones.
                if (ODBC != "")
                {
                    OdbcConnection ERP_OdbcTeste = new OdbcConnection("Dsn=" + ODBC + "; Uid=" + Utilizador + ";" + "Pwd=" + Password + ";");
                    ERP_OdbcTeste.Open();
                    ERP_OdbcTeste.Close();
                }
                else
                {
                    OleDbConnection ERP_OleDBTeste = new OleDbConnection("Provider=SQLOLEDB; Data Source = " + server + "; Initial Catalog=" + bd + "; User Id=" + Utilizador + ";Password=" + Password + ";");
                    ERP_OleDBTeste.Open();
                    ERP_OleDBTeste.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Closes the connection matching cAppUtils.ODBC. The finally block clears both connection
        /// references whether or not the close succeeded, so any later command needs a fresh
        /// ERP_Connect. Returns true only when no exception was raised.
        /// </summary>
        public static bool ERP_Disconnect(out string sMsg)
        {
            sMsg = "";

            try
            {
                if (cAppUtils.ODBC != "")
                {
                    ERP_OdbcDatabase.Close();
                }
                else
                {
                    ERP_OleDBDatabase.Close();
                }

                ERP_Connected = false;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
            }
            finally
            {
                if (ERP_OdbcDatabase != null)
                {
                    ERP_OdbcDatabase = null;
                }
                if (ERP_OleDBDatabase != null)
                {
                    ERP_OleDBDatabase = null;
                }
            }
            return (sMsg == "");
        }

        /// <summary>
        /// Runs a statement with a 30 * 60 = 1800-second timeout, inside the open transaction if
        /// any. The affected-row count is discarded. Any exception, including one from a connection
        /// that was never opened, returns false with its message.
        /// </summary>
        public static bool ERP_RunQryNoResult(string sSQL, out string sMsg)
        {
            try
            {
                sMsg = "";
                if (cAppUtils.ODBC != "")
                {
                    OdbcCommand ERP_OdbcCommand = ERP_OdbcDatabase.CreateCommand();

                    if (ERP_OdbcTransaction != null)
                    {
                        ERP_OdbcCommand.Transaction = ERP_OdbcTransaction;
                    }
                    ERP_OdbcCommand.CommandTimeout = 30 * 60;
                    ERP_OdbcCommand.CommandText = sSQL;
                    ERP_OdbcCommand.ExecuteNonQuery();
                }
                else
                {
                    OleDbCommand ERP_OleDbCommand = ERP_OleDBDatabase.CreateCommand();

                    if (ERP_OleDBTransaction != null)
                    {
                        ERP_OleDbCommand.Transaction = ERP_OleDBTransaction;
                    }
                    ERP_OleDbCommand.CommandText = sSQL;
                    ERP_OleDbCommand.CommandTimeout = 30 * 60;
                    ERP_OleDbCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads every row of the result into a new DataTable, inside the open transaction if any,
        /// with the same 1800-second timeout. Success returns a table, possibly with zero rows.
        /// Failure returns null with the message in sMsg, so callers should check sMsg before using
        /// the table.
        /// </summary>
        public static DataTable ERP_RunQryWithResult(string sSQL, out string sMsg)
        {
            sMsg = "";
            DataTable dt = new DataTable();

            try
            {
                if (cAppUtils.ODBC != "")
                {

                    OdbcCommand ERP_OdbcCommand = ERP_OdbcDatabase.CreateCommand();

                    if (ERP_OdbcTransaction != null)
                    {
                        ERP_OdbcCommand.Transaction = ERP_OdbcTransaction;
                    }
                    ERP_OdbcCommand.CommandText = sSQL;
                    ERP_OdbcCommand.CommandTimeout = 30 * 60;

                    OdbcDataReader dr = ERP_OdbcCommand.ExecuteReader();

                    dt.Load(dr);
                    dr.Close();
                    dr.Dispose();
                    dr = null;
                }
                else
                {
                    OleDbCommand ERP_OleDbCommand = ERP_OleDBDatabase.CreateCommand();

                    if (ERP_OleDBTransaction != null)
                    {
                        ERP_OleDbCommand.Transaction = ERP_OleDBTransaction;
                    }
                    ERP_OleDbCommand.CommandText = sSQL;
                    ERP_OleDbCommand.CommandTimeout = 30 * 60;
                    OleDbDataReader dr = ERP_OleDbCommand.ExecuteReader();
                    dt.Load(dr);
                    dr.Close();
                    ERP_OleDbCommand.Dispose();
                }

                return dt;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Only one transaction is held per provider; the statements and queries sent through
        /// ERP_RunQryNoResult and ERP_RunQryWithResult join it.
        /// </summary>
        public static bool ERP_BeginTransaction(out string sMsg)
        {
            sMsg = "";
            try
            {
                if (cAppUtils.ODBC != "")
                {
                    // The stored transaction is what the run methods attach to each new command.
                    ERP_OdbcTransaction = ERP_OdbcDatabase.BeginTransaction();
                }
                else
                {
                    ERP_OleDBTransaction = ERP_OleDBDatabase.BeginTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Commits the transaction for the provider chosen by cAppUtils.ODBC. If none was begun,
        /// the null field throws, which is caught and returned as false with its message.
        /// </summary>
        public static bool ERP_CommitTransaction(out string sMsg)
        {
            sMsg = "";
            try
            {
                if (cAppUtils.ODBC != "")
                {
                    ERP_OdbcTransaction.Commit();
                }
                else
                {
                    ERP_OleDBTransaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Any failure, including no transaction having been begun, returns false with no message.
        /// </summary>
        public static bool ERP_RollBackTransaction()
        {
            try
            {
                if (cAppUtils.ODBC != "")
                {
                    ERP_OdbcTransaction.Rollback();
                }
                else
                {
                    ERP_OleDBTransaction.Rollback();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
