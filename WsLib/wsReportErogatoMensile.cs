// Servizio del resoconto mensile dell'erogato di una struttura.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsReportErogatoMensile
{
    /// <summary>
    /// XmlSerializer writes the messages, so the property names below are the XML elements.
    /// </summary>
    [ServiceContract(Namespace = "http://wsreporterogatomensile.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface reportErogatoMensilePT
    {
        /// <summary>
        /// The Action string is the SOAP action header. The parameter name becomes the request's
        /// wrapper element.
        /// </summary>
        [OperationContract(Action = "http://wsreporterogatomensile.wsdl.sanita.finanze.it/reportErogatoMensile")]
        ReportErogatoMensileRicevuta reportErogatoMensile(ReportErogatoMensileRichiesta ReportErogatoMensileRichiesta);
    }

    public class reportErogatoMensilePTClient : ClientBase<reportErogatoMensilePT>, reportErogatoMensilePT
    {
        /// <summary>
        /// Relative path under the same first segment as the invioErogato client. The constructor
        /// takes the full address instead.
        /// </summary>
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demReportErogatoMensile";

        public reportErogatoMensilePTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ReportErogatoMensileRicevuta reportErogatoMensile(ReportErogatoMensileRichiesta ReportErogatoMensileRichiesta)
        {
            // Synchronous forward to the channel. A fault leaves the client faulted and in need of
            // aborting.
            return Channel.reportErogatoMensile(ReportErogatoMensileRichiesta);
        }
    }

    public class ReportErogatoMensileRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        /// <summary>
        /// Month as a string, sent as written with no format check.
        /// </summary>
        public string annoMese { get; set; }
    }

    public class ReportErogatoMensileRicevuta
    {
        public string codEsitoVisualizzazione { get; set; }
        /// <summary>
        /// Report bytes decoded from base64 by XmlSerializer, null when absent. This code sets no
        /// text encoding for reading them as CSV.
        /// </summary>
        public byte[] fileCSV { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Copy of ErroreRicetta local to this namespace.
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
