// Servizio di sospensione dell'erogato differito.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsSospendiErogato
{
    /// <summary>
    /// Sends a suspension request for a prescription's deferred dispensing and returns the
    /// service's outcome. The request names the dispenser by region, ASL and SSA codes with pinCode
    /// and pwd, the prescription by nre and cfAssistito, and the action in tipoOperazione. The
    /// client passes it to the WCF channel unchanged. The reply holds codEsitoSospensione plus
    /// error and notice arrays, which are null when the reply omits them.
    /// </summary>
    [ServiceContract(Namespace = "http://wssospendierogato.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface sospendiErogatoPT
    {
        [OperationContract(Action = "http://wssospendierogato.wsdl.sanita.finanze.it/sospendiErogato")]
        SospendiErogatoRicevuta sospendiErogato(SospendiErogatoRichiesta SospendiErogatoRichiesta);
    }

    /// <summary>
    /// Forwards synchronously to Channel. Percorso is not applied, so calls go to the constructor's
    /// address, and faults surface as WCF exceptions.
    /// </summary>
    public class sospendiErogatoPTClient : ClientBase<sospendiErogatoPT>, sospendiErogatoPT
    {
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demSospendiErogato";

        public sospendiErogatoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public SospendiErogatoRicevuta sospendiErogato(SospendiErogatoRichiesta SospendiErogatoRichiesta)
        {
            return Channel.sospendiErogato(SospendiErogatoRichiesta);
        }
    }

    /// <summary>
    /// Null properties are omitted from the XML by XmlSerializer, so tipoOperazione must be set for
    /// the service to know what to do.
    /// </summary>
    public class SospendiErogatoRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        public string pwd { get; set; }
        public string nre { get; set; }
        public string cfAssistito { get; set; }
        public string tipoOperazione { get; set; }
    }

    public class SospendiErogatoRicevuta
    {
        public string codEsitoSospensione { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Local copies of the error and notice types. They have the same shape as in
    /// wsRicettaRicercaErogatore but are distinct types, so values cannot be passed between the two
    /// namespaces without copying.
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
