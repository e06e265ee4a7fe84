// Servizio di annullamento del prescritto.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsAnnullaPrescritto
{
    /// <summary>
    /// XmlSerializer contract; property names below are the XML element names, matched
    /// case-sensitively.
    /// </summary>
    [ServiceContract(Namespace = "http://wsannullaprescritto.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface annullaPrescrittoPT
    {
        /// <summary>
        /// The SOAP action sent with each call; it must stay in step with the operation it names.
        /// </summary>
        [OperationContract(Action = "http://wsannullaprescritto.wsdl.sanita.finanze.it/annullaPrescritto")]
        AnnullaPrescrittoRicevuta annullaPrescritto(AnnullaPrescrittoRichiesta AnnullaPrescrittoRichiesta);
    }

    /// <summary>
    /// Instantiated by WsClientFactory.Crea through its (Binding, EndpointAddress) constructor. It
    /// forwards calls unchanged to the channel.
    /// </summary>
    public class annullaPrescrittoPTClient : ClientBase<annullaPrescrittoPT>, annullaPrescrittoPT
    {
        /// <summary>
        /// Under the prescription prefix rather than the erogatore one, and relative to the factory
        /// base.
        /// </summary>
        public const string Percorso = "DemRicettaPrescrittoServicesWeb/services/demAnnullaPrescritto";

        public annullaPrescrittoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public AnnullaPrescrittoRicevuta annullaPrescritto(AnnullaPrescrittoRichiesta AnnullaPrescrittoRichiesta)
        {
            return Channel.annullaPrescritto(AnnullaPrescrittoRichiesta);
        }
    }

    /// <summary>
    /// Only three strings: unlike the erogato cancellations, it has no region, ASL or SSA codes.
    /// </summary>
    public class AnnullaPrescrittoRichiesta
    {
        public string pinCode { get; set; }
        public string nre { get; set; }
        public string cfMedico { get; set; }
    }

    /// <summary>
    /// No dataRicezione or codAutenticazione here, only nre, the outcome code and the two lists.
    /// </summary>
    public class AnnullaPrescrittoRicevuta
    {
        public string nre { get; set; }
        public string codEsitoAnnullamento { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Its own type, distinct from the same-named classes in other namespaces.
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
