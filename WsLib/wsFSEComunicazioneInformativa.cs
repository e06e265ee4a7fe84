// Servizio FSE di comunicazione dell'informativa e della modulistica dell'organizzazione.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSEComunicazioneInformativa
{
    /// <summary>
    /// Declares a contract and client for uploading an organization's information notice and forms
    /// to the FSE as binary content, each with its MIME type. The client forwards the request
    /// through the ClientBase channel. The receipt returns the identifier assigned to the submitted
    /// notice, the region and any errors.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfsecomunicazioneinformativa.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface comunicazioneInformativaPT
    {
        /// <summary>
        /// The server dispatches on this SOAP action, so the string must match the service exactly.
        /// </summary>
        [OperationContract(Action = "http://wsfsecomunicazioneinformativa.wsdl.sanita.finanze.it/comunicazioneInformativa")]
        ComunicazioneInformativaRicevuta comunicazioneInformativa(ComunicazioneInformativaRichiesta ComunicazioneInformativaRichiesta);
    }

    public class comunicazioneInformativaPTClient : ClientBase<comunicazioneInformativaPT>, comunicazioneInformativaPT
    {
        public const string Percorso = "FSE/services/comunicazioneInformativa";

        public comunicazioneInformativaPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ComunicazioneInformativaRicevuta comunicazioneInformativa(ComunicazioneInformativaRichiesta ComunicazioneInformativaRichiesta)
        {
            return Channel.comunicazioneInformativa(ComunicazioneInformativaRichiesta);
        }
    }

    public class ComunicazioneInformativaRichiesta
    {
        public string IdentificativoUtente { get; set; }
        public string pinCode { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string IdentificativoRegione { get; set; }
        public string StrutturaUtente { get; set; }
        public string RuoloUtente { get; set; }
        public string TipoAttivita { get; set; }
        /// <summary>
        /// This is sent as given. Nothing here checks that it describes the bytes in Informativa,
        /// and the same holds for TipoMimeModulistica and Modulistica.
        /// </summary>
        public string TipoMimeInformativa { get; set; }
        public string TipoMimeModulistica { get; set; }
        /// <summary>
        /// XmlSerializer writes byte arrays as base64 text, which takes four characters per three
        /// bytes. For example, 300 bytes become 400 characters on the wire.
        /// </summary>
        public byte[] Informativa { get; set; }
        public byte[] Modulistica { get; set; }
    }

    public class ComunicazioneInformativaRicevuta
    {
        public string Esito { get; set; }
        public string OpzioniResponse { get; set; }
        public string IdentificativoInformativaSottomessa { get; set; }
        public string IdentificativoRegione { get; set; }
        /// <summary>
        /// This is null when the receipt has no ElencoErrori element, so check it before reading.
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
}
