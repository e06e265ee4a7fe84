// Servizio FSE di comunicazione dei consensi dell'assistito.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsFSEComunicazioneConsensi
{
    /// <summary>
    /// Declares a contract and client for sending an assisted person's consents to the FSE, with
    /// the request, consent item, receipt and error classes. The request carries identity and
    /// context strings plus ListaConsensi. The client passes it unchanged through the ClientBase
    /// channel and returns the receipt deserialized by XmlSerializer. The outcome is read from
    /// Esito and ElencoErrori, while transport failures and SOAP faults surface as exceptions.
    /// </summary>
    [ServiceContract(Namespace = "http://wsfsecomunicazioneconsensi.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface comunicazioneConsensiPT
    {
        /// <summary>
        /// The server dispatches on this action string, so it must match the service's SOAP action.
        /// </summary>
        [OperationContract(Action = "http://wsfsecomunicazioneconsensi.wsdl.sanita.finanze.it/comunicazioneConsensi")]
        ComunicazioneConsensiRicevuta comunicazioneConsensi(ComunicazioneConsensiRichiesta ComunicazioneConsensiRichiesta);
    }

    public class comunicazioneConsensiPTClient : ClientBase<comunicazioneConsensiPT>, comunicazioneConsensiPT
    {
        public const string Percorso = "FSE/services/comunicazioneConsensi";

        public comunicazioneConsensiPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ComunicazioneConsensiRicevuta comunicazioneConsensi(ComunicazioneConsensiRichiesta ComunicazioneConsensiRichiesta)
        {
            // No retry and no error translation happen here. The channel's result or exception
            // goes straight back to the caller.
            return Channel.comunicazioneConsensi(ComunicazioneConsensiRichiesta);
        }
    }

    public class ComunicazioneConsensiRichiesta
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
        public string IdentificativoGenitoreConsenso { get; set; }
        public string IdentificativoInformativa { get; set; }
        /// <summary>
        /// Each consensoType becomes a consensoType element inside a ListaConsensi wrapper. A null
        /// list is left out of the message entirely.
        /// </summary>
        public consensoType[] ListaConsensi { get; set; }
    }

    public class consensoType
    {
        public string CodiceConsenso { get; set; }
        public string ValoreConsenso { get; set; }
        /// <summary>
        /// The date is kept as a string and sent verbatim, so its format is whatever the caller
        /// writes.
        /// </summary>
        public string Data { get; set; }
        public string Note { get; set; }
    }

    public class ComunicazioneConsensiRicevuta
    {
        public string Esito { get; set; }
        public string OpzioniResponse { get; set; }
        public string RegioneAssistenza { get; set; }
        /// <summary>
        /// This is null when the receipt has no ElencoErrori element, so check it before reading.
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
