/*
 * Builds and sends five requests to web services generated in WsLib: annulment, transmission and
 * protocol-list requests for AIFA treatment plans, and a password change and an expired-password
 * change. Each method follows the same steps. It reads the input file at
 * GPathFile\GFileNameWSInput into a list of lines and maps lines into the request by fixed
 * position. Where it applies, it encrypts a 10-character PIN or a 16-character patient code
 * through CriptaOpenSSL. It then calls the service through a WsClientFactory client built from
 * GUserName, GPassword and GSessionId. The reply, or a [BLOCCO] block for a timeout, fault or
 * communication error, goes through InfoAutore and is written over GPathFile\GFileNameWSOutput.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using WsLib;

namespace ConsoleApplication1
{
    internal partial class Program
    {
        private static void AnnullamentoPianoTerapeuticoAifa()
        {
            // Sets the process-wide protocol choice to TLS 1.1 or 1.2; ServicePointManager is
            // static, so the setting also reaches any connection the process opens afterwards.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when the policy check reports
            // SslPolicyErrors.None; a name mismatch, chain error or missing certificate makes the
            // connection fail.
            ServicePointManager.ServerCertificateValidationCallback =
                (a, b, c, d) => d == SslPolicyErrors.None;

            // Holds the input file's lines in reading order; request fields are picked out by
            // index below, so line order in the file is the contract between this method and
            // whoever writes the file.
            var arrReq = new ArrayList();

            // When the input file is absent the list stays empty, and arrReq[0] below throws
            // ArgumentOutOfRangeException before any output is written; this call needs at least
            // 11 lines (indexes 0 to 10).
            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                var sr = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                var linea = "";
                // Reading stops at the first null from ReadLine, which marks end of file; empty
                // lines are kept as empty strings, so they still occupy their index.
                while (linea != null)
                {
                    linea = sr.ReadLine();
                    if (linea != null)
                        arrReq.Add(linea);
                }
                sr.Close();
            }
            var annullamento_pianoTerapeutico_AIFA_request =
                new WsLib.wsAnnullamentoPianoTerapeuticoAifa.AnnullamentoPianoTerapeuticoAifaRichiesta();

            // Each field is taken by its line position; the label passed to ReplaceString does not
            // choose the line, so a line moved in the input file fills the wrong field.
            annullamento_pianoTerapeutico_AIFA_request.pinCode = ReplaceString("PinCode=", arrReq[0] as string);
            annullamento_pianoTerapeutico_AIFA_request.pinCode = annullamento_pianoTerapeutico_AIFA_request.pinCode.Trim();
            var strPinCode = annullamento_pianoTerapeutico_AIFA_request.pinCode;
            // Only a PIN of exactly 10 characters after trimming is encrypted; any other length,
            // for example a 12-character value, is sent as the trimmed plain text.
            if (strPinCode.Length == 10)
            {
                //cripta la stringa
                strPinCode = CriptaOpenSSL(strPinCode);
                // An empty result from CriptaOpenSSL ends the method at once: no service call is
                // made and no output is written, so any earlier output file is left as it was.
                if (strPinCode == "")
                    return;
                annullamento_pianoTerapeutico_AIFA_request.pinCode = strPinCode;
            }
          
            annullamento_pianoTerapeutico_AIFA_request.cfMedico = ReplaceString("CfMedico=", arrReq[1] as string);
            annullamento_pianoTerapeutico_AIFA_request.codRegione = ReplaceString("CodRegione=", arrReq[2] as string);
            annullamento_pianoTerapeutico_AIFA_request.codASLAo = ReplaceString("CodASLAo=", arrReq[3] as string);
            annullamento_pianoTerapeutico_AIFA_request.codStruttura = ReplaceString("CodStruttura=", arrReq[4] as string);
            annullamento_pianoTerapeutico_AIFA_request.codSpecializzazione = ReplaceString("CodSpecializzazione=", arrReq[5] as string);
            annullamento_pianoTerapeutico_AIFA_request.numProtocollo = ReplaceString("NumProtocollo=", arrReq[6] as string);
            annullamento_pianoTerapeutico_AIFA_request.cfAssistito = ReplaceString("CfAssistito=", arrReq[7] as string);
            // Trimming comes before the length test, so a 16-character code surrounded by spaces
            // still qualifies for encryption.
            annullamento_pianoTerapeutico_AIFA_request.cfAssistito = annullamento_pianoTerapeutico_AIFA_request.cfAssistito.Trim();
            var strCf = annullamento_pianoTerapeutico_AIFA_request.cfAssistito;
            // Same rule as the PIN, but with 16 characters; shorter or longer values pass through
            // unencrypted.
            if (strCf.Length == 16)
            {
                //cripta la stringa
                strCf = CriptaOpenSSL(strCf);
                if (strCf == "")
                    return;
                annullamento_pianoTerapeutico_AIFA_request.cfAssistito = strCf;
            }
            // One option entry is built from indexes 8 to 10 and wrapped in a one-element array,
            // the only shape OpzioniRequest takes in this code.
            var opz = new WsLib.wsAnnullamentoPianoTerapeuticoAifa.opzioniType();
            opz.chiave = ReplaceString("Chiave=", arrReq[8] as string);
            opz.tipo = ReplaceString("Tipo=", arrReq[9] as string);
            opz.valore = ReplaceString("Valore=", arrReq[10] as string);
            annullamento_pianoTerapeutico_AIFA_request.OpzioniRequest =
                new WsLib.wsAnnullamentoPianoTerapeuticoAifa.opzioniType[1];
            annullamento_pianoTerapeutico_AIFA_request.OpzioniRequest[0] = opz;

            // The client is created outside the try block, so an exception while building it is
            // not turned into a [BLOCCO] reply by the handlers below.
            var WSClient = new WsClientFactory(GWSTipoChiamata);
            var wsAnnullamentoPianoTerapeuticoAifaClient = WSClient.wsAnnullamentoPianoTerapeuticoAifaClient(GUserName, GPassword,
                GSessionId);

            try
            {
                // The call is synchronous; the exceptions it raises are sorted by the three catch
                // clauses below.
                WsLib.wsAnnullamentoPianoTerapeuticoAifa.AnnullamentoPianoTerapeuticoAifaRicevuta annullamento_pianoTerapeutico_AIFA_response =
                wsAnnullamentoPianoTerapeuticoAifaClient.annullamentoPianoTerapeuticoAifa(annullamento_pianoTerapeutico_AIFA_request);

                // The reply is written as INI-style text: a section named by GTipoWS, followed by
                // key=value lines each ending in CRLF.
                var strOutput = "[" + GTipoWS + "]" + "\r\n";
                strOutput += "ProtocolloTransazione=" + annullamento_pianoTerapeutico_AIFA_response.protocolloTransazione + "\r\n";
                strOutput += "Timestamp=" + annullamento_pianoTerapeutico_AIFA_response.timestamp + "\r\n";
                strOutput += "CodEsito=" + annullamento_pianoTerapeutico_AIFA_response.codEsito + "\r\n";

                // Error sections are numbered by array position, not by a running count:
                // elencoErrori of [e0, null, e2] yields [ERRORI0] and [ERRORI2] with no [ERRORI1].
                // A null array adds no section.
                var i = 0;
                if (annullamento_pianoTerapeutico_AIFA_response.elencoErrori != null)
                    for (i = 0; i < annullamento_pianoTerapeutico_AIFA_response.elencoErrori.GetLength(0); i++)
                        if (annullamento_pianoTerapeutico_AIFA_response.elencoErrori[i] != null)
                        {
                            strOutput += "[ERRORI" + i + "]" + "\r\n";
                            strOutput += "CodEsito=" + annullamento_pianoTerapeutico_AIFA_response.elencoErrori[i].codEsito + "\r\n";
                            strOutput += "Esito=" + annullamento_pianoTerapeutico_AIFA_response.elencoErrori[i].esito + "\r\n";
                            strOutput += "TipoErrore=" + annullamento_pianoTerapeutico_AIFA_response.elencoErrori[i].tipoErrore + "\r\n";
                        }

                // The for loop resets i, so communication sections restart at 0 regardless of how
                // many error sections came before.
                if (annullamento_pianoTerapeutico_AIFA_response.elencoComunicazioni != null)
                    for (i = 0; i < annullamento_pianoTerapeutico_AIFA_response.elencoComunicazioni.GetLength(0); i++)
                        if (annullamento_pianoTerapeutico_AIFA_response.elencoComunicazioni[i] != null)
                        {
                            strOutput += "[COMUNICAZIONI" + i + "]" + "\r\n";
                            strOutput += "Codice=" + annullamento_pianoTerapeutico_AIFA_response.elencoComunicazioni[i].codice + "\r\n";
                            strOutput += "Messaggio=" + annullamento_pianoTerapeutico_AIFA_response.elencoComunicazioni[i].messaggio + "\r\n";
                        }

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                // A StreamWriter opened on a plain path replaces any existing output file;
                // WriteLine adds one more CRLF after text that already ends in CRLF.
                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();

                // The factory is disposed here and in each catch clause, so every handled outcome
                // releases the client once.
                WSClient.Dispose();
            }
            catch (TimeoutException exception)
            {
                // A timeout writes a [BLOCCO] section carrying only the exception message, in
                // place of the GTipoWS section.
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (FaultException exception)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // with the order reversed, the compiler rejects this clause as unreachable.
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (CommunicationException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                // For communication failures the stack trace follows the message with no
                // separator, so the Messaggio value can span several lines of the output.
                strOutput += "Messaggio=" + exception.Message + exception.StackTrace + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
        }

        private static void TrasmissionePianiTerapeuticiAifa()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback =
                (a, b, c, d) => d == SslPolicyErrors.None;

            // Local path of the document to attach, resolved below from the same input line as
            // nomeFileAllegato.
            string nomeFile;
            var arrReq = new ArrayList();

            // This call needs at least 16 lines: indexes 0 to 9 fill the request and 13 to 15 the
            // option, while lines at indexes 10 to 12 are read but never used here.
            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                var sr = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                var linea = "";
                while (linea != null)
                {
                    linea = sr.ReadLine();
                    if (linea != null)
                        arrReq.Add(linea);
                }
                sr.Close();
            }
            var trasmissione_pianiTerapeutici_AIFA_request =
                new WsLib.wsTrasmissionePianiTerapeuticiAifa.TrasmissionePianiTerapeuticiAifaRichiesta();

            trasmissione_pianiTerapeutici_AIFA_request.nomeFileAllegato = ReplaceString("NomeFileAllegato=", arrReq[0] as string);
            trasmissione_pianiTerapeutici_AIFA_request.argomento = ReplaceString("Argomento=", arrReq[1] as string);
            trasmissione_pianiTerapeutici_AIFA_request.pinCode = ReplaceString("PinCode=", arrReq[2] as string);
            trasmissione_pianiTerapeutici_AIFA_request.pinCode = trasmissione_pianiTerapeutici_AIFA_request.pinCode.Trim();
            var strPinCode = trasmissione_pianiTerapeutici_AIFA_request.pinCode;
            // Same 10-character encryption rule and early return on an empty result as in
            // AnnullamentoPianoTerapeuticoAifa.
            if (strPinCode.Length == 10)
            {
                //cripta la stringa
                strPinCode = CriptaOpenSSL(strPinCode);
                if (strPinCode == "")
                    return;
                trasmissione_pianiTerapeutici_AIFA_request.pinCode = strPinCode;
            }
          
            trasmissione_pianiTerapeutici_AIFA_request.cfMedico = ReplaceString("CfMedico=", arrReq[3] as string);
            trasmissione_pianiTerapeutici_AIFA_request.codRegione = ReplaceString("CodRegione=", arrReq[4] as string);
            trasmissione_pianiTerapeutici_AIFA_request.codASLAo = ReplaceString("CodASLAo=", arrReq[5] as string);
            trasmissione_pianiTerapeutici_AIFA_request.codStruttura = ReplaceString("CodStruttura=", arrReq[6] as string);
            trasmissione_pianiTerapeutici_AIFA_request.codSpecializzazione = ReplaceString("CodSpecializzazione=", arrReq[7] as string);
            trasmissione_pianiTerapeutici_AIFA_request.tipoOperazione = ReplaceString("TipoOperazione=", arrReq[8] as string);
            trasmissione_pianiTerapeutici_AIFA_request.numProtocollo = ReplaceString("NumProtocollo=", arrReq[9] as string);
            var opz = new WsLib.wsTrasmissionePianiTerapeuticiAifa.opzioniType();
            // Option values come from indexes 13 to 15, not from the lines right after the last
            // request field as in the other two plan requests.
            opz.chiave = ReplaceString("Chiave=", arrReq[13] as string);
            opz.tipo = ReplaceString("Tipo=", arrReq[14] as string);
            opz.valore = ReplaceString("Valore=", arrReq[15] as string);
            trasmissione_pianiTerapeutici_AIFA_request.OpzioniRequest =
                new WsLib.wsTrasmissionePianiTerapeuticiAifa.opzioniType[1];
            trasmissione_pianiTerapeutici_AIFA_request.OpzioniRequest[0] = opz;

            // A value with no backslash is taken as a file name inside GPathFile: "pt.xml" becomes
            // GPathFile\pt.xml, while "C:\dati\pt.xml" is used unchanged. The request's
            // nomeFileAllegato keeps the raw value in both cases.
            nomeFile = ReplaceString("NomeFileAllegato=", arrReq[0] as string);
            if (nomeFile.IndexOf(@"\") == -1)
                nomeFile = GPathFile + @"\" + ReplaceString("NomeFileAllegato=", arrReq[0] as string);

            // A missing document stops the run before any client is created and writes a [BLOCCO]
            // reply naming the resolved path.
            if (!File.Exists(nomeFile))
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=Il file contenete il Piano Terapeutico da inviare (" + nomeFile + ") è inesistente" +
                             "\r\n";

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                return;
            }
            // Any exception while reading the document, for example a file held open elsewhere,
            // becomes a [BLOCCO] reply and ends the method; the whole file is sent as one byte
            // array in documento.
            try
            {
                trasmissione_pianiTerapeutici_AIFA_request.documento = File.ReadAllBytes(nomeFile);
            }
            catch (Exception exec)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=Errore durantre la lettura del file da inviare: " + exec.Message + "\r\n";

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                return;
            }

            // The client is built only after the document has loaded, so the two early exits above
            // never create or dispose one.
            var WSClient = new WsClientFactory(GWSTipoChiamata);
            var wsTrasmissionePianiTerapeuticiAifaClient = WSClient.wsTrasmissionePianiTerapeuticiAifaClient(GUserName,
                GPassword, GSessionId);

            try
            {
                WsLib.wsTrasmissionePianiTerapeuticiAifa.TrasmissionePianiTerapeuticiAifaRicevuta trasmissione_pianiTerapeutici_AIFA_response
                    = wsTrasmissionePianiTerapeuticiAifaClient.trasmissionePianiTerapeuticiAifa(trasmissione_pianiTerapeutici_AIFA_request);

                // Besides the common fields, this reply adds NumProtocollo and DataInserimento
                // before CodEsito.
                var strOutput = "[" + GTipoWS + "]" + "\r\n";
                strOutput += "ProtocolloTransazione=" + trasmissione_pianiTerapeutici_AIFA_response.protocolloTransazione + "\r\n";
                strOutput += "Timestamp=" + trasmissione_pianiTerapeutici_AIFA_response.timestamp + "\r\n";
                strOutput += "NumProtocollo=" + trasmissione_pianiTerapeutici_AIFA_response.numProtocollo + "\r\n";
                strOutput += "DataInserimento=" + trasmissione_pianiTerapeutici_AIFA_response.dataInserimento + "\r\n";
                strOutput += "CodEsito=" + trasmissione_pianiTerapeutici_AIFA_response.codEsito + "\r\n";

                // Only codEsito "0000" saves the returned PDF. FileMode.Create overwrites a
                // FilePdf.pdf left by an earlier run, while other outcomes leave such a file
                // untouched. The FilePdf line is added only once the file is written: a PDF that
                // cannot be written (still open from an earlier run) leaves it out, and the
                // receipt of the accepted transmission is written all the same.
                if (trasmissione_pianiTerapeutici_AIFA_response.codEsito == "0000")
                {
                    try
                    {
                        // The BinaryWriter owns the FileStream from File.Open and closes it when
                        // the using block ends; writing a byte array emits the raw bytes with no
                        // length prefix.
                        using (var writer =
                            new BinaryWriter(File.Open(GPathFile + "\\" + "FilePdf.pdf", FileMode.Create)))
                        {
                            writer.Write(trasmissione_pianiTerapeutici_AIFA_response.pdf);
                            writer.Close();
                        }
                        strOutput += "FilePdf=" + GPathFile + "\\" + "FilePdf.pdf" + "\r\n";
                    }
                    catch (IOException)
                    {
                    }
                }

                var i = 0;
                // Same positional numbering as the other replies: null entries leave gaps in the
                // ERRORI indexes.
                if (trasmissione_pianiTerapeutici_AIFA_response.elencoErrori != null)
                    for (i = 0; i < trasmissione_pianiTerapeutici_AIFA_response.elencoErrori.GetLength(0); i++)
                        if (trasmissione_pianiTerapeutici_AIFA_response.elencoErrori[i] != null)
                        {
                            strOutput += "[ERRORI" + i + "]" + "\r\n";
                            strOutput += "CodEsito=" + trasmissione_pianiTerapeutici_AIFA_response.elencoErrori[i].codEsito + "\r\n";
                            strOutput += "Esito=" + trasmissione_pianiTerapeutici_AIFA_response.elencoErrori[i].esito + "\r\n";
                            strOutput += "TipoErrore=" + trasmissione_pianiTerapeutici_AIFA_response.elencoErrori[i].tipoErrore + "\r\n";
                        }

                if (trasmissione_pianiTerapeutici_AIFA_response.elencoComunicazioni != null)
                    for (i = 0; i < trasmissione_pianiTerapeutici_AIFA_response.elencoComunicazioni.GetLength(0); i++)
                        if (trasmissione_pianiTerapeutici_AIFA_response.elencoComunicazioni[i] != null)
                        {
                            strOutput += "[COMUNICAZIONI" + i + "]" + "\r\n";
                            strOutput += "Codice=" + trasmissione_pianiTerapeutici_AIFA_response.elencoComunicazioni[i].codice + "\r\n";
                            strOutput += "Messaggio=" + trasmissione_pianiTerapeutici_AIFA_response.elencoComunicazioni[i].messaggio + "\r\n";
                        }

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                // The reply file is replaced on every successful call, whether or not the PDF step
                // above added its line.
                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (TimeoutException exception)
            {
                // Timeouts and faults report only the message; the document was already read, so
                // rerunning sends it again.
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (FaultException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (CommunicationException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                // Like the other methods, the stack trace is appended to Messaggio for
                // communication failures only.
                strOutput += "Messaggio=" + exception.Message + exception.StackTrace + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
        }

        private static void ElencoProtocolliPianiTerapeutici()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback =
                (a, b, c, d) => d == SslPolicyErrors.None;

            // This call needs at least 14 lines (indexes 0 to 13); fewer lines make the indexing
            // below throw before any output exists.
            var arrReq = new ArrayList();

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                var sr = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                var linea = "";
                while (linea != null)
                {
                    linea = sr.ReadLine();
                    if (linea != null)
                        arrReq.Add(linea);
                }
                sr.Close();
            }
            var elenco_protocolli_AIFA_request =
                new WsLib.wsElencoProtocolliPianiTerapeutici.ElencoProtocolliPianiTerapeuticiRichiesta();

            elenco_protocolli_AIFA_request.pinCode = ReplaceString("PinCode=", arrReq[0] as string);
            elenco_protocolli_AIFA_request.pinCode = elenco_protocolli_AIFA_request.pinCode.Trim();
            var strPinCode = elenco_protocolli_AIFA_request.pinCode;
            // PIN encryption follows the same length rule as the cancel call.
            if (strPinCode.Length == 10)
            {
                //cripta la stringa
                strPinCode = CriptaOpenSSL(strPinCode);
                if (strPinCode == "")
                    return;
                elenco_protocolli_AIFA_request.pinCode = strPinCode;
            }
   
            elenco_protocolli_AIFA_request.cfMedico = ReplaceString("CfMedico=", arrReq[1] as string);
            elenco_protocolli_AIFA_request.codRegione = ReplaceString("CodRegione=", arrReq[2] as string);
            elenco_protocolli_AIFA_request.codASLAo = ReplaceString("CodASLAo=", arrReq[3] as string);
            elenco_protocolli_AIFA_request.codStruttura = ReplaceString("CodStruttura=", arrReq[4] as string);
            elenco_protocolli_AIFA_request.codSpecializzazione = ReplaceString("CodSpecializzazione=", arrReq[5] as string);
            elenco_protocolli_AIFA_request.cfAssistito = ReplaceString("CfAssistito=", arrReq[6] as string);
            elenco_protocolli_AIFA_request.cfAssistito = elenco_protocolli_AIFA_request.cfAssistito.Trim();
            var strCf = elenco_protocolli_AIFA_request.cfAssistito;
            // The 16-character patient code is encrypted as in the cancel call; other lengths go
            // out trimmed but plain.
            if (strCf.Length == 16)
            {
                //cripta la stringa
                strCf = CriptaOpenSSL(strCf);
                if (strCf == "")
                    return;
                elenco_protocolli_AIFA_request.cfAssistito = strCf;
            }
            // Subject, plan list and period dates are passed as ReplaceString returns them, with
            // no further check in this method.
            elenco_protocolli_AIFA_request.argomento = ReplaceString("Argomento=", arrReq[7] as string);
            elenco_protocolli_AIFA_request.listaPiani = ReplaceString("ListaPiani=", arrReq[8] as string);
            elenco_protocolli_AIFA_request.dataInizioPeriodo = ReplaceString("DataInizioPeriodo=", arrReq[9] as string);
            elenco_protocolli_AIFA_request.dataFinePeriodo = ReplaceString("DataFinePeriodo=", arrReq[10] as string);
            var opz = new WsLib.wsElencoProtocolliPianiTerapeutici.opzioniType();
            opz.chiave = ReplaceString("Chiave=", arrReq[11] as string);
            opz.tipo = ReplaceString("Tipo=", arrReq[12] as string);
            opz.valore = ReplaceString("Valore=", arrReq[13] as string);
            elenco_protocolli_AIFA_request.OpzioniRequest =
                new WsLib.wsElencoProtocolliPianiTerapeutici.opzioniType[1];
            elenco_protocolli_AIFA_request.OpzioniRequest[0] = opz;

            var WSClient = new WsClientFactory(GWSTipoChiamata);
            var wsElencoProtocolliPianiTerapeuticiClient = WSClient.wsElencoProtocolliPianiTerapeuticiClient(GUserName, GPassword,
                GSessionId);

            try
            {
                WsLib.wsElencoProtocolliPianiTerapeutici.ElencoProtocolliPianiTerapeuticiRicevuta elenco_protocolli_AIFA_response =
                wsElencoProtocolliPianiTerapeuticiClient.elencoProtocolliPianiTerapeutici(elenco_protocolli_AIFA_request);

                var strOutput = "[" + GTipoWS + "]" + "\r\n";
                strOutput += "ProtocolloTransazione=" + elenco_protocolli_AIFA_response.protocolloTransazione + "\r\n";
                strOutput += "Timestamp=" + elenco_protocolli_AIFA_response.timestamp + "\r\n";
                strOutput += "CodEsito=" + elenco_protocolli_AIFA_response.codEsito + "\r\n";

                var i = 0;
                // Each non-null protocol entry becomes an [ElencoProtocolliPTn] section with five
                // fields; n is the array index, so null entries leave gaps.
                if (elenco_protocolli_AIFA_response.listaProtocolliPT != null)
                    for (i = 0; i < elenco_protocolli_AIFA_response.listaProtocolliPT.GetLength(0); i++)
                        if (elenco_protocolli_AIFA_response.listaProtocolliPT[i] != null)
                        {
                            strOutput += "[ElencoProtocolliPT" + i + "]" + "\r\n";
                            strOutput += "NumProtocollo=" + elenco_protocolli_AIFA_response.listaProtocolliPT[i].numProtocollo + "\r\n";
                            strOutput += "DataInizioValidita=" + elenco_protocolli_AIFA_response.listaProtocolliPT[i].dataInizioValidita + "\r\n";
                            strOutput += "DataFineValidita=" + elenco_protocolli_AIFA_response.listaProtocolliPT[i].dataFineValidita + "\r\n";
                            strOutput += "Argomento=" + elenco_protocolli_AIFA_response.listaProtocolliPT[i].argomento + "\r\n";
                            strOutput += "Stato=" + elenco_protocolli_AIFA_response.listaProtocolliPT[i].stato + "\r\n";
                        }

                // Protocol sections come first, then errors, then communications, and each group
                // restarts its numbering at 0.
                if (elenco_protocolli_AIFA_response.elencoErrori != null)
                    for (i = 0; i < elenco_protocolli_AIFA_response.elencoErrori.GetLength(0); i++)
                        if (elenco_protocolli_AIFA_response.elencoErrori[i] != null)
                        {
                            strOutput += "[ERRORI" + i + "]" + "\r\n";
                            strOutput += "CodEsito=" + elenco_protocolli_AIFA_response.elencoErrori[i].codEsito + "\r\n";
                            strOutput += "Esito=" + elenco_protocolli_AIFA_response.elencoErrori[i].esito + "\r\n";
                            strOutput += "TipoErrore=" + elenco_protocolli_AIFA_response.elencoErrori[i].tipoErrore + "\r\n";
                        }

                if (elenco_protocolli_AIFA_response.elencoComunicazioni != null)
                    for (i = 0; i < elenco_protocolli_AIFA_response.elencoComunicazioni.GetLength(0); i++)
                        if (elenco_protocolli_AIFA_response.elencoComunicazioni[i] != null)
                        {
                            strOutput += "[COMUNICAZIONI" + i + "]" + "\r\n";
                            strOutput += "Codice=" + elenco_protocolli_AIFA_response.elencoComunicazioni[i].codice + "\r\n";
                            strOutput += "Messaggio=" + elenco_protocolli_AIFA_response.elencoComunicazioni[i].messaggio + "\r\n";
                        }

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                // The output replaces any previous reply, so a list result overwrites the output
                // of whatever call ran before.
                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();

                WSClient.Dispose();
            }
            catch (TimeoutException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (FaultException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (CommunicationException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                // Message and stack trace are concatenated as in the other methods' communication
                // handlers.
                strOutput += "Messaggio=" + exception.Message + exception.StackTrace + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
        }

        private static void CambiaPassword()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback =
                (a, b, c, d) => d == SslPolicyErrors.None;

            // This call needs at least 3 lines: PIN, old password and new password, in that order.
            var arrReq = new ArrayList();

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                var sr = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                var linea = "";
                while (linea != null)
                {
                    linea = sr.ReadLine();
                    if (linea != null)
                        arrReq.Add(linea);
                }
                sr.Close();
            }
            var cambiaPasswordRequest = new WsLib.wsGestorePassword.cambiaPasswordRequest();

            // Unlike the plan requests, this PIN is only trimmed and never passed through
            // CriptaOpenSSL, whatever its length.
            cambiaPasswordRequest.pin = ReplaceString("PinCode=", arrReq[0] as string);
            cambiaPasswordRequest.pin = cambiaPasswordRequest.pin.Trim();
            // Both passwords are trimmed, so leading or trailing spaces in the file never reach
            // the service.
            cambiaPasswordRequest.vecchiaPassword = ReplaceString("VecchiaPassword=", arrReq[1] as string);
            cambiaPasswordRequest.vecchiaPassword = cambiaPasswordRequest.vecchiaPassword.Trim();
            cambiaPasswordRequest.nuovaPassword = ReplaceString("NuovaPassword=", arrReq[2] as string);
            cambiaPasswordRequest.nuovaPassword = cambiaPasswordRequest.nuovaPassword.Trim();

            var WSClient = new WsClientFactory(GWSTipoChiamata);
            // The client uses the same GUserName, GPassword and GSessionId as the plan calls; this
            // method does not update GPassword with the new value.
            var wsCambiaPasswordClient = WSClient.wsCambiaPasswordClient(GUserName, GPassword, GSessionId);

            try
            {
                // The request object only collects the three trimmed values; the service method
                // takes them as separate arguments.
                WsLib.wsGestorePassword.esitoOperazione cambiaPasswordResponse = wsCambiaPasswordClient.cambiaPassword(cambiaPasswordRequest.pin, cambiaPasswordRequest.vecchiaPassword, cambiaPasswordRequest.nuovaPassword);

                // codiceEsito is written under the key CodEsito, the same key the plan replies
                // use, followed by DescrizioneEsito.
                var strOutput = "[" + GTipoWS + "]" + "\r\n";
                strOutput += "CodEsito=" + cambiaPasswordResponse.codiceEsito + "\r\n";
                strOutput += "DescrizioneEsito=" + cambiaPasswordResponse.descrizioneEsito + "\r\n";

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();

                WSClient.Dispose();
            }
            catch (TimeoutException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (FaultException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (CommunicationException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                // Communication failures add the stack trace to Messaggio here as well.
                strOutput += "Messaggio=" + exception.Message + exception.StackTrace + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
        }

        private static void CambiaPasswordScaduta()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback =
                (a, b, c, d) => d == SslPolicyErrors.None;

            // This call needs at least 2 lines, the PIN and then the new password; no old password
            // is read.
            var arrReq = new ArrayList();

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                var sr = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                var linea = "";
                while (linea != null)
                {
                    linea = sr.ReadLine();
                    if (linea != null)
                        arrReq.Add(linea);
                }
                sr.Close();
            }
            var cambiaPasswordScadutaRequest = new WsLib.wsGestorePassword.cambiaPasswordScadutaRequest();

            // Trimmed like CambiaPassword, with no encryption whatever the length.
            cambiaPasswordScadutaRequest.pin = ReplaceString("PinCode=", arrReq[0] as string);
            cambiaPasswordScadutaRequest.pin = cambiaPasswordScadutaRequest.pin.Trim();
            cambiaPasswordScadutaRequest.nuovaPassword = ReplaceString("NuovaPassword=", arrReq[1] as string);
            cambiaPasswordScadutaRequest.nuovaPassword = cambiaPasswordScadutaRequest.nuovaPassword.Trim();

            var WSClient = new WsClientFactory(GWSTipoChiamata);
            var wsCambiaPasswordScadutaClient = WSClient.wsCambiaPasswordScadutaClient(GUserName, GPassword, GSessionId);

            try
            {
                // Only the PIN and the new password are sent; the reply is written with the same
                // two keys as CambiaPassword.
                WsLib.wsGestorePassword.esitoOperazione cambiaPasswordScadutaResponse = wsCambiaPasswordScadutaClient.cambiaPasswordScaduta(cambiaPasswordScadutaRequest.pin, cambiaPasswordScadutaRequest.nuovaPassword);

                var strOutput = "[" + GTipoWS + "]" + "\r\n";
                strOutput += "CodEsito=" + cambiaPasswordScadutaResponse.codiceEsito + "\r\n";
                strOutput += "DescrizioneEsito=" + cambiaPasswordScadutaResponse.descrizioneEsito + "\r\n";

                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();

                WSClient.Dispose();
            }
            catch (TimeoutException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (FaultException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                strOutput += "Messaggio=" + exception.Message + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
            catch (CommunicationException exception)
            {
                var strOutput = "[BLOCCO]" + "\r\n";
                // Same [BLOCCO] layout as the other communication handlers, stack trace included.
                strOutput += "Messaggio=" + exception.Message + exception.StackTrace + "\r\n";
                //Inserisco l'informazione sull'autore della risposta
                strOutput = InfoAutore(strOutput);

                var sw = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                sw.WriteLine(strOutput);
                sw.Close();
                WSClient.Dispose();
            }
        }
    }
}
