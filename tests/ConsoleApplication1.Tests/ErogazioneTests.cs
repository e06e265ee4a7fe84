/*
 * Tests the dispensing services by code: 3 sends a header and detail blocks, 1 shows a
 * prescription and saves Promemoria.pdf, 2 releases it and 4 cancels a send, plus a run with the
 * substitute server stopped. Some tests chain calls on one Nre, such as send then view or view
 * then release, and read what WsStub.Archivio.Erogati stored. Each test uses its own Nre because
 * that store and the hosted server last for the whole "Servizi" collection.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class ErogazioneTests
    {
        static string[] Testata(string nre, params string[] altre)
        {
            // Seven opening lines with the Nre, then any service-specific lines.
            List<string> righe = new List<string> { "PinCode=1234567890", "CodiceRegioneErogatore=080", "CodiceAslErogatore=101", "CodiceSsaErogatore=654321", "", "Nre=" + nre, "CfAssistito=RSSMRA80A01H501U" };
            righe.AddRange(altre);
            return righe.ToArray();
        }

        // InviaErogato: 19 righe di testata, poi blocchi di 32 righe di dettaglio.
        static string[] Invio(string nre, string tipoErogazioneSpec, int blocchi)
        {
            // The seven Testata lines plus these twelve make the 19-line header.
            List<string> righe = new List<string>(Testata(nre, "TipoOperazione=1", "PrescrizioneFruita=1", "TipoErogazioneSpec=" + tipoErogazioneSpec, "Ticket=2.00",
                "QuotaFissa=10.00", "Franchigia=0", "GalDirChiamAltro=", "", "DataSpedizione=2026-12-01", "", "", ""));
            // 32 keys, one per detail line of a block.
            string[] chiavi = { "CodProdPrest", "CodGruppoEquival", "DescrTestoLiberoNote", "CodProdPrestErog", "DescrProdPrestErog", "FlagErog", "MotivazSostProd", "Targa",
                "DichTargaDoppia", "CodBranca", "TipoErogazioneFarm", "Prezzo", "TicketConfezione", "DiffGenerico", "QuantitaErogata", "DataIniErog", "DataFineErog",
                "PrezzoRimborso", "OnereProd", "ScontoSSN", "ExtraScontoIndustria", "ExtraScontoPayback", "ExtraScontoDL31052010", "CodPresidio", "CodReparto",
                "CodCatalogoPrescr", "CodCatalogoErog", "GaranziaTempiMax", "DataPrenotazione", "DispFust1", "DispFust2", "DispFust3" };
            for (int b = 1; b <= blocchi; b++)
                foreach (string chiave in chiavi)
                    righe.Add(chiave + "=" + (chiave == "Prezzo" ? b + "0.00" : chiave == "TicketConfezione" ? b + ".50" : chiave == "DiffGenerico" ? "0" : chiave + b));
            return righe.ToArray();
        }

        [Fact]
        public void InviaErogato_invia_tutti_i_blocchi_e_scrive_il_ticket()
        {
            string uscita = Esecuzione.Esegui(3, Invio("0801A4000000301", "", 2));
            Assert.StartsWith("[3]\r\nNre=0801A4000000301\r\n", uscita);
            Assert.Contains("CodEsitoInserimento=0000\r\n", uscita);
            Assert.Contains("Messaggio=Ricevute 2 prestazioni\r\n", uscita);
            // 6.00 equals Ticket 2.00 plus the TicketConfezione values 1.50 and 2.50 of the two
            // blocks.
            Assert.Contains("[DATITICKET]\r\nCalcoloEffettuato=0\r\nTicketTotale=6.00\r\n", uscita);
            // The second block comes back with ProgrPresc=2.
            Assert.Contains("CodProdPrestErog=CodProdPrestErog2\r\nProgrPresc=2\r\nTicketConfezione=2.50\r\n", uscita);
            WsLib.wsInvioErogato.dettaglioPrescrizioneInvioErogatoType farmaco = WsStub.Archivio.Erogati["0801A4000000301"].Dettagli[1];
            Assert.Equal("Targa2", farmaco.targa);
            Assert.Null(farmaco.codBranca);
        }

        [Fact]
        public void InviaErogato_specialistica_manda_i_campi_della_prestazione_senza_ticket()
        {
            string uscita = Esecuzione.Esegui(3, Invio("0801A4000000302", "S", 1));
            Assert.Contains("CodEsitoInserimento=0000\r\n", uscita);
            Assert.DoesNotContain("[DATITICKET]", uscita);
            // With TipoErogazioneSpec=S there is no ticket section, and the stored detail has
            // CodBranca and CodReparto but no Targa.
            WsLib.wsInvioErogato.dettaglioPrescrizioneInvioErogatoType prestazione = WsStub.Archivio.Erogati["0801A4000000302"].Dettagli[0];
            Assert.Equal("CodBranca1", prestazione.codBranca);
            Assert.Equal("CodReparto1", prestazione.codReparto);
            Assert.Null(prestazione.targa);
        }

        [Fact]
        public void VisualizzaErogato_mostra_quanto_inviato_e_salva_il_promemoria()
        {
            Esecuzione.Esegui(3, Invio("0801A4000000303", "", 2));
            string cartella = Esecuzione.Cartella();
            // A fresh folder lets the test predict the Promemoria.pdf path written in the output.
            string uscita = Esecuzione.EseguiIn(cartella, 1, Testata("0801A4000000303", "TipoOperazione=1"));
            Assert.StartsWith("[1]\r\nNre=0801A4000000303\r\n", uscita);
            Assert.Contains("CodiceAss=RSSMRA80A01H501U\r\n", uscita);
            Assert.Contains("StatoProcesso=3\r\n", uscita);
            // After a send, the view reports StatoProcesso=3 and shows the dispensed code
            // CodProdPrestErog2 as CodProdPrest.
            Assert.Contains("[DETTAGLIO1]\r\nStatoPresc=3\r\nCodProdPrest=CodProdPrestErog2\r\n", uscita);
            Assert.Contains("[PROMEMORIA]\r\nFlagPromemoria=0\r\nPromemoriaPdf=" + cartella + "\\Promemoria.pdf\r\n", uscita);
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(cartella, "Promemoria.pdf")));
            // With Promemoria.pdf held open without sharing, the view still writes its output but
            // leaves out the PROMEMORIA section.
            uscita = Esecuzione.EseguiConAperto("Promemoria.pdf", cartella, 1, Testata("0801A4000000303", "TipoOperazione=1"));
            Assert.StartsWith("[1]\r\nNre=0801A4000000303\r\n", uscita);
            Assert.DoesNotContain("[PROMEMORIA]", uscita);
        }

        [Fact]
        public void VisualizzaErogato_con_nre_sconosciuto_scrive_gli_errori_senza_promemoria()
        {
            string cartella = Esecuzione.Cartella();
            // An Nre the stub does not know gives 5010 and no PDF.
            string uscita = Esecuzione.EseguiIn(cartella, 1, Testata("X1", "TipoOperazione=1"));
            Assert.Contains("[ERRORI0]\r\nCodEsito=5010\r\n", uscita);
            Assert.DoesNotContain("[PROMEMORIA]", uscita);
            Assert.False(File.Exists(Path.Combine(cartella, "Promemoria.pdf")));
        }

        [Fact]
        public void RilascioErogato_rilascia_solo_la_ricetta_presa_in_carico()
        {
            // A view with TipoOperazione=1 comes first; the release with TipoOperazione=3 then
            // succeeds once, and a second release gives 5030.
            Esecuzione.Esegui(1, Testata("0801A4000000304", "TipoOperazione=1"));
            string uscita = Esecuzione.Esegui(2, Testata("0801A4000000304", "TipoOperazione=3"));
            Assert.StartsWith("[2]\r\nNre=0801A4000000304\r\n", uscita);
            Assert.Contains("CodEsitoVisualizzazione=0000\r\n", uscita);
            Assert.Contains("[ERRORI0]\r\nCodEsito=5030\r\n", Esecuzione.Esegui(2, Testata("0801A4000000304", "TipoOperazione=3")));
        }

        [Fact]
        public void AnnullaErogato_annulla_l_erogato_inviato()
        {
            Esecuzione.Esegui(3, Invio("0801A4000000305", "", 1));
            string uscita = Esecuzione.Esegui(4, Testata("0801A4000000305", "CodiceAnnullamento=AN1"));
            Assert.StartsWith("[4]\r\nNre=0801A4000000305\r\n", uscita);
            Assert.Contains("CodEsitoAnnullamento=0000\r\n", uscita);
            // After the cancellation, viewing the same Nre reports StatoProcesso=5; an unknown Nre
            // gives 5040.
            Assert.Contains("StatoProcesso=5\r\n", Esecuzione.Esegui(1, Testata("0801A4000000305", "TipoOperazione=1")));
            Assert.Contains("[ERRORI0]\r\nCodEsito=5040\r\n", Esecuzione.Esegui(4, Testata("0801A4000000399", "CodiceAnnullamento=AN1")));
        }

        [Fact]
        public void Senza_server_il_lavoro_scrive_il_blocco()
        {
            // Stops the shared server; finally restarts it on port 8732, the port ServerOspitato
            // uses, so the later tests of the collection reach it again.
            WsStub.ServerSostitutivo.Ferma();
            try
            {
                Assert.StartsWith("[BLOCCO]\r\nMessaggio=", Esecuzione.Esegui(4, Testata("0801A4000000306", "CodiceAnnullamento=AN1")));
            }
            finally
            {
                WsStub.ServerSostitutivo.Avvia(8732);
            }
        }
    }
}
