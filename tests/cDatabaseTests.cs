/*
 * Integration tests for cDatabase and the database parts of cAppUtils, run against the ODBC DSN
 * CaltaRa. xUnit builds a new instance for each test. The constructor connects and empties the
 * four tables the tests use, and Dispose disconnects, so each test starts connected with empty
 * tables. Insere writes fixture rows directly on the open ERP connection, and Consulta reads
 * through ERP_RunQryWithResult and requires an empty error message.
 */
using System;
using System.Data;
using System.Data.Odbc;

using Xunit;

namespace CaltaRa.Tests
{
    public class cDatabaseTests : IDisposable
    {
        public cDatabaseTests()
        {
            string sMsg;

            cAppUtils.ODBC = "CaltaRa";
            cAppUtils.UTILIZADOR_SQL = "caltara";
            cAppUtils.PASSWORD_SQL = "caltara";
            Assert.True(cDatabase.ERP_Connect(out sMsg), sMsg);
            foreach (string sTabela in new[] { "u_CyneFen_Log", "v_Cynefen_Customers_DeliveryLocations", "u_Cynefen_DossierLin", "u_Cynefen_StockLines" })
            {
                Insere("DELETE FROM " + sTabela);
            }
        }

        public void Dispose()
        {
            string sMsg;

            cDatabase.ERP_Disconnect(out sMsg);
        }

        /// <summary>
        /// ODBC parameters bind by position, so the "?" name is ignored and aValores must follow
        /// the order of the ? markers.
        /// </summary>
        private static void Insere(string sSQL, params object[] aValores)
        {
            using (OdbcCommand cmd = cDatabase.ERP_OdbcDatabase.CreateCommand())
            {
                cmd.CommandText = sSQL;
                foreach (object oValor in aValores)
                {
                    cmd.Parameters.AddWithValue("?", oValor);
                }
                cmd.ExecuteNonQuery();
            }
        }

        private static DataTable Consulta(string sSQL)
        {
            string sMsg;
            DataTable dt = cDatabase.ERP_RunQryWithResult(sSQL, out sMsg);

            // ERP_RunQryWithResult signals success with an empty message; on failure it returns
            // null and puts the error in sMsg, as a later test shows.
            Assert.Equal("", sMsg);
            return dt;
        }

        [Fact]
        public void Ligacao_DesligaETestaOLogin()
        {
            string sMsg;

            // Server and database are passed empty here, and the login still succeeds.
            Assert.True(cDatabase.ERP_ConnectTest("CaltaRa", "caltara", "caltara", "", "", out sMsg), sMsg);
            Assert.Single(Consulta("SELECT 1").Rows);
            Assert.True(cDatabase.ERP_Disconnect(out sMsg), sMsg);
            Assert.False(cDatabase.ERP_ConnectTest("CaltaRa", "caltara", "errada", "", "", out sMsg));
            Assert.Contains("Access denied", sMsg);
            // Leaves the connection open again, as the constructor did, before Dispose
            // disconnects.
            Assert.True(cDatabase.ERP_Connect(out sMsg), sMsg);
        }

        [Fact]
        public void Consultas_DevolvemLinhasOuAMensagemDeErro()
        {
            string sMsg;

            // A failing statement returns false and the driver's message, which names the missing
            // table.
            Assert.False(cDatabase.ERP_RunQryNoResult("DELETE FROM TabelaQueNaoExiste", out sMsg));
            Assert.Contains("TabelaQueNaoExiste", sMsg);
            Assert.Null(cDatabase.ERP_RunQryWithResult("SELECT * FROM TabelaQueNaoExiste", out sMsg));
            Assert.Contains("TabelaQueNaoExiste", sMsg);
            Insere("INSERT INTO u_Cynefen_StockLines(StampLin) VALUES (?)", "S1");
            Assert.Equal("S1", Consulta("SELECT StampLin FROM u_Cynefen_StockLines").Rows[0][0]);
        }

        [Fact]
        public void Transaccao_RollBackDescartaECommitGuarda()
        {
            string sMsg;
            string sInsere = "INSERT INTO u_Cynefen_StockLines(StampLin) VALUES ('T1')";

            Assert.True(cDatabase.ERP_BeginTransaction(out sMsg), sMsg);
            Assert.True(cDatabase.ERP_RunQryNoResult(sInsere, out sMsg), sMsg);
            // The uncommitted row is already visible to the query inside the open transaction;
            // after the rollback the table is empty again.
            Assert.Single(Consulta("SELECT StampLin FROM u_Cynefen_StockLines").Rows);
            Assert.True(cDatabase.ERP_RollBackTransaction());
            Assert.Empty(Consulta("SELECT StampLin FROM u_Cynefen_StockLines").Rows);

            Assert.True(cDatabase.ERP_BeginTransaction(out sMsg), sMsg);
            Assert.True(cDatabase.ERP_RunQryNoResult(sInsere, out sMsg), sMsg);
            Assert.True(cDatabase.ERP_CommitTransaction(out sMsg), sMsg);
            Assert.Single(Consulta("SELECT StampLin FROM u_Cynefen_StockLines").Rows);
        }

        [Fact]
        public void AddLog_GuardaUmaLinhaSemApostrofos()
        {
            string sMsg;

            // AddLog stores the apostrophe as an acute accent, so "O'Neil" comes back as "O´Neil",
            // and it stores the log type as its integer value.
            cAppUtils.AddLog("Cliente O'Neil", "detalhe", (int)cAppUtils.LogTypes.Log_Sendys, out sMsg);

            DataTable dt = Consulta("SELECT LogType, LogMessage FROM u_CyneFen_Log");
            Assert.Single(dt.Rows);
            Assert.Equal((int)cAppUtils.LogTypes.Log_Sendys, Convert.ToInt32(dt.Rows[0][0]));
            Assert.Equal("Cliente O´Neil", dt.Rows[0][1]);
        }

        [Fact]
        public void GetDadosDescarga_PreencheComALinhaOuDeixaComoVeio()
        {
            // The eleven values follow the order of GetDadosDescarga's ref arguments: delivery
            // code, client code, name, two address lines, city, postal code, sPostalCodeAddress,
            // area code, country and country name.
            Insere("INSERT INTO v_Cynefen_Customers_DeliveryLocations VALUES (?,?,?,?,?,?,?,?,?,?,?)",
                "D1", "C1", "Nome", "Morada 1", "Morada 2", "Porto", "4000-001", "Porto", "22", "PT", "Portugal");
            string[] aArgs = { "D1", "C1", "", "", "", "", "", "", "", "", "" };

            cAppUtils.GetDadosDescarga(ref aArgs[0], ref aArgs[1], ref aArgs[2], ref aArgs[3], ref aArgs[4], ref aArgs[5],
                ref aArgs[6], ref aArgs[7], ref aArgs[8], ref aArgs[9], ref aArgs[10]);

            Assert.Equal(new[] { "D1", "C1", "Nome", "Morada 1", "Morada 2", "Porto", "4000-001", "Porto", "22", "PT", "Portugal" }, aArgs);

            // D2 has no row, so the prefilled values "a" to "i" must come back unchanged rather
            // than cleared.
            aArgs = new[] { "D2", "C1", "a", "b", "c", "d", "e", "f", "g", "h", "i" };
            cAppUtils.GetDadosDescarga(ref aArgs[0], ref aArgs[1], ref aArgs[2], ref aArgs[3], ref aArgs[4], ref aArgs[5],
                ref aArgs[6], ref aArgs[7], ref aArgs[8], ref aArgs[9], ref aArgs[10]);

            Assert.Equal(new[] { "D2", "C1", "a", "b", "c", "d", "e", "f", "g", "h", "i" }, aArgs);
        }

        [Fact]
        public void ActualizaLinhas_MarcaSoAsLinhasListadasEmAberto()
        {
            string sMsg;

            // L1 is open (A) and will be listed, L2 will be listed but is already F, and L3 is
            // open but not listed; only L1 should change.
            foreach (string[] aLinha in new[] { new[] { "L1", "A" }, new[] { "L2", "F" }, new[] { "L3", "A" } })
            {
                Insere("INSERT INTO u_Cynefen_DossierLin(StampLin, Status) VALUES (?,?)", aLinha[0], aLinha[1]);
            }
            Assert.True(cDatabase.ERP_RunQryNoResult("CREATE TEMPORARY TABLE TempLinhas(StampLin nvarchar(50), Serial nvarchar(50))", out sMsg), sMsg);
            cAppUtils.InsereStampTabelaTemporaria("L1", "TempLinhas");
            cAppUtils.InsereStampTabelaTemporaria("L2", "TempLinhas");
            // ActualizaLinhas takes the UserIntegracao value from this static field; an empty
            // string returned means success.
            cAppUtils.sUserIntegracao = "integrador";

            Assert.Equal("", cAppUtils.ActualizaLinhas("DOC1", "TempLinhas", "{ab12-cd}"));

            DataTable dt = Consulta("SELECT StampLin, StampDocGer, Status, Integrada, UserIntegracao, DataIntegracao, HoraIntegracao, KeyDocGerado FROM u_Cynefen_DossierLin ORDER BY StampLin");
            Assert.Equal(new object[] { "L1", "DOC1", "F", "S", "integrador", DateTime.Now.ToString("yyyyMMdd") }, new ArraySegment<object>(dt.Rows[0].ItemArray, 0, 6));
            // HoraIntegracao is six characters long, and the key "{ab12-cd}" is stored without
            // braces and in upper case as "AB12-CD".
            Assert.Equal(6, dt.Rows[0][6].ToString().Length);
            Assert.Equal("AB12-CD", dt.Rows[0][7]);
            // L2 keeps a null StampDocGer because it was already F, and L3 keeps Status A because
            // it was not listed.
            Assert.Equal(DBNull.Value, dt.Rows[1][1]);
            Assert.Equal("A", dt.Rows[2][2]);
            cAppUtils.EliminaTabelaTemporaria("TempLinhas");
            // After EliminaTabelaTemporaria the table is gone, so querying it fails and returns
            // null.
            Assert.Null(cDatabase.ERP_RunQryWithResult("SELECT * FROM TempLinhas", out sMsg));
        }

        [Fact]
        public void ActualizaLinhasContagem_MarcaSoAsLinhasListadasPorSincronizar()
        {
            string sMsg;

            // S1 is open (A), unsynced (N) and listed. S2 is listed but already synced. S3 is
            // listed and differs from S1 only in Status C. S4 is not listed. Only S1 should be
            // marked.
            foreach (string[] aLinha in new[] { new[] { "S1", "A", "N" }, new[] { "S2", "A", "S" }, new[] { "S3", "C", "N" }, new[] { "S4", "A", "N" } })
            {
                Insere("INSERT INTO u_Cynefen_StockLines(StampLin, Status, Syncr) VALUES (?,?,?)", aLinha[0], aLinha[1], aLinha[2]);
            }
            Assert.True(cDatabase.ERP_RunQryNoResult("CREATE TEMPORARY TABLE TempContagem(StampLin nvarchar(50), Serial nvarchar(50))", out sMsg), sMsg);
            foreach (string sStamp in new[] { "S1", "S2", "S3" })
            {
                cAppUtils.InsereStampTabelaTemporaria(sStamp, "TempContagem");
            }
            cAppUtils.sUserIntegracao = "contador";

            Assert.Equal("", cAppUtils.ActualizaLinhasContagem("TempContagem"));

            DataTable dt = Consulta("SELECT StampLin, Syncr, Status, SyncrUser, SyncrDate FROM u_Cynefen_StockLines WHERE SyncrUser IS NOT NULL");
            Assert.Single(dt.Rows);
            // The marked line gets Syncr S, Status C, the user from sUserIntegracao and a date
            // value in SyncrDate.
            Assert.Equal(new object[] { "S1", "S", "C", "contador" }, new ArraySegment<object>(dt.Rows[0].ItemArray, 0, 4));
            Assert.IsType<DateTime>(dt.Rows[0][4]);
        }
    }
}
