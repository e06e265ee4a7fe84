/*
 * Tests the AIFA therapeutic plan services and the password services. A plan is sent with code 61
 * from a piano.xml written in the run folder, and its protocol is read back with Valore. The plan
 * is then listed (63), viewed as a zip (60) and cancelled (62). A second send, made while the
 * earlier PDF is held open, checks the output when the PDF cannot be saved. The password tests run
 * as a given user through EseguiCome and check the codes of 30 and 31 and the stored password.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class PianiPasswordTests
    {
        const string Medico = "PNTMDC65B12H501Q";

        static string Trasmetti(string cartella, string argomento)
        {
            // Writes piano.xml with the argument inside it, so the viewed zip can be compared
            // against it. The three empty strings are blank lines of the request and stay in
            // place.
            File.WriteAllText(Path.Combine(cartella, "piano.xml"), "<piano argomento=\"" + argomento + "\"/>");
            return Esecuzione.EseguiIn(cartella, 61, "NomeFileAllegato=piano.xml", "Argomento=" + argomento, "PinCode=1234567890", "CfMedico=" + Medico, "CodRegione=080", "CodASLAo=101",
                "CodStruttura=1", "CodSpecializzazione=", "TipoOperazione=1", "NumProtocollo=", "", "", "", "Chiave=", "Tipo=", "Valore=");
        }

        static string Valore(string uscita, string chiave)
        {
            // Takes the first occurrence of chiave= up to the end of the line. The key must be
            // present: a missing one makes IndexOf return -1 and gives a wrong start.
            int inizio = uscita.IndexOf(chiave + "=") + chiave.Length + 1;
            return uscita.Substring(inizio, uscita.IndexOf("\r\n", inizio) - inizio);
        }

        static string[] Elenco(string argomento)
        {
            // Both ends of the period are today's date, which covers the plan sent earlier in the
            // same test.
            string oggi = DateTime.Now.ToString("yyyy-MM-dd");
            return new[] { "PinCode=1234567890", "CfMedico=" + Medico, "CodRegione=080", "CodASLAo=101", "CodStruttura=1", "CodSpecializzazione=", "CfAssistito=", "Argomento=" + argomento,
                "ListaPiani=", "DataInizioPeriodo=" + oggi, "DataFinePeriodo=" + oggi, "Chiave=", "Tipo=", "Valore=" };
        }

        static string[] Annulla(string protocollo)
        {
            return new[] { "PinCode=1234567890", "CfMedico=" + Medico, "CodRegione=080", "CodASLAo=101", "CodStruttura=1", "CodSpecializzazione=", "NumProtocollo=" + protocollo, "CfAssistito=", "Chiave=", "Tipo=", "Valore=" };
        }

        [Fact]
        public void Piano_trasmesso_elencato_visualizzato_e_annullato()
        {
            string cartella = Esecuzione.Cartella();
            string uscita = Trasmetti(cartella, "NOTA97");
            Assert.StartsWith("[61]\r\nProtocolloTransazione=TR", uscita);
            Assert.Contains("CodEsito=0000\r\nFilePdf=" + cartella + "\\FilePdf.pdf\r\n", uscita);
            // NumProtocollo is the plan's protocol, distinct from the ProtocolloTransazione that
            // opens the output.
            string protocollo = Valore(uscita, "NumProtocollo");
            Assert.Contains("Piano terapeutico " + protocollo + " argomento NOTA97", File.ReadAllText(Path.Combine(cartella, "FilePdf.pdf")));

            uscita = Esecuzione.Esegui(63, Elenco("NOTA97"));
            Assert.Contains("CodEsito=0000\r\n[ElencoProtocolliPT0]\r\nNumProtocollo=" + protocollo + "\r\n", uscita);
            Assert.Contains("Argomento=NOTA97\r\nStato=VALIDO\r\n", uscita);

            string vista = Esecuzione.Cartella();
            uscita = Esecuzione.EseguiIn(vista, 60, "PinCode=1234567890", "CfMedico=" + Medico, "CodRegione=080", "CodASLAo=101", "CodStruttura=1", "CodSpecializzazione=", "NumProtocollo=" + protocollo, "CfAssistito=", "Chiave=", "Tipo=", "Valore=");
            Assert.Contains("CodEsito=0000\r\nFileDocumentoZip=" + vista + "\\FileDocumento.zip\r\n", uscita);
            // The zip's first entry must equal exactly the piano.xml text that was sent.
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(vista, "FileDocumento.zip")))
            using (StreamReader lettore = new StreamReader(zip.Entries[0].Open()))
                Assert.Equal("<piano argomento=\"NOTA97\"/>", lettore.ReadToEnd());
            Assert.Contains("CodEsito=0000\r\n[", Esecuzione.EseguiConAperto("FileDocumento.zip", vista, 60, "PinCode=1234567890", "CfMedico=" + Medico, "CodRegione=080", "CodASLAo=101",
                "CodStruttura=1", "CodSpecializzazione=", "NumProtocollo=" + protocollo, "CfAssistito=", "Chiave=", "Tipo=", "Valore="));

            Assert.StartsWith("[62]\r\nProtocolloTransazione=TR", uscita = Esecuzione.Esegui(62, Annulla(protocollo)));
            Assert.Contains("CodEsito=0000\r\n", uscita);
            // After cancellation, the list shows the plan as ANNULLATO, and cancelling it again
            // gives 6010.
            Assert.Contains("Stato=ANNULLATO\r\n", Esecuzione.Esegui(63, Elenco("NOTA97")));
            Assert.Contains("[ERRORI0]\r\nCodEsito=6010\r\n", Esecuzione.Esegui(62, Annulla(protocollo)));

            // The PDF from the first send is opened with FileShare.None for the whole second send.
            // The call still reports 0000 but omits the FilePdf line, since the file cannot be
            // written.
            using (File.Open(Path.Combine(cartella, "FilePdf.pdf"), FileMode.Open, FileAccess.Read, FileShare.None)) uscita = Trasmetti(cartella, "NOTA98");
            Assert.Contains("CodEsito=0000\r\n", uscita);
            Assert.DoesNotContain("FilePdf=", uscita);
        }

        [Fact]
        public void TrasmissionePiani_senza_file_scrive_il_blocco_e_senza_piani_l_elenco_da_errore()
        {
            string cartella = Esecuzione.Cartella();
            string uscita = Esecuzione.EseguiIn(cartella, 61, "NomeFileAllegato=manca.xml", "Argomento=NOTA97", "PinCode=1234567890", "CfMedico=" + Medico, "CodRegione=080", "CodASLAo=101",
                "CodStruttura=1", "CodSpecializzazione=", "TipoOperazione=1", "NumProtocollo=", "", "", "", "Chiave=", "Tipo=", "Valore=");
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=Il file contenete il Piano Terapeutico da inviare (" + cartella + "\\manca.xml) è inesistente\r\n", uscita);
            // Listing an argument that has no plans gives error 6020.
            Assert.Contains("[ERRORI0]\r\nCodEsito=6020\r\n", Esecuzione.Esegui(63, Elenco("NESSUNO")));
        }

        [Fact]
        public void CambiaPassword_rifiuta_la_vecchia_password_errata_e_accetta_quella_giusta()
        {
            string cartella = Esecuzione.Cartella();
            // A wrong old password gives E01. After the change, logging in with the new password
            // while giving the former one as old is refused again with E01.
            Assert.StartsWith("[30]\r\nCodEsito=E01\r\n", Esecuzione.EseguiCome("mario", "Primavera1", cartella, 30, "PinCode=1234567890", "VecchiaPassword=Sbagliata1", "NuovaPassword=Estate2026"));
            Assert.StartsWith("[30]\r\nCodEsito=000\r\n", Esecuzione.EseguiCome("mario", "Primavera1", cartella, 30, "PinCode=1234567890", "VecchiaPassword=Primavera1", "NuovaPassword=Estate2026"));
            Assert.StartsWith("[30]\r\nCodEsito=E01\r\n", Esecuzione.EseguiCome("mario", "Estate2026", cartella, 30, "PinCode=1234567890", "VecchiaPassword=Primavera1", "NuovaPassword=Autunno2026"));
        }

        [Fact]
        public void CambiaPasswordScaduta_prende_solo_una_password_nuova_valida()
        {
            string cartella = Esecuzione.Cartella();
            // Code 31 refuses a five-letter lowercase value and also the user's current password
            // with E02, then accepts a new one, which the stub's password store then holds.
            Assert.StartsWith("[31]\r\nCodEsito=E02\r\n", Esecuzione.EseguiCome("lucia", "Scaduta01", cartella, 31, "PinCode=1234567890", "NuovaPassword=corta"));
            Assert.StartsWith("[31]\r\nCodEsito=E02\r\n", Esecuzione.EseguiCome("lucia", "Scaduta01", cartella, 31, "PinCode=1234567890", "NuovaPassword=Scaduta01"));
            Assert.StartsWith("[31]\r\nCodEsito=000\r\n", Esecuzione.EseguiCome("lucia", "Scaduta01", cartella, 31, "PinCode=1234567890", "NuovaPassword=Rinnovata2026"));
            Assert.Equal("Rinnovata2026", WsStub.GestorePassword.Utenti["lucia"].Password);
        }
    }
}
