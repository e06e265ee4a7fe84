/*
 * Builds requests for the wsInvioErogato and wsAnnullaErogato services from a positional,
 * line-based input file, sends them through WsLib clients, and writes the receipt or an error
 * block to an output file as key=value sections. Both methods follow the same path. They set
 * process-wide TLS options, read every line of the input file into a list, and map fixed list
 * positions onto a request object. They encrypt the pin and fiscal-code values when those have an
 * exact length, call the service through a WsClientFactory built from GWSTipoChiamata, and write
 * the result to GFileNameWSOutput under GPathFile. State is shared through static fields of the
 * partial Program class. InviaErogato also sets GWSTipoServizio, which decides both the request
 * fields and whether its output carries a ticket section.
 */
namespace ConsoleApplication1
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using WsLib;

    using System.Windows.Forms;
    using System.ServiceModel.Channels;
    using System.ServiceModel;
    using System.Net.Security;

    partial class Program
    {
        /// <summary>
        /// Builds one InvioErogatoRichiesta from a header taken at fixed list positions and one
        /// detail per 32-line block that follows it. Sends the request and writes the receipt. It
        /// returns early without calling the service or writing any output when encryption of the
        /// pin or fiscal code yields an empty string.
        /// </summary>
        static void InviaErogato()
        {
            // This setting applies to every later ServicePointManager connection in the process,
            // not only to this call; only TLS 1.1 and 1.2 remain allowed.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when SslPolicyErrors is None, so any
            // chain or name mismatch makes the TLS handshake, and with it the service call, fail.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate(object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

            // Each element is one input line as a string, in file order; later code reads them by
            // fixed index, so the file layout is positional rather than keyed.
            ArrayList lis = new ArrayList();
            // When the file is absent the list stays empty, and the first indexed read below
            // throws ArgumentOutOfRangeException before any request is built; the header reads
            // need at least 16 lines.
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader sr = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string s = "";
                // ReadLine returns null at end of file, which both ends the loop and keeps the
                // null out of the list; blank lines are kept, so positions never shift.
                while (s != null)
                {
                    s = sr.ReadLine();
                    if (s != null)
                        lis.Add(s);
                }
                sr.Close();
            }
            WsLib.wsInvioErogato.InvioErogatoRichiesta invioErogatoRichiesta = new WsLib.wsInvioErogato.InvioErogatoRichiesta();
            // Element 9 is read first because whether its value is empty decides which field set
            // the request and every detail carry.
            invioErogatoRichiesta.tipoErogazioneSpec = ReplaceString("TipoErogazioneSpec=", lis[9] as string);
            // GWSTipoServizio is a shared static. When the spec value is empty it is true: only
            // the ticket field is set here, each detail takes the else-branch fields, and the
            // output adds a DATITICKET section.
            GWSTipoServizio = invioErogatoRichiesta.tipoErogazioneSpec == "";
            if (!GWSTipoServizio)
            {
                // With a non-empty spec, elements 8, 9, 11 and 12 are mapped, and element 10 is
                // read only in the other branch.
                invioErogatoRichiesta.prescrizioneFruita = ReplaceString("PrescrizioneFruita=", lis[8] as string);
                invioErogatoRichiesta.tipoErogazioneSpec = ReplaceString("TipoErogazioneSpec=", lis[9] as string);
                invioErogatoRichiesta.quotaFissa = ReplaceString("QuotaFissa=", lis[11] as string);
                invioErogatoRichiesta.franchigia = ReplaceString("Franchigia=", lis[12] as string);
            }
            else
            {
                invioErogatoRichiesta.ticket = ReplaceString("Ticket=", lis[10] as string);
            }
            // The pin is trimmed before its length is tested, so surrounding spaces in the file do
            // not stop a 10-character value from matching.
            invioErogatoRichiesta.pinCode = ReplaceString("PinCode=", lis[0] as string);
            invioErogatoRichiesta.pinCode = invioErogatoRichiesta.pinCode.Trim();
            // Only a value of exactly 10 characters is passed to CriptaOpenSSL; any other length
            // is sent as read. An empty result ends the method with no service call and no output
            // file written.
            if (invioErogatoRichiesta.pinCode.Length == 10)
            {
                invioErogatoRichiesta.pinCode = CriptaOpenSSL(invioErogatoRichiesta.pinCode);
                if (invioErogatoRichiesta.pinCode == "")
                    return;
            }
            // pwd is always sent as an empty string, whatever the input file contains.
            invioErogatoRichiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", lis[1] as string);
            invioErogatoRichiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", lis[2] as string);
            invioErogatoRichiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", lis[3] as string);
            invioErogatoRichiesta.pwd = "";
            invioErogatoRichiesta.nre = ReplaceString("Nre=", lis[5] as string);
            invioErogatoRichiesta.cfAssistito = ReplaceString("CfAssistito=", lis[6] as string);
            invioErogatoRichiesta.cfAssistito = invioErogatoRichiesta.cfAssistito.Trim();
            // The same rule as for the pin applies: only a trimmed value of exactly 16 characters
            // is encrypted, and an empty encryption result ends the method without output.
            if (invioErogatoRichiesta.cfAssistito.Length == 16)
            {
                invioErogatoRichiesta.cfAssistito = CriptaOpenSSL(invioErogatoRichiesta.cfAssistito);
                if (invioErogatoRichiesta.cfAssistito == "")
                    return;
            }
            // Elements 7, 13 and 15 complete the header; detail blocks start after element 18.
            invioErogatoRichiesta.tipoOperazione = ReplaceString("TipoOperazione=", lis[7] as string);
            invioErogatoRichiesta.galDirChiamAltro = ReplaceString("GalDirChiamAltro=", lis[13] as string);
            invioErogatoRichiesta.dataSpedizione = ReplaceString("DataSpedizione=", lis[15] as string);

            // The details are gathered in a list and converted with ToArray at the end, because
            // the request property receives an array.
            List<WsLib.wsInvioErogato.dettaglioPrescrizioneInvioErogatoType> elenco = new List<WsLib.wsInvioErogato.dettaglioPrescrizioneInvioErogatoType>();
            // i is the base of the current block; that block's fields sit at i+1 through i+32, so
            // the first block uses elements 19 to 50.
            int i = 18;
            // The block count is (Count-19)/32 with integer truncation, so trailing lines short of
            // a full block are ignored. With 51 lines, 32/32 gives 1 block, and with 83 lines,
            // 64/32 gives 2 blocks, the second at elements 51 to 82. With 16 to 18 lines the
            // negative numerator truncates to 0 and the detail array is empty.
            for (int c = 0; c < (lis.Count-19) / 32; c++)
            {
                WsLib.wsInvioErogato.dettaglioPrescrizioneInvioErogatoType dettaglio = new WsLib.wsInvioErogato.dettaglioPrescrizioneInvioErogatoType();
                // Within a block this branch reads offsets 3, 10, 18 and 24 to 29, and the else
                // branch reads 2, 7 to 9, 11, 13, 14 and 19 to 23. Offsets 1, 4 to 6, 12, 15 to 17
                // and 30 to 32 are read for every detail.
                if (!GWSTipoServizio)
                {
                    dettaglio.descrTestoLiberoNote = ReplaceString("DescrTestoLiberoNote=", lis[i+3] as string);
                    dettaglio.codBranca = ReplaceString("CodBranca=", lis[i+10] as string);
                    dettaglio.prezzoRimborso = ReplaceString("PrezzoRimborso=", lis[i+18] as string);
                    dettaglio.codPresidio = ReplaceString("CodPresidio=", lis[i+24] as string);
                    dettaglio.codReparto = ReplaceString("CodReparto=", lis[i+25] as string);
                    dettaglio.codCatalogoPrescr = ReplaceString("CodCatalogoPrescr=", lis[i + 26] as string);
                    dettaglio.codCatalogoPrescr = dettaglio.codCatalogoPrescr.Trim();
                    dettaglio.codCatalogoErog = ReplaceString("CodCatalogoErog=", lis[i + 27] as string);
                    dettaglio.codCatalogoErog = dettaglio.codCatalogoErog.Trim();
                    // GaranziaTempiMax and DataPrenotazione are assigned only when non-empty, so a
                    // blank line leaves the property at its default instead of an empty string.
                    if (ReplaceString("GaranziaTempiMax=", lis[i + 28] as string) != "")
                        dettaglio.garanziaTempiMax = ReplaceString("GaranziaTempiMax=", lis[i + 28] as string);
                    if (ReplaceString("DataPrenotazione=", lis[i + 29] as string) != "")
                        dettaglio.dataPrenotazione = ReplaceString("DataPrenotazione=", lis[i + 29] as string);
                }
                else
                {
                    dettaglio.codGruppoEquival = ReplaceString("CodGruppoEquival=", lis[i + 2] as string);
                    dettaglio.motivazSostProd = ReplaceString("MotivazSostProd=", lis[i + 7] as string);
                    dettaglio.targa = ReplaceString("Targa=", lis[i + 8] as string);
                    dettaglio.dichTargaDoppia = ReplaceString("DichTargaDoppia=", lis[i + 9] as string);
                    dettaglio.tipoErogazioneFarm = ReplaceString("TipoErogazioneFarm=", lis[i + 11] as string);
                    dettaglio.ticketConfezione = ReplaceString("TicketConfezione=", lis[i + 13] as string);
                    dettaglio.diffGenerico = ReplaceString("DiffGenerico=", lis[i + 14] as string);
                    dettaglio.onereProd = ReplaceString("OnereProd=", lis[i + 19] as string);
                    dettaglio.scontoSSN = ReplaceString("ScontoSSN=", lis[i + 20] as string);
                    dettaglio.extraScontoIndustria = ReplaceString("ExtraScontoIndustria=", lis[i + 21] as string);
                    dettaglio.extraScontoPayback = ReplaceString("ExtraScontoPayback=", lis[i + 22] as string);
                    dettaglio.extraScontoDL31052010 = ReplaceString("ExtraScontoDL31052010=", lis[i + 23] as string);
                }
                // The two product codes are trimmed, while most other detail fields are passed on
                // exactly as ReplaceString returns them.
                dettaglio.codProdPrest = ReplaceString("CodProdPrest=", lis[i + 1] as string);
                dettaglio.codProdPrest = dettaglio.codProdPrest.Trim();
                dettaglio.codProdPrestErog = ReplaceString("CodProdPrestErog=", lis[i + 4] as string);
                dettaglio.codProdPrestErog = dettaglio.codProdPrestErog.Trim();
                dettaglio.descrProdPrestErog = ReplaceString("DescrProdPrestErog=", lis[i + 5] as string);
                dettaglio.flagErog = ReplaceString("FlagErog=", lis[i + 6] as string);
                dettaglio.prezzo = ReplaceString("Prezzo=", lis[i + 12] as string);
                dettaglio.quantitaErogata = ReplaceString("QuantitaErogata=", lis[i + 15] as string);
                dettaglio.dataIniErog = ReplaceString("DataIniErog=", lis[i + 16] as string);
                dettaglio.dataFineErog = ReplaceString("DataFineErog=", lis[i + 17] as string);
                dettaglio.dispFust1 = ReplaceString("DispFust1=", lis[i + 30] as string);
                dettaglio.dispFust2 = ReplaceString("DispFust2=", lis[i + 31] as string);
                dettaglio.dispFust3 = ReplaceString("DispFust3=", lis[i + 32] as string);
                elenco.Add(dettaglio);
                // Adding 32 makes the next base equal to the last element of the block just read,
                // which is why reads use offsets 1 to 32 rather than 0 to 31.
                i = i + 32;
            }
            invioErogatoRichiesta.ElencoDettagliPrescrInviiErogato = elenco.ToArray();

            // Each handled path, success or one of the three caught exceptions, disposes the
            // factory after writing the output file.
            WsClientFactory clientFactory = new WsClientFactory(GWSTipoChiamata);

            // The client is created outside the try, so an exception raised here propagates
            // without any output file being written.
            WsLib.wsInvioErogato.invioErogatoPTClient invioErogatoClient = clientFactory.wsInvioErogatoClient(GUserName,GPassword,GSessionId);
            try
            {
                // This is the single blocking service call; the rest of the try only formats the
                // receipt.
                WsLib.wsInvioErogato.InvioErogatoRicevuta invioErogatoRicevuta = invioErogatoClient.invioErogato(invioErogatoRichiesta);

                // The output is INI-like text: a header section named after GTipoWS, then further
                // sections, each value written as key=value followed by CRLF.
                string OutPut = "[" + GTipoWS.ToString() + "]\r\n";
                OutPut = OutPut + "Nre=" + invioErogatoRicevuta.nre + "\r\n";
                OutPut = OutPut + "DataRicezione=" + invioErogatoRicevuta.dataRicezione + "\r\n";
                OutPut = OutPut + "CodAutenticazione=" + invioErogatoRicevuta.codAutenticazione + "\r\n";
                OutPut = OutPut + "CodEsitoInserimento=" + invioErogatoRicevuta.codEsitoInserimento + "\r\n";
                if (invioErogatoRicevuta.ElencoErroriRicette != null)
                {
                    // Section numbers come from the array index and null entries are skipped, so
                    // numbering can have gaps, for example ERRORI0 then ERRORI2 when entry 1 is
                    // null.
                    for (int j = 0; j < invioErogatoRicevuta.ElencoErroriRicette.GetLength(0); j++)
                    {
                        if (invioErogatoRicevuta.ElencoErroriRicette[j] != null)
                        {
                            OutPut = OutPut + "[ERRORI" + j.ToString() + "]\r\n";
                            OutPut = OutPut + "CodEsito=" + invioErogatoRicevuta.ElencoErroriRicette[j].codEsito + "\r\n";
                            OutPut = OutPut + "Esito=" + invioErogatoRicevuta.ElencoErroriRicette[j].esito + "\r\n";
                            OutPut = OutPut + "ProgrPrescr=" + invioErogatoRicevuta.ElencoErroriRicette[j].progPresc + "\r\n";
                            OutPut = OutPut + "TipoErrore=" + invioErogatoRicevuta.ElencoErroriRicette[j].tipoErrore + "\r\n";
                        }
                    }
                }
                if (invioErogatoRicevuta.ElencoComunicazioni != null)
                {
                    for (int j = 0; j < invioErogatoRicevuta.ElencoComunicazioni.GetLength(0); j++)
                    {
                        if (invioErogatoRicevuta.ElencoComunicazioni[j] != null)
                        {
                            OutPut = OutPut + "[COMUNICAZIONI" + j.ToString() + "]\r\n";
                            OutPut = OutPut + "Codice=" + invioErogatoRicevuta.ElencoComunicazioni[j].codice + "\r\n";
                            OutPut = OutPut + "Messaggio=" + invioErogatoRicevuta.ElencoComunicazioni[j].messaggio + "\r\n";
                        }
                    }
                }
                // The ticket section appears only when the request was built with an empty spec
                // value, matching the field choice made earlier.
                if (GWSTipoServizio)
                {
                    OutPut = OutPut + "[DATITICKET]\r\n";
                    OutPut = OutPut + "CalcoloEffettuato=" + invioErogatoRicevuta.calcoloEffettuato + "\r\n";
                    OutPut = OutPut + "TicketTotale=" + invioErogatoRicevuta.ticketTotale + "\r\n";
                    // The per-item breakdown is written only when calcoloEffettuato is the string
                    // "0" and the list is present. Its sections carry no number, so a reader must
                    // rely on their order.
                    if (invioErogatoRicevuta.calcoloEffettuato == "0" && invioErogatoRicevuta.ElencoDettagliTicket != null)
                    {
                        for (int j = 0; j < invioErogatoRicevuta.ElencoDettagliTicket.GetLength(0); j++)
                        {
                            if (invioErogatoRicevuta.ElencoDettagliTicket[j] != null)
                            {
                                OutPut = OutPut + "[RIPARTIZIONETICKET]\r\n";
                                OutPut = OutPut + "CodProdPrestErog=" + invioErogatoRicevuta.ElencoDettagliTicket[j].codProdPrestErog + "\r\n";
                                OutPut = OutPut + "ProgrPresc=" + invioErogatoRicevuta.ElencoDettagliTicket[j].progrPresc + "\r\n";
                                OutPut = OutPut + "TicketConfezione=" + invioErogatoRicevuta.ElencoDettagliTicket[j].ticketConfezione + "\r\n";
                                OutPut = OutPut + "DiffGenerico=" + invioErogatoRicevuta.ElencoDettagliTicket[j].diffGenerico + "\r\n";
                                OutPut = OutPut + "Prezzo=" + invioErogatoRicevuta.ElencoDettagliTicket[j].prezzo + "\r\n";
                            }
                        }
                    }
                }
                OutPut = InfoAutore(OutPut);
                // A StreamWriter opened with only a path creates or overwrites the file, so each
                // run replaces the previous response; WriteLine adds one more CRLF after the
                // already terminated text.
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutPut);
                sw.Close();
                clientFactory.Dispose();
            }
            catch (System.TimeoutException toutex)
            {
                // Each handled failure writes a single BLOCCO section holding the exception
                // message to the same output file in place of the receipt. Exceptions of other
                // types propagate without writing it.
                string messaggioErrore = "[BLOCCO]\r\n";
                messaggioErrore = messaggioErrore + "Messaggio=" + toutex.Message + "\r\n";
                messaggioErrore = InfoAutore(messaggioErrore);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(messaggioErrore);
                sw.Close();
                clientFactory.Dispose();
            }
            catch (System.ServiceModel.FaultException faultex)
            {
                // FaultException derives from CommunicationException, so its catch must come
                // first; the reverse order would not compile.
                string messaggioErrore = "[BLOCCO]\r\n";
                messaggioErrore = messaggioErrore + "Messaggio=" + faultex.Message + "\r\n";
                messaggioErrore = InfoAutore(messaggioErrore);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(messaggioErrore);
                sw.Close();
                clientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                string messaggioErrore = "[BLOCCO]\r\n";
                // Only this path appends the stack trace, placed directly after the message with
                // no separator, so the Messaggio value may span several lines.
                messaggioErrore = messaggioErrore + "Messaggio=" + exc.Message + exc.StackTrace + "\r\n";
                messaggioErrore = InfoAutore(messaggioErrore);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(messaggioErrore);
                sw.Close();
                clientFactory.Dispose();
            }
        }
        /// <summary>
        /// Sends an AnnullaErogatoRichiesta built from elements 0 to 3 and 5 to 7 only, with no
        /// detail blocks and no ticket section. Reading, encryption, output and error handling
        /// follow the same rules as InviaErogato.
        /// </summary>
        static void AnnullaErogatoRichiesta()
        {
            // The same process-wide TLS options are set here too, so this method does not depend
            // on which method ran before it.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate(object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

            // At least 8 lines are needed, since element 7 is the highest one read; a missing file
            // leaves the list empty and the read of element 0 throws.
            ArrayList lis = new ArrayList();
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader sr = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string s = "";
                while (s != null)
                {
                    s = sr.ReadLine();
                    if (s != null)
                        lis.Add(s);
                }
                sr.Close();
            }

            WsLib.wsAnnullaErogato.AnnullaErogatoRichiesta annullaErogatoRichiesta = new WsLib.wsAnnullaErogato.AnnullaErogatoRichiesta();
            annullaErogatoRichiesta.pinCode = ReplaceString("PinCode=", lis[0] as string);
            annullaErogatoRichiesta.pinCode = annullaErogatoRichiesta.pinCode.Trim();
            // The pin is encrypted only at exactly 10 characters after trimming; an empty result
            // returns with no call and no output file.
            if (annullaErogatoRichiesta.pinCode.Length == 10)
            {
                annullaErogatoRichiesta.pinCode = CriptaOpenSSL(annullaErogatoRichiesta.pinCode);
                if (annullaErogatoRichiesta.pinCode == "")
                    return;
            }
            annullaErogatoRichiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", lis[1] as string);
            annullaErogatoRichiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", lis[2] as string);
            annullaErogatoRichiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", lis[3] as string);
            annullaErogatoRichiesta.pwd = "";
            annullaErogatoRichiesta.nre = ReplaceString("Nre=", lis[5] as string);
            annullaErogatoRichiesta.cfAssistito = ReplaceString("CfAssistito=", lis[6] as string);
            annullaErogatoRichiesta.cfAssistito = annullaErogatoRichiesta.cfAssistito.Trim();
            // The fiscal code is encrypted only at exactly 16 characters after trimming; an empty
            // result returns with no call and no output file.
            if (annullaErogatoRichiesta.cfAssistito.Length == 16)
            {
                annullaErogatoRichiesta.cfAssistito = CriptaOpenSSL(annullaErogatoRichiesta.cfAssistito);
                if (annullaErogatoRichiesta.cfAssistito == "")
                    return ;
            }
            // codAnnullamento comes from element 7, the position InviaErogato reads as
            // TipoOperazione, so the two input layouts match only up to element 6.
            annullaErogatoRichiesta.codAnnullamento = ReplaceString("CodiceAnnullamento=", lis[7] as string);

            WsClientFactory clientFactory = new WsClientFactory(GWSTipoChiamata);

            // As in InviaErogato, the client is built outside the try, so a failure here writes no
            // output file.
            WsLib.wsAnnullaErogato.annullaErogatoPTClient annullaErogatoClient = clientFactory.wsAnnullaErogatoClient(GUserName, GPassword, GSessionId);
            try
            {
                WsLib.wsAnnullaErogato.AnnullaErogatoRicevuta annullaErogatoRicevuta = annullaErogatoClient.annullaErogato(annullaErogatoRichiesta);

                // The layout is the same as the send receipt, except that the result key is
                // CodEsitoAnnullamento and no ticket section follows.
                string OutPut = "[" + GTipoWS.ToString() + "]\r\n";
                OutPut = OutPut + "Nre=" + annullaErogatoRicevuta.nre + "\r\n";
                OutPut = OutPut + "DataRicezione=" + annullaErogatoRicevuta.dataRicezione + "\r\n";
                OutPut = OutPut + "CodAutenticazione=" + annullaErogatoRicevuta.codAutenticazione + "\r\n";
                OutPut = OutPut + "CodEsitoAnnullamento=" + annullaErogatoRicevuta.codEsitoAnnullamento + "\r\n";
                if (annullaErogatoRicevuta.ElencoErroriRicette != null)
                {
                    // The index is used as the section number and null entries are skipped, so
                    // ERRORI numbers can have gaps.
                    for (int i = 0; i < annullaErogatoRicevuta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (annullaErogatoRicevuta.ElencoErroriRicette[i] != null)
                        {
                            OutPut = OutPut + "[ERRORI" + i.ToString() + "]\r\n";
                            OutPut = OutPut + "CodEsito=" + annullaErogatoRicevuta.ElencoErroriRicette[i].codEsito + "\r\n";
                            OutPut = OutPut + "Esito=" + annullaErogatoRicevuta.ElencoErroriRicette[i].esito + "\r\n";
                            OutPut = OutPut + "ProgrPrescr=" + annullaErogatoRicevuta.ElencoErroriRicette[i].progPresc + "\r\n";
                            OutPut = OutPut + "TipoErrore=" + annullaErogatoRicevuta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }
                if (annullaErogatoRicevuta.ElencoComunicazioni != null)
                {
                    for (int i = 0; i < annullaErogatoRicevuta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (annullaErogatoRicevuta.ElencoComunicazioni[i] != null)
                        {
                            OutPut = OutPut + "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            OutPut = OutPut + "Codice=" + annullaErogatoRicevuta.ElencoComunicazioni[i].codice + "\r\n";
                            OutPut = OutPut + "Messaggio=" + annullaErogatoRicevuta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }
                OutPut = InfoAutore(OutPut);
                // The output file is created or overwritten, replacing any earlier response in it.
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(OutPut);
                sw.Close();
                clientFactory.Dispose();
            }
            catch (System.TimeoutException toutex)
            {
                // A timeout, a FaultException or a CommunicationException each replace the output
                // with a single BLOCCO section; other exception types propagate and leave the file
                // as it was.
                string messaggioErrore = "[BLOCCO]\r\n";
                messaggioErrore = messaggioErrore + "Messaggio=" + toutex.Message + "\r\n";
                messaggioErrore = InfoAutore(messaggioErrore);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(messaggioErrore);
                sw.Close();
                clientFactory.Dispose();
            }
            catch (System.ServiceModel.FaultException faultex)
            {
                // This catch must precede the CommunicationException one because FaultException
                // derives from it.
                string messaggioErrore = "[BLOCCO]\r\n";
                messaggioErrore = messaggioErrore + "Messaggio=" + faultex.Message + "\r\n";
                messaggioErrore = InfoAutore(messaggioErrore);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(messaggioErrore);
                sw.Close();
                clientFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                string messaggioErrore = "[BLOCCO]\r\n";
                // The stack trace follows the message with no separator and may add several lines
                // inside the Messaggio value.
                messaggioErrore = messaggioErrore + "Messaggio=" + exc.Message + exc.StackTrace + "\r\n";
                messaggioErrore = InfoAutore(messaggioErrore);
                StreamWriter sw = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                sw.WriteLine(messaggioErrore);
                sw.Close();
                clientFactory.Dispose();
            }
        }
    }
}
