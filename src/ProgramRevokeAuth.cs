/*
 * Reads an eleven-line input file, turns it into a revoke request, sends it through a client from
 * WsClientFactory, and writes the result as a text file of bracketed sections. Settings shared
 * across the partial Program class drive every step: path, file names, credentials, session id and
 * call type. Each request field is picked by a fixed line index and passed through ReplaceString
 * with its expected prefix. On success the output holds the outcome code plus any info,
 * comunicazioni and errori sections. Timeout, fault and communication failures write a single
 * [BLOCCO] section instead, and both paths pass the text through InfoAutore before writing.
 */
using System;
using System.IO;
using WsLib.wsSTSa2fService;
using Microsoft;
using System.Net;
using System.Net.Security;
using System.Collections;
using System.ServiceModel;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using WsLib;

namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// Builds a revoke request from the input file, calls the service and writes the outcome
        /// into the output file. Fields are taken by line position (0 to 10), so the input lines
        /// must keep that order.
        /// </summary>
        static void RevokeAuth()
        {
            // These ServicePointManager settings are process-wide, so they also govern any later
            // connection made in the same process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when the SslPolicyErrors argument
            // reports no error.
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => { return d == SslPolicyErrors.None; };

            // If the input file is missing or has fewer than eleven lines, an index below throws
            // ArgumentOutOfRangeException. That happens before the try block, so no output file is
            // written.
            ArrayList listaLinee = new ArrayList();
            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                StreamReader sr = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                string line = "";
                // Reading stops at the null that ReadLine returns at end of file. Empty lines are
                // kept as entries, so the positions of later fields do not shift.
                while (line != null)
                {
                    line = sr.ReadLine();
                    if (line != null)
                        listaLinee.Add(line);
                }
                sr.Close();
            }

            RevokeAuthReq req = new RevokeAuthReq();
            // userId, cfUtente, token, contesto and applicazione are trimmed, while the optional
            // identificativo, opzioni and info values are stored exactly as ReplaceString returns
            // them.
            req.userId = ReplaceString("UserId=", (string)listaLinee[0]);
            req.userId = req.userId.Trim();
            // The identificativo object is created only when the tipo line yields text. With an
            // empty tipo, any valore on line index 2 is ignored and identificativo stays unset.
            if (ReplaceString("Identificativo_Tipo=", (string)listaLinee[1]) != "")
            {
                req.identificativo = new identificativo();
                if (ReplaceString("Identificativo_Tipo=", (string)listaLinee[1]) != "")
                    req.identificativo.tipo = ReplaceString("Identificativo_Tipo=", (string)listaLinee[1]);
                if (ReplaceString("Identificativo_Valore=", (string)listaLinee[2]) != "")
                    req.identificativo.valore = ReplaceString("Identificativo_Valore=", (string)listaLinee[2]);
            }
            req.cfUtente = ReplaceString("CfUtente=", (string)listaLinee[3]);
            req.cfUtente = req.cfUtente.Trim();
            req.token = ReplaceString("Token=", (string)listaLinee[4]);
            req.token = req.token.Trim();
            req.contesto = ReplaceString("Contesto=", (string)listaLinee[5]);
            req.contesto = req.contesto.Trim();
            req.applicazione = ReplaceString("Applicazione=", (string)listaLinee[6]);
            req.applicazione = req.applicazione.Trim();
            // At most one opzione is sent, built from line indexes 7 and 8, and only when the
            // chiave line yields text. infoAggiuntive follows the same pattern with indexes 9 and
            // 10.
            if (ReplaceString("Opzioni_Chiave=", (string)listaLinee[7]) != "")
            {
                req.opzioni = new opzione[1];
                req.opzioni[0] = new opzione();
                if (ReplaceString("Opzioni_Chiave=", (string)listaLinee[7]) != "")
                    req.opzioni[0].chiave = ReplaceString("Opzioni_Chiave=", (string)listaLinee[7]);
                if (ReplaceString("Opzioni_Valore=", (string)listaLinee[8]) != "")
                    req.opzioni[0].valore = ReplaceString("Opzioni_Valore=", (string)listaLinee[8]);
            }
            if (ReplaceString("InfoAggiuntive_Chiave=", (string)listaLinee[9]) != "")
            {
                req.infoAggiuntive = new info[1];
                req.infoAggiuntive[0] = new info();
                if (ReplaceString("InfoAggiuntive_Chiave=", (string)listaLinee[9]) != "")
                    req.infoAggiuntive[0].chiave = ReplaceString("InfoAggiuntive_Chiave=", (string)listaLinee[9]);
                if (ReplaceString("InfoAggiuntive_Valore=", (string)listaLinee[10]) != "")
                    req.infoAggiuntive[0].valore = ReplaceString("InfoAggiuntive_Valore=", (string)listaLinee[10]);
            }

            // The factory is disposed on the success path and in each catch below.
            WsClientFactory factory = new WsClientFactory(GWSTipoChiamata);
            authenticationserviceporttypeClient client = factory.wsRevokeAuthClient(GUserName, GPassword, GSessionId);

            try
            {
                RevokeAuthRes res = client.revoke(req);

                // Output starts with a section named after GTipoWS, followed by CodEsito. Every
                // section header is followed by its own key=value lines, all separated by CRLF.
                string finalString = "[" + GTipoWS.ToString() + "]\r\n";
                finalString = finalString + "CodEsito=" + res.codEsito + "\r\n";
                if (res.info != null)
                {
                    finalString = finalString + "[INFOREVOKE]\r\n";
                    finalString = finalString + "Chiave=" + res.info.chiave + "\r\n";
                    finalString = finalString + "Valore=" + res.info.valore + "\r\n";
                }
                if (res.comunicazioni != null)
                {
                    // Null entries are skipped, but the index still counts them, so headers can
                    // have gaps: comunicazioni of [a, null, b] yields COMUNICAZIONI0 and
                    // COMUNICAZIONI2. The errori loop numbers its sections the same way.
                    for (int i = 0; i < res.comunicazioni.GetLength(0); i++)
                    {
                        if (res.comunicazioni[i] != null)
                        {
                            finalString = finalString + "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            finalString = finalString + "Codice=" + res.comunicazioni[i].codice + "\r\n";
                            finalString = finalString + "Messaggio=" + res.comunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }
                if (res.errori != null)
                {
                    for (int i = 0; i < res.errori.GetLength(0); i++)
                    {
                        if (res.errori[i] != null)
                        {
                            finalString = finalString + "[ERRORI" + i.ToString() + "]\r\n";
                            finalString = finalString + "TipoErrore=" + res.errori[i].tipoErrore + "\r\n";
                            finalString = finalString + "CodEsito=" + res.errori[i].codEsito + "\r\n";
                            finalString = finalString + "DescrEsito=" + res.errori[i].descrEsito + "\r\n";
                        }
                    }
                }

                finalString = InfoAutore(finalString);

                // This StreamWriter constructor creates the output file or overwrites an existing
                // one, so each run replaces the previous result.
                StreamWriter outFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outFile.WriteLine(finalString);
                outFile.Close();
                factory.Dispose();
            }
            catch (TimeoutException e)
            {
                // The FaultException catch has to come before the CommunicationException catch,
                // because the compiler rejects a catch already covered by an earlier one.
                // Exceptions of any other type propagate without an output file being written.
                string finalString = "[BLOCCO]\r\n";
                finalString = finalString + "Messaggio=" + e.Message + "\r\n";

                finalString = InfoAutore(finalString);

                StreamWriter outFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outFile.WriteLine(finalString);
                outFile.Close();
                factory.Dispose();
            }
            catch (FaultException e)
            {
                string finalString = "[BLOCCO]\r\n";
                finalString = finalString + "Messaggio=" + e.Message + "\r\n";

                finalString = InfoAutore(finalString);

                StreamWriter outFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outFile.WriteLine(finalString);
                outFile.Close();
                factory.Dispose();
            }
            catch (CommunicationException e)
            {
                string finalString = "[BLOCCO]\r\n";
                // Unlike the other [BLOCCO] outputs, this one appends the stack trace directly
                // after the message, with no separator.
                finalString = finalString + "Messaggio=" + e.Message + e.StackTrace + "\r\n";

                finalString = InfoAutore(finalString);

                StreamWriter outFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outFile.WriteLine(finalString);
                outFile.Close();
                factory.Dispose();
            }
        }
    }
}
