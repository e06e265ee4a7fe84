// Server sostitutivo (stand-in) dei servizi remoti del sistema sanitario, che qui non si raggiungono:
// ospita i contratti di WsLib su 127.0.0.1 e calcola ogni risposta dalla richiesta e da quanto ha ricevuto.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;

namespace WsStub
{
    public static class ServerSostitutivo
    {
        private static readonly List<ServiceHost> hosts = new List<ServiceHost>();

        public static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 8731;
            Avvia(porta);
            Console.WriteLine("WsStub in ascolto su http://127.0.0.1:" + porta + "/ (Invio per fermare)");
            if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            Ferma();
        }

        public static void Avvia(int porta)
        {
            Uri indirizzoBase = new Uri("http://127.0.0.1:" + porta + "/");
            Ospita(typeof(RicercaErogatore), typeof(WsLib.wsRicettaRicercaErogatore.ricercaErogatorePT), indirizzoBase, WsLib.wsRicettaRicercaErogatore.ricercaErogatorePTClient.Percorso);
        }

        private static void Ospita(Type servizio, Type contratto, Uri indirizzoBase, string percorso)
        {
            ServiceHost host = new ServiceHost(servizio);
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            host.AddServiceEndpoint(contratto, binding, new Uri(indirizzoBase, percorso));
            host.Open();
            hosts.Add(host);
        }

        public static void Ferma()
        {
            foreach (ServiceHost host in hosts) host.Close();
            hosts.Clear();
        }

        /// <summary>Decifra un valore cifrato da CriptaOpenSSL con la chiave privata sostitutiva; un valore in chiaro resta com'è.</summary>
        public static string Decifra(string valore)
        {
            if (string.IsNullOrEmpty(valore) || valore.Length < 100) return valore ?? "";
            X509Certificate2 certificato = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SanitelCF.pfx"), "wsstub");
            RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)certificato.PrivateKey;
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(valore), false));
        }

        /// <summary>Un NRE è noto quando ha 15 caratteri alfanumerici.</summary>
        public static bool NreValido(string nre)
        {
            if (nre == null || nre.Trim().Length != 15) return false;
            foreach (char c in nre.Trim()) if (!char.IsLetterOrDigit(c)) return false;
            return true;
        }
    }
}
