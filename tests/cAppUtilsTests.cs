/*
 * Tests the cAppUtils settings, file log and conversions, which all work on its public static
 * fields and on config.ini and Log.txt in the assembly's folder. These are shared between tests,
 * so test parallelization is turned off for the whole assembly. The INI round trip sets each named
 * field by reflection, saves, clears them, loads and expects the same values back.
 */
using System;
using System.IO;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaltaRa.Tests
{
    public class cAppUtilsTests
    {
        private static readonly string sPasta = Path.GetDirectoryName(typeof(cAppUtils).Assembly.Location);

        private static readonly string[] aDefinicoes =
        {
            "ERP", "ODBC", "UTILIZADOR_SQL", "PASSWORD_SQL", "BD", "SERVIDOR", "PATH_API", "BDSISTEMA", "UTILIZADOR_ERP",
            "PASSWORD_ERP", "CODIGO_EMPRESA", "CODEXER", "ServiceURL", "WebRequestVendas", "WebRequestCompras",
            "WebRequestInventario", "WebRequestEntradaStock", "WebRequestTransferenciaStock", "SoapVendas", "SoapCompras",
            "SoapInventario", "SoapEntradaStock", "SoapTransferenciaStock"
        };

        [Fact]
        public void pSaveIni_pLoadIni_DevolvemTodasAsDefinicoes()
        {
            // Starting without the file means the checks below see only what pSaveIni writes.
            File.Delete(Path.Combine(sPasta, "config.ini"));
            foreach (string sDefinicao in aDefinicoes)
            {
                // Each value contains '=' and ';' as well as its own setting name, so the round
                // trip also covers those characters.
                typeof(cAppUtils).GetField(sDefinicao).SetValue(null, sDefinicao + " = valor;1");
            }
            // Not the defaults (1 and true, per the next test), so loading must really read them
            // back.
            cAppUtils.iPlataforma = 2;
            cAppUtils.SendysIntegraUnidade = false;

            cAppUtils.pSaveIni();
            foreach (string sDefinicao in aDefinicoes)
            {
                typeof(cAppUtils).GetField(sDefinicao).SetValue(null, null);
            }
            cAppUtils.pLoadIni();

            foreach (string sDefinicao in aDefinicoes)
            {
                Assert.Equal(sDefinicao + " = valor;1", typeof(cAppUtils).GetField(sDefinicao).GetValue(null));
            }
            Assert.Equal(2, cAppUtils.iPlataforma);
            Assert.False(cAppUtils.SendysIntegraUnidade);
            string sIni = File.ReadAllText(Path.Combine(sPasta, "config.ini"));
            // Each password value contains its own setting name, so these checks rule out both the
            // key and the plain value appearing in the file.
            Assert.DoesNotContain("PASSWORD_SQL", sIni);
            Assert.DoesNotContain("PASSWORD_ERP", sIni);
        }

        [Fact]
        public void pLoadIni_ConfigVazio_DaOsValoresPorOmissao()
        {
            File.WriteAllText(Path.Combine(sPasta, "config.ini"), "");

            cAppUtils.pLoadIni();

            Assert.Equal(1, cAppUtils.iPlataforma);
            Assert.Equal("[YEAR]", cAppUtils.CODEXER);
            Assert.True(cAppUtils.SendysIntegraUnidade);
        }

        [Fact]
        public void pWriteLog_AcrescentaAoLog()
        {
            // The GUID makes the message unique, so finding it proves this call appended it.
            string sMensagem = "teste " + Guid.NewGuid();

            cAppUtils.pWriteLog(sMensagem);

            Assert.Contains(sMensagem, File.ReadAllText(Path.Combine(sPasta, "Log.txt")));
        }

        [Fact]
        public void Conversoes_LeemDataENumero()
        {
            Assert.Equal(new DateTime(2026, 12, 13), cAppUtils.CoverteStringData("20261213"));
            Assert.Equal(12.5, cAppUtils.ConverterUserField("12.5", "n"));
        }
    }
}
