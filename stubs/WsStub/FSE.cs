// Server sostitutivo: fascicolo sanitario elettronico. Consensi tenuti per assistito, informativa e modulistica per
// organizzazione, documenti caricati (da FSEComunicazioneMetadati) per identificativo temporaneo.
using System;
using System.Collections.Generic;
using System.Linq;
using Cc = WsLib.wsFSEComunicazioneConsensi;
using Ci = WsLib.wsFSEComunicazioneInformativa;
using Ri = WsLib.wsFSERecuperoInformativa;
using Sc = WsLib.wsFSEStatoConsensi;
using Ec = WsLib.wsFSEEsitoCaricamentoDocumento;

namespace WsStub
{
    public class InformativaTenuta
    {
        public string Identificativo, Regione, TipoMimeInformativa, TipoMimeModulistica;
        public byte[] Informativa, Modulistica;
    }

    public class DocumentoFSE
    {
        public string IdentificativoDocumento, IdentificativoTemporaneo, Assistito, Data, StatoElaborazione, MotivazioneScarto, NomeFile;
        public byte[] Contenuto;
        public object Metadati, Opzioni;
    }

    public static class Fascicolo
    {
        /// <summary>
        /// Consents, notices and uploaded documents live only in these static in-memory
        /// dictionaries and are gone when the process ends, unlike the real health record service,
        /// which keeps them for later status, retrieval and search calls.
        /// </summary>
        public static readonly Dictionary<string, List<Cc.consensoType>> Consensi = new Dictionary<string, List<Cc.consensoType>>();
        public static readonly Dictionary<string, string> InformativaConsensi = new Dictionary<string, string>();
        public static readonly Dictionary<string, InformativaTenuta> Informative = new Dictionary<string, InformativaTenuta>();
        public static readonly Dictionary<string, DocumentoFSE> Documenti = new Dictionary<string, DocumentoFSE>();
        // Numeri progressivi degli identificativi dati: non si ripetono anche quando un elemento è sostituito o tolto.
        public static int NumeroInformative, NumeroDocumenti;
    }

    public class ComunicazioneConsensi : Cc.comunicazioneConsensiPT
    {
        public Cc.ComunicazioneConsensiRicevuta comunicazioneConsensi(Cc.ComunicazioneConsensiRichiesta richiesta)
        {
            string assistito = (richiesta.IdentificativoAssistitoConsenso ?? "").Trim();
            var dati = (richiesta.ListaConsensi ?? new Cc.consensoType[0]).Where(c => c != null && !string.IsNullOrEmpty(c.CodiceConsenso)).ToList();
            if (assistito == "" || dati.Count == 0)
                return new Cc.ComunicazioneConsensiRicevuta { Esito = "1001", ElencoErrori = new[] { new Cc.ErroreFSE { codEsito = "1001", esito = assistito == "" ? "Assistito mancante" : "Nessun consenso", tipoErrore = "E", fonte = "FSE" } } };
            lock (Fascicolo.Consensi)
            {
                List<Cc.consensoType> tenuti;
                if (!Fascicolo.Consensi.TryGetValue(assistito, out tenuti)) Fascicolo.Consensi[assistito] = tenuti = new List<Cc.consensoType>();
                foreach (Cc.consensoType consenso in dati)
                {
                    string cifre = new string((consenso.Data ?? "").Where(char.IsDigit).ToArray());
                    tenuti.RemoveAll(c => c.CodiceConsenso == consenso.CodiceConsenso);
                    tenuti.Add(new Cc.consensoType { CodiceConsenso = consenso.CodiceConsenso, ValoreConsenso = consenso.ValoreConsenso, Note = consenso.Note, Data = cifre.Length >= 14 ? cifre.Substring(0, 14) : DateTime.Now.ToString("yyyyMMddHHmmss") });
                }
                Fascicolo.InformativaConsensi[assistito] = richiesta.IdentificativoInformativa ?? "";
            }
            return new Cc.ComunicazioneConsensiRicevuta { Esito = "0000", RegioneAssistenza = (richiesta.StrutturaUtente ?? "").Length >= 3 ? richiesta.StrutturaUtente.Substring(0, 3) : richiesta.StrutturaUtente };
        }
    }

    public class StatoConsensi : Sc.statoConsensiPT
    {
        public Sc.StatoConsensiRicevuta statoConsensi(Sc.StatoConsensiRichiesta richiesta)
        {
            string assistito = (richiesta.IdentificativoAssistitoConsenso ?? "").Trim();
            lock (Fascicolo.Consensi)
            {
                List<Cc.consensoType> tenuti;
                if (!Fascicolo.Consensi.TryGetValue(assistito, out tenuti))
                    return new Sc.StatoConsensiRicevuta { Esito = "1002", ElencoErrori = new[] { new Sc.ErroreFSE { codEsito = "1002", esito = "Nessun consenso per l'assistito '" + assistito + "'", tipoErrore = "E", fonte = "FSE" } } };
                InformativaTenuta corrente;
                Fascicolo.Informative.TryGetValue(richiesta.IdentificativoOrganizzazione ?? "", out corrente);
                return new Sc.StatoConsensiRicevuta
                {
                    Esito = "0000", IdentificativoAssistitoConsenso = assistito, IdentificativoInformativaConsensi = Fascicolo.InformativaConsensi[assistito],
                    IdentificativoInformativaCorrente = corrente != null ? corrente.Identificativo : "",
                    ListaConsensi = tenuti.Select(c => new Sc.consensoType { CodiceConsenso = c.CodiceConsenso, ValoreConsenso = c.ValoreConsenso, Data = c.Data, Note = c.Note }).ToArray()
                };
            }
        }
    }

    public class ComunicazioneInformativa : Ci.comunicazioneInformativaPT
    {
        public Ci.ComunicazioneInformativaRicevuta comunicazioneInformativa(Ci.ComunicazioneInformativaRichiesta richiesta)
        {
            string organizzazione = (richiesta.IdentificativoOrganizzazione ?? "").Trim();
            if (organizzazione == "" || richiesta.Informativa == null || richiesta.Informativa.Length == 0)
                return new Ci.ComunicazioneInformativaRicevuta { Esito = "1003", ElencoErrori = new[] { new Ci.ErroreFSE { codEsito = "1003", esito = organizzazione == "" ? "Organizzazione mancante" : "Informativa vuota", tipoErrore = "E", fonte = "FSE" } } };
            lock (Fascicolo.Informative)
            {
                InformativaTenuta tenuta = new InformativaTenuta
                {
                    Identificativo = "INF-" + organizzazione + "-" + ++Fascicolo.NumeroInformative, Regione = richiesta.IdentificativoRegione,
                    TipoMimeInformativa = richiesta.TipoMimeInformativa, TipoMimeModulistica = richiesta.TipoMimeModulistica,
                    Informativa = richiesta.Informativa, Modulistica = richiesta.Modulistica
                };
                Fascicolo.Informative[organizzazione] = tenuta;
                return new Ci.ComunicazioneInformativaRicevuta { Esito = "0000", IdentificativoInformativaSottomessa = tenuta.Identificativo, IdentificativoRegione = tenuta.Regione };
            }
        }
    }

    public class RecuperoInformativa : Ri.recuperoInformativaPT
    {
        public Ri.RecuperoInformativaRicevuta recuperoInformativa(Ri.RecuperoInformativaRichiesta richiesta)
        {
            lock (Fascicolo.Informative)
            {
                InformativaTenuta tenuta;
                if (!Fascicolo.Informative.TryGetValue((richiesta.IdentificativoOrganizzazione ?? "").Trim(), out tenuta)
                    || (!string.IsNullOrEmpty(richiesta.IdentificativoInformativa) && richiesta.IdentificativoInformativa != tenuta.Identificativo))
                    return new Ri.RecuperoInformativaRicevuta { Esito = "1004", ElencoErrori = new[] { new Ri.ErroreFSE { codEsito = "1004", esito = "Informativa non presente", tipoErrore = "E", fonte = "FSE" } } };
                return new Ri.RecuperoInformativaRicevuta
                {
                    Esito = "0000", IdentificativoInformativa = tenuta.Identificativo, TipoMimeInformativa = tenuta.TipoMimeInformativa, TipoMimeModulistica = tenuta.TipoMimeModulistica,
                    Informativa = tenuta.Informativa, Modulistica = tenuta.Modulistica ?? new byte[0]
                };
            }
        }
    }

    public class EsitoCaricamentoDocumento : Ec.esitoCaricamentoDocumentoPT
    {
        public Ec.EsitoCaricamentoDocumentoRicevuta esitoCaricamentoDocumento(Ec.EsitoCaricamentoDocumentoRichiesta richiesta)
        {
            lock (Fascicolo.Documenti)
            {
                string[] cercati = richiesta.IdentificativiTemporaneiDocumenti ?? new string[0];
                var trovati = Fascicolo.Documenti.Values.Where(d => cercati.Length > 0 ? cercati.Contains(d.IdentificativoTemporaneo)
                    : Prescritti.NelPeriodo(d.Data, richiesta.DataRicercaDA, richiesta.DataRicercaA)).ToList();
                if (trovati.Count == 0)
                    return new Ec.EsitoCaricamentoDocumentoRicevuta { Esito = "1005", ElencoErrori = new[] { new Ec.ErroreFSE { codEsito = "1005", esito = "Nessun documento '" + string.Join(",", cercati) + "'", tipoErrore = "E", fonte = "FSE" } } };
                return new Ec.EsitoCaricamentoDocumentoRicevuta
                {
                    Esito = "0000",
                    EsitoCaricamentoDocumento = trovati.Select(d => new Ec.EsitoCaricamentoDocumentoType { IdentificativoDocumento = d.IdentificativoDocumento, IdentificativoTemporaneoDocumento = d.IdentificativoTemporaneo, StatoElaborazione = d.StatoElaborazione, MotivazioneScarto = d.MotivazioneScarto }).ToArray()
                };
            }
        }
    }
}
