/*
 * Tests the 730 result services (codes 22 to 25) end to end. Each test first sends a 730 file
 * through the PrescrizioneTests helpers to get a protocol. It then runs the program with that
 * protocol and checks the text output and the files it saves. Saved archives are read back with
 * the Zip helper, and a second run through EseguiConAperto checks the output when the target file
 * name is passed that way. An unknown protocol must yield an error list and no file.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests do not interleave with
    /// the other classes marked with the same collection.
    /// </summary>
    [Collection("Servizi")]
    public class Esiti730Tests
    {
        /// <summary>
        /// Returns the text of the archive's first entry only, since the checks expect a single
        /// entry; an archive with no entries makes the indexer throw.
        /// </summary>
        static string Zip(string percorso)
        {
            using (ZipArchive zip = ZipFile.OpenRead(percorso))
            using (StreamReader lettore = new StreamReader(zip.Entries[0].Open()))
                return lettore.ReadToEnd();
        }

        [Fact]
        public void DettaglioErrori730_salva_lo_zip_delle_righe_scartate_o_scrive_gli_errori()
        {
            string protocollo = PrescrizioneTests.Protocollo(PrescrizioneTests.Invia730(Esecuzione.Cartella()));
            // A fresh folder for the result, separate from the one used to send, so the saved zip
            // and the later existence checks concern this run only.
            string cartella = Esecuzione.Cartella();
            string uscita = Esecuzione.EseguiIn(cartella, 22, "PinCode=1234567890", "Protocollo=" + protocollo, "Opzionale1=", "Opzionale2=", "Opzionale3=");
            Assert.StartsWith("[22]\r\nEsitoChiamata=0\r\nFileCsv=" + cartella + "\\FileCsv.zip\r\n", uscita);
            // The 730 send yields exactly one rejected row: row 3 of the file, reported with its
            // content and the reason, under a header line.
            Assert.Equal("Protocollo;Riga;Contenuto;Errore\r\n" + protocollo + ";3;01234567890,2026-11-05,1,A102,ERRATO,FC,1;codice fiscale non valido\r\n", Zip(Path.Combine(cartella, "FileCsv.zip")));
            // Passing FileCsv.zip to EseguiConAperto makes the output go straight from the result
            // code to the next section, with no FileCsv line.
            Assert.StartsWith("[22]\r\nEsitoChiamata=0\r\n[", Esecuzione.EseguiConAperto("FileCsv.zip", cartella, 22, "PinCode=1234567890", "Protocollo=" + protocollo, "Opzionale1=", "Opzionale2=", "Opzionale3="));

            cartella = Esecuzione.Cartella();
            // Protocol 99 is unknown, so the result code is 1 with error E02, and no zip is left
            // in the new folder.
            uscita = Esecuzione.EseguiIn(cartella, 22, "PinCode=1234567890", "Protocollo=99", "Opzionale1=", "Opzionale2=", "Opzionale3=");
            Assert.StartsWith("[22]\r\nEsitoChiamata=1\r\n[ELENCOERRORI0]\r\nCodice=E02\r\n", uscita);
            Assert.False(File.Exists(Path.Combine(cartella, "FileCsv.zip")));
        }

        [Fact]
        public void RicevutaPdf730_salva_la_ricevuta_dell_invio()
        {
            string protocollo = PrescrizioneTests.Protocollo(PrescrizioneTests.Invia730(Esecuzione.Cartella()));
            string cartella = Esecuzione.Cartella();
            string uscita = Esecuzione.EseguiIn(cartella, 23, "PinCode=1234567890", "Protocollo=" + protocollo, "Opzionale1=", "Opzionale2=", "Opzionale3=");
            Assert.StartsWith("[23]\r\nEsitoChiamata=0\r\nFilePdf=" + cartella + "\\FilePdf.pdf\r\n", uscita);
            string pdf = File.ReadAllText(Path.Combine(cartella, "FilePdf.pdf"));
            Assert.StartsWith("%PDF", pdf);
            // The receipt is written as text starting with %PDF. Its counts (23 sent, 22 accepted,
            // 1 error) match the single rejected row seen by the detail test.
            Assert.Contains("Ricevuta protocollo " + protocollo + " file spese.csv", pdf);
            Assert.Contains("inviati 23, accolti 22, errori 1", pdf);
            Assert.StartsWith("[23]\r\nEsitoChiamata=0\r\n[INFO]", Esecuzione.EseguiConAperto("FilePdf.pdf", cartella, 23, "PinCode=1234567890", "Protocollo=" + protocollo, "Opzionale1=", "Opzionale2=", "Opzionale3="));
            Assert.Contains("[ELENCOERRORI0]\r\nCodice=E02\r\n", Esecuzione.Esegui(23, "PinCode=1234567890", "Protocollo=99", "Opzionale1=", "Opzionale2=", "Opzionale3="));
        }

        [Fact]
        public void ReportMensile730_salva_lo_zip_degli_invii_del_mese()
        {
            string protocollo = PrescrizioneTests.Protocollo(PrescrizioneTests.Invia730(Esecuzione.Cartella()));
            string cartella = Esecuzione.Cartella();
            // The month comes from the current clock, so the send made at the start of this test
            // falls in the extracted month. This service answers with CodEsitoChiamata and FileCSV
            // instead of the EsitoChiamata and FileCsv used by codes 22 and 23.
            string uscita = Esecuzione.EseguiIn(cartella, 24, "PinCode=1234567890", "CodiceAsl=101", "CodiceRegione=080", "CodiceSSA=654321", "CfProprietario=PRPPRP60A01H501A",
                "AnnoMese=" + DateTime.Now.ToString("yyyyMM"), "TipoEstrazione=1", "Opzionale1=", "Opzionale2=", "Opzionale3=");
            Assert.StartsWith("[24]\r\nCodEsitoChiamata=0\r\nFileCSV=" + cartella + "\\FileCsv.zip\r\n", uscita);
            Assert.Contains(protocollo + ";spese.csv;", Zip(Path.Combine(cartella, "FileCsv.zip")));
            Assert.Contains(";23;22;1\r\n", Zip(Path.Combine(cartella, "FileCsv.zip")));
            Assert.StartsWith("[24]\r\nCodEsitoChiamata=0\r\n[", Esecuzione.EseguiConAperto("FileCsv.zip", cartella, 24, "PinCode=1234567890", "CodiceAsl=101", "CodiceRegione=080", "CodiceSSA=654321",
                "CfProprietario=PRPPRP60A01H501A", "AnnoMese=" + DateTime.Now.ToString("yyyyMM"), "TipoEstrazione=1", "Opzionale1=", "Opzionale2=", "Opzionale3="));
        }

        [Fact]
        public void InterrogazionePuntuale730_trova_il_documento_inviato()
        {
            string protocollo = PrescrizioneTests.Protocollo(PrescrizioneTests.Invia730(Esecuzione.Cartella()));
            string[] righe = { "PinCode=1234567890", "CodiceAsl=", "CodiceRegione=", "CodiceSSA=", "CfProprietario=PRPPRP60A01H501A", "PIva=01234567890", "DataEmissione=2026-11-04", "Dispositivo=1", "NumDocumento=A101", "Opzionale1=", "Opzionale2=", "Opzionale3=" };
            string uscita = Esecuzione.Esegui(25, righe);
            // The fiscal document id joins PIva, DataEmissione, Dispositivo and NumDocumento with
            // hyphens.
            Assert.StartsWith("[25]\r\nCodEsitoChiamata=0\r\nIdDocumentoFiscale=01234567890-2026-11-04-1-A101\r\n", uscita);
            Assert.Contains("TipoSpesa=FC\r\nImporto=40", uscita);
            Assert.Contains("Protocollo=", uscita);
            // Index 8 is the NumDocumento line, so reordering the array breaks this swap; an
            // unknown document number gives error E03.
            righe[8] = "NumDocumento=Z999";
            Assert.Contains("[ELENCOERRORI0]\r\nCodice=E03\r\n", Esecuzione.Esegui(25, righe));
        }
    }
}
