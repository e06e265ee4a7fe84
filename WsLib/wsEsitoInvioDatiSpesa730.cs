// Servizio degli esiti degli invii dei dati di spesa per il 730 precompilato.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsEsitoInvioDatiSpesa730
{
    /// <summary>
    /// Declares a contract and client for querying the outcomes of data submissions by date range
    /// and protocol, with its input and output classes. The client forwards datiInput through the
    /// ClientBase channel and returns the datiOutput deserialized by XmlSerializer. Positive and
    /// negative outcomes come back in separate arrays.
    /// </summary>
    [ServiceContract(Namespace = "http://wsesitoinviodatispesa730.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface EsitoInvioDatiSpesa730
    {
        /// <summary>
        /// This must equal the server's SOAP action for EsitoInvii. Otherwise the server cannot
        /// dispatch the call.
        /// </summary>
        [OperationContract(Action = "http://wsesitoinviodatispesa730.wsdl.sanita.finanze.it/EsitoInvii")]
        datiOutput EsitoInvii(datiInput datiInput);
    }

    public class EsitoInvioDatiSpesa730Client : ClientBase<EsitoInvioDatiSpesa730>, EsitoInvioDatiSpesa730
    {
        public const string Percorso = "EsitoStatoInviiWEB/EsitoInvioDatiSpesa730Service";

        public EsitoInvioDatiSpesa730Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public datiOutput EsitoInvii(datiInput datiInput)
        {
            // No retry and no error translation happen here. The channel's result or exception
            // goes straight back to the caller.
            return Channel.EsitoInvii(datiInput);
        }
    }

    public class datiInput
    {
        public string pinCode { get; set; }
        public string dataInizio { get; set; }
        public string dataFine { get; set; }
        public string protocollo { get; set; }
    }

    public class datiOutput
    {
        public string esitoChiamata { get; set; }
        public string descrizioneEsito { get; set; }
        /// <summary>
        /// Either array is null when the response omits its element, so check both before
        /// iterating.
        /// </summary>
        public esitoPositivo[] esitiPositivi { get; set; }
        public esitoNegativo[] esitiNegativi { get; set; }
    }

    public class esitoPositivo
    {
        public string protocollo { get; set; }
        public string dataInvio { get; set; }
        public string stato { get; set; }
        public string descrizione { get; set; }
        /// <summary>
        /// The counts arrive as strings and are never parsed here. Converting them is up to the
        /// caller, who has to cope with non-numeric text.
        /// </summary>
        public string nInviati { get; set; }
        public string nAccolti { get; set; }
        public string nWarnings { get; set; }
        public string nErrori { get; set; }
    }

    public class esitoNegativo
    {
        public string codice { get; set; }
        public string descrizione { get; set; }
    }
}
