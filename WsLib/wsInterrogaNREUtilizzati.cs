// Servizio di interrogazione degli NRE utilizzati.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsInterrogaNREUtilizzati
{
    /// <summary>
    /// XmlSerializer writes the request and reply, so property names below are the XML element
    /// names and must not be renamed.
    /// </summary>
    [ServiceContract(Namespace = "http://wsinterroganreutilizzati.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface interrogaNreUtilizzatiPT
    {
        /// <summary>
        /// The Action string is sent as the SOAP action header. The parameter name becomes the
        /// wrapper element around the request.
        /// </summary>
        [OperationContract(Action = "http://wsinterroganreutilizzati.wsdl.sanita.finanze.it/interrogaNreUtilizzati")]
        InterrogaNreUtilRicevuta interrogaNreUtilizzati(InterrogaNreUtilRichiesta InterrogaNreUtilRichiesta);
    }

    public class interrogaNreUtilizzatiPTClient : ClientBase<interrogaNreUtilizzatiPT>, interrogaNreUtilizzatiPT
    {
        /// <summary>
        /// Relative path under the same first segment as the invioPrescritto client. The
        /// constructor takes the full address instead.
        /// </summary>
        public const string Percorso = "DemRicettaPrescrittoServicesWeb/services/demInterrogaNreUtilizzati";

        public interrogaNreUtilizzatiPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public InterrogaNreUtilRicevuta interrogaNreUtilizzati(InterrogaNreUtilRichiesta InterrogaNreUtilRichiesta)
        {
            // Synchronous forward to the channel that ClientBase opens on first use. A faulted
            // client has to be aborted rather than closed.
            return Channel.interrogaNreUtilizzati(InterrogaNreUtilRichiesta);
        }
    }

    /// <summary>
    /// Filter fields. Null ones are omitted from the XML, and the dates are strings sent exactly as
    /// written, with no format or dal-before-al check.
    /// </summary>
    public class InterrogaNreUtilRichiesta
    {
        public string pinCode { get; set; }
        public string codRegione { get; set; }
        public string nre { get; set; }
        public string codLotto { get; set; }
        public string cfMedico { get; set; }
        public string cfAssistito { get; set; }
        public string tipoPrescr { get; set; }
        public string dataCompilazioneRicettaDal { get; set; }
        public string dataCompilazioneRicettaAl { get; set; }
    }

    public class InterrogaNreUtilRicevuta
    {
        /// <summary>
        /// Plain string result code, not interpreted by this code.
        /// </summary>
        public string codEsitoInterrogaNreUtilizzati { get; set; }
        /// <summary>
        /// Each array is null when its element is missing from the reply, so test before iterating.
        /// </summary>
        public NreUtilRecord[] ElencoNreUtilRecord { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    public class NreUtilRecord
    {
        public string nre { get; set; }
        public string cfMedico { get; set; }
        public string tipoPrescrizione { get; set; }
        public string dataCompilazioneRicetta { get; set; }
        public string cfAssistito { get; set; }
        public string provenienza { get; set; }
        public string lotto { get; set; }
        public string codAutenticazione { get; set; }
    }

    /// <summary>
    /// ErroreRicetta and Comunicazione are declared again in several namespaces of this library.
    /// Each copy is a separate type, so a value from one service cannot be assigned to another's
    /// type without copying fields.
    /// </summary>
    public class ErroreRicetta
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string progPresc { get; set; }
        public string tipoErrore { get; set; }
    }

    public class Comunicazione
    {
        public string codice { get; set; }
        public string messaggio { get; set; }
    }
}
