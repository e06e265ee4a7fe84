/*
 * Reads a line-oriented input file into a visualizzaRicetta request, sends it through a client
 * built by WsClientFactory, and writes either the reply or a failure message as Key=value text to
 * an output file. The input and output paths, credentials, session and call type all come from
 * static fields shared across the partial Program class. Input values are taken by their fixed
 * line position, and two of them may be encrypted with CriptaOpenSSL before sending. The reply
 * becomes a header section followed by numbered detail, error and communication sections, and
 * every handled outcome overwrites the same output file.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Collections;
using System.ServiceModel;
using System.Security.Principal;
using WsLib.wsRicettaRicercaErogatore;
using WsLib;
using System.Diagnostics;

namespace ConsoleApplication1
{
    partial class Program
    {
        /// <summary>
        /// Each input line index feeds one request field: 0 pinCode, 1 region, 2 ASL, 3 SSA, 5 nre,
        /// 6 cfAssistito. Index 4 is never read, and pwd is always sent empty. If the input file is
        /// absent, righe stays empty, so righe[0] throws ArgumentOutOfRangeException before any
        /// service call is made.
        /// </summary>
        private static void RicettaRicercaErogatore()
        {

            // These ServicePointManager settings are process-wide, so they also apply to any later
            // connection in the same process, and only TLS 1.1 and 1.2 are offered.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when the platform reported no policy
            // errors. For example, a name mismatch or an untrusted chain makes d non-None, and the
            // connection is rejected.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object a, System.Security.Cryptography.X509Certificates.X509Certificate b, System.Security.Cryptography.X509Certificates.X509Chain c, SslPolicyErrors d)
            {
                return d == SslPolicyErrors.None;
            };

            // Holds the raw lines in file order. Later code addresses them by index, so the order
            // of lines in the input file is the contract.
            ArrayList righe = new ArrayList();

            // When the file is missing nothing is read, and the first righe index access below
            // throws.
            if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
            {
                System.IO.StreamReader lettore = new System.IO.StreamReader(GPathFile + "\\" + GFileNameWSInput);
                string linea = "";
                // linea starts as an empty string only so the loop is entered. The loop ends once
                // ReadLine returns null at end of file, and the inner check keeps that final null
                // out of righe.
                while (linea != null)
                {
                    linea = lettore.ReadLine();
                    if (linea != null)
                    {
                        righe.Add(linea);
                    }
                }

                // Releases the input file handle before the network call.
                lettore.Close();
            }

            VisualizzaRicettaRichiesta ricettaRichiesta = new VisualizzaRicettaRichiesta();
            // righe[0] as String yields the stored line, and ReplaceString is given the label and
            // that line. The result is trimmed next so the length check below sees no surrounding
            // spaces; for example, a value padded with one space on each side drops from 12 to 10
            // characters.
            ricettaRichiesta.pinCode = ReplaceString("PinCode=", righe[0] as String);
            ricettaRichiesta.pinCode = ricettaRichiesta.pinCode.Trim();

            // The PIN is encrypted only when its trimmed length is 10. Any
            // other length is sent exactly as read.
            if (ricettaRichiesta.pinCode.Length == 10)
            {
                ricettaRichiesta.pinCode = CriptaOpenSSL(ricettaRichiesta.pinCode);
                // An empty string from CriptaOpenSSL is treated as failure. The method returns
                // before any client is built, so no output file is written for this run.
                if (ricettaRichiesta.pinCode == "") { return; }
            }

            // Index 4 is skipped between these reads, and pwd is set to an empty string instead of
            // being read from the file.
            ricettaRichiesta.codiceRegioneErogatore = ReplaceString("CodiceRegioneErogatore=", righe[1] as String);
            ricettaRichiesta.codiceAslErogatore = ReplaceString("CodiceAslErogatore=", righe[2] as String);
            ricettaRichiesta.codiceSsaErogatore = ReplaceString("CodiceSsaErogatore=", righe[3] as String);
            ricettaRichiesta.pwd = "";
            ricettaRichiesta.nre = ReplaceString("Nre=", righe[5] as String);

            // Follows the same pattern as the PIN: the value is trimmed, then encrypted only at
            // exactly 16 characters. A 15- or 17-character value is sent unchanged.
            ricettaRichiesta.cfAssistito = ReplaceString("CfAssistito=", righe[6] as String);
            ricettaRichiesta.cfAssistito = ricettaRichiesta.cfAssistito.Trim();
            if (ricettaRichiesta.cfAssistito.Length == 16)
            {
                ricettaRichiesta.cfAssistito = CriptaOpenSSL(ricettaRichiesta.cfAssistito);
                // An empty result aborts the run exactly like a failed PIN encryption, with no
                // output written and no client created.
                if (ricettaRichiesta.cfAssistito == "") { return; }
            }

            // GWSTipoChiamata is passed to the factory, and the factory is disposed at the end of
            // each handled outcome below.
            WsClientFactory factory = new WsClientFactory(GWSTipoChiamata);
            // The client is built with the shared user name, password and session id. The
            // request's own pwd field stays empty regardless.
            ricercaErogatorePTClient ricercaErogatoreClient = factory.wsRicettaRicercaErogatoreClient(GUserName, GPassword, GSessionId);

            try
            {
                // This is the only remote call. A TimeoutException, FaultException or
                // CommunicationException raised here is handled by the catches below; any other
                // exception, including an I/O error while writing the output, leaves the method.
                VisualizzaRicettaRicevuta ricettaRicevuta = ricercaErogatoreClient.visualizzaRicetta(ricettaRichiesta);
              
                // The success output opens with a section header holding GTipoWS, followed by one
                // Key=value line per reply field. A null field concatenates as an empty value, for
                // example a line reading just CfMedico2= with nothing after it.
                String stampalog = "["  +GTipoWS.ToString() + "]\r\n";
                stampalog = stampalog + "Nre=" + ricettaRicevuta.nre + "\r\n";
                stampalog = stampalog + "CfMedico1=" + ricettaRicevuta.cfMedico1 + "\r\n";
                stampalog = stampalog + "CfMedico2=" + ricettaRicevuta.cfMedico2 + "\r\n";
                stampalog = stampalog + "CodRegione=" + ricettaRicevuta.codRegione + "\r\n";
                stampalog = stampalog + "CodASLAo=" + ricettaRicevuta.codASLAo + "\r\n";
                stampalog = stampalog + "codStruttura=" + ricettaRicevuta.codStruttura + "\r\n";
                stampalog = stampalog + "CodSpecializzazione=" + ricettaRicevuta.codSpecializzazione + "\r\n";
                stampalog = stampalog + "TipoRic=" + ricettaRicevuta.tipoRic + "\r\n";
                stampalog = stampalog + "CodiceAss=" + ricettaRicevuta.codiceAss + "\r\n";
                stampalog = stampalog + "Testata1=" + ricettaRicevuta.testata1 + "\r\n";
                stampalog = stampalog + "Testata2=" + ricettaRicevuta.testata2 + "\r\n";
                // The key written here is Cognome, but it carries the cognNome value.
                stampalog = stampalog + "Cognome=" + ricettaRicevuta.cognNome + "\r\n";
                stampalog = stampalog + "Indirizzo=" + ricettaRicevuta.indirizzo + "\r\n";
                stampalog = stampalog + "OscuramDati=" + ricettaRicevuta.oscuramDati + "\r\n";
                stampalog = stampalog + "NumTessSasn=" + ricettaRicevuta.numTessSasn + "\r\n";
                stampalog = stampalog + "SocNavigaz=" + ricettaRicevuta.socNavigaz + "\r\n";
                stampalog = stampalog + "TipoPrescrizione=" + ricettaRicevuta.tipoPrescrizione + "\r\n";
                stampalog = stampalog + "RicettaInterna=" + ricettaRicevuta.ricettaInterna + "\r\n";
                stampalog = stampalog + "CodEsenzione=" + ricettaRicevuta.codEsenzione + "\r\n";
                stampalog = stampalog + "CodEseNaz=" + ricettaRicevuta.codEseNaz + "\r\n";
                stampalog = stampalog + "NonEsente=" + ricettaRicevuta.nonEsente + "\r\n";
                stampalog = stampalog + "Reddito=" + ricettaRicevuta.reddito + "\r\n";
                stampalog = stampalog + "CodDiagnosi=" + ricettaRicevuta.codDiagnosi + "\r\n";
                stampalog = stampalog + "DescrizioneDiagnosi=" + ricettaRicevuta.descrizioneDiagnosi + "\r\n";
                stampalog = stampalog + "DataCompilazione=" + ricettaRicevuta.dataCompilazione + "\r\n";
                stampalog = stampalog + "TipoVisita=" + ricettaRicevuta.tipoVisita + "\r\n";
                stampalog = stampalog + "DispReg=" + ricettaRicevuta.dispReg + "\r\n";
                stampalog = stampalog + "ProvAssistito=" + ricettaRicevuta.provAssistito + "\r\n";
                stampalog = stampalog + "AslAssistito=" + ricettaRicevuta.aslAssistito + "\r\n";
                stampalog = stampalog + "IndicazionePrescr=" + ricettaRicevuta.indicazionePrescr + "\r\n";
                stampalog = stampalog + "Altro=" + ricettaRicevuta.altro + "\r\n";
                stampalog = stampalog + "ClassePriorita=" + ricettaRicevuta.classePriorita + "\r\n";
                stampalog = stampalog + "StatoEstero=" + ricettaRicevuta.statoEstero + "\r\n";
                stampalog = stampalog + "IstituzCompetente=" + ricettaRicevuta.istituzCompetente + "\r\n";
                stampalog = stampalog + "NumIdentPers=" + ricettaRicevuta.numIdentPers + "\r\n";
                stampalog = stampalog + "NumIdentTess=" + ricettaRicevuta.numIdentTess + "\r\n";
                stampalog = stampalog + "DataNascitaEstero=" + ricettaRicevuta.dataNascitaEstero + "\r\n";
                stampalog = stampalog + "DataScadTessera=" + ricettaRicevuta.dataScadTessera + "\r\n";
                stampalog = stampalog + "StatoProcesso=" + ricettaRicevuta.statoProcesso + "\r\n";
                stampalog = stampalog + "ChiusuraDiff=" + ricettaRicevuta.chiusuraDiff + "\r\n";
                stampalog = stampalog + "ChiusuraForzata=" + ricettaRicevuta.chiusuraForzata + "\r\n";
                stampalog = stampalog + "PrescrizioneFruita=" + ricettaRicevuta.prescrizioneFruita + "\r\n";
                stampalog = stampalog + "TipoErogazioneSpec=" + ricettaRicevuta.tipoErogazioneSpec + "\r\n";
                stampalog = stampalog + "Ticket=" + ricettaRicevuta.ticket + "\r\n";
                stampalog = stampalog + "QuotaFissa=" + ricettaRicevuta.quotaFissa + "\r\n";
                stampalog = stampalog + "Franchigia=" + ricettaRicevuta.franchigia + "\r\n";
                stampalog = stampalog + "GalDirChiamAltro=" + ricettaRicevuta.galDirChiamAltro + "\r\n";
                stampalog = stampalog + "DataErogazione=" + ricettaRicevuta.dataErogazione + "\r\n";
                stampalog = stampalog + "DataSospensione=" + ricettaRicevuta.dataSospensione + "\r\n";
                stampalog = stampalog + "DataPresaCarico=" + ricettaRicevuta.dataPresaCarico + "\r\n";
                stampalog = stampalog + "DispRic1=" + ricettaRicevuta.dispRic1 + "\r\n";
                stampalog = stampalog + "DispRic2=" + ricettaRicevuta.dispRic2 + "\r\n";
                stampalog = stampalog + "DispRic3=" + ricettaRicevuta.dispRic3 + "\r\n";
                stampalog = stampalog + "CodAutenticazioneMedico=" + ricettaRicevuta.codAutenticazioneMedico + "\r\n";
                stampalog = stampalog + "CodAutenticazioneErogatore=" + ricettaRicevuta.codAutenticazioneErogatore + "\r\n";
                stampalog = stampalog + "CodEsitoVisualizzaRicetta=" + ricettaRicevuta.codEsitoVisualizzaRicetta + "\r\n";
                
                //Dettagli prescrizione
                if (ricettaRicevuta.ElencoDettagliPrescrVisualRicetta != null)
                {
                    // GetLength(0) is the element count of this one-dimensional array. Null
                    // entries are skipped but keep their index in the header, so if entries 0 and
                    // 2 are present and entry 1 is null, the sections are DETTAGLIO0 and
                    // DETTAGLIO2.
                    for (int i = 0; i < ricettaRicevuta.ElencoDettagliPrescrVisualRicetta.GetLength(0); i++)
                    {
                        if (ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i] != null)
                        {
                            stampalog = stampalog + "[DETTAGLIO" + i.ToString() + "]\r\n";
                            stampalog = stampalog + "StatoPresc=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].statoPresc + "\r\n";
                            // When codProdPrest is null, the item is described by its Erog fields
                            // instead, and Quantita then repeats quantitaErogata. Otherwise the
                            // prescribed code, description and quantita are used. Both branches
                            // write the same four keys, so every detail section has the same
                            // shape.
                            if (ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codProdPrest == null)
                            {
                                stampalog = stampalog + "CodProdPrest=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codProdPrestErog + "\r\n";
                                stampalog = stampalog + "DescrProdPrest=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].descrProdPrestErog + "\r\n";
                                stampalog = stampalog + "DescrTestoLiberoNote=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].descrTestoLiberoNote + "\r\n";
                                stampalog = stampalog + "Quantita=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].quantitaErogata + "\r\n";
                            }
                            else
                            {
                                stampalog = stampalog + "CodProdPrest=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codProdPrest + "\r\n";
                                stampalog = stampalog + "DescrProdPrest=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].descrProdPrest + "\r\n";
                                stampalog = stampalog + "DescrTestoLiberoNote=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].descrTestoLiberoNote + "\r\n";
                                stampalog = stampalog + "Quantita=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].quantita + "\r\n";
                            }

                            // This line is written in both branches, so when codProdPrest is null,
                            // QuantitaErogata holds the same value as the Quantita line above.
                            stampalog = stampalog + "QuantitaErogata=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].quantitaErogata + "\r\n";
                            stampalog = stampalog + "CodGruppoEquival=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codGruppoEquival + "\r\n";
                            stampalog = stampalog + "DescrGruppoEquival=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].descrGruppoEquival + "\r\n";
                            stampalog = stampalog + "NonSost=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].nonSost + "\r\n";
                            stampalog = stampalog + "MotivazNote=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].motivazNote + "\r\n";
                            stampalog = stampalog + "CodMotivazione=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codMotivazione + "\r\n";
                            stampalog = stampalog + "Prezzo=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].prezzo + "\r\n";
                            stampalog = stampalog + "PrezzoRimborso=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].prezzoRimborso + "\r\n";
                            stampalog = stampalog + "CodCatalogoPrescr=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codCatalogoPrescr + "\r\n";
                            stampalog = stampalog + "CodNomenclNaz=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codNomenclNaz + "\r\n";
                            stampalog = stampalog + "CodCatalogoErog=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codCatalogoErog + "\r\n";
                            stampalog = stampalog + "CodBranca=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codBranca + "\r\n";
                            stampalog = stampalog + "TipoAccesso=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].tipoAccesso + "\r\n";
                            stampalog = stampalog + "DataPrenotazione=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].dataPrenotazione + "\r\n";
                            stampalog = stampalog + "TicketConfezione=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].ticketConfezione + "\r\n";
                            stampalog = stampalog + "DiffGenerico=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].diffGenerico + "\r\n";
                            stampalog = stampalog + "OnereProd=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].onereProd + "\r\n";
                            stampalog = stampalog + "ScontoSSN=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].scontoSSN + "\r\n";
                            stampalog = stampalog + "ExtraScontoIndustria=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].extraScontoIndustria + "\r\n";
                            stampalog = stampalog + "ExtraScontoPayback=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].extraScontoPayback + "\r\n";
                            stampalog = stampalog + "ExtraScontoDL31052010=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].extraScontoDL31052010 + "\r\n";
                            stampalog = stampalog + "CodPresidio=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codPresidio + "\r\n";
                            stampalog = stampalog + "CodReparto=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].codReparto + "\r\n";
                            stampalog = stampalog + "Prescrizione1=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].prescrizione1 + "\r\n";
                            stampalog = stampalog + "Prescrizione2=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].prescrizione2 + "\r\n";
                            stampalog = stampalog + "DispFust1=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].dispFust1 + "\r\n";
                            stampalog = stampalog + "DispFust2=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].dispFust2 + "\r\n";
                            stampalog = stampalog + "DispFust3=" + ricettaRicevuta.ElencoDettagliPrescrVisualRicetta[i].dispFust3 + "\r\n";
                           }
                    }

                }

                // Error entries follow the same numbered-section pattern, with null entries
                // skipped but their index kept. The ProgrPrescr key carries the progPresc field.
                if (ricettaRicevuta.ElencoErroriRicette != null)
                {
                    for (int i = 0; i < ricettaRicevuta.ElencoErroriRicette.GetLength(0); i++)
                    {
                        if (ricettaRicevuta.ElencoErroriRicette[i] != null)
                        {
                            stampalog = stampalog + "[ERRORI" + i.ToString() + "]" + "\r\n";
                            stampalog = stampalog + "CodEsito=" + ricettaRicevuta.ElencoErroriRicette[i].codEsito + "\r\n";
                            stampalog = stampalog + "Esito=" + ricettaRicevuta.ElencoErroriRicette[i].esito + "\r\n";
                            stampalog = stampalog + "ProgrPrescr=" + ricettaRicevuta.ElencoErroriRicette[i].progPresc + "\r\n";
                            stampalog = stampalog + "TipoErrore=" + ricettaRicevuta.ElencoErroriRicette[i].tipoErrore + "\r\n";
                        }
                    }
                }

                // Communications use x as the index but otherwise mirror the other lists. A null
                // list or a list of only null entries adds no section.
                if (ricettaRicevuta.ElencoComunicazioni != null)
                {
                    for (int x = 0; x < ricettaRicevuta.ElencoComunicazioni.GetLength(0); x++)
                    {
                        if (ricettaRicevuta.ElencoComunicazioni[x] != null)
                        {
                            stampalog = stampalog + "[COMUNICAZIONI" + x.ToString() + "]" + "\r\n";
                            stampalog = stampalog + "Codice=" + ricettaRicevuta.ElencoComunicazioni[x].codice + "\r\n";
                            stampalog = stampalog + "Messaggio=" + ricettaRicevuta.ElencoComunicazioni[x].messaggio + "\r\n";
                        }
                    }
                }
                // InfoAutore transforms the finished text before it is written, and every handled
                // outcome, success or failure, passes through it.
                stampalog = InfoAutore(stampalog);
                // A StreamWriter given only a path overwrites any existing output file, so the
                // file holds only this run's result.
                StreamWriter scrittore = new System.IO.StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                scrittore.WriteLine(stampalog);
                scrittore.Close();
                factory.Dispose();
            }
            catch (System.TimeoutException Timex)
            {
                // A timeout produces a BLOCCO section holding only the exception message. It is
                // written to the same output file, so the reader finds a failure marker in place
                // of reply fields.
                String stampalog = "[BLOCCO]\r\n";
                stampalog = stampalog + "Messaggio=" + Timex.Message + "\r\n";
                stampalog = InfoAutore(stampalog);
                StreamWriter scrittore = new System.IO.StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                scrittore.WriteLine(stampalog);
                scrittore.Close();
                factory.Dispose();
            }
            catch (System.ServiceModel.FaultException WCSEx)
            {
                    // FaultException derives from CommunicationException, so this catch must stay
                    // ahead of the CommunicationException catch; the compiler rejects the reverse
                    // order. A service fault therefore reports only its message.
                    String stampalog = "[BLOCCO]\r\n";
                    stampalog = stampalog + "Messaggio=" + WCSEx.Message + "\r\n";
                    stampalog = InfoAutore(stampalog);
                    StreamWriter scrittore = new System.IO.StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                    scrittore.WriteLine(stampalog);
                    scrittore.Close();
                    factory.Dispose();
            }
            catch (System.ServiceModel.CommunicationException Comex)
            {
                String stampalog = "[BLOCCO]\r\n";
                // Unlike the other two failure paths, this one appends the stack trace directly
                // after the message with no separator, so both run together on the Messaggio line,
                // which may span several lines.
                stampalog = stampalog + "Messaggio=" + Comex.Message + Comex.StackTrace + "\r\n";
                stampalog = InfoAutore(stampalog);
                StreamWriter scrittore = new System.IO.StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
                scrittore.WriteLine(stampalog);
                scrittore.Close();
                factory.Dispose();
            }
        }
    }
}
