// Servizio di gestione della password dell'utente dei servizi.
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WsLib.wsGestorePassword
{
    /// <summary>
    /// Every operation here takes bare string parameters. XmlSerializer wraps them in an element
    /// named after the operation, with one child per parameter carrying the parameter's name.
    /// Renaming or reordering a parameter therefore changes the message.
    /// </summary>
    [ServiceContract(Namespace = "http://gestorepassword.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface GestorePassword
    {
        /// <summary>
        /// Sends the current password together with the new one. The reply holds only a code and a
        /// description, so the outcome is known only by reading codiceEsito.
        /// </summary>
        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/cambiaPassword")]
        esitoOperazione cambiaPassword(string pin, string vecchiaPassword, string nuovaPassword);

        /// <summary>
        /// Takes the pin and the new password only, without the old password.
        /// </summary>
        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/cambiaPasswordScaduta")]
        esitoOperazione cambiaPasswordScaduta(string pin, string nuovaPassword);

        /// <summary>
        /// The reply's giorniAllaScadenza is an int, so it reads 0 when the element is missing.
        /// Read codiceEsito before relying on that number.
        /// </summary>
        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/verificaGiorniScadenza")]
        esitoOperazioneGiorni verificaGiorniScadenza(string pin);

        /// <summary>
        /// Returns the two questions as domanda1 and domanda2 in an esitoOperazioneDomande,
        /// alongside the same code and description pair.
        /// </summary>
        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/recuperaDomande")]
        esitoOperazioneDomande recuperaDomande(string pin);

        /// <summary>
        /// The two answers are positional: the third and fourth arguments become risposta1 and
        /// risposta2 in that order, so swapping them swaps the elements sent. All values go out as
        /// given, with no check in this code.
        /// </summary>
        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/ripristinaPassword")]
        esitoOperazione ripristinaPassword(string pin, string nuovaPassword, string risposta1, string risposta2);
    }

    public class GestorePasswordClient : ClientBase<GestorePassword>, GestorePassword
    {
        /// <summary>
        /// Relative service path. The constructor below does not use it, since the full address
        /// comes in as remoteAddress.
        /// </summary>
        public const string Percorso = "GestorePasswordWeb/services/GestorePassword";

        /// <summary>
        /// Binding and address go to ClientBase as they are.
        /// </summary>
        public GestorePasswordClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public esitoOperazione cambiaPassword(string pin, string vecchiaPassword, string nuovaPassword)
        {
            // Each method below only forwards to Channel. Faults, timeouts and the need to abort a
            // faulted client behave as in any ClientBase call.
            return Channel.cambiaPassword(pin, vecchiaPassword, nuovaPassword);
        }

        public esitoOperazione cambiaPasswordScaduta(string pin, string nuovaPassword)
        {
            return Channel.cambiaPasswordScaduta(pin, nuovaPassword);
        }

        public esitoOperazioneGiorni verificaGiorniScadenza(string pin)
        {
            return Channel.verificaGiorniScadenza(pin);
        }

        public esitoOperazioneDomande recuperaDomande(string pin)
        {
            return Channel.recuperaDomande(pin);
        }

        public esitoOperazione ripristinaPassword(string pin, string nuovaPassword, string risposta1, string risposta2)
        {
            return Channel.ripristinaPassword(pin, nuovaPassword, risposta1, risposta2);
        }
    }

    public class cambiaPasswordRequest
    {
        public string pin { get; set; }
        public string vecchiaPassword { get; set; }
        public string nuovaPassword { get; set; }
    }

    public class cambiaPasswordScadutaRequest
    {
        public string pin { get; set; }
        public string nuovaPassword { get; set; }
    }

    public class verificaGiorniScadenzaRequest
    {
        public string pin { get; set; }
    }

    public class recuperaDomandeRequest
    {
        public string pin { get; set; }
    }

    public class ripristinaPasswordRequest
    {
        public string pin { get; set; }
        public string nuovaPassword { get; set; }
        public string risposta1 { get; set; }
        public string risposta2 { get; set; }
    }

    public class esitoOperazioneGiorni
    {
        /// <summary>
        /// Value type, so an absent element leaves 0. That 0 cannot be told apart from a real zero
        /// without codiceEsito.
        /// </summary>
        public int giorniAllaScadenza { get; set; }
        public string codiceEsito { get; set; }
        public string descrizioneEsito { get; set; }
    }

    public class esitoOperazioneDomande
    {
        public string domanda1 { get; set; }
        public string domanda2 { get; set; }
        public string codiceEsito { get; set; }
        public string descrizioneEsito { get; set; }
    }

    public class esitoOperazione
    {
        public string codiceEsito { get; set; }
        public string descrizioneEsito { get; set; }
    }
}
