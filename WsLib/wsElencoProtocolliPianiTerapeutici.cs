// Servizio dell'elenco dei protocolli dei piani terapeutici di un periodo.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsElencoProtocolliPianiTerapeutici
{
    /// <summary>
    /// Declares a WCF contract and client for one operation that lists therapeutic-plan protocols
    /// for a period, plus the request and receipt classes it exchanges. The caller builds
    /// ElencoProtocolliPianiTerapeuticiRichiesta, creates the client with an explicit binding and
    /// address, and calls it once per request. The client hands the object to the ClientBase
    /// channel, which uses XmlSerializer because of XmlSerializerFormat, so the public property
    /// names are the XML element names.
    /// </summary>
    [ServiceContract(Namespace = "http://wselencoprotocollipianiterapeutici.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface elencoProtocolliPianiTerapeuticiPT
    {
        /// <summary>
        /// The Action string is sent as the SOAP action of every call, and the server dispatches on
        /// it, so it must match the service exactly.
        /// </summary>
        [OperationContract(Action = "http://wselencoprotocollipianiterapeutici.wsdl.sanita.finanze.it/elencoProtocolliPianiTerapeutici")]
        ElencoProtocolliPianiTerapeuticiRicevuta elencoProtocolliPianiTerapeutici(ElencoProtocolliPianiTerapeuticiRichiesta ElencoProtocolliPianiTerapeuticiRichiesta);
    }

    /// <summary>
    /// This constructor is the only one, so the endpoint and binding always come from the caller
    /// rather than from configuration.
    /// </summary>
    public class elencoProtocolliPianiTerapeuticiPTClient : ClientBase<elencoProtocolliPianiTerapeuticiPT>, elencoProtocolliPianiTerapeuticiPT
    {
        /// <summary>
        /// This is a relative service path. The constructor takes a complete EndpointAddress, so
        /// this constant only takes effect where a caller builds that address from it.
        /// </summary>
        public const string Percorso = "PianoTerapeuticoWeb/services/elencoProtocolliPianiTerapeutici";

        public elencoProtocolliPianiTerapeuticiPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ElencoProtocolliPianiTerapeuticiRicevuta elencoProtocolliPianiTerapeutici(ElencoProtocolliPianiTerapeuticiRichiesta ElencoProtocolliPianiTerapeuticiRichiesta)
        {
            // Channel is the proxy that ClientBase opens on first use. Nothing here catches
            // exceptions, so SOAP faults and communication errors reach the caller unchanged.
            return Channel.elencoProtocolliPianiTerapeutici(ElencoProtocolliPianiTerapeuticiRichiesta);
        }
    }

    public class ElencoProtocolliPianiTerapeuticiRichiesta
    {
        public string pinCode { get; set; }
        public string cfMedico { get; set; }
        public string codRegione { get; set; }
        public string codASLAo { get; set; }
        public string codStruttura { get; set; }
        public string codSpecializzazione { get; set; }
        public string cfAssistito { get; set; }
        public string argomento { get; set; }
        public string listaPiani { get; set; }
        /// <summary>
        /// Both period bounds are plain strings sent as written. Neither their format nor their
        /// order is checked on the client side.
        /// </summary>
        public string dataInizioPeriodo { get; set; }
        public string dataFinePeriodo { get; set; }
        /// <summary>
        /// By XmlSerializer's default, an array becomes a wrapper element named after the property,
        /// with one child per item named after its type. Renaming opzioniType therefore changes the
        /// XML, and a null array is left out of the message.
        /// </summary>
        public opzioniType[] OpzioniRequest { get; set; }
    }

    public class ElencoProtocolliPianiTerapeuticiRicevuta
    {
        public string protocolloTransazione { get; set; }
        public string timestamp { get; set; }
        public string codEsito { get; set; }
        public protocolloPTType[] listaProtocolliPT { get; set; }
        public ErroreRicetta[] elencoErrori { get; set; }
        public Comunicazione[] elencoComunicazioni { get; set; }
    }

    public class protocolloPTType
    {
        public string numProtocollo { get; set; }
        public string dataInizioValidita { get; set; }
        public string dataFineValidita { get; set; }
        public string argomento { get; set; }
        public string stato { get; set; }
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

    public class opzioniType
    {
        public string chiave { get; set; }
        public string valore { get; set; }
        public string tipo { get; set; }
    }
}
