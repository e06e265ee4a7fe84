/*
 * Two static members of the partial Program class read a positional key=value text file from
 * GPathFile, build a VisualizzaErogatoRichiesta, send it through the visualizzaErogato operation
 * of a client made by WsClientFactory, and write the reply as [section] blocks of key=value lines
 * to GFileNameWSOutput in the same folder. Both depend on static settings kept elsewhere in
 * Program (path, file names, credentials, session id, call type), and both change process-wide
 * ServicePointManager settings before connecting. VisualizzaErogatoRichiesta writes the whole
 * reply, with detail rows and an optional Promemoria.pdf, and sets GWSTipoServizio.
 * RilascioErogatoRichiesta writes only the header codes, errors and communications. Timeouts,
 * faults and communication errors are written as a [BLOCCO] section to the same output file.
 */
using System;
using WsLib;
using System.IO;
using System.ServiceModel;
using WsLib.wsVisualizzaErogato;
using System.Collections;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Diagnostics;

namespace ConsoleApplication1
{
    partial class Program
    {

        /// <summary>
        /// Runs one complete request and reply cycle: it reads the input file, fills and encrypts
        /// the request, calls the service, and writes either the full reply or a [BLOCCO] section.
        /// It also leaves GWSTipoServizio set for later code in Program.
        /// </summary>
        private static void VisualizzaErogatoRichiesta()
        {

            //Bypass temporaneo a seguito della problematica sul protocollo SSL/TLS
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Both ServicePointManager settings are static, so they apply to every later HTTPS
            // connection in the process. The callback accepts a server certificate only when the
            // SslPolicyErrors argument is None.
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => d == SslPolicyErrors.None;

            //Lettura di un Metodo del WS dal File di Input .TXT
            ArrayList righe = new ArrayList();
            // If the input file is missing, righe stays empty and righe[0] below throws
            // ArgumentOutOfRangeException before the try block, so no output file is written.
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                // Reads until ReadLine returns null. Blank lines are kept as entries, so every
                // line keeps its position. A blank first line moves PinCode to index 1 and shifts
                // every later field.
                StreamReader SR = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string S = "";
                // S starts as "" rather than null so that the loop body runs at least once.
                while (S != null)
                {
                    S = SR.ReadLine();
                    if (S != null)
                    {
                        // Only lines that were actually read are added. The null that marks end of
                        // file is never stored.
                        righe.Add(S);
                    }
                }
                // The reader is closed before any request field is read. All later work uses the
                // in-memory righe list.
                SR.Close();
            }

            //Istanzio l'Oggetto Request per il Metodo visualizzaErogato
            VisualizzaErogatoRichiesta obj = new VisualizzaErogatoRichiesta();
            // Fields are taken by fixed position: 0 PinCode, 1 to 3 the region, ASL and SSA codes,
            // 5 Nre, 6 CfAssistito, 7 TipoOperazione. A file with fewer than eight lines throws
            // ArgumentOutOfRangeException here or on a later index, before any call is made.
            obj.pinCode = ReplaceString("PinCode=", righe[0] as string);
            // Trimming comes before the length test below, so a padded "  1234567890 " counts as
            // 10 characters and gets encrypted.
            obj.pinCode = obj.pinCode.Trim();
            // Only a PIN whose trimmed length is 10 goes through
            // CriptaOpenSSL; any other length is sent as read. An empty result ends the method
            // with no call made and no output file written.
            if (obj.pinCode.Length == 10) { obj.pinCode = CriptaOpenSSL(obj.pinCode); if (obj.pinCode == "") { return; } }
            // Unlike PinCode and CfAssistito, these three codes are used without trimming.
            obj.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", righe[1] as string);
            obj.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", righe[2] as string);
            obj.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", righe[3] as string);
            // The line at index 4 is never read. pwd is always sent as an empty string.
            obj.pwd = "";
            obj.nre = ReplaceString("Nre=", righe[5] as string);
            // CfAssistito follows the same pattern as PinCode: first trim, then test the length.
            obj.cfAssistito = ReplaceString("CfAssistito=", righe[6] as string);
            obj.cfAssistito = obj.cfAssistito.Trim();
            // Only a trimmed value of exactly 16 characters is passed through CriptaOpenSSL. A
            // 15-character value is sent as read. An empty encryption result ends the method
            // before any client is created.
            if (obj.cfAssistito.Length == 16) { obj.cfAssistito = CriptaOpenSSL(obj.cfAssistito); if (obj.cfAssistito == "") { return; } }
            // TipoOperazione is the last positional field read. Lines after index 7 are ignored.
            obj.tipoOperazione = ReplaceString("TipoOperazione=", righe[7] as string);

            //Inizializzo il client configurato per la chiamata al WS
            WsClientFactory _WsFactory = new WsClientFactory(GWSTipoChiamata);

            //Configurazione del client
            visualizzaErogatoPTClient _wsClient = _WsFactory.wsVisualizzaErogatoClient(GUserName, GPassword, GSessionId);

            // The factory and client are created before this try, so exceptions thrown while
            // building them are not turned into a [BLOCCO] output.
            try
            {
                //Chiamata del WS
                VisualizzaErogatoRicevuta object_out = _wsClient.visualizzaErogato(obj);

                //Ritornato esito della chiamata al WS
                string StrResult = "[" + GTipoWS.ToString() + "]\r\n";
                // Each value is appended as Key=value plus CRLF. A null string adds nothing after
                // the "=", so a null nre gives the line "Nre=".
                StrResult += "Nre=" + object_out.nre + "\r\n";

                StrResult += "CfMedico1=" + object_out.cfMedico1 + "\r\n";
                StrResult += "CfMedico2=" + object_out.cfMedico2 + "\r\n";
                StrResult += "CodRegione=" + object_out.codRegione + "\r\n";
                StrResult += "CodASLAo=" + object_out.codASLAo + "\r\n";
                StrResult += "codStruttura=" + object_out.codStruttura + "\r\n";
                StrResult += "CodSpecializzazione=" + object_out.codSpecializzazione + "\r\n";
                StrResult += "TipoRic=" + object_out.tipoRic + "\r\n";
                StrResult += "CodiceAss=" + object_out.codiceAss + "\r\n";
                StrResult += "Testata1=" + object_out.testata1 + "\r\n";
                StrResult += "Testata2=" + object_out.testata2 + "\r\n";
                // The key written here is Cognome, but the value comes from cognNome. Readers of
                // the output file must look for "Cognome=".
                StrResult += "Cognome=" + object_out.cognNome + "\r\n";
                StrResult += "Indirizzo=" + object_out.indirizzo + "\r\n";
                StrResult += "OscuramDati=" + object_out.oscuramDati + "\r\n";
                StrResult += "NumTessSasn=" + object_out.numTessSasn + "\r\n";
                StrResult += "SocNavigaz=" + object_out.socNavigaz + "\r\n";
                StrResult += "TipoPrescrizione=" + object_out.tipoPrescrizione + "\r\n";
                StrResult += "RicettaInterna=" + object_out.ricettaInterna + "\r\n";
                StrResult += "CodEsenzione=" + object_out.codEsenzione + "\r\n";
                StrResult += "CodEseNaz=" + object_out.codEseNaz + "\r\n";
                StrResult += "NonEsente=" + object_out.nonEsente + "\r\n";
                StrResult += "Reddito=" + object_out.reddito + "\r\n";
                StrResult += "CodDiagnosi=" + object_out.codDiagnosi + "\r\n";
                StrResult += "DescrizioneDiagnosi=" + object_out.descrizioneDiagnosi + "\r\n";
                StrResult += "DataCompilazione=" + object_out.dataCompilazione + "\r\n";
                StrResult += "TipoVisita=" + object_out.tipoVisita + "\r\n";
                StrResult += "DispReg=" + object_out.dispReg + "\r\n";
                StrResult += "ProvAssistito=" + object_out.provAssistito + "\r\n";
                StrResult += "AslAssistito=" + object_out.aslAssistito + "\r\n";
                StrResult += "IndicazionePrescr=" + object_out.indicazionePrescr + "\r\n";
                StrResult += "Altro=" + object_out.altro + "\r\n";
                StrResult += "ClassePriorita=" + object_out.classePriorita + "\r\n";
                StrResult += "StatoEstero=" + object_out.statoEstero + "\r\n";
                StrResult += "IstituzCompetente=" + object_out.istituzCompetente + "\r\n";
                StrResult += "NumIdentPers=" + object_out.numIdentPers + "\r\n";
                StrResult += "NumIdentTess=" + object_out.numIdentTess + "\r\n";
                StrResult += "DataNascitaEstero=" + object_out.dataNascitaEstero + "\r\n";
                StrResult += "DataScadTessera=" + object_out.dataScadTessera + "\r\n";
                StrResult += "StatoProcesso=" + object_out.statoProcesso + "\r\n";
                StrResult += "ChiusuraDiff=" + object_out.chiusuraDiff + "\r\n";
                StrResult += "ChiusuraForzata=" + object_out.chiusuraForzata + "\r\n";
                StrResult += "PrescrizioneFruita=" + object_out.prescrizioneFruita + "\r\n";
                StrResult += "TipoErogazioneSpec=" + object_out.tipoErogazioneSpec + "\r\n";
                StrResult += "Ticket=" + object_out.ticket + "\r\n";
                StrResult += "QuotaFissa=" + object_out.quotaFissa + "\r\n";
                StrResult += "Franchigia=" + object_out.franchigia + "\r\n";
                StrResult += "GalDirChiamAltro=" + object_out.galDirChiamAltro + "\r\n";
                StrResult += "DataSpedizione=" + object_out.dataSpedizione + "\r\n";
                StrResult += "DispRic1=" + object_out.dispRic1 + "\r\n";
                StrResult += "DispRic2=" + object_out.dispRic2 + "\r\n";
                StrResult += "DispRic3=" + object_out.dispRic3 + "\r\n";

                // These three codes close the header block. Detail, error, communication and PDF
                // sections follow in that order.
                StrResult += "CodAutenticazioneMedico=" + object_out.codAutenticazioneMedico + "\r\n";
                StrResult += "CodAutenticazioneErogatore=" + object_out.codAutenticazioneErogatore + "\r\n";
                StrResult += "CodEsitoVisualizzazione=" + object_out.codEsitoVisualizzazione + "\r\n";

                // Stores a shared static flag. It is true only when tipoPrescrizione is exactly
                // "F". Any other value, including null or "f", makes it false.
                GWSTipoServizio = object_out.tipoPrescrizione == "F";

                //Ciclo sull'elenco degli elementi presenti nell'elenco dei Dettagli della Prescrizione Visualizzata dell'Erogato
                if (object_out.ElencoDettagliPrescrVisualErogato != null)
                {
                    // The index i counts every array slot, including null ones that are skipped.
                    // If slot 1 is null, the output holds [DETTAGLIO0] and then [DETTAGLIO2].
                    for (int i = 0; i < object_out.ElencoDettagliPrescrVisualErogato.GetLength(0); i++)
                    {
                        if (object_out.ElencoDettagliPrescrVisualErogato[i] != null)
                        {
                            StrResult += "[DETTAGLIO" + i.ToString() + "]\r\n";
                            StrResult += "StatoPresc=" + object_out.ElencoDettagliPrescrVisualErogato[i].statoPresc + "\r\n";
                            // When codProdPrest is null, the four product lines are filled from
                            // the erogated fields instead. Either way the keys are the same, so
                            // readers always find CodProdPrest, DescrProdPrest,
                            // DescrTestoLiberoNote and Quantita.
                            if (object_out.ElencoDettagliPrescrVisualErogato[i].codProdPrest == null)
                            {
                                StrResult += "CodProdPrest=" + object_out.ElencoDettagliPrescrVisualErogato[i].codProdPrestErog + "\r\n";
                                StrResult += "DescrProdPrest=" + object_out.ElencoDettagliPrescrVisualErogato[i].descrProdPrestErog + "\r\n";
                                StrResult += "DescrTestoLiberoNote=" + object_out.ElencoDettagliPrescrVisualErogato[i].descrTestoLiberoNote + "\r\n";
                                // In this branch Quantita is taken from quantitaErogata, so
                                // Quantita and QuantitaErogata below carry the same value.
                                StrResult += "Quantita=" + object_out.ElencoDettagliPrescrVisualErogato[i].quantitaErogata + "\r\n";
                            }
                            else
                            {
                                StrResult += "CodProdPrest=" + object_out.ElencoDettagliPrescrVisualErogato[i].codProdPrest + "\r\n";
                                StrResult += "DescrProdPrest=" + object_out.ElencoDettagliPrescrVisualErogato[i].descrProdPrest + "\r\n";
                                StrResult += "DescrTestoLiberoNote=" + object_out.ElencoDettagliPrescrVisualErogato[i].descrTestoLiberoNote + "\r\n";
                                StrResult += "Quantita=" + object_out.ElencoDettagliPrescrVisualErogato[i].quantita + "\r\n";
                            }
                            // QuantitaErogata is written from quantitaErogata in both branches.
                            StrResult += "QuantitaErogata=" + object_out.ElencoDettagliPrescrVisualErogato[i].quantitaErogata + "\r\n";
                            StrResult += "CodGruppoEquival=" + object_out.ElencoDettagliPrescrVisualErogato[i].codGruppoEquival + "\r\n";
                            StrResult += "DescrGruppoEquival=" + object_out.ElencoDettagliPrescrVisualErogato[i].descrGruppoEquival + "\r\n";
                            StrResult += "NonSost=" + object_out.ElencoDettagliPrescrVisualErogato[i].nonSost + "\r\n";
                            StrResult += "MotivazNote=" + object_out.ElencoDettagliPrescrVisualErogato[i].motivazNote + "\r\n";
                            StrResult += "CodMotivazione=" + object_out.ElencoDettagliPrescrVisualErogato[i].codMotivazione + "\r\n";
                            StrResult += "Prezzo=" + object_out.ElencoDettagliPrescrVisualErogato[i].prezzo + "\r\n";
                            StrResult += "PrezzoRimborso=" + object_out.ElencoDettagliPrescrVisualErogato[i].prezzoRimborso + "\r\n";
                            StrResult += "CodCatalogoPrescr=" + object_out.ElencoDettagliPrescrVisualErogato[i].codCatalogoPrescr + "\r\n";
                            StrResult += "CodNomenclNaz=" + object_out.ElencoDettagliPrescrVisualErogato[i].codNomenclNaz + "\r\n";
                            StrResult += "CodCatalogoErog=" + object_out.ElencoDettagliPrescrVisualErogato[i].codCatalogoErog + "\r\n";
                            StrResult += "CodBranca=" + object_out.ElencoDettagliPrescrVisualErogato[i].codBranca + "\r\n";
                            StrResult += "TipoAccesso=" + object_out.ElencoDettagliPrescrVisualErogato[i].tipoAccesso + "\r\n";
                            StrResult += "DataPrenotazione=" + object_out.ElencoDettagliPrescrVisualErogato[i].dataPrenotazione + "\r\n";
                            StrResult += "NumeroNota=" + object_out.ElencoDettagliPrescrVisualErogato[i].numeroNota + "\r\n";
                            StrResult += "CondErogabilita=" + object_out.ElencoDettagliPrescrVisualErogato[i].condErogabilita + "\r\n";
                            StrResult += "ApproprPrescrittiva=" + object_out.ElencoDettagliPrescrVisualErogato[i].approprPrescrittiva + "\r\n";
                            StrResult += "Patologia=" + object_out.ElencoDettagliPrescrVisualErogato[i].patologia + "\r\n";
                            StrResult += "TipoAmbulatorio=" + object_out.ElencoDettagliPrescrVisualErogato[i].tipoAmbulatorio + "\r\n";
                            // The key is NumeroSedute, read from the numsedute field.
                            StrResult += "NumeroSedute=" + object_out.ElencoDettagliPrescrVisualErogato[i].numsedute + "\r\n";
                            StrResult += "DataIniErog=" + object_out.ElencoDettagliPrescrVisualErogato[i].dataIniErog + "\r\n";
                            StrResult += "DataFineErog=" + object_out.ElencoDettagliPrescrVisualErogato[i].dataFineErog + "\r\n";
                            StrResult += "NotaProd=" + object_out.ElencoDettagliPrescrVisualErogato[i].notaProd + "\r\n";
                            StrResult += "GaranziaTempiMax=" + object_out.ElencoDettagliPrescrVisualErogato[i].garanziaTempiMax + "\r\n";
                            StrResult += "Prescrizione1=" + object_out.ElencoDettagliPrescrVisualErogato[i].prescrizione1 + "\r\n";
                            StrResult += "Prescrizione2=" + object_out.ElencoDettagliPrescrVisualErogato[i].prescrizione2 + "\r\n";
                            StrResult += "FlagErog=" + object_out.ElencoDettagliPrescrVisualErogato[i].flagErog + "\r\n";
                            StrResult += "MotivazSostProd=" + object_out.ElencoDettagliPrescrVisualErogato[i].motivazSostProd + "\r\n";
                            StrResult += "Targa=" + object_out.ElencoDettagliPrescrVisualErogato[i].targa + "\r\n";
                            StrResult += "DichTargaDoppia=" + object_out.ElencoDettagliPrescrVisualErogato[i].dichTargaDoppia + "\r\n";
                            StrResult += "TipoErogazioneFarm=" + object_out.ElencoDettagliPrescrVisualErogato[i].tipoErogazioneFarm + "\r\n";
                            StrResult += "TicketConfezione=" + object_out.ElencoDettagliPrescrVisualErogato[i].ticketConfezione + "\r\n";
                            StrResult += "DiffGenerico=" + object_out.ElencoDettagliPrescrVisualErogato[i].diffGenerico + "\r\n";
                            StrResult += "OnereProd=" + object_out.ElencoDettagliPrescrVisualErogato[i].onereProd + "\r\n";
                            StrResult += "ScontoSSN=" + object_out.ElencoDettagliPrescrVisualErogato[i].scontoSSN + "\r\n";
                            StrResult += "ExtraScontoIndustria=" + object_out.ElencoDettagliPrescrVisualErogato[i].extraScontoIndustria + "\r\n";
                            StrResult += "ExtraScontoPayback=" + object_out.ElencoDettagliPrescrVisualErogato[i].extraScontoPayback + "\r\n";
                            StrResult += "ExtraScontoDL31052010=" + object_out.ElencoDettagliPrescrVisualErogato[i].extraScontoDL31052010 + "\r\n";
                            StrResult += "CodPresidio=" + object_out.ElencoDettagliPrescrVisualErogato[i].codPresidio + "\r\n";
                            StrResult += "CodReparto=" + object_out.ElencoDettagliPrescrVisualErogato[i].codReparto + "\r\n";
                            StrResult += "DispFust1=" + object_out.ElencoDettagliPrescrVisualErogato[i].dispFust1 + "\r\n";
                            StrResult += "DispFust2=" + object_out.ElencoDettagliPrescrVisualErogato[i].dispFust2 + "\r\n";
                            StrResult += "DispFust3=" + object_out.ElencoDettagliPrescrVisualErogato[i].dispFust3 + "\r\n";
                        }
                    }
                }

                //Ciclo sull'elenco degli elementi presenti nell'elenco degli errori
                if (object_out.ElencoErroriRicette != null)
                {
                    // Error blocks are numbered independently of the detail blocks, starting again
                    // from ERRORI0. Null slots leave gaps in the numbering, as they do for
                    // details.
                    for (int i = 0; i < object_out.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (object_out.ElencoErroriRicette[i] != null)
                        {
                            StrResult += "[ERRORI" + i.ToString() + "]\r\n";
                            StrResult += "CodEsito=" + object_out.ElencoErroriRicette[i].codEsito + "\r\n";
                            StrResult += "Esito=" + object_out.ElencoErroriRicette[i].esito + "\r\n";
                            // The key is ProgrPrescr, but the value comes from progPresc.
                            StrResult += "ProgrPrescr=" + object_out.ElencoErroriRicette[i].progPresc + "\r\n";
                            StrResult += "TipoErrore=" + object_out.ElencoErroriRicette[i].tipoErrore + "\r\n";

                        }
                    }
                }

                //Ciclo sull'elenco degli elementi presenti nelle comunicazioni
                if (object_out.ElencoComunicazioni != null)
                {
                    // Communication blocks use their own index, again starting at 0. Null slots
                    // are skipped but still advance the number.
                    for (int i = 0; i < object_out.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (object_out.ElencoComunicazioni[i] != null)
                        {
                            StrResult += "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            StrResult += "Codice=" + object_out.ElencoComunicazioni[i].codice + "\r\n";
                            StrResult += "Messaggio=" + object_out.ElencoComunicazioni[i].messaggio + "\r\n";

                        }
                    }
                }

                //BASE64 PROMEMORIA
                if (object_out.flagPromemoria == "0" && object_out.pdfPromemoria != null)
                {
                    // Written only when flagPromemoria is exactly "0" and the PDF is not null.
                    // FileMode.Create truncates any earlier Promemoria.pdf, while a reply without
                    // a PDF leaves an older file in place. A Promemoria.pdf that cannot be written
                    // (still open from an earlier run) leaves the section out, and the reply is
                    // written all the same.
                    try
                    {
                        // The PDF always goes to Promemoria.pdf in GPathFile. The output file
                        // records only that path, not the PDF content.
                        using (var binFile = new BinaryWriter(File.Open(GPathFile + "\\Promemoria.pdf", FileMode.Create)))
                        {
                            binFile.Write(object_out.pdfPromemoria);
                            binFile.Close();
                            // The [PROMEMORIA] lines are appended only after Write returns. If the
                            // write throws IOException, they are never added.
                            StrResult += "[PROMEMORIA]\r\n";
                            StrResult += "FlagPromemoria=" + object_out.flagPromemoria + "\r\n";
                            StrResult += "PromemoriaPdf=" + GPathFile + "\\" + "Promemoria.pdf" + "\r\n";
                        }
                    }
                    catch (IOException)
                    {
                    }
                }

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // The StreamWriter constructor used here overwrites any earlier output file.
                // WriteLine adds one more line break after the final CRLF.
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();
            }
            catch (System.TimeoutException TimeOutEx)
            {
                // A timeout writes only the exception message under [BLOCCO]. No header or reply
                // data is written, because the reply was never received.
                string StrResult = "[BLOCCO]\r\n";
                StrResult += "Messaggio=" + TimeOutEx.Message + "\r\n";

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();

            }
            catch (FaultException ex)
            {
                // This catch must stay above the CommunicationException catch. FaultException
                // derives from CommunicationException, and the reversed order does not compile.
                string StrResult = "[BLOCCO]\r\n";
                StrResult += "Messaggio=" + ex.Message + "\r\n";

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException CommunicationEx)
            {
                string StrResult = "[BLOCCO]\r\n";
                // The stack trace is appended straight after the message, with no separator. Both
                // end up on the same Messaggio line, along with any line breaks the trace itself
                // contains.
                StrResult += "Messaggio=" + CommunicationEx.Message + CommunicationEx.StackTrace + "\r\n";

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();
            }
        }

        /// <summary>
        /// Builds and sends the same request as VisualizzaErogatoRichiesta, from the same input
        /// layout and through the same visualizzaErogato client call. It writes a shorter reply: no
        /// detail rows, no PDF, and GWSTipoServizio is left unchanged.
        /// </summary>
        private static void RilascioErogatoRichiesta()
        {

            //Bypass temporaneo a seguito della problematica sul protocollo SSL/TLS
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // As in the method above, this overwrites the process-wide protocol and certificate
            // callback for all later connections.
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => d == SslPolicyErrors.None;

            //Lettura di un Metodo del WS dal File di Input .TXT
            ArrayList righe = new ArrayList();
            // A missing input file leaves righe empty, and righe[0] below throws
            // ArgumentOutOfRangeException outside the try, so no output file is written.
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                // Same line reader as above. Blank lines keep their positions, so field indexes
                // stay fixed.
                StreamReader SR = new StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string S = "";
                while (S != null)
                {
                    S = SR.ReadLine();
                    if (S != null)
                    {
                        righe.Add(S);
                    }
                }
                SR.Close();
            }

            //Istanzio l'Oggetto Request per il Metodo visualizzaErogato
            VisualizzaErogatoRichiesta obj = new VisualizzaErogatoRichiesta();
            // Uses the same positional layout as the method above. The fifth line (index 4) is
            // skipped, and fewer than eight lines throws before any call.
            obj.pinCode = ReplaceString("PinCode=", righe[0] as string);
            obj.pinCode = obj.pinCode.Trim();
            // Only a PIN of length 10 is encrypted. An empty result ends the
            // method with no call and no output file.
            if (obj.pinCode.Length == 10) { obj.pinCode = CriptaOpenSSL(obj.pinCode); if (obj.pinCode == "") { return; } }
            // The region, ASL and SSA codes are used without trimming.
            obj.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", righe[1] as string);
            obj.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", righe[2] as string);
            obj.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", righe[3] as string);
            // pwd is always sent empty, whatever the input file holds at that position.
            obj.pwd = "";
            obj.nre = ReplaceString("Nre=", righe[5] as string);
            obj.cfAssistito = ReplaceString("CfAssistito=", righe[6] as string);
            obj.cfAssistito = obj.cfAssistito.Trim();
            // Same rule as the PIN, with a length of 16. An empty encryption result returns before
            // the client is created.
            if (obj.cfAssistito.Length == 16) { obj.cfAssistito = CriptaOpenSSL(obj.cfAssistito); if (obj.cfAssistito == "") { return; } }
            obj.tipoOperazione = ReplaceString("TipoOperazione=", righe[7] as string);

            //Inizializzo il client configurato per la chiamata al WS
            WsClientFactory _WsFactory = new WsClientFactory(GWSTipoChiamata);

            //Configurazione del client
            visualizzaErogatoPTClient _wsClient = _WsFactory.wsVisualizzaErogatoClient(GUserName, GPassword, GSessionId);

            // Only the call and the output writing are guarded. Exceptions other than the three
            // caught below reach the caller without an output file being written.
            try
            {
                //Chiamata del WS
                VisualizzaErogatoRicevuta object_out = _wsClient.visualizzaErogato(obj);

                //Ritornato esito della chiamata al WS
                string StrResult = "[" + GTipoWS.ToString() + "]\r\n";
                // The reply is reduced to Nre and the three codes below. Detail rows and any PDF
                // in the reply are not written.
                StrResult += "Nre=" + object_out.nre + "\r\n";

                StrResult += "CodAutenticazioneMedico=" + object_out.codAutenticazioneMedico + "\r\n";
                StrResult += "CodAutenticazioneErogatore=" + object_out.codAutenticazioneErogatore + "\r\n";
                StrResult += "CodEsitoVisualizzazione=" + object_out.codEsitoVisualizzazione + "\r\n";

                //Ciclo sull'elenco degli elementi presenti nell'elenco degli errori
                if (object_out.ElencoErroriRicette != null)
                {
                    // Error blocks are numbered by array slot. A null slot is skipped but still
                    // uses up its number.
                    for (int i = 0; i < object_out.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (object_out.ElencoErroriRicette[i] != null)
                        {
                            StrResult += "[ERRORI" + i.ToString() + "]\r\n";
                            StrResult += "CodEsito=" + object_out.ElencoErroriRicette[i].codEsito + "\r\n";
                            StrResult += "Esito=" + object_out.ElencoErroriRicette[i].esito + "\r\n";
                            StrResult += "ProgrPrescr=" + object_out.ElencoErroriRicette[i].progPresc + "\r\n";
                            StrResult += "TipoErrore=" + object_out.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                //Ciclo sull'elenco degli elementi presenti nelle comunicazioni
                if (object_out.ElencoComunicazioni != null)
                {
                    // Communication blocks are numbered from 0, independently of the error blocks.
                    for (int i = 0; i < object_out.ElencoComunicazioni.GetLength(0); i++)
                    {
                        if (object_out.ElencoComunicazioni[i] != null)
                        {
                            StrResult += "[COMUNICAZIONI" + i.ToString() + "]\r\n";
                            StrResult += "Codice=" + object_out.ElencoComunicazioni[i].codice + "\r\n";
                            StrResult += "Messaggio=" + object_out.ElencoComunicazioni[i].messaggio + "\r\n";
                        }
                    }
                }

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                // The output file is overwritten on each run. The last run's reply replaces the
                // previous one.
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();
            }
            catch (System.TimeoutException TimeOutEx)
            {
                // On timeout only the message is written. The factory is then disposed, as in the
                // other paths.
                string StrResult = "[BLOCCO]\r\n";
                StrResult += "Messaggio=" + TimeOutEx.Message + "\r\n";

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();

            }
            catch (FaultException ex)
            {
                // Placed before the CommunicationException catch because FaultException derives
                // from it.
                string StrResult = "[BLOCCO]\r\n";
                StrResult += "Messaggio=" + ex.Message + "\r\n";

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException CommunicationEx)
            {
                // Message and stack trace are joined with no separator on the single Messaggio
                // line.
                string StrResult = "[BLOCCO]\r\n";
                StrResult += "Messaggio=" + CommunicationEx.Message + CommunicationEx.StackTrace + "\r\n";

                //Informazioni sull'Eseguibile
                StrResult = InfoAutore(StrResult);

                //Scrivo il file di Output esito della chiamata al WS
                StreamWriter SWout = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                SWout.WriteLine(StrResult);
                SWout.Close();

                //Chiudo l'istanza di chiamata WS del client
                _WsFactory.Dispose();
            }
        }


    }
}
