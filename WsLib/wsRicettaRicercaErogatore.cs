// Servizio di ricerca della ricetta da parte dell'erogatore (visualizzaRicetta, elencoRicette).
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsRicettaRicercaErogatore
{
    /// <summary>
    /// Calls a SOAP service that, for a dispenser, returns either one prescription's full content
    /// or a list of prescriptions matching a search. The interface fixes the contract: each
    /// operation carries its own SOAP action, and XmlSerializer maps the request and reply classes
    /// to body elements named exactly after their properties, since no attribute renames them. The
    /// client hands each request to the WCF channel unchanged, so nothing is checked or converted
    /// locally. Callers fill a request, call the client, then read the result code and the error
    /// and notice arrays of the reply. Every value is a string except the nested arrays.
    /// </summary>
    [ServiceContract(Namespace = "http://ricercaerogatore.wsdl.dem.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface ricercaErogatorePT
    {
        /// <summary>
        /// WCF puts the Action string in the SOAP action header and the server routes by it, so it
        /// must match the service's operation exactly or the call comes back as a fault. In the
        /// default wrapped style the parameter name becomes the request element's name inside the
        /// operation wrapper, so renaming the parameter changes the message.
        /// </summary>
        [OperationContract(Action = "http://ricercaerogatore.wsdl.dem.sanita.finanze.it/visualizzaRicetta")]
        VisualizzaRicettaRicevuta visualizzaRicetta(VisualizzaRicettaRichiesta VisualizzaRicettaRichiesta);

        /// <summary>
        /// Same rule as above: the action and the parameter name both go on the wire as written.
        /// </summary>
        [OperationContract(Action = "http://ricercaerogatore.wsdl.dem.sanita.finanze.it/elencoRicette")]
        ElencoRicetteRicevuta elencoRicette(ElencoRicetteRichiesta ElencoRicetteRichiesta);
    }

    /// <summary>
    /// Each method passes its request straight to Channel, which ClientBase creates on first use.
    /// Failures surface as WCF exceptions such as FaultException, CommunicationException or
    /// TimeoutException, and a faulted client has to be aborted rather than reused. Closing or
    /// aborting the client is left to whoever created it.
    /// </summary>
    public class ricercaErogatorePTClient : ClientBase<ricercaErogatorePT>, ricercaErogatorePT
    {
        /// <summary>
        /// Relative service path. The constructor does not apply it, so the address called is only
        /// the EndpointAddress passed in.
        /// </summary>
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demRicercaErogatore";

        /// <summary>
        /// Binding and address both come from the caller, so no configuration file entry is read
        /// for this endpoint.
        /// </summary>
        public ricercaErogatorePTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public VisualizzaRicettaRicevuta visualizzaRicetta(VisualizzaRicettaRichiesta VisualizzaRicettaRichiesta)
        {
            // Synchronous round trip: it returns only once the reply has been deserialized, or it
            // throws.
            return Channel.visualizzaRicetta(VisualizzaRicettaRichiesta);
        }

        public ElencoRicetteRicevuta elencoRicette(ElencoRicetteRichiesta ElencoRicetteRichiesta)
        {
            // Same forwarding as visualizzaRicetta, with no local filtering of the returned list.
            return Channel.elencoRicette(ElencoRicetteRichiesta);
        }
    }

    /// <summary>
    /// Identifies the dispenser by region, ASL and SSA codes plus pinCode and pwd, and the
    /// prescription by nre and cfAssistito. A property left null is left out of the XML, because
    /// XmlSerializer omits null strings by default, so required fields must be set by the caller.
    /// </summary>
    public class VisualizzaRicettaRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        public string pwd { get; set; }
        public string nre { get; set; }
        public string cfAssistito { get; set; }
    }

    /// <summary>
    /// Every field, including dates, amounts and flags, arrives as a raw string. Nothing here
    /// parses or validates them, so their formats are whatever the service sends.
    /// codEsitoVisualizzaRicetta is the call's result code. The three arrays hold the prescription
    /// lines, the errors and the notices.
    /// </summary>
    public class VisualizzaRicettaRicevuta
    {
        public string nre { get; set; }
        public string cfMedico1 { get; set; }
        public string cfMedico2 { get; set; }
        public string codRegione { get; set; }
        public string codASLAo { get; set; }
        public string codStruttura { get; set; }
        public string codSpecializzazione { get; set; }
        public string tipoRic { get; set; }
        public string codiceAss { get; set; }
        public string testata1 { get; set; }
        public string testata2 { get; set; }
        public string cognNome { get; set; }
        public string indirizzo { get; set; }
        public string oscuramDati { get; set; }
        public string numTessSasn { get; set; }
        public string socNavigaz { get; set; }
        public string tipoPrescrizione { get; set; }
        public string ricettaInterna { get; set; }
        public string codEsenzione { get; set; }
        public string codEseNaz { get; set; }
        public string nonEsente { get; set; }
        public string reddito { get; set; }
        public string codDiagnosi { get; set; }
        public string descrizioneDiagnosi { get; set; }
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
        public string statoProcesso { get; set; }
        public string chiusuraDiff { get; set; }
        public string chiusuraForzata { get; set; }
        public string prescrizioneFruita { get; set; }
        public string tipoErogazioneSpec { get; set; }
        public string ticket { get; set; }
        public string quotaFissa { get; set; }
        public string franchigia { get; set; }
        public string galDirChiamAltro { get; set; }
        public string dataErogazione { get; set; }
        public string dataSospensione { get; set; }
        public string dataPresaCarico { get; set; }
        public string dispRic1 { get; set; }
        public string dispRic2 { get; set; }
        public string dispRic3 { get; set; }
        public string codAutenticazioneMedico { get; set; }
        public string codAutenticazioneErogatore { get; set; }
        public string codEsitoVisualizzaRicetta { get; set; }
        /// <summary>
        /// XmlSerializer reads each array from a wrapper element named after the property, with one
        /// child per item named after the item type. The property stays null when the wrapper is
        /// absent, so callers check for null before iterating. An empty wrapper yields an empty
        /// array.
        /// </summary>
        public DettaglioPrescrizioneVisualRicetta[] ElencoDettagliPrescrVisualRicetta { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// One prescribed line. Prescribed and dispensed product codes and descriptions sit side by
    /// side, so a substitution shows as codProdPrest differing from codProdPrestErog. Quantities
    /// and prices stay strings.
    /// </summary>
    public class DettaglioPrescrizioneVisualRicetta
    {
        public string statoPresc { get; set; }
        public string codProdPrest { get; set; }
        public string descrProdPrest { get; set; }
        public string codProdPrestErog { get; set; }
        public string descrProdPrestErog { get; set; }
        public string descrTestoLiberoNote { get; set; }
        public string quantita { get; set; }
        public string quantitaErogata { get; set; }
        public string codGruppoEquival { get; set; }
        public string descrGruppoEquival { get; set; }
        public string nonSost { get; set; }
        public string motivazNote { get; set; }
        public string codMotivazione { get; set; }
        public string prezzo { get; set; }
        public string prezzoRimborso { get; set; }
        public string codCatalogoPrescr { get; set; }
        public string codNomenclNaz { get; set; }
        public string codCatalogoErog { get; set; }
        public string codBranca { get; set; }
        public string tipoAccesso { get; set; }
        public string dataPrenotazione { get; set; }
        public string ticketConfezione { get; set; }
        public string diffGenerico { get; set; }
        public string onereProd { get; set; }
        public string scontoSSN { get; set; }
        public string extraScontoIndustria { get; set; }
        public string extraScontoPayback { get; set; }
        public string extraScontoDL31052010 { get; set; }
        public string codPresidio { get; set; }
        public string codReparto { get; set; }
        public string prescrizione1 { get; set; }
        public string prescrizione2 { get; set; }
        public string dispFust1 { get; set; }
        public string dispFust2 { get; set; }
        public string dispFust3 { get; set; }
    }

    /// <summary>
    /// Carries the same dispenser codes as the display request but no pwd. The period bounds,
    /// statoRicetta and tipoData are plain strings passed through untouched, so their format is set
    /// entirely by the caller.
    /// </summary>
    public class ElencoRicetteRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        public string cfAssistito { get; set; }
        public string nre { get; set; }
        public string dataPeriodoDal { get; set; }
        public string dataPeriodoAl { get; set; }
        public string statoRicetta { get; set; }
        public string tipoData { get; set; }
    }

    /// <summary>
    /// codEsitoElencoRicette is the outcome. ElencoRicette is null when the reply has no list
    /// element, so a search with no matches must be handled before looping.
    /// </summary>
    public class ElencoRicetteRicevuta
    {
        public string codEsitoElencoRicette { get; set; }
        public RicettaElenco[] ElencoRicette { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Summary row for one prescription. Its nre is the same key the display request takes, so a
    /// row can be expanded with visualizzaRicetta.
    /// </summary>
    public class RicettaElenco
    {
        public string nre { get; set; }
        public string dataPresaCarico { get; set; }
        public string dataErogazione { get; set; }
        public string statoRicetta { get; set; }
        public string storico { get; set; }
    }

    /// <summary>
    /// Used by both replies in this namespace. The classes with the same name in the other WsLib
    /// namespaces are distinct types and cannot be assigned to one another.
    /// </summary>
    public class ErroreRicetta
    {
        public string codEsito { get; set; }
        public string esito { get; set; }
        public string progPresc { get; set; }
        public string tipoErrore { get; set; }
    }

    /// <summary>
    /// Code and message pair for notices returned alongside the result code.
    /// </summary>
    public class Comunicazione
    {
        public string codice { get; set; }
        public string messaggio { get; set; }
    }
}
