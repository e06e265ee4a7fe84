// Servizio di visualizzazione di un piano terapeutico AIFA.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsVisualizzazionePianoTerapeuticoAifa
{
    /// <summary>
    /// A WCF contract with one operation. XmlSerializerFormat makes the request and reply classes
    /// below travel as XmlSerializer XML, so their public property names become the element names
    /// on the wire.
    /// </summary>
    [ServiceContract(Namespace = "http://wsvisualizzazionepianoterapeuticoaifa.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface visualizzazionePianoTerapeuticoAifaPT
    {
        /// <summary>
        /// The Action string must match the SOAP action the server dispatches on. Changing it means
        /// the server no longer routes the call to this operation.
        /// </summary>
        [OperationContract(Action = "http://wsvisualizzazionepianoterapeuticoaifa.wsdl.sanita.finanze.it/visualizzazionePianoTerapeuticoAifa")]
        VisualizzazionePianoTerapeuticoAifaRicevuta visualizzazionePianoTerapeuticoAifa(VisualizzazionePianoTerapeuticoAifaRichiesta VisualizzazionePianoTerapeuticoAifaRichiesta);
    }

    /// <summary>
    /// Each call is forwarded through Channel, which ClientBase opens from the binding and address
    /// given to the constructor. Nothing in this class applies Percorso to that address, so the
    /// caller passes the complete endpoint.
    /// </summary>
    public class visualizzazionePianoTerapeuticoAifaPTClient : ClientBase<visualizzazionePianoTerapeuticoAifaPT>, visualizzazionePianoTerapeuticoAifaPT
    {
        public const string Percorso = "PianoTerapeuticoWeb/services/visualizzazionePianoTerapeuticoAifa";

        public visualizzazionePianoTerapeuticoAifaPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public VisualizzazionePianoTerapeuticoAifaRicevuta visualizzazionePianoTerapeuticoAifa(VisualizzazionePianoTerapeuticoAifaRichiesta VisualizzazionePianoTerapeuticoAifaRichiesta)
        {
            return Channel.visualizzazionePianoTerapeuticoAifa(VisualizzazionePianoTerapeuticoAifaRichiesta);
        }
    }

    /// <summary>
    /// Properties left null are left out of the XML, so an unset field is absent from the message
    /// rather than empty.
    /// </summary>
    public class VisualizzazionePianoTerapeuticoAifaRichiesta
    {
        public string codSpecializzazione { get; set; }
        public string pinCode { get; set; }
        public string numProtocollo { get; set; }
        public string cfMedico { get; set; }
        public string cfAssistito { get; set; }
        public string codStruttura { get; set; }
        public string codASLAo { get; set; }
        public string codRegione { get; set; }
        /// <summary>
        /// XmlSerializer writes this array as an OpzioniRequest element wrapping one opzioniType
        /// element per item, and a null array is left out.
        /// </summary>
        public opzioniType[] OpzioniRequest { get; set; }
    }

    public class VisualizzazionePianoTerapeuticoAifaRicevuta
    {
        public string timestamp { get; set; }
        public ErroreRicetta[] elencoErrori { get; set; }
        public string protocolloTransazione { get; set; }
        public Comunicazione[] elencoComunicazioni { get; set; }
        /// <summary>
        /// XmlSerializer carries this byte array as base64 text and decodes it back to the raw
        /// bytes on receipt.
        /// </summary>
        public byte[] documento { get; set; }
        public string codEsito { get; set; }
    }

    public class opzioniType
    {
        public string chiave { get; set; }
        public string valore { get; set; }
        public string tipo { get; set; }
    }

    public class ErroreRicetta
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string tipoErrore { get; set; }
    }

    public class Comunicazione
    {
        public string codice { get; set; }
        public string messaggio { get; set; }
    }
}
