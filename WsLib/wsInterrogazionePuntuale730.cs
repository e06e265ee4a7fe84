// Servizio di interrogazione puntuale di un documento fiscale inviato per il 730.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsInterrogazionePuntuale730
{
    /// <summary>
    /// With XmlSerializerFormat, property names in the classes below are the XML element names, and
    /// value-type properties are always written.
    /// </summary>
    [ServiceContract(Namespace = "http://wsinterrogazionepuntuale730.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface InterrogazionePuntuale730p
    {
        /// <summary>
        /// The Action string is the SOAP action header and has to match the service. The request
        /// object is the only body argument.
        /// </summary>
        [OperationContract(Action = "http://wsinterrogazionepuntuale730.wsdl.sanita.finanze.it/InterrogazionePuntuale")]
        interrogazionePuntualeResponse InterrogazionePuntuale(interrogazionePuntualeRequest interrogazionePuntualeRequest);
    }

    public class InterrogazionePuntuale730pPortClient : ClientBase<InterrogazionePuntuale730p>, InterrogazionePuntuale730p
    {
        /// <summary>
        /// Relative path. The constructor ignores it and uses the address passed in.
        /// </summary>
        public const string Percorso = "InterrogazionePuntuale730pWeb/InterrogazionePuntuale730pPort";

        public InterrogazionePuntuale730pPortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public interrogazionePuntualeResponse InterrogazionePuntuale(interrogazionePuntualeRequest interrogazionePuntualeRequest)
        {
            // Blocks until the reply. A SOAP fault arrives as FaultException and leaves the client
            // faulted.
            return Channel.InterrogazionePuntuale(interrogazionePuntualeRequest);
        }
    }

    public class interrogazionePuntualeRequest
    {
        public string pincode { get; set; }
        public string opzionale1 { get; set; }
        public string opzionale2 { get; set; }
        public string opzionale3 { get; set; }
        /// <summary>
        /// Separate type from ProprietarioType in wsReportMensile730 and proprietario in the MTOM
        /// service, even though the four fields match.
        /// </summary>
        public ProprietarioType Proprietario { get; set; }
        public IdDocumentoFiscaleType idDocumentoFiscale { get; set; }
    }

    public class ProprietarioType
    {
        public string codiceRegione { get; set; }
        public string codiceAsl { get; set; }
        public string codiceSSA { get; set; }
        public string cfProprietario { get; set; }
    }

    public class IdDocumentoFiscaleType
    {
        public string pIva { get; set; }
        /// <summary>
        /// DateTime is a value type, so dataEmissione is always serialized. If never set, it goes
        /// out as DateTime.MinValue with its time part.
        /// </summary>
        public System.DateTime dataEmissione { get; set; }
        public IdDocumentoFiscaleTypeNumDocumentoFiscale numDocumentoFiscale { get; set; }
    }

    public class IdDocumentoFiscaleTypeNumDocumentoFiscale
    {
        /// <summary>
        /// int, always written. An unset dispositivo is sent as 0.
        /// </summary>
        public int dispositivo { get; set; }
        public string numDocumento { get; set; }
    }

    public class interrogazionePuntualeResponse
    {
        public string esitoChiamata { get; set; }
        /// <summary>
        /// documentoFiscale is null when the reply carries no document element. Read esitoChiamata
        /// and listaMessaggi before using it.
        /// </summary>
        public DocumentoFiscaleType documentoFiscale { get; set; }
        public MessaggioType[] listaMessaggi { get; set; }
    }

    public class DocumentoFiscaleType
    {
        public string idDocumentoFiscale { get; set; }
        public string protocollo { get; set; }
        public string nomeFile { get; set; }
        public string tipoInvio { get; set; }
        /// <summary>
        /// dataPagamento and dataInvio stay DateTime.MinValue when the reply omits them.
        /// </summary>
        public System.DateTime dataPagamento { get; set; }
        public System.DateTime dataInvio { get; set; }
        /// <summary>
        /// Both totals arrays are null when absent and empty when the wrapper has no entries.
        /// </summary>
        public VoceSpesaType[] totaliVociSpesa { get; set; }
        public VoceSpesaType[] totaliVociSpesaRimborsate { get; set; }
        public MessaggioType[] listaErroriDocumento { get; set; }
    }

    public class VoceSpesaType
    {
        public string tipoSpesa { get; set; }
        /// <summary>
        /// decimal, so amounts keep their exact decimal digits. A missing importo reads as 0.
        /// </summary>
        public decimal importo { get; set; }
    }

    public class MessaggioType
    {
        public string codice { get; set; }
        public string descrizione { get; set; }
        public string tipo { get; set; }
    }
}
