/*
 * A console tool that makes one web service call per process. Main reads the service code, working
 * folder, user, password, call type and session from the arguments. It matches the encrypted user
 * name against Moduli to set the module flags, and passes control to Smista only when
 * ServizioAbilitato allows the code. The request methods share these static fields and the helpers
 * below: ReplaceString reads Key=value lines, InfoAutore and ScriviUscita write output, and
 * CriptaOpenSSL encrypts PIN and fiscal code values.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ConsoleApplication1
{
    partial class Program
    {
        // Codici dei servizi.
        const int WSVisualizzaErogato = 1;
        const int WSRilascioErogato = 2;
        const int WSInvioErogato = 3;
        const int WSAnnullaErogato = 4;
        const int WSInvioErogatoDiff = 5;
        const int WSAnnullaErogatoDiff = 6;
        const int WSSospendiErogato = 7;
        const int WSReportErogatoMensile = 8;
        const int WSRicettaRicercaErogatore = 9;
        const int WSVisualizzaPrescritto = 10;
        const int WSInvioPrescritto = 11;
        const int WSAnnullaPrescritto = 12;
        const int WSInterrogaNREUtilizzati = 13;
        const int WSElencoRicette = 14;
        const int wsInvioTelematicoSpeseSanitarie730 = 20;
        const int wsEsitoInvioDatiSpesa730 = 21;
        const int wsDettaglioErrori730 = 22;
        const int wsRicevutaPdf730 = 23;
        const int wsReportMensile730 = 24;
        const int wsInterrogazionePuntuale730 = 25;
        /// <summary>
        /// Password codes 30–34 and token codes 70–72 share one flag, which Main sets to true for
        /// any user found in Moduli.
        /// </summary>
        const int WSCambiaPassword = 30;
        const int WSCambiaPasswordScaduta = 31;
        const int WSVerificaGiorniScadenza = 32;
        const int WSRecuperaDomande = 33;
        const int WSRipristinaPassword = 34;
        const int wsFSERecuperoInformativa = 40;
        const int wsFSEComunicazioneConsensi = 41;
        const int wsFSEComunicazioneInformativa = 42;
        const int wsFSEComunicazioneMetadati = 43;
        const int wsFSEEsitoCaricamentoDocumento = 44;
        const int wsFSECancellazioneMetadati = 45;
        const int wsFSERecuperoDocumento = 46;
        const int wsFSEStatoConsensi = 47;
        const int wsFSERicercaDocumenti = 48;
        const int wsVisualizzazionePianoTerapeuticoAifa = 60;
        const int wsTrasmissionePianiTerapeuticiAifa = 61;
        const int wsAnnullamentoPianoTerapeuticoAifa = 62;
        const int wsElencoProtocolliPianiTerapeutici = 63;
        const int wsCheckToken = 70;
        const int wsCreateAuth = 71;
        const int wsRevokeAuth = 72;

        static String GUserName = "";

        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Uso: ConsoleApplication1.exe <codice> <cartella> <utente> <password> [1] [sessione]");
                return;
            }
            LeggiArgomenti(args);

            // Controllo della licenza: l'utente cifrato deve avere una riga in Moduli.
            String codiceCliente = DataCrypter.EncryptString(GUserName);
            // Only the first row whose column 0 equals the encrypted name is used. With no match
            // none of the flags is assigned here, so they keep the values they already held.
            for (int i = 0; i < Moduli.GetLength(0); i++)
            {
                if (Moduli[i, 0] == codiceCliente)
                {
                    // Columns 1 to 6 each enable one module only when the cell is exactly "1". Any
                    // other text, including "0" or empty, disables it.
                    GModuloErogazione = Moduli[i, 1] == "1";
                    GModuloPrescrizione = Moduli[i, 2] == "1";
                    GModulo730Precompilato = Moduli[i, 3] == "1";
                    GModuloSW730Precompilato = Moduli[i, 4] == "1";
                    GModuloFSE = Moduli[i, 5] == "1";
                    GModuloPT = Moduli[i, 6] == "1";
                    GModuloGestioneParolaChiave = true;
                    break;
                }
            }

            // This check depends on the flags set above, so the license lookup must stay ahead of
            // it. A blocked call writes a [BLOCCO] output and never reaches Smista.
            if (!ServizioAbilitato(GTipoWS))
            {
                ScriviUscita("[BLOCCO]\r\nMessaggio=Servizio " + GTipoWS.ToString() + " non abilitato per l'utente " + GUserName + "\r\n");
                return;
            }
            Smista();
        }

        internal static void LeggiArgomenti(string[] args)
        {
            // When args[0] is not an integer, TryParse leaves GTipoWS at 0, which
            // ServizioAbilitato rejects, so Main reports service 0 as not enabled.
            int.TryParse(args[0], out GTipoWS);
            GPathFile = args[1];
            GUserName = args[2];
            GPassword = args[3];
            // Only the exact text "1" as the fifth argument sets this flag, which the request
            // methods pass to WsClientFactory. A missing sixth argument leaves the session id
            // empty.
            GWSTipoChiamata = args.Length > 4 && args[4] == "1";
            GSessionId = args.Length > 5 ? args[5] : "";
        }

        static Boolean ServizioAbilitato(int codice)
        {
            // Each range must agree with the constants above and the cases in Smista. Code 14
            // belongs to the erogazione module even though it follows the prescrizione range
            // 10–13. Codes 20–25 pass if either 730 flag is on, and any code outside every range
            // returns false.
            if ((codice >= 1 && codice <= 9) || codice == 14) return GModuloErogazione;
            if (codice >= 10 && codice <= 13) return GModuloPrescrizione;
            if (codice >= 20 && codice <= 25) return GModulo730Precompilato || GModuloSW730Precompilato;
            if ((codice >= 30 && codice <= 34) || (codice >= 70 && codice <= 72)) return GModuloGestioneParolaChiave;
            if (codice >= 40 && codice <= 48) return GModuloFSE;
            if (codice >= 60 && codice <= 63) return GModuloPT;
            return false;
        }

        // Chiamata del servizio scelto: sta dietro il controllo della licenza di Main.
        internal static void Smista()
        {
            switch (GTipoWS)
            {
                case WSVisualizzaErogato: VisualizzaErogatoRichiesta(); break;
                case WSRilascioErogato: RilascioErogatoRichiesta(); break;
                case WSInvioErogato: InviaErogato(); break;
                case WSAnnullaErogato: AnnullaErogatoRichiesta(); break;
                case WSInvioErogatoDiff: InviaErogatoDiff(); break;
                case WSAnnullaErogatoDiff: AnnullaErogatoDiffRichiesta(); break;
                case WSSospendiErogato: SospendiErogatoRichiesta(); break;
                case WSReportErogatoMensile: ReportErogatoMensile(); break;
                case WSRicettaRicercaErogatore: RicettaRicercaErogatore(); break;
                case WSVisualizzaPrescritto: VisualizzaPrescrittoRichiesta(); break;
                case WSInvioPrescritto: InviaPrescritto(); break;
                case WSAnnullaPrescritto: AnnullaPrescrittoRichiesta(); break;
                case WSInterrogaNREUtilizzati: InterrogaNREUtilizzati(); break;
                case WSElencoRicette: ElencoRicette(); break;
                case wsInvioTelematicoSpeseSanitarie730: InvioTelematicoSpeseSanitarie730(); break;
                case wsEsitoInvioDatiSpesa730: EsitoInvioDatiSpesa730(); break;
                case wsDettaglioErrori730: DettaglioErrori730(); break;
                case wsRicevutaPdf730: RicevutaPdf730(); break;
                case wsReportMensile730: ReportMensile730(); break;
                case wsInterrogazionePuntuale730: InterrogazionePuntuale730(); break;
                case wsFSERecuperoInformativa: FSERecuperoInformativa(); break;
                case wsFSEComunicazioneConsensi: FSEComunicazioneConsensi(); break;
                case wsFSEComunicazioneInformativa: FSEComunicazioneInformativa(); break;
                case wsFSEEsitoCaricamentoDocumento: FSEEsitoCaricamentoDocumento(); break;
                case wsFSEStatoConsensi: FSEStatoConsensi(); break;
                case wsFSEComunicazioneMetadati: FSEComunicazioneMetadati(); break;
                case wsFSECancellazioneMetadati: FSECancellazioneMetadati(); break;
                case wsFSERecuperoDocumento: FSERecuperoDocumento(); break;
                case wsFSERicercaDocumenti: FSERicercaDocumenti(); break;
                case wsVisualizzazionePianoTerapeuticoAifa: VisualizzazionePianoTerapeuticoAifa(); break;
                case wsTrasmissionePianiTerapeuticiAifa: TrasmissionePianiTerapeuticiAifa(); break;
                case wsAnnullamentoPianoTerapeuticoAifa: AnnullamentoPianoTerapeuticoAifa(); break;
                case wsElencoProtocolliPianiTerapeutici: ElencoProtocolliPianiTerapeutici(); break;
                case WSCambiaPassword: CambiaPassword(); break;
                case WSCambiaPasswordScaduta: CambiaPasswordScaduta(); break;
                case WSVerificaGiorniScadenza: VerificaGiorniScadenza(); break;
                case WSRecuperaDomande: RecuperaDomande(); break;
                case WSRipristinaPassword: RipristinaPassword(); break;
                case wsCheckToken: CheckToken(); break;
                case wsCreateAuth: CreateAuth(); break;
                case wsRevokeAuth: RevokeAuth(); break;
                default:
                    ScriviUscita("[BLOCCO]\r\nMessaggio=Servizio " + GTipoWS.ToString() + " sconosciuto\r\n");
                    break;
            }
        }

        static void ScriviUscita(String testo)
        {
            // The output path is GPathFile, a backslash and GFileNameWSOutput. The writer
            // overwrites any previous file, and WriteLine adds one more line break after the
            // [INFO] block.
            StreamWriter scrittore = new System.IO.StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
            scrittore.WriteLine(InfoAutore(testo));
            scrittore.Close();
        }

        // Il valore di una riga "Chiave=valore": la riga senza la chiave.
        static String ReplaceString(String chiave, String riga)
        {
            if (riga == null) return "";
            // The first occurrence of the key is removed wherever it appears, not only at the
            // start. ReplaceString("Nre=", "Nre=123") gives "123", and a line without the key
            // comes back whole as the value.
            int posizione = riga.IndexOf(chiave, StringComparison.Ordinal);
            return posizione < 0 ? riga : riga.Remove(posizione, chiave.Length);
        }

        // Informazioni sull'Eseguibile: chiude ogni risposta con l'autore della risposta.
        static String InfoAutore(String testo)
        {
            // The [INFO] block is appended after the caller's sections, so every output ends with
            // it. For example, an assembly named Foo gives "Eseguibile=Foo.exe" followed by its
            // four-part version.
            AssemblyName nome = Assembly.GetExecutingAssembly().GetName();
            return testo + "[INFO]\r\nEseguibile=" + nome.Name + ".exe\r\nVersione=" + nome.Version.ToString() + "\r\n";
        }

        // Gestione OpenSSL: cifra PIN e codice fiscale con la chiave pubblica del certificato del servizio.
        static String CriptaOpenSSL(String valore)
        {
            try
            {
                // A relative CertificatoSanitel setting is resolved against the application's base
                // folder. A missing setting becomes an empty path, which resolves to that folder
                // and fails File.Exists.
                String percorso = ConfigurationManager.AppSettings["CertificatoSanitel"] ?? "";
                if (!Path.IsPathRooted(percorso)) percorso = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, percorso);
                // Every failure path returns an empty string: a missing file, or any exception
                // while loading the certificate, casting the key or encrypting. The request
                // methods treat that empty string as a signal to stop without calling the service
                // or writing output.
                if (!File.Exists(percorso)) return "";
                X509Certificate2 certificato = new X509Certificate2(percorso);
                RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)certificato.PublicKey.Key;
                // The false argument selects PKCS#1 v1.5 padding rather than OAEP. The value is
                // UTF-8 encoded first, and the cipher bytes are returned as Base64.
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(valore), false));
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
