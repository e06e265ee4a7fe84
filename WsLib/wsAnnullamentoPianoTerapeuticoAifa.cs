// Servizio di annullamento di un piano terapeutico AIFA.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsAnnullamentoPianoTerapeuticoAifa
{
    /// <summary>
    /// XmlSerializer contract; each public property below becomes an element of the same name.
    /// </summary>
    [ServiceContract(Namespace = "http://wsannullamentopianoterapeuticoaifa.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface annullamentoPianoTerapeuticoAifaPT
    {
        /// <summary>
        /// The SOAP action sent with every call to this operation.
        /// </summary>
        [OperationContract(Action = "http://wsannullamentopianoterapeuticoaifa.wsdl.sanita.finanze.it/annullamentoPianoTerapeuticoAifa")]
        AnnullamentoPianoTerapeuticoAifaRicevuta annullamentoPianoTerapeuticoAifa(AnnullamentoPianoTerapeuticoAifaRichiesta AnnullamentoPianoTerapeuticoAifaRichiesta);
    }

    /// <summary>
    /// Built by WsClientFactory.Crea with its (Binding, EndpointAddress) constructor. The call goes
    /// directly to the channel.
    /// </summary>
    public class annullamentoPianoTerapeuticoAifaPTClient : ClientBase<annullamentoPianoTerapeuticoAifaPT>, annullamentoPianoTerapeuticoAifaPT
    {
        /// <summary>
        /// Under PianoTerapeuticoWeb instead of the Dem prefixes used by the prescription services.
        /// It is still resolved relative to the factory base.
        /// </summary>
        public const string Percorso = "PianoTerapeuticoWeb/services/annullamentoPianoTerapeuticoAifa";

        public annullamentoPianoTerapeuticoAifaPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public AnnullamentoPianoTerapeuticoAifaRicevuta annullamentoPianoTerapeuticoAifa(AnnullamentoPianoTerapeuticoAifaRichiesta AnnullamentoPianoTerapeuticoAifaRichiesta)
        {
            return Channel.annullamentoPianoTerapeuticoAifa(AnnullamentoPianoTerapeuticoAifaRichiesta);
        }
    }

    /// <summary>
    /// OpzioniRequest carries extra settings as opzioniType entries. Its element name starts with a
    /// capital, unlike the other properties, and has to stay as written because the serializer
    /// matches names exactly.
    /// </summary>
    public class AnnullamentoPianoTerapeuticoAifaRichiesta
    {
        public string pinCode { get; set; }
        public string cfMedico { get; set; }
        public string codRegione { get; set; }
        public string codASLAo { get; set; }
        public string codStruttura { get; set; }
        public string codSpecializzazione { get; set; }
        public string numProtocollo { get; set; }
        public string cfAssistito { get; set; }
        public opzioniType[] OpzioniRequest { get; set; }
    }

    /// <summary>
    /// The lists here are named elencoErrori and elencoComunicazioni, in lower case, unlike
    /// ElencoErroriRicette in the erogato services. These names are matched case-sensitively.
    /// </summary>
    public class AnnullamentoPianoTerapeuticoAifaRicevuta
    {
        public string protocolloTransazione { get; set; }
        public string timestamp { get; set; }
        public string codEsito { get; set; }
        public ErroreRicetta[] elencoErrori { get; set; }
        public Comunicazione[] elencoComunicazioni { get; set; }
    }

    /// <summary>
    /// It has no progPresc field, unlike the ErroreRicetta of the erogato services.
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
    /// Each option is three strings. Because tipo is text too, any typing of valore is left to the
    /// two ends.
    /// </summary>
    public class opzioniType
    {
        public string chiave { get; set; }
        public string valore { get; set; }
        public string tipo { get; set; }
    }
}
