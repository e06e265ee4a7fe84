/*
 * Four static methods of Program each turn a positional key=value text file into a SOAP request,
 * call a web service through a client built by WsClientFactory, and write the reply as a sectioned
 * text file. Each method follows the same order: set process-wide TLS settings, read
 * GPathFile\GFileNameWSInput line by line, fill request fields by line position, pass a PIN of a
 * set length through CriptaOpenSSL, call the service, then overwrite GPathFile\GFileNameWSOutput.
 * They share static fields for paths, credentials, session id and call type. Handled failures
 * become a single [BLOCCO] section instead of the receipt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WsLib;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using WsLib.wsInvioPrescritto;
using System.ServiceModel;
using wsEsitoInvioDatiSpesa730 = WsLib.wsEsitoInvioDatiSpesa730;
using wsInvioTelematicoSpeseSanitarie730 = WsLib.wsInvioTelematicoSpeseSanitarie730;
using wsInterrogaNREUtilizzati = WsLib.wsInterrogaNREUtilizzati;

namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// Builds a prescription request from a fixed-layout input file with repeating 20-line
        /// detail blocks, sends it, and writes the receipt, any errors and communications, and a
        /// saved PDF reminder when one is returned.
        /// </summary>
        private static void InviaPrescritto()
        {

            // Both settings are static on ServicePointManager, so they apply to every later HTTPS
            // connection in the process, not only this call. Each of the four methods sets them
            // again before its own call.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when the platform reported no
            // SslPolicyErrors. Any name mismatch, chain problem or missing certificate makes it
            // return false, and the TLS handshake then fails.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                return (errors == SslPolicyErrors.None);
            };


            // Holds the input lines in file order. Fields are taken by position, not looked up by
            // key, so the file must keep the exact line order read below.
            ArrayList FileArray = new ArrayList();

            //leggo il file di testo che ci viene passato qui
            if(File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                // When the input file is absent, this block is skipped and the list stays empty.
                StreamReader FileRead = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String TmpStr = "";
                // TmpStr starts as an empty string only so that the loop is entered. ReadLine
                // returns null at end of file, which both ends the loop and keeps null out of the
                // list. Empty lines are kept, so a blank value still holds its position.
                while(TmpStr != null)
                {
                    TmpStr = FileRead.ReadLine();
                    if (TmpStr != null)
                    {
                        FileArray.Add(TmpStr);
                    }
                }
                FileRead.Close();
            }

            // The header fields come from indices 0 to 6 and 9 to 37. Indices 7 and 8 are not read
            // by this method, and the detail blocks start at index 38, so the file needs at least
            // 38 lines.
            WsLib.wsInvioPrescritto.InvioPrescrittoRichiesta InvioPrescritto = new WsLib.wsInvioPrescritto.InvioPrescrittoRichiesta();

            // Each value is obtained by passing its expected key and the line at that position to
            // ReplaceString. The key text does not select the line; only the index does.
            InvioPrescritto.pinCode = ReplaceString("PinCode=", FileArray[0] as string);

            //elimino eventuali spazi
            InvioPrescritto.pinCode = InvioPrescritto.pinCode.Trim();
            // A trimmed PIN whose length is 10 goes through CriptaOpenSSL;
            // any other length is sent exactly as read. An empty result from CriptaOpenSSL ends
            // the method, and this method then writes no output file.
            if (InvioPrescritto.pinCode.Length == 10)
            {
                InvioPrescritto.pinCode = CriptaOpenSSL(InvioPrescritto.pinCode);
                if (InvioPrescritto.pinCode == "")
                {
                    return;
                }

            }
            // The two doctor codes are trimmed. The region, ASL, structure and specialisation
            // codes that follow are stored exactly as ReplaceString returned them.
            InvioPrescritto.cfMedico1 = ReplaceString("CfMedico1=", FileArray[1] as string);
            InvioPrescritto.cfMedico1 = InvioPrescritto.cfMedico1.Trim();
            InvioPrescritto.cfMedico2 = ReplaceString("CfMedico2=", FileArray[2] as string);
            InvioPrescritto.cfMedico2 = InvioPrescritto.cfMedico2.Trim();
            InvioPrescritto.codRegione = ReplaceString("CodRegione=", FileArray[3] as string);
            InvioPrescritto.codASLAo = ReplaceString("CodASLAo=", FileArray[4] as string);
            InvioPrescritto.codStruttura = ReplaceString("CodStruttura=", FileArray[5] as string);
            InvioPrescritto.codSpecializzazione = ReplaceString("CodSpecializzazione=", FileArray[6] as string);
            InvioPrescritto.nre = ReplaceString("Nre=", FileArray[9] as string);
            InvioPrescritto.tipoRic = ReplaceString("TipoRic=", FileArray[10] as string);
            InvioPrescritto.codiceAss = ReplaceString("CodiceAss=", FileArray[11] as string);

            InvioPrescritto.codiceAss = InvioPrescritto.codiceAss.Trim();
            // This follows the PIN rule with a different length. A trimmed value of exactly 16
            // characters goes through CriptaOpenSSL, and any other length is sent unchanged. An
            // empty result returns before the service call, so no output file is written.
            if (InvioPrescritto.codiceAss.Length == 16)
            {
                InvioPrescritto.codiceAss = CriptaOpenSSL(InvioPrescritto.codiceAss);
                if (InvioPrescritto.codiceAss == "")
                {
                    return;
                }
            }

            InvioPrescritto.cognNome = ReplaceString("CognNome=", FileArray[12] as string);
            InvioPrescritto.indirizzo = ReplaceString("Indirizzo=", FileArray[13] as string);
            InvioPrescritto.oscuramDati = ReplaceString("OscuramDati=", FileArray[14] as string);
            InvioPrescritto.numTessSasn = ReplaceString("NumTessSasn=", FileArray[15] as string);
            InvioPrescritto.socNavigaz = ReplaceString("SocNavigaz=", FileArray[16] as string);
            InvioPrescritto.tipoPrescrizione = ReplaceString("TipoPrescrizione=", FileArray[17] as string);

            // ToUpper makes the test case-insensitive, so both "P" and "p" set GWSTipoServizio to
            // false. Any other value, an empty one included, sets it to true. The field is shared
            // static state and keeps this value after the method returns.
            GWSTipoServizio = InvioPrescritto.tipoPrescrizione.ToUpper() != "P";

            InvioPrescritto.ricettaInterna = ReplaceString("RicettaInterna=", FileArray[18] as string);
            InvioPrescritto.codEsenzione = ReplaceString("CodEsenzione=", FileArray[19] as string);
            InvioPrescritto.nonEsente = ReplaceString("NonEsente=", FileArray[20] as string);
            InvioPrescritto.reddito = ReplaceString("Reddito=", FileArray[21] as string);
            InvioPrescritto.codDiagnosi = ReplaceString("CodDiagnosi=", FileArray[22] as string);
            InvioPrescritto.descrizioneDiagnosi = ReplaceString("DescrizioneDiagnosi=", FileArray[23] as string);
            InvioPrescritto.dataCompilazione = ReplaceString("DataCompilazione=", FileArray[24] as string);
            InvioPrescritto.tipoVisita = ReplaceString("TipoVisita=", FileArray[25] as string);
            InvioPrescritto.dispReg = ReplaceString("DispReg=", FileArray[26] as string);
            InvioPrescritto.provAssistito = ReplaceString("ProvAssistito=", FileArray[27] as string);
            InvioPrescritto.aslAssistito = ReplaceString("AslAssistito=", FileArray[28] as string);
            InvioPrescritto.indicazionePrescr = ReplaceString("IndicazionePrescr=", FileArray[29] as string);
            InvioPrescritto.altro = ReplaceString("Altro=", FileArray[30] as string);
            InvioPrescritto.classePriorita = ReplaceString("ClassePriorita=", FileArray[31] as string);
            InvioPrescritto.statoEstero = ReplaceString("StatoEstero=", FileArray[32] as string);
            InvioPrescritto.istituzCompetente = ReplaceString("IstituzCompetente=", FileArray[33] as string);
            InvioPrescritto.numIdentPers = ReplaceString("NumIdentPers=", FileArray[34] as string);
            InvioPrescritto.numIdentTess = ReplaceString("NumIdentTess=", FileArray[35] as string);
            InvioPrescritto.dataNascitaEstero = ReplaceString("DataNascitaEstero=", FileArray[36] as string);
            InvioPrescritto.dataScadTessera = ReplaceString("DataScadTessera=", FileArray[37] as string);

            List<dettaglioPrescrizioneType> DettagliPrescrizioni = new List<WsLib.wsInvioPrescritto.dettaglioPrescrizioneType>();

            // LastRow is the index just before the current 20-line block. Fields are read at
            // LastRow plus 1 to 20, and LastRow advances by 20 after each block, so the first
            // block uses indices 38 to 57.
            int LastRow = 37;
            // The block count is the number of lines after index 37, divided by 20 with integer
            // division, so an incomplete last block is ignored. For example, 78 lines give (78 -
            // 38) / 20 = 2 blocks (indices 38-57 and 58-77). 77 lines give 39 / 20 = 1 block.
            for(int i=0; i< ((FileArray.Count - 38)/20)  ;i++)
            {
                dettaglioPrescrizioneType elem = new WsLib.wsInvioPrescritto.dettaglioPrescrizioneType();
                // GWSTipoServizio is false only for TipoPrescrizione "P". Then product rows
                // (offsets 1, 2, 5, 6) are read; otherwise the equivalence-group rows (3, 4, 7, 8,
                // 9 and 10) are read. The rows of the other kind
                // must still be present in the file, but they are ignored.
                if (GWSTipoServizio == false)
                {
                    elem.codProdPrest = ReplaceString("CodProdPrest=", FileArray[LastRow + 1] as string);
                    // Only the product code is trimmed in the detail. The descriptions and free
                    // text keep any surrounding spaces.
                    elem.codProdPrest = elem.codProdPrest.Trim();
                    elem.descrProdPrest = ReplaceString("DescrProdPrest=", FileArray[LastRow + 2] as string);
                    elem.testoLibero = ReplaceString("TestoLibero=", FileArray[LastRow + 5] as string);
                    elem.descrTestoLiberoNote = ReplaceString("DescrTestoLiberoNote=", FileArray[LastRow + 6] as string);
                }
                else
                {
                    elem.codGruppoEquival = ReplaceString("CodGruppoEquival=", FileArray[LastRow + 3] as string);
                    elem.descrGruppoEquival = ReplaceString("DescrGruppoEquival=", FileArray[LastRow + 4] as string);
                    elem.nonSost = ReplaceString("NonSost=", FileArray[LastRow + 7] as string);
                    elem.motivazNote = ReplaceString("MotivazNote=", FileArray[LastRow + 8] as string);
                    elem.codMotivazione = ReplaceString("CodMotivazione=", FileArray[LastRow + 9] as string);
                    elem.notaProd = ReplaceString("NotaProd=", FileArray[LastRow + 10] as string);
                }

                // Offsets 11 to 19 are read for every detail, whatever the prescription type.
                elem.quantita = ReplaceString("Quantita=", FileArray[LastRow+ 11] as string);
                elem.prescrizione1 = ReplaceString("Prescrizione1=", FileArray[LastRow + 12] as string);
                elem.prescrizione2 = ReplaceString("Prescrizione2=", FileArray[LastRow + 13] as string);
                elem.codCatalogoPrescr = ReplaceString("CodCatalogoPrescr=", FileArray[LastRow + 14] as string);
                elem.tipoAccesso = ReplaceString("TipoAccesso=", FileArray[LastRow + 15] as string);
                elem.numeroNota = ReplaceString("NumeroNota=", FileArray[LastRow + 16] as string);
                elem.condErogabilita = ReplaceString("CondErogabilita=", FileArray[LastRow + 17] as string);
                elem.approprPrescrittiva = ReplaceString("ApproprPrescrittiva=", FileArray[LastRow + 18] as string);
                elem.patologia = ReplaceString("Patologia=", FileArray[LastRow + 19] as string);

                // The same line is passed to ReplaceString twice. numsedute is assigned only when
                // the value is non-empty; otherwise the property stays as the new object had it,
                // instead of being set to an empty string.
                if (ReplaceString("NumeroSedute=", FileArray[LastRow + 20] as string) != "")
                {
                    elem.numsedute = ReplaceString("NumeroSedute=", FileArray[LastRow + 20] as string);
                }
                DettagliPrescrizioni.Add(elem);
                LastRow = LastRow + 20;
            }
            // With no complete block this becomes an empty array, and the request is still sent.
            InvioPrescritto.ElencoDettagliPrescrizioni = DettagliPrescrizioni.ToArray();

            // endpoint chiamata invio
            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);
            // The factory is built from GWSTipoChiamata and creates the client from the stored
            // user name, password and session id. This creation is outside the try, so only the
            // call and the output writing fall under the three catch blocks.
            invioPrescrittoPTClient client = wsClientFactory.wsInvioPrescrittoClient(GUserName, GPassword, GSessionId);
            try
            {                
                // This is the only service call. Everything after it turns the receipt into
                // INI-style text, where each [SECTION] header is followed by Key=Value lines
                // ending in CR LF.
                InvioPrescrittoRicevuta Ricevuta = client.invioPrescritto(InvioPrescritto);

                // The first section is named after GTipoWS and holds the receipt's top-level
                // fields. A null field concatenates as an empty string, so its key is still
                // written.
                string Outputstring = "[" + GTipoWS.ToString() + "]\r\n";
                Outputstring = Outputstring + "Nre=" + Ricevuta.nre + "\r\n";
                Outputstring = Outputstring + "CodAutenticazione=" + Ricevuta.codAutenticazione + "\r\n";
                Outputstring = Outputstring + "DataInserimento=" + Ricevuta.dataInserimento + "\r\n";
                Outputstring = Outputstring + "CodEsitoInserimento=" + Ricevuta.codEsitoInserimento + "\r\n";

                if (Ricevuta.ElencoErroriRicette != null)
                {
                    // Sections are numbered by array index, and null entries are skipped without
                    // renumbering. For example, a three-entry array whose middle entry is null
                    // produces [ERRORI0] and [ERRORI2].
                    for (int i = 0; i < Ricevuta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (Ricevuta.ElencoErroriRicette[i] != null)
                        {
                            Outputstring = Outputstring + "[ERRORI" + i.ToString() + "]\r\n";
                            Outputstring = Outputstring + "CodEsito=" + Ricevuta.ElencoErroriRicette[i].codEsito + "\r\n";
                            Outputstring = Outputstring + "Esito=" + Ricevuta.ElencoErroriRicette[i].esito + "\r\n";
                            Outputstring = Outputstring + "ProgrPrescr=" + Ricevuta.ElencoErroriRicette[i].progPresc + "\r\n";
                            Outputstring = Outputstring + "TipoErrore=" + Ricevuta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                if (Ricevuta.ElencoComunicazioni != null)
                {
                    // Communications use their own numbering from 0, separate from the error
                    // sections, with the same rule for skipping nulls.
                    for (int i = 0; i < Ricevuta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (Ricevuta.ElencoComunicazioni[i] != null)
                        {
                            Outputstring = Outputstring + "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            Outputstring = Outputstring + "Codice=" + Ricevuta.ElencoComunicazioni[i].codice + "\r\n";
                            Outputstring = Outputstring + "Messaggio=" + Ricevuta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }
                // Both conditions must hold: flagPromemoria must be exactly the string "0" and the
                // PDF bytes must be present. If either fails, no PDF is saved and no PROMEMORIA
                // section appears.
                if(Ricevuta.flagPromemoria == "0") //ritorna flagPromemoria=0 se il servizio ha restituito il promemoria
                {
                    if(Ricevuta.pdfPromemoria != null)
                    {
                        // FileMode.Create overwrites any Promemoria.pdf left in the folder by an
                        // earlier call. One that cannot be written (still open) leaves the
                        // PROMEMORIA section out, and the receipt is written all the same.
                        try
                        {
                            using (BinaryWriter writer = new BinaryWriter(File.Open(GPathFile + "\\Promemoria.pdf", FileMode.Create)))
                            {
                                writer.Write(Ricevuta.pdfPromemoria);
                                // Close inside the using block is followed by Dispose when the
                                // block ends; disposing a closed BinaryWriter does nothing more.
                                writer.Close();
                                Outputstring = Outputstring + "[PROMEMORIA]\r\n";
                                Outputstring = Outputstring + "FlagPromemoria=" + Ricevuta.flagPromemoria + "\r\n";
                                // PromemoriaPdf holds the full path under GPathFile, the same path
                                // passed to File.Open above.
                                Outputstring = Outputstring + "PromemoriaPdf=" + GPathFile + "\\Promemoria.pdf" + "\r\n";
                            }
                        }
                        catch (IOException)
                        {
                        }
                    }
                }

                // InfoAutore gets the finished text and its return value replaces it. Every output
                // these methods write, receipt or [BLOCCO], goes through it just before writing.
                Outputstring = InfoAutore(Outputstring);

                // A StreamWriter opened with only a path overwrites any existing output file.
                // WriteLine adds one more line break after the final CR LF already in the text.
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileWrite.WriteLine(Outputstring);
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch(TimeoutException e)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own handler. Only a [BLOCCO] section with the exception message is written, with
                // no receipt sections.
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // before the CommunicationException one; in the reverse order the compiler rejects
                // it as unreachable. SOAP faults returned by the service end up here.
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (CommunicationException e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                // Only this handler appends the stack trace, placed right after the message with
                // no separator. The Messaggio value can therefore span several lines of the output
                // file.
                Outputstring = Outputstring + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
        }


        /// <summary>
        /// Reads nine positional lines and queries the NRE codes already used. Each returned record
        /// is written as a numbered [ELENCONRE] section, followed by any error and communication
        /// sections.
        /// </summary>
        private static void InterrogaNREUtilizzati()
        {
            // The same process-wide TLS settings are applied again, so this method does not rely
            // on another method having run first.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                return (errors == SslPolicyErrors.None);
            };

            ArrayList FileArray = new ArrayList();
            //leggo il file di testo che ci viene passato qui
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileRead = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String TmpStr = "";
                // This is the same read loop as in InviaPrescritto: every line, empty ones
                // included, keeps its position in the list.
                while (TmpStr != null)
                {
                    TmpStr = FileRead.ReadLine();
                    if (TmpStr != null)
                    {
                        FileArray.Add(TmpStr);
                    }
                }
                FileRead.Close();
            }

            // Only indices 0 to 8 are used; any further lines in the input are ignored.
            wsInterrogaNREUtilizzati.InterrogaNreUtilRichiesta Richiesta = new wsInterrogaNREUtilizzati.InterrogaNreUtilRichiesta();
            Richiesta.pinCode = ReplaceString("PinCode=", FileArray[0] as string);

            //elimino eventuali spazi
            Richiesta.pinCode = Richiesta.pinCode.Trim();
            // Same PIN rule as the prescription request: only a trimmed 10-character value goes
            // through CriptaOpenSSL. An empty result returns before any client is created and
            // without an output file.
            if (Richiesta.pinCode.Length == 10)
            {
                Richiesta.pinCode = CriptaOpenSSL(Richiesta.pinCode);
                if (Richiesta.pinCode == "")
                {
                    return;
                }

            }
            // Of the fields that follow, only cfMedico and cfAssistito are trimmed. The region,
            // NRE, lot, prescription type and date range are sent as ReplaceString returned them.
            Richiesta.codRegione = ReplaceString("CodRegione=", FileArray[1] as string);
            Richiesta.nre = ReplaceString("Nre=", FileArray[2] as string);
            Richiesta.codLotto = ReplaceString("CodLotto=", FileArray[3] as string);
            Richiesta.cfMedico = ReplaceString("CfMedico=", FileArray[4] as string);
            Richiesta.cfMedico = Richiesta.cfMedico.Trim();
            Richiesta.cfAssistito = ReplaceString("CfAssistito=", FileArray[5] as string);
            Richiesta.cfAssistito = Richiesta.cfAssistito.Trim();
            Richiesta.tipoPrescr = ReplaceString("TipoPrescr=", FileArray[6] as string);
            Richiesta.dataCompilazioneRicettaDal = ReplaceString("DataCompilazioneRicettaDal=", FileArray[7] as string);
            Richiesta.dataCompilazioneRicettaAl = ReplaceString("DataCompilazioneRicettaAl=", FileArray[8] as string);

            // endpoint chiamata InterrogaNREUtilizzati
            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);
            // As in InviaPrescritto, the client is created outside the try, from the same shared
            // credentials and session id.
            wsInterrogaNREUtilizzati.interrogaNreUtilizzatiPTClient client = wsClientFactory.wsInterrogaNREUtilizzatiClient(GUserName, GPassword, GSessionId);
            try
            {
                wsInterrogaNREUtilizzati.InterrogaNreUtilRicevuta Ricevuta = client.interrogaNreUtilizzati(Richiesta);

                string Outputstring = "[" + GTipoWS.ToString() + "]\r\n";
                // The top-level outcome code is always written first, before any list sections.
                Outputstring = Outputstring + "CodEsitoInterrogaNreUtilizzati=" + Ricevuta.codEsitoInterrogaNreUtilizzati + "\r\n";

                if (Ricevuta.ElencoNreUtilRecord != null)
                {
                    // Each non-null record becomes an [ELENCONRE] section named with its array
                    // index. Its eight fields are copied as they came back.
                    for (int i = 0; i < Ricevuta.ElencoNreUtilRecord.GetLength(0); i++)
                    {
                        if (Ricevuta.ElencoNreUtilRecord[i] != null)
                        {
                            Outputstring = Outputstring + "[ELENCONRE" + i.ToString() + "]\r\n";
                            Outputstring = Outputstring + "Nre=" + Ricevuta.ElencoNreUtilRecord[i].nre + "\r\n";
                            Outputstring = Outputstring + "CfMedico=" + Ricevuta.ElencoNreUtilRecord[i].cfMedico + "\r\n";
                            Outputstring = Outputstring + "TipoPrescrizione=" + Ricevuta.ElencoNreUtilRecord[i].tipoPrescrizione + "\r\n";
                            Outputstring = Outputstring + "DataCompilazioneRicetta=" + Ricevuta.ElencoNreUtilRecord[i].dataCompilazioneRicetta + "\r\n";
                            Outputstring = Outputstring + "CfAssistito=" + Ricevuta.ElencoNreUtilRecord[i].cfAssistito + "\r\n";
                            Outputstring = Outputstring + "Provenienza=" + Ricevuta.ElencoNreUtilRecord[i].provenienza + "\r\n";
                            Outputstring = Outputstring + "Lotto=" + Ricevuta.ElencoNreUtilRecord[i].lotto + "\r\n";
                            Outputstring = Outputstring + "CodAutenticazione=" + Ricevuta.ElencoNreUtilRecord[i].codAutenticazione + "\r\n";
                        }
                    }
                }
                // Errors and then communications follow the NRE records. They use the same
                // index-based numbering and null skipping as in InviaPrescritto, and each list
                // counts from 0.
                if (Ricevuta.ElencoErroriRicette != null)
                {
                    for (int i = 0; i < Ricevuta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (Ricevuta.ElencoErroriRicette[i] != null)
                        {
                            Outputstring = Outputstring + "[ERRORI" + i.ToString() + "]\r\n";
                            Outputstring = Outputstring + "CodEsito=" + Ricevuta.ElencoErroriRicette[i].codEsito + "\r\n";
                            Outputstring = Outputstring + "Esito=" + Ricevuta.ElencoErroriRicette[i].esito + "\r\n";
                            Outputstring = Outputstring + "ProgrPrescr=" + Ricevuta.ElencoErroriRicette[i].progPresc + "\r\n";
                            Outputstring = Outputstring + "TipoErrore=" + Ricevuta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                if (Ricevuta.ElencoComunicazioni != null)
                {
                    for (int i = 0; i < Ricevuta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (Ricevuta.ElencoComunicazioni[i] != null)
                        {
                            Outputstring = Outputstring + "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            Outputstring = Outputstring + "Codice=" + Ricevuta.ElencoComunicazioni[i].codice + "\r\n";
                            Outputstring = Outputstring + "Messaggio=" + Ricevuta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }

                // The text passes through InfoAutore as in every other output path before it
                // overwrites the output file.
                Outputstring = InfoAutore(Outputstring);

                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileWrite.WriteLine(Outputstring);
                FileWrite.Close();
                wsClientFactory.Dispose();
            }
            catch (TimeoutException e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (FaultException e)
            {
                // This handler must stay ahead of the CommunicationException handler, because
                // FaultException is its subclass.
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (CommunicationException e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                // As in InviaPrescritto, the stack trace follows the message directly, so this
                // value can take several output lines.
                Outputstring = Outputstring + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
        }

        /// <summary>
        /// Uploads a local file as an MTOM attachment together with owner data and three optional
        /// values, then writes the returned protocol receipt as one section.
        /// </summary>
        private static void InvioTelematicoSpeseSanitarie730()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                return (errors == SslPolicyErrors.None);
            };
            // Holds the attachment path exactly as given in the input. The full path is used to
            // check and read the file, while only its file name is sent to the service.
            string NomeFileAllegato;
            ArrayList FileArray = new ArrayList();

            //leggo il file di testo che ci viene passato qui
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileRead = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String TmpStr = "";
                while (TmpStr != null)
                {
                    TmpStr = FileRead.ReadLine();
                    if (TmpStr != null)
                    {
                        FileArray.Add(TmpStr);
                    }
                }
                FileRead.Close();
            }


            //leggo il file da inviare
            NomeFileAllegato = ReplaceString("NomeFileAllegato=", FileArray[0] as string);
            // A missing attachment is reported as a [BLOCCO] section, and the method returns
            // before the PIN is processed or any client is created.
            if (!File.Exists(NomeFileAllegato))
            {
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=Il file da inviare (" + NomeFileAllegato + ") è inesistente\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                return;
            }

            wsInvioTelematicoSpeseSanitarie730.inviaFileMtomRequest Richiesta = new wsInvioTelematicoSpeseSanitarie730.inviaFileMtomRequest();
            // Only the file-name part is sent: for example, dir\spese.xml is sent as spese.xml,
            // and the directory stays local.
            Richiesta.nomeFileAllegato = Path.GetFileName(NomeFileAllegato);
            Richiesta.pincodeInvianteCifrato = ReplaceString("PincodeInvianteCifrato=", FileArray[1] as string);

            //elimino eventuali spazi
            Richiesta.pincodeInvianteCifrato = Richiesta.pincodeInvianteCifrato.Trim();
            // Although the key names the PIN as already encrypted, a value of length
            // 10 is still passed through CriptaOpenSSL. This runs before the
            // file is read, so an encryption failure returns without writing an output file.
            if (Richiesta.pincodeInvianteCifrato.Length == 10)
            {
                Richiesta.pincodeInvianteCifrato = CriptaOpenSSL(Richiesta.pincodeInvianteCifrato);
                if (Richiesta.pincodeInvianteCifrato == "")
                {
                    return;
                }

            }
            try
            {
                // ReadAllBytes loads the whole attachment into one array, which is later sent as
                // the document argument. This catch takes any exception type, not only I/O ones,
                // and reports its message as [BLOCCO].
                Richiesta.documento = File.ReadAllBytes(NomeFileAllegato);
            }
            catch (Exception e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=Errore durantre la lettura del file da inviare: "  + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                return;
            }

            // The owner object is attached to every request, but its ASL, region and SSA codes are
            // filled only as a group.
            wsInvioTelematicoSpeseSanitarie730.proprietario Proprietario = new wsInvioTelematicoSpeseSanitarie730.proprietario();

            // When the CodiceAsl value is empty, indices 3 and 4 are not read at all and the three
            // codes stay unset. cfProprietario at index 5 is set in every case.
            if (ReplaceString("CodiceAsl=", FileArray[2] as string) != "")
            {
                Proprietario.codiceAsl = ReplaceString("CodiceAsl=", FileArray[2] as string);
                Proprietario.codiceRegione = ReplaceString("CodiceRegione=", FileArray[3] as string);
                Proprietario.codiceSSA = ReplaceString("CodiceSSA=", FileArray[4] as string);
            }

            Proprietario.cfProprietario = ReplaceString("CfProprietario=", FileArray[5] as string);
            Richiesta.datiProprietario = Proprietario;
            // The three optional values are passed on as read, empty ones included.
            Richiesta.opzionale1 = ReplaceString("Opzionale1=", FileArray[6] as string);
            Richiesta.opzionale2 = ReplaceString("Opzionale2=", FileArray[7] as string);
            Richiesta.opzionale3 = ReplaceString("Opzionale3=", FileArray[8] as string);

            // endpoint chiamata inviaFileMtom
            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);
            // The client is created outside the try, like in the other methods, with the shared
            // credentials and session id.
            wsInvioTelematicoSpeseSanitarie730.InvioTelematicoSS730pMtomClient client = wsClientFactory.wsInvioTelematicoSpeseSanitarie730Client(GUserName, GPassword, GSessionId);
            try
            {
                // The generated client takes the request's parts as separate arguments, not the
                // request object, so Richiesta only gathers the values. Any field added to it must
                // also be passed here to reach the service.
                wsInvioTelematicoSpeseSanitarie730.ricevutaInvio Ricevuta = client.inviaFileMtom(Richiesta.nomeFileAllegato, Richiesta.pincodeInvianteCifrato, Richiesta.datiProprietario, Richiesta.opzionale1, Richiesta.opzionale2, Richiesta.opzionale3, Richiesta.documento);

                // No repeating sections here: each receipt field is written once in a fixed order.
                // A null value concatenates as an empty string, so the key still appears.
                string Outputstring = "[" + GTipoWS.ToString() + "]\r\n";
                Outputstring = Outputstring + "Protocollo=" + Ricevuta.protocollo + "\r\n";
                Outputstring = Outputstring + "DataAccoglienza=" + Ricevuta.dataAccoglienza + "\r\n";
                Outputstring = Outputstring + "NomeFileAllegato=" + Ricevuta.nomeFileAllegato + "\r\n";
                Outputstring = Outputstring + "DimensioneFileAllegato=" + Ricevuta.dimensioneFileAllegato + "\r\n";
                Outputstring = Outputstring + "CodEsito=" + Ricevuta.codiceEsito + "\r\n";
                Outputstring = Outputstring + "DescrizioneEsito=" + Ricevuta.descrizioneEsito + "\r\n";
                Outputstring = Outputstring + "IdErrore=" + Ricevuta.idErrore + "\r\n";

                Outputstring = InfoAutore(Outputstring);

                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileWrite.WriteLine(Outputstring);
                FileWrite.Close();
                wsClientFactory.Dispose();
            }
            catch (TimeoutException e)
            {
                // A timeout writes only the message, and no receipt fields reach the output.
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (FaultException e)
            {
                // Kept before the CommunicationException handler for the subclass ordering rule.
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (CommunicationException e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                // The stack trace is appended right after the message, as in the other two
                // methods.
                Outputstring = Outputstring + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
        }


        /// <summary>
        /// Queries the outcome of earlier uploads by date range and protocol. It writes either the
        /// positive outcome list or the error list, chosen by the call's result code.
        /// </summary>
        private static void EsitoInvioDatiSpesa730()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                return (errors == SslPolicyErrors.None);
            };

            ArrayList FileArray = new ArrayList();
            //leggo il file di testo che ci viene passato qui
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileRead = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String TmpStr = "";
                while (TmpStr != null)
                {
                    TmpStr = FileRead.ReadLine();
                    if (TmpStr != null)
                    {
                        FileArray.Add(TmpStr);
                    }
                }
                FileRead.Close();
            }

            // Only indices 0 to 3 are used: PIN, start date, end date and protocol. The dates and
            // protocol are sent as ReplaceString returned them, without trimming.
            wsEsitoInvioDatiSpesa730.datiInput Richiesta = new wsEsitoInvioDatiSpesa730.datiInput();

            Richiesta.pinCode = ReplaceString("PinCode=", FileArray[0] as string);
            Richiesta.pinCode = Richiesta.pinCode.Trim();
            // Same PIN rule as the other methods: only a trimmed 10-character value goes through
            // CriptaOpenSSL. An empty result returns without calling the service or writing an
            // output file.
            if (Richiesta.pinCode.Length == 10)
            {
                Richiesta.pinCode = CriptaOpenSSL(Richiesta.pinCode);
                if (Richiesta.pinCode == "")
                {
                    return;
                }

            }
            Richiesta.dataInizio = ReplaceString("DataInizio=", FileArray[1] as string);
            Richiesta.dataFine = ReplaceString("DataFine=", FileArray[2] as string);
            Richiesta.protocollo = ReplaceString("Protocollo=", FileArray[3] as string);

            // endpoint chiamata
            WsClientFactory wsClientFactory = new WsClientFactory(GWSTipoChiamata);
            // As in the other methods, the client is created from the shared credentials outside
            // the try block.
            wsEsitoInvioDatiSpesa730.EsitoInvioDatiSpesa730Client client = wsClientFactory.wsEsitoInvioDatiSpesa730Client(GUserName, GPassword, GSessionId);
            try
            {
                wsEsitoInvioDatiSpesa730.datiOutput Ricevuta = client.EsitoInvii(Richiesta);

                string Outputstring = "[" + GTipoWS.ToString() + "]\r\n";
                // EsitoChiamata and DescrizioneEsito are written before the branch, so they appear
                // whichever list follows.
                Outputstring = Outputstring + "EsitoChiamata=" + Ricevuta.esitoChiamata + "\r\n";
                Outputstring = Outputstring + "DescrizioneEsito=" + Ricevuta.descrizioneEsito + "\r\n";
                // Only the exact string "0" selects esitiPositivi. Any other value, null included,
                // writes esitiNegativi instead, so at most one of the two lists appears in the
                // output.
                if (Ricevuta.esitoChiamata == "0")
                {
                    if (Ricevuta.esitiPositivi != null)
                    {
                        for (int i = 0; i < Ricevuta.esitiPositivi.GetLength(0); i++)
                        {
                            if (Ricevuta.esitiPositivi[i] != null)
                            {
                                // Each non-null outcome becomes an [ELENCOESITI] section named
                                // with its array index. Null entries leave a gap in the numbering.
                                Outputstring = Outputstring + "[ELENCOESITI" + i.ToString() + "]\r\n";
                                Outputstring = Outputstring + "Protocollo=" + Ricevuta.esitiPositivi[i].protocollo + "\r\n";
                                Outputstring = Outputstring + "DataInvio=" + Ricevuta.esitiPositivi[i].dataInvio + "\r\n";
                                Outputstring = Outputstring + "Stato=" + Ricevuta.esitiPositivi[i].stato + "\r\n";
                                Outputstring = Outputstring + "Descrizione=" + Ricevuta.esitiPositivi[i].descrizione + "\r\n";
                                Outputstring = Outputstring + "nInviati=" + Ricevuta.esitiPositivi[i].nInviati + "\r\n";
                                Outputstring = Outputstring + "nAccolti=" + Ricevuta.esitiPositivi[i].nAccolti + "\r\n";
                                Outputstring = Outputstring + "nWarnings=" + Ricevuta.esitiPositivi[i].nWarnings + "\r\n";
                                Outputstring = Outputstring + "nErrori=" + Ricevuta.esitiPositivi[i].nErrori + "\r\n";
                            }
                        }
                    }
                }
                else
                {
                    if (Ricevuta.esitiNegativi != null)
                    {
                        for (int i = 0; i < Ricevuta.esitiNegativi.GetLength(0); i++)
                        {
                            if (Ricevuta.esitiNegativi[i] != null)
                            {
                                // Error entries get their own ELENCOERRORI numbering from 0, with
                                // the same gap rule for null entries.
                                Outputstring = Outputstring + "[ELENCOERRORI" + i.ToString() + "]\r\n";
                                Outputstring = Outputstring + "Codice=" + Ricevuta.esitiNegativi[i].codice + "\r\n";
                                Outputstring = Outputstring + "Descrizione=" + Ricevuta.esitiNegativi[i].descrizione + "\r\n";
                            }
                        }
                    }
                }
                Outputstring = InfoAutore(Outputstring);

                // The output file is overwritten, with one extra line break after the text.
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileWrite.WriteLine(Outputstring);
                FileWrite.Close();
                wsClientFactory.Dispose();
            }
            catch (TimeoutException e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (FaultException e)
            {
                // Placed before the CommunicationException handler, which would otherwise also
                // match this subclass.
                string Outputstring = "[BLOCCO]\r\n";
                Outputstring = Outputstring + "Messaggio=" + e.Message + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
            catch (CommunicationException e)
            {
                string Outputstring = "[BLOCCO]\r\n";
                // Only this handler adds the stack trace, joined to the message with no separator.
                Outputstring = Outputstring + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                Outputstring = InfoAutore(Outputstring);
                StreamWriter FileWrite = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput); //scrivo su file gli errori
                FileWrite.WriteLine(Outputstring);//scrivo su file gli errori
                FileWrite.Close();
                wsClientFactory.Dispose(); //chiude client TCP connection
            }
        }
    }
}
