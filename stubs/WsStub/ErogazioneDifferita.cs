// Server sostitutivo: erogato differito (invio, annullamento, sospensione) e resoconto mensile dell'erogato.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Dif = WsLib.wsRicettaDifferita;
using AnnDif = WsLib.wsAnnullaErogatoDiff;
using Sos = WsLib.wsSospendiErogato;
using Rep = WsLib.wsReportErogatoMensile;

namespace WsStub
{
    public class DifferitoTenuto
    {
        public string IdRicetta, Nre, Cf, Regione, Asl, Ssa, DataRicezione, CodAutenticazione, Stato;
        public Dif.dettaglioPrescrizioneInvioDiffErogatoType[] Dettagli;
    }

    public class RicettaDifferita : Dif.ricettaDifferitaPT
    {
        /// <summary>
        /// Sent deferred dispensings are held only in this static in-memory dictionary, so they are
        /// lost when the process ends, whereas the real service keeps what it has received so that
        /// it can later be annulled, suspended or included in a monthly report.
        /// </summary>
        public static readonly Dictionary<string, DifferitoTenuto> Differiti = new Dictionary<string, DifferitoTenuto>();
        private static int numeroDifferiti;

        public Dif.InvioErogatoDiffRicevuta invioErogatoDiff(Dif.InvioErogatoDiffRichiesta richiesta)
        {
            Dif.InvioErogatoDiffRicevuta risposta = new Dif.InvioErogatoDiffRicevuta();
            string nre = (richiesta.nre ?? "").Trim();
            risposta.nre = nre;
            risposta.dataRicezione = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (!ServerSostitutivo.NreValido(nre) || richiesta.ElencoDettagliPrescrInviiDiffErogato == null || richiesta.ElencoDettagliPrescrInviiDiffErogato.Length == 0)
            {
                risposta.codEsitoInserimento = "9999";
                risposta.ElencoErroriRicette = new[] { new Dif.ErroreRicetta { codEsito = "5010", esito = ServerSostitutivo.NreValido(nre) ? "Nessuna prestazione erogata" : "NRE '" + nre + "' non presente", progPresc = "0", tipoErrore = "E" } };
                return risposta;
            }
            lock (Archivio.Erogati)
            {
                DifferitoTenuto differito = new DifferitoTenuto
                {
                    IdRicetta = "D" + (++numeroDifferiti).ToString("D9"), Nre = nre, Cf = ServerSostitutivo.Decifra(richiesta.cfAssistito),
                    Regione = richiesta.codiceRegioneErogatore, Asl = richiesta.codiceAslErogatore, Ssa = richiesta.codiceSsaErogatore,
                    DataRicezione = risposta.dataRicezione, CodAutenticazione = Archivio.Autenticazione(nre), Stato = "inviato",
                    Dettagli = richiesta.ElencoDettagliPrescrInviiDiffErogato
                };
                Differiti[nre] = differito;
                risposta.idRicetta = differito.IdRicetta;
                risposta.codAutenticazione = differito.CodAutenticazione;
            }
            risposta.codEsitoInserimento = "0000";
            risposta.ElencoComunicazioni = new[] { new Dif.Comunicazione { codice = "0000", messaggio = "Ricevute " + richiesta.ElencoDettagliPrescrInviiDiffErogato.Length + " prestazioni differite" } };
            return risposta;
        }

        /// <summary>Il differito tenuto sotto l'NRE (e l'id ricetta, se non è null: un id vuoto non trova nulla), o null.</summary>
        public static DifferitoTenuto Cerca(string nre, string idRicetta)
        {
            DifferitoTenuto differito;
            if (!Differiti.TryGetValue((nre ?? "").Trim(), out differito)) return null;
            return idRicetta == null || idRicetta.Trim() == differito.IdRicetta ? differito : null;
        }
    }

    public class AnnullaErogatoDiff : AnnDif.annullaErogatoDiffPT
    {
        public AnnDif.AnnullaErogatoDiffRicevuta annullaErogatoDiff(AnnDif.AnnullaErogatoDiffRichiesta richiesta)
        {
            AnnDif.AnnullaErogatoDiffRicevuta risposta = new AnnDif.AnnullaErogatoDiffRicevuta { nre = richiesta.nre, idRicetta = richiesta.idRicetta, dataRicezione = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            lock (Archivio.Erogati)
            {
                DifferitoTenuto differito = RicettaDifferita.Cerca(richiesta.nre, richiesta.idRicetta);
                if (differito == null || differito.Stato == "annullato")
                {
                    risposta.codEsitoAnnullamento = "9999";
                    risposta.ElencoErroriRicette = new[] { new AnnDif.ErroreRicetta { codEsito = "5040", esito = "Nessun erogato differito da annullare per l'NRE '" + richiesta.nre + "'", progPresc = "0", tipoErrore = "E" } };
                    return risposta;
                }
                differito.Stato = "annullato";
                risposta.codAutenticazione = differito.CodAutenticazione;
            }
            risposta.codEsitoAnnullamento = "0000";
            risposta.ElencoComunicazioni = new[] { new AnnDif.Comunicazione { codice = "0000", messaggio = "Erogato differito " + richiesta.idRicetta + " annullato (codice " + richiesta.codAnnullamentoDiff + ")" } };
            return risposta;
        }
    }

    public class SospendiErogato : Sos.sospendiErogatoPT
    {
        public Sos.SospendiErogatoRicevuta sospendiErogato(Sos.SospendiErogatoRichiesta richiesta)
        {
            Sos.SospendiErogatoRicevuta risposta = new Sos.SospendiErogatoRicevuta();
            lock (Archivio.Erogati)
            {
                // TipoOperazione 1 sospende, 2 riprende l'erogato differito.
                DifferitoTenuto differito = RicettaDifferita.Cerca(richiesta.nre, null);
                string atteso = richiesta.tipoOperazione == "2" ? "sospeso" : "inviato";
                if (differito == null || differito.Stato != atteso)
                {
                    risposta.codEsitoSospensione = "9999";
                    risposta.ElencoErroriRicette = new[] { new Sos.ErroreRicetta { codEsito = "5050", esito = differito == null ? "NRE '" + richiesta.nre + "' non presente" : "Erogato differito " + differito.Stato, progPresc = "0", tipoErrore = "E" } };
                    return risposta;
                }
                differito.Stato = richiesta.tipoOperazione == "2" ? "inviato" : "sospeso";
                risposta.ElencoComunicazioni = new[] { new Sos.Comunicazione { codice = "0000", messaggio = "Erogato differito " + differito.IdRicetta + " " + differito.Stato } };
            }
            risposta.codEsitoSospensione = "0000";
            return risposta;
        }
    }

    public class ReportErogatoMensile : Rep.reportErogatoMensilePT
    {
        public Rep.ReportErogatoMensileRicevuta reportErogatoMensile(Rep.ReportErogatoMensileRichiesta richiesta)
        {
            Rep.ReportErogatoMensileRicevuta risposta = new Rep.ReportErogatoMensileRicevuta();
            string annoMese = new string((richiesta.annoMese ?? "").Where(char.IsDigit).ToArray());
            if (annoMese.Length != 6)
            {
                risposta.codEsitoVisualizzazione = "9999";
                risposta.ElencoErroriRicette = new[] { new Rep.ErroreRicetta { codEsito = "5060", esito = "AnnoMese '" + richiesta.annoMese + "' non valido", progPresc = "0", tipoErrore = "E" } };
                return risposta;
            }
            string mese = annoMese.Substring(0, 4) + "-" + annoMese.Substring(4);
            StringBuilder csv = new StringBuilder("Nre;IdRicetta;CfAssistito;DataRicezione;CodProdPrestErog;DescrProdPrestErog;QuantitaErogata;Prezzo;Stato\r\n");
            int righe = 0;
            lock (Archivio.Erogati)
            {
                Func<string, string, string, string, bool> struttura = (regione, asl, ssa, data) => regione == richiesta.codiceRegioneErogatore && asl == richiesta.codiceAslErogatore && ssa == richiesta.codiceSsaErogatore && data.StartsWith(mese);
                foreach (ErogatoTenuto e in Archivio.Erogati.Values.Where(e => struttura(e.Regione, e.Asl, e.Ssa, e.DataRicezione)))
                    foreach (var d in e.Dettagli) { csv.Append(string.Join(";", e.Nre, "", e.Cf, e.DataRicezione, d.codProdPrestErog, d.descrProdPrestErog, d.quantitaErogata, d.prezzo, e.Annullato ? "annullato" : "erogato") + "\r\n"); righe++; }
                foreach (DifferitoTenuto e in RicettaDifferita.Differiti.Values.Where(e => struttura(e.Regione, e.Asl, e.Ssa, e.DataRicezione)))
                    foreach (var d in e.Dettagli) { csv.Append(string.Join(";", e.Nre, e.IdRicetta, e.Cf, e.DataRicezione, d.codProdPrestErog, d.descrProdPrestErog, d.quantitaErogata, d.prezzo, e.Stato) + "\r\n"); righe++; }
            }
            risposta.fileCSV = ServerSostitutivo.Zip("ErogatoMensile_" + annoMese + ".csv", csv.ToString());
            risposta.codEsitoVisualizzazione = "0000";
            risposta.ElencoComunicazioni = new[] { new Rep.Comunicazione { codice = "0000", messaggio = righe + " righe per " + mese } };
            return risposta;
        }
    }
}
