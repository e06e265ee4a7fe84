// Servizio FSE di ricerca dei documenti dell'assistito.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSERicercaDocumenti
{
    /// <summary>
    /// Declares a contract and client for searching an assisted person's FSE documents, filtered by
    /// type, state, author, date range and document identifiers. The client sends
    /// RicercaDocumentiRichiesta through the ClientBase channel and returns the receipt, with one
    /// metadatoRicercaType per document listed, plus fiscal codes and errors. Each result carries
    /// IdentificativoDocumento, IdentificativoRepository and IdentificativoOrgDoc, the same field
    /// names RecuperoDocumentoRichiesta uses to name a document.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfsericercadocumenti.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface ricercaDocumentiPT
    {
        /// <summary>
        /// The server dispatches on this SOAP action, so the string must match the service's
        /// exactly.
        /// </summary>
        [OperationContract(Action = "http://wsfsericercadocumenti.wsdl.sanita.finanze.it/ricercaDocumenti")]
        RicercaDocumentiRicevuta ricercaDocumenti(RicercaDocumentiRichiesta RicercaDocumentiRichiesta);
    }

    public class ricercaDocumentiPTClient : ClientBase<ricercaDocumentiPT>, ricercaDocumentiPT
    {
        public const string Percorso = "FSE/services/ricercaDocumenti";

        public ricercaDocumentiPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public RicercaDocumentiRicevuta ricercaDocumenti(RicercaDocumentiRichiesta RicercaDocumentiRichiesta)
        {
            // The request is serialized as passed. Faults and communication errors propagate to
            // the caller unchanged.
            return Channel.ricercaDocumenti(RicercaDocumentiRichiesta);
        }
    }

    public class RicercaDocumentiRichiesta
    {
        public string TipologiaDocumentoAlto { get; set; }
        public string StatoDocumento { get; set; }
        public string VersioneApplicativoRichiedente { get; set; }
        public string pinCode { get; set; }
        public string TipoDocumento { get; set; }
        /// <summary>
        /// IdentificativoAssistito and IdentificativoAssistitoDoc are separate fields, and each is
        /// sent as set. The client does not fill one from the other.
        /// </summary>
        public string IdentificativoAssistito { get; set; }
        public string CodiceFiscaleAutore { get; set; }
        public string PresaInCarico { get; set; }
        public string IdentificativoAssistitoDoc { get; set; }
        public string FornitoreApplicativoRichiedente { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string DescrizioneOrganizzazione { get; set; }
        public string IdentificativoApplicativoRichiedente { get; set; }
        public string RuoloUtente { get; set; }
        public string IdentificativoUtente { get; set; }
        public string TipoAttivita { get; set; }
        /// <summary>
        /// DataRicercaA is declared before DataRicercaDA. XmlSerializer normally writes properties
        /// in declaration order, so reordering these properties changes the element order in the
        /// message.
        /// </summary>
        public string DataRicercaA { get; set; }
        public string DataRicercaDA { get; set; }
        public string StrutturaUtente { get; set; }
        public string ContestoOperativo { get; set; }
        /// <summary>
        /// Each value becomes a string element inside a wrapper named after the property. A null
        /// array omits the element.
        /// </summary>
        public string[] TipologiaDocumento { get; set; }
        public string[] IdentificativoDocumento { get; set; }
    }

    public class RicercaDocumentiRicevuta
    {
        public string Esito { get; set; }
        /// <summary>
        /// This is null when the receipt has no Metadato element, so callers must handle that case
        /// as well as an empty array.
        /// </summary>
        public metadatoRicercaType[] Metadato { get; set; }
        public cfAssistitoType[] ElencoCFAssistito { get; set; }
        public ErroreFSE[] ElencoErrori { get; set; }
    }

    public class metadatoRicercaType
    {
        public string CodiceFiscaleAutore { get; set; }
        public string IdentificativoDocumento { get; set; }
        public string AssettoOrganizzativo { get; set; }
        public string DataInizioPrestazione { get; set; }
        public string DocumentoFirmato { get; set; }
        public string LID { get; set; }
        public string DataFinePrestazione { get; set; }
        public string TipologiaDocumentoBasso { get; set; }
        public string LinguaDocumento { get; set; }
        public string IdentificativoPaziente { get; set; }
        public string IdentificativoOrgDoc { get; set; }
        public string TelecAutore { get; set; }
        /// <summary>
        /// Descrizione and RiferimentoDocPrescr are single strings here, but string arrays in the
        /// submission metadata. Values therefore do not map one-to-one between the two types.
        /// </summary>
        public string Descrizione { get; set; }
        public string SizeDoc { get; set; }
        public string IdentificativoUnivocoDocumento { get; set; }
        public string IstituzioneAutore { get; set; }
        public string SpecialitaAutore { get; set; }
        public string ConservazioneSost { get; set; }
        public string TipologiaDocumentoAlto { get; set; }
        public string RuoloAutore { get; set; }
        public string DataValidazioneDocumento { get; set; }
        public string TipologiaDocumentoMedio { get; set; }
        public string VersioneOggettoDocumento { get; set; }
        public string RegimeDocumento { get; set; }
        public string HashDoc { get; set; }
        public string TipologiaStrutturaProdDoc { get; set; }
        public string RiferimentoDocPrescr { get; set; }
        public string IdentificativoAssistito { get; set; }
        public string TipoMime { get; set; }
        public string LivelloConfidenzialita { get; set; }
        public string IdentificativoRepository { get; set; }
        /// <summary>
        /// These are per-document options, typed as this namespace's own opzioniType.
        /// </summary>
        public opzioniType[] elencoOpzioniMetadati { get; set; }
    }

    public class ErroreFSE
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string tipoErrore { get; set; }
        public string fonte { get; set; }
    }

    public class cfAssistitoType
    {
        public string cf { get; set; }
        public string attivo { get; set; }
    }

    public class opzioniType
    {
        public string chiave { get; set; }
        public string valore { get; set; }
        public string tipo { get; set; }
    }
}
