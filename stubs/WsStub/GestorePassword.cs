// Server sostitutivo: gestione della password. Tiene per utente (l'utente dell'autenticazione Basic) la password e
// la data in cui è stata impostata; finché non ne tiene una, vale quella con cui l'utente si autentica. Le domande di
// sicurezza di un utente con le risposte si registrano all'avvio (file degli utenti) con Registra.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using Gp = WsLib.wsGestorePassword;

namespace WsStub
{
    public class PasswordTenuta
    {
        public string Password, Domanda1, Risposta1, Domanda2, Risposta2;
        public DateTime Impostata;
    }

    public class GestorePassword : Gp.GestorePassword
    {
        public static readonly Dictionary<string, PasswordTenuta> Utenti = new Dictionary<string, PasswordTenuta>();

        public const int GiorniValidita = 90;

        /// <summary>Registra un utente da una riga "utente;password;domanda1;risposta1;domanda2;risposta2".</summary>
        public static void Registra(string riga)
        {
            string[] campi = riga.Split(';');
            lock (Utenti) Utenti[campi[0]] = new PasswordTenuta { Password = campi[1], Domanda1 = campi[2], Risposta1 = campi[3], Domanda2 = campi[4], Risposta2 = campi[5], Impostata = DateTime.Now };
        }

        /// <summary>L'utente e la password dell'intestazione Authorization Basic della richiesta in corso.</summary>
        public static string[] Credenziali()
        {
            object proprieta;
            if (OperationContext.Current == null || !OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out proprieta)) return new[] { "", "" };
            string intestazione = ((HttpRequestMessageProperty)proprieta).Headers["Authorization"] ?? "";
            if (!intestazione.StartsWith("Basic ")) return new[] { "", "" };
            string[] parti = Encoding.UTF8.GetString(Convert.FromBase64String(intestazione.Substring(6))).Split(new[] { ':' }, 2);
            return parti.Length == 2 ? parti : new[] { parti[0], "" };
        }

        /// <summary>La password tenuta per l'utente della richiesta (creata dalle credenziali la prima volta).</summary>
        public static PasswordTenuta Tenuta(out string utente)
        {
            string[] credenziali = Credenziali();
            utente = credenziali[0];
            PasswordTenuta tenuta;
            // Any Basic credentials are accepted here. An unknown user is created with the
            // password it authenticated with, whereas a real service refuses callers it does not
            // already know.
            if (!Utenti.TryGetValue(utente, out tenuta)) Utenti[utente] = tenuta = new PasswordTenuta { Password = credenziali[1], Impostata = DateTime.Now };
            return tenuta;
        }

        private static Gp.esitoOperazione Imposta(PasswordTenuta tenuta, string nuovaPassword)
        {
            if (string.IsNullOrEmpty(nuovaPassword) || nuovaPassword.Length < 8 || nuovaPassword == tenuta.Password)
                return new Gp.esitoOperazione { codiceEsito = "E02", descrizioneEsito = "La nuova password deve avere almeno 8 caratteri ed essere diversa dalla precedente" };
            tenuta.Password = nuovaPassword;
            tenuta.Impostata = DateTime.Now;
            return new Gp.esitoOperazione { codiceEsito = "000", descrizioneEsito = "Password cambiata" };
        }

        public Gp.esitoOperazione cambiaPassword(string pin, string vecchiaPassword, string nuovaPassword)
        {
            lock (Utenti)
            {
                string utente;
                PasswordTenuta tenuta = Tenuta(out utente);
                if (vecchiaPassword != tenuta.Password)
                    return new Gp.esitoOperazione { codiceEsito = "E01", descrizioneEsito = "Vecchia password errata per l'utente " + utente };
                return Imposta(tenuta, nuovaPassword);
            }
        }

        public Gp.esitoOperazione cambiaPasswordScaduta(string pin, string nuovaPassword)
        {
            lock (Utenti)
            {
                string utente;
                return Imposta(Tenuta(out utente), nuovaPassword);
            }
        }

        public Gp.esitoOperazioneGiorni verificaGiorniScadenza(string pin)
        {
            lock (Utenti)
            {
                string utente;
                int giorni = GiorniValidita - (int)(DateTime.Now - Tenuta(out utente).Impostata).TotalDays;
                return new Gp.esitoOperazioneGiorni { giorniAllaScadenza = giorni, codiceEsito = giorni > 0 ? "000" : "E03", descrizioneEsito = giorni > 0 ? "Password valida" : "Password scaduta" };
            }
        }

        public Gp.esitoOperazioneDomande recuperaDomande(string pin)
        {
            lock (Utenti)
            {
                string utente;
                PasswordTenuta tenuta = Tenuta(out utente);
                if (string.IsNullOrEmpty(tenuta.Domanda1))
                    return new Gp.esitoOperazioneDomande { codiceEsito = "E04", descrizioneEsito = "Domande di sicurezza non impostate per l'utente " + utente };
                return new Gp.esitoOperazioneDomande { domanda1 = tenuta.Domanda1, domanda2 = tenuta.Domanda2, codiceEsito = "000", descrizioneEsito = "Domande di sicurezza" };
            }
        }

        public Gp.esitoOperazione ripristinaPassword(string pin, string nuovaPassword, string risposta1, string risposta2)
        {
            lock (Utenti)
            {
                string utente;
                PasswordTenuta tenuta = Tenuta(out utente);
                if (string.IsNullOrEmpty(tenuta.Risposta1) || !string.Equals(risposta1, tenuta.Risposta1, StringComparison.OrdinalIgnoreCase) || !string.Equals(risposta2, tenuta.Risposta2, StringComparison.OrdinalIgnoreCase))
                    return new Gp.esitoOperazione { codiceEsito = "E05", descrizioneEsito = "Risposte alle domande di sicurezza errate" };
                return Imposta(tenuta, nuovaPassword);
            }
        }
    }
}
