/*
 * Sends requests to four web services and records each outcome for another process to read. The
 * four operations are sending dispensed deferred prescriptions, cancelling them, suspending them
 * and fetching a monthly report. Each method follows the same steps. It sets process-wide TLS
 * options, reads GPathFile\GFileNameWSInput into a list of lines, maps fixed line positions to
 * request fields through ReplaceString, and encrypts the pin and cfAssistito with CriptaOpenSSL
 * when they have the expected length. It then gets a client from WsClientFactory using the shared
 * static credentials and writes either key=value sections or a [BLOCCO] section, passed through
 * InfoAutore, to GFileNameWSOutput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Pipes;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml.Serialization;
using WsLib;
using WsLib.wsRicettaDifferita;
using WsLib.wsAnnullaErogatoDiff;
using WsLib.wsSospendiErogato;
using WsLib.wsReportErogatoMensile;
using wsAnnullaErogatoDiff = WsLib.wsAnnullaErogatoDiff;
using wsSospendiErogato = WsLib.wsSospendiErogato;
using wsReportErogatoMensile = WsLib.wsReportErogatoMensile;

namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// Builds an InvioErogatoDiffRichiesta from the input file, reading one value per line at
        /// fixed indices. It sends the request to the ricettaDifferita service and writes either
        /// the receipt or a [BLOCCO] section to the output file. Indices 0–3 and 5–8 hold header
        /// fields, 35 holds GalDirChiamAltro and 37 DataSpedizione. Detail blocks start at index 44.
        /// </summary>
        private static void InviaErogatoDiff()
        {
            // Both assignments change ServicePointManager, which is process-wide state, so they
            // affect every later HTTPS connection in the process and not only this call. TLS 1.1
            // and 1.2 are the only protocols allowed.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // The callback accepts the server certificate only when the platform reported no SSL
            // policy errors, so a name mismatch or an untrusted chain makes the service call fail.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => { return errors == SslPolicyErrors.None; };

            // Lines are later looked up purely by their position in this list, so the order of
            // lines in the input file is the file format; a missing or extra line shifts every
            // later field.
            ArrayList ContenuFileInput = new ArrayList();

            // If the file is absent the list stays empty, and the first indexed read below throws
            // ArgumentOutOfRangeException before the try block is reached, so no output file is
            // written.
            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileInput = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String line = "";
                // The loop ends on the first null from ReadLine, which means end of file; blank
                // lines come back as empty strings and still take up an index.
                while (line != null)
                {
                    line = FileInput.ReadLine();
                    if (line != null)
                    {
                        ContenuFileInput.Add(line);
                    }
                }
                FileInput.Close();
            }

            InvioErogatoDiffRichiesta Richiesta = new InvioErogatoDiffRichiesta();
            // tipoErogazioneSpec is read before anything else because whether it is empty decides
            // which set of fields the whole request carries.
            Richiesta.tipoErogazioneSpec = ReplaceString("TipoErogazioneSpec=", ContenuFileInput[31] as String);
            GWSTipoServizio = Richiesta.tipoErogazioneSpec == "";
            if (GWSTipoServizio == false)
            {
                Richiesta.prescrizioneFruita = ReplaceString("PrescrizioneFruita=", ContenuFileInput[30] as String);
                Richiesta.tipoErogazioneSpec = ReplaceString("TipoErogazioneSpec=", ContenuFileInput[31] as String);
                Richiesta.quotaFissa = ReplaceString("QuotaFissa=", ContenuFileInput[33] as String);
                Richiesta.franchigia = ReplaceString("Franchigia=", ContenuFileInput[34] as String);
            }
            else
            {
                Richiesta.ticket = ReplaceString("Ticket=", ContenuFileInput[32] as String);
            }

            // The value is trimmed before the length test, so surrounding spaces do not stop a pin
            // from being encrypted.
            Richiesta.pinCode = ReplaceString("PinCode=", ContenuFileInput[0] as String);
            Richiesta.pinCode = Richiesta.pinCode.Trim();

            // Only a pin of exactly 10 characters goes through CriptaOpenSSL. For example, "
            // 1234567890 " trims to 10 characters and is encrypted, while a 12-character or empty
            // value is sent unchanged.
            if (Richiesta.pinCode.Length == 10)
            {
                Richiesta.pinCode = CriptaOpenSSL(Richiesta.pinCode);
                // An empty result from CriptaOpenSSL ends the method: no service call is made and
                // no output file is written, so any earlier output file is left as it was.
                if (Richiesta.pinCode == "")
                {
                    return;
                }
            }

            Richiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", ContenuFileInput[1] as String);
            Richiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", ContenuFileInput[2] as String);
            Richiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", ContenuFileInput[3] as String);
            // pwd is always sent empty; GUserName, GPassword and GSessionId are handed to the
            // client factory instead.
            Richiesta.pwd = "";
            Richiesta.numSegnalazioneAnomalia = ReplaceString("NumSegnalazioneAnomalia=", ContenuFileInput[5] as String);
            Richiesta.nre = ReplaceString("Nre=", ContenuFileInput[6] as String);
            Richiesta.cfMedico1 = ReplaceString("CfMedico1=", ContenuFileInput[7] as String);
            Richiesta.cfAssistito = ReplaceString("CfAssistito=", ContenuFileInput[8] as String);
            // Same rule as the pin: trim first, then encrypt only at exactly 16 characters, and
            // return without any network call if the encrypted value comes back empty.
            Richiesta.cfAssistito = Richiesta.cfAssistito.Trim();

            if (Richiesta.cfAssistito.Length == 16)
            {
                Richiesta.cfAssistito = CriptaOpenSSL(Richiesta.cfAssistito);
                if (Richiesta.cfAssistito == "")
                {
                    return;
                }
            }
            
            Richiesta.galDirChiamAltro = ReplaceString("GalDirChiamAltro=", ContenuFileInput[35] as String);
            Richiesta.dataSpedizione = ReplaceString("DataSpedizione=", ContenuFileInput[37] as String);

            // Details are added in file order, and that order is kept in
            // ElencoDettagliPrescrInviiDiffErogato.
            List<dettaglioPrescrizioneInvioDiffErogatoType> ElencoDettagli = new List<dettaglioPrescrizioneInvioDiffErogatoType>();

            // li marks the start of the current detail block, and every detail field is read at li
            // plus a fixed offset. dispFust5 sits at li + 43, which is the
            // same index the next iteration starts from.
            Int32 li = 43;
            // The number of detail blocks is (lines read − 44) /
            // 43, using integer division. A trailing partial block is
            // dropped, and a file no longer than that yields zero details.
            for (Int32 l = 0; l < (ContenuFileInput.Count - 44) / 43; l++)
            {
                // A new object per block means fields the current branch does not set keep their
                // defaults instead of carrying over values from the previous block.
                dettaglioPrescrizioneInvioDiffErogatoType InfoPrescrDiff = new dettaglioPrescrizioneInvioDiffErogatoType();

                if (GWSTipoServizio == false)
                {
                    // Offsets 18, 26, 32–34 and 36–38 are read only in this branch. Offsets 1–4,
                    // 15–17, 19, 21–22 and 27–31 are read only in the other. Offset 35 is read by
                    // neither.
                    InfoPrescrDiff.codBranca = ReplaceString("CodBranca=", ContenuFileInput[li + 18] as String);
                    InfoPrescrDiff.prezzoRimborso = ReplaceString("PrezzoRimborso=", ContenuFileInput[li + 26] as String);
                    InfoPrescrDiff.codPresidio = ReplaceString("CodPresidio=", ContenuFileInput[li + 32] as String);
                    InfoPrescrDiff.codReparto = ReplaceString("CodReparto=", ContenuFileInput[li + 33] as String);
                    InfoPrescrDiff.codCatalogoPrescr = ReplaceString("CodCatalogoPrescr=", ContenuFileInput[li + 34] as String);
                    // The two catalogue codes are trimmed, unlike most fields here, so padding in
                    // the input never reaches the service.
                    InfoPrescrDiff.codCatalogoPrescr = InfoPrescrDiff.codCatalogoPrescr.Trim();
                    InfoPrescrDiff.codCatalogoErog = ReplaceString("CodCatalogoErog=", ContenuFileInput[li + 36] as String);
                    InfoPrescrDiff.codCatalogoErog = InfoPrescrDiff.codCatalogoErog.Trim();

                    // garanziaTempiMax is assigned only for a non-empty value and otherwise stays
                    // unassigned; ReplaceString is called twice for the same line, once for the
                    // test and once for the value.
                    if (ReplaceString("GaranziaTempiMax=", ContenuFileInput[li + 37] as String) != "")
                    {
                        InfoPrescrDiff.garanziaTempiMax = ReplaceString("GaranziaTempiMax=", ContenuFileInput[li + 37] as String);
                    }

                    // dataPrenotazione follows the same rule: it is left unassigned when the
                    // stripped line is empty.
                    if (ReplaceString("DataPrenotazione=", ContenuFileInput[li + 38] as String) != "")
                    {
                        InfoPrescrDiff.dataPrenotazione = ReplaceString("DataPrenotazione=", ContenuFileInput[li + 38] as String);
                    }
                }
                else
                {
                    // codProdPrest is trimmed, while the description and group fields after it
                    // keep any surrounding spaces.
                    InfoPrescrDiff.codProdPrest = ReplaceString("CodProdPrest=", ContenuFileInput[li + 1] as String);
                    InfoPrescrDiff.codProdPrest = InfoPrescrDiff.codProdPrest.Trim();
                    InfoPrescrDiff.descrProdPrest = ReplaceString("DescrProdPrest=", ContenuFileInput[li + 2] as String);
                    InfoPrescrDiff.codGruppoEquival = ReplaceString("CodGruppoEquival=", ContenuFileInput[li + 3] as String);
                    InfoPrescrDiff.descrGruppoEquival = ReplaceString("DescrGruppoEquival=", ContenuFileInput[li + 4] as String);
                    InfoPrescrDiff.motivazSostProd = ReplaceString("MotivazSostProd=", ContenuFileInput[li + 15] as String);
                    InfoPrescrDiff.targa = ReplaceString("Targa=", ContenuFileInput[li + 16] as String);
                    InfoPrescrDiff.dichTargaDoppia = ReplaceString("DichTargaDoppia=", ContenuFileInput[li + 17] as String);
                    InfoPrescrDiff.tipoErogazioneFarm = ReplaceString("TipoErogazioneFarm=", ContenuFileInput[li + 19] as String);
                    InfoPrescrDiff.ticketConfezione = ReplaceString("TicketConfezione=", ContenuFileInput[li + 21] as String);
                    InfoPrescrDiff.diffGenerico = ReplaceString("DiffGenerico=", ContenuFileInput[li + 22] as String);
                    InfoPrescrDiff.onereProd = ReplaceString("OnereProd=", ContenuFileInput[li + 27] as String);
                    InfoPrescrDiff.scontoSSN = ReplaceString("ScontoSSN=", ContenuFileInput[li + 28] as String);
                    InfoPrescrDiff.extraScontoIndustria = ReplaceString("ExtraScontoIndustria=", ContenuFileInput[li + 29] as String);
                    InfoPrescrDiff.extraScontoPayback = ReplaceString("ExtraScontoPayback=", ContenuFileInput[li + 30] as String);
                    InfoPrescrDiff.extraScontoDL31052010 = ReplaceString("ExtraScontoDL31052010=", ContenuFileInput[li + 31] as String);
                }
               
                // Offsets 5–14, 20, 23–25 and 39–43 are filled whatever the branch.
                InfoPrescrDiff.descrTestoLiberoNote = ReplaceString("DescrTestoLiberoNote=", ContenuFileInput[li + 5] as String);
                InfoPrescrDiff.nonSost = ReplaceString("nonSost=", ContenuFileInput[li + 6] as String);
                InfoPrescrDiff.motivazNote = ReplaceString("MotivazNote=", ContenuFileInput[li + 7] as String);
                InfoPrescrDiff.notaProd = ReplaceString("NotaProd=", ContenuFileInput[li + 8] as String);
                InfoPrescrDiff.quantita = ReplaceString("Quantita=", ContenuFileInput[li + 9] as String);
                InfoPrescrDiff.prescrizione1 = ReplaceString("Prescrizione1=", ContenuFileInput[li + 10] as String);
                InfoPrescrDiff.prescrizione2 = ReplaceString("Prescrizione2=", ContenuFileInput[li + 11] as String);
                InfoPrescrDiff.codProdPrestErog = ReplaceString("CodProdPrestErog=", ContenuFileInput[li + 12] as String);
                InfoPrescrDiff.codProdPrestErog = InfoPrescrDiff.codProdPrestErog.Trim();
                InfoPrescrDiff.descrProdPrestErog = ReplaceString("DescrProdPrestErog=", ContenuFileInput[li + 13] as String);
                InfoPrescrDiff.flagErog = ReplaceString("FlagErog=", ContenuFileInput[li + 14] as String);
                InfoPrescrDiff.prezzo = ReplaceString("Prezzo=", ContenuFileInput[li + 20] as String);
                InfoPrescrDiff.quantitaErogata = ReplaceString("QuantitaErogata=", ContenuFileInput[li + 23] as String);
                InfoPrescrDiff.dataIniErog = ReplaceString("DataIniErog=", ContenuFileInput[li + 24] as String);
                InfoPrescrDiff.dataFineErog = ReplaceString("DataFineErog=", ContenuFileInput[li + 25] as String);


                // The five DispFust lines close the block at offsets 39 to 43.
                InfoPrescrDiff.dispFust1 = ReplaceString("DispFust1=", ContenuFileInput[li + 39] as String);
                InfoPrescrDiff.dispFust2 = ReplaceString("DispFust2=", ContenuFileInput[li + 40] as String);
                InfoPrescrDiff.dispFust3 = ReplaceString("DispFust3=", ContenuFileInput[li + 41] as String);
                InfoPrescrDiff.dispFust4 = ReplaceString("DispFust4=", ContenuFileInput[li + 42] as String);
                InfoPrescrDiff.dispFust5 = ReplaceString("DispFust5=", ContenuFileInput[li + 43] as String);
                ElencoDettagli.Add(InfoPrescrDiff);

                li += 43;
            }

            // When there is no complete block, an empty array is sent, not null.
            Richiesta.ElencoDettagliPrescrInviiDiffErogato = ElencoDettagli.ToArray();

            // The factory and client are created outside the try, so an exception raised while
            // building them does not produce a [BLOCCO] output.
            WsClientFactory ClientFactory = new WsClientFactory(GWSTipoChiamata);
            ricettaDifferitaPTClient Client = ClientFactory.wsRicettaDifferitaClient(GUserName, GPassword, GSessionId);

            try
            {
                // The output opens with a section named after GTipoWS and then lists the receipt
                // fields as key=value lines.
                InvioErogatoDiffRicevuta Risposta = Client.invioErogatoDiff(Richiesta);
                String TestoOutput = "[" + GTipoWS.ToString() + "]\r\n";
                TestoOutput += "IdRicetta=" + Risposta.idRicetta + "\r\n";
                TestoOutput += "Nre=" + Risposta.nre + "\r\n";
                TestoOutput += "DataRicezione=" + Risposta.dataRicezione + "\r\n";
                TestoOutput += "CodAutenticazione=" + Risposta.codAutenticazione + "\r\n";
                TestoOutput += "CodEsitoInserimento=" + Risposta.codEsitoInserimento + "\r\n";
                // Null arrays and null elements are skipped. Section numbers come from the array
                // index, so a null element leaves a gap, for example [ERRORI0] followed by
                // [ERRORI2].
                if (Risposta.ElencoErroriRicette != null)
                {
                    for (int i = 0; i < Risposta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (Risposta.ElencoErroriRicette[i] != null)
                        {
                            TestoOutput += "[ERRORI" + i.ToString() + "]\r\n";
                            TestoOutput += "CodEsito=" + Risposta.ElencoErroriRicette[i].codEsito + "\r\n";
                            TestoOutput += "Esito=" + Risposta.ElencoErroriRicette[i].esito + "\r\n";
                            TestoOutput += "ProgrPrescr=" + Risposta.ElencoErroriRicette[i].progPresc + "\r\n";
                            TestoOutput += "TipoErrore=" + Risposta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                // Communications are written after all error sections, in the same indexed-section
                // form.
                if (Risposta.ElencoComunicazioni != null)
                {
                    for (int i = 0; i < Risposta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (Risposta.ElencoComunicazioni[i] != null)
                        {
                            TestoOutput += "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            TestoOutput += "Codice=" + Risposta.ElencoComunicazioni[i].codice + "\r\n";
                            TestoOutput += "Messaggio=" + Risposta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }

                // InfoAutore receives the complete text and its return value is what gets written,
                // so it has to run after every section is added.
                TestoOutput = InfoAutore(TestoOutput);

                // A StreamWriter opened on a path overwrites any existing output file. WriteLine
                // adds one more line break after the text's final \r\n.
                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                // The factory is disposed only after the output file has been closed, here and in
                // each catch branch.
                ClientFactory.Dispose();

            }
            catch (TimeoutException ex)
            {
                // On timeout the output is only a [BLOCCO] section with the message; nothing from
                // the receipt is written.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (FaultException ex)
            {
                // This branch must come before the CommunicationException one because
                // FaultException derives from CommunicationException; in the opposite order it
                // would never be reached.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {
                String TestoOutput = "[BLOCCO]\r\n";
                // Only this branch appends the stack trace, placed directly after the message with
                // no separator.
                TestoOutput += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
        }

        private static void AnnullaErogatoDiffRichiesta()
        {
            // The process-wide TLS and certificate settings are set again here, so this method
            // works even when it is the first one called.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => { return errors == SslPolicyErrors.None; };

            ArrayList ContenuFileInput = new ArrayList();

            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileInput = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String line = "";
                while (line != null)
                {
                    line = FileInput.ReadLine();
                    if (line != null)
                    {
                        ContenuFileInput.Add(line);
                    }
                }
                FileInput.Close();
            }

            // Inside this class the bare name AnnullaErogatoDiffRichiesta refers to this method,
            // so the namespace alias is needed to reach the request type.
            wsAnnullaErogatoDiff.AnnullaErogatoDiffRichiesta Richiesta = new wsAnnullaErogatoDiff.AnnullaErogatoDiffRichiesta();
            Richiesta.pinCode = ReplaceString("PinCode=", ContenuFileInput[0] as String);
            Richiesta.pinCode = Richiesta.pinCode.Trim();

            // The pin rule is the same as for sending: a trimmed 10-character value is encrypted,
            // and an empty result returns with no output written.
            if (Richiesta.pinCode.Length == 10)
            {
                Richiesta.pinCode = CriptaOpenSSL(Richiesta.pinCode);
                if (Richiesta.pinCode == "")
                {
                    return;
                }
            }

            Richiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", ContenuFileInput[1] as String);
            Richiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", ContenuFileInput[2] as String);
            Richiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", ContenuFileInput[3] as String);
            Richiesta.pwd = "";
            Richiesta.idRicetta = ReplaceString("IdRicetta=", ContenuFileInput[5] as String);
            Richiesta.nre = ReplaceString("Nre=", ContenuFileInput[6] as String);
            Richiesta.cfAssistito = ReplaceString("CfAssistito=", ContenuFileInput[7] as String);
            Richiesta.cfAssistito = Richiesta.cfAssistito.Trim();

            if (Richiesta.cfAssistito.Length == 16)
            {
                Richiesta.cfAssistito = CriptaOpenSSL(Richiesta.cfAssistito);
                if (Richiesta.cfAssistito == "")
                {
                    return;
                }
            }

            // The key stripped from the line is "CodiceAnnullamentoDiff=", not the property name
            // codAnnullamentoDiff.
            Richiesta.codAnnullamentoDiff = ReplaceString("CodiceAnnullamentoDiff=", ContenuFileInput[8] as String);

            // The client comes from the factory outside the try, just as in InviaErogatoDiff.
            WsClientFactory ClientFactory = new WsClientFactory(GWSTipoChiamata);
            annullaErogatoDiffPTClient Client = ClientFactory.wsAnnullaErogatoDiffClient(GUserName, GPassword, GSessionId);

            try
            {
                // This receipt is written with CodEsitoAnnullamento where the send method writes
                // CodEsitoInserimento; the other header keys match.
                wsAnnullaErogatoDiff.AnnullaErogatoDiffRicevuta Risposta = Client.annullaErogatoDiff(Richiesta);
                String TestoOutput = "[" + GTipoWS.ToString() + "]\r\n";
                TestoOutput += "IdRicetta=" + Risposta.idRicetta + "\r\n";
                TestoOutput += "Nre=" + Risposta.nre + "\r\n";
                TestoOutput += "DataRicezione=" + Risposta.dataRicezione + "\r\n";
                TestoOutput += "CodAutenticazione=" + Risposta.codAutenticazione + "\r\n";
                TestoOutput += "CodEsitoAnnullamento=" + Risposta.codEsitoAnnullamento + "\r\n";
                // Error sections are numbered by array index, and null entries are skipped without
                // renumbering.
                if (Risposta.ElencoErroriRicette != null)
                {
                    for (Int32 i = 0; i < Risposta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (Risposta.ElencoErroriRicette[i] != null)
                        {
                            TestoOutput += "[ERRORI" + i.ToString() + "]\r\n";
                            TestoOutput += "CodEsito=" + Risposta.ElencoErroriRicette[i].codEsito + "\r\n";
                            TestoOutput += "Esito=" + Risposta.ElencoErroriRicette[i].esito + "\r\n";
                            TestoOutput += "ProgrPrescr=" + Risposta.ElencoErroriRicette[i].progPresc + "\r\n";
                            TestoOutput += "TipoErrore=" + Risposta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                if (Risposta.ElencoComunicazioni != null)
                {
                    for (Int32 i = 0; i < Risposta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (Risposta.ElencoComunicazioni[i] != null)
                        {
                            TestoOutput += "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            TestoOutput += "Codice=" + Risposta.ElencoComunicazioni[i].codice + "\r\n";
                            TestoOutput += "Messaggio=" + Risposta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }

                // InfoAutore is applied last, after the communication sections.
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (TimeoutException ex)
            {
                // The catch branches write the same [BLOCCO] layout as InviaErogatoDiff and
                // overwrite the output file.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (FaultException ex)
            {
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {
                String TestoOutput = "[BLOCCO]\r\n";
                // As in the send method, only a CommunicationException adds its stack trace to the
                // message.
                TestoOutput += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }

        }

        private static void SospendiErogatoRichiesta()
        {
            // The process-wide protocol and certificate settings are applied again before this
            // call.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => { return errors == SslPolicyErrors.None; };

            ArrayList ContenuFileInput = new ArrayList();

            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileInput = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String line = "";
                while (line != null)
                {
                    line = FileInput.ReadLine();
                    if (line != null)
                    {
                        ContenuFileInput.Add(line);
                    }
                }
                FileInput.Close();
            }

            // The alias selects the request type from the suspend namespace; the method name
            // matches the type name.
            wsSospendiErogato.SospendiErogatoRichiesta Richiesta = new wsSospendiErogato.SospendiErogatoRichiesta();
            Richiesta.pinCode = ReplaceString("PinCode=", ContenuFileInput[0] as String);
            Richiesta.pinCode = Richiesta.pinCode.Trim();

            // Only a trimmed pin of exactly 10 characters is encrypted; an empty encryption result
            // returns before any output is written.
            if (Richiesta.pinCode.Length == 10)
            {
                Richiesta.pinCode = CriptaOpenSSL(Richiesta.pinCode);
                if (Richiesta.pinCode == "")
                {
                    return;
                }
            }

            Richiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", ContenuFileInput[1] as String);
            Richiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", ContenuFileInput[2] as String);
            Richiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", ContenuFileInput[3] as String);
            Richiesta.pwd = "";
            Richiesta.nre = ReplaceString("Nre=", ContenuFileInput[5] as String);
            Richiesta.cfAssistito = ReplaceString("CfAssistito=", ContenuFileInput[6] as String);
            Richiesta.cfAssistito = Richiesta.cfAssistito.Trim();

            // A 16-character cfAssistito is encrypted; other lengths are sent as trimmed.
            if (Richiesta.cfAssistito.Length == 16)
            {
                Richiesta.cfAssistito = CriptaOpenSSL(Richiesta.cfAssistito);
                if (Richiesta.cfAssistito == "")
                {
                    return;
                }
            }

            Richiesta.tipoOperazione = ReplaceString("TipoOperazione=", ContenuFileInput[7] as String);

            WsClientFactory ClientFactory = new WsClientFactory(GWSTipoChiamata);
            // The client is created outside the try, so a failure here writes no [BLOCCO] section.
            sospendiErogatoPTClient Client = ClientFactory.wsSospendiErogatoClient(GUserName, GPassword, GSessionId);

            try
            {
                // This receipt header holds only CodEsitoSospensione, with no IdRicetta, Nre or
                // dates.
                wsSospendiErogato.SospendiErogatoRicevuta Risposta = Client.sospendiErogato(Richiesta);
                String TestoOutput = "[" + GTipoWS.ToString() + "]\r\n";
                TestoOutput += "CodEsitoSospensione=" + Risposta.codEsitoSospensione + "\r\n";
                // Errors and communications use the same numbered-section format as the other
                // methods.
                if (Risposta.ElencoErroriRicette != null)
                {
                    for (Int32 i = 0; i < Risposta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (Risposta.ElencoErroriRicette[i] != null)
                        {
                            TestoOutput += "[ERRORI" + i.ToString() + "]\r\n";
                            TestoOutput += "CodEsito=" + Risposta.ElencoErroriRicette[i].codEsito + "\r\n";
                            TestoOutput += "Esito=" + Risposta.ElencoErroriRicette[i].esito + "\r\n";
                            TestoOutput += "ProgrPrescr=" + Risposta.ElencoErroriRicette[i].progPresc + "\r\n";
                            TestoOutput += "TipoErrore=" + Risposta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                if (Risposta.ElencoComunicazioni != null)
                {
                    for (Int32 i = 0; i < Risposta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (Risposta.ElencoComunicazioni[i] != null)
                        {
                            TestoOutput += "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            TestoOutput += "Codice=" + Risposta.ElencoComunicazioni[i].codice + "\r\n";
                            TestoOutput += "Messaggio=" + Risposta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }

                TestoOutput = InfoAutore(TestoOutput);

                // The output file is replaced in full, not appended to.
                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (TimeoutException ex)
            {
                // The three catch branches differ only in whether the stack trace is included.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (FaultException ex)
            {
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {
                // The stack trace is appended straight after the message text.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
        }

        private static void ReportErogatoMensile()
        {
            // The same process-wide TLS and certificate settings are applied before the report
            // call.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => { return errors == SslPolicyErrors.None; };

            ArrayList ContenuFileInput = new ArrayList();

            if (System.IO.File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                StreamReader FileInput = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                String line = "";
                while (line != null)
                {
                    line = FileInput.ReadLine();
                    if (line != null)
                    {
                        ContenuFileInput.Add(line);
                    }
                }
                FileInput.Close();
            }

            // The alias names the report request type explicitly, as in the other methods.
            wsReportErogatoMensile.ReportErogatoMensileRichiesta Richiesta = new wsReportErogatoMensile.ReportErogatoMensileRichiesta();
            Richiesta.pinCode = ReplaceString("PinCode=", ContenuFileInput[0] as String);
            Richiesta.pinCode = Richiesta.pinCode.Trim();

            // The pin is the only value here that goes through CriptaOpenSSL; an empty result ends
            // the method with no output.
            if (Richiesta.pinCode.Length == 10)
            {
                Richiesta.pinCode = CriptaOpenSSL(Richiesta.pinCode);
                if (Richiesta.pinCode == "")
                {
                    return;
                }
            }

            Richiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", ContenuFileInput[1] as String);
            Richiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", ContenuFileInput[2] as String);
            // This request sets no pwd and no cfAssistito.
            Richiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", ContenuFileInput[3] as String);
            Richiesta.annoMese = ReplaceString("AnnoMese=", ContenuFileInput[4] as String);

            WsClientFactory ClientFactory = new WsClientFactory(GWSTipoChiamata);
            // The report client is built from the same shared credentials and call type.
            reportErogatoMensilePTClient Client = ClientFactory.wsReportErogatoMensileClient(GUserName, GPassword, GSessionId);

            try
            {
                // The outcome code is written before any archive path.
                wsReportErogatoMensile.ReportErogatoMensileRicevuta Risposta = Client.reportErogatoMensile(Richiesta);
                String TestoOutput = "[" + GTipoWS.ToString() + "]\r\n";
                TestoOutput += "CodEsitoVisualizzazione=" + Risposta.codEsitoVisualizzazione + "\r\n";
                // The archive path is reported before the archive is written. FileMode.Create
                // overwrites the previous FileCsv.zip on every run. A reply without an archive
                // (an error outcome) writes neither the path nor the file.
                if (Risposta.fileCSV != null)
                {
                    TestoOutput += "FileCSV=" + GPathFile + "\\FileCsv.zip\r\n";
                    using (BinaryWriter binWriter = new BinaryWriter(File.Open(GPathFile + "\\FileCsv.zip", FileMode.Create)))
                    {
                        // Write(byte[]) stores the raw bytes with no length prefix, so the file holds
                        // exactly what the service returned.
                        binWriter.Write(Risposta.fileCSV);
                        binWriter.Close();
                    }
                }

                // Errors and communications come after the FileCSV line, so that line always
                // follows CodEsitoVisualizzazione when present.
                if (Risposta.ElencoErroriRicette != null)
                {
                    for (Int32 i = 0; i < Risposta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (Risposta.ElencoErroriRicette[i] != null)
                        {
                            TestoOutput += "[ERRORI" + i.ToString() + "]\r\n";
                            TestoOutput += "CodEsito=" + Risposta.ElencoErroriRicette[i].codEsito + "\r\n";
                            TestoOutput += "Esito=" + Risposta.ElencoErroriRicette[i].esito + "\r\n";
                            TestoOutput += "ProgrPrescr=" + Risposta.ElencoErroriRicette[i].progPresc + "\r\n";
                            TestoOutput += "TipoErrore=" + Risposta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                if (Risposta.ElencoComunicazioni != null)
                {
                    for (int i = 0; i < Risposta.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (Risposta.ElencoComunicazioni[i] != null)
                        {
                            TestoOutput += "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            TestoOutput += "Codice=" + Risposta.ElencoComunicazioni[i].codice + "\r\n";
                            TestoOutput += "Messaggio=" + Risposta.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }

                // InfoAutore runs on the finished text, after the archive has already been saved.
                TestoOutput = InfoAutore(TestoOutput);

                // The text output overwrites GFileNameWSOutput even when the archive write
                // succeeded.
                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (TimeoutException ex)
            {
                // On timeout no archive is written, and any FileCsv.zip from an earlier run is
                // left in place.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (FaultException ex)
            {
                // A service fault ends up here, before the more general CommunicationException
                // branch.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
            catch (CommunicationException ex)
            {
                // Unlike the timeout and fault branches, this one includes the stack trace in
                // Messaggio.
                String TestoOutput = "[BLOCCO]\r\n";
                TestoOutput += "Messaggio=" + ex.Message + ex.StackTrace + "\r\n";
                TestoOutput = InfoAutore(TestoOutput);

                StreamWriter FileOutput = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                FileOutput.WriteLine(TestoOutput);
                FileOutput.Close();
                ClientFactory.Dispose();
            }
        }
    }
}
