/*
 * Tests the FSE document services: a file is sent with its metadata (code 43), searched (48),
 * retrieved into a new folder (46) and deleted (45). It also covers the upload-state query (44)
 * and one AIFA plan view. Requests are ordered key=value lines, built by the helpers below from
 * the shared Utente login lines. Two tests look inside WsStub.Fascicolo, the stub's in-memory
 * store keyed by document id, to see which metadata and options the program sent; Documento pulls
 * that id out of the send output.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Servizi")]
    public class FSEDocumentiTests
    {
        /// <summary>
        /// Login lines shared by every request. Each helper copies them into a new list, so the
        /// array itself is never changed.
        /// </summary>
        static readonly string[] Utente = { "NumeroDiSerieCNS=" + ServerOspitato.SerialeCNS, "PinCNS=12345678", "IdentificativoUtente=MDCMDC70A01H501X", "PinCode=1234567890" };

        // FSEComunicazioneMetadati: 70 righe di richiesta e metadati, poi NomeFileXML alla riga 70.
        static string[] Metadati(string assistito, string nomeFile, Dictionary<string, string> altri = null)
        {
            string[] chiavi = { "IdentificativoOrganizzazione", "DescrizioneOrganizzazione", "RuoloUtente", "StrutturaUtente", "ContestoOperativo", "TipoDocumento",
                "IdentificativoAssistito", "PresaInCarico", "TipoAttivita", "FornitoreApplicativoRichiedente", "IdentificativoApplicativoRichiedente", "VersioneApplicativoRichiedente",
                "TipologiaStrutturaProdDoc", "IdentificativoOrgDoc", "IdentificativoAssistito", "TipoMime", "LivelloConfidenzialita", "RegoleAccesso", "IdentificativoRepository",
                "IdentificativoDocumento", "TipologiaDocumentoAlto", "TipologiaDocumentoMedio", "TipologiaDocumentoBasso", "RiferimentoDocumento", "IdentificativoUnivocoDocumento",
                "VersioneOggettoDocumento", "DataValidazioneDocumento", "RuoloAutore", "IstituzioneAutore", "CodiceFiscaleAutore", "SpecialitaAutore", "TelecAutore", "HashDoc",
                "SizeDoc", "AssettoOrganizzativo", "IdentificativoPaziente", "TipoAttivitaClinica", "LinguaDocumento", "DataInizioPrestazione", "DataFinePrestazione",
                "RappresentanteLegale", "StatoDocumento", "RiferimentoDocPrescr", "RiferimentoDocPrescr", "RiferimentoDocPrescr", "RiferimentoDocPrescr", "RiferimentoDocPrescr",
                "ConservazioneSost", "IdentificativoDocumento", "DataSottomissione", "IdentificativoSottomissione", "DocumentoFirmato", "RegimeDocumento",
                "Descrizione", "Descrizione", "Descrizione", "Descrizione", "Descrizione", "OpzioniRequest_Chiave", "OpzioniRequest_Valore", "OpzioniRequest_Chiave",
                "OpzioniRequest_Valore", "OpzioniRequest_Chiave", "OpzioniRequest_Valore", "OpzioniRequest_Chiave", "OpzioniRequest_Valore", "NomeFileXML" };
            List<string> righe = new List<string>(Utente);
            foreach (string chiave in chiavi)
            {
                // Every key gets an empty value except both IdentificativoAssistito lines,
                // NomeFileXML, TipoMime and IdentificativoOrgDoc.
                string valore = chiave == "IdentificativoAssistito" ? assistito : chiave == "NomeFileXML" ? nomeFile : chiave == "TipoMime" ? "application/pdf" : chiave == "IdentificativoOrgDoc" ? "080" : "";
                // The row number is the count of lines already added, so the four login lines take
                // rows 0 to 3 and the first key sits at row 4. For example, row 34 is
                // SpecialitaAutore, and rows 62 and 63 are the first OpzioniRequest key and value.
                string riga = (righe.Count).ToString();
                // A value in altri replaces the default for that row, including the defaults set
                // above.
                if (altri != null && altri.ContainsKey(riga)) valore = altri[riga];
                righe.Add(chiave + "=" + valore);
            }
            return righe.ToArray();
        }

        static string Documento(string uscita)
        {
            // 24 is the length of "IdentificativoDocumento=", and the first occurrence is taken.
            // The output must contain the key: a missing one makes IndexOf return -1 and gives a
            // wrong start.
            int inizio = uscita.IndexOf("IdentificativoDocumento=") + 24;
            return uscita.Substring(inizio, uscita.IndexOf("\r\n", inizio) - inizio);
        }

        static string[] Ricerca(string assistito)
        {
            List<string> righe = new List<string>(Utente);
            // Among the filters, only IdentificativoAssistito is set.
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "DescrizioneOrganizzazione=", "StrutturaUtente=080101", "RuoloUtente=APR", "ContestoOperativo=TREATMENT", "TipoDocumento=",
                "IdentificativoAssistito=" + assistito, "PresaInCarico=true", "TipoAttivita=READ", "IdentificativoAssistitoDoc=", "StatoDocumento=", "TipologiaDocumento=",
                "DataRicercaDA=", "DataRicercaA=", "IdentificativoDocumento=", "FornitoreApplicativoRichiedente=", "IdentificativoApplicativoRichiedente=", "VersioneApplicativoRichiedente=",
                "CodiceFiscaleAutore=", "TipologiaDocumentoAlto=" });
            return righe.ToArray();
        }

        static string[] Recupero(string assistito, string documento)
        {
            List<string> righe = new List<string>(Utente);
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "DescrizioneOrganizzazione=", "StrutturaUtente=080101", "RuoloUtente=APR", "ContestoOperativo=TREATMENT", "TipoDocumento=",
                "IdentificativoAssistito=" + assistito, "PresaInCarico=true", "TipoAttivita=READ", "IdentificativoOrgDoc=080", "IdentificativoRepository=", "IdentificativoDocumento=" + documento,
                "FornitoreApplicativoRichiedente=", "IdentificativoApplicativoRichiedente=", "VersioneApplicativoRichiedente=" });
            return righe.ToArray();
        }

        static string[] Cancellazione(string assistito, string documento)
        {
            List<string> righe = new List<string>(Utente);
            // Unlike Ricerca and Recupero, StrutturaUtente comes before DescrizioneOrganizzazione
            // here and there is no PresaInCarico line; the order is part of the request.
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "StrutturaUtente=080101", "DescrizioneOrganizzazione=", "RuoloUtente=APR", "ContestoOperativo=TREATMENT", "TipoDocumento=",
                "IdentificativoAssistito=" + assistito, "TipoAttivita=DELETE", "IdentificativoDocumento=" + documento, "FornitoreApplicativoRichiedente=", "IdentificativoApplicativoRichiedente=", "VersioneApplicativoRichiedente=" });
            return righe.ToArray();
        }

        [Fact]
        public void Documento_inviato_e_trovato_recuperato_uguale_poi_cancellato()
        {
            string cartella = Esecuzione.Cartella();
            // Ten raw bytes are written as the referto. SizeDoc=10 in the search and the byte
            // comparison after retrieval then check that the content passes through unchanged.
            byte[] referto = { 0x25, 0x50, 0x44, 0x46, 0x00, 0xFF, 0x10, 0x80, 0x0D, 0x0A };
            File.WriteAllBytes(Path.Combine(cartella, "referto.pdf"), referto);
            string uscita = Esecuzione.EseguiIn(cartella, 43, Metadati("CRSMRC82E10A944K", "referto.pdf"));
            Assert.StartsWith("[43]\r\nEsito=0000\r\nIdentificativoDocumento=DOC-", uscita);
            string documento = Documento(uscita);
            // The send output also lists the assistito with Attivo=true and returns the temporary
            // id as the first requested option.
            Assert.Contains("[ElencoCFAssistito0]\r\nCF=CRSMRC82E10A944K\r\nAttivo=true\r\n", uscita);
            Assert.Contains("[OPZIONIRICHIESTE0]\r\nChiave=IdentificativoTemporaneoDocumento\r\n", uscita);

            uscita = Esecuzione.Esegui(48, Ricerca("CRSMRC82E10A944K"));
            Assert.StartsWith("[48]\r\nEsito=0000\r\n[METADATO0]\r\n", uscita);
            Assert.Contains("IdentificativoDocumento=" + documento + "\r\n", uscita);
            Assert.Contains("SizeDoc=10\r\n", uscita);

            string ritorno = Esecuzione.Cartella();
            uscita = Esecuzione.EseguiIn(ritorno, 46, Recupero("CRSMRC82E10A944K", documento));
            Assert.StartsWith("[46]\r\nEsito=0000\r\nIdentificativoDocumento=" + documento + "\r\n", uscita);
            // The retrieved file is named RefertoFSE.Pdf, with that capitalisation, in the new
            // folder.
            Assert.Contains("FileReferto=" + ritorno + "\\RefertoFSE.Pdf\r\n", uscita);
            Assert.Equal(referto, File.ReadAllBytes(Path.Combine(ritorno, "RefertoFSE.Pdf")));
            // With RefertoFSE.Pdf passed to EseguiConAperto, the call still succeeds but leaves
            // out the FileReferto line.
            uscita = Esecuzione.EseguiConAperto("RefertoFSE.Pdf", ritorno, 46, Recupero("CRSMRC82E10A944K", documento));
            Assert.StartsWith("[46]\r\nEsito=0000\r\n", uscita);
            Assert.DoesNotContain("FileReferto=", uscita);

            Assert.StartsWith("[45]\r\nEsito=0000\r\n", Esecuzione.Esegui(45, Cancellazione("CRSMRC82E10A944K", documento)));
            // After deletion, the search returns 1008 and retrieval returns 1007; deleting again
            // reports 1007 in the error list.
            Assert.StartsWith("[48]\r\nEsito=1008\r\n", Esecuzione.Esegui(48, Ricerca("CRSMRC82E10A944K")));
            Assert.StartsWith("[46]\r\nEsito=1007\r\n", Esecuzione.Esegui(46, Recupero("CRSMRC82E10A944K", documento)));
            Assert.Contains("[ELENCOERRORI0]\r\nCodiceEsito=1007\r\n", Esecuzione.Esegui(45, Cancellazione("CRSMRC82E10A944K", documento)));
        }

        [Fact]
        public void FSEComunicazioneMetadati_regole_dei_metadati()
        {
            string cartella = Esecuzione.Cartella();
            File.WriteAllText(Path.Combine(cartella, "referto.xml"), "<ClinicalDocument/>");
            // Rows map to keys as counted in Metadati: 34 is SpecialitaAutore; 46, 47 and 49 are
            // the first, second and fourth RiferimentoDocPrescr; 57 and 59 are the first and third
            // Descrizione; 62 and 63 are the first option pair; 66 and 67 are the third.
            Dictionary<string, string> altri = new Dictionary<string, string> {
                { "34", "Dott.ssa Cardiologia Pediatrica Interventistica" },
                { "46", "R1" }, { "47", "R2" }, { "49", "R4" }, { "57", "D1" }, { "59", "D3" },
                { "62", "K1" }, { "63", "V1" }, { "66", "K3" }, { "67", "V3" } };
            string uscita = Esecuzione.EseguiIn(cartella, 43, Metadati("LNGSRA77H41L736Y", "referto.xml", altri));
            WsStub.DocumentoFSE documento = WsStub.Fascicolo.Documenti[Documento(uscita)];
            var metadato = (WsLib.wsFSEComunicazioneMetadati.metadatoType)documento.Metadati;
            var opzioni = (WsLib.wsFSEComunicazioneMetadati.opzioniType[])documento.Opzioni;
            // Of the two option pairs sent, only the third-slot pair K3/V3 is expected among the
            // stored options; the first-slot pair and the empty slots are not.
            Assert.Single(opzioni);
            Assert.Equal("K3", opzioni[0].chiave);
            Assert.Equal("V3", opzioni[0].valore);
            // The expected specialty is the twenty characters that follow the leading title word
            // of the value sent at row 34.
            Assert.Equal("Cardiologia Pediatri", metadato.SpecialitaAutore);
            // Empty slots are left out, so five RiferimentoDocPrescr rows give three values and
            // five Descrizione rows give two, in row order.
            Assert.Equal(new[] { "R1", "R2", "R4" }, metadato.RiferimentoDocPrescr);
            Assert.Equal(new[] { "D1", "D3" }, metadato.Descrizione);
            Assert.Equal("LNGSRA77H41L736Y", metadato.IdentificativoAssistito);
        }

        [Fact]
        public void FSEComunicazioneMetadati_senza_file_scrive_il_blocco()
        {
            string cartella = Esecuzione.Cartella();
            // The missing file name is resolved inside the run folder and reported in the [BLOCCO]
            // message.
            Assert.StartsWith("[BLOCCO]\r\nMessaggio=Il file contenente il referto da inviare (" + cartella + "\\manca.xml) è inesistente\r\n", Esecuzione.EseguiIn(cartella, 43, Metadati("LNGSRA77H41L736Y", "manca.xml")));
        }

        [Fact]
        public void FSEEsitoCaricamentoDocumento_riporta_il_documento_caricato()
        {
            string cartella = Esecuzione.Cartella();
            File.WriteAllText(Path.Combine(cartella, "referto.xml"), "<ClinicalDocument/>");
            string documento = Documento(Esecuzione.EseguiIn(cartella, 43, Metadati("PLLGPP66T12F839J", "referto.xml")));
            // The temporary id is read from the stub's record of the send and then used as the
            // filter of code 44.
            string temporaneo = WsStub.Fascicolo.Documenti[documento].IdentificativoTemporaneo;
            List<string> righe = new List<string>(Utente);
            righe.AddRange(new[] { "IdentificativoOrganizzazione=080", "StrutturaUtente=080101", "RuoloUtente=APR", "IdentificativiTemporaneiDocumenti=" + temporaneo, "DataRicercaDA=", "DataRicercaA=" });
            string uscita = Esecuzione.Esegui(44, righe.ToArray());
            Assert.StartsWith("[44]\r\nEsito=0000\r\n", uscita);
            Assert.Contains("[EsitoCaricamentoDocumento0]\r\nIdentificativoDocumento=" + documento + "\r\nIdentificativoTemporaneoDocumento=" + temporaneo + "\r\nStatoElaborazione=ELABORATO\r\n", uscita);
        }

        [Fact]
        public void VisualizzazionePianoTerapeuticoAifa_con_protocollo_sconosciuto_scrive_gli_errori()
        {
            string cartella = Esecuzione.Cartella();
            string uscita = Esecuzione.EseguiIn(cartella, 60, "PinCode=1234567890", "CfMedico=MDCMDC70A01H501X", "CodRegione=080", "CodASLAo=101", "CodStruttura=1", "CodSpecializzazione=", "NumProtocollo=PT0", "CfAssistito=", "Chiave=", "Tipo=", "Valore=");
            // An unknown protocol gives both code 9999 and code 6010 in the output, and no
            // FileDocumento.zip.
            Assert.Contains("CodEsito=9999\r\n", uscita);
            Assert.Contains("CodEsito=6010\r\n", uscita);
            Assert.False(File.Exists(Path.Combine(cartella, "FileDocumento.zip")));
        }
    }
}
