// Servizio di annullamento dell'erogato differito.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsAnnullaErogatoDiff
{
    /// <summary>
    /// SOAP contract with XmlSerializer, as for the other services. Request and receipt properties
    /// map to XML elements by exact, case-sensitive name.
    /// </summary>
    [ServiceContract(Namespace = "http://wsannullaerogatodiff.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface annullaErogatoDiffPT
    {
        /// <summary>
        /// Sent as the SOAP action of every call; it names the deferred operation, not
        /// annullaErogato.
        /// </summary>
        [OperationContract(Action = "http://wsannullaerogatodiff.wsdl.sanita.finanze.it/annullaErogatoDiff")]
        AnnullaErogatoDiffRicevuta annullaErogatoDiff(AnnullaErogatoDiffRichiesta AnnullaErogatoDiffRichiesta);
    }

    /// <summary>
    /// Created by WsClientFactory.Crea via its (Binding, EndpointAddress) constructor. The call
    /// goes straight to the channel.
    /// </summary>
    public class annullaErogatoDiffPTClient : ClientBase<annullaErogatoDiffPT>, annullaErogatoDiffPT
    {
        /// <summary>
        /// Same prefix as demAnnullaErogato but a different endpoint. It is relative to the factory
        /// base, so it has no leading '/'.
        /// </summary>
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demAnnullaErogatoDiff";

        public annullaErogatoDiffPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public AnnullaErogatoDiffRicevuta annullaErogatoDiff(AnnullaErogatoDiffRichiesta AnnullaErogatoDiffRichiesta)
        {
            return Channel.annullaErogatoDiff(AnnullaErogatoDiffRichiesta);
        }
    }

    /// <summary>
    /// The same fields as the non-deferred cancellation, plus idRicetta, with codAnnullamentoDiff
    /// in place of codAnnullamento. All are plain strings.
    /// </summary>
    public class AnnullaErogatoDiffRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        public string pwd { get; set; }
        public string idRicetta { get; set; }
        public string nre { get; set; }
        public string cfAssistito { get; set; }
        public string codAnnullamentoDiff { get; set; }
    }

    /// <summary>
    /// Echoes idRicetta and nre alongside the outcome code. Every value stays a string, exactly as
    /// received.
    /// </summary>
    public class AnnullaErogatoDiffRicevuta
    {
        public string idRicetta { get; set; }
        public string nre { get; set; }
        public string dataRicezione { get; set; }
        public string codAutenticazione { get; set; }
        public string codEsitoAnnullamento { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// A separate type from the identically named classes of the other services, and not assignable
    /// to them.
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
