// Servizio di visualizzazione dell'erogato (presa in carico e rilascio della ricetta).
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsVisualizzaErogato
{
    /// <summary>
    /// Shows what has been dispensed for a prescription, and with tipoOperazione the same call can
    /// take charge of a prescription or release it. The request identifies the dispenser and the
    /// prescription. The client forwards it to the WCF channel unchanged. The reply repeats the
    /// prescription header, adds per-line dispensing details, an optional PDF reminder, and error
    /// and notice arrays. All scalar values stay strings, so dates, prices and flags are parsed, if
    /// at all, by the caller.
    /// </summary>
    [ServiceContract(Namespace = "http://wsvisualizzaerogato.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface visualizzaErogatoPT
    {
        [OperationContract(Action = "http://wsvisualizzaerogato.wsdl.sanita.finanze.it/visualizzaErogato")]
        VisualizzaErogatoRicevuta visualizzaErogato(VisualizzaErogatoRichiesta VisualizzaErogatoRichiesta);
    }

    /// <summary>
    /// Each call is a synchronous round trip through Channel. Exceptions from the channel reach the
    /// caller unchanged, and a faulted client must be aborted before a new one is created.
    /// </summary>
    public class visualizzaErogatoPTClient : ClientBase<visualizzaErogatoPT>, visualizzaErogatoPT
    {
        /// <summary>
        /// Relative path. The constructor does not combine it with anything, so the full address
        /// must already be in the EndpointAddress passed in.
        /// </summary>
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demVisualizzaErogato";

        public visualizzaErogatoPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public VisualizzaErogatoRicevuta visualizzaErogato(VisualizzaErogatoRichiesta VisualizzaErogatoRichiesta)
        {
            return Channel.visualizzaErogato(VisualizzaErogatoRichiesta);
        }
    }

    /// <summary>
    /// Same fields as SospendiErogatoRichiesta, but this is a separate type. Whether the call takes
    /// charge, releases or just shows depends only on the tipoOperazione string the caller sets.
    /// </summary>
    public class VisualizzaErogatoRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        public string pwd { get; set; }
        public string nre { get; set; }
        public string cfAssistito { get; set; }
        public string tipoOperazione { get; set; }
    }

    /// <summary>
    /// codEsitoVisualizzazione is the outcome code. Compared with the search service's reply, this
    /// adds dataSpedizione, flagPromemoria and pdfPromemoria and renames the result code, so the
    /// two reply types cannot be treated alike.
    /// </summary>
    public class VisualizzaErogatoRicevuta
    {
        public string altro { get; set; }
        public string aslAssistito { get; set; }
        public string cfMedico1 { get; set; }
        public string cfMedico2 { get; set; }
        public string chiusuraDiff { get; set; }
        public string chiusuraForzata { get; set; }
        public string classePriorita { get; set; }
        public string codASLAo { get; set; }
        public string codAutenticazioneErogatore { get; set; }
        public string codAutenticazioneMedico { get; set; }
        public string codDiagnosi { get; set; }
        public string codEseNaz { get; set; }
        public string codEsenzione { get; set; }
        public string codEsitoVisualizzazione { get; set; }
        public string codRegione { get; set; }
        public string codSpecializzazione { get; set; }
        public string codStruttura { get; set; }
        public string codiceAss { get; set; }
        public string cognNome { get; set; }
        public string dataCompilazione { get; set; }
        public string dataNascitaEstero { get; set; }
        public string dataScadTessera { get; set; }
        public string dataSpedizione { get; set; }
        public string descrizioneDiagnosi { get; set; }
        public string dispReg { get; set; }
        public string dispRic1 { get; set; }
        public string dispRic2 { get; set; }
        public string dispRic3 { get; set; }
        public string flagPromemoria { get; set; }
        public string franchigia { get; set; }
        public string galDirChiamAltro { get; set; }
        public string indicazionePrescr { get; set; }
        public string indirizzo { get; set; }
        public string istituzCompetente { get; set; }
        public string nonEsente { get; set; }
        public string nre { get; set; }
        public string numIdentPers { get; set; }
        public string numIdentTess { get; set; }
        public string numTessSasn { get; set; }
        public string oscuramDati { get; set; }
        public string prescrizioneFruita { get; set; }
        public string provAssistito { get; set; }
        public string quotaFissa { get; set; }
        public string reddito { get; set; }
        public string ricettaInterna { get; set; }
        public string socNavigaz { get; set; }
        public string statoEstero { get; set; }
        public string statoProcesso { get; set; }
        public string testata1 { get; set; }
        public string testata2 { get; set; }
        public string ticket { get; set; }
        public string tipoErogazioneSpec { get; set; }
        public string tipoPrescrizione { get; set; }
        public string tipoRic { get; set; }
        public string tipoVisita { get; set; }
        /// <summary>
        /// Decoded from base64 into bytes by XmlSerializer. It is null when the reply has no such
        /// element, so check it before writing a file. flagPromemoria is a separate string that
        /// this class never relates to the bytes.
        /// </summary>
        public byte[] pdfPromemoria { get; set; }
        /// <summary>
        /// Null when the reply has no detail wrapper element. Each item is one prescribed line with
        /// its dispensing data.
        /// </summary>
        public DettaglioPrescrizioneVisualErogato[] ElencoDettagliPrescrVisualErogato { get; set; }
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Adds dispensing dates, erogation flag, targa and appropriateness fields to the prescribed
    /// and dispensed codes. It is not the same type as DettaglioPrescrizioneVisualRicetta, so code
    /// handling both needs separate paths or a copy.
    /// </summary>
    public class DettaglioPrescrizioneVisualErogato
    {
        public string approprPrescrittiva { get; set; }
        public string codBranca { get; set; }
        public string codCatalogoErog { get; set; }
        public string codCatalogoPrescr { get; set; }
        public string codGruppoEquival { get; set; }
        public string codMotivazione { get; set; }
        public string codNomenclNaz { get; set; }
        public string codPresidio { get; set; }
        public string codProdPrest { get; set; }
        public string codProdPrestErog { get; set; }
        public string codReparto { get; set; }
        public string condErogabilita { get; set; }
        public string dataFineErog { get; set; }
        public string dataIniErog { get; set; }
        public string dataPrenotazione { get; set; }
        public string descrGruppoEquival { get; set; }
        public string descrProdPrest { get; set; }
        public string descrProdPrestErog { get; set; }
        public string descrTestoLiberoNote { get; set; }
        public string dichTargaDoppia { get; set; }
        public string diffGenerico { get; set; }
        public string dispFust1 { get; set; }
        public string dispFust2 { get; set; }
        public string dispFust3 { get; set; }
        public string extraScontoDL31052010 { get; set; }
        public string extraScontoIndustria { get; set; }
        public string extraScontoPayback { get; set; }
        public string flagErog { get; set; }
        public string garanziaTempiMax { get; set; }
        public string motivazNote { get; set; }
        public string motivazSostProd { get; set; }
        public string nonSost { get; set; }
        public string notaProd { get; set; }
        public string numeroNota { get; set; }
        public string numsedute { get; set; }
        public string onereProd { get; set; }
        public string patologia { get; set; }
        public string prescrizione1 { get; set; }
        public string prescrizione2 { get; set; }
        public string prezzo { get; set; }
        public string prezzoRimborso { get; set; }
        public string quantita { get; set; }
        public string quantitaErogata { get; set; }
        public string scontoSSN { get; set; }
        public string statoPresc { get; set; }
        public string targa { get; set; }
        public string ticketConfezione { get; set; }
        public string tipoAccesso { get; set; }
        public string tipoAmbulatorio { get; set; }
        public string tipoErogazioneFarm { get; set; }
    }

    /// <summary>
    /// Local error and notice types. progPresc is a string and may be absent, so an error is not
    /// always tied to a line.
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
