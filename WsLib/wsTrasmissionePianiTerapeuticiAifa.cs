// Servizio di trasmissione dei piani terapeutici AIFA.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsTrasmissionePianiTerapeuticiAifa
{
    /// <summary>
    /// Uploads a therapy plan document and gets back a protocol number, timestamp, insertion date
    /// and a PDF. The request carries the file name and bytes, the doctor's and structure codes,
    /// tipoOperazione and numProtocollo, plus optional key, value and type triples. The client
    /// forwards it to the WCF channel unchanged. Both the uploaded document and the returned PDF
    /// travel as base64 inside the SOAP body.
    /// </summary>
    [ServiceContract(Namespace = "http://wstrasmissionepianiterapeuticiaifa.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface trasmissionePianiTerapeuticiAifaPT
    {
        [OperationContract(Action = "http://wstrasmissionepianiterapeuticiaifa.wsdl.sanita.finanze.it/trasmissionePianiTerapeuticiAifa")]
        TrasmissionePianiTerapeuticiAifaRicevuta trasmissionePianiTerapeuticiAifa(TrasmissionePianiTerapeuticiAifaRichiesta TrasmissionePianiTerapeuticiAifaRichiesta);
    }

    /// <summary>
    /// Forwards to Channel. The reply's PDF counts against the binding's MaxReceivedMessageSize,
    /// whose default of 65536 bytes is small for documents, so the binding passed in must allow
    /// larger replies.
    /// </summary>
    public class trasmissionePianiTerapeuticiAifaPTClient : ClientBase<trasmissionePianiTerapeuticiAifaPT>, trasmissionePianiTerapeuticiAifaPT
    {
        public const string Percorso = "PianoTerapeuticoWeb/services/trasmissionePianiTerapeuticiAifa";

        public trasmissionePianiTerapeuticiAifaPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public TrasmissionePianiTerapeuticiAifaRicevuta trasmissionePianiTerapeuticiAifa(TrasmissionePianiTerapeuticiAifaRichiesta TrasmissionePianiTerapeuticiAifaRichiesta)
        {
            return Channel.trasmissionePianiTerapeuticiAifa(TrasmissionePianiTerapeuticiAifaRichiesta);
        }
    }

    public class TrasmissionePianiTerapeuticiAifaRichiesta
    {
        public string nomeFileAllegato { get; set; }
        public string argomento { get; set; }
        public string pinCode { get; set; }
        public string cfMedico { get; set; }
        public string codRegione { get; set; }
        public string codASLAo { get; set; }
        public string codStruttura { get; set; }
        public string codSpecializzazione { get; set; }
        public string tipoOperazione { get; set; }
        public string numProtocollo { get; set; }
        public opzioniType[] OpzioniRequest { get; set; }
        /// <summary>
        /// XmlSerializer writes byte[] as base64Binary text, about 4/3 of the raw size. For
        /// example, a 300,000-byte file becomes 400,000 characters in the body.
        /// </summary>
        public byte[] documento { get; set; }
    }

    public class TrasmissionePianiTerapeuticiAifaRicevuta
    {
        public string protocolloTransazione { get; set; }
        public string timestamp { get; set; }
        public string numProtocollo { get; set; }
        public string dataInserimento { get; set; }
        public string codEsito { get; set; }
        public byte[] pdf { get; set; }
        /// <summary>
        /// These array properties start with a lower-case letter, unlike ElencoErroriRicette in the
        /// other services, so the wrapper element names differ too.
        /// </summary>
        public ErroreRicetta[] elencoErrori { get; set; }
        public Comunicazione[] elencoComunicazioni { get; set; }
    }

    /// <summary>
    /// This copy has no progPresc, so errors here are not tied to a prescription line.
    /// </summary>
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

    /// <summary>
    /// Unlike the key-value pairs elsewhere, each option also carries a tipo string.
    /// </summary>
    public class opzioniType
    {
        public string chiave { get; set; }
        public string valore { get; set; }
        public string tipo { get; set; }
    }
}
