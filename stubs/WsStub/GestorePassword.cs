// Server sostitutivo: gestione della password. Tiene per utente (l'utente dell'autenticazione Basic) la password e
// la data in cui è stata impostata; finché non ne tiene una, vale quella con cui l'utente si autentica.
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
        public string Password;
        public DateTime Impostata;
    }

    public class GestorePassword : Gp.GestorePassword
    {
        public static readonly Dictionary<string, PasswordTenuta> Utenti = new Dictionary<string, PasswordTenuta>();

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
    }
}
