/*
 * Four static methods each call one web service operation and leave its reply in a file. Each one
 * reads the input file GFileNameWSInput in GPathFile line by line, takes each request field from a
 * fixed line position, builds the request, and calls the service through a client from
 * WsClientFactory. The reply is written to GFileNameWSOutput in the same folder as bracketed
 * sections of Key=Value lines. Pin codes of length 10, and owner codes of length 16 where the
 * request has them, pass through CriptaOpenSSL first, and an empty result ends the method with no
 * output file. Timeouts, faults and communication errors become a [BLOCCO] section holding the
 * message.
 */
using System;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.ServiceModel;

using WsLib;
namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// Sends the pin code, Protocollo and three optional values from list positions 0 to 4 to
        /// DettaglioErrori. On outcome "0" it saves the returned csv to FileCsv.zip and lists its
        /// path. Otherwise it lists each negative outcome.
        /// </summary>
        private static void DettaglioErrori730()
        {
            // ServicePointManager settings are process-wide, so every later HTTPS connection in
            // the process is limited to TLS 1.1 or 1.2 and uses this callback, which replaces any
            // one set before.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The callback accepts the server certificate only when the platform's own checks
            // report SslPolicyErrors.None. A name mismatch, broken chain or missing certificate
            // rejects the handshake.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            // Holds the input lines in file order. Each position is read as a fixed field below,
            // so this method needs at least five lines. With no input file the list stays empty
            // and indexing Parametri[0] throws ArgumentOutOfRangeException, outside any catch.
            ArrayList Parametri = new ArrayList();

            //inserimento input in un ArrayList
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader objReader = new StreamReader(GPathFile + "\\" + GFileNameWSInput);

                String sLine = "";                
                // sLine starts as "" only so that the loop is entered. ReadLine returns null at
                // end of file, which ends the loop without adding a null. Blank lines are kept, so
                // they still take up their position.
                while (sLine != null)
                {
                    sLine = objReader.ReadLine();
                    if (sLine != null)
                        Parametri.Add(sLine);                    
                }
                objReader.Close();
            }

            WsLib.wsDettaglioErrori730.datiInput datiinput = new WsLib.wsDettaglioErrori730.datiInput();

            // Only the pin code is trimmed, so the length test below counts no leading or trailing
            // spaces.
            datiinput.pinCode = ReplaceString("PinCode=", Parametri[0] as String);
            datiinput.pinCode = datiinput.pinCode.Trim();

            // Only a pin code whose trimmed length is 10 is passed to
            // CriptaOpenSSL. Any other length is sent exactly as read.
            if (datiinput.pinCode.Length == 10)
            {
                datiinput.pinCode = CriptaOpenSSL(datiinput.pinCode);
                // An empty string from CriptaOpenSSL counts as failure. The method returns before
                // any client exists, so no output file is written and an earlier one is left
                // untouched.
                if (datiinput.pinCode == "")
                {
                    return;
                }
            }

            
            // Positions 1 to 4 must hold Protocollo, Opzionale1, Opzionale2 and Opzionale3 in that
            // order. The key prefix is passed along with the line and is not used to find it.
            datiinput.protocollo = ReplaceString("Protocollo=", Parametri[1] as String);                
            datiinput.opzionale1 = ReplaceString("Opzionale1=", Parametri[2] as String);
            datiinput.opzionale2 = ReplaceString("Opzionale2=", Parametri[3] as String);
            datiinput.opzionale3 = ReplaceString("Opzionale3=", Parametri[4] as String);

            

            // The factory is built from GWSTipoChiamata and then creates a client with GUserName,
            // GPassword and GSessionId. It is disposed at the end of the try and of each catch, so
            // it lives through the call and the writing of the reply.
            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);

            WsLib.wsDettaglioErrori730.DettaglioErrori730Client itClient = wsClientFactory.wsDettaglioErrori730Client(GUserName, GPassword, GSessionId);

            // Only the service call and the handling of its reply are guarded. Errors in reading
            // the input or building the request happen above and produce no [BLOCCO] section.
            try
            {

                WsLib.wsDettaglioErrori730.datiOutput itOut = itClient.DettaglioErrori(datiinput);

                // Salvataggio risposta WS
                string stringaOutput = "[" + GTipoWS.ToString() + "]" + "\r\n";
                // esitoChiamata is compared as the string "0". Any other value, null included,
                // takes the negative branch.
                stringaOutput = stringaOutput + "EsitoChiamata=" + itOut.esitoChiamata + "\r\n";

                if (itOut.esitoChiamata == "0")
                {
                    // FileMode.Create truncates any FileCsv.zip already in GPathFile, so each
                    // successful run replaces the previous file. One that cannot be written
                    // (still open) leaves the FileCsv line out.
                    try
                    {
                        using (BinaryWriter s2 = new BinaryWriter(File.Open(GPathFile + "\\" + "FileCsv.zip", FileMode.Create)))
                        {
                            s2.Write(itOut.esitiPositivi.dettagliEsito.csv);
                            s2.Close();
                        }
                        stringaOutput = stringaOutput + "FileCsv=" + GPathFile + "\\FileCsv.zip" + "\r\n";
                    }
                    catch (IOException)
                    {
                    }
                }
                else
                {
                    // Each non-null entry becomes an [ELENCOERRORIi] section named by its array
                    // index, so null entries leave gaps: entries {a, null, b} give ELENCOERRORI0
                    // and ELENCOERRORI2. A null array leaves only the header and EsitoChiamata
                    // lines.
                    if (itOut.esitiNegativi != null)
                    {
                        for (int i = 0; i < itOut.esitiNegativi.GetLength(0); i++)
                        {
                            if (itOut.esitiNegativi[i] != null)
                            {
                                stringaOutput = stringaOutput + "[ELENCOERRORI" + i.ToString() + "]" + "\r\n";
                                stringaOutput = stringaOutput + "Codice=" + itOut.esitiNegativi[i].codice + "\r\n";
                                stringaOutput = stringaOutput + "Descrizione=" + itOut.esitiNegativi[i].descrizione + "\r\n";
                            }
                        }
                    }
                }


                // The text returned by InfoAutore is what gets written. A StreamWriter opened on a
                // path overwrites any existing output file, and WriteLine adds one more line break
                // after the final "\r\n".
                stringaOutput = InfoAutore(stringaOutput);
                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.TimeoutException e)
            {
                // Salvataggio risposta WS
                string stringaOutput = "[BLOCCO]\r\n";
                // A timeout writes [BLOCCO] in place of the service header, holding only the
                // exception message. Readers of the output file tell success from failure by the
                // first section name.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (FaultException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // FaultException derives from CommunicationException, so this catch has to stay
                // above the CommunicationException one. In the reverse order the compiler rejects
                // the unreachable clause.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // Only this path appends the stack trace, placed straight after the message with
                // no separator, so the Messaggio value can run over several lines.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                stringaOutput = InfoAutore(stringaOutput); 

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
        }

        /// <summary>
        /// Follows the same input layout and flow as DettaglioErrori730 but calls RicevutaPdf. On
        /// outcome "0" the returned pdf is written to FilePdf.pdf in GPathFile, and FileMode.Create
        /// replaces it on each success.
        /// </summary>
        private static void RicevutaPdf730()
        {
            // Each entry method sets these itself, so the TLS and certificate settings hold
            // whichever method runs first.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            ArrayList Parametri = new ArrayList();

            //inserimento input in un ArrayList
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                // Same reading as above: one list entry per line, blank lines included, and at
                // least five lines needed.
                StreamReader objReader = new StreamReader(GPathFile + "\\" + GFileNameWSInput);

                String sLine = "";
                while (sLine != null)
                {
                    sLine = objReader.ReadLine();
                    if (sLine != null)
                        Parametri.Add(sLine);
                }
                objReader.Close();
            }

            WsLib.wsRicevutaPdf730.datiInput datiinput = new WsLib.wsRicevutaPdf730.datiInput();

            datiinput.pinCode = ReplaceString("PinCode=", Parametri[0] as String);
            datiinput.pinCode = datiinput.pinCode.Trim();

            // Same rule as the other methods: encryption applies only at length
            // 10, and an empty result returns with no output file.
            if (datiinput.pinCode.Length == 10)
            {
                datiinput.pinCode = CriptaOpenSSL(datiinput.pinCode);
                if (datiinput.pinCode == "")
                {
                    return;
                }
            }


            // Fixed positions 1 to 4, as in DettaglioErrori730.
            datiinput.protocollo = ReplaceString("Protocollo=", Parametri[1] as String);
            datiinput.opzionale1 = ReplaceString("Opzionale1=", Parametri[2] as String);
            datiinput.opzionale2 = ReplaceString("Opzionale2=", Parametri[3] as String);
            datiinput.opzionale3 = ReplaceString("Opzionale3=", Parametri[4] as String);

            

            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);

            // Same credentials and session id as the other methods, passed to this service's
            // client.
            WsLib.wsRicevutaPdf730.RicevutaPdf730Client itClient = wsClientFactory.wsRicevutaPdf730Client(GUserName, GPassword, GSessionId);

            try
            {

                // Only this call and the reply handling below fall under the catches.
                WsLib.wsRicevutaPdf730.datiOutput itOut = itClient.RicevutaPdf(datiinput);

                // Salvataggio risposta WS
                string stringaOutput = "[" + GTipoWS.ToString() + "]" + "\r\n";
                stringaOutput = stringaOutput + "EsitoChiamata=" + itOut.esitoChiamata + "\r\n";

                // Only the exact string "0" counts as success.
                if (itOut.esitoChiamata == "0")
                {
                    // A FilePdf.pdf that cannot be written (still open) leaves the FilePdf line out.
                    try
                    {
                        using (BinaryWriter s2 = new BinaryWriter(File.Open(GPathFile + "\\" + "FilePdf.pdf", FileMode.Create)))
                        {
                            s2.Write(itOut.esitiPositivi.dettagliEsito.pdf);
                            s2.Close();
                        }
                        stringaOutput = stringaOutput + "FilePdf=" + GPathFile + "\\FilePdf.pdf" + "\r\n";
                    }
                    catch (IOException)
                    {
                    }
                }
                else
                {
                    // Sections are numbered by array index, with gaps where entries are null.
                    if (itOut.esitiNegativi != null)
                    {
                        for (int i = 0; i < itOut.esitiNegativi.GetLength(0); i++)
                        {
                            if (itOut.esitiNegativi[i] != null)
                            {
                                stringaOutput = stringaOutput + "[ELENCOERRORI" + i.ToString() + "]" + "\r\n";
                                stringaOutput = stringaOutput + "Codice=" + itOut.esitiNegativi[i].codice + "\r\n";
                                stringaOutput = stringaOutput + "Descrizione=" + itOut.esitiNegativi[i].descrizione + "\r\n";
                            }
                        }
                    }
                }


                // The output file is overwritten here, as in the other methods.
                stringaOutput = InfoAutore(stringaOutput);
                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.TimeoutException e)
            {
                // Salvataggio risposta WS
                string stringaOutput = "[BLOCCO]\r\n";
                // Timeout: message only, under [BLOCCO].
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (FaultException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // Must stay ahead of the CommunicationException catch, since FaultException
                // derives from it.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // The stack trace follows the message directly.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
        }

        /// <summary>
        /// Sends the pin code, owner codes, AnnoMese, TipoEstrazione and three optional values from
        /// positions 0 to 9 to ReportMensile. It writes the outcome code, the csv zip path and
        /// every message in listaMessaggi whatever the outcome.
        /// </summary>
        private static void ReportMensile730()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            ArrayList Parametri = new ArrayList();

            //inserimento input in un ArrayList
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader objReader = new StreamReader(GPathFile + "\\" + GFileNameWSInput);

                String sLine = "";
                while (sLine != null)
                {
                    sLine = objReader.ReadLine();
                    if (sLine != null)
                        Parametri.Add(sLine);
                }
                objReader.Close();
            }

            WsLib.wsReportMensile730.reportMensileRequest datiinput = new WsLib.wsReportMensile730.reportMensileRequest();                

            // ToString on a string element returns that same string, so this reads the value just
            // as "as String" would. Position 0 must still exist.
            datiinput.pincode = ReplaceString("PinCode=", Parametri[0].ToString());
            datiinput.pincode = datiinput.pincode.Trim();

            if (datiinput.pincode.Length == 10)
            {                    
                datiinput.pincode = CriptaOpenSSL(datiinput.pincode);
                if (datiinput.pincode == "")
                {
                    return;
                }
            }



            // Proprietario is always created. The ASL, region and SSA codes are filled only when
            // the CodiceAsl value is non-empty. Positions 2 and 3 must still be present even when
            // unused, because the owner code is read from position 4.
            datiinput.Proprietario = new WsLib.wsReportMensile730.ProprietarioType();
            if (ReplaceString("CodiceAsl=", Parametri[1] as String) != "")
            {
                datiinput.Proprietario.codiceAsl = ReplaceString("CodiceAsl=", Parametri[1] as String);
                datiinput.Proprietario.codiceRegione = ReplaceString("CodiceRegione=", Parametri[2] as String);
                datiinput.Proprietario.codiceSSA = ReplaceString("CodiceSSA=", Parametri[3] as String);
            }
            datiinput.Proprietario.cfProprietario = ReplaceString("CfProprietario=", Parametri[4] as String);
            datiinput.Proprietario.cfProprietario = datiinput.Proprietario.cfProprietario.Trim();

            // Only a trimmed owner code of exactly 16 characters goes to CriptaOpenSSL, and an
            // empty result returns with no output file. Any other length, including zero, is sent
            // as read. The pin check runs first, so a pin failure returns before this one.
            if (datiinput.Proprietario.cfProprietario.Length == 16)
            {                    
                datiinput.Proprietario.cfProprietario = CriptaOpenSSL(datiinput.Proprietario.cfProprietario);
                if (datiinput.Proprietario.cfProprietario == "")
                {
                    return;
                }
            }

            

            // Positions 5 to 9 hold AnnoMese, TipoEstrazione and the optional values. AnnoMese is
            // passed on without any check of its form.
            datiinput.annoMese = ReplaceString("AnnoMese=", Parametri[5] as String);
            datiinput.tipoEstrazione = ReplaceString("TipoEstrazione=", Parametri[6] as String);
            datiinput.opzionale1 = ReplaceString("Opzionale1=", Parametri[7] as String);
            datiinput.opzionale2 = ReplaceString("Opzionale2=", Parametri[8] as String);
            datiinput.opzionale3 = ReplaceString("Opzionale3=", Parametri[9] as String);

            

            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);

            WsLib.wsReportMensile730.ReportMensile730pPortClient itClient = wsClientFactory.wsReportMensile730Client(GUserName, GPassword, GSessionId);                

            try
            {
                WsLib.wsReportMensile730.reportMensileResponse itOut = itClient.ReportMensile(datiinput);

                // Salvataggio risposta WS
                string stringaOutput = "[" + GTipoWS.ToString() + "]" + "\r\n";
                // This reply uses the key CodEsitoChiamata rather than EsitoChiamata, so a reader
                // of the output file must match the key per service.
                stringaOutput = stringaOutput + "CodEsitoChiamata=" + itOut.esitoChiamata + "\r\n";
                // The zip path is always listed, but the file is written only when fileCSV is
                // non-null. The outcome code is not checked here. A FileCsv.zip that cannot be
                // written (still open) loses its line, and the reply is written all the same.
                stringaOutput = stringaOutput + "FileCSV=" + GPathFile + "\\FileCsv.zip" + "\r\n";
                if (itOut.fileCSV != null)
                {
                    try
                    {
                        using (BinaryWriter s2 = new BinaryWriter(File.Open(GPathFile + "\\" + "FileCsv.zip", FileMode.Create)))
                        {
                            s2.Write(itOut.fileCSV);
                            s2.Close();
                        }
                    }
                    catch (IOException)
                    {
                        // Removes the line by exact text, so key, path and line break must match
                        // what was added above character for character. With GPathFile "X", the
                        // removed text is "FileCSV=X\FileCsv.zip" followed by "\r\n".
                        stringaOutput = stringaOutput.Replace("FileCSV=" + GPathFile + "\\FileCsv.zip" + "\r\n", "");
                    }
                }

                // Each non-null message becomes a [COMUNICAZIONIi] section named by its array
                // index, with TipoErrore taken from the message's tipo. These sections follow the
                // FileCSV line whatever the outcome code.
                if (itOut.listaMessaggi != null)
                {
                    for (int i = 0; i < itOut.listaMessaggi.GetLength(0); i++)
                    {
                        if (itOut.listaMessaggi[i] != null)
                        {
                            stringaOutput = stringaOutput + "[COMUNICAZIONI" + i.ToString() + "]" + "\r\n";
                            stringaOutput = stringaOutput + "Codice=" + itOut.listaMessaggi[i].codice + "\r\n";
                            stringaOutput = stringaOutput + "Descrizione=" + itOut.listaMessaggi[i].descrizione + "\r\n";
                            stringaOutput = stringaOutput + "TipoErrore=" + itOut.listaMessaggi[i].tipo + "\r\n";
                        }
                    }
                }

                // InfoAutore's result overwrites the output file.
                stringaOutput = InfoAutore(stringaOutput);
                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.TimeoutException e)
            {
                // Salvataggio risposta WS
                string stringaOutput = "[BLOCCO]\r\n";
                // A timeout replaces the whole reply with [BLOCCO] and the message.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (FaultException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // Placed ahead of the CommunicationException catch, which would otherwise also
                // match faults.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);


                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // Message and stack trace are joined with no separator.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
        }

        /// <summary>
        /// Queries one fiscal document by pin code, owner codes, PIva, DataEmissione, Dispositivo,
        /// NumDocumento and three optional values from positions 0 to 11. On success it writes the
        /// document's id, dates and spending totals. Otherwise it writes the document's errors, and
        /// it adds the service messages in both cases.
        /// </summary>
        private static void InterrogazionePuntuale730()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            ArrayList Parametri = new ArrayList();

            //inserimento input in un ArrayList
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader objReader = new StreamReader(GPathFile + "\\" + GFileNameWSInput);

                String sLine = "";
                while (sLine != null)
                {
                    sLine = objReader.ReadLine();
                    if (sLine != null)
                        Parametri.Add(sLine);
                }
                objReader.Close();
            }

            WsLib.wsInterrogazionePuntuale730.interrogazionePuntualeRequest datiinput = new WsLib.wsInterrogazionePuntuale730.interrogazionePuntualeRequest();

            // Position 0 must exist. ToString on the string element returns the line unchanged.
            datiinput.pincode = ReplaceString("PinCode=", Parametri[0].ToString());
            datiinput.pincode = datiinput.pincode.Trim();

            if (datiinput.pincode.Length == 10)
            {                    
                datiinput.pincode = CriptaOpenSSL(datiinput.pincode);
                if (datiinput.pincode == "")
                {
                    return;
                }
            }
            

            // As in ReportMensile730, the three codes are set only when CodiceAsl is non-empty,
            // yet positions 2 and 3 must still exist.
            datiinput.Proprietario = new WsLib.wsInterrogazionePuntuale730.ProprietarioType();
            if (ReplaceString("CodiceAsl=", Parametri[1] as String) != "")
            {
                datiinput.Proprietario.codiceAsl = ReplaceString("CodiceAsl=", Parametri[1] as String);
                datiinput.Proprietario.codiceRegione = ReplaceString("CodiceRegione=", Parametri[2] as String);
                datiinput.Proprietario.codiceSSA = ReplaceString("CodiceSSA=", Parametri[3] as String);
            }
            datiinput.Proprietario.cfProprietario = ReplaceString("CfProprietario=", Parametri[4] as String);
            datiinput.Proprietario.cfProprietario = datiinput.Proprietario.cfProprietario.Trim();

            // Owner codes of length 16 go to CriptaOpenSSL, and an empty result stops with no
            // output file.
            if (datiinput.Proprietario.cfProprietario.Length == 16)
            {                    
                datiinput.Proprietario.cfProprietario = CriptaOpenSSL(datiinput.Proprietario.cfProprietario);
                if (datiinput.Proprietario.cfProprietario == "")
                {
                    return;
                }
            }

            
            

            // idDocumentoFiscale and numDocumentoFiscale are always created. dataEmissione is set
            // only when its value is non-empty, and otherwise keeps its default.
            datiinput.idDocumentoFiscale = new WsLib.wsInterrogazionePuntuale730.IdDocumentoFiscaleType();
            datiinput.idDocumentoFiscale.pIva = ReplaceString("PIva=", Parametri[5] as String);

            if (ReplaceString("DataEmissione=", Parametri[6].ToString()) != "")
            {
                // Convert.ToDateTime parses with the current culture, so "03/04/2024" is 3 April
                // under Italian settings but 4 March under US ones. Text that does not parse
                // throws FormatException here, outside the try, with no output file.
                datiinput.idDocumentoFiscale.dataEmissione = Convert.ToDateTime(ReplaceString("DataEmissione=", Parametri[6] as String));
            }

            datiinput.idDocumentoFiscale.numDocumentoFiscale = new WsLib.wsInterrogazionePuntuale730.IdDocumentoFiscaleTypeNumDocumentoFiscale();
            // Convert.ToInt32 throws FormatException on text that is not an integer, before any
            // client exists. A null value gives 0.
            datiinput.idDocumentoFiscale.numDocumentoFiscale.dispositivo = Convert.ToInt32(ReplaceString("Dispositivo=", Parametri[7] as String));
            datiinput.idDocumentoFiscale.numDocumentoFiscale.numDocumento = ReplaceString("NumDocumento=", Parametri[8] as String);                
            datiinput.opzionale1 = ReplaceString("Opzionale1=", Parametri[9] as String);
            datiinput.opzionale2 = ReplaceString("Opzionale2=", Parametri[10] as String);
            datiinput.opzionale3 = ReplaceString("Opzionale3=", Parametri[11] as String);

            

            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);

            WsLib.wsInterrogazionePuntuale730.InterrogazionePuntuale730pPortClient itClient = wsClientFactory.wsInterrogazionePuntuale730Client(GUserName, GPassword, GSessionId);

            try
            {

                WsLib.wsInterrogazionePuntuale730.interrogazionePuntualeResponse itOut = itClient.InterrogazionePuntuale(datiinput);

                // Salvataggio risposta WS
                string stringaOutput = "[" + GTipoWS.ToString() + "]" + "\r\n";
                // Same CodEsitoChiamata key as ReportMensile730.
                stringaOutput = stringaOutput + "CodEsitoChiamata=" + itOut.esitoChiamata + "\r\n";

                // On "0" the id and DataPagamento come first, then one TipoSpesa and Importo pair
                // per non-null total. The pairs carry no section headers, so they are matched by
                // order.
                if (itOut.esitoChiamata == "0")
                {
                    stringaOutput = stringaOutput + "IdDocumentoFiscale=" + itOut.documentoFiscale.idDocumentoFiscale + "\r\n";
                    stringaOutput = stringaOutput + "DataPagamento=" + itOut.documentoFiscale.dataPagamento.ToString() + "\r\n";
                    if (itOut.documentoFiscale.totaliVociSpesa != null)
                    {
                        for (int i = 0; i < itOut.documentoFiscale.totaliVociSpesa.GetLength(0); i++)
                        {
                            if (itOut.documentoFiscale.totaliVociSpesa[i] != null)
                            {
                                stringaOutput = stringaOutput + "TipoSpesa=" + itOut.documentoFiscale.totaliVociSpesa[i].tipoSpesa + "\r\n";
                                stringaOutput = stringaOutput + "Importo=" + itOut.documentoFiscale.totaliVociSpesa[i].importo.ToString() + "\r\n";
                            }
                        }
                    }
                    // Reimbursed totals follow as TipoSpesaRimborsata and ImportoRimborsato pairs.
                    // Protocollo, NomeFile, DataPagamento, DataInvio and TipoInvio are written
                    // only when totaliVociSpesaRimborsate is non-null.
                    if (itOut.documentoFiscale != null)
                    {
                        if (itOut.documentoFiscale.totaliVociSpesaRimborsate != null)
                        {
                            for (int i = 0; i < itOut.documentoFiscale.totaliVociSpesaRimborsate.GetLength(0); i++)
                            {
                                if (itOut.documentoFiscale.totaliVociSpesaRimborsate[i] != null)
                                {
                                    stringaOutput = stringaOutput + "TipoSpesaRimborsata=" + itOut.documentoFiscale.totaliVociSpesaRimborsate[i].tipoSpesa + "\r\n";
                                    stringaOutput = stringaOutput + "ImportoRimborsato=" + itOut.documentoFiscale.totaliVociSpesaRimborsate[i].importo.ToString() + "\r\n";
                                }
                            }
                            stringaOutput = stringaOutput + "Protocollo=" + itOut.documentoFiscale.protocollo + "\r\n";
                            stringaOutput = stringaOutput + "NomeFile=" + itOut.documentoFiscale.nomeFile + "\r\n";
                            stringaOutput = stringaOutput + "DataPagamento=" + itOut.documentoFiscale.dataPagamento.ToString() + "\r\n";
                            stringaOutput = stringaOutput + "DataInvio=" + itOut.documentoFiscale.dataInvio.ToString() + "\r\n";
                            stringaOutput = stringaOutput + "TipoInvio=" + itOut.documentoFiscale.tipoInvio + "\r\n";
                        }
                    }
                }
                else
                {
                    // On any other outcome, document errors become [ELENCOERRORIi] sections with
                    // Codice, Descrizione and Tipo, numbered by array index.
                    if (itOut.documentoFiscale != null)
                    {
                        if (itOut.documentoFiscale.listaErroriDocumento != null)
                        {
                            for (int i = 0; i < itOut.documentoFiscale.listaErroriDocumento.GetLength(0); i++)
                            {
                                if (itOut.documentoFiscale.listaErroriDocumento[i] != null)
                                {
                                    stringaOutput = stringaOutput + "[ELENCOERRORI" + i.ToString() + "]" + "\r\n";
                                    stringaOutput = stringaOutput + "Codice=" + itOut.documentoFiscale.listaErroriDocumento[i].codice + "\r\n";
                                    stringaOutput = stringaOutput + "Descrizione=" + itOut.documentoFiscale.listaErroriDocumento[i].descrizione + "\r\n";
                                    stringaOutput = stringaOutput + "Tipo=" + itOut.documentoFiscale.listaErroriDocumento[i].tipo + "\r\n";
                                }
                            }
                        }
                    }
                }


                // Messages are added after either branch, so one output can hold both ELENCOERRORI
                // and COMUNICAZIONI sections.
                if (itOut.listaMessaggi != null)
                {
                    for (int i = 0; i < itOut.listaMessaggi.GetLength(0); i++)
                    {
                        if (itOut.listaMessaggi[i] != null)
                        {
                            stringaOutput = stringaOutput + "[COMUNICAZIONI" + i.ToString() + "]" + "\r\n";
                            stringaOutput = stringaOutput + "Codice=" + itOut.listaMessaggi[i].codice + "\r\n";
                            stringaOutput = stringaOutput + "Descrizione=" + itOut.listaMessaggi[i].descrizione + "\r\n";
                            stringaOutput = stringaOutput + "TipoErrore=" + itOut.listaMessaggi[i].tipo + "\r\n";
                        }
                    }
                }

                // The finished text goes through InfoAutore and then overwrites the output file.
                stringaOutput = InfoAutore(stringaOutput);
                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();



            }
            catch (System.TimeoutException e)
            {
                // Salvataggio risposta WS
                string stringaOutput = "[BLOCCO]\r\n";
                // Timeout path: [BLOCCO] and the message only.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (FaultException e)
            {
                // Has to precede the CommunicationException catch, which FaultException derives
                // from.
                string stringaOutput = "[BLOCCO]\r\n";
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                wsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string stringaOutput = "[BLOCCO]\r\n";
                // The stack trace is appended directly after the message.
                stringaOutput = stringaOutput + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                stringaOutput = InfoAutore(stringaOutput);

                StreamWriter s = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                s.WriteLine(stringaOutput);
                s.Close();

                // Disposal closes every handled path, success included.
                wsClientFactory.Dispose();
            }
        }




    }
}
