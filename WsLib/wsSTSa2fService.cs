// Servizio di autorizzazione a due fattori (creazione, verifica e revoca del token).
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace WsLib.wsSTSa2fService
{
    /// <summary>
    /// Talks to a two-factor authorization service through three operations: create, checkToken and
    /// revoke. create takes user and structure codes. checkToken and revoke take a token string
    /// along with the same user, context and application fields. The client forwards every request
    /// to the WCF channel unchanged, and XmlSerializer maps each class to body elements by property
    /// name. Each reply reports codEsito plus notice and error arrays, while optional key-value
    /// pairs travel in opzioni and infoAggiuntive.
    /// </summary>
    [ServiceContract(Namespace = "http://wsstsa2fservice.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface authenticationserviceporttype
    {
        /// <summary>
        /// The three Action strings differ only in their last segment. Each must match the server's
        /// operation exactly, because WCF sends it as the SOAP action that the server routes by.
        /// </summary>
        [OperationContract(Action = "http://wsstsa2fservice.wsdl.sanita.finanze.it/checkToken")]
        CheckTokenRes checkToken(CheckTokenReq CheckTokenReq);
        [OperationContract(Action = "http://wsstsa2fservice.wsdl.sanita.finanze.it/create")]
        CreateAuthRes create(CreateAuthReq CreateAuthReq);
        [OperationContract(Action = "http://wsstsa2fservice.wsdl.sanita.finanze.it/revoke")]
        RevokeAuthRes revoke(RevokeAuthReq RevokeAuthReq);
    }

    /// <summary>
    /// Thin forwarder: each method returns whatever Channel returns or rethrows its WCF exception.
    /// The owner closes or aborts the client.
    /// </summary>
    public class authenticationserviceporttypeClient : ClientBase<authenticationserviceporttype>, authenticationserviceporttype
    {
        /// <summary>
        /// Relative path only. The constructor uses the EndpointAddress it is given and does not
        /// read this constant.
        /// </summary>
        public const string Percorso = "STSa2fServiceWeb/services/authenticationservice";

        public authenticationserviceporttypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public CheckTokenRes checkToken(CheckTokenReq CheckTokenReq)
        {
            return Channel.checkToken(CheckTokenReq);
        }

        public CreateAuthRes create(CreateAuthReq CreateAuthReq)
        {
            return Channel.create(CreateAuthReq);
        }

        public RevokeAuthRes revoke(RevokeAuthReq RevokeAuthReq)
        {
            return Channel.revoke(RevokeAuthReq);
        }
    }

    /// <summary>
    /// A type and value pair. Both are plain strings, and nothing here restricts which tipo values
    /// are sent.
    /// </summary>
    public class identificativo
    {
        public string tipo { get; set; }
        public string valore { get; set; }
    }

    /// <summary>
    /// opzione and info have the same shape but are separate types, so an array of one cannot be
    /// assigned to a property of the other.
    /// </summary>
    public class opzione
    {
        public string chiave { get; set; }
        public string valore { get; set; }
    }

    public class info
    {
        public string chiave { get; set; }
        public string valore { get; set; }
    }

    public class comunicazione
    {
        public string codice { get; set; }
        public string messaggio { get; set; }
    }

    /// <summary>
    /// One error entry. tipoErrore, codEsito and descrEsito are all strings, so any mapping of
    /// codes to meaning lives in the caller.
    /// </summary>
    public class errore
    {
        public string tipoErrore { get; set; }
        public string codEsito { get; set; }
        public string descrEsito { get; set; }
    }

    /// <summary>
    /// Validity bounds are strings. Checking them against the current time needs parsing by the
    /// caller, in whatever format the service uses.
    /// </summary>
    public class infoToken
    {
        public string stato { get; set; }
        public string descrizione { get; set; }
        public string dataInizioValidita { get; set; }
        public string dataFineValidita { get; set; }
    }

    /// <summary>
    /// Same fields as RevokeAuthReq, so a caller can build either request from one set of values.
    /// </summary>
    public class CheckTokenReq
    {
        public string userId { get; set; }
        public string cfUtente { get; set; }
        public string token { get; set; }
        public string contesto { get; set; }
        public string applicazione { get; set; }
        public identificativo identificativo { get; set; }
        public opzione[] opzioni { get; set; }
        public info[] infoAggiuntive { get; set; }
    }

    public class CheckTokenRes
    {
        public string codEsito { get; set; }
        public infoToken infoToken { get; set; }
        public comunicazione[] comunicazioni { get; set; }
        public errore[] errori { get; set; }
    }

    /// <summary>
    /// Unlike the token requests, it carries no token but adds region, ASL, SSA and structure
    /// codes.
    /// </summary>
    public class CreateAuthReq
    {
        public string userId { get; set; }
        public string cfUtente { get; set; }
        public string codRegione { get; set; }
        public string codAslAo { get; set; }
        public string codSsa { get; set; }
        public string codiceStruttura { get; set; }
        public string contesto { get; set; }
        public string applicazione { get; set; }
        public identificativo identificativo { get; set; }
        public opzione[] opzioni { get; set; }
        public info[] infoAggiuntive { get; set; }
    }

    /// <summary>
    /// info is a single element here, not an array as in the requests. Read codEsito and errori
    /// before relying on it.
    /// </summary>
    public class CreateAuthRes
    {
        public string codEsito { get; set; }
        public info info { get; set; }
        public comunicazione[] comunicazioni { get; set; }
        public errore[] errori { get; set; }
    }

    public class RevokeAuthReq
    {
        public string userId { get; set; }
        public string cfUtente { get; set; }
        public string token { get; set; }
        public string contesto { get; set; }
        public string applicazione { get; set; }
        public identificativo identificativo { get; set; }
        public opzione[] opzioni { get; set; }
        public info[] infoAggiuntive { get; set; }
    }

    /// <summary>
    /// Same shape as CreateAuthRes. Null arrays mean the reply had no such elements.
    /// </summary>
    public class RevokeAuthRes
    {
        public string codEsito { get; set; }
        public info info { get; set; }
        public comunicazione[] comunicazioni { get; set; }
        public errore[] errori { get; set; }
    }
}
