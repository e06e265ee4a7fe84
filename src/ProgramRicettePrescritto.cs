/*
 * Each of the three methods makes one call to a remote prescription service: listing
 * prescriptions, showing one prescription, or cancelling one. All three follow the same path. They
 * set process-wide TLS and certificate checking, read the input file under GPathFile line by line,
 * and fill a request object from fixed line positions, encrypting the PIN (and, in the listing,
 * cfAssistito) with CriptaOpenSSL. They then get a client from WsClientFactory with GUserName,
 * GPassword and GSessionId and call the service. The reply, or a caught timeout, fault or
 * communication error, becomes INI-style text of [section] headers and Key=value lines, passed
 * through InfoAutore and written over the output file.
 */
using System;
using System.Collections;
using System.IO;
using System.ServiceModel;
using Microsoft.Win32;
//
using WsLib;
using WsLib.wsRicettaRicercaErogatore;
using WsLib.wsVisualizzaPrescritto;
using WsLib.wsAnnullaPrescritto;

namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// ElencoRicette
        /// </summary>
        private static void ElencoRicette()
        {
            //--------------------------
            //attivo tutti i protocolli di rete
            //--------------------------
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // Funzione di verifica del certificato
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate
            (Object obj, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                // The callback returns true, and so accepts the server certificate, only when the
                // framework found no policy errors. A name mismatch or a broken chain makes the
                // TLS handshake fail. Both ServicePointManager settings are process-wide, so every
                // later HTTPS call in the process uses them, not only this one.
                return (errors == System.Net.Security.SslPolicyErrors.None);
            };
            //--------------------------
            //
            //Creo la lista di parametri
            //
            ArrayList Lista = new ArrayList();
            // If the input file is missing, Lista stays empty and the Lista[0] read below throws
            // ArgumentOutOfRangeException, outside any try. This request needs at least ten input
            // lines, one per field, in the order they are read below.
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput) == true)
            {
                //Leggo il file
                StreamReader sLeggo = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                // Seeding with "" instead of null lets the loop body run at least once. ReadLine
                // returns null only at end of file, and that null ends the loop.
                String sRecord = "";
                while (sRecord != null)
                {
                    sRecord = sLeggo.ReadLine();
                    // The terminating null is not added, so Lista holds exactly the file's lines.
                    // Blank lines are kept as "", which preserves the positions the fixed indexes
                    // below rely on.
                    if (sRecord != null)
                    {
                        Lista.Add(sRecord);
                    }
                }
                // The reader is closed before the service call, so the input file is no longer
                // held open when the output file in the same folder is written.
                sLeggo.Close();
            }
            //
            //
            //
            //Imposto l'elenco di parametri
            ElencoRicetteRichiesta objElencoRicetteRichiesta = new ElencoRicetteRichiesta();
            //
            objElencoRicetteRichiesta.pinCode = ReplaceString("PinCode=", Lista[0] as string);
            // Trimming removes blanks around the value, so padding on the input line does not
            // change the length test below. The trimmed value is what goes to the service when it
            // is not encrypted.
            objElencoRicetteRichiesta.pinCode = objElencoRicetteRichiesta.pinCode.Trim();
            // Only a PIN whose trimmed length is 10 is encrypted. Any
            // other length goes to the service as read.
            if (objElencoRicetteRichiesta.pinCode.Length == 10)
            {
                //30/09/2019 Gestione OpenSSL
                objElencoRicetteRichiesta.pinCode = CriptaOpenSSL(objElencoRicetteRichiesta.pinCode);
                // An empty string from CriptaOpenSSL is treated as failure. The method returns
                // before any client is created and without writing an output file, so an output
                // file from an earlier run is left unchanged.
                if (objElencoRicetteRichiesta.pinCode == "")
                {
                    return;
                }

            }      
            //
            objElencoRicetteRichiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", Lista[1] as string);
            objElencoRicetteRichiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", Lista[2] as string);
            objElencoRicetteRichiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", Lista[3] as string);
            objElencoRicetteRichiesta.cfAssistito = ReplaceString("CfAssistito=", Lista[4] as string);
            // cfAssistito is trimmed, then encrypted only when exactly 16 characters long. A value
            // of any other length, including an empty line, is sent unencrypted. For example, a
            // 15-character value skips CriptaOpenSSL entirely.
            objElencoRicetteRichiesta.cfAssistito = objElencoRicetteRichiesta.cfAssistito.Trim();
            if (objElencoRicetteRichiesta.cfAssistito.Length == 16)
            {
                //30/09/2019 Gestione OpenSSL
                objElencoRicetteRichiesta.cfAssistito = CriptaOpenSSL(objElencoRicetteRichiesta.cfAssistito);
                // As with the PIN, an empty encryption result stops the method: no service call is
                // made and no output is written.
                if (objElencoRicetteRichiesta.cfAssistito == "")
                {
                    return;
                }
            }      
            //
            objElencoRicetteRichiesta.nre = ReplaceString("Nre=", Lista[5] as string);
            objElencoRicetteRichiesta.dataPeriodoDal = ReplaceString("DataPeriodoDal=", Lista[6] as string);
            objElencoRicetteRichiesta.dataPeriodoAl = ReplaceString("DataPeriodoAl=", Lista[7] as string);
            objElencoRicetteRichiesta.statoRicetta = ReplaceString("StatoRicetta=", Lista[8] as string);
            objElencoRicetteRichiesta.tipoData = ReplaceString("TipoData=", Lista[9] as string);
            //
            //
            //Setto il rispettivo WS
            WsLib.WsClientFactory objWsClientFactory = new WsLib.WsClientFactory(GWSTipoChiamata);
            //
            //Eseguo la chiamata al WS
            WsLib.wsRicettaRicercaErogatore.ricercaErogatorePTClient objRicercaErogatorePTClient = objWsClientFactory.wsRicettaRicercaErogatoreClient(GUserName, GPassword, GSessionId);
            //
            try
            {
                // This is the only call that reaches the service. The three catches below cover
                // exceptions thrown here and in the formatting and writing that follow inside the
                // try. The factory and client were built before the try, so failures there are not
                // caught by them.
                ElencoRicetteRicevuta objElencoricetteRicevuta = objRicercaErogatorePTClient.elencoRicette(objElencoRicetteRichiesta);
                //
                //
                String sRecord = "[" + GTipoWS.ToString() + "]\r\n";
                //
                //
                sRecord = sRecord + "CodEsitoElencoRicette=" + objElencoricetteRicevuta.codEsitoElencoRicette + "\r\n";
                //
                //
                //Elaboro l'array elenco prescrizioni
                if (objElencoricetteRicevuta.ElencoRicette != null)
                {
                    // For a one-dimensional array, GetLength(0) equals Length, so the loop visits
                    // every entry from index 0 to the last.
                    for (int lCiclaElencoRicette = 0; lCiclaElencoRicette < objElencoricetteRicevuta.ElencoRicette.GetLength(0); lCiclaElencoRicette++)
                    {
                        // A null entry writes nothing but still uses up its index, so section
                        // numbers can have gaps. With entries [A, null, B], the file gets
                        // [ELENCONRE0] and [ELENCONRE2] and no [ELENCONRE1].
                        if (objElencoricetteRicevuta.ElencoRicette[lCiclaElencoRicette] != null)
                        {
                            //
                            sRecord = sRecord + "[ELENCONRE" + lCiclaElencoRicette.ToString() + "]\r\n";
                            // Concatenating a null field gives "Nre=" with an empty value rather
                            // than an exception, because C# string concatenation treats null as
                            // empty. Each recipe section always has these five keys in this order.
                            sRecord = sRecord + "Nre=" + objElencoricetteRicevuta.ElencoRicette[lCiclaElencoRicette].nre + "\r\n";
                            sRecord = sRecord + "DataPresaCarico=" + objElencoricetteRicevuta.ElencoRicette[lCiclaElencoRicette].dataPresaCarico + "\r\n";
                            sRecord = sRecord + "DataErogazione=" + objElencoricetteRicevuta.ElencoRicette[lCiclaElencoRicette].dataErogazione + "\r\n";
                            sRecord = sRecord + "StatoRicetta=" + objElencoricetteRicevuta.ElencoRicette[lCiclaElencoRicette].statoRicetta + "\r\n";
                            sRecord = sRecord + "Storico=" + objElencoricetteRicevuta.ElencoRicette[lCiclaElencoRicette].storico + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //Elaboro l'array elenco errori
                if (objElencoricetteRicevuta.ElencoErroriRicette != null)
                {
                    // Error sections follow all list sections and are numbered from 0 on their
                    // own, regardless of how many ELENCONRE sections came before.
                    for (int lCiclaErrori = 0; lCiclaErrori < objElencoricetteRicevuta.ElencoErroriRicette.GetLength(0); lCiclaErrori++)
                    {
                        // Null error entries are skipped the same way as null list entries,
                        // keeping their index, so [ERRORI] numbers can skip too.
                        if (objElencoricetteRicevuta.ElencoErroriRicette[lCiclaErrori] != null)
                        {
                            //
                            sRecord = sRecord + "[ERRORI" + lCiclaErrori.ToString() + "]\r\n";
                            sRecord = sRecord + "CodEsito=" + objElencoricetteRicevuta.ElencoErroriRicette[lCiclaErrori].codEsito + "\r\n";
                            sRecord = sRecord + "Esito=" + objElencoricetteRicevuta.ElencoErroriRicette[lCiclaErrori].esito + "\r\n";
                            // The key written is ProgrPrescr, while the reply field is progPresc.
                            // Readers of the output file must match the key as written here.
                            sRecord = sRecord + "ProgrPrescr=" + objElencoricetteRicevuta.ElencoErroriRicette[lCiclaErrori].progPresc + "\r\n";
                            sRecord = sRecord + "TipoErrore=" + objElencoricetteRicevuta.ElencoErroriRicette[lCiclaErrori].tipoErrore + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //Elaboro l'array comunicazioni
                if (objElencoricetteRicevuta.ElencoComunicazioni != null)
                {
                    // Communications come last, each as a [COMUNICAZIONIn] section holding only
                    // Codice and Messaggio. Null entries leave the same kind of index gap as
                    // above.
                    for (int lCiclaClassi = 0; lCiclaClassi < objElencoricetteRicevuta.ElencoComunicazioni.GetLength(0); lCiclaClassi++)
                    {
                        if (objElencoricetteRicevuta.ElencoComunicazioni[lCiclaClassi] != null)
                        {
                            //
                            sRecord = sRecord + "[COMUNICAZIONI" + lCiclaClassi.ToString() + "]\r\n";
                            // A reply with one recipe, no errors and one communication gives, in
                            // order: the GTipoWS header, CodEsitoElencoRicette, [ELENCONRE0] with
                            // five keys, then [COMUNICAZIONI0] with two keys.
                            sRecord = sRecord + "Codice=" + objElencoricetteRicevuta.ElencoComunicazioni[lCiclaClassi].codice + "\r\n";
                            sRecord = sRecord + "Messaggio=" + objElencoricetteRicevuta.ElencoComunicazioni[lCiclaClassi].messaggio + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // Opening a StreamWriter on a path replaces any existing file, so each run leaves
                // only its own result. Because the record already ends in "\r\n", WriteLine adds
                // one more line terminator and the file ends with an empty line.
                sScrivo.WriteLine(sRecord);
                // Close flushes the buffered text to disk before the factory is disposed. Without
                // it, the file could be left empty or cut short.
                sScrivo.Close();
                //
                //
                objWsClientFactory.Dispose();
            }
            catch (System.TimeoutException ex)
            {
                // A timeout replaces the whole reply with one [BLOCCO] section holding only the
                // exception message. No GTipoWS header is written, so a reader can tell a blocked
                // call from a service reply by the name of the first section.
                String sRecord = "[BLOCCO]\r\n";
                sRecord = sRecord + "Messaggio=" + ex.Message + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // The [BLOCCO] text goes to the same output path as a normal reply and overwrites
                // it the same way, so each run leaves exactly one of the two forms in the file.
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                objWsClientFactory.Dispose();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught before
                // it. C# rejects a catch clause that comes after one already catching its base
                // type. This branch also receives typed FaultException<T> faults sent back by the
                // service.
                String sRecord = "[BLOCCO]\r\n";
                sRecord = sRecord + "Messaggio=" + ex.Message + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                // Each of the three catch branches disposes the factory after writing, just as the
                // success path does.
                objWsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                String sRecord = "[BLOCCO]\r\n";
                // Only the communication branch adds the stack trace, placed straight after the
                // message with no separator. A stack trace spans several lines, so the Messaggio
                // value continues onto lines that are not Key=value pairs.
                sRecord = sRecord + "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // Apart from the extra stack trace, this output has the same single-section layout
                // as the timeout and fault branches.
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                objWsClientFactory.Dispose();
            }
            //
        }
       
        //
        /// <summary>
        /// Visualizza Prescrizione
        /// </summary>
        private static void VisualizzaPrescrittoRichiesta()
        {
            //--------------------------
            //attivo tutti i protocolli di rete
            //--------------------------
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // Funzione di verifica del certificato
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate
            (Object obj, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                // These are the same process-wide TLS and certificate settings as in
                // ElencoRicette. Assigning them again here means this method behaves the same
                // whether or not ElencoRicette ran first in the process.
                return (errors == System.Net.Security.SslPolicyErrors.None);
            };
            //--------------------------
            //
            //Creo la lista di parametri
            //
            ArrayList Lista = new ArrayList();
            // Only three input lines are used here: PIN, nre and cfMedico, at indexes 0 to 2. A
            // missing file or fewer lines makes the indexing below throw before any service call.
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput) == true)
            {
                //Leggo il file
                StreamReader sLeggo = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String sRecord = "";
                while (sRecord != null)
                {
                    sRecord = sLeggo.ReadLine();
                    if (sRecord != null)
                    {
                        Lista.Add(sRecord);
                    }
                }
                sLeggo.Close();
            }
            //
            //
            //
            //Imposto l'elenco di parametri
            VisualizzaPrescrittoRichiesta objVisualizzaPrescrittoRichiesta = new VisualizzaPrescrittoRichiesta();
            //
            objVisualizzaPrescrittoRichiesta.pinCode = ReplaceString("PinCode=", Lista[0] as string);
            // The request object above is of the imported type that shares this method's name. In
            // a type position, C# resolves the simple name to a type, not to the method. The PIN
            // is trimmed and then checked for the 10-character encryption rule, as in
            // ElencoRicette.
            objVisualizzaPrescrittoRichiesta.pinCode = objVisualizzaPrescrittoRichiesta.pinCode.Trim();
            if (objVisualizzaPrescrittoRichiesta.pinCode.Length == 10)
            {
                //30/09/2019 Gestione OpenSSL
                objVisualizzaPrescrittoRichiesta.pinCode = CriptaOpenSSL(objVisualizzaPrescrittoRichiesta.pinCode);
                // An empty result from CriptaOpenSSL ends the method with no service call and no
                // output file written.
                if (objVisualizzaPrescrittoRichiesta.pinCode == "")
                {
                    return;
                }
            }      
            //
            objVisualizzaPrescrittoRichiesta.nre = ReplaceString("Nre=", Lista[1] as string);
            // cfMedico is sent as ReplaceString returns it, neither trimmed nor encrypted, unlike
            // the PIN.
            objVisualizzaPrescrittoRichiesta.cfMedico = ReplaceString("CfMedico=", Lista[2] as string);
            //
            //
            //Setto il rispettivo WS
            WsClientFactory objWsClientFactory = new WsClientFactory(GWSTipoChiamata);
            //
            //Eseguo la chiamata al WS
            WsLib.wsVisualizzaPrescritto.visualizzaPrescrittoPTClient objVisualizzaPrescrittoPTClient = objWsClientFactory.wsVisualizzaPrescrittoClient(GUserName, GPassword, GSessionId);
            //
            try
            {
                // The show call. Every exception handled by the catches below starts here or in
                // the output-building lines that follow inside the try.
                VisualizzaPrescrittoRicevuta objVisualizzaPrescrittoRicevuta = objVisualizzaPrescrittoPTClient.visualizzaPrescritto(objVisualizzaPrescrittoRichiesta);
                //
                //
                String sRecord = "[" + GTipoWS.ToString() + "]\r\n";
                //
                //
                sRecord = sRecord + "Nre=" + objVisualizzaPrescrittoRicevuta.nre + "\r\n";
                // Header fields are written in a fixed order under the GTipoWS section. A null
                // field becomes an empty value after its key, so every header key appears in every
                // successful output, filled or not.
                sRecord = sRecord + "CfMedico1=" + objVisualizzaPrescrittoRicevuta.cfMedico1 + "\r\n";
                sRecord = sRecord + "CfMedico2=" + objVisualizzaPrescrittoRicevuta.cfMedico2 + "\r\n";
                sRecord = sRecord + "CodRegione=" + objVisualizzaPrescrittoRicevuta.codRegione + "\r\n";
                sRecord = sRecord + "CodASLAo=" + objVisualizzaPrescrittoRicevuta.codASLAo + "\r\n";
                sRecord = sRecord + "CodStruttura=" + objVisualizzaPrescrittoRicevuta.codStruttura + "\r\n";
                sRecord = sRecord + "CodSpecializzazione=" + objVisualizzaPrescrittoRicevuta.codSpecializzazione + "\r\n";
                sRecord = sRecord + "Testata1=" + objVisualizzaPrescrittoRicevuta.testata1 + "\r\n";
                sRecord = sRecord + "Testata2=" + objVisualizzaPrescrittoRicevuta.testata2 + "\r\n";
                sRecord = sRecord + "TipoRic=" + objVisualizzaPrescrittoRicevuta.tipoRic + "\r\n";
                sRecord = sRecord + "CodiceAss=" + objVisualizzaPrescrittoRicevuta.codiceAss + "\r\n";
                sRecord = sRecord + "CognNome=" + objVisualizzaPrescrittoRicevuta.cognNome + "\r\n";
                sRecord = sRecord + "Indirizzo=" + objVisualizzaPrescrittoRicevuta.indirizzo + "\r\n";
                sRecord = sRecord + "OscuramDati=" + objVisualizzaPrescrittoRicevuta.oscuramDati + "\r\n";
                sRecord = sRecord + "NumTessSasn=" + objVisualizzaPrescrittoRicevuta.numTessSasn + "\r\n";
                sRecord = sRecord + "SocNavigaz=" + objVisualizzaPrescrittoRicevuta.socNavigaz + "\r\n";
                sRecord = sRecord + "TipoPrescrizione=" + objVisualizzaPrescrittoRicevuta.tipoPrescrizione + "\r\n";
                sRecord = sRecord + "RicettaInterna=" + objVisualizzaPrescrittoRicevuta.ricettaInterna + "\r\n";
                sRecord = sRecord + "CodEsenzione=" + objVisualizzaPrescrittoRicevuta.codEsenzione + "\r\n";
                sRecord = sRecord + "NonEsente=" + objVisualizzaPrescrittoRicevuta.nonEsente + "\r\n";
                sRecord = sRecord + "Reddito=" + objVisualizzaPrescrittoRicevuta.reddito + "\r\n";
                sRecord = sRecord + "CodDiagnosi=" + objVisualizzaPrescrittoRicevuta.codDiagnosi + "\r\n";
                sRecord = sRecord + "DescrizioneDiagnosi=" + objVisualizzaPrescrittoRicevuta.descrizioneDiagnosi + "\r\n";
                // Dates and other values are written as they arrive in the reply object, with no
                // reformatting.
                sRecord = sRecord + "DataCompilazione=" + objVisualizzaPrescrittoRicevuta.dataCompilazione + "\r\n";
                sRecord = sRecord + "TipoVisita=" + objVisualizzaPrescrittoRicevuta.tipoVisita + "\r\n";
                sRecord = sRecord + "DispReg=" + objVisualizzaPrescrittoRicevuta.dispReg + "\r\n";
                sRecord = sRecord + "ProvAssistito=" + objVisualizzaPrescrittoRicevuta.provAssistito + "\r\n";
                sRecord = sRecord + "AslAssistito=" + objVisualizzaPrescrittoRicevuta.aslAssistito + "\r\n";
                sRecord = sRecord + "IndicazionePrescr=" + objVisualizzaPrescrittoRicevuta.indicazionePrescr + "\r\n";
                sRecord = sRecord + "Altro=" + objVisualizzaPrescrittoRicevuta.altro + "\r\n";
                sRecord = sRecord + "ClassePriorita=" + objVisualizzaPrescrittoRicevuta.classePriorita + "\r\n";
                sRecord = sRecord + "StatoEstero=" + objVisualizzaPrescrittoRicevuta.statoEstero + "\r\n";
                sRecord = sRecord + "IstituzCompetente=" + objVisualizzaPrescrittoRicevuta.istituzCompetente + "\r\n";
                sRecord = sRecord + "NumIdentPers=" + objVisualizzaPrescrittoRicevuta.numIdentPers + "\r\n";
                sRecord = sRecord + "NumIdentTess=" + objVisualizzaPrescrittoRicevuta.numIdentTess + "\r\n";
                sRecord = sRecord + "DataNascitaEstero=" + objVisualizzaPrescrittoRicevuta.dataNascitaEstero + "\r\n";
                sRecord = sRecord + "DataScadTessera=" + objVisualizzaPrescrittoRicevuta.dataScadTessera + "\r\n";
                // StatoProcesso, CodAutenticazione, DataInserimento and CodEsitoVisualizzazione
                // close the header block, before any indexed section starts.
                sRecord = sRecord + "StatoProcesso=" + objVisualizzaPrescrittoRicevuta.statoProcesso + "\r\n";
                sRecord = sRecord + "CodAutenticazione=" + objVisualizzaPrescrittoRicevuta.codAutenticazione + "\r\n";
                sRecord = sRecord + "DataInserimento=" + objVisualizzaPrescrittoRicevuta.dataInserimento + "\r\n";
                //---------02/08/2016
                sRecord = sRecord + "CodEsitoVisualizzazione=" + objVisualizzaPrescrittoRicevuta.codEsitoVisualizzazione + "\r\n";
                //
                //
                //Elaboro l'array dettagli prescrizioni
                if (objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni != null)
                {
                    // Each non-null detail entry becomes a [DETTAGLIOn] section with twenty keys.
                    // A null entry keeps its index, so numbering can skip: entries [A, null] give
                    // only [DETTAGLIO0].
                    for (int lCiclaDettaglioPrescrizioni = 0; lCiclaDettaglioPrescrizioni < objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni.GetLength(0); lCiclaDettaglioPrescrizioni++)
                    {
                        if (objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni] != null)
                        {
                            //
                            sRecord = sRecord + "[DETTAGLIO" + lCiclaDettaglioPrescrizioni.ToString() + "]\r\n";
                            // Keys are spelled with a leading capital while the reply fields start
                            // lower case. Any reader must match the keys exactly as written.
                            sRecord = sRecord + "CodProdPrest=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].codProdPrest + "\r\n";
                            sRecord = sRecord + "DescrProdPrest=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].descrProdPrest + "\r\n";
                            sRecord = sRecord + "CodGruppoEquival=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].codGruppoEquival + "\r\n";
                            sRecord = sRecord + "DescrGruppoEquival=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].descrGruppoEquival + "\r\n";
                            sRecord = sRecord + "TestoLibero=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].testoLibero + "\r\n";
                            sRecord = sRecord + "DescrTestoLiberoNote=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].descrTestoLiberoNote + "\r\n";
                            sRecord = sRecord + "NonSost=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].nonSost + "\r\n";
                            sRecord = sRecord + "MotivazNote=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].motivazNote + "\r\n";
                            sRecord = sRecord + "CodMotivazione=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].codMotivazione + "\r\n";
                            sRecord = sRecord + "NotaProd=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].notaProd + "\r\n";
                            sRecord = sRecord + "Quantita=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].quantita + "\r\n";
                            sRecord = sRecord + "Prescrizione1=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].prescrizione1 + "\r\n";
                            sRecord = sRecord + "Prescrizione2=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].prescrizione2 + "\r\n";
                            //---------02/08/2016
                            sRecord = sRecord + "CodCatalogoPrescr=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].codCatalogoPrescr + "\r\n";
                            sRecord = sRecord + "TipoAccesso=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].tipoAccesso + "\r\n";
                            sRecord = sRecord + "NumeroNota=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].numeroNota + "\r\n";
                            sRecord = sRecord + "CondErogabilita=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].condErogabilita + "\r\n";
                            sRecord = sRecord + "ApproprPrescrittiva=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].approprPrescrittiva + "\r\n";
                            sRecord = sRecord + "Patologia=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].patologia + "\r\n";
                            // The key NumeroSedute is filled from the field numsedute. Key and
                            // field differ, so searching the output for the field name will not
                            // find it.
                            sRecord = sRecord + "NumeroSedute=" + objVisualizzaPrescrittoRicevuta.ElencoDettagliPrescrizioni[lCiclaDettaglioPrescrizioni].numsedute + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //Elaboro l'array elenco errori
                if (objVisualizzaPrescrittoRicevuta.ElencoErroriRicette != null)
                {
                    // The error sections use the same keys and numbering as in ElencoRicette, so
                    // one parser can read [ERRORIn] sections from any of the three outputs.
                    for (int lCiclaErrori = 0; lCiclaErrori < objVisualizzaPrescrittoRicevuta.ElencoErroriRicette.GetLength(0); lCiclaErrori++)
                    {
                        if (objVisualizzaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori] != null)
                        {
                            //
                            sRecord = sRecord + "[ERRORI" + lCiclaErrori.ToString() + "]\r\n";
                            // The error key names CodEsito, Esito, ProgrPrescr and TipoErrore
                            // match those written by the other two methods.
                            sRecord = sRecord + "CodEsito=" + objVisualizzaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].codEsito + "\r\n";
                            sRecord = sRecord + "Esito=" + objVisualizzaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].esito + "\r\n";
                            sRecord = sRecord + "ProgrPrescr=" + objVisualizzaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].progPresc + "\r\n";
                            sRecord = sRecord + "TipoErrore=" + objVisualizzaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].tipoErrore + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //Elaboro l'array comunicazioni
                if (objVisualizzaPrescrittoRicevuta.ElencoComunicazioni != null)
                {
                    // Communications come after details and errors. Each section number starts
                    // from 0, independent of the DETTAGLIO and ERRORI counts.
                    for (int lCiclaClassi = 0; lCiclaClassi < objVisualizzaPrescrittoRicevuta.ElencoComunicazioni.GetLength(0); lCiclaClassi++)
                    {
                        if (objVisualizzaPrescrittoRicevuta.ElencoComunicazioni[lCiclaClassi] != null)
                        {
                            //
                            sRecord = sRecord + "[COMUNICAZIONI" + lCiclaClassi.ToString() + "]\r\n";
                            sRecord = sRecord + "Codice=" + objVisualizzaPrescrittoRicevuta.ElencoComunicazioni[lCiclaClassi].codice + "\r\n";
                            sRecord = sRecord + "Messaggio=" + objVisualizzaPrescrittoRicevuta.ElencoComunicazioni[lCiclaClassi].messaggio + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // The output file is overwritten as in ElencoRicette, and the record keeps its
                // trailing line terminator plus the one WriteLine adds.
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                //
                objWsClientFactory.Dispose();
                
            }
            catch (System.TimeoutException ex)
            {
                // Only the timeout message is kept. The GTipoWS header and any partial reply text
                // are dropped, because sRecord here is a new local variable.
                String sRecord = "[BLOCCO]\r\n";
                sRecord = sRecord + "Messaggio=" + ex.Message + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                objWsClientFactory.Dispose();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // This catch must stay ahead of the CommunicationException catch, because
                // FaultException is derived from it.
                String sRecord = "[BLOCCO]\r\n";
                sRecord = sRecord + "Messaggio=" + ex.Message + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                objWsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                String sRecord = "[BLOCCO]\r\n";
                // The stack trace is appended straight after the message, so this Messaggio value
                // runs over several lines of the file.
                sRecord = sRecord + "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // The blocked-call record replaces the output file exactly as a normal reply
                // would.
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                objWsClientFactory.Dispose();
            }
            //
        }
        //
        /// <summary>
        /// Annullamento di una prescrizione
        /// </summary>
        private static void AnnullaPrescrittoRichiesta()
        {
            //
            //--------------------------
            //attivo tutti i protocolli di rete
            //--------------------------
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // Funzione di verifica del certificato
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate
            (Object obj, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                // These are the same process-wide TLS and certificate settings as in the two other
                // methods, assigned again before the cancel request.
                return (errors == System.Net.Security.SslPolicyErrors.None);
            };
            //--------------------------
            //
            //Creo la lista di parametri
            //
            ArrayList Lista = new ArrayList();
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput) == true)
            {
                //Leggo il file
                StreamReader sLeggo = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String sRecord = "";
                while (sRecord != null)
                {
                    sRecord = sLeggo.ReadLine();
                    if (sRecord != null)
                    {
                        Lista.Add(sRecord);
                    }
                }
                sLeggo.Close();
            }
            //
            //
            //
            //Imposto l'elenco di parametri
            AnnullaPrescrittoRichiesta objAnnullaPrescrittoRichiesta = new AnnullaPrescrittoRichiesta();
            //
            objAnnullaPrescrittoRichiesta.pinCode = ReplaceString("PinCode=", Lista[0] as string);
            // Trimming happens before the length check, so blanks around a 10-character PIN do not
            // stop it from being encrypted.
            objAnnullaPrescrittoRichiesta.pinCode = objAnnullaPrescrittoRichiesta.pinCode.Trim();
            // Same length rule: only a PIN of 10 characters is encrypted, and
            // an empty encryption result ends the method with no output.
            if (objAnnullaPrescrittoRichiesta.pinCode.Length == 10)
            {
                //30/09/2019 Gestione OpenSSL
                objAnnullaPrescrittoRichiesta.pinCode = CriptaOpenSSL(objAnnullaPrescrittoRichiesta.pinCode);
                if (objAnnullaPrescrittoRichiesta.pinCode == "")
                {
                    return;
                }
            }    
            //
            objAnnullaPrescrittoRichiesta.nre = ReplaceString("Nre=", Lista[1] as string);
            // cfMedico goes into the request untrimmed and unencrypted, as in the show request.
            objAnnullaPrescrittoRichiesta.cfMedico = ReplaceString("CfMedico=", Lista[2] as string);
            //
            //
            //Setto il rispettivo WS
            WsClientFactory objWsClientFactory = new WsClientFactory(GWSTipoChiamata);
            //
            //Eseguo la chiamata al WS
            WsLib.wsAnnullaPrescritto.annullaPrescrittoPTClient objAnnullaPrescrittoPTClient = objWsClientFactory.wsAnnullaPrescrittoClient(GUserName, GPassword, GSessionId);
            //
            try
            {
                // The cancel call. The reply gives only an nre, an outcome code and two lists, so
                // the successful output is short: header, Nre, CodEsitoAnnullamento, then any
                // [ERRORIn] and [COMUNICAZIONIn] sections.
                AnnullaPrescrittoRicevuta objAnnullaPrescrittoRicevuta = objAnnullaPrescrittoPTClient.annullaPrescritto(objAnnullaPrescrittoRichiesta);
                //
                //
                String sRecord = "[" + GTipoWS.ToString() + "]\r\n";
                //
                //
                sRecord = sRecord + "Nre=" + objAnnullaPrescrittoRicevuta.nre + "\r\n";
                //
                //
                sRecord = sRecord + "CodEsitoAnnullamento=" + objAnnullaPrescrittoRicevuta.codEsitoAnnullamento + "\r\n";
                //
                //
                //
                //Elaboro l'array elenco errori
                if (objAnnullaPrescrittoRicevuta.ElencoErroriRicette != null)
                {
                    // There is no detail or recipe list here. Errors come first after the two
                    // header keys, with null entries skipped but keeping their index.
                    for (int lCiclaErrori = 0; lCiclaErrori < objAnnullaPrescrittoRicevuta.ElencoErroriRicette.GetLength(0); lCiclaErrori++)
                    {
                        if (objAnnullaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori] != null)
                        {
                            //
                            sRecord = sRecord + "[ERRORI" + lCiclaErrori.ToString() + "]\r\n";
                            // These are the same four error keys as in the other outputs,
                            // including ProgrPrescr filled from progPresc.
                            sRecord = sRecord + "CodEsito=" + objAnnullaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].codEsito + "\r\n";
                            sRecord = sRecord + "Esito=" + objAnnullaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].esito + "\r\n";
                            sRecord = sRecord + "ProgrPrescr=" + objAnnullaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].progPresc + "\r\n";
                            sRecord = sRecord + "TipoErrore=" + objAnnullaPrescrittoRicevuta.ElencoErroriRicette[lCiclaErrori].tipoErrore + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //Elaboro l'array comunicazioni
                if (objAnnullaPrescrittoRicevuta.ElencoComunicazioni != null)
                {
                    // Communication sections close the record, numbered from 0 independently of
                    // the error sections.
                    for (int lCiclaClassi = 0; lCiclaClassi < objAnnullaPrescrittoRicevuta.ElencoComunicazioni.GetLength(0); lCiclaClassi++)
                    {
                        if (objAnnullaPrescrittoRicevuta.ElencoComunicazioni[lCiclaClassi] != null)
                        {
                            //
                            sRecord = sRecord + "[COMUNICAZIONI" + lCiclaClassi.ToString() + "]\r\n";
                            sRecord = sRecord + "Codice=" + objAnnullaPrescrittoRicevuta.ElencoComunicazioni[lCiclaClassi].codice + "\r\n";
                            sRecord = sRecord + "Messaggio=" + objAnnullaPrescrittoRicevuta.ElencoComunicazioni[lCiclaClassi].messaggio + "\r\n";
                            //
                        }
                    }
                }
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // As in the other methods, the write replaces any previous output file, and the
                // factory is disposed only after the writer is closed.
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                //
                objWsClientFactory.Dispose();
            }
            catch (System.TimeoutException ex)
            {
                // A timeout on the cancel call writes only a [BLOCCO] section, with no Nre or
                // outcome code.
                String sRecord = "[BLOCCO]\r\n";
                sRecord = sRecord + "Messaggio=" + ex.Message + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                objWsClientFactory.Dispose();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // Service faults land here before the broader CommunicationException catch below,
                // and only their message is recorded.
                String sRecord = "[BLOCCO]\r\n";
                sRecord = sRecord + "Messaggio=" + ex.Message + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                objWsClientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                String sRecord = "[BLOCCO]\r\n";
                // As in the other two methods, only this branch adds the multi-line stack trace
                // after the message.
                sRecord = sRecord + "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                //
                //
                //---------02/08/2016
                sRecord = InfoAutore(sRecord);
                //
                //
                //Scrivo il file
                StreamWriter sScrivo = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // The communication-error record overwrites the output file like every other
                // outcome of this method.
                sScrivo.WriteLine(sRecord);
                sScrivo.Close();
                //
                objWsClientFactory.Dispose();
            }
            //
        }
    }
}
