/*
 * Three static routines of Program each make one call to a WCF web service. The first sends three
 * consensoType entries, the second uploads two files, and the third fetches two files back and
 * saves them. Each one reads the same kind of key=value input file line by line into a list and
 * fills a request object from fixed list positions. It stores GFSENumeroDiSerieCNS and GFSEPinCNS
 * in shared static fields and gets a client from WsClientFactory. It then writes an INI-style
 * reply to GFileNameWSOutput under GPathFile. Handled failures, except an empty encrypted pin
 * code, produce a [BLOCCO] section with a Messaggio line in place of the normal reply section.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.ServiceModel;

using WsLib;

using WsLib.wsFSEComunicazioneConsensi;
using WsLib.wsFSEComunicazioneInformativa;
using WsLib.wsFSERecuperoInformativa;
using System.Net;
using System.Net.Security;
using Microsoft.Win32;
using System.Runtime.Remoting.Messaging;

namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// Needs 28 input entries (indices 0 to 27) in a fixed order: user context on 0–15 and four
        /// entries per consent on 16–27. If the list holds fewer, the first missing index throws
        /// ArgumentOutOfRangeException before any reply is written.
        /// </summary>
        static void FSEComunicazioneConsensi()
        {
            // Solo TLS 1.1 e 1.2, e solo certificati del server senza errori
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Only the fourth lambda parameter, the SslPolicyErrors value, is tested; sender,
            // certificate and chain are ignored, so a name mismatch alone is enough to refuse the
            // connection.
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) =>
            {
                return (d == SslPolicyErrors.None);
            };

            // Lines are kept in file order and not parsed, so a line's position in this list, not
            // its key text, decides which request field it fills.
            ArrayList InputFile = new ArrayList();
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput) == true)
            {
                StreamReader sr = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string line = "";
                // The loop stops when ReadLine returns null at end of file; blank lines are kept
                // as entries and still take up a position.
                while (line != null)
                {
                    line = sr.ReadLine();
                    if (line != null)
                        InputFile.Add(line);
                }
                sr.Close();
            }

            ComunicazioneConsensiRichiesta ConsensiRichiesta = new ComunicazioneConsensiRichiesta();

            // The serial and PIN are not put in the request: they are kept in static fields and
            // later passed to wsFSEComunicazioneConsensiClient.
            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", InputFile[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", InputFile[1] as string);
            ConsensiRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", InputFile[2] as string);
            ConsensiRichiesta.pinCode = ReplaceString("PinCode=", InputFile[3] as string);
            // Trim runs before the length test, so surrounding spaces do not keep a 10-character
            // code from being encrypted.
            ConsensiRichiesta.pinCode = ConsensiRichiesta.pinCode.Trim();
            // Only a code of exactly 10 characters goes through CriptaOpenSSL; a 9- or
            // 12-character value is sent unchanged.
            if (ConsensiRichiesta.pinCode.Length == 10)
            {
                ConsensiRichiesta.pinCode = CriptaOpenSSL(ConsensiRichiesta.pinCode);
                // An empty result from CriptaOpenSSL ends the routine before any client exists,
                // and no reply file is written here.
                if (ConsensiRichiesta.pinCode == "")
                    return;
            }
            ConsensiRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", InputFile[4] as string);
            ConsensiRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", InputFile[5] as string);
            ConsensiRichiesta.DescrizioneOrganizzazione = ReplaceString("DescrizioneOrganizzazione=", InputFile[6] as string);
            ConsensiRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", InputFile[7] as string);
            ConsensiRichiesta.ContestoOperativo = ReplaceString("ContestoOperativo=", InputFile[8] as string);
            // Entry 9 sets IdentificativoAssistitoGenitoreTutore without any check; a non-empty
            // entry 13 further down overwrites it.
            ConsensiRichiesta.IdentificativoAssistitoGenitoreTutore = ReplaceString("IdentificativoAssistitoGenitoreTutore=", InputFile[9] as string);
            ConsensiRichiesta.PresaInCarico = ReplaceString("PresaInCarico=", InputFile[10] as string);
            ConsensiRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", InputFile[11] as string);
            // Entries 12 to 15 are optional: an empty value skips the assignment and leaves the
            // field as it was. ReplaceString is called a second time to obtain the value that is
            // assigned.
            if (ReplaceString("IdentificativoAssistitoConsenso=", InputFile[12] as string) != "")
                ConsensiRichiesta.IdentificativoAssistitoConsenso = ReplaceString("IdentificativoAssistitoConsenso=", InputFile[12] as string);
            // An empty entry 13 keeps the value taken from entry 9; with entry 9 giving "A" and
            // entry 13 giving "B", "B" is sent.
            if (ReplaceString("IdentificativoAssistitoGenitoreTutore=", InputFile[13] as string) != "")
                ConsensiRichiesta.IdentificativoAssistitoGenitoreTutore = ReplaceString("IdentificativoAssistitoGenitoreTutore=", InputFile[13] as string);
            if (ReplaceString("IdentificativoGenitoreConsenso=", InputFile[14] as string) != "")
                ConsensiRichiesta.IdentificativoGenitoreConsenso = ReplaceString("IdentificativoGenitoreConsenso=", InputFile[14] as string);
            if (ReplaceString("IdentificativoInformativa=", InputFile[15] as string) != "")
                ConsensiRichiesta.IdentificativoInformativa = ReplaceString("IdentificativoInformativa=", InputFile[15] as string);
            // The request always carries exactly three consensoType items, built from entries
            // 16–27 in groups of four (code, value, date, note). A group the caller leaves blank
            // still yields an item, filled with whatever ReplaceString returns for those lines.
            consensoType[] ListaConsensi = new consensoType[3];
            consensoType Consenso1 = new consensoType();
            consensoType Consenso2 = new consensoType();
            consensoType Consenso3 = new consensoType();
            Consenso1.CodiceConsenso = ReplaceString("CodiceConsenso1=", InputFile[16] as string);
            Consenso1.ValoreConsenso = ReplaceString("ValoreConsenso1=", InputFile[17] as string);
            Consenso1.Data = ReplaceString("Data1=", InputFile[18] as string);
            Consenso1.Note = ReplaceString("Note1=", InputFile[19] as string);
            ListaConsensi[0] = Consenso1;
            Consenso2.CodiceConsenso = ReplaceString("CodiceConsenso2=", InputFile[20] as string);
            Consenso2.ValoreConsenso = ReplaceString("ValoreConsenso2=", InputFile[21] as string);
            Consenso2.Data = ReplaceString("Data2=", InputFile[22] as string);
            Consenso2.Note = ReplaceString("Note2=", InputFile[23] as string);
            ListaConsensi[1] = Consenso2;
            Consenso3.CodiceConsenso = ReplaceString("CodiceConsenso3=", InputFile[24] as string);
            Consenso3.ValoreConsenso = ReplaceString("ValoreConsenso3=", InputFile[25] as string);
            Consenso3.Data = ReplaceString("Data3=", InputFile[26] as string);
            Consenso3.Note = ReplaceString("Note3=", InputFile[27] as string);
            ListaConsensi[2] = Consenso3;
            ConsensiRichiesta.ListaConsensi = ListaConsensi;

            // The factory is built from GWSTipoChiamata and receives the user name, password,
            // serial, PIN and GSessionId when the client is requested.
            WsClientFactory ws = new WsClientFactory(GWSTipoChiamata);
            comunicazioneConsensiPT ConsensiClient = ws.wsFSEComunicazioneConsensiClient(
                GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
            // A null client is reported with a fixed certificate message in a [BLOCCO] section,
            // and the routine returns before any request is sent.
            if (ConsensiClient == null)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile += "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";
                OutFile = InfoAutore(OutFile);
                // A StreamWriter given only a path replaces any existing output file, so the reply
                // holds only the last write of this run.
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }
            try
            {
                // Only TimeoutException and the two ServiceModel exceptions below are handled; any
                // other exception from the call or from writing the reply propagates to the
                // caller.
                ComunicazioneConsensiRicevuta ConsensiRicevuta = ConsensiClient.comunicazioneConsensi(ConsensiRichiesta);
                // The reply section is named after GTipoWS, so whoever reads the output can tell
                // which routine produced it.
                string OutFile = "[" + GTipoWS.ToString() + "]\r\n";
                OutFile = OutFile + "Esito=" + ConsensiRicevuta.Esito + "\r\n";
                // "0000" is the only Esito treated as success: only then are OpzioniResponse (when
                // not null) and RegioneAssistenza written. Any other code gives just the Esito
                // line plus any error sections.
                if (ConsensiRicevuta.Esito == "0000")
                {
                    if (ConsensiRicevuta.OpzioniResponse != null)
                        OutFile = OutFile + "OpzioniResponse=" + ConsensiRicevuta.OpzioniResponse.ToString() + "\r\n";
                    OutFile = OutFile + "RegioneAssistenza=" + ConsensiRicevuta.RegioneAssistenza + "\r\n";
                }
                if (ConsensiRicevuta.ElencoErrori != null)
                {
                    // Each non-null error gets its own section numbered by its array index, so
                    // null slots leave gaps: errors at 0 and 2 with a null at 1 give ELENCOERRORI0
                    // and ELENCOERRORI2. Error sections are written whatever Esito says.
                    for (int i = 0; i < ConsensiRicevuta.ElencoErrori.GetLength(0); i++)
                        if (ConsensiRicevuta.ElencoErrori[i] != null)
                        {
                            OutFile = OutFile + "[ELENCOERRORI" + i.ToString() + "]\r\n";
                            OutFile = OutFile + "CodiceEsito=" + ConsensiRicevuta.ElencoErrori[i].codEsito + "\r\n";
                            OutFile = OutFile + "Esito=" + ConsensiRicevuta.ElencoErrori[i].esito + "\r\n";
                            OutFile = OutFile + "TipoErrore=" + ConsensiRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
                            OutFile = OutFile + "Fonte=" + ConsensiRicevuta.ElencoErrori[i].fonte + "\r\n";
                        }
                }
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.TimeoutException e)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own handler; this reply carries only the message.
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // before the CommunicationException one or it could never be reached.
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                // Only communication failures append the stack trace, placed right after the
                // message text with no separator.
                OutFile = OutFile + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
        }
        /// <summary>
        /// Uses entries 0–12, including two file paths (entries 9 and 11) and their MIME types (10
        /// and 12). It loads both files into the request as byte arrays and sends one
        /// comunicazioneInformativa call. Both files are checked and read before any client is
        /// created, so a missing or unreadable file stops the routine without contacting the
        /// service.
        /// </summary>
        static void FSEComunicazioneInformativa()
        {
            // Solo TLS 1.1 e 1.2, e solo certificati del server senza errori
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) =>
            {
                return (d == SslPolicyErrors.None);
            };

            string FileAppo;
            ArrayList InputFile = new ArrayList();
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput) == true)
            {
                StreamReader sr = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string line = "";
                while (line != null)
                {
                    line = sr.ReadLine();
                    if (line != null)
                        InputFile.Add(line);
                }
                sr.Close();
            }

            // Entry positions differ from the consent routine from entry 5 onward, so the same
            // input file cannot serve both routines.
            ComunicazioneInformativaRichiesta InformativaRichiesta = new ComunicazioneInformativaRichiesta();

            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", InputFile[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", InputFile[1] as string);
            InformativaRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", InputFile[2] as string);
            InformativaRichiesta.pinCode = ReplaceString("PinCode=", InputFile[3] as string);
            InformativaRichiesta.pinCode = InformativaRichiesta.pinCode.Trim();
            if (InformativaRichiesta.pinCode.Length == 10)
            {
                InformativaRichiesta.pinCode = CriptaOpenSSL(InformativaRichiesta.pinCode);
                if (InformativaRichiesta.pinCode == "")
                    return;
            }
            InformativaRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", InputFile[4] as string);
            InformativaRichiesta.IdentificativoRegione = ReplaceString("IdentificativoRegione=", InputFile[5] as string);
            InformativaRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", InputFile[6] as string);
            InformativaRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", InputFile[7] as string);
            InformativaRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", InputFile[8] as string);
            // The MIME types come from entries 10 and 12, interleaved with the path entries 9 and
            // 11 that are read below, so the input alternates path and type.
            InformativaRichiesta.TipoMimeInformativa = ReplaceString("TipoMimeInformativa=", InputFile[10] as string);
            InformativaRichiesta.TipoMimeModulistica = ReplaceString("TipoMimeModulistica=", InputFile[12] as string);

            FileAppo = ReplaceString("Informativa=", InputFile[9] as string);
            // A value with no backslash is treated as a file name under GPathFile: "info.pdf"
            // becomes GPathFile\info.pdf, while "C:\docs\info.pdf" is used as given. A relative
            // value such as "sub\info.pdf" is also used as given and resolves against the current
            // directory.
            if (FileAppo.IndexOf("\\") == -1)
                FileAppo = GPathFile + "\\" + ReplaceString("Informativa=", InputFile[9] as string);
            // A missing file produces a [BLOCCO] reply naming the exact path that was checked,
            // which helps tell a wrong name from a wrong folder.
            if (File.Exists(FileAppo) == false)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=Il file pdf Informativa da inviare (" + FileAppo + ") è inesistente\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }
            try
            {
                // The whole file is loaded into memory and travels inside the request message as a
                // byte array.
                InformativaRichiesta.Informativa = File.ReadAllBytes(FileAppo);
            }
            catch (Exception e)
            {
                // This catches every exception type, not only I/O ones, and reports each one as a
                // [BLOCCO] message.
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=Errore durantre la lettura del file da inviare: " + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }

            // Modulistica follows the same rules as Informativa: a bare name goes under GPathFile,
            // then an existence check, then a full read. A failure here still stops the routine
            // before any call is made.
            FileAppo = ReplaceString("Modulistica=", InputFile[11] as string);
            if (FileAppo.IndexOf("\\") == -1)
                FileAppo = GPathFile + "\\" + ReplaceString("Modulistica=", InputFile[11] as string);
            if (File.Exists(FileAppo) == false)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=Il file pdf Modulistica da inviare (" + FileAppo + ") è inesistente\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }
            try
            {
                InformativaRichiesta.Modulistica = File.ReadAllBytes(FileAppo);
            }
            catch (Exception e)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=Errore durantre la lettura del file da inviare: " + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }

            // The client is requested only after both files are in the request, so a certificate
            // failure reported below never leaves a half-built request in use.
            WsClientFactory ws = new WsClientFactory(GWSTipoChiamata);
            comunicazioneInformativaPT InformativaClient = ws.wsFSEComunicazioneInformativaClient(
                GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
            if (InformativaClient == null)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile += "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }
            try
            {
                ComunicazioneInformativaRicevuta InformativaRicevuta = InformativaClient.comunicazioneInformativa(InformativaRichiesta);
                string OutFile = "[" + GTipoWS.ToString() + "]\r\n";
                OutFile = OutFile + "Esito=" + InformativaRicevuta.Esito + "\r\n";
                // On "0000" the reply adds the identifier the service assigned to the submitted
                // documents and the region identifier it returned.
                if (InformativaRicevuta.Esito == "0000")
                {
                    if (InformativaRicevuta.OpzioniResponse != null)
                        OutFile = OutFile + "OpzioniResponse=" + InformativaRicevuta.OpzioniResponse.ToString() + "\r\n";
                    OutFile = OutFile + "IdentificativoInformativaSottomessa=" + InformativaRicevuta.IdentificativoInformativaSottomessa + "\r\n";
                    OutFile = OutFile + "IdentificativoRegione=" + InformativaRicevuta.IdentificativoRegione + "\r\n";
                }
                if (InformativaRicevuta.ElencoErrori != null)
                {
                    for (int i = 0; i < InformativaRicevuta.ElencoErrori.GetLength(0); i++)
                        if (InformativaRicevuta.ElencoErrori[i] != null)
                        {
                            OutFile = OutFile + "[ELENCOERRORI" + i.ToString() + "]\r\n";
                            OutFile = OutFile + "CodiceEsito=" + InformativaRicevuta.ElencoErrori[i].codEsito + "\r\n";
                            OutFile = OutFile + "Esito=" + InformativaRicevuta.ElencoErrori[i].esito + "\r\n";
                            OutFile = OutFile + "TipoErrore=" + InformativaRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
                            OutFile = OutFile + "Fonte=" + InformativaRicevuta.ElencoErrori[i].fonte + "\r\n";
                        }
                }
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.TimeoutException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.ServiceModel.FaultException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
        }

        /// <summary>
        /// Uses entries 0–8 to ask for a stored document by IdentificativoInformativa. On success
        /// it saves the two returned byte arrays as InformativaFSE.pdf and ModulisticaFSE.pdf in
        /// GPathFile and lists their paths in the reply.
        /// </summary>
        static void FSERecuperoInformativa()
        {
            // Solo TLS 1.1 e 1.2, e solo certificati del server senza errori
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) =>
            {
                return (d == SslPolicyErrors.None);
            };

            ArrayList InputFile = new ArrayList();
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput) == true)
            {
                StreamReader sr = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string line = "";
                while (line != null)
                {
                    line = sr.ReadLine();
                    if (line != null)
                        InputFile.Add(line);
                }
                sr.Close();
            }

            // Entry positions here run only up to 8 and place IdentificativoInformativa last,
            // unlike the other two routines.
            RecuperoInformativaRichiesta RecuperoRichiesta = new RecuperoInformativaRichiesta();

            GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", InputFile[0] as string);
            GFSEPinCNS = ReplaceString("PinCNS=", InputFile[1] as string);
            RecuperoRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", InputFile[2] as string);
            RecuperoRichiesta.pinCode = ReplaceString("PinCode=", InputFile[3] as string);
            RecuperoRichiesta.pinCode = RecuperoRichiesta.pinCode.Trim();
            if (RecuperoRichiesta.pinCode.Length == 10)
            {
                RecuperoRichiesta.pinCode = CriptaOpenSSL(RecuperoRichiesta.pinCode);
                if ((RecuperoRichiesta.pinCode == ""))
                    return;
            }
            RecuperoRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", InputFile[4] as string);
            RecuperoRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", InputFile[5] as string);
            RecuperoRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", InputFile[6] as string);
            RecuperoRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", InputFile[7] as string);
            RecuperoRichiesta.IdentificativoInformativa = ReplaceString("IdentificativoInformativa=", InputFile[8] as string);

            WsClientFactory ws = new WsClientFactory(GWSTipoChiamata);
            recuperoInformativaPT RecuperoClient = ws.wsFSERecuperoInformativaClient(
                GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
            if (RecuperoClient == null)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile += "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                return;
            }
            try
            {
                RecuperoInformativaRicevuta RecuperoRicevuta = RecuperoClient.recuperoInformativa(RecuperoRichiesta);
                string OutFile = "[" + GTipoWS.ToString() + "]\r\n";
                OutFile = OutFile + "Esito=" + RecuperoRicevuta.Esito + "\r\n";
                // The path lines are added before the files are written, so a failed write has to
                // remove its line afterwards by matching its exact text.
                if (RecuperoRicevuta.Esito == "0000")
                {
                    OutFile = OutFile + "IdentificativoInformativa=" + RecuperoRicevuta.IdentificativoInformativa + "\r\n";
                    OutFile = OutFile + "TipoMimeInformativa=" + RecuperoRicevuta.TipoMimeInformativa + "\r\n";
                    OutFile = OutFile + "FileInformativaPdf=" + GPathFile + "\\InformativaFSE.pdf\r\n";
                    OutFile = OutFile + "TipoMimeModulistica=" + RecuperoRicevuta.TipoMimeModulistica + "\r\n";
                    OutFile = OutFile + "FileModulisticaPdf=" + GPathFile + "\\ModulisticaFSE.pdf\r\n";
                    if (RecuperoRicevuta.OpzioniResponse != null)
                        OutFile = OutFile + "OpzioniResponse=" + RecuperoRicevuta.OpzioniResponse.ToString() + "\r\n";
                    // A file that cannot be written (still open) loses its line, and the reply is
                    // written all the same.
                    try
                    {
                        // FileMode.Create creates or truncates, so each successful call replaces
                        // the PDFs saved by an earlier run under the same fixed names.
                        using (var stream = new BinaryWriter(File.Open(GPathFile + "\\InformativaFSE.pdf", FileMode.Create)))
                        {
                            stream.Write(RecuperoRicevuta.Informativa);
                            stream.Close();
                        }
                    }
                    catch (IOException)
                    {
                        // The removal text must match the line added above character for
                        // character, including GPathFile and the trailing CR LF; changing one
                        // without the other leaves a path to a file that was not written.
                        OutFile = OutFile.Replace("FileInformativaPdf=" + GPathFile + "\\InformativaFSE.pdf\r\n", "");
                    }
                    try
                    {
                        // Modulistica is written in its own try, so a failure here does not undo a
                        // successful Informativa write, and the reverse also holds.
                        using (var stream = new BinaryWriter(File.Open(GPathFile + "\\ModulisticaFSE.pdf", FileMode.Create)))
                        {
                            stream.Write(RecuperoRicevuta.Modulistica);
                            stream.Close();
                        }
                    }
                    catch (IOException)
                    {
                        OutFile = OutFile.Replace("FileModulisticaPdf=" + GPathFile + "\\ModulisticaFSE.pdf\r\n", "");
                    }
                }
                // Error sections come after the success lines and use the same index numbering as
                // in the other two routines.
                if (RecuperoRicevuta.ElencoErrori != null)
                {
                    for (int i = 0; i < RecuperoRicevuta.ElencoErrori.GetLength(0); i++)
                        if (RecuperoRicevuta.ElencoErrori[i] != null)
                        {
                            OutFile = OutFile + "[ELENCOERRORI" + i.ToString() + "]\r\n";
                            OutFile = OutFile + "CodiceEsito=" + RecuperoRicevuta.ElencoErrori[i].codEsito + "\r\n";
                            OutFile = OutFile + "Esito=" + RecuperoRicevuta.ElencoErrori[i].esito + "\r\n";
                            OutFile = OutFile + "TipoErrore=" + RecuperoRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
                            OutFile = OutFile + "Fonte=" + RecuperoRicevuta.ElencoErrori[i].fonte + "\r\n";
                        }
                }
                // The reply is written only after both PDF attempts, so its file lines show which
                // writes succeeded.
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.TimeoutException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.ServiceModel.FaultException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                OutFile = OutFile + "Messaggio=" + e.Message + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                string OutFile = "[BLOCCO]\r\n";
                // As in the other routines, only the communication failure carries the stack trace
                // in Messaggio.
                OutFile = OutFile + "Messaggio=" + e.Message + e.StackTrace + "\r\n";
                OutFile = InfoAutore(OutFile);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutFile);
                sw.Close();
                ws.Dispose();
            }
        }
    }
}
