/*
 * Three entry points each read a request file of key=value lines from GPathFile and fill a SOAP
 * request object by line position. Each then calls one web service through a proxy from
 * WsLib.WsClientFactory and writes the reply as an INI-like text file named by GFileNameWSOutput.
 * FSERecuperoDocumento saves one document's bytes to RefertoFSE.Pdf or RefertoFSE.Xml,
 * FSERicercaDocumenti writes the metadata of each match, and VisualizzazionePianoTerapeuticoAifa
 * saves a returned zip. They share the static G* fields of Program (paths, credentials, session
 * id, call type and GTipoWS, which names the result section), and the two FSE methods also store
 * the CNS serial and PIN in shared fields before the proxy is built. Each of the three caught
 * exception types becomes a [BLOCCO] section with a Messaggio line instead of the service section.
 */
using System.IO;

namespace ConsoleApplication1
{
    partial class Program
    {
        private static void FSERecuperoDocumento()
        {
            // ServicePointManager settings are static, so they apply to every later HTTPS
            // connection in the process, not just this call. TLS 1.1 and 1.2 are the only
            // protocols in the allowed set.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when the platform reported no policy
            // error, so a name mismatch or an untrusted chain makes the connection fail. Like the
            // protocol setting, the callback stays in force for the rest of the process.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback((a, b, c, d) => { return d == System.Net.Security.SslPolicyErrors.None; });
 
            // Holds the raw request lines in file order. Every field below is picked by its index,
            // so a line's position decides which field it feeds.
            System.Collections.ArrayList wsRequest = new System.Collections.ArrayList();
            string estensione = "";

            // If the input file is absent the list stays empty, and the first index access below
            // throws ArgumentOutOfRangeException, which none of the catch blocks in this method
            // handle.
            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                System.IO.StreamReader reader;
                reader = new System.IO.StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string t = "";
                // Blank lines are kept as entries, so an empty value still occupies its slot. The
                // loop ends only when ReadLine returns null at end of file.
                while (t != null)
                {
                    t = reader.ReadLine();
                    if (t != null)
                        wsRequest.Add(t);
                }
                reader.Close();
            }
         

            // Properties left unassigned below keep whatever default the generated request type
            // gives them.
            WsLib.wsFSERecuperoDocumento.RecuperoDocumentoRichiesta docRichiesta = new WsLib.wsFSERecuperoDocumento.RecuperoDocumentoRichiesta();
         
            // The CNS serial and PIN are stored in shared static fields, not in the request; the
            // factory call further down receives them from there.
            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", wsRequest[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", wsRequest[1] as string);

            docRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", wsRequest[2] as string);
            docRichiesta.pinCode = ReplaceString("PinCode=", wsRequest[3] as string);
            // Trimming comes before the length test, so a 10-character PIN padded with spaces
            // still counts as 10 and is passed to CriptaOpenSSL. A PIN of any other length is sent
            // as read.
            docRichiesta.pinCode = docRichiesta.pinCode.Trim();
            if (docRichiesta.pinCode.Length == 10)
            {
                docRichiesta.pinCode = CriptaOpenSSL(docRichiesta.pinCode);
                // An empty result from CriptaOpenSSL ends the method before any service call. No
                // output file is written on this path, so any output file from an earlier run is
                // left in place.
                if (docRichiesta.pinCode == "")
                {
                    return;
                }
            }

            docRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", wsRequest[4] as string);

            docRichiesta.DescrizioneOrganizzazione = ReplaceString("DescrizioneOrganizzazione=", wsRequest[5] as string);
            docRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", wsRequest[6] as string);
            docRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", wsRequest[7] as string);
            docRichiesta.ContestoOperativo = ReplaceString("ContestoOperativo=", wsRequest[8] as string);
            // Optional fields are assigned only when non-empty, so a blank line leaves the
            // property at its default. ReplaceString runs twice on the same line, once for the
            // test and once for the value.
            if (ReplaceString("TipoDocumento=", wsRequest[9] as string) != "")
                docRichiesta.TipoDocumento = ReplaceString("TipoDocumento=", wsRequest[9] as string);

            // Fields without the emptiness test, like these two, are always assigned, blank or
            // not.
            docRichiesta.IdentificativoAssistito = ReplaceString("IdentificativoAssistito=", wsRequest[10] as string);
            docRichiesta.PresaInCarico = ReplaceString("PresaInCarico=", wsRequest[11] as string);
            if (ReplaceString("TipoAttivita=", wsRequest[12] as string) != "")
                docRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", wsRequest[12] as string);

            docRichiesta.IdentificativoOrgDoc = ReplaceString("IdentificativoOrgDoc=", wsRequest[13] as string);
            docRichiesta.IdentificativoRepository = ReplaceString("IdentificativoRepository=", wsRequest[14] as string);
            docRichiesta.IdentificativoDocumento = ReplaceString("IdentificativoDocumento=", wsRequest[15] as string);

            if (ReplaceString("FornitoreApplicativoRichiedente=", wsRequest[16] as string) != "")
                docRichiesta.FornitoreApplicativoRichiedente = ReplaceString("FornitoreApplicativoRichiedente=", wsRequest[16] as string);

            if (ReplaceString("IdentificativoApplicativoRichiedente=", wsRequest[17] as string) != "")
                docRichiesta.IdentificativoApplicativoRichiedente = ReplaceString("IdentificativoApplicativoRichiedente=", wsRequest[17] as string);

            if (ReplaceString("VersioneApplicativoRichiedente=", wsRequest[18] as string) != "")
                docRichiesta.VersioneApplicativoRichiedente = ReplaceString("VersioneApplicativoRichiedente=", wsRequest[18] as string);

            // GWSTipoChiamata is handed to the factory before any client is built. The factory is
            // disposed on the success path and in each of the three catch blocks.
            WsLib.WsClientFactory factory = new WsLib.WsClientFactory(GWSTipoChiamata);

            WsLib.wsFSERecuperoDocumento.recuperoDocumentoPTClient proxy;

            // The CNS serial and PIN from the first two request lines reach the service only
            // through this call, together with the shared user name, password and session id.
            proxy = factory.wsFSERecuperoDocumentoClient(GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
            // A null proxy is reported as a certificate problem: a [BLOCCO] section with a fixed
            // message about an invalid private key or a missing certificate, written without
            // calling the service.
            if (proxy == null)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text += "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente" + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                // A StreamWriter opened on a path overwrites any existing output file, so each run
                // leaves only its own result.
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();
                return;
            }
            try
            {
                // Exceptions other than the three caught below propagate to the caller, including
                // IO errors raised while writing the output file.
                WsLib.wsFSERecuperoDocumento.RecuperoDocumentoRicevuta docRicevuta = proxy.recuperoDocumento(docRichiesta);

                string text;
                // The section header is GTipoWS as text. A reply that comes back always gets this
                // header whatever its Esito, while the caught failures use [BLOCCO].
                text = "[" + GTipoWS.ToString() + "]" + "\r\n";
                text = text + "Esito=" + docRicevuta.Esito + "\r\n";
                // Only the exact code "0000" counts as success. Any other Esito still produces the
                // Esito line and the error list, but no document fields and no file.
                if (docRicevuta.Esito == "0000")
                {
                    // These echo what the service returned, which lets the reader check that the
                    // identifiers match the request.
                    text = text + "IdentificativoDocumento=" + docRicevuta.IdentificativoDocumento + "\r\n";
                    text = text + "IdentificativoOrgDoc=" + docRicevuta.IdentificativoOrgDoc + "\r\n";
                    text = text + "IdentificativoRepository=" + docRicevuta.IdentificativoRepository + "\r\n";
                    text = text + "TipoMime=" + docRicevuta.TipoMime + "\r\n";

                    // The line is omitted, not written empty, when the reply carries no
                    // OpzioniResponse.
                    if (docRicevuta.OpzioniResponse != null)
                        text = text + "OpzioniResponse=" + docRicevuta.OpzioniResponse + "\r\n";
             
                    // Only the exact MIME string "text/x-cda-r2+xml" yields .Xml; every other
                    // value, including null or "application/pdf", yields .Pdf.
                    if (docRicevuta.TipoMime != "text/x-cda-r2+xml")
                        estensione = ".Pdf";
                    else
                        estensione = ".Xml";

                    // FileMode.Create truncates an existing file, so each successful call replaces
                    // the RefertoFSE file with the same extension. One that cannot be written (still
                    // open) leaves the FileReferto line out.
                    try
                    {
                        BinaryWriter writer = new BinaryWriter(File.Open(GPathFile + "\\RefertoFSE" + estensione, FileMode.Create));
                        writer.Write(docRicevuta.Documento);
                        writer.Close();
                        // The FileReferto line is added only after the bytes are written and the
                        // writer closed, so its presence tells the reader the file is complete.
                        text = text + "FileReferto=" + GPathFile + "\\RefertoFSE" + estensione + "\r\n";
                    }
                    catch (IOException)
                    {
                    }

                    if (docRicevuta.ElencoCFAssistito != null)
                    {
                        // Null entries are skipped but the index still advances, so section
                        // numbers can have gaps: entries [a, null, b] produce ElencoCFAssistito0
                        // and ElencoCFAssistito2.
                        for (int i = 0; i < docRicevuta.ElencoCFAssistito.GetLength(0); i++)
                            if (docRicevuta.ElencoCFAssistito[i] != null)
                            {
                                text = text + "[ElencoCFAssistito" + i.ToString() + "]" + "\r\n";
                                text = text + "CF=" + docRicevuta.ElencoCFAssistito[i].cf + "\r\n";
                                text = text + "Attivo=" + docRicevuta.ElencoCFAssistito[i].attivo + "\r\n";
                            }
                    }
                }
                // The error list is written whatever the Esito, so a reply that is not "0000"
                // shows its details here, and a "0000" reply may carry error sections too.
                if (docRicevuta.ElencoErrori != null)
                {
                    for (int i = 0; i < docRicevuta.ElencoErrori.GetLength(0); i++)
                        if (docRicevuta.ElencoErrori[i] != null)
                        {
                            // Headers are numbered from 0 by array position, and each error
                            // section repeats the Esito key with the per-error value, which
                            // differs from the top-level Esito line.
                            text = text + "[ELENCOERRORI" + i.ToString() + "]" + "\r\n";
                            text = text + "CodiceEsito=" + docRicevuta.ElencoErrori[i].codEsito + "\r\n";
                            text = text + "Esito=" + docRicevuta.ElencoErrori[i].esito + "\r\n";
                            text = text + "TipoErrore=" + docRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
                            text = text + "Fonte=" + docRicevuta.ElencoErrori[i].fonte + "\r\n";
                        }
                }
                // Every path that writes output, success or failure, passes its text through
                // InfoAutore just before writing.
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // WriteLine adds a line terminator after text that already ends in "\r\n", so the
                // file ends with an empty line.
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.TimeoutException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.ServiceModel.FaultException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                // Only this branch appends the stack trace to Messaggio. It follows the message
                // with no separator, and a multi-line trace spans several lines of the output
                // file.
                text = text + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
        }

        private static void FSERicercaDocumenti()
        {
            // These are the same process-wide TLS and certificate settings as in
            // FSERecuperoDocumento.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback((a, b, c, d) => { return d == System.Net.Security.SslPolicyErrors.None; });
 
            System.Collections.ArrayList wsRequest = new System.Collections.ArrayList();

            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                System.IO.StreamReader reader;
                reader = new System.IO.StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string t = "";
                while (t != null)
                {
                    t = reader.ReadLine();
                    if (t != null)
                        wsRequest.Add(t);
                }
                reader.Close();
            }


            WsLib.wsFSERicercaDocumenti.RicercaDocumentiRichiesta docRichiesta = new WsLib.wsFSERicercaDocumenti.RicercaDocumentiRichiesta();

            // The first two lines have the same layout as in FSERecuperoDocumento, so one input
            // file prefix serves both services.
            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", wsRequest[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", wsRequest[1] as string);

            docRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", wsRequest[2] as string);
            docRichiesta.pinCode = ReplaceString("PinCode=", wsRequest[3] as string);
            docRichiesta.pinCode = docRichiesta.pinCode.Trim();
            // As in the retrieval, a trimmed 10-character PIN is encrypted, and an empty result
            // stops the method with no output written.
            if (docRichiesta.pinCode.Length == 10)
            {
                docRichiesta.pinCode = CriptaOpenSSL(docRichiesta.pinCode);
                if (docRichiesta.pinCode == "")
                {
                    return;
                }
            }

            // Unlike the retrieval request, every field from here on is optional: a blank line
            // leaves the property at its default instead of sending an empty string.
            if (ReplaceString("IdentificativoOrganizzazione=", wsRequest[4] as string) != "")
                docRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", wsRequest[4] as string);

            if (ReplaceString("DescrizioneOrganizzazione=", wsRequest[5] as string) != "")
                docRichiesta.DescrizioneOrganizzazione = ReplaceString("DescrizioneOrganizzazione=", wsRequest[5] as string);

            if (ReplaceString("StrutturaUtente=", wsRequest[6] as string) != "")
                docRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", wsRequest[6] as string);

            if (ReplaceString("RuoloUtente=", wsRequest[7] as string) != "")
                docRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", wsRequest[7] as string);

            if (ReplaceString("ContestoOperativo=", wsRequest[8] as string) != "")
                docRichiesta.ContestoOperativo = ReplaceString("ContestoOperativo=", wsRequest[8] as string);

            if (ReplaceString("TipoDocumento=", wsRequest[9] as string) != "")
                docRichiesta.TipoDocumento = ReplaceString("TipoDocumento=", wsRequest[9] as string);

            if (ReplaceString("IdentificativoAssistito=", wsRequest[10] as string) != "")
                docRichiesta.IdentificativoAssistito = ReplaceString("IdentificativoAssistito=", wsRequest[10] as string);

            if (ReplaceString("PresaInCarico=", wsRequest[11] as string) != "")
                docRichiesta.PresaInCarico = ReplaceString("PresaInCarico=", wsRequest[11] as string);

            if (ReplaceString("TipoAttivita=", wsRequest[12] as string) != "")
                docRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", wsRequest[12] as string);

            if (ReplaceString("IdentificativoAssistitoDoc=", wsRequest[13] as string) != "")
                docRichiesta.IdentificativoAssistitoDoc = ReplaceString("IdentificativoAssistitoDoc=", wsRequest[13] as string);

            if (ReplaceString("StatoDocumento=", wsRequest[14] as string) != "")
                docRichiesta.StatoDocumento = ReplaceString("StatoDocumento=", wsRequest[14] as string);

            if (ReplaceString("TipologiaDocumento=", wsRequest[15] as string) != "")
            {
                // The service field is an array, but only one type can be given per request. A
                // non-empty line becomes a one-element array, and a blank line leaves the array
                // unset.
                docRichiesta.TipologiaDocumento = new string[1];
                docRichiesta.TipologiaDocumento[0] = ReplaceString("TipologiaDocumento=", wsRequest[15] as string);
            }

            // The date range is all or nothing. Both lines must be non-empty, so giving only
            // DataRicercaDA sends neither bound.
            if (ReplaceString("DataRicercaDA=", wsRequest[16] as string) != "" && ReplaceString("DataRicercaA=", wsRequest[17] as string) != "")
            {
                docRichiesta.DataRicercaDA = ReplaceString("DataRicercaDA=", wsRequest[16] as string);
                docRichiesta.DataRicercaA = ReplaceString("DataRicercaA=", wsRequest[17] as string);
            }

            if (ReplaceString("IdentificativoDocumento=", wsRequest[18] as string) != "")
            {
                // As with TipologiaDocumento, a single identifier is wrapped in a one-element
                // array.
                docRichiesta.IdentificativoDocumento = new string[1];
                docRichiesta.IdentificativoDocumento[0] = ReplaceString("IdentificativoDocumento=", wsRequest[18] as string);
            }

            if (ReplaceString("FornitoreApplicativoRichiedente=", wsRequest[19] as string) != "")
                docRichiesta.FornitoreApplicativoRichiedente = ReplaceString("FornitoreApplicativoRichiedente=", wsRequest[19] as string);

            if (ReplaceString("IdentificativoApplicativoRichiedente=", wsRequest[20] as string) != "")
                docRichiesta.IdentificativoApplicativoRichiedente = ReplaceString("IdentificativoApplicativoRichiedente=", wsRequest[20] as string);

            if (ReplaceString("VersioneApplicativoRichiedente=", wsRequest[21] as string) != "")
                docRichiesta.VersioneApplicativoRichiedente = ReplaceString("VersioneApplicativoRichiedente=", wsRequest[21] as string);

            if (ReplaceString("CodiceFiscaleAutore=", wsRequest[22] as string) != "")
                docRichiesta.CodiceFiscaleAutore = ReplaceString("CodiceFiscaleAutore=", wsRequest[22] as string);

            if (ReplaceString("TipologiaDocumentoAlto=", wsRequest[23] as string) != "")
                docRichiesta.TipologiaDocumentoAlto = ReplaceString("TipologiaDocumentoAlto=", wsRequest[23] as string);

            WsLib.WsClientFactory factory = new WsLib.WsClientFactory(GWSTipoChiamata);

            WsLib.wsFSERicercaDocumenti.ricercaDocumentiPTClient proxy;

            proxy = factory.wsFSERicercaDocumentiClient(GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
            // A missing proxy is handled as in the retrieval: a fixed certificate message, and no
            // service call.
            if (proxy == null)
            {
                string text;

                text = "[BLOCCO]" + "\r\n";
                text += "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente" + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();
                return;
            }
            try
            {
                WsLib.wsFSERicercaDocumenti.RicercaDocumentiRicevuta docRicevuta = proxy.ricercaDocumenti(docRichiesta);

                string text;
                // The header and Esito lines are written for every reply, before the success test.
                text = "[" + GTipoWS.ToString() + "]" + "\r\n";
                text = text + "Esito=" + docRicevuta.Esito + "\r\n";
                if (docRicevuta.Esito == "0000")
                {
                    // Metadata records are written in array order. A null record is skipped but
                    // still uses up its index.
                    if (docRicevuta.Metadato != null)
                    {
                        for (int i = 0; i < docRicevuta.Metadato.GetLength(0); i++)
                            if (docRicevuta.Metadato[i] != null)
                            {
                                // Each record's fields follow its header as key=value lines. A
                                // null property concatenates as an empty value, so the key still
                                // appears.
                                text = text + "[METADATO" + i.ToString() + "]" + "\r\n";
                                text = text + "TipologiaStrutturaProdDoc=" + docRicevuta.Metadato[i].TipologiaStrutturaProdDoc + "\r\n";
                                text = text + "IdentificativoAssistito=" + docRicevuta.Metadato[i].IdentificativoAssistito + "\r\n";
                                text = text + "TipoMime=" + docRicevuta.Metadato[i].TipoMime + "\r\n";
                                text = text + "IdentificativoOrgDoc=" + docRicevuta.Metadato[i].IdentificativoOrgDoc + "\r\n";
                                text = text + "IdentificativoRepository=" + docRicevuta.Metadato[i].IdentificativoRepository + "\r\n";
                                text = text + "IdentificativoDocumento=" + docRicevuta.Metadato[i].IdentificativoDocumento + "\r\n";
                                text = text + "VersioneOggettoDocumento=" + docRicevuta.Metadato[i].VersioneOggettoDocumento + "\r\n";
                                text = text + "TipologiaDocumentoAlto=" + docRicevuta.Metadato[i].TipologiaDocumentoAlto + "\r\n";
                                text = text + "TipologiaDocumentoMedio=" + docRicevuta.Metadato[i].TipologiaDocumentoMedio + "\r\n";
                                text = text + "TipologiaDocumentoBasso=" + docRicevuta.Metadato[i].TipologiaDocumentoBasso + "\r\n";
                                text = text + "IdentificativoUnivocoDocumento=" + docRicevuta.Metadato[i].IdentificativoUnivocoDocumento + "\r\n";
                                text = text + "DataValidazioneDocumento=" + docRicevuta.Metadato[i].DataValidazioneDocumento + "\r\n";
                                text = text + "RuoloAutore=" + docRicevuta.Metadato[i].RuoloAutore + "\r\n";
                                text = text + "IstituzioneAutore=" + docRicevuta.Metadato[i].IstituzioneAutore + "\r\n";
                                text = text + "CodiceFiscaleAutore=" + docRicevuta.Metadato[i].CodiceFiscaleAutore + "\r\n";
                                text = text + "SizeDoc=" + docRicevuta.Metadato[i].SizeDoc + "\r\n";
                                text = text + "AssettoOrganizzativo=" + docRicevuta.Metadato[i].AssettoOrganizzativo + "\r\n";
                                text = text + "IdentificativoPaziente=" + docRicevuta.Metadato[i].IdentificativoPaziente + "\r\n";
                                text = text + "LinguaDocumento=" + docRicevuta.Metadato[i].LinguaDocumento + "\r\n";
                                text = text + "DataInizioPrestazione=" + docRicevuta.Metadato[i].DataInizioPrestazione + "\r\n";
                                text = text + "DataFinePrestazione=" + docRicevuta.Metadato[i].DataFinePrestazione + "\r\n";
                                text = text + "LivelloConfidenzialita=" + docRicevuta.Metadato[i].LivelloConfidenzialita + "\r\n";
                                text = text + "ConservazioneSost=" + docRicevuta.Metadato[i].ConservazioneSost + "\r\n";
                                text = text + "Descrizione=" + docRicevuta.Metadato[i].Descrizione + "\r\n";
                                text = text + "DocumentoFirmato=" + docRicevuta.Metadato[i].DocumentoFirmato + "\r\n";
                                text = text + "HashDoc=" + docRicevuta.Metadato[i].HashDoc + "\r\n";
                                text = text + "LID=" + docRicevuta.Metadato[i].LID + "\r\n";
                                text = text + "RegimeDocumento=" + docRicevuta.Metadato[i].RegimeDocumento + "\r\n";
                                text = text + "RiferimentoDocPrescr=" + docRicevuta.Metadato[i].RiferimentoDocPrescr + "\r\n";
                                text = text + "SpecialitaAutore=" + docRicevuta.Metadato[i].SpecialitaAutore + "\r\n";
                                text = text + "TelecAutore=" + docRicevuta.Metadato[i].TelecAutore + "\r\n";
                                text = text + "VersioneOggettoDocumento=" + docRicevuta.Metadato[i].VersioneOggettoDocumento + "\r\n";
                                // j restarts at 0 for each record, so ELENCOOPZIONIMETADATI0 can
                                // appear once per METADATO section and belongs to the METADATO
                                // section above it.
                                if (docRicevuta.Metadato[i].elencoOpzioniMetadati != null)
                                {
                                    for (int j = 0; j < docRicevuta.Metadato[i].elencoOpzioniMetadati.GetLength(0); j++)
                                        if (docRicevuta.Metadato[i].elencoOpzioniMetadati[j] != null)
                                        {
                                            text = text + "[ELENCOOPZIONIMETADATI" + j.ToString() + "]" + "\r\n";
                                            text = text + "Chiave=" + docRicevuta.Metadato[i].elencoOpzioniMetadati[j].chiave + "\r\n";
                                            text = text + "Tipo=" + docRicevuta.Metadato[i].elencoOpzioniMetadati[j].tipo + "\r\n";
                                            text = text + "Valore=" + docRicevuta.Metadato[i].elencoOpzioniMetadati[j].valore + "\r\n";
                                        }
                                }
                            }
                    }
                    // The list of patient codes follows all metadata sections and, like them, is
                    // written only on success.
                    if (docRicevuta.ElencoCFAssistito != null)
                    {
                        for (int i = 0; i < docRicevuta.ElencoCFAssistito.GetLength(0); i++)
                            if (docRicevuta.ElencoCFAssistito[i] != null)
                            {
                                text = text + "[ElencoCFAssistito" + i.ToString() + "]" + "\r\n";
                                text = text + "CF=" + docRicevuta.ElencoCFAssistito[i].cf + "\r\n";
                                text = text + "Attivo=" + docRicevuta.ElencoCFAssistito[i].attivo + "\r\n";
                            }
                    }
                }
                // As in the retrieval, errors are listed for any Esito, after the success-only
                // sections.
                if (docRicevuta.ElencoErrori != null)
                {
                    for (int i = 0; i < docRicevuta.ElencoErrori.GetLength(0); i++)
                        if (docRicevuta.ElencoErrori[i] != null)
                        {
                            text = text + "[ELENCOERRORI" + i.ToString() + "]" + "\r\n";
                            text = text + "CodiceEsito=" + docRicevuta.ElencoErrori[i].codEsito + "\r\n";
                            text = text + "Esito=" + docRicevuta.ElencoErrori[i].esito + "\r\n";
                            text = text + "TipoErrore=" + docRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
                            text = text + "Fonte=" + docRicevuta.ElencoErrori[i].fonte + "\r\n";
                        }
                }
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.TimeoutException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.ServiceModel.FaultException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
        }

        private static void VisualizzazionePianoTerapeuticoAifa()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback((a, b, c, d) => { return d == System.Net.Security.SslPolicyErrors.None; });

            System.Collections.ArrayList wsRequest = new System.Collections.ArrayList();

            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                System.IO.StreamReader reader;
                reader = new System.IO.StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string t = "";
                while (t != null)
                {
                    t = reader.ReadLine();
                    if (t != null)
                        wsRequest.Add(t);
                }
                reader.Close();
            }

            WsLib.wsVisualizzazionePianoTerapeuticoAifa.VisualizzazionePianoTerapeuticoAifaRichiesta docRichiesta = new WsLib.wsVisualizzazionePianoTerapeuticoAifa.VisualizzazionePianoTerapeuticoAifaRichiesta();

            // Here the PIN is the first line, so this input file does not share the FSE layout.
            docRichiesta.pinCode = ReplaceString("PinCode=", wsRequest[0] as string);
            docRichiesta.pinCode = docRichiesta.pinCode.Trim();
            if (docRichiesta.pinCode.Length == 10)
            {
                docRichiesta.pinCode = CriptaOpenSSL(docRichiesta.pinCode);
                if (docRichiesta.pinCode == "")
                {
                    return;
                }
            }

            docRichiesta.cfMedico = ReplaceString("CfMedico=", wsRequest[1] as string);
            docRichiesta.codRegione = ReplaceString("CodRegione=", wsRequest[2] as string);
            docRichiesta.codASLAo = ReplaceString("CodASLAo=", wsRequest[3] as string);
            docRichiesta.codStruttura = ReplaceString("CodStruttura=", wsRequest[4] as string);
            docRichiesta.codSpecializzazione = ReplaceString("CodSpecializzazione=", wsRequest[5] as string);
            docRichiesta.numProtocollo = ReplaceString("NumProtocollo=", wsRequest[6] as string);
            docRichiesta.cfAssistito = ReplaceString("CfAssistito=", wsRequest[7] as string);
            // The patient code is trimmed and encrypted only when exactly 16 characters remain. An
            // empty CriptaOpenSSL result ends the method before any call, with no output written.
            docRichiesta.cfAssistito = docRichiesta.cfAssistito.Trim();
            if (docRichiesta.cfAssistito.Length == 16)
            {
                docRichiesta.cfAssistito = CriptaOpenSSL(docRichiesta.cfAssistito);
                if (docRichiesta.cfAssistito == "")
                {
                    return;
                }
            }

            WsLib.wsVisualizzazionePianoTerapeuticoAifa.opzioniType Opzioni = new WsLib.wsVisualizzazionePianoTerapeuticoAifa.opzioniType();

            Opzioni.chiave = ReplaceString("Chiave=", wsRequest[8] as string);
            Opzioni.tipo = ReplaceString("Tipo=", wsRequest[9] as string);
            Opzioni.valore = ReplaceString("Valore=", wsRequest[10] as string);

            docRichiesta.OpzioniRequest = new WsLib.wsVisualizzazionePianoTerapeuticoAifa.opzioniType[1];
            docRichiesta.OpzioniRequest[0] = Opzioni;

            WsLib.WsClientFactory factory = new WsLib.WsClientFactory(GWSTipoChiamata);

            WsLib.wsVisualizzazionePianoTerapeuticoAifa.visualizzazionePianoTerapeuticoAifaPTClient proxy;

            // This factory method takes only the user name, password and session id.
            proxy = factory.wsVisualizzazionePianoTerapeuticoAifaClient(GUserName, GPassword, GSessionId);
            try
            {
                WsLib.wsVisualizzazionePianoTerapeuticoAifa.VisualizzazionePianoTerapeuticoAifaRicevuta docRicevuta = proxy.visualizzazionePianoTerapeuticoAifa(docRichiesta);

                string text;
                text = "[" + GTipoWS.ToString() + "]" + "\r\n";
                // Protocol, timestamp and codEsito are written for every reply, before the success
                // test.
                text = text + "ProtocolloTransazione=" + docRicevuta.protocolloTransazione + "\r\n";
                text = text + "Timestamp=" + docRicevuta.timestamp + "\r\n";
                text = text + "CodEsito=" + docRicevuta.codEsito + "\r\n";
                if (docRicevuta.codEsito == "0000")
                {
                    // A FileDocumento.zip that cannot be written (still open) leaves its line out.
                    try
                    {
                        // FileMode.Create truncates an existing file, so each successful call
                        // replaces the previous FileDocumento.zip.
                        BinaryWriter writer = new BinaryWriter(File.Open(GPathFile + "\\FileDocumento.zip", FileMode.Create));
                        writer.Write(docRicevuta.documento);
                        writer.Close();
                        text = text + "FileDocumentoZip=" + GPathFile + "\\FileDocumento.zip" + "\r\n";
                    }
                    catch (IOException)
                    {
                    }
                }
                // Error sections here use the ERRORI header and have no Fonte line, unlike the FSE
                // error lists. They are written for any codEsito.
                if (docRicevuta.elencoErrori != null)
                {
                    for (int i = 0; i < docRicevuta.elencoErrori.GetLength(0); i++)
                        if (docRicevuta.elencoErrori[i] != null)
                        {
                            text = text + "[ERRORI" + i.ToString() + "]" + "\r\n";
                            text = text + "CodEsito=" + docRicevuta.elencoErrori[i].codEsito + "\r\n";
                            text = text + "Esito=" + docRicevuta.elencoErrori[i].esito + "\r\n";
                            text = text + "TipoErrore=" + docRicevuta.elencoErrori[i].tipoErrore + "\r\n";
                        }
                }
                // Communication sections follow the errors and are numbered from 0, with gaps
                // where entries are null.
                if (docRicevuta.elencoComunicazioni != null)
                {
                    for (int i = 0; i < docRicevuta.elencoComunicazioni.GetLength(0); i++)
                        if (docRicevuta.elencoComunicazioni[i] != null)
                        {
                            text = text + "[COMUNICAZIONI" + i.ToString() + "]" + "\r\n";
                            text = text + "Codice=" + docRicevuta.elencoComunicazioni[i].codice + "\r\n";
                            text = text + "Messaggio=" + docRicevuta.elencoComunicazioni[i].messaggio + "\r\n";
                        }
                }
                // The success text gets the same InfoAutore step as the failure branches below.
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.TimeoutException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.ServiceModel.FaultException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                text = text + "Messaggio=" + e.Message + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string text;
                text = "[BLOCCO]" + "\r\n";
                // As in the FSE methods, only a CommunicationException adds its stack trace,
                // directly after the message.
                text = text + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                text = InfoAutore(text);

                StreamWriter wsResult;
                wsResult = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                wsResult.WriteLine(text);
                wsResult.Close();

                factory.Dispose();
                return;
            }
        }
    }
}
