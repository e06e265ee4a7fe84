// Servizio di invio del prescritto: restituisce il nuovo NRE e il promemoria.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsInvioPrescritto
{
    /// <summary>
    /// XmlSerializer writes the body, so property names and order in the classes below are the XML
    /// elements that are sent.
    /// </summary>
    [ServiceContract(Namespace = "http://wsinvioprescritto.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface invioPrescrittoPT
    {
        /// <summary>
        /// The Action string is the SOAP action header. The parameter name becomes the wrapper
        /// element of the request.
        /// </summary>
        [OperationContract(Action = "http://wsinvioprescritto.wsdl.sanita.finanze.it/invioPrescritto")]
        InvioPrescrittoRicevuta invioPrescritto(InvioPrescrittoRichiesta InvioPrescrittoRichiesta);
    }

    public class invioPrescrittoPTClient : ClientBase<invioPrescrittoPT>, invioPrescrittoPT
    {
        /// <summary>
        /// Same relative path prefix as the interrogaNreUtilizzati client. The constructor uses the
        /// full address given to it, not this constant.
        /// </summary>
        public const string Percorso = "DemRicettaPrescrittoServicesWeb/services/demInvioPrescritto";

        public invioPrescrittoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public InvioPrescrittoRicevuta invioPrescritto(InvioPrescrittoRichiesta InvioPrescrittoRichiesta)
        {
            // Blocks until the reply. Faults and timeouts leave the client faulted, so it must
            // then be aborted.
            return Channel.invioPrescritto(InvioPrescrittoRichiesta);
        }
    }

    /// <summary>
    /// All fields are strings sent as set. Null ones are omitted, and no code, flag or date is
    /// validated here.
    /// </summary>
    public class InvioPrescrittoRichiesta
    {
        public string pinCode { get; set; }
        public string cfMedico1 { get; set; }
        /// <summary>
        /// Two separate doctor fields, each sent only if non-null.
        /// </summary>
        public string cfMedico2 { get; set; }
        public string codRegione { get; set; }
        public string codASLAo { get; set; }
        public string codStruttura { get; set; }
        public string codSpecializzazione { get; set; }
        /// <summary>
        /// The nre set here is only what the request carries. The receipt returns its own nre and
        /// codAutenticazione, which are read from there.
        /// </summary>
        public string nre { get; set; }
        public string tipoRic { get; set; }
        public string codiceAss { get; set; }
        public string cognNome { get; set; }
        public string indirizzo { get; set; }
        public string oscuramDati { get; set; }
        public string numTessSasn { get; set; }
        public string socNavigaz { get; set; }
        public string tipoPrescrizione { get; set; }
        public string ricettaInterna { get; set; }
        public string codEsenzione { get; set; }
        public string nonEsente { get; set; }
        public string reddito { get; set; }
        public string codDiagnosi { get; set; }
        public string descrizioneDiagnosi { get; set; }
        /// <summary>
        /// Date as a string, sent in whatever format the caller wrote.
        /// </summary>
        public string dataCompilazione { get; set; }
        public string tipoVisita { get; set; }
        public string dispReg { get; set; }
        public string provAssistito { get; set; }
        public string aslAssistito { get; set; }
        public string indicazionePrescr { get; set; }
        public string altro { get; set; }
        public string classePriorita { get; set; }
        public string statoEstero { get; set; }
        public string istituzCompetente { get; set; }
        public string numIdentPers { get; set; }
        public string numIdentTess { get; set; }
        public string dataNascitaEstero { get; set; }
        public string dataScadTessera { get; set; }
        /// <summary>
        /// One entry per prescribed item. A null array omits the element, while an empty one sends
        /// an empty wrapper.
        /// </summary>
        public dettaglioPrescrizioneType[] ElencoDettagliPrescrizioni { get; set; }
    }

    /// <summary>
    /// Quantities, counts and notes are strings, so numeric rules are not enforced by this type.
    /// </summary>
    public class dettaglioPrescrizioneType
    {
        public string approprPrescrittiva { get; set; }
        public string codCatalogoPrescr { get; set; }
        public string codGruppoEquival { get; set; }
        public string codMotivazione { get; set; }
        public string codProdPrest { get; set; }
        public string condErogabilita { get; set; }
        public string descrGruppoEquival { get; set; }
        public string descrProdPrest { get; set; }
        public string descrTestoLiberoNote { get; set; }
        public string motivazNote { get; set; }
        public string nonSost { get; set; }
        public string notaProd { get; set; }
        public string numeroNota { get; set; }
        public string numsedute { get; set; }
        public string patologia { get; set; }
        public string prescrizione1 { get; set; }
        public string prescrizione2 { get; set; }
        public string quantita { get; set; }
        public string testoLibero { get; set; }
        public string tipoAccesso { get; set; }
    }

    public class InvioPrescrittoRicevuta
    {
        public string nre { get; set; }
        public string codAutenticazione { get; set; }
        public string dataInserimento { get; set; }
        public string codEsitoInserimento { get; set; }
        /// <summary>
        /// flagPromemoria and pdfPromemoria are independent properties. The PDF bytes are null when
        /// the reply has no such element, whatever the flag holds.
        /// </summary>
        public string flagPromemoria { get; set; }
        /// <summary>
        /// XmlSerializer decodes the base64 content into these bytes. Saving them as a file is left
        /// to the caller.
        /// </summary>
        public byte[] pdfPromemoria { get; set; }
        /// <summary>
        /// Null when absent from the reply, so check before iterating.
        /// </summary>
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Separate copy of the error type for this namespace, distinct from the same-named classes
    /// elsewhere in the library.
    /// </summary>
    public class ErroreRicetta
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string progPresc { get; set; }
        public string tipoErrore { get; set; }
    }

    public class Comunicazione
    {
        public string codice { get; set; }
        public string messaggio { get; set; }
    }
}
