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
            // Facoltativo: un file di utenti "utente;password;domanda1;risposta1;domanda2;risposta2", uno per riga.
            if (args.Length > 1) foreach (string riga in File.ReadAllLines(args[1])) if (riga.Trim() != "") GestorePassword.Registra(riga);
            Avvia(porta);
            Console.WriteLine("WsStub in ascolto su http://127.0.0.1:" + porta + "/ (Invio per fermare)");
            if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            Ferma();
        }

        public static void Avvia(int porta)
        {
            Uri indirizzoBase = new Uri("http://127.0.0.1:" + porta + "/");
            Ospita(typeof(RicercaErogatore), typeof(WsLib.wsRicettaRicercaErogatore.ricercaErogatorePT), indirizzoBase, WsLib.wsRicettaRicercaErogatore.ricercaErogatorePTClient.Percorso);
            Ospita(typeof(VisualizzaErogato), typeof(WsLib.wsVisualizzaErogato.visualizzaErogatoPT), indirizzoBase, WsLib.wsVisualizzaErogato.visualizzaErogatoPTClient.Percorso);
            Ospita(typeof(InvioErogato), typeof(WsLib.wsInvioErogato.invioErogatoPT), indirizzoBase, WsLib.wsInvioErogato.invioErogatoPTClient.Percorso);
            Ospita(typeof(RicettaDifferita), typeof(WsLib.wsRicettaDifferita.ricettaDifferitaPT), indirizzoBase, WsLib.wsRicettaDifferita.ricettaDifferitaPTClient.Percorso);
            Ospita(typeof(AnnullaErogatoDiff), typeof(WsLib.wsAnnullaErogatoDiff.annullaErogatoDiffPT), indirizzoBase, WsLib.wsAnnullaErogatoDiff.annullaErogatoDiffPTClient.Percorso);
            Ospita(typeof(SospendiErogato), typeof(WsLib.wsSospendiErogato.sospendiErogatoPT), indirizzoBase, WsLib.wsSospendiErogato.sospendiErogatoPTClient.Percorso);
            Ospita(typeof(ReportErogatoMensile), typeof(WsLib.wsReportErogatoMensile.reportErogatoMensilePT), indirizzoBase, WsLib.wsReportErogatoMensile.reportErogatoMensilePTClient.Percorso);
            Invio730.Avvia(indirizzoBase);
            Ospita(typeof(Autorizzazione), typeof(WsLib.wsSTSa2fService.authenticationserviceporttype), indirizzoBase, WsLib.wsSTSa2fService.authenticationserviceporttypeClient.Percorso);
            Ospita(typeof(TrasmissionePianiTerapeuticiAifa), typeof(WsLib.wsTrasmissionePianiTerapeuticiAifa.trasmissionePianiTerapeuticiAifaPT), indirizzoBase, WsLib.wsTrasmissionePianiTerapeuticiAifa.trasmissionePianiTerapeuticiAifaPTClient.Percorso);
            Ospita(typeof(AnnullamentoPianoTerapeuticoAifa), typeof(WsLib.wsAnnullamentoPianoTerapeuticoAifa.annullamentoPianoTerapeuticoAifaPT), indirizzoBase, WsLib.wsAnnullamentoPianoTerapeuticoAifa.annullamentoPianoTerapeuticoAifaPTClient.Percorso);
            Ospita(typeof(ElencoProtocolliPianiTerapeutici), typeof(WsLib.wsElencoProtocolliPianiTerapeutici.elencoProtocolliPianiTerapeuticiPT), indirizzoBase, WsLib.wsElencoProtocolliPianiTerapeutici.elencoProtocolliPianiTerapeuticiPTClient.Percorso);
            Ospita(typeof(GestorePassword), typeof(WsLib.wsGestorePassword.GestorePassword), indirizzoBase, WsLib.wsGestorePassword.GestorePasswordClient.Percorso);
            Ospita(typeof(ComunicazioneMetadati), typeof(WsLib.wsFSEComunicazioneMetadati.comunicazioneMetadatiPT), indirizzoBase, WsLib.wsFSEComunicazioneMetadati.comunicazioneMetadatiPTClient.Percorso);
            Ospita(typeof(CancellazioneMetadati), typeof(WsLib.wsFSECancellazioneMetadati.cancellazioneMetadatiPT), indirizzoBase, WsLib.wsFSECancellazioneMetadati.cancellazioneMetadatiPTClient.Percorso);
            Ospita(typeof(RecuperoDocumento), typeof(WsLib.wsFSERecuperoDocumento.recuperoDocumentoPT), indirizzoBase, WsLib.wsFSERecuperoDocumento.recuperoDocumentoPTClient.Percorso);
            Ospita(typeof(RicercaDocumenti), typeof(WsLib.wsFSERicercaDocumenti.ricercaDocumentiPT), indirizzoBase, WsLib.wsFSERicercaDocumenti.ricercaDocumentiPTClient.Percorso);
            Ospita(typeof(VisualizzazionePianoTerapeuticoAifa), typeof(WsLib.wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPT), indirizzoBase, WsLib.wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPTClient.Percorso);
            Ospita(typeof(ComunicazioneConsensi), typeof(WsLib.wsFSEComunicazioneConsensi.comunicazioneConsensiPT), indirizzoBase, WsLib.wsFSEComunicazioneConsensi.comunicazioneConsensiPTClient.Percorso);
            Ospita(typeof(StatoConsensi), typeof(WsLib.wsFSEStatoConsensi.statoConsensiPT), indirizzoBase, WsLib.wsFSEStatoConsensi.statoConsensiPTClient.Percorso);
            Ospita(typeof(ComunicazioneInformativa), typeof(WsLib.wsFSEComunicazioneInformativa.comunicazioneInformativaPT), indirizzoBase, WsLib.wsFSEComunicazioneInformativa.comunicazioneInformativaPTClient.Percorso);
            Ospita(typeof(RecuperoInformativa), typeof(WsLib.wsFSERecuperoInformativa.recuperoInformativaPT), indirizzoBase, WsLib.wsFSERecuperoInformativa.recuperoInformativaPTClient.Percorso);
            Ospita(typeof(EsitoCaricamentoDocumento), typeof(WsLib.wsFSEEsitoCaricamentoDocumento.esitoCaricamentoDocumentoPT), indirizzoBase, WsLib.wsFSEEsitoCaricamentoDocumento.esitoCaricamentoDocumentoPTClient.Percorso);
            Ospita(typeof(DettaglioErrori730), typeof(WsLib.wsDettaglioErrori730.DettaglioErrori730), indirizzoBase, WsLib.wsDettaglioErrori730.DettaglioErrori730Client.Percorso);
            Ospita(typeof(RicevutaPdf730), typeof(WsLib.wsRicevutaPdf730.RicevutaPdf730), indirizzoBase, WsLib.wsRicevutaPdf730.RicevutaPdf730Client.Percorso);
            Ospita(typeof(ReportMensile730), typeof(WsLib.wsReportMensile730.ReportMensile730p), indirizzoBase, WsLib.wsReportMensile730.ReportMensile730pPortClient.Percorso);
            Ospita(typeof(InterrogazionePuntuale730), typeof(WsLib.wsInterrogazionePuntuale730.InterrogazionePuntuale730p), indirizzoBase, WsLib.wsInterrogazionePuntuale730.InterrogazionePuntuale730pPortClient.Percorso);
            Ospita(typeof(InvioPrescritto), typeof(WsLib.wsInvioPrescritto.invioPrescrittoPT), indirizzoBase, WsLib.wsInvioPrescritto.invioPrescrittoPTClient.Percorso);
            Ospita(typeof(VisualizzaPrescritto), typeof(WsLib.wsVisualizzaPrescritto.visualizzaPrescrittoPT), indirizzoBase, WsLib.wsVisualizzaPrescritto.visualizzaPrescrittoPTClient.Percorso);
            Ospita(typeof(AnnullaPrescritto), typeof(WsLib.wsAnnullaPrescritto.annullaPrescrittoPT), indirizzoBase, WsLib.wsAnnullaPrescritto.annullaPrescrittoPTClient.Percorso);
            Ospita(typeof(InterrogaNreUtilizzati), typeof(WsLib.wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPT), indirizzoBase, WsLib.wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPTClient.Percorso);
            Ospita(typeof(EsitoSpese730), typeof(WsLib.wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730), indirizzoBase, WsLib.wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730Client.Percorso);
            Ospita(typeof(AnnullaErogato), typeof(WsLib.wsAnnullaErogato.annullaErogatoPT), indirizzoBase, WsLib.wsAnnullaErogato.annullaErogatoPTClient.Percorso);
        }

        private static void Ospita(Type servizio, Type contratto, Uri indirizzoBase, string percorso)
        {
            ServiceHost host = new ServiceHost(servizio);
            // The endpoint uses plain HTTP with no transport security, whereas the real services
            // are reached over HTTPS.
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            host.AddServiceEndpoint(contratto, binding, new Uri(indirizzoBase, percorso));
            host.Open();
            hosts.Add(host);
        }

        public static void Ferma()
        {
            Invio730.Ferma();
            foreach (ServiceHost host in hosts) host.Close();
            hosts.Clear();
        }

        /// <summary>Decifra un valore cifrato da CriptaOpenSSL con la chiave privata sostitutiva; un valore in chiaro resta com'è.</summary>
        public static string Decifra(string valore)
        {
            // A field sent in clear passes through unchanged when it is under 100 characters,
            // whereas the real services expect such fields encrypted.
            if (string.IsNullOrEmpty(valore) || valore.Length < 100) return valore ?? "";
            X509Certificate2 certificato = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SanitelCF.pfx"), "wsstub");
            RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)certificato.PrivateKey;
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(valore), false));
        }

        /// <summary>Un archivio zip con un solo file di testo.</summary>
        public static byte[] Zip(string nome, string testo)
        {
            return Zip(nome, Encoding.UTF8.GetBytes(testo));
        }

        /// <summary>Un archivio zip con un solo file.</summary>
        public static byte[] Zip(string nome, byte[] contenuto)
        {
            using (MemoryStream memoria = new MemoryStream())
            {
                using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(memoria, System.IO.Compression.ZipArchiveMode.Create))
                using (Stream voce = zip.CreateEntry(nome).Open())
                    voce.Write(contenuto, 0, contenuto.Length);
                return memoria.ToArray();
            }
        }

        /// <summary>Un PDF di una pagina con il testo dato.</summary>
        public static byte[] Pdf(string testo)
        {
            string flusso = "BT /F1 10 Tf 40 800 Td (" + testo.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj ET";
            string[] oggetti = {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + Encoding.ASCII.GetByteCount(flusso) + " >>\nstream\n" + flusso + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> posizioni = new List<int>();
            for (int i = 0; i < oggetti.Length; i++)
            {
                posizioni.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append((i + 1) + " 0 obj\n" + oggetti[i] + "\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 " + (oggetti.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int posizione in posizioni) pdf.Append(posizione.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (oggetti.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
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
