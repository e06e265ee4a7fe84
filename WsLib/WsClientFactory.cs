/*
 * Builds configured WCF clients for a set of SOAP services that share one base address. The
 * constructor fixes that base once, from the IndirizzoBaseServizi app setting or else from the
 * produzione flag. Every public method hands a client type and its Percorso constant to Crea,
 * which joins the path to the base, builds a BasicHttpBinding, sets user name credentials and
 * attaches IntestazioneSessione to write the Authorization and SessionId headers. CreaFSE also
 * attaches a client certificate found in the current user's store, and returns null when none
 * matches. The client field keeps only the most recent client, and Dispose closes or aborts that
 * one.
 */
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WsLib
{
    /// <summary>
    /// Crea i client dei servizi con indirizzo, credenziali e intestazione di sessione.
    /// L'impostazione IndirizzoBaseServizi del file .config, se valorizzata, sostituisce l'indirizzo base reale.
    /// </summary>
    public class WsClientFactory : IDisposable
    {
        /// <summary>
        /// Chosen by the constructor when produzione is false and the IndirizzoBaseServizi setting
        /// is null or empty.
        /// </summary>
        public const string IndirizzoTest = "https://demservicetest.sanita.finanze.it/";
        /// <summary>
        /// Chosen when produzione is true, under the same condition on the setting.
        /// </summary>
        public const string IndirizzoProduzione = "https://demservice.sanita.finanze.it/";

        /// <summary>
        /// Absolute base address, fixed at construction and always ending in '/', so Crea appends
        /// relative Percorso values to it instead of replacing its last segment.
        /// </summary>
        private readonly string indirizzoBase;
        /// <summary>
        /// Set by Crea, and so also by CreaFSE. Each new client overwrites it, so Dispose reaches
        /// only the most recently created client.
        /// </summary>
        private ICommunicationObject client;

        /// <summary>
        /// The setting is read here only once; produzione matters only when the setting is null or
        /// empty.
        /// </summary>
        public WsClientFactory(bool produzione)
        {
            // Any non-empty value wins over the flag, whatever produzione says.
            string impostato = ConfigurationManager.AppSettings["IndirizzoBaseServizi"];
            indirizzoBase = !string.IsNullOrEmpty(impostato) ? impostato : (produzione ? IndirizzoProduzione : IndirizzoTest);
            // Example: a base whose path is /root becomes /root/, so Crea with path a/b resolves
            // to /root/a/b. Without the slash, Uri resolution would replace root and give /a/b.
            if (!indirizzoBase.EndsWith("/")) indirizzoBase += "/";
        }

        /// <summary>
        /// Shared builder behind every client method: T is the generated client class and TCanale
        /// its contract. T needs a public (Binding, EndpointAddress) constructor, because
        /// Activator.CreateInstance looks one up at run time and throws if there is none. The
        /// optional codifica lets the 730 MTOM client ask for Mtom instead of Text.
        /// </summary>
        private T Crea<T, TCanale>(string percorso, string user, string password, string sessionId, WSMessageEncoding codifica = WSMessageEncoding.Text)
            where T : ClientBase<TCanale> where TCanale : class
        {
            // Resolves Percorso against the slash-terminated base. A Percorso starting with '/'
            // would instead replace the whole base path.
            Uri indirizzo = new Uri(new Uri(indirizzoBase), percorso);
            // https gets TLS transport security. Any other scheme gets TransportCredentialOnly,
            // which still sends the Basic credentials but over an unencrypted connection.
            BasicHttpBinding binding = new BasicHttpBinding(indirizzo.Scheme == "https" ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
            // HTTP Basic authentication, fed by the user name credentials set below. CreaFSE may
            // switch this to Certificate after the client is built.
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            // Lifts WCF's default limit of 65536 bytes on incoming messages, so large replies are
            // not rejected with a quota error.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MessageEncoding = codifica;
            // Both sending and waiting for the reply are capped at two minutes. A slower call ends
            // in a TimeoutException.
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromMinutes(2);
            // The binding and address are passed in order, matching the two-argument constructor
            // that each client class declares.
            T nuovo = (T)Activator.CreateInstance(typeof(T), binding, new EndpointAddress(indirizzo));
            nuovo.ClientCredentials.UserName.UserName = user;
            nuovo.ClientCredentials.UserName.Password = password;
            // The behavior carries the same user and password and writes them itself as an
            // Authorization header on every outgoing request. It also adds the session id when one
            // is given.
            nuovo.Endpoint.Behaviors.Add(new IntestazioneSessione(user, password, sessionId));
            // Stored only so Dispose can close it later.
            client = nuovo;
            return nuovo;
        }

        /// <summary>
        /// Each public method below is a thin wrapper that fixes the client type, its contract and
        /// its Percorso, then delegates to Crea or CreaFSE. Every call creates a new client.
        /// </summary>
        public wsRicettaRicercaErogatore.ricercaErogatorePTClient wsRicettaRicercaErogatoreClient(string user, string password, string sessionId)
        {
            return Crea<wsRicettaRicercaErogatore.ricercaErogatorePTClient, wsRicettaRicercaErogatore.ricercaErogatorePT>(wsRicettaRicercaErogatore.ricercaErogatorePTClient.Percorso, user, password, sessionId);
        }

        public wsVisualizzaErogato.visualizzaErogatoPTClient wsVisualizzaErogatoClient(string user, string password, string sessionId)
        {
            return Crea<wsVisualizzaErogato.visualizzaErogatoPTClient, wsVisualizzaErogato.visualizzaErogatoPT>(wsVisualizzaErogato.visualizzaErogatoPTClient.Percorso, user, password, sessionId);
        }

        public wsInvioErogato.invioErogatoPTClient wsInvioErogatoClient(string user, string password, string sessionId)
        {
            return Crea<wsInvioErogato.invioErogatoPTClient, wsInvioErogato.invioErogatoPT>(wsInvioErogato.invioErogatoPTClient.Percorso, user, password, sessionId);
        }

        public wsAnnullaErogato.annullaErogatoPTClient wsAnnullaErogatoClient(string user, string password, string sessionId)
        {
            return Crea<wsAnnullaErogato.annullaErogatoPTClient, wsAnnullaErogato.annullaErogatoPT>(wsAnnullaErogato.annullaErogatoPTClient.Percorso, user, password, sessionId);
        }

        public wsRicettaDifferita.ricettaDifferitaPTClient wsRicettaDifferitaClient(string user, string password, string sessionId)
        {
            return Crea<wsRicettaDifferita.ricettaDifferitaPTClient, wsRicettaDifferita.ricettaDifferitaPT>(wsRicettaDifferita.ricettaDifferitaPTClient.Percorso, user, password, sessionId);
        }

        public wsAnnullaErogatoDiff.annullaErogatoDiffPTClient wsAnnullaErogatoDiffClient(string user, string password, string sessionId)
        {
            return Crea<wsAnnullaErogatoDiff.annullaErogatoDiffPTClient, wsAnnullaErogatoDiff.annullaErogatoDiffPT>(wsAnnullaErogatoDiff.annullaErogatoDiffPTClient.Percorso, user, password, sessionId);
        }

        public wsSospendiErogato.sospendiErogatoPTClient wsSospendiErogatoClient(string user, string password, string sessionId)
        {
            return Crea<wsSospendiErogato.sospendiErogatoPTClient, wsSospendiErogato.sospendiErogatoPT>(wsSospendiErogato.sospendiErogatoPTClient.Percorso, user, password, sessionId);
        }

        public wsReportErogatoMensile.reportErogatoMensilePTClient wsReportErogatoMensileClient(string user, string password, string sessionId)
        {
            return Crea<wsReportErogatoMensile.reportErogatoMensilePTClient, wsReportErogatoMensile.reportErogatoMensilePT>(wsReportErogatoMensile.reportErogatoMensilePTClient.Percorso, user, password, sessionId);
        }

        public wsVisualizzaPrescritto.visualizzaPrescrittoPTClient wsVisualizzaPrescrittoClient(string user, string password, string sessionId)
        {
            return Crea<wsVisualizzaPrescritto.visualizzaPrescrittoPTClient, wsVisualizzaPrescritto.visualizzaPrescrittoPT>(wsVisualizzaPrescritto.visualizzaPrescrittoPTClient.Percorso, user, password, sessionId);
        }

        public wsAnnullaPrescritto.annullaPrescrittoPTClient wsAnnullaPrescrittoClient(string user, string password, string sessionId)
        {
            return Crea<wsAnnullaPrescritto.annullaPrescrittoPTClient, wsAnnullaPrescritto.annullaPrescrittoPT>(wsAnnullaPrescritto.annullaPrescrittoPTClient.Percorso, user, password, sessionId);
        }

        public wsInvioPrescritto.invioPrescrittoPTClient wsInvioPrescrittoClient(string user, string password, string sessionId)
        {
            return Crea<wsInvioPrescritto.invioPrescrittoPTClient, wsInvioPrescritto.invioPrescrittoPT>(wsInvioPrescritto.invioPrescrittoPTClient.Percorso, user, password, sessionId);
        }

        public wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPTClient wsInterrogaNREUtilizzatiClient(string user, string password, string sessionId)
        {
            return Crea<wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPTClient, wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPT>(wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPTClient.Percorso, user, password, sessionId);
        }

        public wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730Client wsEsitoInvioDatiSpesa730Client(string user, string password, string sessionId)
        {
            return Crea<wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730Client, wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730>(wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730Client.Percorso, user, password, sessionId);
        }

        /// <summary>
        /// The only Crea call that passes WSMessageEncoding.Mtom; all other clients use the Text
        /// default.
        /// </summary>
        public wsInvioTelematicoSpeseSanitarie730.InvioTelematicoSS730pMtomClient wsInvioTelematicoSpeseSanitarie730Client(string user, string password, string sessionId)
        {
            return Crea<wsInvioTelematicoSpeseSanitarie730.InvioTelematicoSS730pMtomClient, wsInvioTelematicoSpeseSanitarie730.InvioTelematicoSS730pMtom>(
                wsInvioTelematicoSpeseSanitarie730.InvioTelematicoSS730pMtomClient.Percorso, user, password, sessionId, WSMessageEncoding.Mtom);
        }

        public wsDettaglioErrori730.DettaglioErrori730Client wsDettaglioErrori730Client(string user, string password, string sessionId)
        {
            return Crea<wsDettaglioErrori730.DettaglioErrori730Client, wsDettaglioErrori730.DettaglioErrori730>(wsDettaglioErrori730.DettaglioErrori730Client.Percorso, user, password, sessionId);
        }

        public wsRicevutaPdf730.RicevutaPdf730Client wsRicevutaPdf730Client(string user, string password, string sessionId)
        {
            return Crea<wsRicevutaPdf730.RicevutaPdf730Client, wsRicevutaPdf730.RicevutaPdf730>(wsRicevutaPdf730.RicevutaPdf730Client.Percorso, user, password, sessionId);
        }

        public wsReportMensile730.ReportMensile730pPortClient wsReportMensile730Client(string user, string password, string sessionId)
        {
            return Crea<wsReportMensile730.ReportMensile730pPortClient, wsReportMensile730.ReportMensile730p>(wsReportMensile730.ReportMensile730pPortClient.Percorso, user, password, sessionId);
        }

        public wsInterrogazionePuntuale730.InterrogazionePuntuale730pPortClient wsInterrogazionePuntuale730Client(string user, string password, string sessionId)
        {
            return Crea<wsInterrogazionePuntuale730.InterrogazionePuntuale730pPortClient, wsInterrogazionePuntuale730.InterrogazionePuntuale730p>(wsInterrogazionePuntuale730.InterrogazionePuntuale730pPortClient.Percorso, user, password, sessionId);
        }

        /// <summary>
        /// Il certificato CNS con quel numero di serie nell'archivio "My" dell'utente corrente, con la sua chiave privata; null se manca.
        /// </summary>
        private static X509Certificate2 CertificatoCNS(string numeroDiSerieCNS)
        {
            // Opens the current user's personal store read-only. The finally block closes it on
            // every path, including the early return from inside the loop.
            X509Store archivio = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            archivio.Open(OpenFlags.ReadOnly);
            try
            {
                // Normalizes the wanted serial: removes spaces and colons, strips leading zeros
                // and converts to upper case. For example, '00:1a:2b' and '1A 2B' both become
                // '1A2B'. A null serial becomes empty.
                string seriale = (numeroDiSerieCNS ?? "").Replace(" ", "").Replace(":", "").TrimStart('0').ToUpperInvariant();
                // Each store certificate's hex SerialNumber gets the same zero-trimming and
                // upper-casing before comparison. An empty wanted serial never matches. A
                // certificate without a private key is skipped even when its serial matches. The
                // first match in store order is returned.
                foreach (X509Certificate2 certificato in archivio.Certificates)
                    if (seriale != "" && certificato.SerialNumber.TrimStart('0').ToUpperInvariant() == seriale && certificato.HasPrivateKey) return certificato;
                // No match, or an empty serial: the caller gets null.
                return null;
            }
            finally
            {
                archivio.Close();
            }
        }

        /// <summary>
        /// Variant of Crea for services that also need a client certificate. When no certificate
        /// matches, it returns null without creating a client or touching the client field, so
        /// callers of the FSE wrappers must check for null.
        /// </summary>
        private T CreaFSE<T, TCanale>(string percorso, string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
            where T : ClientBase<TCanale> where TCanale : class
        {
            X509Certificate2 certificato = CertificatoCNS(numeroDiSerieCNS);
            if (certificato == null) return null;
            // Builds the client exactly as Crea does, with Basic transport credentials and the
            // header behavior, before the certificate is attached.
            T nuovo = Crea<T, TCanale>(percorso, user, password, sessionId);
            nuovo.ClientCredentials.ClientCertificate.Certificate = certificato;
            // Su https la CNS va presentata nella negoziazione TLS; l'intestazione Basic la aggiunge IntestazioneSessione.
            if (nuovo.Endpoint.Address.Uri.Scheme == "https") ((BasicHttpBinding)nuovo.Endpoint.Binding).Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
            // On http the binding stays on Basic. The certificate is still attached, but the
            // transport credential type is unchanged.
            return nuovo;
        }

        /// <summary>
        /// FSE wrappers use the same delegation pattern but go through CreaFSE, so each one can
        /// return null when the CNS serial is not found in the store.
        /// </summary>
        public wsFSEComunicazioneConsensi.comunicazioneConsensiPTClient wsFSEComunicazioneConsensiClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSEComunicazioneConsensi.comunicazioneConsensiPTClient, wsFSEComunicazioneConsensi.comunicazioneConsensiPT>(wsFSEComunicazioneConsensi.comunicazioneConsensiPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSEComunicazioneInformativa.comunicazioneInformativaPTClient wsFSEComunicazioneInformativaClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSEComunicazioneInformativa.comunicazioneInformativaPTClient, wsFSEComunicazioneInformativa.comunicazioneInformativaPT>(wsFSEComunicazioneInformativa.comunicazioneInformativaPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSERecuperoInformativa.recuperoInformativaPTClient wsFSERecuperoInformativaClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSERecuperoInformativa.recuperoInformativaPTClient, wsFSERecuperoInformativa.recuperoInformativaPT>(wsFSERecuperoInformativa.recuperoInformativaPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSEStatoConsensi.statoConsensiPTClient wsFSEStatoConsensiClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSEStatoConsensi.statoConsensiPTClient, wsFSEStatoConsensi.statoConsensiPT>(wsFSEStatoConsensi.statoConsensiPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSEEsitoCaricamentoDocumento.esitoCaricamentoDocumentoPTClient wsFSEEsitoCaricamentoDocumentoClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSEEsitoCaricamentoDocumento.esitoCaricamentoDocumentoPTClient, wsFSEEsitoCaricamentoDocumento.esitoCaricamentoDocumentoPT>(wsFSEEsitoCaricamentoDocumento.esitoCaricamentoDocumentoPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSEComunicazioneMetadati.comunicazioneMetadatiPTClient wsFSEComunicazioneMetadatiClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSEComunicazioneMetadati.comunicazioneMetadatiPTClient, wsFSEComunicazioneMetadati.comunicazioneMetadatiPT>(wsFSEComunicazioneMetadati.comunicazioneMetadatiPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSECancellazioneMetadati.cancellazioneMetadatiPTClient wsFSECancellazioneMetadatiClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSECancellazioneMetadati.cancellazioneMetadatiPTClient, wsFSECancellazioneMetadati.cancellazioneMetadatiPT>(wsFSECancellazioneMetadati.cancellazioneMetadatiPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSERecuperoDocumento.recuperoDocumentoPTClient wsFSERecuperoDocumentoClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSERecuperoDocumento.recuperoDocumentoPTClient, wsFSERecuperoDocumento.recuperoDocumentoPT>(wsFSERecuperoDocumento.recuperoDocumentoPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        public wsFSERicercaDocumenti.ricercaDocumentiPTClient wsFSERicercaDocumentiClient(string user, string password, string numeroDiSerieCNS, string pinCNS, string sessionId)
        {
            return CreaFSE<wsFSERicercaDocumenti.ricercaDocumentiPTClient, wsFSERicercaDocumenti.ricercaDocumentiPT>(wsFSERicercaDocumenti.ricercaDocumentiPTClient.Percorso, user, password, numeroDiSerieCNS, pinCNS, sessionId);
        }

        /// <summary>
        /// The AIFA piano terapeutico clients go back to plain Crea, with no certificate.
        /// </summary>
        public wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPTClient wsVisualizzazionePianoTerapeuticoAifaClient(string user, string password, string sessionId)
        {
            return Crea<wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPTClient, wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPT>(
                wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPTClient.Percorso, user, password, sessionId);
        }

        public wsAnnullamentoPianoTerapeuticoAifa.annullamentoPianoTerapeuticoAifaPTClient wsAnnullamentoPianoTerapeuticoAifaClient(string user, string password, string sessionId)
        {
            return Crea<wsAnnullamentoPianoTerapeuticoAifa.annullamentoPianoTerapeuticoAifaPTClient, wsAnnullamentoPianoTerapeuticoAifa.annullamentoPianoTerapeuticoAifaPT>(wsAnnullamentoPianoTerapeuticoAifa.annullamentoPianoTerapeuticoAifaPTClient.Percorso, user, password, sessionId);
        }

        public wsTrasmissionePianiTerapeuticiAifa.trasmissionePianiTerapeuticiAifaPTClient wsTrasmissionePianiTerapeuticiAifaClient(string user, string password, string sessionId)
        {
            return Crea<wsTrasmissionePianiTerapeuticiAifa.trasmissionePianiTerapeuticiAifaPTClient, wsTrasmissionePianiTerapeuticiAifa.trasmissionePianiTerapeuticiAifaPT>(wsTrasmissionePianiTerapeuticiAifa.trasmissionePianiTerapeuticiAifaPTClient.Percorso, user, password, sessionId);
        }

        public wsElencoProtocolliPianiTerapeutici.elencoProtocolliPianiTerapeuticiPTClient wsElencoProtocolliPianiTerapeuticiClient(string user, string password, string sessionId)
        {
            return Crea<wsElencoProtocolliPianiTerapeutici.elencoProtocolliPianiTerapeuticiPTClient, wsElencoProtocolliPianiTerapeutici.elencoProtocolliPianiTerapeuticiPT>(wsElencoProtocolliPianiTerapeutici.elencoProtocolliPianiTerapeuticiPTClient.Percorso, user, password, sessionId);
        }

        /// <summary>
        /// The five GestorePassword methods below build the same client type with the same
        /// Percorso; only the method names differ.
        /// </summary>
        public wsGestorePassword.GestorePasswordClient wsCambiaPasswordClient(string user, string password, string sessionId)
        {
            return Crea<wsGestorePassword.GestorePasswordClient, wsGestorePassword.GestorePassword>(wsGestorePassword.GestorePasswordClient.Percorso, user, password, sessionId);
        }

        public wsGestorePassword.GestorePasswordClient wsCambiaPasswordScadutaClient(string user, string password, string sessionId)
        {
            return Crea<wsGestorePassword.GestorePasswordClient, wsGestorePassword.GestorePassword>(wsGestorePassword.GestorePasswordClient.Percorso, user, password, sessionId);
        }

        public wsGestorePassword.GestorePasswordClient wsVerificaGiorniScadenzaClient(string user, string password, string sessionId)
        {
            return Crea<wsGestorePassword.GestorePasswordClient, wsGestorePassword.GestorePassword>(wsGestorePassword.GestorePasswordClient.Percorso, user, password, sessionId);
        }

        public wsGestorePassword.GestorePasswordClient wsRecuperaDomandeClient(string user, string password, string sessionId)
        {
            return Crea<wsGestorePassword.GestorePasswordClient, wsGestorePassword.GestorePassword>(wsGestorePassword.GestorePasswordClient.Percorso, user, password, sessionId);
        }

        public wsGestorePassword.GestorePasswordClient wsRipristinaPasswordClient(string user, string password, string sessionId)
        {
            return Crea<wsGestorePassword.GestorePasswordClient, wsGestorePassword.GestorePassword>(wsGestorePassword.GestorePasswordClient.Percorso, user, password, sessionId);
        }

        /// <summary>
        /// Likewise, the three authentication-service methods return identical clients built from
        /// one Percorso.
        /// </summary>
        public wsSTSa2fService.authenticationserviceporttypeClient wsCheckTokenClient(string user, string password, string sessionId)
        {
            return Crea<wsSTSa2fService.authenticationserviceporttypeClient, wsSTSa2fService.authenticationserviceporttype>(wsSTSa2fService.authenticationserviceporttypeClient.Percorso, user, password, sessionId);
        }

        public wsSTSa2fService.authenticationserviceporttypeClient wsCreateAuthClient(string user, string password, string sessionId)
        {
            return Crea<wsSTSa2fService.authenticationserviceporttypeClient, wsSTSa2fService.authenticationserviceporttype>(wsSTSa2fService.authenticationserviceporttypeClient.Percorso, user, password, sessionId);
        }

        public wsSTSa2fService.authenticationserviceporttypeClient wsRevokeAuthClient(string user, string password, string sessionId)
        {
            return Crea<wsSTSa2fService.authenticationserviceporttypeClient, wsSTSa2fService.authenticationserviceporttype>(wsSTSa2fService.authenticationserviceporttypeClient.Percorso, user, password, sessionId);
        }

        /// <summary>
        /// Releases the last client that Crea created, if there is one.
        /// </summary>
        public void Dispose()
        {
            // Nothing was created yet, or Dispose already ran.
            if (client == null) return;
            // A faulted client is aborted, because Close on a faulted communication object throws.
            if (client.State == CommunicationState.Faulted) client.Abort(); else client.Close();
            // Clearing the field makes a second Dispose a no-op.
            client = null;
        }

        /// <summary>Mette su ogni richiesta l'autenticazione Basic e, se presente, l'identificativo di sessione.</summary>
        private class IntestazioneSessione : IEndpointBehavior, IClientMessageInspector
        {
            /// <summary>
            /// Computed once per behavior, so later changes to the client's ClientCredentials do
            /// not change this header.
            /// </summary>
            private readonly string autorizzazione;
            /// <summary>
            /// When this is null or empty, no SessionId header is sent.
            /// </summary>
            private readonly string sessionId;

            public IntestazioneSessione(string user, string password, string sessionId)
            {
                // Standard Basic scheme: the UTF-8 bytes of 'user:password' in Base64. Example:
                // user 'a' and password 'b' give 'a:b', bytes 61 3A 62, and the header 'Basic
                // YTpi'. A null user or password is joined as empty text.
                autorizzazione = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + password));
                this.sessionId = sessionId;
            }

            /// <summary>
            /// Runs before every outgoing message. It returns null because AfterReceiveReply needs
            /// no correlation state.
            /// </summary>
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                HttpRequestMessageProperty http;
                object esistente;
                // Reuses an HTTP property already on the message so headers set elsewhere are
                // kept. Only when none exists is a new one created and registered under the
                // standard name.
                if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out esistente)) http = (HttpRequestMessageProperty)esistente;
                else { http = new HttpRequestMessageProperty(); request.Properties.Add(HttpRequestMessageProperty.Name, http); }
                // Assigned rather than appended, so it replaces any Authorization header already
                // present.
                http.Headers["Authorization"] = autorizzazione;
                // The header name is exactly SessionId. It is left out entirely for a null or
                // empty session id.
                if (!string.IsNullOrEmpty(sessionId)) http.Headers["SessionId"] = sessionId;
                return null;
            }

            /// <summary>
            /// Replies pass through unchanged.
            /// </summary>
            public void AfterReceiveReply(ref Message reply, object correlationState) { }
            /// <summary>
            /// This hook makes the inspector run: the behavior, added to the endpoint in Crea,
            /// registers itself on the client runtime when the channel is built.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { clientRuntime.MessageInspectors.Add(this); }
            /// <summary>
            /// The remaining IEndpointBehavior members are not needed on the client side and do
            /// nothing.
            /// </summary>
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
            public void Validate(ServiceEndpoint endpoint) { }
        }
    }
}
