// Servizio del dettaglio degli errori di un invio 730 (zip di righe CSV).
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsDettaglioErrori730
{
    /// <summary>
    /// XmlSerializer contract; the datiInput and datiOutput properties map to XML elements by name.
    /// </summary>
    [ServiceContract(Namespace = "http://wsdettaglioerrori730.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface DettaglioErrori730
    {
        /// <summary>
        /// The operation's SOAP action. The method and its message types form the only call this
        /// contract exposes.
        /// </summary>
        [OperationContract(Action = "http://wsdettaglioerrori730.wsdl.sanita.finanze.it/DettaglioErrori")]
        datiOutput DettaglioErrori(datiInput datiInput);
    }

    public class DettaglioErrori730Client : ClientBase<DettaglioErrori730>, DettaglioErrori730
    {
        /// <summary>
        /// Under EsitoStatoInviiWEB, relative to the factory base; no leading '/'.
        /// </summary>
        public const string Percorso = "EsitoStatoInviiWEB/DettaglioErrori730Service";

        public DettaglioErrori730Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public datiOutput DettaglioErrori(datiInput datiInput)
        {
            return Channel.DettaglioErrori(datiInput);
        }
    }

    /// <summary>
    /// opzionale1 to opzionale3 are sent as given. XmlSerializer leaves a null string property out
    /// of the XML.
    /// </summary>
    public class datiInput
    {
        public string pinCode { get; set; }
        public string protocollo { get; set; }
        public string opzionale1 { get; set; }
        public string opzionale2 { get; set; }
        public string opzionale3 { get; set; }
    }

    /// <summary>
    /// esitiPositivi is a single object, while esitiNegativi is an array of code and description
    /// pairs.
    /// </summary>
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
        /// byte[] travels as base64 in the XML and arrives here as raw bytes; unpacking them is up
        /// to the caller.
        /// </summary>
        public byte[] csv { get; set; }
    }

    public class esitoNegativo
    {
        public string codice { get; set; }
        public string descrizione { get; set; }
    }
}
