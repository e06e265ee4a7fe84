// Servizio di gestione della password dell'utente dei servizi.
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WsLib.wsGestorePassword
{
    [ServiceContract(Namespace = "http://gestorepassword.wsdl.sanita.finanze.it")]
    [XmlSerializerFormat]
    public interface GestorePassword
    {
        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/cambiaPassword")]
        esitoOperazione cambiaPassword(string pin, string vecchiaPassword, string nuovaPassword);

        [OperationContract(Action = "http://gestorepassword.wsdl.sanita.finanze.it/cambiaPasswordScaduta")]
        esitoOperazione cambiaPasswordScaduta(string pin, string nuovaPassword);
    }

    public class GestorePasswordClient : ClientBase<GestorePassword>, GestorePassword
    {
        public const string Percorso = "GestorePasswordWeb/services/GestorePassword";

        public GestorePasswordClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public esitoOperazione cambiaPassword(string pin, string vecchiaPassword, string nuovaPassword)
        {
            return Channel.cambiaPassword(pin, vecchiaPassword, nuovaPassword);
        }

        public esitoOperazione cambiaPasswordScaduta(string pin, string nuovaPassword)
        {
            return Channel.cambiaPasswordScaduta(pin, nuovaPassword);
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

    public class esitoOperazione
    {
        public string codiceEsito { get; set; }
        public string descrizioneEsito { get; set; }
    }
}
