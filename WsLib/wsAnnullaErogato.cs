// Servizio di annullamento dell'erogato.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsAnnullaErogato
{
    /// <summary>
    /// SOAP contract using XmlSerializer. The request and receipt classes below map to XML by their
    /// public property names, so renaming a property changes the element it reads or writes.
    /// </summary>
    [ServiceContract(Namespace = "http://wsannullaerogato.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface annullaErogatoPT
    {
        /// <summary>
        /// The Action string is sent as the SOAP action of each call; changing it changes which
        /// operation the request names.
        /// </summary>
        [OperationContract(Action = "http://wsannullaerogato.wsdl.sanita.finanze.it/annullaErogato")]
        AnnullaErogatoRicevuta annullaErogato(AnnullaErogatoRichiesta AnnullaErogatoRichiesta);
    }

    /// <summary>
    /// WsClientFactory.Crea builds this through the (Binding, EndpointAddress) constructor. Each
    /// method forwards straight to the channel proxy.
    /// </summary>
    public class annullaErogatoPTClient : ClientBase<annullaErogatoPT>, annullaErogatoPT
    {
        /// <summary>
        /// Resolved against the factory's base address, so it must stay relative and must not start
        /// with '/'.
        /// </summary>
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demAnnullaErogato";

        public annullaErogatoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public AnnullaErogatoRicevuta annullaErogato(AnnullaErogatoRichiesta AnnullaErogatoRichiesta)
        {
            return Channel.annullaErogato(AnnullaErogatoRichiesta);
        }
    }

    /// <summary>
    /// Every field is a string, so the serializer does no format checking; any formatting of codes
    /// is up to the caller.
    /// </summary>
    public class AnnullaErogatoRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        public string pwd { get; set; }
        public string nre { get; set; }
        public string cfAssistito { get; set; }
        public string codAnnullamento { get; set; }
    }

    /// <summary>
    /// dataRicezione stays a string, so the receipt carries the date text exactly as received,
    /// unparsed.
    /// </summary>
    public class AnnullaErogatoRicevuta
    {
        public string nre { get; set; }
        public string dataRicezione { get; set; }
        public string codAutenticazione { get; set; }
        public string codEsitoAnnullamento { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// ErroreRicetta and Comunicazione are declared separately in each service namespace. They are
    /// distinct types, so results from different clients cannot be mixed without copying.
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
