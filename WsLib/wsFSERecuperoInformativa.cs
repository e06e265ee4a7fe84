// Servizio FSE di recupero dell'informativa e della modulistica.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSERecuperoInformativa
{
    /// <summary>
    /// Declares a contract and client for retrieving an information notice and its forms from the
    /// FSE by IdentificativoInformativa. The client forwards the request through the ClientBase
    /// channel. The receipt returns both contents as byte arrays, decoded from base64 by
    /// XmlSerializer, each with its own MIME type string.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfserecuperoinformativa.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface recuperoInformativaPT
    {
        /// <summary>
        /// The server dispatches on this SOAP action, so the string must match the service's
        /// exactly.
        /// </summary>
        [OperationContract(Action = "http://wsfserecuperoinformativa.wsdl.sanita.finanze.it/recuperoInformativa")]
        RecuperoInformativaRicevuta recuperoInformativa(RecuperoInformativaRichiesta RecuperoInformativaRichiesta);
    }

    public class recuperoInformativaPTClient : ClientBase<recuperoInformativaPT>, recuperoInformativaPT
    {
        public const string Percorso = "FSE/services/recuperoInformativa";

        public recuperoInformativaPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public RecuperoInformativaRicevuta recuperoInformativa(RecuperoInformativaRichiesta RecuperoInformativaRichiesta)
        {
            // No retry and no error translation happen here. The channel's result or exception
            // goes straight back to the caller.
            return Channel.recuperoInformativa(RecuperoInformativaRichiesta);
        }
    }

    public class RecuperoInformativaRichiesta
    {
        public string IdentificativoUtente { get; set; }
        public string pinCode { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string StrutturaUtente { get; set; }
        public string RuoloUtente { get; set; }
        public string TipoAttivita { get; set; }
        /// <summary>
        /// This is sent as given, and the client does not check that it is set before the call.
        /// </summary>
        public string IdentificativoInformativa { get; set; }
    }

    public class RecuperoInformativaRicevuta
    {
        public string Esito { get; set; }
        public string OpzioniResponse { get; set; }
        public string IdentificativoInformativa { get; set; }
        public string TipoMimeInformativa { get; set; }
        public string TipoMimeModulistica { get; set; }
        /// <summary>
        /// Each array is null when its element is missing from the receipt. Check both before
        /// writing them out with their MIME types.
        /// </summary>
        public byte[] Informativa { get; set; }
        public byte[] Modulistica { get; set; }
        /// <summary>
        /// This is null when the receipt reports no errors element.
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
