/*
 * Checks password-expiry, security-question reset and token authorization operations by running
 * the console program and matching its text output. Valore pulls one value by key, so a token
 * created in one run can feed the check and revoke runs that follow. The tests change WsStub users
 * and read back requests stored in WsStub, and that shared state relies on the "Servizi"
 * collection running tests one at a time.
 */
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class RecuperoAutorizzazioneTests
    {
        /// <summary>
        /// Takes the value after the first "key=" up to the next CRLF; the +1 skips the '='.
        /// </summary>
        static string Valore(string uscita, string chiave)
        {
            int inizio = uscita.IndexOf(chiave + "=") + chiave.Length + 1;
            return uscita.Substring(inizio, uscita.IndexOf("\r\n", inizio) - inizio);
        }

        [Fact]
        public void VerificaGiorniScadenza_conta_dai_giorni_della_password()
        {
            Assert.StartsWith("[32]\r\nGiorniAllaScadenza=90\r\nCodEsito=000\r\n", Esecuzione.EseguiCome("giulia", "Inverno2026", Esecuzione.Cartella(), 32, "PinCode=1234567890"));
            // Moving the password date back 100 days turns 90 days left into 90 − 100 = −10, and
            // the result code becomes E03.
            WsStub.GestorePassword.Utenti["giulia"].Impostata = System.DateTime.Now.AddDays(-100);
            Assert.StartsWith("[32]\r\nGiorniAllaScadenza=-10\r\nCodEsito=E03\r\n", Esecuzione.EseguiCome("giulia", "Inverno2026", Esecuzione.Cartella(), 32, "PinCode=1234567890"));
        }

        [Fact]
        public void RecuperaDomande_e_RipristinaPassword_con_le_risposte_dell_utente()
        {
            // Adds a user record with its fields separated by semicolons: user, password, then two
            // question and answer pairs, as the later assertions on paolo show.
            WsStub.GestorePassword.Registra("paolo;Vecchia2020;Nome del primo animale?;Fido;Citta di nascita?;Bari");
            string cartella = Esecuzione.Cartella();
            Assert.StartsWith("[33]\r\nDomanada1=Nome del primo animale?\r\nDomanada2=Citta di nascita?\r\nCodEsito=000\r\n", Esecuzione.EseguiCome("paolo", "", cartella, 33, "PinCode=1234567890"));
            // A wrong second answer ("Roma" instead of "Bari") yields E05 and leaves the password
            // unchanged.
            Assert.StartsWith("[34]\r\nCodEsito=E05\r\n", Esecuzione.EseguiCome("paolo", "", cartella, 34, "PinCode=1234567890", "NuovaPassword=Nuova2026", "Risposta1=Fido", "Risposta2=Roma"));
            // "fido" is accepted for "Fido", so the first answer is matched without regard to
            // case; the stored password then becomes the new one.
            Assert.StartsWith("[34]\r\nCodEsito=000\r\n", Esecuzione.EseguiCome("paolo", "", cartella, 34, "PinCode=1234567890", "NuovaPassword=Nuova2026", "Risposta1=fido", "Risposta2=Bari"));
            Assert.Equal("Nuova2026", WsStub.GestorePassword.Utenti["paolo"].Password);
            // Here anna is not registered, so the questions come back empty with E04.
            Assert.StartsWith("[33]\r\nDomanada1=\r\nDomanada2=\r\nCodEsito=E04\r\n", Esecuzione.EseguiCome("anna", "Segreta2026", cartella, 33, "PinCode=1234567890"));
        }

        static string[] Token(string userId, string token)
        {
            return new[] { "UserId=" + userId, "Identificativo_Tipo=", "Identificativo_Valore=", "CfUtente=RSSMRA80A01H501U", "Token=" + token, "Contesto=EROGAZIONE", "Applicazione=APP",
                "Opzioni_Chiave=", "Opzioni_Valore=", "InfoAggiuntive_Chiave=", "InfoAggiuntive_Valore=" };
        }

        /// <summary>
        /// Opzioni_Valore gets "V" only when an option key is given, while InfoAggiuntive_Valore is
        /// always empty.
        /// </summary>
        static string[] Crea(string userId, string opzione, string info)
        {
            return new[] { "UserId=" + userId, "Identificativo_Tipo=", "Identificativo_Valore=", "CfUtente=RSSMRA80A01H501U", "CodRegione=080", "CodAslAo=101", "CodSsa=1",
                "CodiceStruttura=1", "Contesto=EROGAZIONE", "Applicazione=APP", "Opzioni_Chiave=" + opzione, "Opzioni_Valore=" + (opzione == "" ? "" : "V"),
                "InfoAggiuntive_Chiave=" + info, "InfoAggiuntive_Valore=" };
        }

        [Fact]
        public void CreateAuth_da_un_token_che_CheckToken_accetta_finche_RevokeAuth_non_lo_revoca()
        {
            string uscita = Esecuzione.Esegui(71, Crea("operatore1", "", ""));
            Assert.StartsWith("[71]\r\nCodEsito=000\r\n[INFOCREATE]\r\nStato=ATTIVO\r\n", uscita);
            // The new token is read from the Descrizione value of the create output.
            string token = Valore(uscita, "Descrizione");

            uscita = Esecuzione.Esegui(70, Token("operatore1", token));
            Assert.StartsWith("[70]\r\nCodEsito=000\r\n[INFOTOKEN]\r\nStato=ATTIVO\r\n", uscita);
            // The token is checked against its user: the same token presented for operatore2 fails
            // with E11.
            Assert.Contains("[ERRORI0]\r\nTipoErrore=E\r\nCodEsito=E11\r\n", Esecuzione.Esegui(70, Token("operatore2", token)));

            // Revoking echoes the token back under the key REVOCATO. After revocation, checking
            // fails with E11 and "Token revocato", and a second revoke fails with E12.
            Assert.StartsWith("[72]\r\nCodEsito=000\r\n[INFOREVOKE]\r\nChiave=REVOCATO\r\nValore=" + token + "\r\n", Esecuzione.Esegui(72, Token("operatore1", token)));
            uscita = Esecuzione.Esegui(70, Token("operatore1", token));
            Assert.StartsWith("[70]\r\nCodEsito=E11\r\n", uscita);
            Assert.Contains("DescrEsito=Token revocato\r\n", uscita);
            Assert.Contains("CodEsito=E12\r\n", Esecuzione.Esegui(72, Token("operatore1", token)));
        }

        [Fact]
        public void CreateAuth_manda_opzioni_e_informazioni_solo_se_le_righe_sono_piene()
        {
            // With empty option and info lines, the stored request has null arrays rather than
            // empty ones.
            string vuota = Valore(Esecuzione.Esegui(71, Crea("operatore3", "", "")), "Descrizione");
            Assert.Null(WsStub.Autorizzazione.Token[vuota].Richiesta.opzioni);
            Assert.Null(WsStub.Autorizzazione.Token[vuota].Richiesta.infoAggiuntive);
            string piena = Valore(Esecuzione.Esegui(71, Crea("operatore3", "K", "I")), "Descrizione");
            Assert.Equal("V", WsStub.Autorizzazione.Token[piena].Richiesta.opzioni[0].valore);
            Assert.Equal("I", WsStub.Autorizzazione.Token[piena].Richiesta.infoAggiuntive[0].chiave);
            // The empty InfoAggiuntive_Valore line reaches the request as null, not as an empty
            // string.
            Assert.Null(WsStub.Autorizzazione.Token[piena].Richiesta.infoAggiuntive[0].valore);
        }
    }
}
