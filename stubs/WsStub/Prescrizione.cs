// Server sostitutivo: invio, visualizzazione, annullamento del prescritto, NRE utilizzati ed elenco delle ricette.
// Il prescritto inviato riceve un nuovo NRE ed è tenuto in memoria.
using System;
using System.Collections.Generic;
using System.Linq;
using Vis = WsLib.wsVisualizzaPrescritto;
using Ann = WsLib.wsAnnullaPrescritto;
using Inv = WsLib.wsInvioPrescritto;
using Nre = WsLib.wsInterrogaNREUtilizzati;
using Ric = WsLib.wsRicettaRicercaErogatore;

namespace WsStub
{
    public class PrescrittoTenuto
    {
        public string Nre, Cf, DataInserimento, CodAutenticazione;
        public bool Annullato;
        public Inv.InvioPrescrittoRichiesta Richiesta;
    }

    public static class Prescritti
    {
        /// <summary>
        /// Prescriptions are kept only in this process's memory and are lost when the server stops,
        /// unlike the remote service, which keeps them.
        /// </summary>
        public static readonly Dictionary<string, PrescrittoTenuto> Tenuti = new Dictionary<string, PrescrittoTenuto>();

        public static PrescrittoTenuto Cerca(string nre)
        {
            PrescrittoTenuto tenuto;
            return Tenuti.TryGetValue((nre ?? "").Trim(), out tenuto) ? tenuto : null;
        }

        /// <summary>Vero se la data (aaaa-mm-gg all'inizio) sta nel periodo; un estremo vuoto non limita.</summary>
        public static bool NelPeriodo(string data, string dal, string al)
        {
            string giorno = (data + "").PadRight(10).Substring(0, 10);
            return (string.IsNullOrEmpty(dal) || string.CompareOrdinal(giorno, dal.Trim()) >= 0) && (string.IsNullOrEmpty(al) || string.CompareOrdinal(giorno, al.Trim()) <= 0);
        }

        /// <summary>Copia le proprietà con lo stesso nome e lo stesso tipo.</summary>
        public static T Copia<T>(object da) where T : new()
        {
            T a = new T();
            foreach (var proprieta in typeof(T).GetProperties())
            {
                var sorgente = da.GetType().GetProperty(proprieta.Name);
                if (sorgente != null && sorgente.PropertyType == proprieta.PropertyType) proprieta.SetValue(a, sorgente.GetValue(da));
            }
            return a;
        }
    }

    public class InvioPrescritto : Inv.invioPrescrittoPT
    {
        public Inv.InvioPrescrittoRicevuta invioPrescritto(Inv.InvioPrescrittoRichiesta richiesta)
        {
            Inv.InvioPrescrittoRicevuta risposta = new Inv.InvioPrescrittoRicevuta();
            string cf = ServerSostitutivo.Decifra(richiesta.codiceAss);
            if (cf == "" || richiesta.ElencoDettagliPrescrizioni == null || richiesta.ElencoDettagliPrescrizioni.Length == 0)
            {
                risposta.codEsitoInserimento = "9999";
                risposta.ElencoErroriRicette = new[] { new Inv.ErroreRicetta { codEsito = "4010", esito = cf == "" ? "Assistito mancante" : "Nessuna prescrizione", progPresc = "0", tipoErrore = "E" } };
                return risposta;
            }
            lock (Prescritti.Tenuti)
            {
                string regione = ((richiesta.codRegione ?? "") + "000").Substring(0, 3);
                string nre = regione + "A4" + (Prescritti.Tenuti.Count + 1).ToString("D10");
                PrescrittoTenuto tenuto = new PrescrittoTenuto { Nre = nre, Cf = cf, DataInserimento = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), CodAutenticazione = Archivio.Autenticazione(nre), Richiesta = richiesta };
                Prescritti.Tenuti[nre] = tenuto;
                risposta.nre = nre;
                risposta.codAutenticazione = tenuto.CodAutenticazione;
                risposta.dataInserimento = tenuto.DataInserimento;
            }
            risposta.codEsitoInserimento = "0000";
            risposta.flagPromemoria = "0";
            risposta.pdfPromemoria = ServerSostitutivo.Pdf("Promemoria ricetta " + risposta.nre + " - assistito " + cf + " - " + richiesta.ElencoDettagliPrescrizioni.Length + " prescrizioni");
            risposta.ElencoComunicazioni = new[] { new Inv.Comunicazione { codice = "0000", messaggio = "Ricevute " + richiesta.ElencoDettagliPrescrizioni.Length + " prescrizioni" } };
            return risposta;
        }
    }

    public class VisualizzaPrescritto : Vis.visualizzaPrescrittoPT
    {
        public Vis.VisualizzaPrescrittoRicevuta visualizzaPrescritto(Vis.VisualizzaPrescrittoRichiesta richiesta)
        {
            lock (Prescritti.Tenuti)
            {
                PrescrittoTenuto tenuto = Prescritti.Cerca(richiesta.nre);
                if (tenuto == null)
                    return new Vis.VisualizzaPrescrittoRicevuta { nre = richiesta.nre, codEsitoVisualizzazione = "9999", ElencoErroriRicette = new[] { new Vis.ErroreRicetta { codEsito = "4020", esito = "NRE '" + richiesta.nre + "' non presente", progPresc = "0", tipoErrore = "E" } } };
                Vis.VisualizzaPrescrittoRicevuta risposta = Prescritti.Copia<Vis.VisualizzaPrescrittoRicevuta>(tenuto.Richiesta);
                risposta.nre = tenuto.Nre;
                risposta.codiceAss = tenuto.Cf;
                risposta.codAutenticazione = tenuto.CodAutenticazione;
                risposta.dataInserimento = tenuto.DataInserimento;
                risposta.statoProcesso = tenuto.Annullato ? "5" : "1";
                risposta.codEsitoVisualizzazione = "0000";
                risposta.ElencoDettagliPrescrizioni = tenuto.Richiesta.ElencoDettagliPrescrizioni.Select(d => Prescritti.Copia<Vis.dettaglioPrescrizioneType>(d)).ToArray();
                return risposta;
            }
        }
    }

    public class AnnullaPrescritto : Ann.annullaPrescrittoPT
    {
        public Ann.AnnullaPrescrittoRicevuta annullaPrescritto(Ann.AnnullaPrescrittoRichiesta richiesta)
        {
            lock (Prescritti.Tenuti)
            {
                PrescrittoTenuto tenuto = Prescritti.Cerca(richiesta.nre);
                if (tenuto == null || tenuto.Annullato)
                    return new Ann.AnnullaPrescrittoRicevuta { nre = richiesta.nre, codEsitoAnnullamento = "9999", ElencoErroriRicette = new[] { new Ann.ErroreRicetta { codEsito = "4030", esito = "Nessuna ricetta da annullare con NRE '" + richiesta.nre + "'", progPresc = "0", tipoErrore = "E" } } };
                tenuto.Annullato = true;
                return new Ann.AnnullaPrescrittoRicevuta { nre = tenuto.Nre, codEsitoAnnullamento = "0000", ElencoComunicazioni = new[] { new Ann.Comunicazione { codice = "0000", messaggio = "Ricetta " + tenuto.Nre + " annullata" } } };
            }
        }
    }

    public class InterrogaNreUtilizzati : Nre.interrogaNreUtilizzatiPT
    {
        public Nre.InterrogaNreUtilRicevuta interrogaNreUtilizzati(Nre.InterrogaNreUtilRichiesta richiesta)
        {
            lock (Prescritti.Tenuti)
            {
                string cf = ServerSostitutivo.Decifra(richiesta.cfAssistito);
                if (!string.IsNullOrEmpty(richiesta.nre) && Prescritti.Cerca(richiesta.nre) == null)
                    return new Nre.InterrogaNreUtilRicevuta { codEsitoInterrogaNreUtilizzati = "9999", ElencoErroriRicette = new[] { new Nre.ErroreRicetta { codEsito = "4040", esito = "NRE '" + richiesta.nre + "' non utilizzato", progPresc = "0", tipoErrore = "E" } } };
                var trovati = Prescritti.Tenuti.Values.Where(p => (string.IsNullOrEmpty(richiesta.nre) || p.Nre == richiesta.nre.Trim())
                    && (string.IsNullOrEmpty(richiesta.cfMedico) || p.Richiesta.cfMedico1 == richiesta.cfMedico)
                    && (string.IsNullOrEmpty(cf) || p.Cf == cf)
                    && (string.IsNullOrEmpty(richiesta.tipoPrescr) || p.Richiesta.tipoPrescrizione == richiesta.tipoPrescr)
                    && Prescritti.NelPeriodo(p.Richiesta.dataCompilazione, richiesta.dataCompilazioneRicettaDal, richiesta.dataCompilazioneRicettaAl));
                return new Nre.InterrogaNreUtilRicevuta
                {
                    codEsitoInterrogaNreUtilizzati = "0000",
                    ElencoNreUtilRecord = trovati.Select(p => new Nre.NreUtilRecord { nre = p.Nre, cfMedico = p.Richiesta.cfMedico1, tipoPrescrizione = p.Richiesta.tipoPrescrizione, dataCompilazioneRicetta = p.Richiesta.dataCompilazione, cfAssistito = p.Cf, provenienza = "WS", lotto = p.Nre.Substring(0, 5), codAutenticazione = p.CodAutenticazione }).ToArray()
                };
            }
        }
    }

    public partial class RicercaErogatore
    {
        public Ric.ElencoRicetteRicevuta elencoRicette(Ric.ElencoRicetteRichiesta richiesta)
        {
            string cf = ServerSostitutivo.Decifra(richiesta.cfAssistito);
            lock (Prescritti.Tenuti)
            {
                var trovati = Prescritti.Tenuti.Values.Where(p => p.Cf == cf && (string.IsNullOrEmpty(richiesta.nre) || p.Nre == richiesta.nre.Trim())
                    && Prescritti.NelPeriodo(p.DataInserimento, richiesta.dataPeriodoDal, richiesta.dataPeriodoAl)).ToList();
                if (trovati.Count == 0)
                    return new Ric.ElencoRicetteRicevuta { codEsitoElencoRicette = "9999", ElencoErroriRicette = new[] { new Ric.ErroreRicetta { codEsito = "5070", esito = "Nessuna ricetta per l'assistito nel periodo", progPresc = "0", tipoErrore = "E" } } };
                return new Ric.ElencoRicetteRicevuta
                {
                    codEsitoElencoRicette = "0000",
                    ElencoRicette = trovati.Select(p =>
                    {
                        ErogatoTenuto erogato;
                        Archivio.Erogati.TryGetValue(p.Nre, out erogato);
                        return new Ric.RicettaElenco { nre = p.Nre, dataPresaCarico = "", dataErogazione = erogato != null ? erogato.DataRicezione : "", statoRicetta = p.Annullato ? "5" : (erogato != null ? "3" : "1"), storico = "0" };
                    }).Where(r => string.IsNullOrEmpty(richiesta.statoRicetta) || r.statoRicetta == richiesta.statoRicetta).ToArray()
                };
            }
        }
    }
}
