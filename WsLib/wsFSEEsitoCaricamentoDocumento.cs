// Servizio FSE dell'esito del caricamento dei documenti.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSEEsitoCaricamentoDocumento
{
    /// <summary>
    /// Declares a contract and client for asking the FSE for the processing outcome of uploaded
    /// documents, given a date range and a list of temporary document identifiers. The client
    /// forwards the request through the ClientBase channel and returns the receipt deserialized by
    /// XmlSerializer. Each EsitoCaricamentoDocumentoType in the receipt pairs a temporary
    /// identifier with a document identifier, a processing state and a rejection reason.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfseesitocaricamentodocumento.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface esitoCaricamentoDocumentoPT
    {
        /// <summary>
        /// The server dispatches on this SOAP action, so the string must match the service's
        /// exactly.
        /// </summary>
        [OperationContract(Action = "http://wsfseesitocaricamentodocumento.wsdl.sanita.finanze.it/esitoCaricamentoDocumento")]
        EsitoCaricamentoDocumentoRicevuta esitoCaricamentoDocumento(EsitoCaricamentoDocumentoRichiesta EsitoCaricamentoDocumentoRichiesta);
    }

    public class esitoCaricamentoDocumentoPTClient : ClientBase<esitoCaricamentoDocumentoPT>, esitoCaricamentoDocumentoPT
    {
        public const string Percorso = "FSE/services/esitoCaricamentoDocumento";

        public esitoCaricamentoDocumentoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public EsitoCaricamentoDocumentoRicevuta esitoCaricamentoDocumento(EsitoCaricamentoDocumentoRichiesta EsitoCaricamentoDocumentoRichiesta)
        {
            // Nothing is caught here, so SOAP faults and communication errors reach the caller.
            return Channel.esitoCaricamentoDocumento(EsitoCaricamentoDocumentoRichiesta);
        }
    }

    public class EsitoCaricamentoDocumentoRichiesta
    {
        public string IdentificativoUtente { get; set; }
        public string pinCode { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string StrutturaUtente { get; set; }
        public string RuoloUtente { get; set; }
        /// <summary>
        /// The range bounds are strings sent verbatim. The client neither parses them nor checks
        /// that DataRicercaDA precedes DataRicercaA.
        /// </summary>
        public string DataRicercaDA { get; set; }
        public string DataRicercaA { get; set; }
        /// <summary>
        /// Each identifier becomes a string element inside an IdentificativiTemporaneiDocumenti
        /// wrapper. A null array omits the element.
        /// </summary>
        public string[] IdentificativiTemporaneiDocumenti { get; set; }
    }

    public class EsitoCaricamentoDocumentoRicevuta
    {
        public string Esito { get; set; }
        public string OpzioniResponse { get; set; }
        /// <summary>
        /// This is null when the response has no such element. Match entries by
        /// IdentificativoTemporaneoDocumento, since nothing here ties them to the request's order.
        /// </summary>
        public EsitoCaricamentoDocumentoType[] EsitoCaricamentoDocumento { get; set; }
        public ErroreFSE[] ElencoErrori { get; set; }
    }

    public class EsitoCaricamentoDocumentoType
    {
        public string IdentificativoDocumento { get; set; }
        public string IdentificativoTemporaneoDocumento { get; set; }
        public string StatoElaborazione { get; set; }
        public string MotivazioneScarto { get; set; }
    }

    public class ErroreFSE
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string tipoErrore { get; set; }
        public string fonte { get; set; }
    }
}
