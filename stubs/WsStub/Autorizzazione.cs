// Server sostitutivo: autorizzazione a due fattori. Il token creato per un utente è tenuto finché non è revocato.
using System;
using System.Collections.Generic;
using Sts = WsLib.wsSTSa2fService;

namespace WsStub
{
    public class TokenTenuto
    {
        public string Token, UserId, Inizio, Fine;
        public bool Revocato;
        public Sts.CreateAuthReq Richiesta;
    }

    public class Autorizzazione : Sts.authenticationserviceporttype
    {
        /// <summary>
        /// Tokens live only in this static dictionary for the life of the process, so a restart
        /// forgets every token and revocation, unlike the real service.
        /// </summary>
        public static readonly Dictionary<string, TokenTenuto> Token = new Dictionary<string, TokenTenuto>();

        private static Sts.errore[] Errore(string codice, string descrizione)
        {
            return new[] { new Sts.errore { tipoErrore = "E", codEsito = codice, descrEsito = descrizione } };
        }

        /// <summary>Il token della richiesta se appartiene all'utente, o null.</summary>
        private static TokenTenuto Cerca(string token, string userId)
        {
            TokenTenuto tenuto;
            return Token.TryGetValue((token ?? "").Trim(), out tenuto) && tenuto.UserId == userId ? tenuto : null;
        }

        public Sts.CreateAuthRes create(Sts.CreateAuthReq richiesta)
        {
            if (string.IsNullOrEmpty(richiesta.userId) || string.IsNullOrEmpty(richiesta.cfUtente))
                return new Sts.CreateAuthRes { codEsito = "E10", errori = Errore("E10", "Utente o codice fiscale mancante") };
            lock (Token)
            {
                TokenTenuto tenuto = new TokenTenuto
                {
                    Token = "TK" + Guid.NewGuid().ToString("N").ToUpperInvariant(), UserId = richiesta.userId, Inizio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    Fine = DateTime.Now.AddHours(8).ToString("yyyy-MM-dd HH:mm:ss"), Richiesta = richiesta
                };
                Token[tenuto.Token] = tenuto;
                return new Sts.CreateAuthRes { codEsito = "000", info = new Sts.info { chiave = "ATTIVO", valore = tenuto.Token }, comunicazioni = new[] { new Sts.comunicazione { codice = "000", messaggio = "Autorizzazione creata per " + richiesta.userId + " fino a " + tenuto.Fine } } };
            }
        }

        public Sts.CheckTokenRes checkToken(Sts.CheckTokenReq richiesta)
        {
            lock (Token)
            {
                TokenTenuto tenuto = Cerca(richiesta.token, richiesta.userId);
                // Only the revoked flag is checked here; Fine is never compared with the clock, so
                // a token stays ATTIVO past its eight hours, unlike the real service, where
                // dataFineValidita ends validity.
                if (tenuto == null || tenuto.Revocato)
                    return new Sts.CheckTokenRes { codEsito = "E11", errori = Errore("E11", tenuto == null ? "Token sconosciuto per l'utente " + richiesta.userId : "Token revocato") };
                return new Sts.CheckTokenRes { codEsito = "000", infoToken = new Sts.infoToken { stato = "ATTIVO", descrizione = "Token valido per " + tenuto.UserId, dataInizioValidita = tenuto.Inizio, dataFineValidita = tenuto.Fine } };
            }
        }

        public Sts.RevokeAuthRes revoke(Sts.RevokeAuthReq richiesta)
        {
            lock (Token)
            {
                TokenTenuto tenuto = Cerca(richiesta.token, richiesta.userId);
                if (tenuto == null || tenuto.Revocato)
                    return new Sts.RevokeAuthRes { codEsito = "E12", errori = Errore("E12", tenuto == null ? "Token sconosciuto per l'utente " + richiesta.userId : "Token già revocato") };
                tenuto.Revocato = true;
                return new Sts.RevokeAuthRes { codEsito = "000", info = new Sts.info { chiave = "REVOCATO", valore = tenuto.Token } };
            }
        }
    }
}
