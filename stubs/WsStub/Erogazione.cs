// Server sostitutivo: visualizzazione, invio e annullamento dell'erogato. L'erogato inviato è tenuto in memoria sotto il suo NRE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Vis = WsLib.wsVisualizzaErogato;
using Inv = WsLib.wsInvioErogato;
using Ann = WsLib.wsAnnullaErogato;

namespace WsStub
{
    public class ErogatoTenuto
    {
        public string Nre, Cf, Regione, Asl, Ssa, TipoErogazioneSpec, DataRicezione, CodAutenticazione;
        public bool Annullato;
        public Inv.dettaglioPrescrizioneInvioErogatoType[] Dettagli;
    }

    public static class Archivio
    {
        /// <summary>
        /// Sent records and prescriptions taken in charge are held only in these static collections
        /// while the process runs, unlike the real service, which keeps them across restarts.
        /// </summary>
        public static readonly Dictionary<string, ErogatoTenuto> Erogati = new Dictionary<string, ErogatoTenuto>();
        public static readonly HashSet<string> InCarico = new HashSet<string>();

        public static decimal Importo(string valore)
        {
            decimal importo;
            return decimal.TryParse((valore ?? "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out importo) ? importo : 0;
        }

        public static string Testo(decimal importo)
        {
            return importo.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static string Autenticazione(string nre)
        {
            // The code is made here from a hash of the NRE and the current clock ticks, so it is
            // not one issued by the real service, and resending after an annulment gives a new
            // one.
            return "AUT" + ((uint)(nre + DateTime.Now.Ticks).GetHashCode()).ToString("D10");
        }
    }

    public class VisualizzaErogato : Vis.visualizzaErogatoPT
    {
        public Vis.VisualizzaErogatoRicevuta visualizzaErogato(Vis.VisualizzaErogatoRichiesta richiesta)
        {
            Vis.VisualizzaErogatoRicevuta risposta = new Vis.VisualizzaErogatoRicevuta();
            string nre = (richiesta.nre ?? "").Trim();
            if (!ServerSostitutivo.NreValido(nre))
            {
                risposta.codEsitoVisualizzazione = "9999";
                risposta.ElencoErroriRicette = new[] { new Vis.ErroreRicetta { codEsito = "5010", esito = "NRE '" + nre + "' non presente", progPresc = "0", tipoErrore = "E" } };
                return risposta;
            }
            lock (Archivio.Erogati)
            {
                ErogatoTenuto erogato;
                Archivio.Erogati.TryGetValue(nre, out erogato);
                risposta.nre = nre;
                risposta.codiceAss = erogato != null ? erogato.Cf : ServerSostitutivo.Decifra(richiesta.cfAssistito);
                risposta.codRegione = richiesta.codiceRegioneErogatore;
                risposta.codASLAo = richiesta.codiceAslErogatore;
                risposta.codStruttura = richiesta.codiceSsaErogatore;
                risposta.tipoRic = "SSN";
                risposta.codAutenticazioneErogatore = erogato != null ? erogato.CodAutenticazione : "";
                risposta.codEsitoVisualizzazione = "0000";
                if (richiesta.tipoOperazione == "3")
                {
                    // Rilascio: la ricetta torna disponibile solo se era in carico.
                    if (!Archivio.InCarico.Remove(nre))
                    {
                        risposta.codEsitoVisualizzazione = "9999";
                        risposta.ElencoErroriRicette = new[] { new Vis.ErroreRicetta { codEsito = "5030", esito = "Ricetta " + nre + " non in carico", progPresc = "0", tipoErrore = "E" } };
                        return risposta;
                    }
                    risposta.ElencoComunicazioni = new[] { new Vis.Comunicazione { codice = "0000", messaggio = "Ricetta " + nre + " rilasciata" } };
                    return risposta;
                }
                if (erogato == null) Archivio.InCarico.Add(nre);
                risposta.statoProcesso = erogato == null ? "2" : (erogato.Annullato ? "5" : "3");
                risposta.tipoErogazioneSpec = erogato != null ? erogato.TipoErogazioneSpec : "";
                if (erogato != null)
                {
                    risposta.ElencoDettagliPrescrVisualErogato = erogato.Dettagli.Select(d => new Vis.DettaglioPrescrizioneVisualErogato
                    {
                        statoPresc = erogato.Annullato ? "5" : "3",
                        codProdPrestErog = d.codProdPrestErog,
                        descrProdPrestErog = d.descrProdPrestErog,
                        quantitaErogata = d.quantitaErogata,
                        prezzo = d.prezzo,
                        flagErog = d.flagErog,
                        dataIniErog = d.dataIniErog,
                        dataFineErog = d.dataFineErog,
                        targa = d.targa
                    }).ToArray();
                }
                else
                {
                    // An NRE that passes NreValido but has no record gets one invented line with
                    // code, description and quantity 1 built from the NRE itself, instead of the
                    // prescription's real content as the real service returns it.
                    risposta.ElencoDettagliPrescrVisualErogato = new[] { new Vis.DettaglioPrescrizioneVisualErogato { statoPresc = "1", codProdPrest = nre.Substring(10) + "1", descrProdPrest = "Prestazione 1 della ricetta " + nre, quantita = "1" } };
                }
                risposta.flagPromemoria = "0";
                risposta.pdfPromemoria = ServerSostitutivo.Pdf("Promemoria ricetta " + nre + " - assistito " + risposta.codiceAss + " - stato " + risposta.statoProcesso);
            }
            return risposta;
        }
    }

    public class InvioErogato : Inv.invioErogatoPT
    {
        public Inv.InvioErogatoRicevuta invioErogato(Inv.InvioErogatoRichiesta richiesta)
        {
            Inv.InvioErogatoRicevuta risposta = new Inv.InvioErogatoRicevuta();
            string nre = (richiesta.nre ?? "").Trim();
            risposta.nre = nre;
            risposta.dataRicezione = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            lock (Archivio.Erogati)
            {
                ErogatoTenuto esistente;
                string errore = !ServerSostitutivo.NreValido(nre) ? "NRE '" + nre + "' non presente"
                    : (Archivio.Erogati.TryGetValue(nre, out esistente) && !esistente.Annullato) ? "Erogato della ricetta " + nre + " già inviato"
                    : (richiesta.ElencoDettagliPrescrInviiErogato == null || richiesta.ElencoDettagliPrescrInviiErogato.Length == 0) ? "Nessuna prestazione erogata" : null;
                if (errore != null)
                {
                    risposta.codEsitoInserimento = "9999";
                    risposta.ElencoErroriRicette = new[] { new Inv.ErroreRicetta { codEsito = "5010", esito = errore, progPresc = "0", tipoErrore = "E" } };
                    return risposta;
                }
                ErogatoTenuto erogato = new ErogatoTenuto
                {
                    Nre = nre, Cf = ServerSostitutivo.Decifra(richiesta.cfAssistito), Regione = richiesta.codiceRegioneErogatore, Asl = richiesta.codiceAslErogatore,
                    Ssa = richiesta.codiceSsaErogatore, TipoErogazioneSpec = richiesta.tipoErogazioneSpec, DataRicezione = risposta.dataRicezione,
                    CodAutenticazione = Archivio.Autenticazione(nre), Dettagli = richiesta.ElencoDettagliPrescrInviiErogato
                };
                Archivio.Erogati[nre] = erogato;
                Archivio.InCarico.Remove(nre);
                risposta.codAutenticazione = erogato.CodAutenticazione;
            }
            risposta.codEsitoInserimento = "0000";
            Inv.dettaglioPrescrizioneInvioErogatoType[] dettagli = richiesta.ElencoDettagliPrescrInviiErogato;
            risposta.ElencoComunicazioni = new[] { new Inv.Comunicazione { codice = "0000", messaggio = "Ricevute " + dettagli.Length + " prestazioni" } };
            if (string.IsNullOrEmpty(richiesta.tipoErogazioneSpec))
            {
                // Erogazione farmaceutica: ticket calcolato sulle confezioni erogate.
                risposta.calcoloEffettuato = "0";
                risposta.ElencoDettagliTicket = dettagli.Select((d, i) => new Inv.DettaglioTicket
                {
                    codProdPrestErog = d.codProdPrestErog, progrPresc = (i + 1).ToString(), prezzo = d.prezzo,
                    ticketConfezione = d.ticketConfezione, diffGenerico = d.diffGenerico
                }).ToArray();
                risposta.ticketTotale = Archivio.Testo(Archivio.Importo(richiesta.ticket) + dettagli.Sum(d => Archivio.Importo(d.ticketConfezione) + Archivio.Importo(d.diffGenerico)));
            }
            return risposta;
        }
    }

    public class AnnullaErogato : Ann.annullaErogatoPT
    {
        public Ann.AnnullaErogatoRicevuta annullaErogato(Ann.AnnullaErogatoRichiesta richiesta)
        {
            Ann.AnnullaErogatoRicevuta risposta = new Ann.AnnullaErogatoRicevuta();
            string nre = (richiesta.nre ?? "").Trim();
            risposta.nre = nre;
            risposta.dataRicezione = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            lock (Archivio.Erogati)
            {
                ErogatoTenuto erogato;
                if (!Archivio.Erogati.TryGetValue(nre, out erogato) || erogato.Annullato)
                {
                    risposta.codEsitoAnnullamento = "9999";
                    risposta.ElencoErroriRicette = new[] { new Ann.ErroreRicetta { codEsito = "5040", esito = "Nessun erogato da annullare per l'NRE '" + nre + "'", progPresc = "0", tipoErrore = "E" } };
                    return risposta;
                }
                erogato.Annullato = true;
                risposta.codAutenticazione = erogato.CodAutenticazione;
            }
            risposta.codEsitoAnnullamento = "0000";
            risposta.ElencoComunicazioni = new[] { new Ann.Comunicazione { codice = "0000", messaggio = "Erogato della ricetta " + nre + " annullato (codice " + richiesta.codAnnullamento + ")" } };
            return risposta;
        }
    }
}
