// Servizio della ricevuta PDF di un invio 730.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsRicevutaPdf730
{
    /// <summary>
    /// Fetches the PDF receipt for a 730 submission identified by its protocol number. The client
    /// passes datiInput to the WCF channel unchanged. The reply carries the outcome in
    /// esitoChiamata and either the PDF bytes under esitiPositivi or the errors in esitiNegativi.
    /// </summary>
    [ServiceContract(Namespace = "http://wsricevutapdf730.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface RicevutaPdf730
    {
        [OperationContract(Action = "http://wsricevutapdf730.wsdl.sanita.finanze.it/RicevutaPdf")]
        datiOutput RicevutaPdf(datiInput datiInput);
    }

    /// <summary>
    /// Forwards to Channel with no checks. Percorso is not applied here, so calls go to the
    /// constructor's address.
    /// </summary>
    public class RicevutaPdf730Client : ClientBase<RicevutaPdf730>, RicevutaPdf730
    {
        public const string Percorso = "EsitoStatoInviiWEB/RicevutaPdf730Service";

        public RicevutaPdf730Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public datiOutput RicevutaPdf(datiInput datiInput)
        {
            return Channel.RicevutaPdf(datiInput);
        }
    }

    public class datiInput
    {
        public string pinCode { get; set; }
        public string protocollo { get; set; }
        public string opzionale1 { get; set; }
        public string opzionale2 { get; set; }
        public string opzionale3 { get; set; }
    }

    public class datiOutput
    {
        public string esitoChiamata { get; set; }
        public esitoPositivo esitiPositivi { get; set; }
        public esitoNegativo[] esitiNegativi { get; set; }
    }

    public class esitoPositivo
    {
        public dettaglioEsito dettagliEsito { get; set; }
    }

    public class dettaglioEsito
    {
        /// <summary>
        /// XmlSerializer decodes the base64 element into raw bytes. Each level above it
        /// (esitiPositivi, dettagliEsito) is null when absent, so check them in turn before
        /// reading. The reply size also counts against the binding's MaxReceivedMessageSize, which
        /// defaults to 65536 bytes.
        /// </summary>
        public byte[] pdf { get; set; }
    }

    public class esitoNegativo
    {
        public string codice { get; set; }
        public string descrizione { get; set; }
    }
}
