// Servizio di invio dell'erogato differito.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsRicettaDifferita
{
    /// <summary>
    /// XmlSerializer writes the messages, so property names and declaration order below decide the
    /// elements sent.
    /// </summary>
    [ServiceContract(Namespace = "http://wsricettadifferita.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface ricettaDifferitaPT
    {
        /// <summary>
        /// The Action string is the SOAP action header. The request parameter name becomes the
        /// wrapper element.
        /// </summary>
        [OperationContract(Action = "http://wsricettadifferita.wsdl.sanita.finanze.it/invioErogatoDiff")]
        InvioErogatoDiffRicevuta invioErogatoDiff(InvioErogatoDiffRichiesta InvioErogatoDiffRichiesta);
    }

    public class ricettaDifferitaPTClient : ClientBase<ricettaDifferitaPT>, ricettaDifferitaPT
    {
        /// <summary>
        /// Relative path next to invioErogato and reportErogatoMensile under the same first
        /// segment. The constructor ignores it.
        /// </summary>
        public const string Percorso = "DemRicettaErogatoreServicesWeb/services/demRicettaDifferita";

        public ricettaDifferitaPTClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public InvioErogatoDiffRicevuta invioErogatoDiff(InvioErogatoDiffRichiesta InvioErogatoDiffRichiesta)
        {
            // Synchronous forward to the ClientBase channel. A fault or timeout leaves the client
            // to be aborted.
            return Channel.invioErogatoDiff(InvioErogatoDiffRichiesta);
        }
    }

    /// <summary>
    /// Strings sent as set, omitted when null. Compared with InvioErogatoRichiesta, it adds
    /// numSegnalazioneAnomalia and cfMedico1 and has no tipoOperazione.
    /// </summary>
    public class InvioErogatoDiffRichiesta
    {
        public string pinCode { get; set; }
        public string codiceRegioneErogatore { get; set; }
        public string codiceAslErogatore { get; set; }
        public string codiceSsaErogatore { get; set; }
        /// <summary>
        /// Sent as a plain element beside pinCode, with no encryption in this code.
        /// </summary>
        public string pwd { get; set; }
        public string numSegnalazioneAnomalia { get; set; }
        public string nre { get; set; }
        public string cfMedico1 { get; set; }
        public string cfAssistito { get; set; }
        public string prescrizioneFruita { get; set; }
        public string tipoErogazioneSpec { get; set; }
        public string quotaFissa { get; set; }
        public string franchigia { get; set; }
        public string ticket { get; set; }
        public string galDirChiamAltro { get; set; }
        public string dataSpedizione { get; set; }
        /// <summary>
        /// A null array drops the element, while an empty one sends an empty wrapper.
        /// </summary>
        public dettaglioPrescrizioneInvioDiffErogatoType[] ElencoDettagliPrescrInviiDiffErogato { get; set; }
    }

    /// <summary>
    /// Holds every field of dettaglioPrescrizioneInvioErogatoType plus prescription fields and
    /// dispFust4 and dispFust5, in its own order. The two types are not interchangeable, and moving
    /// a property changes the element sequence.
    /// </summary>
    public class dettaglioPrescrizioneInvioDiffErogatoType
    {
        public string codBranca { get; set; }
        public string prezzoRimborso { get; set; }
        public string codPresidio { get; set; }
        public string codReparto { get; set; }
        public string codCatalogoPrescr { get; set; }
        public string codCatalogoErog { get; set; }
        public string garanziaTempiMax { get; set; }
        public string dataPrenotazione { get; set; }
        public string codProdPrest { get; set; }
        public string descrProdPrest { get; set; }
        public string codGruppoEquival { get; set; }
        public string descrGruppoEquival { get; set; }
        public string motivazSostProd { get; set; }
        public string targa { get; set; }
        public string dichTargaDoppia { get; set; }
        public string tipoErogazioneFarm { get; set; }
        public string ticketConfezione { get; set; }
        public string diffGenerico { get; set; }
        public string onereProd { get; set; }
        public string scontoSSN { get; set; }
        public string extraScontoIndustria { get; set; }
        public string extraScontoPayback { get; set; }
        public string extraScontoDL31052010 { get; set; }
        public string descrTestoLiberoNote { get; set; }
        public string nonSost { get; set; }
        public string motivazNote { get; set; }
        public string notaProd { get; set; }
        public string quantita { get; set; }
        public string prescrizione1 { get; set; }
        public string prescrizione2 { get; set; }
        public string codProdPrestErog { get; set; }
        public string descrProdPrestErog { get; set; }
        public string flagErog { get; set; }
        public string prezzo { get; set; }
        public string quantitaErogata { get; set; }
        public string dataIniErog { get; set; }
        public string dataFineErog { get; set; }
        /// <summary>
        /// Five dispFust strings against three in the invioErogato detail type, each omitted when
        /// null.
        /// </summary>
        public string dispFust1 { get; set; }
        public string dispFust2 { get; set; }
        public string dispFust3 { get; set; }
        public string dispFust4 { get; set; }
        public string dispFust5 { get; set; }
    }

    public class InvioErogatoDiffRicevuta
    {
        /// <summary>
        /// idRicetta appears only in this receipt, not in the invioErogato one.
        /// </summary>
        public string idRicetta { get; set; }
        public string nre { get; set; }
        public string dataRicezione { get; set; }
        public string codAutenticazione { get; set; }
        public string codEsitoInserimento { get; set; }
        /// <summary>
        /// Arrays are null when the reply lacks them.
        /// </summary>
        public ErroreRicetta[] ElencoErroriRicette { get; set; }
        public Comunicazione[] ElencoComunicazioni { get; set; }
    }

    /// <summary>
    /// Separate ErroreRicetta and Comunicazione copies for this namespace. Values are copied field
    /// by field to reach another service's types.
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
