// Servizio FSE dello stato dei consensi dell'assistito.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSEStatoConsensi
{
    /// <summary>
    /// WCF builds the client channel from this interface. XmlSerializerFormat makes XmlSerializer
    /// write the message bodies, so the public property names of the data classes below become XML
    /// element names. Renaming any of them changes the XML that is sent.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfsestatoconsensi.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface statoConsensiPT
    {
        /// <summary>
        /// The Action string goes out as the SOAP action header and has to match the service
        /// operation exactly. The parameter name becomes the name of the body element wrapping the
        /// request object.
        /// </summary>
        [OperationContract(Action = "http://wsfsestatoconsensi.wsdl.sanita.finanze.it/statoConsensi")]
        StatoConsensiRicevuta statoConsensi(StatoConsensiRichiesta StatoConsensiRichiesta);
    }

    public class statoConsensiPTClient : ClientBase<statoConsensiPT>, statoConsensiPT
    {
        /// <summary>
        /// Relative service path kept next to the client. The constructor does not read it: the
        /// complete address arrives through remoteAddress.
        /// </summary>
        public const string Percorso = "FSE/services/statoConsensi";

        /// <summary>
        /// Binding and address are passed to ClientBase unchanged. No channel is opened yet.
        /// </summary>
        public statoConsensiPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public StatoConsensiRicevuta statoConsensi(StatoConsensiRichiesta StatoConsensiRichiesta)
        {
            // ClientBase creates and opens the channel on first use, and the call blocks until the
            // reply. A SOAP fault surfaces as FaultException and a network failure as
            // CommunicationException or TimeoutException. After either, the client is faulted and
            // can only be aborted.
            return Channel.statoConsensi(StatoConsensiRichiesta);
        }
    }

    /// <summary>
    /// Every field is a string sent as set, with no format or presence check here. XmlSerializer
    /// leaves a null property out of the XML.
    /// </summary>
    public class StatoConsensiRichiesta
    {
        public string IdentificativoUtente { get; set; }
        public string pinCode { get; set; }
        public string IdentificativoOrganizzazione { get; set; }
        public string StrutturaUtente { get; set; }
        public string DescrizioneOrganizzazione { get; set; }
        public string RuoloUtente { get; set; }
        public string ContestoOperativo { get; set; }
        public string IdentificativoAssistitoGenitoreTutore { get; set; }
        public string PresaInCarico { get; set; }
        public string TipoAttivita { get; set; }
        public string IdentificativoAssistitoConsenso { get; set; }
    }

    public class StatoConsensiRicevuta
    {
        public string Esito { get; set; }
        public string IdentificativoAssistitoConsenso { get; set; }
        public string IdentificativoInformativaConsensi { get; set; }
        public string IdentificativoInformativaCorrente { get; set; }
        /// <summary>
        /// ListaConsensi and ElencoErrori stay null when the reply has no such element, and become
        /// empty arrays when the wrapper is present but empty. Check for null before iterating.
        /// </summary>
        public consensoType[] ListaConsensi { get; set; }
        public ErroreFSE[] ElencoErrori { get; set; }
    }

    public class consensoType
    {
        public string CodiceConsenso { get; set; }
        public string ValoreConsenso { get; set; }
        public string Data { get; set; }
        public string Note { get; set; }
    }

    public class ErroreFSE
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string tipoErrore { get; set; }
        public string fonte { get; set; }
    }
}
