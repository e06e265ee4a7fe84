/*
 * Runs the console program end to end for the prescription and 730-expense operations and checks
 * its text output: bracketed section headers followed by Key=Value lines, each ended by CRLF.
 * Invio and Invia730 build the input for a run, and Nre and Protocollo cut single values out of
 * the output so a later run in the same test can reuse them. Where the output alone proves too
 * little, the tests read back from WsStub the request stored under an Nre. Tests that write or
 * check files use a folder from Esecuzione.Cartella.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, and RecuperoAutorizzazioneTests is in
    /// the same collection, so tests that read or change WsStub state do not overlap.
    /// </summary>
    [Collection("Servizi")]
    public class PrescrizioneTests
    {
        const string Medico = "MDCMDC70A01H501X";

        // InviaPrescritto: 38 righe fisse, poi blocchi di 20 righe per prescrizione.
        static string[] Invio(string cf, string tipoPrescrizione, int blocchi)
        {
            // The two empty keys become blank lines, which keeps each later key at its fixed
            // position in the 38-line header.
            string[] chiaviFisse = { "PinCode", "CfMedico1", "CfMedico2", "CodRegione", "CodASLAo", "CodStruttura", "CodSpecializzazione", "", "", "Nre", "TipoRic", "CodiceAss",
                "CognNome", "Indirizzo", "OscuramDati", "NumTessSasn", "SocNavigaz", "TipoPrescrizione", "RicettaInterna", "CodEsenzione", "NonEsente", "Reddito", "CodDiagnosi",
                "DescrizioneDiagnosi", "DataCompilazione", "TipoVisita", "DispReg", "ProvAssistito", "AslAssistito", "IndicazionePrescr", "Altro", "ClassePriorita",
                "StatoEstero", "IstituzCompetente", "NumIdentPers", "NumIdentTess", "DataNascitaEstero", "DataScadTessera" };
            // Keys missing from this map are written with an empty value, for example "Nre=".
            Dictionary<string, string> valori = new Dictionary<string, string> { { "PinCode", "1234567890" }, { "CfMedico1", Medico }, { "CodRegione", "080" },
                { "CodiceAss", cf }, { "TipoPrescrizione", tipoPrescrizione }, { "CognNome", "ROSSI MARIO" }, { "DataCompilazione", "2026-12-01" } };
            List<string> righe = new List<string>();
            foreach (string chiave in chiaviFisse) righe.Add(chiave == "" ? "" : chiave + "=" + (valori.ContainsKey(chiave) ? valori[chiave] : ""));
            string[] chiaviBlocco = { "CodProdPrest", "DescrProdPrest", "CodGruppoEquival", "DescrGruppoEquival", "TestoLibero", "DescrTestoLiberoNote", "NonSost", "MotivazNote",
                "CodMotivazione", "NotaProd", "Quantita", "Prescrizione1", "Prescrizione2", "CodCatalogoPrescr", "TipoAccesso", "NumeroNota", "CondErogabilita",
                "ApproprPrescrittiva", "Patologia", "NumeroSedute" };
            // Each block value is its key plus the block number, such as "CodProdPrest2" for block
            // 2, so a test can tell which block a stored field came from; with blocchi = 2 the
            // array has 38 + 40 = 78 lines.
            for (int b = 1; b <= blocchi; b++)
                foreach (string chiave in chiaviBlocco) righe.Add(chiave + "=" + chiave + b);
            return righe.ToArray();
        }

        /// <summary>
        /// Takes the text after the first "Nre=" up to the next CRLF; the 4 skips the length of
        /// "Nre=".
        /// </summary>
        static string Nre(string uscita)
        {
            int inizio = uscita.IndexOf("Nre=") + 4;
            return uscita.Substring(inizio, uscita.IndexOf("\r\n", inizio) - inizio);
        }

        [Fact]
        public void InviaPrescritto_invia_tutti_i_blocchi_e_salva_il_promemoria()
        {
            string cartella = Esecuzione.Cartella();
            string uscita = Esecuzione.EseguiIn(cartella, 11, Invio("BNCLRA85C41F205P", "P", 2));
            Assert.StartsWith("[11]\r\nNre=080A4", uscita);
            Assert.Contains("CodEsitoInserimento=0000\r\n", uscita);
            Assert.Contains("Messaggio=Ricevute 2 prescrizioni\r\n", uscita);
            // The reminder path is the run folder joined with a backslash, and the file must begin
            // with the PDF header "%PDF".
            Assert.Contains("[PROMEMORIA]\r\nFlagPromemoria=0\r\nPromemoriaPdf=" + cartella + "\\Promemoria.pdf\r\n", uscita);
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(cartella, "Promemoria.pdf")));
            // Index 1 is the second block; for type "P" the product code and free text reach the
            // service, while the equivalence group is left null.
            var prodotto = WsStub.Prescritti.Cerca(Nre(uscita)).Richiesta.ElencoDettagliPrescrizioni[1];
            Assert.Equal("CodProdPrest2", prodotto.codProdPrest);
            Assert.Equal("TestoLibero2", prodotto.testoLibero);
            Assert.Equal("NumeroSedute2", prodotto.numsedute);
            Assert.Null(prodotto.codGruppoEquival);
            // This second run goes through EseguiConAperto with Promemoria.pdf in the same folder.
            // It asserts that the insertion still returns 0000 while the output has no
            // [PROMEMORIA] section.
            uscita = Esecuzione.EseguiConAperto("Promemoria.pdf", cartella, 11, Invio("BNCLRA85C41F205P", "P", 1));
            Assert.Contains("CodEsitoInserimento=0000\r\n", uscita);
            Assert.DoesNotContain("[PROMEMORIA]", uscita);
        }

        [Fact]
        public void InviaPrescritto_non_P_manda_il_gruppo_di_equivalenza_e_senza_assistito_da_errore()
        {
            // Type "F" is the reverse of the "P" case above: the equivalence group and product
            // note are sent and the product code stays null.
            string uscita = Esecuzione.Esegui(11, Invio("BNCLRA85C41F205P", "F", 1));
            var farmaco = WsStub.Prescritti.Cerca(Nre(uscita)).Richiesta.ElencoDettagliPrescrizioni[0];
            Assert.Equal("CodGruppoEquival1", farmaco.codGruppoEquival);
            Assert.Equal("NotaProd1", farmaco.notaProd);
            Assert.Null(farmaco.codProdPrest);
            string cartella = Esecuzione.Cartella();
            // An empty patient code yields error 4010, and no reminder file is created in the
            // folder.
            uscita = Esecuzione.EseguiIn(cartella, 11, Invio("", "P", 1));
            Assert.Contains("[ERRORI0]\r\nCodEsito=4010\r\n", uscita);
            Assert.False(File.Exists(Path.Combine(cartella, "Promemoria.pdf")));
        }

        [Fact]
        public void VisualizzaPrescritto_mostra_le_prescrizioni_inviate()
        {
            string nre = Nre(Esecuzione.Esegui(11, Invio("BNCLRA85C41F205P", "P", 2)));
            string uscita = Esecuzione.Esegui(10, "PinCode=1234567890", "Nre=" + nre, "CfMedico=" + Medico);
            Assert.StartsWith("[10]\r\nNre=" + nre + "\r\nCfMedico1=" + Medico + "\r\n", uscita);
            Assert.Contains("CodiceAss=BNCLRA85C41F205P\r\nCognNome=ROSSI MARIO\r\n", uscita);
            Assert.Contains("[DETTAGLIO0]\r\nCodProdPrest=CodProdPrest1\r\n", uscita);
            Assert.Contains("[DETTAGLIO1]\r\nCodProdPrest=CodProdPrest2\r\n", uscita);
            // An Nre that was never sent yields 4020.
            Assert.Contains("[ERRORI0]\r\nCodEsito=4020\r\n", Esecuzione.Esegui(10, "PinCode=1234567890", "Nre=080A49999999999", "CfMedico=" + Medico));
        }

        [Fact]
        public void AnnullaPrescritto_annulla_una_volta_sola()
        {
            string nre = Nre(Esecuzione.Esegui(11, Invio("BNCLRA85C41F205P", "P", 1)));
            string uscita = Esecuzione.Esegui(12, "PinCode=1234567890", "Nre=" + nre, "CfMedico=" + Medico);
            Assert.StartsWith("[12]\r\nNre=" + nre + "\r\nCodEsitoAnnullamento=0000\r\n", uscita);
            // After cancellation the view reports StatoProcesso=5, and a second cancellation of
            // the same Nre fails with 4030.
            Assert.Contains("StatoProcesso=5\r\n", Esecuzione.Esegui(10, "PinCode=1234567890", "Nre=" + nre, "CfMedico=" + Medico));
            Assert.Contains("[ERRORI0]\r\nCodEsito=4030\r\n", Esecuzione.Esegui(12, "PinCode=1234567890", "Nre=" + nre, "CfMedico=" + Medico));
        }

        [Fact]
        public void ElencoRicette_elenca_le_ricette_dell_assistito_nel_periodo()
        {
            // This patient code appears in no other test of this file, so the first listed Nre can
            // only be the one just sent.
            string nre = Nre(Esecuzione.Esegui(11, Invio("GLLGNN90D15L219K", "P", 1)));
            // The period is today only; the expected match uses today rather than the fixed
            // DataCompilazione that Invio sends.
            string oggi = DateTime.Now.ToString("yyyy-MM-dd");
            string[] righe = { "PinCode=1234567890", "CodiceRegioneErogatore=080", "CodiceAslErogatore=101", "CodiceSsaErogatore=654321", "CfAssistito=GLLGNN90D15L219K", "Nre=", "DataPeriodoDal=" + oggi, "DataPeriodoAl=" + oggi, "StatoRicetta=", "TipoData=1" };
            string uscita = Esecuzione.Esegui(14, righe);
            Assert.StartsWith("[14]\r\nCodEsitoElencoRicette=0000\r\n[ELENCONRE0]\r\nNre=" + nre + "\r\n", uscita);
            Assert.Contains("StatoRicetta=1\r\n", uscita);
            // Indexes 6 and 7 are the DataPeriodoDal and DataPeriodoAl lines; a period with no
            // prescriptions yields 5070.
            righe[6] = "DataPeriodoDal=2001-01-01"; righe[7] = "DataPeriodoAl=2001-12-31";
            Assert.Contains("[ERRORI0]\r\nCodEsito=5070\r\n", Esecuzione.Esegui(14, righe));
        }

        [Fact]
        public void InterrogaNREUtilizzati_riporta_gli_nre_del_medico()
        {
            string nre = Nre(Esecuzione.Esegui(11, Invio("BNCLRA85C41F205P", "P", 1)));
            string uscita = Esecuzione.Esegui(13, "PinCode=1234567890", "CodRegione=080", "Nre=" + nre, "CodLotto=", "CfMedico=" + Medico, "CfAssistito=", "TipoPrescr=", "DataCompilazioneRicettaDal=", "DataCompilazioneRicettaAl=");
            Assert.StartsWith("[13]\r\nCodEsitoInterrogaNreUtilizzati=0000\r\n[ELENCONRE0]\r\nNre=" + nre + "\r\nCfMedico=" + Medico + "\r\nTipoPrescrizione=P\r\n", uscita);
            // An unknown Nre with an empty doctor code yields 4040.
            Assert.Contains("[ERRORI0]\r\nCodEsito=4040\r\n", Esecuzione.Esegui(13, "PinCode=1234567890", "CodRegione=080", "Nre=080A49999999999", "CodLotto=", "CfMedico=", "CfAssistito=", "TipoPrescr=", "DataCompilazioneRicettaDal=", "DataCompilazioneRicettaAl="));
        }

        public static string Invia730(string cartella)
        {
            // The file has 23 rows, and only the third has an invalid patient code, which matches
            // nInviati=23, nAccolti=22 and nErrori=1 below; ASCII bytes are 57 + 57 + 43 + 20×57 =
            // 1297.
            File.WriteAllText(Path.Combine(cartella, "spese.csv"), "01234567890;2026-11-03;1;A100;RSSMRA80A01H501U;SR;12.50\r\n01234567890;2026-11-04;1;A101;VRDLGI75B02F205Z;FC;40.00\r\n01234567890;2026-11-05;1;A102;ERRATO;FC;1\r\n"
                // Da 768 byte il client manda il file in una parte MTOM a sé (xop:Include).
                + string.Concat(Enumerable.Range(100, 20).Select(n => "01234567890;2026-11-06;1;B" + n + ";RSSMRA80A01H501U;SR;10.00\r\n")));
            return Esecuzione.EseguiIn(cartella, 20, "NomeFileAllegato=" + Path.Combine(cartella, "spese.csv"), "PincodeInvianteCifrato=1234567890", "CodiceAsl=101", "CodiceRegione=080", "CodiceSSA=654321", "CfProprietario=PRPPRP60A01H501A", "Opzionale1=", "Opzionale2=", "Opzionale3=");
        }

        public static string Protocollo(string uscita)
        {
            // The 11 skips the length of "Protocollo=", and the value ends at the next CRLF.
            int inizio = uscita.IndexOf("Protocollo=") + 11;
            return uscita.Substring(inizio, uscita.IndexOf("\r\n", inizio) - inizio);
        }

        [Fact]
        public void InvioTelematico730_invia_il_file_della_cartella_e_l_esito_lo_riporta()
        {
            string uscita = Invia730(Esecuzione.Cartella());
            Assert.StartsWith("[20]\r\nProtocollo=", uscita);
            // The full path was sent, but the output reports only the bare file name, together
            // with the 1297-byte size computed in Invia730.
            Assert.Contains("NomeFileAllegato=spese.csv\r\nDimensioneFileAllegato=1297\r\nCodEsito=000\r\n", uscita);
            string protocollo = Protocollo(uscita);
            Assert.Equal(17, protocollo.Length);

            uscita = Esecuzione.Esegui(21, "PinCode=1234567890", "DataInizio=", "DataFine=", "Protocollo=" + protocollo);
            Assert.StartsWith("[21]\r\nEsitoChiamata=0\r\n", uscita);
            Assert.Contains("[ELENCOESITI0]\r\nProtocollo=" + protocollo + "\r\n", uscita);
            Assert.Contains("nInviati=23\r\nnAccolti=22\r\nnWarnings=0\r\nnErrori=1\r\n", uscita);
            // An unknown protocol yields an error list whose first code is E01.
            Assert.Contains("[ELENCOERRORI0]\r\nCodice=E01\r\n", Esecuzione.Esegui(21, "PinCode=1234567890", "DataInizio=", "DataFine=", "Protocollo=99"));
        }

        [Fact]
        public void InvioTelematico730_senza_file_scrive_il_blocco()
        {
            string cartella = Esecuzione.Cartella();
            string uscita = Esecuzione.EseguiIn(cartella, 20, "NomeFileAllegato=" + Path.Combine(cartella, "manca.csv"), "PincodeInvianteCifrato=1234567890", "CodiceAsl=", "CodiceRegione=", "CodiceSSA=", "CfProprietario=", "Opzionale1=", "Opzionale2=", "Opzionale3=");
            // A missing file produces a [BLOCCO] section in place of the operation header, and the
            // message quotes the full path.
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=Il file da inviare (" + Path.Combine(cartella, "manca.csv") + ") è inesistente\r\n", uscita);
        }
    }
}
