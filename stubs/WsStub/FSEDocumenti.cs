// Server sostitutivo: documenti del fascicolo (comunicazione e cancellazione dei metadati, recupero, ricerca).
using System;
using System.Linq;
using Cm = WsLib.wsFSEComunicazioneMetadati;
using Cx = WsLib.wsFSECancellazioneMetadati;
using Rd = WsLib.wsFSERecuperoDocumento;
using Rc = WsLib.wsFSERicercaDocumenti;

namespace WsStub
{
    public class ComunicazioneMetadati : Cm.comunicazioneMetadatiPT
    {
        public Cm.ComunicazioneMetadatiRicevuta comunicazioneMetadati(Cm.ComunicazioneMetadatiRichiesta richiesta)
        {
            Cm.metadatoType metadato = richiesta.Metadato != null && richiesta.Metadato.Length > 0 ? richiesta.Metadato[0] : null;
            string assistito = metadato != null && !string.IsNullOrEmpty(metadato.IdentificativoAssistito) ? metadato.IdentificativoAssistito : richiesta.IdentificativoAssistito;
            if (string.IsNullOrEmpty(assistito) || richiesta.documento == null || richiesta.documento.Length == 0)
                return new Cm.ComunicazioneMetadatiRicevuta { Esito = "1006", ElencoErrori = new[] { new Cm.ErroreFSE { codEsito = "1006", esito = string.IsNullOrEmpty(assistito) ? "Assistito mancante" : "Documento vuoto", tipoErrore = "E", fonte = "FSE" } } };
            lock (Fascicolo.Documenti)
            {
                int numero = ++Fascicolo.NumeroDocumenti;
                DocumentoFSE documento = new DocumentoFSE
                {
                    IdentificativoDocumento = !string.IsNullOrEmpty(metadato.IdentificativoDocumento) ? metadato.IdentificativoDocumento : "DOC-" + numero,
                    IdentificativoTemporaneo = "TMP-" + numero, Assistito = assistito, Data = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    StatoElaborazione = "ELABORATO", MotivazioneScarto = "", Contenuto = richiesta.documento, Metadati = metadato, Opzioni = richiesta.OpzioniRequest
                };
                Fascicolo.Documenti[documento.IdentificativoDocumento] = documento;
                return new Cm.ComunicazioneMetadatiRicevuta
                {
                    Esito = "0000", IdentificativoDocumento = new[] { documento.IdentificativoDocumento },
                    OpzioniResponse = new[] { new Cm.opzioniType { chiave = "IdentificativoTemporaneoDocumento", valore = documento.IdentificativoTemporaneo, tipo = "string" } },
                    ElencoCFAssistito = new[] { new Cm.cfAssistitoType { cf = assistito, attivo = "true" } }
                };
            }
        }
    }

    public class CancellazioneMetadati : Cx.cancellazioneMetadatiPT
    {
        public Cx.CancellazioneMetadatiRicevuta cancellazioneMetadati(Cx.CancellazioneMetadatiRichiesta richiesta)
        {
            string id = richiesta.IdentificativoDocumento != null && richiesta.IdentificativoDocumento.Length > 0 ? richiesta.IdentificativoDocumento[0] : "";
            lock (Fascicolo.Documenti)
            {
                DocumentoFSE documento;
                if (!Fascicolo.Documenti.TryGetValue(id, out documento) || documento.Assistito != richiesta.IdentificativoAssistito)
                    return new Cx.CancellazioneMetadatiRicevuta { Esito = "1007", ElencoErrori = new[] { new Cx.ErroreFSE { codEsito = "1007", esito = "Documento '" + id + "' non presente", tipoErrore = "E", fonte = "FSE" } } };
                Fascicolo.Documenti.Remove(id);
                return new Cx.CancellazioneMetadatiRicevuta { Esito = "0000", ElencoCFAssistito = new[] { new Cx.cfAssistitoType { cf = documento.Assistito, attivo = "true" } } };
            }
        }
    }

    public class RecuperoDocumento : Rd.recuperoDocumentoPT
    {
        public Rd.RecuperoDocumentoRicevuta recuperoDocumento(Rd.RecuperoDocumentoRichiesta richiesta)
        {
            lock (Fascicolo.Documenti)
            {
                DocumentoFSE documento;
                if (!Fascicolo.Documenti.TryGetValue(richiesta.IdentificativoDocumento ?? "", out documento) || documento.Assistito != richiesta.IdentificativoAssistito)
                    return new Rd.RecuperoDocumentoRicevuta { Esito = "1007", ElencoErrori = new[] { new Rd.ErroreFSE { codEsito = "1007", esito = "Documento '" + richiesta.IdentificativoDocumento + "' non presente", tipoErrore = "E", fonte = "FSE" } } };
                Cm.metadatoType metadato = (Cm.metadatoType)documento.Metadati;
                return new Rd.RecuperoDocumentoRicevuta
                {
                    Esito = "0000", IdentificativoDocumento = documento.IdentificativoDocumento, IdentificativoOrgDoc = metadato.IdentificativoOrgDoc,
                    IdentificativoRepository = metadato.IdentificativoRepository, TipoMime = metadato.TipoMime, Documento = documento.Contenuto,
                    ElencoCFAssistito = new[] { new Rd.cfAssistitoType { cf = documento.Assistito, attivo = "true" } }
                };
            }
        }
    }

    public class RicercaDocumenti : Rc.ricercaDocumentiPT
    {
        public Rc.RicercaDocumentiRicevuta ricercaDocumenti(Rc.RicercaDocumentiRichiesta richiesta)
        {
            string assistito = !string.IsNullOrEmpty(richiesta.IdentificativoAssistitoDoc) ? richiesta.IdentificativoAssistitoDoc : richiesta.IdentificativoAssistito;
            lock (Fascicolo.Documenti)
            {
                var trovati = Fascicolo.Documenti.Values.Where(d => d.Assistito == assistito
                    && (richiesta.IdentificativoDocumento == null || richiesta.IdentificativoDocumento.Contains(d.IdentificativoDocumento))
                    && Prescritti.NelPeriodo(d.Data, richiesta.DataRicercaDA, richiesta.DataRicercaA)).ToList();
                if (trovati.Count == 0)
                    return new Rc.RicercaDocumentiRicevuta { Esito = "1008", ElencoErrori = new[] { new Rc.ErroreFSE { codEsito = "1008", esito = "Nessun documento per l'assistito '" + assistito + "'", tipoErrore = "E", fonte = "FSE" } } };
                return new Rc.RicercaDocumentiRicevuta
                {
                    Esito = "0000",
                    Metadato = trovati.Select(d =>
                    {
                        Cm.metadatoType metadato = (Cm.metadatoType)d.Metadati;
                        Rc.metadatoRicercaType trovato = Prescritti.Copia<Rc.metadatoRicercaType>(metadato);
                        trovato.IdentificativoAssistito = d.Assistito;
                        trovato.IdentificativoDocumento = d.IdentificativoDocumento;
                        trovato.SizeDoc = d.Contenuto.Length.ToString();
                        trovato.Descrizione = string.Join(",", metadato.Descrizione ?? new string[0]);
                        trovato.RiferimentoDocPrescr = string.Join(",", metadato.RiferimentoDocPrescr ?? new string[0]);
                        return trovato;
                    }).ToArray(),
                    ElencoCFAssistito = new[] { new Rc.cfAssistitoType { cf = assistito, attivo = "true" } }
                };
            }
        }
    }
}
