// Servizio FSE di recupero di un documento.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSERecuperoDocumento
{
    /// <summary>
    /// Declares a contract and client for fetching one stored document from the FSE, along with its
    /// MIME type. The request names the document by IdentificativoDocumento,
    /// IdentificativoRepository and IdentificativoOrgDoc, together with the requester's identity
    /// and context strings. The client forwards it through the ClientBase channel. The receipt
    /// returns the bytes in Documento, decoded from base64 by XmlSerializer, plus the outcome,
    /// fiscal codes and errors.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfserecuperodocumento.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface recuperoDocumentoPT
    {
        /// <summary>
        /// The server dispatches on this SOAP action, so the string must match the service's
        /// exactly.
        /// </summary>
        [OperationContract(Action = "http://wsfserecuperodocumento.wsdl.sanita.finanze.it/recuperoDocumento")]
        RecuperoDocumentoRicevuta recuperoDocumento(RecuperoDocumentoRichiesta RecuperoDocumentoRichiesta);
    }

    public class recuperoDocumentoPTClient : ClientBase<recuperoDocumentoPT>, recuperoDocumentoPT
    {
        public const string Percorso = "FSE/services/recuperoDocumento";

        public recuperoDocumentoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public RecuperoDocumentoRicevuta recuperoDocumento(RecuperoDocumentoRichiesta RecuperoDocumentoRichiesta)
        {
            // The whole document arrives in one response and is fully buffered before this
            // returns. Any size limit comes from the binding the caller supplied, such as its
            // MaxReceivedMessageSize.
            return Channel.recuperoDocumento(RecuperoDocumentoRichiesta);
        }
    }

    public class RecuperoDocumentoRichiesta
    {
        public string VersioneApplicativoRichiedente { get; set; }
        public string ContestoOperativo { get; set; }
        public string TipoDocumento { get; set; }
        public string IdentificativoAssistito { get; set; }
        public string FornitoreApplicativoRichiedente { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string IdentificativoRepository { get; set; }
        public string pinCode { get; set; }
        public string DescrizioneOrganizzazione { get; set; }
        public string PresaInCarico { get; set; }
        public string IdentificativoUtente { get; set; }
        public string IdentificativoDocumento { get; set; }
        public string IdentificativoOrgDoc { get; set; }
        public string IdentificativoApplicativoRichiedente { get; set; }
        public string StrutturaUtente { get; set; }
        public string RuoloUtente { get; set; }
        public string TipoAttivita { get; set; }
    }

    public class RecuperoDocumentoRicevuta
    {
        /// <summary>
        /// This is kept as a raw string, and no option parsing happens here.
        /// </summary>
        public string OpzioniResponse { get; set; }
        public string TipoMime { get; set; }
        public string IdentificativoRepository { get; set; }
        public string Esito { get; set; }
        public string IdentificativoDocumento { get; set; }
        public string IdentificativoOrgDoc { get; set; }
        /// <summary>
        /// This is null when the receipt has no Documento element, so check it together with Esito
        /// and ElencoErrori before use.
        /// </summary>
        public byte[] Documento { get; set; }
        public cfAssistitoType[] ElencoCFAssistito { get; set; }
        public ErroreFSE[] ElencoErrori { get; set; }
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
