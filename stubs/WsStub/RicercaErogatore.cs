// Server sostitutivo: ricerca della ricetta da parte dell'erogatore.
using WsLib.wsRicettaRicercaErogatore;

namespace WsStub
{
    public partial class RicercaErogatore : ricercaErogatorePT
    {
        public VisualizzaRicettaRicevuta visualizzaRicetta(VisualizzaRicettaRichiesta richiesta)
        {
            VisualizzaRicettaRicevuta risposta = new VisualizzaRicettaRicevuta();
            string nre = (richiesta.nre ?? "").Trim();
            // Any 15-character alphanumeric NRE counts as present here, and the reply is made up
            // from the NRE itself with two fixed lines. Prescriptions sent through InvioPrescritto
            // are never consulted, whereas the real service answers only for a prescription it
            // holds and returns that prescription's recorded lines.
            if (!ServerSostitutivo.NreValido(nre))
            {
                risposta.codEsitoVisualizzaRicetta = "9999";
                risposta.ElencoErroriRicette = new[] { new ErroreRicetta { codEsito = "5010", esito = "NRE '" + nre + "' non presente", progPresc = "0", tipoErrore = "E" } };
                return risposta;
            }
            string pin = ServerSostitutivo.Decifra(richiesta.pinCode);
            string cf = ServerSostitutivo.Decifra(richiesta.cfAssistito);
            risposta.nre = nre;
            risposta.codiceAss = cf;
            risposta.codRegione = richiesta.codiceRegioneErogatore;
            risposta.codASLAo = richiesta.codiceAslErogatore;
            risposta.codStruttura = richiesta.codiceSsaErogatore;
            risposta.codAutenticazioneErogatore = "PIN" + pin.Length + "-" + (pin.Length >= 4 ? pin.Substring(pin.Length - 4) : pin);
            risposta.tipoRic = "SSN";
            risposta.statoProcesso = "1";
            risposta.dataCompilazione = System.DateTime.Now.ToString("yyyy-MM-dd");
            risposta.codEsitoVisualizzaRicetta = "0000";
            risposta.ElencoDettagliPrescrVisualRicetta = new DettaglioPrescrizioneVisualRicetta[2];
            for (int i = 0; i < 2; i++)
            {
                risposta.ElencoDettagliPrescrVisualRicetta[i] = new DettaglioPrescrizioneVisualRicetta
                {
                    statoPresc = "1",
                    codProdPrest = nre.Substring(10) + (i + 1),
                    descrProdPrest = "Prestazione " + (i + 1) + " della ricetta " + nre,
                    quantita = (i + 1).ToString(),
                    quantitaErogata = "0"
                };
            }
            risposta.ElencoComunicazioni = new[] { new Comunicazione { codice = "0000", messaggio = "Ricetta di " + cf + " trovata" } };
            return risposta;
        }
    }
}
