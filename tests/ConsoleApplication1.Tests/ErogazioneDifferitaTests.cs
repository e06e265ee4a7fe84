/*
 * Tests the deferred dispensing services by code: 5 sends a header and detail blocks, 8 returns a
 * monthly zipped CSV, 7 suspends and 6 cancels. Each test checks the WsLibOutput.ini text and, for
 * sends, suspensions and cancellations, the record the stub keeps in
 * WsStub.RicettaDifferita.Differiti under the Nre. Every test uses its own Nre because that store
 * and the hosted server last for the whole "Servizi" collection. Invio and Nre build the input
 * lines that Esecuzione writes to WsLibInput.ini.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class ErogazioneDifferitaTests
    {
        /// <summary>
        /// The four lines that open every request; the builders copy it into a new list, so the
        /// array itself is never changed.
        /// </summary>
        static readonly string[] Struttura = { "PinCode=1234567890", "CodiceRegioneErogatore=090", "CodiceAslErogatore=202", "CodiceSsaErogatore=777777" };

        // InviaErogatoDiff: 44 righe di testata, poi blocchi di 43 righe di dettaglio.
        static string[] Invio(string nre, string tipoErogazioneSpec, int blocchi)
        {
            List<string> righe = new List<string>(Struttura);
            righe.AddRange(new[] { "", "NumSegnalazioneAnomalia=", "Nre=" + nre, "CfMedico1=MDCMDC70A01H501X", "CfAssistito=VRDLGI75B02F205Z" });
            while (righe.Count < 44) righe.Add("");
            righe[30] = "PrescrizioneFruita=1"; righe[31] = "TipoErogazioneSpec=" + tipoErogazioneSpec; righe[32] = "Ticket=1.00";
            righe[33] = "QuotaFissa=5.00"; righe[34] = "Franchigia=0"; righe[35] = "GalDirChiamAltro="; righe[37] = "DataSpedizione=2026-12-01";
            // 43 keys, one per detail line of a block; the empty entry becomes an empty line.
            string[] chiavi = { "CodProdPrest", "DescrProdPrest", "CodGruppoEquival", "DescrGruppoEquival", "DescrTestoLiberoNote", "nonSost", "MotivazNote", "NotaProd",
                "Quantita", "Prescrizione1", "Prescrizione2", "CodProdPrestErog", "DescrProdPrestErog", "FlagErog", "MotivazSostProd", "Targa", "DichTargaDoppia", "CodBranca",
                "TipoErogazioneFarm", "Prezzo", "TicketConfezione", "DiffGenerico", "QuantitaErogata", "DataIniErog", "DataFineErog", "PrezzoRimborso", "OnereProd",
                "ScontoSSN", "ExtraScontoIndustria", "ExtraScontoPayback", "ExtraScontoDL31052010", "CodPresidio", "CodReparto", "CodCatalogoPrescr", "", "CodCatalogoErog",
                "GaranziaTempiMax", "DataPrenotazione", "DispFust1", "DispFust2", "DispFust3", "DispFust4", "DispFust5" };
            for (int b = 1; b <= blocchi; b++)
                foreach (string chiave in chiavi) righe.Add(chiave == "" ? "" : chiave + "=" + chiave + b);
            return righe.ToArray();
        }

        static string[] Nre(string nre, string ultima)
        {
            // Struttura, a blank line, Nre, CfAssistito and one service-specific last line.
            return new List<string>(Struttura) { "", "Nre=" + nre, "CfAssistito=VRDLGI75B02F205Z", ultima }.ToArray();
        }

        [Fact]
        public void InviaErogatoDiff_invia_tutti_i_blocchi_che_il_resoconto_mensile_riporta()
        {
            string uscita = Esecuzione.Esegui(5, Invio("0901A4000000501", "", 2));
            Assert.Contains("Nre=0901A4000000501\r\n", uscita);
            Assert.Contains("CodEsitoInserimento=0000\r\n", uscita);
            Assert.Contains("Messaggio=Ricevute 2 prestazioni differite\r\n", uscita);
            // Dettagli[1] is block 2; with an empty TipoErogazioneSpec the stored detail keeps
            // Targa and DispFust5 and has no CodBranca.
            var farmaco = WsStub.RicettaDifferita.Differiti["0901A4000000501"].Dettagli[1];
            Assert.Equal("Targa2", farmaco.targa);
            Assert.Equal("DispFust52", farmaco.dispFust5);
            Assert.Null(farmaco.codBranca);

            string cartella = Esecuzione.Cartella();
            // The current month as yyyyMM, so the report covers the send made just above.
            List<string> report = new List<string>(Struttura) { "AnnoMese=" + DateTime.Now.ToString("yyyyMM") };
            uscita = Esecuzione.EseguiIn(cartella, 8, report.ToArray());
            // The zip path is written as the folder joined with a backslash.
            Assert.StartsWith("[8]\r\nCodEsitoVisualizzazione=0000\r\nFileCSV=" + cartella + "\\FileCsv.zip\r\n", uscita);
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(cartella, "FileCsv.zip")))
            using (StreamReader lettore = new StreamReader(zip.Entries[0].Open()))
            {
                string csv = lettore.ReadToEnd();
                Assert.Contains("0901A4000000501;D", csv);
                Assert.Contains(";VRDLGI75B02F205Z;", csv);
                Assert.Contains(";CodProdPrestErog2;DescrProdPrestErog2;QuantitaErogata2;Prezzo2;inviato\r\n", csv);
            }
            string errata = Esecuzione.Cartella();
            // A malformed AnnoMese gives 9999 with error 5060 and leaves no zip in the folder.
            Assert.StartsWith("[8]\r\nCodEsitoVisualizzazione=9999\r\n[ERRORI0]\r\nCodEsito=5060\r\n", Esecuzione.EseguiIn(errata, 8, new List<string>(Struttura) { "AnnoMese=2026-1" }.ToArray()));
            Assert.False(File.Exists(Path.Combine(errata, "FileCsv.zip")));
        }

        [Fact]
        public void InviaErogatoDiff_specialistica_manda_i_campi_della_prestazione()
        {
            Esecuzione.Esegui(5, Invio("0901A4000000502", "S", 1));
            // With TipoErogazioneSpec=S the detail keeps the branch and catalogue fields and has
            // no Targa.
            var prestazione = WsStub.RicettaDifferita.Differiti["0901A4000000502"].Dettagli[0];
            Assert.Equal("CodBranca1", prestazione.codBranca);
            Assert.Equal("CodCatalogoErog1", prestazione.codCatalogoErog);
            Assert.Null(prestazione.targa);
        }

        [Fact]
        public void SospendiErogato_sospende_il_differito_e_l_nre_sconosciuto_da_errore()
        {
            Esecuzione.Esegui(5, Invio("0901A4000000503", "", 1));
            // TipoOperazione=1 on a sent Nre answers 0000 and marks the record sospeso; an Nre
            // never sent gives 5050.
            Assert.StartsWith("[7]\r\nCodEsitoSospensione=0000\r\n", Esecuzione.Esegui(7, Nre("0901A4000000503", "TipoOperazione=1")));
            Assert.Equal("sospeso", WsStub.RicettaDifferita.Differiti["0901A4000000503"].Stato);
            Assert.Contains("[ERRORI0]\r\nCodEsito=5050\r\n", Esecuzione.Esegui(7, Nre("0901A4000000599", "TipoOperazione=1")));
        }

        [Fact]
        public void AnnullaErogatoDiff_annulla_il_differito()
        {
            Esecuzione.Esegui(5, Invio("0901A4000000504", "", 1));
            // The IdRicetta for the cancel request is read from the stub's record of the send.
            string id = WsStub.RicettaDifferita.Differiti["0901A4000000504"].IdRicetta;
            List<string> righe = new List<string>(Struttura) { "", "IdRicetta=" + id, "Nre=0901A4000000504", "CfAssistito=VRDLGI75B02F205Z", "CodiceAnnullamentoDiff=X" };
            string uscita = Esecuzione.Esegui(6, righe.ToArray());
            Assert.StartsWith("[6]\r\nIdRicetta=" + id + "\r\nNre=0901A4000000504\r\n", uscita);
            Assert.Contains("CodEsitoAnnullamento=0000\r\n", uscita);
            // Repeating the same cancellation gives error 5040.
            Assert.Contains("[ERRORI0]\r\nCodEsito=5040\r\n", Esecuzione.Esegui(6, righe.ToArray()));
        }
    }
}
