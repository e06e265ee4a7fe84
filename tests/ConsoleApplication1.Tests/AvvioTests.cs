/*
 * Runs the program on WsLibInput.ini lines for service 9, for an unknown service code, for a user
 * refused by Main, and without the SanitelCF.cer certificate, checking the WsLibOutput.ini text
 * each time; the "Servizi" collection gives every test the same hosted substitute server.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class AvvioTests
    {
        /// <summary>
        /// Shared input lines: index 5 holds the Nre, which the second test replaces on a copy.
        /// </summary>
        static readonly string[] Ricetta = { "PinCode=1234567890", "CodiceRegioneErogatore=080", "CodiceAslErogatore=101", "CodiceSsaErogatore=123456", "", "Nre=0801A4000123456", "CfAssistito=RSSMRA80A01H501U" };

        [Fact]
        public void RicettaRicercaErogatore_scrive_la_risposta_del_servizio()
        {
            string uscita = Esecuzione.Esegui(9, Ricetta);
            Assert.StartsWith("[9]\r\nNre=0801A4000123456\r\n", uscita);
            Assert.Contains("CodRegione=080\r\nCodASLAo=101\r\ncodStruttura=123456\r\n", uscita);
            Assert.Contains("CodiceAss=RSSMRA80A01H501U\r\n", uscita);
            // The expected value ends with 7890, the last four digits of the PinCode line.
            Assert.Contains("CodAutenticazioneErogatore=PIN10-7890\r\n", uscita);
            Assert.Contains("[DETTAGLIO1]\r\nStatoPresc=1\r\nCodProdPrest=234562\r\n", uscita);
            Assert.Contains("[INFO]\r\nEseguibile=ConsoleApplication1.exe\r\n", uscita);
        }

        [Fact]
        public void RicettaRicercaErogatore_con_nre_vuoto_scrive_gli_errori()
        {
            // Cloning keeps the static Ricetta unchanged for the other tests of the class.
            string[] righe = (string[])Ricetta.Clone();
            righe[5] = "Nre=";
            string uscita = Esecuzione.Esegui(9, righe);
            Assert.Contains("[ERRORI0]\r\nCodEsito=5010\r\n", uscita);
            Assert.DoesNotContain("[DETTAGLIO", uscita);
        }

        [Fact]
        public void Codice_sconosciuto_scrive_il_blocco()
        {
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=Servizio 99 sconosciuto", Esecuzione.Esegui(99, Ricetta));
        }

        [Fact]
        public void Main_rifiuta_un_utente_senza_riga_in_Moduli()
        {
            string cartella = Esecuzione.Cartella();
            File.WriteAllLines(Path.Combine(cartella, "WsLibInput.ini"), Ricetta);
            // Esecuzione calls LeggiArgomenti and Smista directly and lets the same user through;
            // this starts Main in its own mono process, so Main's check against Moduli is reached.
            ProcessStartInfo avvio = new ProcessStartInfo("mono", "ConsoleApplication1.exe 9 \"" + cartella + "\" utente password") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            // MONO_IOMAP=all makes Mono ignore case and backslash differences in paths.
            avvio.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process processo = Process.Start(avvio)) processo.WaitForExit(60000);
            string uscita = File.ReadAllText(Path.Combine(cartella, "WsLibOutput.ini"));
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=Servizio 9 non abilitato per l'utente utente", uscita);
        }

        [Fact]
        public void Senza_certificato_del_servizio_il_lavoro_non_scrive_nulla()
        {
            string certificato = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SanitelCF.cer");
            // Moving the certificate aside and back in finally keeps it there for later tests;
            // with it missing no WsLibOutput.ini is written, so Esegui returns null.
            File.Move(certificato, certificato + ".via");
            try
            {
                Assert.Null(Esecuzione.Esegui(9, Ricetta));
            }
            finally
            {
                File.Move(certificato + ".via", certificato);
            }
        }
    }
}
