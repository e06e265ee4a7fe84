// Servizio di invio telematico del file delle spese sanitarie per il 730 precompilato (allegato MTOM).
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WsLib.wsInvioTelematicoSpeseSanitarie730
{
    /// <summary>
    /// The contract namespace ends with a slash and has to match the service exactly.
    /// XmlSerializerFormat makes parameter and property names the element names.
    /// </summary>
    [ServiceContract(Namespace = "http://ejb.invioTelematicoSS730p.sanita.finanze.it/")]
    [XmlSerializerFormat]
    public interface InvioTelematicoSS730pMtom
    {
        /// <summary>
        /// The seven parameters go out as child elements named after them, so their names and order
        /// form the message. documento is byte[], written as base64 or sent as an MTOM part
        /// according to the message encoding of the binding passed to the constructor.
        /// </summary>
        [OperationContract(Action = "http://ejb.invioTelematicoSS730p.sanita.finanze.it/inviaFileMtom")]
        ricevutaInvio inviaFileMtom(string nomeFileAllegato, string pincodeInvianteCifrato, proprietario datiProprietario, string opzionale1, string opzionale2, string opzionale3, byte[] documento);
    }

    public class InvioTelematicoSS730pMtomClient : ClientBase<InvioTelematicoSS730pMtom>, InvioTelematicoSS730pMtom
    {
        /// <summary>
        /// Relative path that the constructor does not read, since the address comes in as
        /// remoteAddress.
        /// </summary>
        public const string Percorso = "InvioTelematicoSS730pMtomWeb/InvioTelematicoSS730pMtomPort";

        public InvioTelematicoSS730pMtomClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ricevutaInvio inviaFileMtom(string nomeFileAllegato, string pincodeInvianteCifrato, proprietario datiProprietario, string opzionale1, string opzionale2, string opzionale3, byte[] documento)
        {
            // Forwards every argument unchanged. The file content is loaded into memory whole as a
            // byte[] before sending.
            return Channel.inviaFileMtom(nomeFileAllegato, pincodeInvianteCifrato, datiProprietario, opzionale1, opzionale2, opzionale3, documento);
        }
    }

    public class inviaFileMtomRequest
    {
        public string nomeFileAllegato { get; set; }
        public string pincodeInvianteCifrato { get; set; }
        public proprietario datiProprietario { get; set; }
        public string opzionale1 { get; set; }
        public string opzionale2 { get; set; }
        public string opzionale3 { get; set; }
        public byte[] documento { get; set; }
    }

    /// <summary>
    /// Four string fields sent as given. This type is distinct from the ProprietarioType classes in
    /// the 730 query and report services.
    /// </summary>
    public class proprietario
    {
        public string codiceRegione { get; set; }
        public string codiceAsl { get; set; }
        public string codiceSSA { get; set; }
        public string cfProprietario { get; set; }
    }

    /// <summary>
    /// Every receipt field is a string. dimensioneFileAllegato has to be parsed before comparing it
    /// with the length of documento.
    /// </summary>
    public class ricevutaInvio
    {
        public string protocollo { get; set; }
        public string dataAccoglienza { get; set; }
        public string nomeFileAllegato { get; set; }
        public string dimensioneFileAllegato { get; set; }
        public string codiceEsito { get; set; }
        public string descrizioneEsito { get; set; }
        public string idErrore { get; set; }
    }
}
