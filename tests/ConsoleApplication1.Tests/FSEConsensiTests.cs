/*
 * Tests the FSE consent and notice services, which run with a CNS certificate. Consents written
 * with code 41 are read back with code 47, and a notice and its forms sent with code 42 are
 * fetched with code 40. Unknown inputs give an error list or a [BLOCCO] message. The helpers build
 * each request as an ordered list of key=value lines, starting from the four login lines of
 * Utente. Code 41 also leaves process-wide TLS settings behind, which one test reads back.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class FSEConsensiTests
    {
        /// <summary>
        /// The serial picks the certificate: ServerOspitato.SerialeCNS is the one the tests expect
        /// to be found, and another serial leads to the blocking message.
        /// </summary>
        static List<string> Utente(string seriale)
        {
            return new List<string> { "NumeroDiSerieCNS=" + seriale, "PinCNS=12345678", "IdentificativoUtente=MDCMDC70A01H501X", "PinCode=1234567890" };
        }

        static string[] Consensi(string seriale, string assistito)
        {
            List<string> righe = Utente(seriale);
            // The lines form a fixed sequence, so the order and the repeated
            // IdentificativoAssistitoGenitoreTutore key stay as they are. Three consent slots are
            // filled: the second has no date and the third is entirely empty, which the read-back
            // test expects to be dropped.
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "StrutturaUtente=080101", "DescrizioneOrganizzazione=Regione", "RuoloUtente=APR", "ContestoOperativo=CONSENSO",
                "IdentificativoAssistitoGenitoreTutore=", "PresaInCarico=true", "TipoAttivita=CREATE", "IdentificativoAssistitoConsenso=" + assistito,
                "IdentificativoAssistitoGenitoreTutore=", "IdentificativoGenitoreConsenso=", "IdentificativoInformativa=INF-1",
                "CodiceConsenso1=C1", "ValoreConsenso1=true", "Data1=20261201103000", "Note1=alimentazione",
                "CodiceConsenso2=C2", "ValoreConsenso2=false", "Data2=", "Note2=consultazione",
                "CodiceConsenso3=", "ValoreConsenso3=", "Data3=", "Note3=" });
            return righe.ToArray();
        }

        static string[] Stato(string assistito)
        {
            // Same header as Consensi but with TipoAttivita=READ and no consent slots, and it
            // always uses the known certificate.
            List<string> righe = Utente(ServerOspitato.SerialeCNS);
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "StrutturaUtente=080101", "DescrizioneOrganizzazione=Regione", "RuoloUtente=APR", "ContestoOperativo=CONSENSO",
                "IdentificativoAssistitoGenitoreTutore=", "PresaInCarico=true", "TipoAttivita=READ", "IdentificativoAssistitoConsenso=" + assistito });
            return righe.ToArray();
        }

        [Fact]
        public void FSEComunicazioneConsensi_li_tiene_e_FSEStatoConsensi_li_riporta()
        {
            Assert.StartsWith("[41]\r\nEsito=0000\r\nRegioneAssistenza=080\r\n", Esecuzione.Esegui(41, Consensi(ServerOspitato.SerialeCNS, "BNCLRA85C41F205P")));
            // Code 41 leaves process-wide settings in place. The validation callback, given a null
            // sender, certificate and chain, must return false for chain errors, and the enabled
            // protocols must be exactly TLS 1.1 and 1.2.
            Assert.False(ServicePointManager.ServerCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.Equal(SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12, ServicePointManager.SecurityProtocol);
            string uscita = Esecuzione.Esegui(47, Stato("BNCLRA85C41F205P"));
            Assert.StartsWith("[47]\r\nEsito=0000\r\nIdentificativoAssistitoConsenso=BNCLRA85C41F205P\r\nIdentificativoInformativaConsensi=INF-1\r\n", uscita);
            // Data1 is sent as yyyyMMddHHmmss and comes back as yyyy-MM-dd HH:mm:ss. The second
            // slot is checked only for its code and value, since it was sent without a date.
            Assert.Contains("[LISTACONSENSI0]\r\nCodiceConsenso=C1\r\nValoreConsenso=true\r\nData=2026-12-01 10:30:00\r\nNote=alimentazione\r\n", uscita);
            Assert.Contains("[LISTACONSENSI1]\r\nCodiceConsenso=C2\r\nValoreConsenso=false\r\n", uscita);
            // The empty third slot must not produce a section.
            Assert.DoesNotContain("[LISTACONSENSI2]", uscita);
        }

        [Fact]
        public void FSEStatoConsensi_senza_consensi_scrive_solo_gli_errori()
        {
            // An assistito with no stored consents gives result 1002 with its error list, and none
            // of the header fields of a found record.
            string uscita = Esecuzione.Esegui(47, Stato("NSSNSS00A01H501A"));
            Assert.StartsWith("[47]\r\nEsito=1002\r\n[ELENCOERRORI0]\r\nCodiceEsito=1002\r\n", uscita);
            Assert.DoesNotContain("IdentificativoAssistitoConsenso=", uscita);
        }

        [Fact]
        public void Senza_il_certificato_CNS_nell_archivio_scrive_il_blocco()
        {
            // A serial with no matching certificate stops the run with the [BLOCCO] section before
            // any service result.
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n", Esecuzione.Esegui(41, Consensi("0BADC0DE", "BNCLRA85C41F205P")));
        }

        static string[] Informativa(string organizzazione, string informativa)
        {
            // The file names in Informativa and Modulistica are relative; the program resolves
            // them inside the run folder, as the missing-file message shows.
            List<string> righe = Utente(ServerOspitato.SerialeCNS);
            righe.AddRange(new[] { "IdentificativoOrganizzazione=" + organizzazione, "IdentificativoRegione=090", "StrutturaUtente=090101", "RuoloUtente=APR", "TipoAttivita=CREATE",
                "Informativa=" + informativa, "TipoMimeInformativa=application/pdf", "Modulistica=moduli.pdf", "TipoMimeModulistica=application/pdf" });
            return righe.ToArray();
        }

        [Fact]
        public void FSEComunicazioneInformativa_manda_i_file_che_FSERecuperoInformativa_restituisce()
        {
            string cartella = Esecuzione.Cartella();
            // Each file carries its own text, so the fetch below can be compared exactly against
            // what was sent.
            File.WriteAllText(Path.Combine(cartella, "informativa.pdf"), "%PDF-1.4 informativa 090");
            File.WriteAllText(Path.Combine(cartella, "moduli.pdf"), "%PDF-1.4 moduli 090");
            string uscita = Esecuzione.EseguiIn(cartella, 42, Informativa("090", "informativa.pdf"));
            Assert.StartsWith("[42]\r\nEsito=0000\r\nIdentificativoInformativaSottomessa=INF-090-", uscita);
            Assert.Contains("IdentificativoRegione=090\r\n", uscita);

            string ritorno = Esecuzione.Cartella();
            List<string> righe = Utente(ServerOspitato.SerialeCNS);
            // IdentificativoInformativa is left empty, and the reply still carries an identifier
            // of the INF-090- form for organization 090.
            righe.AddRange(new[] { "IdentificativoOrganizzazione=090", "StrutturaUtente=090101", "RuoloUtente=APR", "TipoAttivita=READ", "IdentificativoInformativa=" });
            uscita = Esecuzione.EseguiIn(ritorno, 40, righe.ToArray());
            Assert.StartsWith("[40]\r\nEsito=0000\r\nIdentificativoInformativa=INF-090-", uscita);
            Assert.Contains("FileInformativaPdf=" + ritorno + "\\InformativaFSE.pdf\r\n", uscita);
            Assert.Equal("%PDF-1.4 informativa 090", File.ReadAllText(Path.Combine(ritorno, "InformativaFSE.pdf")));
            Assert.Equal("%PDF-1.4 moduli 090", File.ReadAllText(Path.Combine(ritorno, "ModulisticaFSE.pdf")));
            // Passing InformativaFSE.pdf to EseguiConAperto drops that file's line, while the line
            // for the forms file is still written.
            uscita = Esecuzione.EseguiConAperto("InformativaFSE.pdf", ritorno, 40, righe.ToArray());
            Assert.DoesNotContain("FileInformativaPdf=", uscita);
            Assert.Contains("FileModulisticaPdf=" + ritorno + "\\ModulisticaFSE.pdf\r\n", uscita);
        }

        [Fact]
        public void FSEComunicazioneInformativa_senza_file_scrive_il_blocco()
        {
            string cartella = Esecuzione.Cartella();
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=Il file pdf Informativa da inviare (" + cartella + "\\manca.pdf) è inesistente\r\n", Esecuzione.EseguiIn(cartella, 42, Informativa("091", "manca.pdf")));
        }

        [Fact]
        public void FSEEsitoCaricamentoDocumento_con_documento_sconosciuto_scrive_gli_errori()
        {
            List<string> righe = Utente(ServerOspitato.SerialeCNS);
            // An unknown temporary id gives result 1005 in both the header and the error list,
            // with no per-document result section.
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "StrutturaUtente=080101", "RuoloUtente=APR", "IdentificativiTemporaneiDocumenti=SCONOSCIUTO", "DataRicercaDA=", "DataRicercaA=" });
            string uscita = Esecuzione.Esegui(44, righe.ToArray());
            Assert.StartsWith("[44]\r\nEsito=1005\r\n", uscita);
            Assert.Contains("[ELENCOERRORI0]\r\nCodiceEsito=1005\r\n", uscita);
            Assert.DoesNotContain("[EsitoCaricamentoDocumento", uscita);
        }
    }
}
