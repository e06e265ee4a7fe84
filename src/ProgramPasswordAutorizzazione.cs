/*
 * Each method runs one web-service operation from a text file: it reads the input file under
 * GPathFile into a list of lines, fills a request from fixed line positions, gets a client from
 * WsLib.WsClientFactory, calls the service and writes the outcome to the output file. Three
 * methods use GestorePasswordClient on a pin, and two send a whole request object through
 * authenticationserviceporttypeClient. Every method first sets process-wide TLS and
 * certificate-validation settings on ServicePointManager. The path, the file names, the
 * credentials, the session id and GWSTipoChiamata all come from static fields shared across the
 * partial Program class. The output is a bracketed section header followed by key=value lines, and
 * on a handled WCF error it is a [BLOCCO] section.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using WsLib.wsGestorePassword;
using WsLib.wsSTSa2fService;


namespace ConsoleApplication1
{
    partial class Program
    {

        static private void VerificaGiorniScadenza()
        {
            // ServicePointManager settings apply to the whole process, not just this call. They
            // must be set before the client opens its connection, which is why they come first.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The callback accepts the server certificate only when SslPolicyErrors is None, so a
            // name mismatch or an untrusted chain makes the call fail. Assigning it replaces any
            // callback set earlier in the process.
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

            // riga holds the input file's lines in file order. Each request field is taken from a
            // fixed index, so the line order in the file is what decides which field a value lands
            // in.
            ArrayList riga = new ArrayList();
            verificaGiorniScadenzaRequest VerificaGiorniScadenzaReq;
            WsLib.WsClientFactory myClientFactory;
            GestorePasswordClient myClient;

            // If the input file is missing, riga stays empty and riga[0] below throws
            // ArgumentOutOfRangeException. That happens outside the try, so the exception reaches
            // the caller and no output file is written.
            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                StreamReader fi = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                string line = "";
                // line starts as "" only so the loop is entered. ReadLine returns null at end of
                // file, which ends the loop without adding anything. For example, a file holding
                // "PinCode=123" and a line break yields exactly one entry.
                while (line != null)
                {
                    line = fi.ReadLine();

                    if (line != null)
                    {
                        riga.Add(line);
                    }
                }
                fi.Close();
            }

            VerificaGiorniScadenzaReq = new verificaGiorniScadenzaRequest();

            // Pin Cifrato
            VerificaGiorniScadenzaReq.pin = ReplaceString("PinCode=", riga[0] as string);                // 0
            // Trim removes leading and trailing whitespace from ReplaceString's result, so a
            // trailing space after the value in the file is not sent to the service.
            VerificaGiorniScadenzaReq.pin = VerificaGiorniScadenzaReq.pin.Trim();


            // The factory is created outside the try. A failure while building it or its client is
            // therefore not turned into a [BLOCCO] output.
            myClientFactory = new WsLib.WsClientFactory(GWSTipoChiamata);
            myClient = myClientFactory.wsVerificaGiorniScadenzaClient(GUserName, GPassword, GSessionId);

            // Only TimeoutException, FaultException and CommunicationException are handled below.
            // Any other exception type, including an IOException while writing the output file,
            // propagates to the caller.
            try
            {
                // Only the pin string is sent. The request object just holds the trimmed value.
                esitoOperazioneGiorni mresult = myClient.verificaGiorniScadenza(VerificaGiorniScadenzaReq.pin);

                // The header is GTipoWS in brackets, and each key=value pair ends with \r\n. The
                // text returned by InfoAutore, not the text built here, is what gets written.
                string mresultstr = "[" + GTipoWS.ToString() + "]" + "\r\n";
                mresultstr += "GiorniAllaScadenza=" + mresult.giorniAllaScadenza + "\r\n";
                mresultstr += "CodEsito=" + mresult.codiceEsito + "\r\n";
                mresultstr += "DescrizioneEsito=" + mresult.descrizioneEsito + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                // A StreamWriter opened with only a path creates the file or overwrites an
                // existing one, so the output always reflects this run alone. WriteLine adds one
                // more line end after the text.
                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                // The factory is disposed only after the output file has been written and closed,
                // in this path and in each handled error path.
                myClientFactory.Dispose();

            }
            catch (System.TimeoutException ex)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own handler. It writes a [BLOCCO] section holding only the message, which
                // replaces any earlier output.
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (FaultException ex)
            {

                // FaultException derives from CommunicationException, so its handler has to come
                // before the CommunicationException one. C# rejects a catch clause that an earlier
                // clause already covers.
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                // Only this branch adds StackTrace, right after Message with no separator. The
                // Messaggio value can therefore run over several lines of the output file.
                mresultstr += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }

        }


        static private void RecuperaDomande()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

            ArrayList riga = new ArrayList();
            recuperaDomandeRequest RecuperaDomandeReq;
            WsLib.WsClientFactory myClientFactory;
            GestorePasswordClient myClient;

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                StreamReader fi = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                string line = "";
                while (line != null)
                {
                    line = fi.ReadLine();

                    if (line != null)
                    {
                        riga.Add(line);
                    }
                }
                fi.Close();
            }

            RecuperaDomandeReq = new recuperaDomandeRequest();

            // Pin Cifrato
            RecuperaDomandeReq.pin = ReplaceString("PinCode=", riga[0] as string);                // 0
            RecuperaDomandeReq.pin = RecuperaDomandeReq.pin.Trim();


            myClientFactory = new WsLib.WsClientFactory(GWSTipoChiamata);
            myClient = myClientFactory.wsRecuperaDomandeClient(GUserName, GPassword, GSessionId);

            try
            {
                // The reply carries the two questions plus codiceEsito and descrizioneEsito. All
                // four are written whether or not the outcome code signals success.
                esitoOperazioneDomande mresult = myClient.recuperaDomande(RecuperaDomandeReq.pin);

                string mresultstr = "[" + GTipoWS.ToString() + "]" + "\r\n";
                // The two questions are written under the keys Domanada1 and Domanada2, spelled as
                // shown, in that order.
                mresultstr += "Domanada1=" + mresult.domanda1 + "\r\n";
                mresultstr += "Domanada2=" + mresult.domanda2 + "\r\n";
                mresultstr += "CodEsito=" + mresult.codiceEsito + "\r\n";
                mresultstr += "DescrizioneEsito=" + mresult.descrizioneEsito + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();

            }
            catch (System.TimeoutException ex)
            {
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (FaultException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }

        }


        /// <summary>
        /// Resets a password from four fixed input lines: the pin at 0, the new password at 1, and
        /// the answers to the two questions at 2 and 3. The input file therefore needs at least
        /// four lines.
        /// </summary>
        static private void RipristinaPassword()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

            ArrayList riga = new ArrayList();
            ripristinaPasswordRequest RipristinaPasswordReq;
            WsLib.WsClientFactory myClientFactory;
            GestorePasswordClient myClient;

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                StreamReader fi = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                string line = "";
                while (line != null)
                {
                    line = fi.ReadLine();

                    if (line != null)
                    {
                        riga.Add(line);
                    }
                }
                fi.Close();
            }

            RipristinaPasswordReq = new ripristinaPasswordRequest();

            // Pin Cifrato
            RipristinaPasswordReq.pin = ReplaceString("PinCode=", riga[0] as string);                // 0
            RipristinaPasswordReq.pin = RipristinaPasswordReq.pin.Trim();

            // Nuova Password
            RipristinaPasswordReq.nuovaPassword = ReplaceString("NuovaPassword=", riga[1] as string);       // 1
            RipristinaPasswordReq.nuovaPassword = RipristinaPasswordReq.nuovaPassword.Trim();

            // Corretta Risposta alla Prima Domanda
            RipristinaPasswordReq.risposta1 = ReplaceString("Risposta1=", riga[2] as string);                // 2

            // Corretta Risposta alla Seconda Domanda
            RipristinaPasswordReq.risposta2 = ReplaceString("Risposta2=", riga[3] as string);                // 3


            myClientFactory = new WsLib.WsClientFactory(GWSTipoChiamata);
            myClient = myClientFactory.wsRipristinaPasswordClient(GUserName, GPassword, GSessionId);

            try
            {
                // The four values go out as separate arguments in the order pin, new password,
                // first answer, second answer. Swapping the answer lines in the input file swaps
                // them in the call.
                esitoOperazione mresult = myClient.ripristinaPassword(RipristinaPasswordReq.pin
                                                                    , RipristinaPasswordReq.nuovaPassword
                                                                    , RipristinaPasswordReq.risposta1
                                                                    , RipristinaPasswordReq.risposta2);

                // Only the outcome code and description are written, since esitoOperazione is read
                // for nothing else here.
                string mresultstr = "[" + GTipoWS.ToString() + "]" + "\r\n";
                mresultstr += "CodEsito=" + mresult.codiceEsito + "\r\n";
                mresultstr += "DescrizioneEsito=" + mresult.descrizioneEsito + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();

            }
            catch (System.TimeoutException ex)
            {
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (FaultException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }

        }


        /// <summary>
        /// Builds a CheckTokenReq from fixed input lines and sends the whole object to the
        /// authentication service. The reply's token info, messages and errors are written as
        /// numbered sections.
        /// </summary>
        static private void CheckToken()
        {

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

            ArrayList riga = new ArrayList();
            CheckTokenReq TokenReq;
            WsLib.WsClientFactory myClientFactory;
            authenticationserviceporttypeClient myClient;

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                StreamReader fi = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                string line = "";
                while (line != null)
                {
                    line = fi.ReadLine();

                    if (line != null)
                    {
                        riga.Add(line);
                    }
                }
                fi.Close();
            }

            TokenReq = new CheckTokenReq();



            TokenReq.userId = ReplaceString("UserId=", riga[0] as string);                // 0	
            TokenReq.userId = TokenReq.userId.Trim();

            if (ReplaceString("Identificativo_Tipo=", riga[1] as string) !="")                // 1
            {
                TokenReq.identificativo = new identificativo();
                if (ReplaceString("Identificativo_Tipo=", riga[1] as string) != "")
                    TokenReq.identificativo.tipo = ReplaceString("Identificativo_Tipo=", riga[1] as string);
                if (ReplaceString("Identificativo_Valore=", riga[2] as string) != "")              // 2
                    TokenReq.identificativo.valore = ReplaceString("Identificativo_Valore=", riga[2] as string);
            }

            // CfUtente, token, contesto and applicazione are all trimmed the same way as the user
            // id.
            TokenReq.cfUtente = ReplaceString("CfUtente=", riga[3] as string);                // 3
            TokenReq.cfUtente = TokenReq.cfUtente.Trim();

            TokenReq.token = ReplaceString("Token=", riga[4] as string);                // 4
            TokenReq.token = TokenReq.token.Trim();

            TokenReq.contesto = ReplaceString("Contesto=", riga[5] as string);                // 5
            TokenReq.contesto = TokenReq.contesto.Trim();

            TokenReq.applicazione = ReplaceString("Applicazione=", riga[6] as string);                // 6
            TokenReq.applicazione = TokenReq.applicazione.Trim();

            if (ReplaceString("Opzioni_Chiave=", riga[7] as string) !="")                // 7
            {
                TokenReq.opzioni = new opzione[1];
                TokenReq.opzioni[0] = new opzione();
                if (ReplaceString("Opzioni_Chiave=", riga[7] as string) !="")
                    TokenReq.opzioni[0].chiave = ReplaceString("Opzioni_Chiave=", riga[7] as string);
                if (ReplaceString("Opzioni_Valore=", riga[8] as string) != "")              // 8
                    TokenReq.opzioni[0].valore = ReplaceString("Opzioni_Valore=", riga[8] as string);
            }

            if (ReplaceString("InfoAggiuntive_Chiave=", riga[9] as string) != "")                // 9
            {
                TokenReq.infoAggiuntive = new info[1];
                TokenReq.infoAggiuntive[0] = new info();
                if (ReplaceString("InfoAggiuntive_Chiave=", riga[9] as string) != "")
                    TokenReq.infoAggiuntive[0].chiave = ReplaceString("InfoAggiuntive_Chiave=", riga[9] as string);
                if (ReplaceString("InfoAggiuntive_Valore=", riga[10] as string) != "")       // 10
                    TokenReq.infoAggiuntive[0].valore = ReplaceString("InfoAggiuntive_Valore=", riga[10] as string);
            }


            myClientFactory = new WsLib.WsClientFactory(GWSTipoChiamata);
            myClient = myClientFactory.wsCheckTokenClient(GUserName, GPassword, GSessionId);

            try
            {
                // The whole request object is sent. Fields left unset above, such as a missing
                // identificativo, go out in whatever default state the generated type has.
                CheckTokenRes mresult = myClient.checkToken(TokenReq);

                string mresultstr = "[" + GTipoWS.ToString() + "]" + "\r\n";
                mresultstr += "CodEsito=" + mresult.codEsito + "\r\n";

                // The [INFOTOKEN] section appears only when the reply carries infoToken. The two
                // validity dates are written with the default string conversion of their type.
                if (mresult.infoToken != null)
                {
                    mresultstr += "[INFOTOKEN]" + "\r\n";
                    mresultstr += "Stato=" + mresult.infoToken.stato + "\r\n";
                    mresultstr += "Descrizione=" + mresult.infoToken.descrizione + "\r\n";
                    mresultstr += "DataInizioValidita=" + mresult.infoToken.dataInizioValidita  + "\r\n";
                    mresultstr += "DataFineValidita=" + mresult.infoToken.dataFineValidita + "\r\n";
                }

                // Each non-null message gets its own section numbered by its array index. Null
                // entries are skipped but still use up an index: entries [a, null, b] produce
                // COMUNICAZIONI0 and COMUNICAZIONI2.
                if (mresult.comunicazioni != null)
                {
                    // On a one-dimensional array, GetLength(0) equals Length.
                    for (int i = 0; i < mresult.comunicazioni.GetLength(0); i++)
                    {
                        if (mresult.comunicazioni[i] != null)
                        {
                            mresultstr += "[COMUNICAZIONI" + i + "]" + "\r\n";
                            mresultstr += "Codice=" + mresult.comunicazioni[i].codice + "\r\n";
                            mresultstr += "Messaggio=" + mresult.comunicazioni[i].messaggio + "\r\n";

                        }
                    }
                }

                // Errors follow the same numbering rule as the messages. Each error writes
                // TipoErrore, CodEsito and DescrEsito, so CodEsito can appear more than once in
                // the output.
                if (mresult.errori != null)
                {
                    for (int i = 0; i < mresult.errori.GetLength(0); i++)
                    {
                        if (mresult.errori[i] != null)
                        {
                            mresultstr += "[ERRORI" + i + "]" + "\r\n";
                            mresultstr += "TipoErrore=" + mresult.errori[i].tipoErrore + "\r\n";
                            mresultstr += "CodEsito=" + mresult.errori[i].codEsito + "\r\n";
                            mresultstr += "DescrEsito=" + mresult.errori[i].descrEsito + "\r\n";

                        }
                    }
                }
                // InfoAutore runs after every section has been appended, so whatever it
                // contributes comes after the error sections.
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();

            }
            catch (System.TimeoutException ex)
            {
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (FaultException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {

                // The stack trace is added here too, as in the other methods'
                // CommunicationException handlers.
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }

        }


        /// <summary>
        /// Builds a CreateAuthReq from fixed input lines and sends it through create. The positions
        /// are 0 user id, 1-2 identificativo, 3 CfUtente, 4 to 9 the region, ASL/AO, SSA and
        /// structure codes with contesto and applicazione, 10-11 opzioni, 12-13 infoAggiuntive.
        /// </summary>
        static private void CreateAuth()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

            ArrayList riga = new ArrayList();
            CreateAuthReq AuthReq;
            WsLib.WsClientFactory myClientFactory;
            // This uses the same authentication client type as CheckToken, obtained through
            // wsCreateAuthClient instead of wsCheckTokenClient.
            authenticationserviceporttypeClient myClient;

            if (File.Exists(GPathFile + @"\" + GFileNameWSInput))
            {
                StreamReader fi = new StreamReader(GPathFile + @"\" + GFileNameWSInput);
                string line = "";
                while (line != null)
                {
                    line = fi.ReadLine();

                    if (line != null)
                    {
                        riga.Add(line);
                    }
                }
                fi.Close();
            }

            AuthReq = new CreateAuthReq();



            AuthReq.userId = ReplaceString("UserId=", riga[0] as string);                // 0	
            AuthReq.userId = AuthReq.userId.Trim();

            if (ReplaceString("Identificativo_Tipo=", riga[1] as string) != "")                // 1
            {
                AuthReq.identificativo = new identificativo();
                if (ReplaceString("Identificativo_Tipo=", riga[1] as string) != "")
                    AuthReq.identificativo.tipo = ReplaceString("Identificativo_Tipo=", riga[1] as string);
                if (ReplaceString("Identificativo_Valore=", riga[2] as string) != "")              // 2
                    AuthReq.identificativo.valore = ReplaceString("Identificativo_Valore=", riga[2] as string);
            }

            AuthReq.cfUtente = ReplaceString("CfUtente=", riga[3] as string);                // 3
            AuthReq.cfUtente = AuthReq.cfUtente.Trim();

            AuthReq.codRegione = ReplaceString("CodRegione=", riga[4] as string);                // 4
            AuthReq.codRegione = AuthReq.codRegione.Trim();

            AuthReq.codAslAo = ReplaceString("CodAslAo=", riga[5] as string);                // 5
            AuthReq.codAslAo = AuthReq.codAslAo.Trim();

            AuthReq.codSsa = ReplaceString("CodSsa=", riga[6] as string);                // 6
            AuthReq.codSsa = AuthReq.codSsa.Trim();

            AuthReq.codiceStruttura = ReplaceString("CodiceStruttura=", riga[7] as string);                // 7
            AuthReq.codiceStruttura = AuthReq.codiceStruttura.Trim();

            AuthReq.contesto = ReplaceString("Contesto=", riga[8] as string);                // 8
            AuthReq.contesto = AuthReq.contesto.Trim();

            AuthReq.applicazione = ReplaceString("Applicazione=", riga[9] as string);                // 9
            AuthReq.applicazione = AuthReq.applicazione.Trim();

            if (ReplaceString("Opzioni_Chiave=", riga[10] as string) !="")                // 10
            {
                AuthReq.opzioni = new opzione[1];
                AuthReq.opzioni[0] = new opzione();
                if (ReplaceString("Opzioni_Chiave=", riga[10] as string) !="")
                    AuthReq.opzioni[0].chiave = ReplaceString("Opzioni_Chiave=", riga[10] as string);
                if (ReplaceString("Opzioni_Valore=", riga[11] as string) != "")              // 11
                    AuthReq.opzioni[0].valore = ReplaceString("Opzioni_Valore=", riga[11] as string);
            }

            if (ReplaceString("InfoAggiuntive_Chiave=", riga[12] as string) != "")                // 12
            {
                AuthReq.infoAggiuntive = new info[1];
                AuthReq.infoAggiuntive[0] = new info();
                if (ReplaceString("InfoAggiuntive_Chiave=", riga[12] as string) !="")
                    AuthReq.infoAggiuntive[0].chiave = ReplaceString("InfoAggiuntive_Chiave=", riga[12] as string);
                if (ReplaceString("InfoAggiuntive_Valore=", riga[13] as string) != "")       // 13
                    AuthReq.infoAggiuntive[0].valore = ReplaceString("InfoAggiuntive_Valore=", riga[13] as string);
            }


            myClientFactory = new WsLib.WsClientFactory(GWSTipoChiamata);
            myClient = myClientFactory.wsCreateAuthClient(GUserName, GPassword, GSessionId);

            try
            {
                // The call is create on the authentication client, and its reply type is
                // CreateAuthRes rather than CheckTokenRes.
                CreateAuthRes mresult = myClient.create(AuthReq);

                string mresultstr = "[" + GTipoWS.ToString() + "]" + "\r\n";
                mresultstr += "CodEsito=" + mresult.codEsito + "\r\n";

                // When the reply carries info, its chiave is written under the key Stato and its
                // valore under Descrizione, inside an [INFOCREATE] section.
                if (mresult.info != null)
                {
                    mresultstr += "[INFOCREATE]" + "\r\n";
                    mresultstr += "Stato=" + mresult.info.chiave + "\r\n";
                    mresultstr += "Descrizione=" + mresult.info.valore + "\r\n";
                }

                // Messages and errors are numbered by array index, with null entries skipped, the
                // same way as in CheckToken.
                if (mresult.comunicazioni != null)
                {
                    for (int i = 0; i < mresult.comunicazioni.GetLength(0); i++)
                    {
                        if (mresult.comunicazioni[i] != null)
                        {
                            mresultstr += "[COMUNICAZIONI" + i + "]" + "\r\n";
                            mresultstr += "Codice=" + mresult.comunicazioni[i].codice + "\r\n";
                            mresultstr += "Messaggio=" + mresult.comunicazioni[i].messaggio + "\r\n";

                        }
                    }
                }

                if (mresult.errori != null)
                {
                    for (int i = 0; i < mresult.errori.GetLength(0); i++)
                    {
                        if (mresult.errori[i] != null)
                        {
                            mresultstr += "[ERRORI" + i + "]" + "\r\n";
                            mresultstr += "TipoErrore=" + mresult.errori[i].tipoErrore + "\r\n";
                            mresultstr += "CodEsito=" + mresult.errori[i].codEsito + "\r\n";
                            mresultstr += "DescrEsito=" + mresult.errori[i].descrEsito + "\r\n";

                        }
                    }
                }
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                // As in the other methods, disposal follows the file write, so a failure while
                // writing leaves the factory undisposed as the exception propagates.
                myClientFactory.Dispose();

            }
            catch (System.TimeoutException ex)
            {
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (FaultException ex)
            {

                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {

                // The message and stack trace are joined with no separator, like the other
                // CommunicationException handlers.
                string mresultstr = "[BLOCCO]" + "\r\n";
                mresultstr += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                mresultstr = InfoAutore(mresultstr);

                StreamWriter outputFile = new StreamWriter(GPathFile + @"\" + GFileNameWSOutput);
                outputFile.WriteLine(mresultstr);
                outputFile.Close();

                myClientFactory.Dispose();
            }

        }
    }
}
