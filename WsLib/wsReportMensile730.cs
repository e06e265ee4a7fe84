// Servizio del resoconto mensile degli invii 730 (zip di righe CSV).
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsReportMensile730
{
    /// <summary>
    /// XmlSerializerFormat makes the property names below the XML element names.
    /// </summary>
    [ServiceContract(Namespace = "http://wsreportmensile730.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface ReportMensile730p
    {
        /// <summary>
        /// The Action string is the SOAP action header. The parameter name wraps the request in the
        /// body.
        /// </summary>
        [OperationContract(Action = "http://wsreportmensile730.wsdl.sanita.finanze.it/ReportMensile")]
        reportMensileResponse ReportMensile(reportMensileRequest reportMensileRequest);
    }

    public class ReportMensile730pPortClient : ClientBase<ReportMensile730p>, ReportMensile730p
    {
        /// <summary>
        /// Relative path. The constructor uses the address passed in, not this constant.
        /// </summary>
        public const string Percorso = "ReportMensile730pWeb/ReportMensile730pPort";

        public ReportMensile730pPortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public reportMensileResponse ReportMensile(reportMensileRequest reportMensileRequest)
        {
            // Blocks until the reply. A fault leaves the client to be aborted.
            return Channel.ReportMensile(reportMensileRequest);
        }
    }

    public class reportMensileRequest
    {
        public string pincode { get; set; }
        public string annoMese { get; set; }
        /// <summary>
        /// tipoEstrazione and annoMese are strings sent unchanged, with no value check here.
        /// </summary>
        public string tipoEstrazione { get; set; }
        public string opzionale1 { get; set; }
        public string opzionale2 { get; set; }
        public string opzionale3 { get; set; }
        /// <summary>
        /// Distinct from ProprietarioType in wsInterrogazionePuntuale730 although the fields match.
        /// </summary>
        public ProprietarioType Proprietario { get; set; }
    }

    public class ProprietarioType
    {
        public string codiceRegione { get; set; }
        public string codiceAsl { get; set; }
        public string codiceSSA { get; set; }
        public string cfProprietario { get; set; }
    }

    public class reportMensileResponse
    {
        public string esitoChiamata { get; set; }
        /// <summary>
        /// Raw bytes as received, null when the element is missing. This code does not unpack or
        /// parse them.
        /// </summary>
        public byte[] fileCSV { get; set; }
        public MessaggioType[] listaMessaggi { get; set; }
    }

    public class MessaggioType
    {
        public string codice { get; set; }
        public string descrizione { get; set; }
        public string tipo { get; set; }
    }
}
