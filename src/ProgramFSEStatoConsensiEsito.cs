/*
 * Two routines each read a key=value request file line by line, fill a web service request object,
 * call the service through a client built by WsClientFactory, and write the reply as an INI-style
 * text file with one section per block. Both use the same static fields of Program: the input and
 * output file names under GPathFile, the CNS serial number and PIN parsed from the first two input
 * lines, and the user name, password and session id passed to the factory. Each routine first sets
 * process-wide TLS and certificate-validation settings, so these also govern any later HTTPS call
 * in the process. A failed client build or a caught service exception produces a [BLOCCO] section
 * with a message instead of the reply. Every path writes the output file except an empty result
 * from CriptaOpenSSL, which returns before anything is written.
 */
namespace ConsoleApplication1
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Security.Cryptography.X509Certificates;
    using WsLib;

    using WsLib.wsFSEStatoConsensi;
    using WsLib.wsFSEEsitoCaricamentoDocumento;
    
    partial class Program
    {

        #region Legge quesito paziente
        
        /// <summary>
        /// Reads thirteen positional input lines into a StatoConsensiRichiesta, calls statoConsensi
        /// and writes the outcome, the consent list and any error list to the output file.
        /// </summary>
        private static void FSEStatoConsensi()
        {
            //Forza il protocollo SSL a TLS e' necessario perché sono state disabilitate 
            //le vecchie versioni di protocollo
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The callback ignores its first three arguments and accepts a server certificate only
            // when the SSL policy errors are None; like the protocol setting above, it is static
            // and applies to the whole process.
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => d == SslPolicyErrors.None;

            // lettura da file del messaggio di richiesta
            ArrayList aStr = new ArrayList();
            // When the input file is missing the list stays empty, and the first indexing below
            // throws ArgumentOutOfRangeException; the same happens if the file has fewer than
            // thirteen lines.
            if (File.Exists(GPathFile+"\\"+GFileNameWSInput))                  
            {
                StreamReader objReader = new StreamReader(GPathFile+"\\"+GFileNameWSInput);
                string strLine = "";
                while (strLine != null)
                {
                    strLine = objReader.ReadLine();
                    if (strLine != null)
                    {
                        // Every line is kept, blank ones included, because the values below are
                        // taken by index and a dropped line would shift every later field.
                        aStr.Add(strLine);
                    }
                }
                objReader.Close();
            }


            StatoConsensiRichiesta statoConsensiRichiesta = new StatoConsensiRichiesta();
           
            
            // The CNS serial number and PIN go into shared static fields rather than the request,
            // because the client factory reads them below; they must be set before the client is
            // built.
            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", aStr[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", aStr[1] as string);

                
            // From here each field comes from a fixed index: 2 user, 3 PIN, 4 organisation id, 5
            // structure, 6 organisation description, 7 role, 8 operating context, 9 parent or
            // guardian id, 10 taking in charge, 11 activity type, 12 patient id.
            statoConsensiRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", aStr[2] as string);
            statoConsensiRichiesta.pinCode = ReplaceString("PinCode=", aStr[3] as string);
            // Trimming happens before the length test below, so a PIN read as " 1234567890 "
            // counts as ten characters.
            statoConsensiRichiesta.pinCode=statoConsensiRichiesta.pinCode.Trim();
            // Only a PIN whose trimmed length is 10 goes through
            // CriptaOpenSSL; any other length is sent as typed, trimmed.
            if (statoConsensiRichiesta.pinCode.Length == 10)
            {
                statoConsensiRichiesta.pinCode = CriptaOpenSSL(statoConsensiRichiesta.pinCode);
                if (statoConsensiRichiesta.pinCode == "")
                {
                    // An empty result from CriptaOpenSSL ends the method at once, before the
                    // client is built and without writing any output file.
                    return;
                }
            }
            statoConsensiRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", aStr[4] as string);
                
            statoConsensiRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", aStr[5] as string);
            statoConsensiRichiesta.DescrizioneOrganizzazione = ReplaceString("DescrizioneOrganizzazione=", aStr[6] as string);
            statoConsensiRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", aStr[7] as string);
            statoConsensiRichiesta.ContestoOperativo = ReplaceString("ContestoOperativo=", aStr[8] as string);
            statoConsensiRichiesta.IdentificativoAssistitoGenitoreTutore = ReplaceString("IdentificativoAssistitoGenitoreTutore=", aStr[9] as string);

            statoConsensiRichiesta.PresaInCarico = ReplaceString("PresaInCarico=", aStr[10] as string);

            statoConsensiRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", aStr[11] as string);
            statoConsensiRichiesta.IdentificativoAssistitoConsenso = ReplaceString("IdentificativoAssistitoConsenso=", aStr[12] as string);
                
                
 
            // The factory is built from GWSTipoChiamata and then asked for the consent client with
            // the shared credentials, the CNS values parsed above and the session id.
            var wsFactory = new WsClientFactory(GWSTipoChiamata);
            var client = wsFactory.wsFSEStatoConsensiClient(GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);


            // A null client is reported as a missing or invalid certificate private key, written
            // as a [BLOCCO] section, and the service is not called.
            if (client == null)
            {
                string strTesto = "[BLOCCO]\r\n";
                strTesto = strTesto + "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";


                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile+"\\"+GFileNameWSOutput);               
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                return;
            }

            try
            {
                // The call may throw TimeoutException, FaultException or CommunicationException,
                // each handled below; the FaultException handler must stay ahead of the
                // CommunicationException one because FaultException derives from it and the
                // compiler rejects a catch that can never be reached.
                StatoConsensiRicevuta statoConsensiRicevuta = client.statoConsensi(statoConsensiRichiesta);
                
                // The section name comes from GTipoWS, so the reader of the output file sees which
                // service answered.
                string strTesto = "[" + GTipoWS.ToString() + "]\r\n";
                strTesto = strTesto + "Esito=" + statoConsensiRicevuta.Esito + "\r\n";
                // Only the success code "0000" adds the patient id, the two notice ids and the
                // consent list; any other code leaves just Esito plus the error list below.
                if (statoConsensiRicevuta.Esito == "0000")
                {
                    strTesto = strTesto + "IdentificativoAssistitoConsenso=" + statoConsensiRicevuta.IdentificativoAssistitoConsenso + "\r\n";
                    strTesto = strTesto + "IdentificativoInformativaConsensi=" + statoConsensiRicevuta.IdentificativoInformativaConsensi + "\r\n";
                    strTesto = strTesto + "IdentificativoInformativaCorrente=" + statoConsensiRicevuta.IdentificativoInformativaCorrente + "\r\n";
                    if (statoConsensiRicevuta.ListaConsensi != null)
                    {
                        // Section numbers follow the array index even when null entries are
                        // skipped, so entries [a, null, c] give LISTACONSENSI0 and LISTACONSENSI2
                        // with a gap.
                        for (int index = 0; index < statoConsensiRicevuta.ListaConsensi.GetLength(0); index++)
                        {
                            if (statoConsensiRicevuta.ListaConsensi[index] != null)
                            {
                                strTesto = strTesto + "[LISTACONSENSI" + index.ToString() + "]\r\n";
                                strTesto = strTesto + "CodiceConsenso=" + statoConsensiRicevuta.ListaConsensi[index].CodiceConsenso + "\r\n";
                                strTesto = strTesto + "ValoreConsenso=" + statoConsensiRicevuta.ListaConsensi[index].ValoreConsenso + "\r\n";
                                if (statoConsensiRicevuta.ListaConsensi[index].Data != "" && statoConsensiRicevuta.ListaConsensi[index].Data != null)
                                {
                                    // Data is read as a compact timestamp of at least fourteen
                                    // characters: "YYYYMMDDhhmmss" becomes "YYYY-MM-DD hh:mm:ss";
                                    // a non-empty value shorter than fourteen characters makes
                                    // Substring throw ArgumentOutOfRangeException, which none of
                                    // the handlers below catches.
                                    strTesto = strTesto + "Data=" + statoConsensiRicevuta.ListaConsensi[index].Data.Substring(0, 4) + "-" + statoConsensiRicevuta.ListaConsensi[index].Data.Substring(4, 2) + "-" + statoConsensiRicevuta.ListaConsensi[index].Data.Substring(6, 2)
                                    + " " + statoConsensiRicevuta.ListaConsensi[index].Data.Substring(8, 2) + ":" + statoConsensiRicevuta.ListaConsensi[index].Data.Substring(10, 2) + ":" + statoConsensiRicevuta.ListaConsensi[index].Data.Substring(12, 2) + "\r\n";
                                }
                                else
                                {
                                    // A null or empty date still writes the key with no value, so
                                    // every consent section has the same set of keys.
                                    strTesto = strTesto + "Data=\r\n";
                                }
                                
                                strTesto = strTesto + "Note=" + statoConsensiRicevuta.ListaConsensi[index].Note + "\r\n";
                            }
                        }

                    }
                }
                

                // Errors are written whatever the Esito code, so a success reply can also carry
                // ELENCOERRORI sections.
                if (statoConsensiRicevuta.ElencoErrori != null)
                {
                     for (int index = 0; index < statoConsensiRicevuta.ElencoErrori.GetLength(0); index++)
                     {
                        if (statoConsensiRicevuta.ElencoErrori[index] != null)
                        {
                            strTesto = strTesto + "[ELENCOERRORI" + index.ToString() + "]\r\n";
                            strTesto = strTesto + "CodiceEsito=" + statoConsensiRicevuta.ElencoErrori[index].codEsito + "\r\n";
                            strTesto = strTesto + "Esito=" + statoConsensiRicevuta.ElencoErrori[index].esito + "\r\n";
                            strTesto = strTesto + "TipoErrore=" + statoConsensiRicevuta.ElencoErrori[index].tipoErrore + "\r\n";
                            strTesto = strTesto + "Fonte=" + statoConsensiRicevuta.ElencoErrori[index].fonte + "\r\n";
                        }
                     }
                }
                
               
                    
                // InfoAutore receives the finished text, after every section has been appended.
                strTesto = InfoAutore(strTesto);

                // StreamWriter with a path replaces any existing output file, so each run leaves
                // only its own result.
                StreamWriter objWriter1 = new StreamWriter(GPathFile+"\\"+GFileNameWSOutput);               
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();

            }

            catch (TimeoutException ex)
            {
                string strTesto = "[BLOCCO]\r\n";
                strTesto = strTesto + "Messaggio=" + ex.Message + "\r\n";
                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();
            }

            catch (FaultException ex)
            {
                string strTesto = "[BLOCCO]\r\n";
                strTesto = strTesto + "Messaggio=" + ex.Message + "\r\n";
                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();
            }

            catch (CommunicationException ex)
            {
                string strTesto = "[BLOCCO]\r\n";
                // Only this handler appends the stack trace, joined to the message with no
                // separator.
                strTesto = strTesto + "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();
            }

        
        }



        /// <summary>
        /// Reads ten positional input lines into an EsitoCaricamentoDocumentoRichiesta, calls
        /// esitoCaricamentoDocumento and writes the upload outcome for each document plus any error
        /// list, along the same flow as FSEStatoConsensi.
        /// </summary>
        private static void FSEEsitoCaricamentoDocumento()
        {
            //Forza il protocollo SSL a TLS e' necessario perché sono state disabilitate 
            //le vecchie versioni di protocollo
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => d == SslPolicyErrors.None;

            // lettura da file del messaggio di richiesta
            ArrayList aStr = new ArrayList();
            // The input must have at least ten lines; a missing file or a shorter one makes the
            // indexing below throw ArgumentOutOfRangeException.
            if (File.Exists(GPathFile+"\\"+GFileNameWSInput))
            {
                StreamReader objReader = new StreamReader(GPathFile+"\\"+GFileNameWSInput);
                string strLine = "";
                while (strLine != null)
                {
                    strLine = objReader.ReadLine();
                    if (strLine != null)
                    {
                        aStr.Add(strLine);
                    }
                }
                objReader.Close();
            }

            EsitoCaricamentoDocumentoRichiesta esitoCaricamentoDocumentoRichiesta = new EsitoCaricamentoDocumentoRichiesta();

            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", aStr[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", aStr[1] as string);

            esitoCaricamentoDocumentoRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", aStr[2] as string);

            esitoCaricamentoDocumentoRichiesta.pinCode = ReplaceString("PinCode=", aStr[3] as string);
            esitoCaricamentoDocumentoRichiesta.pinCode = esitoCaricamentoDocumentoRichiesta.pinCode.Trim();
            // Same rule as in the consent routine: only a trimmed ten-character PIN is passed to
            // CriptaOpenSSL, and an empty result ends the method with no output file.
            if (esitoCaricamentoDocumentoRichiesta.pinCode.Length == 10)
            {
                esitoCaricamentoDocumentoRichiesta.pinCode = CriptaOpenSSL(esitoCaricamentoDocumentoRichiesta.pinCode);
                if (esitoCaricamentoDocumentoRichiesta.pinCode == "")
                {
                    return;
                }
            }
            esitoCaricamentoDocumentoRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", aStr[4] as string);

            esitoCaricamentoDocumentoRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", aStr[5] as string);
            esitoCaricamentoDocumentoRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", aStr[6] as string);
            // Only one temporary document id can be sent; when its line yields an empty value the
            // array is not created and the property keeps whatever the request object started
            // with.
            if (ReplaceString("IdentificativiTemporaneiDocumenti=", aStr[7] as string) != "")
            {
                esitoCaricamentoDocumentoRichiesta.IdentificativiTemporaneiDocumenti = new string[1];
                esitoCaricamentoDocumentoRichiesta.IdentificativiTemporaneiDocumenti[0] = ReplaceString("IdentificativiTemporaneiDocumenti=", aStr[7] as string);
            }
            if (ReplaceString("DataRicercaDA=", aStr[8] as string) != "" && ReplaceString("DataRicercaA=", aStr[9] as string) != "")
            {
                esitoCaricamentoDocumentoRichiesta.DataRicercaDA = ReplaceString("DataRicercaDA=", aStr[8] as string);
                esitoCaricamentoDocumentoRichiesta.DataRicercaA = ReplaceString("DataRicercaA=", aStr[9] as string);
            }
           
            var wsFactory = new WsClientFactory(GWSTipoChiamata);
            var client = wsFactory.wsFSEEsitoCaricamentoDocumentoClient(GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);


            // As in the consent routine, a null client writes the certificate message and returns
            // without calling the service.
            if (client == null)
            {
                string strTesto = "[BLOCCO]\r\n";
                strTesto = strTesto + "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";


                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile+"\\"+GFileNameWSOutput);              
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                return;
            }

            try
            {
                EsitoCaricamentoDocumentoRicevuta esitoCaricamentoDocumentoRicevuta = client.esitoCaricamentoDocumento(esitoCaricamentoDocumentoRichiesta);

                string strTesto = "[" + GTipoWS.ToString() + "]\r\n";
                strTesto = strTesto + "Esito=" + esitoCaricamentoDocumentoRicevuta.Esito + "\r\n";
                // OpzioniResponse is written only when the reply includes it, so the key can be
                // absent from the output.
                if (esitoCaricamentoDocumentoRicevuta.OpzioniResponse != null)
                {

                    strTesto = strTesto + "OpzioniResponse=" + esitoCaricamentoDocumentoRicevuta.OpzioniResponse?.ToString() + "\r\n";
                }
                // Per-document results are listed only for the success code "0000" with a non-null
                // result array.
                if (esitoCaricamentoDocumentoRicevuta.Esito == "0000" && esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento != null)
                {

                    for (int index = 0; index < esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento.GetLength(0); index++)
                    {
                        if (esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento[index] != null)
                        {
                            // These section names keep mixed case, unlike the upper-case
                            // LISTACONSENSI and ELENCOERRORI names, and like them they follow the
                            // array index, so skipped null entries leave gaps.
                            strTesto = strTesto + "[EsitoCaricamentoDocumento" + index.ToString() + "]\r\n";
                            strTesto = strTesto + "IdentificativoDocumento=" + esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento[index].IdentificativoDocumento + "\r\n";
                            strTesto = strTesto + "IdentificativoTemporaneoDocumento=" + esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento[index].IdentificativoTemporaneoDocumento + "\r\n";
                            strTesto = strTesto + "StatoElaborazione=" + esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento[index].StatoElaborazione + "\r\n";
                            strTesto = strTesto + "MotivazioneScarto=" + esitoCaricamentoDocumentoRicevuta.EsitoCaricamentoDocumento[index].MotivazioneScarto + "\r\n";     
                        }
                    }
                }
                

                // As in the consent routine, error sections are appended for any Esito code.
                if (esitoCaricamentoDocumentoRicevuta.ElencoErrori != null)
                {
                    for (int index = 0; index < esitoCaricamentoDocumentoRicevuta.ElencoErrori.GetLength(0); index++)
                    {
                        if (esitoCaricamentoDocumentoRicevuta.ElencoErrori[index] != null)
                        {
                            strTesto = strTesto + "[ELENCOERRORI" + index.ToString() + "]\r\n";
                            strTesto = strTesto + "CodiceEsito=" + esitoCaricamentoDocumentoRicevuta.ElencoErrori[index].codEsito + "\r\n";
                            strTesto = strTesto + "Esito=" + esitoCaricamentoDocumentoRicevuta.ElencoErrori[index].esito + "\r\n";
                            strTesto = strTesto + "TipoErrore=" + esitoCaricamentoDocumentoRicevuta.ElencoErrori[index].tipoErrore + "\r\n";
                            strTesto = strTesto + "Fonte=" + esitoCaricamentoDocumentoRicevuta.ElencoErrori[index].fonte + "\r\n";
                        }
                    }
                }



                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile+"\\"+GFileNameWSOutput);               
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                // The factory is disposed only after the output file has been written and closed.
                wsFactory.Dispose();

            }

            catch (TimeoutException ex)
            {
                string strTesto = "[BLOCCO]\r\n";
                strTesto = strTesto + "Messaggio=" + ex.Message + "\r\n";
                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();
            }

            catch (FaultException ex)
            {
                string strTesto = "[BLOCCO]\r\n";
                strTesto = strTesto + "Messaggio=" + ex.Message + "\r\n";
                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();
            }

            catch (CommunicationException ex)
            {
                string strTesto = "[BLOCCO]\r\n";
                // As in the consent routine, the stack trace is appended directly after the
                // message.
                strTesto = strTesto + "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                strTesto = InfoAutore(strTesto);

                StreamWriter objWriter1 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                objWriter1.WriteLine(strTesto);
                objWriter1.Close();
                wsFactory.Dispose();
            }


        }
        #endregion
    }

}
