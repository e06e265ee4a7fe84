// Servizio FSE di cancellazione dei metadati (e del documento).
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSECancellazioneMetadati
{
    /// <summary>
    /// Declares a contract and client for the FSE operation that deletes document metadata, with
    /// its request, receipt, error and option classes. The caller fills
    /// CancellazioneMetadatiRichiesta, including the document type and identifier arrays, and the
    /// client sends it through the ClientBase channel using XmlSerializer. ErroreFSE,
    /// cfAssistitoType and opzioniType here are separate CLR types from the same-named classes in
    /// the other WsLib namespaces. Their values cannot be passed between services without copying
    /// field by field.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfsecancellazionemetadati.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface cancellazioneMetadatiPT
    {
        /// <summary>
        /// The SOAP action must match the server's exactly, because the server dispatches on this
        /// string.
        /// </summary>
        [OperationContract(Action = "http://wsfsecancellazionemetadati.wsdl.sanita.finanze.it/cancellazioneMetadati")]
        CancellazioneMetadatiRicevuta cancellazioneMetadati(CancellazioneMetadatiRichiesta CancellazioneMetadatiRichiesta);
    }

    public class cancellazioneMetadatiPTClient : ClientBase<cancellazioneMetadatiPT>, cancellazioneMetadatiPT
    {
        public const string Percorso = "FSE/services/cancellazioneMetadati";

        public cancellazioneMetadatiPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public CancellazioneMetadatiRicevuta cancellazioneMetadati(CancellazioneMetadatiRichiesta CancellazioneMetadatiRichiesta)
        {
            // The request is serialized exactly as passed, and no field gets a default value here.
            return Channel.cancellazioneMetadati(CancellazioneMetadatiRichiesta);
        }
    }

    public class CancellazioneMetadatiRichiesta
    {
        public string VersioneApplicativoRichiedente { get; set; }
        public string pinCode { get; set; }
        public string IdentificativoAssistito { get; set; }
        public string FornitoreApplicativoRichiedente { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string DescrizioneOrganizzazione { get; set; }
        public string IdentificativoApplicativoRichiedente { get; set; }
        public string RuoloUtente { get; set; }
        public string IdentificativoUtente { get; set; }
        public string TipoAttivita { get; set; }
        public string StrutturaUtente { get; set; }
        public string ContestoOperativo { get; set; }
        /// <summary>
        /// Each item is serialized as an element named string inside a wrapper named after the
        /// property. The client does not compare the lengths of this array and
        /// IdentificativoDocumento.
        /// </summary>
        public string[] TipoDocumento { get; set; }
        public string[] IdentificativoDocumento { get; set; }
    }

    public class CancellazioneMetadatiRicevuta
    {
        public string Esito { get; set; }
        /// <summary>
        /// In this receipt the options come back as one string, while the metadata submission
        /// receipt uses an opzioniType array.
        /// </summary>
        public string OpzioniResponse { get; set; }
        public cfAssistitoType[] ElencoCFAssistito { get; set; }
        /// <summary>
        /// This is null when the receipt has no ElencoErrori element, so check it before iterating.
        /// </summary>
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
