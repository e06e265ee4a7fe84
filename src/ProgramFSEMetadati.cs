/*
 * Sends a clinical document with its metadata to one SOAP service, and asks another SOAP service
 * to delete metadata. Both use settings read from a positional input file at
 * GPathFile\GFileNameWSInput, and both write an INI-style result to GPathFile\GFileNameWSOutput.
 * Each method reads the file into a list, builds the request by fixed index, stores the CNS serial
 * and PIN in static fields, and only then gets a client from WsClientFactory, which receives those
 * fields. The service reply, or a [BLOCCO] message on failure, is passed through InfoAutore and
 * overwrites the output file. Both methods also change the process-wide ServicePointManager TLS
 * settings before any call.
 */
using System;
using System.Collections;
using System.IO;
using System.ServiceModel;
using System.Net;
using System.Net.Security;
using WsLib;
using WsLib.wsFSEComunicazioneMetadati;

namespace ConsoleApplication1
{
    /// <summary>
    ///     Classe principale del programma
    /// </summary>
    partial class Program
    {

		#region WS FSE Comunicazione Metadati

		/// <summary>
		///     Esegue l'interrogazione al WS wsFSEComunicazioneMetadati
		/// </summary>
		private static void FSEComunicazioneMetadati()
		{
			// Holds the input file's lines by position. Every later read uses a fixed index up to
			// 70, so the file must have at least 71 lines in this order. Reading past Count on an
			// ArrayList throws ArgumentOutOfRangeException, and this method does not catch it.
			ArrayList stringhe = new ArrayList();
			string nomeFile;
			// These counters size the RiferimentoDocPrescr and Descrizione arrays from the
			// counting passes further down.
			int numeroDescrizioni = 0;
			int numeroRiferimenti = 0;
			// Holds the SpecialitaAutore value while the titles are removed and the length is
			// capped.
			string specStr;

			// ServicePointManager settings are static and affect every later HTTPS connection in
			// the application domain. They are set before the client is created so the service
			// call negotiates only TLS 1.1 or 1.2.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			// Accepts the server certificate only when SslPolicyErrors is None. Any chain, name or
			// availability error makes the connection fail.
			ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => d == SslPolicyErrors.None;

			// If the input file is missing, the list stays empty and the first indexed read below
			// throws.
			if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
			{
				StreamReader s = new StreamReader(GPathFile + "\\" + GFileNameWSInput);

				string r = "";
				// Reads until ReadLine returns null at end of file. Blank lines are kept as empty
				// strings, so they still take up a position and do not shift later indices.
				while (r != null)
				{
					r = s.ReadLine();
					if (r != null)
					{
						stringhe.Add(r);
					}
				}
				// Closes the reader so the input file is released before the request is built.
				s.Close();
			}

			ComunicazioneMetadatiRichiesta comunicazioneMetadatiRichiesta = new ComunicazioneMetadatiRichiesta();

			// The CNS serial and PIN go to static fields rather than the request. The factory
			// reads them when the client is created, so they must be set before that call.
			GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", stringhe[0] as string);
			GFSEPinCNS = ReplaceString("PinCNS=", stringhe[1] as string);
			comunicazioneMetadatiRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", stringhe[2] as string);
			comunicazioneMetadatiRichiesta.pinCode = ReplaceString("PinCode=", stringhe[3] as string);
			// Trimming comes before the length test, so " 1234567890 " counts as 10 characters and
			// is handled as a 10-character PIN.
			comunicazioneMetadatiRichiesta.pinCode = comunicazioneMetadatiRichiesta.pinCode.Trim();
			// Only a trimmed PIN of exactly 10 characters is replaced by the CriptaOpenSSL result.
			// Any other length is sent unchanged.
			if      (comunicazioneMetadatiRichiesta.pinCode.Length == 10 ) {
				comunicazioneMetadatiRichiesta.pinCode = CriptaOpenSSL(comunicazioneMetadatiRichiesta.pinCode);
				// An empty CriptaOpenSSL result ends the method at once, so no service call is
				// made and this method writes no output file.
				if (comunicazioneMetadatiRichiesta.pinCode == "") {
					return;
				}
			}
			// Optional fields follow one pattern: the property is assigned only when ReplaceString
			// returns a non-empty value for that index. Otherwise it keeps whatever the
			// constructor gave it.
			if (ReplaceString("IdentificativoOrganizzazione=", stringhe[4] as string) != "")
			{
				comunicazioneMetadatiRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", stringhe[4] as string);
			}
			if (ReplaceString("DescrizioneOrganizzazione=", stringhe[5] as string) != "")
			{
				comunicazioneMetadatiRichiesta.DescrizioneOrganizzazione = ReplaceString("DescrizioneOrganizzazione=", stringhe[5] as string);
			}
			if (ReplaceString("RuoloUtente=", stringhe[6] as string) != "")
			{
				comunicazioneMetadatiRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", stringhe[6] as string);
			}
			if (ReplaceString("StrutturaUtente=", stringhe[7] as string) != "")
			{
				comunicazioneMetadatiRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", stringhe[7] as string);
			}
			if (ReplaceString("ContestoOperativo=", stringhe[8] as string) != "")
			{
				comunicazioneMetadatiRichiesta.ContestoOperativo = ReplaceString("ContestoOperativo=", stringhe[8] as string);
			}
			if (ReplaceString("TipoDocumento=", stringhe[9] as string) != "")
			{
				comunicazioneMetadatiRichiesta.TipoDocumento = ReplaceString("TipoDocumento=", stringhe[9] as string);
			}
			// Index 10 fills IdentificativoAssistito on the request; index 18 fills the field of
			// the same name on the metadato.
			if (ReplaceString("IdentificativoAssistito=", stringhe[10] as string) != "")
			{
				comunicazioneMetadatiRichiesta.IdentificativoAssistito = ReplaceString("IdentificativoAssistito=", stringhe[10] as string);
			}
			if (ReplaceString("PresaInCarico=", stringhe[11] as string) != "")
			{
				comunicazioneMetadatiRichiesta.PresaInCarico = ReplaceString("PresaInCarico=", stringhe[11] as string);
			}
			if (ReplaceString("TipoAttivita=", stringhe[12] as string) != "")
			{
				comunicazioneMetadatiRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", stringhe[12] as string);
			}
			if (ReplaceString("FornitoreApplicativoRichiedente=", stringhe[13] as string) != "")
			{
				comunicazioneMetadatiRichiesta.FornitoreApplicativoRichiedente = ReplaceString("FornitoreApplicativoRichiedente=", stringhe[13] as string);
			}
			if (ReplaceString("IdentificativoApplicativoRichiedente=", stringhe[14] as string) != "")
			{
				comunicazioneMetadatiRichiesta.IdentificativoApplicativoRichiedente = ReplaceString("IdentificativoApplicativoRichiedente=", stringhe[14] as string);
			}
			if (ReplaceString("VersioneApplicativoRichiedente=", stringhe[15] as string) != "")
			{
				comunicazioneMetadatiRichiesta.VersioneApplicativoRichiedente = ReplaceString("VersioneApplicativoRichiedente=", stringhe[15] as string);
			}

			// A single metadato is filled from indices 16 to 61 and is then sent as the request's
			// only Metadato element.
			metadatoType metadato = new metadatoType();
			if (ReplaceString("TipologiaStrutturaProdDoc=", stringhe[16] as string) != "")
			{
				metadato.TipologiaStrutturaProdDoc = ReplaceString("TipologiaStrutturaProdDoc=", stringhe[16] as string);
			}
			if (ReplaceString("IdentificativoOrgDoc=", stringhe[17] as string) != "")
			{
				metadato.IdentificativoOrgDoc = ReplaceString("IdentificativoOrgDoc=", stringhe[17] as string);
			}
			if (ReplaceString("IdentificativoAssistito=", stringhe[18] as string) != "")
			{
				metadato.IdentificativoAssistito = ReplaceString("IdentificativoAssistito=", stringhe[18] as string);
			}
			if (ReplaceString("TipoMime=", stringhe[19] as string) != "")
			{
				metadato.TipoMime = ReplaceString("TipoMime=", stringhe[19] as string);
			}
			if (ReplaceString("LivelloConfidenzialita=", stringhe[20] as string) != "")
			{
				metadato.LivelloConfidenzialita = ReplaceString("LivelloConfidenzialita=", stringhe[20] as string);
			}
			if (ReplaceString("RegoleAccesso=", stringhe[21] as string) != "")
			{
				metadato.RegoleAccesso = ReplaceString("RegoleAccesso=", stringhe[21] as string);
			}
			if (ReplaceString("IdentificativoRepository=", stringhe[22] as string) != "")
			{
				metadato.IdentificativoRepository = ReplaceString("IdentificativoRepository=", stringhe[22] as string);
			}
			// A non-empty value at index 52 later overwrites the value set here from index 23.
			if (ReplaceString("IdentificativoDocumento=", stringhe[23] as string) != "")
			{
				metadato.IdentificativoDocumento = ReplaceString("IdentificativoDocumento=", stringhe[23] as string);
			}
			if (ReplaceString("TipologiaDocumentoAlto=", stringhe[24] as string) != "")
			{
				metadato.TipologiaDocumentoAlto = ReplaceString("TipologiaDocumentoAlto=", stringhe[24] as string);
			}
			if (ReplaceString("TipologiaDocumentoMedio=", stringhe[25] as string) != "")
			{
				metadato.TipologiaDocumentoMedio = ReplaceString("TipologiaDocumentoMedio=", stringhe[25] as string);
			}
			if (ReplaceString("TipologiaDocumentoBasso=", stringhe[26] as string) != "")
			{
				metadato.TipologiaDocumentoBasso = ReplaceString("TipologiaDocumentoBasso=", stringhe[26] as string);
			}
			if (ReplaceString("RiferimentoDocumento=", stringhe[27] as string) != "")
			{
				metadato.RiferimentoDocumento = ReplaceString("RiferimentoDocumento=", stringhe[27] as string);
			}
			if (ReplaceString("IdentificativoUnivocoDocumento=", stringhe[28] as string) != "")
			{
				metadato.IdentificativoUnivocoDocumento = ReplaceString("IdentificativoUnivocoDocumento=", stringhe[28] as string);
			}
			if (ReplaceString("VersioneOggettoDocumento=", stringhe[29] as string) != "")
			{
				metadato.VersioneOggettoDocumento = ReplaceString("VersioneOggettoDocumento=", stringhe[29] as string);
			}
			if (ReplaceString("DataValidazioneDocumento=", stringhe[30] as string) != "")
			{
				metadato.DataValidazioneDocumento = ReplaceString("DataValidazioneDocumento=", stringhe[30] as string);
			}
			if (ReplaceString("RuoloAutore=", stringhe[31] as string) != "")
			{
				metadato.RuoloAutore = ReplaceString("RuoloAutore=", stringhe[31] as string);
			}
			if (ReplaceString("IstituzioneAutore=", stringhe[32] as string) != "")
			{
				metadato.IstituzioneAutore = ReplaceString("IstituzioneAutore=", stringhe[32] as string);
			}
			if (ReplaceString("CodiceFiscaleAutore=", stringhe[33] as string) != "")
			{
				metadato.CodiceFiscaleAutore = ReplaceString("CodiceFiscaleAutore=", stringhe[33] as string);
			}
			if (ReplaceString("SpecialitaAutore=", stringhe[34] as string) != "")
			{
				specStr = ReplaceString("SpecialitaAutore=", stringhe[34] as string);
				// Replace is case-sensitive and matches anywhere in the text, not only at the
				// start. "Dott.ssa" is removed before "Dott.", and "Dottoressa" and "Dottor" before "Dott", so that no "ssa" or "or" is left behind.
				specStr = specStr.Replace("Dr.", "").Replace("Dott.ssa", "").Replace("Dott.", "").Replace("Dottor.", "").Replace("Dottoressa", "").Replace("Dottor", "").Replace("Dott", "");
				specStr = specStr.Trim();
				// The field is capped at 20 characters. Example: "Dott. Cardiologia Pediatrica"
				// becomes "Cardiologia Pediatrica" (22 characters) after the removal and Trim, and
				// is cut to "Cardiologia Pediatri".
				if (specStr.Length > 20)
				{
					metadato.SpecialitaAutore = specStr.Substring(0, 20);
				}
				else
				{
					metadato.SpecialitaAutore = specStr;
				}
			}
			if (ReplaceString("TelecAutore=", stringhe[35] as string) != "")
			{
			metadato.TelecAutore = ReplaceString("TelecAutore=", stringhe[35] as string);
			}
			if (ReplaceString("HashDoc=", stringhe[36] as string) != "")
			{
			metadato.HashDoc = ReplaceString("HashDoc=", stringhe[36] as string);
			}
			if (ReplaceString("SizeDoc=", stringhe[37] as string) != "")
			{
			metadato.SizeDoc = ReplaceString("SizeDoc=", stringhe[37] as string);
			}
			if (ReplaceString("AssettoOrganizzativo=", stringhe[38] as string) != "")
			{
			metadato.AssettoOrganizzativo = ReplaceString("AssettoOrganizzativo=", stringhe[38] as string);
			}
			if (ReplaceString("IdentificativoPaziente=", stringhe[39] as string) != "")
			{
				metadato.IdentificativoPaziente = ReplaceString("IdentificativoPaziente=", stringhe[39] as string);
			}
			if (ReplaceString("TipoAttivitaClinica=", stringhe[40] as string) != "")
			{
				metadato.TipoAttivitaClinica = ReplaceString("TipoAttivitaClinica=", stringhe[40] as string);
			}
			if (ReplaceString("LinguaDocumento=", stringhe[41] as string) != "")
			{
				metadato.LinguaDocumento = ReplaceString("LinguaDocumento=", stringhe[41] as string);
			}

			if (ReplaceString("DataInizioPrestazione=", stringhe[42] as string) != "")
			{
				metadato.DataInizioPrestazione = ReplaceString("DataInizioPrestazione=", stringhe[42] as string);
			}
			if (ReplaceString("DataFinePrestazione=", stringhe[43] as string) != "")
			{
				metadato.DataFinePrestazione = ReplaceString("DataFinePrestazione=", stringhe[43] as string);
			}
			if (ReplaceString("RappresentanteLegale=", stringhe[44] as string) != "")
			{
				metadato.RappresentanteLegale = ReplaceString("RappresentanteLegale=", stringhe[44] as string);
			}
			if (ReplaceString("StatoDocumento=", stringhe[45] as string) != "")
			{
				metadato.StatoDocumento = ReplaceString("StatoDocumento=", stringhe[45] as string);
			}
			// First pass: counts the non-empty entries among indices 46 to 50, so the array gets
			// exactly that many slots. Example: if only 46 and 48 are filled, the count is 2 and
			// the array holds their values in that order.
			for (int i = 0 ; i<5 ; i++){
			if (ReplaceString("RiferimentoDocPrescr=", stringhe[i+46] as string) != "")
			{
				numeroRiferimenti = numeroRiferimenti + 1;
			}
			}
			// With no filled entries the count is 0, so an empty array is assigned rather than
			// null.
			metadato.RiferimentoDocPrescr = new string[numeroRiferimenti];
			// Second pass: copy the filled lines of the whole block, in file order, one after the
			// other into the array.
			int riempiti = 0;
			for (int i = 0 ; i<5 ; i++){
			if (ReplaceString("RiferimentoDocPrescr=", stringhe[i+46] as string) != "")
			{
				metadato.RiferimentoDocPrescr[riempiti++] = ReplaceString("RiferimentoDocPrescr=", stringhe[i+46] as string);
			}
			}
			// Index 51 comes right after the five RiferimentoDocPrescr slots. The indices that
			// follow assume exactly five slots there.
			if (ReplaceString("ConservazioneSost=", stringhe[51] as string) != "")
			{
				metadato.ConservazioneSost = ReplaceString("ConservazioneSost=", stringhe[51] as string);
			}
			// When filled, this replaces any IdentificativoDocumento already taken from index 23.
			if (ReplaceString("IdentificativoDocumento=", stringhe[52] as string) != "")
			{
				metadato.IdentificativoDocumento = ReplaceString("IdentificativoDocumento=", stringhe[52] as string);
			}
			if (ReplaceString("DataSottomissione=", stringhe[53] as string) != "")
			{
				metadato.DataSottomissione = ReplaceString("DataSottomissione=", stringhe[53] as string);
			}
			if (ReplaceString("IdentificativoSottomissione=", stringhe[54] as string) != "")
			{
				metadato.IdentificativoSottomissione = ReplaceString("IdentificativoSottomissione=", stringhe[54] as string);
			}
			if (ReplaceString("DocumentoFirmato=", stringhe[55] as string) != "")
			{
				metadato.DocumentoFirmato = ReplaceString("DocumentoFirmato=", stringhe[55] as string);
			}
			if (ReplaceString("RegimeDocumento=", stringhe[56] as string) != "")
			{
				metadato.RegimeDocumento = ReplaceString("RegimeDocumento=", stringhe[56] as string);
			}

			// Same two-pass pattern as RiferimentoDocPrescr, over indices 57 to 61. Example:
			// entries 57, 58 and 61 filled give a three-element array in that order.
			for (int i = 0 ; i<5 ; i++){
			if (ReplaceString("Descrizione=", stringhe[i+57] as string) != "")
			{
				numeroDescrizioni = numeroDescrizioni + 1;
			}
			}
			metadato.Descrizione = new string[numeroDescrizioni];
			// Reuses the fill index from the earlier block; it must restart at 0 or the copy would
			// start past the array's end.
			riempiti = 0;
			for (int i = 0 ; i<5 ; i++){
			if (ReplaceString("Descrizione=", stringhe[i+57] as string) != "")
			{
				metadato.Descrizione[riempiti++] = ReplaceString("Descrizione=", stringhe[i+57] as string);
			}
			}

			// The request always carries exactly one Metadato element.
			comunicazioneMetadatiRichiesta.Metadato = new metadatoType[1];
			comunicazioneMetadatiRichiesta.Metadato[0] = metadato;
			// Four key/value pairs sit at indices 62/63, 64/65, 66/67 and 68/69. Each filled key
			// replaces OpzioniRequest with a new one-element array, so only the last pair with a
			// filled key is sent. Example: keys filled at 62 and 66 send the pair from 66/67.
			if (ReplaceString("OpzioniRequest_Chiave=", stringhe[62] as string) != "")
			      {
			         comunicazioneMetadatiRichiesta.OpzioniRequest = new opzioniType[1] { new opzioniType { chiave=null, valore=null } };
				if (ReplaceString("OpzioniRequest_Chiave=", stringhe[62] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].chiave = ReplaceString("OpzioniRequest_Chiave=", stringhe[62] as string);
				}
				// An empty value leaves valore null in the pair being sent. A value whose key is
				// empty is never read.
				if (ReplaceString("OpzioniRequest_Valore=", stringhe[63] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].valore = ReplaceString("OpzioniRequest_Valore=", stringhe[63] as string);
				}
			      }
			      // Replaces any pair built from 62/63.
			      if (ReplaceString("OpzioniRequest_Chiave=", stringhe[64] as string) != "")
			      {
			         comunicazioneMetadatiRichiesta.OpzioniRequest = new opzioniType[1] { new opzioniType { chiave=null, valore=null } };
				if (ReplaceString("OpzioniRequest_Chiave=", stringhe[64] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].chiave = ReplaceString("OpzioniRequest_Chiave=", stringhe[64] as string);
				}
				if (ReplaceString("OpzioniRequest_Valore=", stringhe[65] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].valore = ReplaceString("OpzioniRequest_Valore=", stringhe[65] as string);
				}
			      }
			      // Replaces any pair built from earlier slots.
			      if (ReplaceString("OpzioniRequest_Chiave=", stringhe[66] as string) != "")
			      {
			         comunicazioneMetadatiRichiesta.OpzioniRequest = new opzioniType[1] { new opzioniType { chiave=null, valore=null } };
				if (ReplaceString("OpzioniRequest_Chiave=", stringhe[66] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].chiave = ReplaceString("OpzioniRequest_Chiave=", stringhe[66] as string);
				}
				if (ReplaceString("OpzioniRequest_Valore=", stringhe[67] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].valore = ReplaceString("OpzioniRequest_Valore=", stringhe[67] as string);
				}
			      }
			      // When filled, this slot's pair is the one sent.
			      if (ReplaceString("OpzioniRequest_Chiave=", stringhe[68] as string) != "")
			      {
			         comunicazioneMetadatiRichiesta.OpzioniRequest = new opzioniType[1] { new opzioniType { chiave=null, valore=null } };
				if (ReplaceString("OpzioniRequest_Chiave=", stringhe[68] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].chiave = ReplaceString("OpzioniRequest_Chiave=", stringhe[68] as string);
				}
				if (ReplaceString("OpzioniRequest_Valore=", stringhe[69] as string) != "")
				{
					comunicazioneMetadatiRichiesta.OpzioniRequest[0].valore = ReplaceString("OpzioniRequest_Valore=", stringhe[69] as string);
				}
			      }

			// Carica il documento di cui fare l'invio
			nomeFile = ReplaceString("NomeFileXML=", stringhe[70] as string);
			// A name with no backslash is taken as relative to GPathFile. Example: "referto.xml"
			// becomes GPathFile + "\referto.xml", while "C:\dati\referto.xml" is used as written.
			if (nomeFile.IndexOf("\\") == -1)
			{
				nomeFile = GPathFile + "\\" + ReplaceString("NomeFileXML=", stringhe[70] as string);
			}
			// A missing document file is reported as [BLOCCO] and the method returns before any
			// client is created.
			if (!File.Exists(nomeFile))
			{
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=Il file contenente il referto da inviare (" + nomeFile + ") è inesistente\r\n";
				msg2 = InfoAutore(msg2);
				// StreamWriter(string) creates or overwrites the file, so the output holds only
				// this message.
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				return;
			}
			try
			{
				// The whole file is loaded into memory as the request body. Any exception while
				// reading it becomes a [BLOCCO] message and ends the method.
				comunicazioneMetadatiRichiesta.documento = File.ReadAllBytes(nomeFile);
			}
			catch (Exception exc)
			{
				string msg3 = "[BLOCCO]\r\n";
				msg3 = msg3 + "Messaggio=Errore durante la lettura del file da inviare: " + exc.Message + "\r\n";
				msg3 = InfoAutore(msg3);
				StreamWriter writeSub3 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub3.WriteLine(msg3);
				writeSub3.Close();
				return;
			}
			
			// The factory is built with the configured call type. The client gets the credentials,
			// the CNS serial and PIN stored above, and the session id.
			WsClientFactory factory = new WsClientFactory(GWSTipoChiamata);
			comunicazioneMetadatiPTClient soapClient = factory.wsFSEComunicazioneMetadatiClient(GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
			// A null client is reported as an invalid or missing certificate key, and the method
			// returns without calling the service.
			if (soapClient == null)
			{
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				return;
			}
			try
			{
				// Only TimeoutException, FaultException and CommunicationException are caught
				// below. Any other exception from the call or from building the message leaves
				// this method.
				ComunicazioneMetadatiRicevuta comunicazioneMetadatiRicevuta = soapClient.comunicazioneMetadati(comunicazioneMetadatiRichiesta);
				// The output section header is GTipoWS in brackets, followed by Esito.
				string msg = "[" + GTipoWS.ToString() + "]\r\n";
				msg = msg + "Esito=" + comunicazioneMetadatiRicevuta.Esito + "\r\n";
				if (comunicazioneMetadatiRicevuta.IdentificativoDocumento != null)
				{
					// Only the first returned IdentificativoDocumento is written. A null array
					// gives an empty IdentificativoDocumento= entry, so the key is always present.
					msg = msg + "IdentificativoDocumento=" + comunicazioneMetadatiRicevuta.IdentificativoDocumento[0] + "\r\n";
				}
				else
				{
					msg = msg + "IdentificativoDocumento=\r\n";
				}
				if (comunicazioneMetadatiRicevuta.OpzioniResponse != null)
				{
					msg = msg + "OpzioniResponse=" + comunicazioneMetadatiRicevuta.OpzioniResponse + "\r\n";
				}
				if (comunicazioneMetadatiRicevuta.ElencoCFAssistito != null)
				{
					// Each section number is the array index. Null entries are skipped, so numbers
					// can have gaps, such as [ElencoCFAssistito0] followed by
					// [ElencoCFAssistito2].
					for (int i = 0; i < comunicazioneMetadatiRicevuta.ElencoCFAssistito.GetLength(0); i++)
					{
						if (comunicazioneMetadatiRicevuta.ElencoCFAssistito[i] != null)
						{
							msg = msg + "[ElencoCFAssistito" + i.ToString() + "]\r\n";
							msg = msg + "CF=" + comunicazioneMetadatiRicevuta.ElencoCFAssistito[i].cf + "\r\n";
							msg = msg + "Attivo=" + comunicazioneMetadatiRicevuta.ElencoCFAssistito[i].attivo + "\r\n";
						}
					}
				}
				if (comunicazioneMetadatiRicevuta.ElencoErrori != null)
				{
					// Errors are written in the same indexed way, one [ELENCOERRORIn] section for
					// each non-null entry.
					for (int i = 0; i < comunicazioneMetadatiRicevuta.ElencoErrori.GetLength(0); i++)
					{
						if (comunicazioneMetadatiRicevuta.ElencoErrori[i] != null)
						{
							msg = msg + "[ELENCOERRORI" + i.ToString() + "]\r\n";
							msg = msg + "CodiceEsito=" + comunicazioneMetadatiRicevuta.ElencoErrori[i].codEsito + "\r\n";
							msg = msg + "Esito=" + comunicazioneMetadatiRicevuta.ElencoErrori[i].esito + "\r\n";
							msg = msg + "TipoErrore=" + comunicazioneMetadatiRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
							msg = msg + "Fonte=" + comunicazioneMetadatiRicevuta.ElencoErrori[i].fonte + "\r\n";
						}
					}
				}
				if (comunicazioneMetadatiRicevuta.OpzioniResponse != null)
				{
					for (int i = 0; i < comunicazioneMetadatiRicevuta.OpzioniResponse.GetLength(0); i++)
					{
						if (comunicazioneMetadatiRicevuta.OpzioniResponse[i] != null)
						{
							// Response options are written under OPZIONIRICHIESTE section names,
							// numbered by array index.
							msg = msg + "[OPZIONIRICHIESTE" + i.ToString() + "]\r\n";
							msg = msg + "Chiave=" + comunicazioneMetadatiRicevuta.OpzioniResponse[i].chiave + "\r\n";
							msg = msg + "Valore=" + comunicazioneMetadatiRicevuta.OpzioniResponse[i].valore + "\r\n";
							msg = msg + "Tipo=" + comunicazioneMetadatiRicevuta.OpzioniResponse[i].tipo + "\r\n";
						}
					}
				}
				// Every exit path that writes output passes the full message through InfoAutore
				// before it is written.
				msg = InfoAutore(msg);
				StreamWriter writeSub = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub.WriteLine(msg);
				writeSub.Close();
				// The factory is disposed only after the output file has been written.
				factory.Dispose();
			}
			catch (TimeoutException exc)
			{
				// FaultException derives from CommunicationException, so its catch must come
				// before the CommunicationException catch. The compiler rejects the reverse order.
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=" + exc.Message + "\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				factory.Dispose();
			}
			catch (FaultException exc)
			{
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=" + exc.Message + "\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				factory.Dispose();
			}
			catch (CommunicationException exc)
			{
				string msg2 = "[BLOCCO]\r\n";
				// Unlike the other handlers, this one also appends the stack trace to the message.
				msg2 = msg2 + "Messaggio=" + exc.Message + exc.StackTrace + "\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				factory.Dispose();
			}
}
		#endregion
		#region WS FSE Cancellazione Metadati

		/// <summary>
		///     Esegue l'interrogazione al WS wsFSECancellazioneMetadati
		/// </summary>
		private static void FSECancellazioneMetadati()
		{
			// This request reads only indices 0 to 15, so the input file needs at least 16 lines
			// in this order.
			ArrayList stringhe = new ArrayList();
			// Same process-wide TLS and certificate settings as for the metadata send.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => d == SslPolicyErrors.None;

			if (File.Exists(GPathFile + "\\" + GFileNameWSInput))
			{
				StreamReader s = new StreamReader(GPathFile + "\\" + GFileNameWSInput);

				string r = "";
				// Same read loop: blank lines keep their position as empty strings.
				while (r != null)
				{
					r = s.ReadLine();
					if (r != null)
					{
						stringhe.Add(r);
					}
				}
				s.Close();
			}

			WsLib.wsFSECancellazioneMetadati.CancellazioneMetadatiRichiesta cancellazioneMetadatiRichiesta = new WsLib.wsFSECancellazioneMetadati.CancellazioneMetadatiRichiesta();

			// Stored in statics for the factory call below, so they must be set before the client
			// is created.
			GFSENumeroDiSerieCNS = ReplaceString("NumeroDiSerieCNS=", stringhe[0] as string);
			GFSEPinCNS = ReplaceString("PinCNS=", stringhe[1] as string);
			cancellazioneMetadatiRichiesta.IdentificativoUtente = ReplaceString("IdentificativoUtente=", stringhe[2] as string);
			cancellazioneMetadatiRichiesta.pinCode = ReplaceString("PinCode=", stringhe[3] as string);
			cancellazioneMetadatiRichiesta.pinCode = cancellazioneMetadatiRichiesta.pinCode.Trim();
			// Same rule as the send: only a trimmed 10-character PIN goes through CriptaOpenSSL,
			// and an empty result returns without output.
			if      (cancellazioneMetadatiRichiesta.pinCode.Length == 10 ) {
				cancellazioneMetadatiRichiesta.pinCode = CriptaOpenSSL(cancellazioneMetadatiRichiesta.pinCode);
				if (cancellazioneMetadatiRichiesta.pinCode == "") {
					return;
				}
			}
			// These fields are assigned without an emptiness check, so an empty value is sent as
			// returned by ReplaceString.
			cancellazioneMetadatiRichiesta.IdentificativoOrganizzazione = ReplaceString("IdentificativoOrganizzazione=", stringhe[4] as string);
			// The layout differs from the send request: index 5 is StrutturaUtente here and index
			// 6 is DescrizioneOrganizzazione.
			cancellazioneMetadatiRichiesta.StrutturaUtente = ReplaceString("StrutturaUtente=", stringhe[5] as string);
			if (ReplaceString("DescrizioneOrganizzazione=", stringhe[6] as string) != "")
			{
			cancellazioneMetadatiRichiesta.DescrizioneOrganizzazione = ReplaceString("DescrizioneOrganizzazione=", stringhe[6] as string);
			}
			cancellazioneMetadatiRichiesta.RuoloUtente = ReplaceString("RuoloUtente=", stringhe[7] as string);
			cancellazioneMetadatiRichiesta.ContestoOperativo = ReplaceString("ContestoOperativo=", stringhe[8] as string);
			if (ReplaceString("TipoDocumento=", stringhe[9] as string) != "")
			{
				// TipoDocumento is an array on this request, filled with the single value from
				// index 9.
				cancellazioneMetadatiRichiesta.TipoDocumento = new string[1];
					cancellazioneMetadatiRichiesta.TipoDocumento[0] = ReplaceString("TipoDocumento=", stringhe[9] as string);
			 }
			cancellazioneMetadatiRichiesta.IdentificativoAssistito = ReplaceString("IdentificativoAssistito=", stringhe[10] as string);
			if (ReplaceString("TipoAttivita=", stringhe[11] as string) != "")
			{
				cancellazioneMetadatiRichiesta.TipoAttivita = ReplaceString("TipoAttivita=", stringhe[11] as string);
			}
			if (ReplaceString("IdentificativoDocumento=", stringhe[12] as string) != "")
			{
				// Only one document identifier per request is supported, wrapped in a one-element
				// array.
				cancellazioneMetadatiRichiesta.IdentificativoDocumento = new string[1];
				cancellazioneMetadatiRichiesta.IdentificativoDocumento[0] = ReplaceString("IdentificativoDocumento=", stringhe[12] as string);
			}
			if (ReplaceString("FornitoreApplicativoRichiedente=", stringhe[13] as string) != "")
			{
				cancellazioneMetadatiRichiesta.FornitoreApplicativoRichiedente = ReplaceString("FornitoreApplicativoRichiedente=", stringhe[13] as string);
			}
			if (ReplaceString("IdentificativoApplicativoRichiedente=", stringhe[14] as string) != "")
			{
				cancellazioneMetadatiRichiesta.IdentificativoApplicativoRichiedente = ReplaceString("IdentificativoApplicativoRichiedente=", stringhe[14] as string);
			}
			if (ReplaceString("VersioneApplicativoRichiedente=", stringhe[15] as string) != "")
			{
				cancellazioneMetadatiRichiesta.VersioneApplicativoRichiedente = ReplaceString("VersioneApplicativoRichiedente=", stringhe[15] as string);
			}

			// Client creation follows the same pattern as the send, and a null client gives the
			// same certificate message.
			WsClientFactory factory = new WsClientFactory(GWSTipoChiamata);
			WsLib.wsFSECancellazioneMetadati.cancellazioneMetadatiPTClient soapClient = factory.wsFSECancellazioneMetadatiClient(GUserName, GPassword, GFSENumeroDiSerieCNS, GFSEPinCNS, GSessionId);
			if (soapClient == null)
			{
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=La chiave privata del certificato non e' valida o il certificato non e' presente\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				return;
			}
			try
			{
				// The reply is written like the send's reply, but without an
				// IdentificativoDocumento entry or OPZIONIRICHIESTE sections.
				WsLib.wsFSECancellazioneMetadati.CancellazioneMetadatiRicevuta cancellazioneMetadatiRicevuta = soapClient.cancellazioneMetadati(cancellazioneMetadatiRichiesta);
				string msg = "[" + GTipoWS.ToString() + "]\r\n";
				msg = msg + "Esito=" + cancellazioneMetadatiRicevuta.Esito + "\r\n";
				if (cancellazioneMetadatiRicevuta.OpzioniResponse != null)
				{
					msg = msg + "OpzioniResponse=" + cancellazioneMetadatiRicevuta.OpzioniResponse + "\r\n";
				}
				if (cancellazioneMetadatiRicevuta.ElencoCFAssistito != null)
				{
					for (int i = 0; i < cancellazioneMetadatiRicevuta.ElencoCFAssistito.GetLength(0); i++)
					{
						if (cancellazioneMetadatiRicevuta.ElencoCFAssistito[i] != null)
						{
							msg = msg + "[ElencoCFAssistito" + i.ToString() + "]\r\n";
							msg = msg + "CF=" + cancellazioneMetadatiRicevuta.ElencoCFAssistito[i].cf + "\r\n";
							msg = msg + "Attivo=" + cancellazioneMetadatiRicevuta.ElencoCFAssistito[i].attivo + "\r\n";
						}
					}
				}
				if (cancellazioneMetadatiRicevuta.ElencoErrori != null)
				{
					for (int i = 0; i < cancellazioneMetadatiRicevuta.ElencoErrori.GetLength(0); i++)
					{
						if (cancellazioneMetadatiRicevuta.ElencoErrori[i] != null)
						{
							msg = msg + "[ELENCOERRORI" + i.ToString() + "]\r\n";
							msg = msg + "CodiceEsito=" + cancellazioneMetadatiRicevuta.ElencoErrori[i].codEsito + "\r\n";
							msg = msg + "Esito=" + cancellazioneMetadatiRicevuta.ElencoErrori[i].esito + "\r\n";
							msg = msg + "TipoErrore=" + cancellazioneMetadatiRicevuta.ElencoErrori[i].tipoErrore + "\r\n";
							msg = msg + "Fonte=" + cancellazioneMetadatiRicevuta.ElencoErrori[i].fonte + "\r\n";
						}
					}
				}
				// The output file is overwritten with the full reply text after InfoAutore.
				msg = InfoAutore(msg);
				StreamWriter writeSub = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub.WriteLine(msg);
				writeSub.Close();
				factory.Dispose();
			}
			catch (TimeoutException exc)
			{
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=" + exc.Message + "\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				factory.Dispose();
			}
			catch (FaultException exc)
			{
				// Same catch order as the send: FaultException comes before its base type
				// CommunicationException.
				string msg2 = "[BLOCCO]\r\n";
				msg2 = msg2 + "Messaggio=" + exc.Message + "\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				factory.Dispose();
			}
			catch (CommunicationException exc)
			{
				string msg2 = "[BLOCCO]\r\n";
				// The stack trace is appended only for CommunicationException.
				msg2 = msg2 + "Messaggio=" + exc.Message + exc.StackTrace + "\r\n";
				msg2 = InfoAutore(msg2);
				StreamWriter writeSub2 = new StreamWriter(GPathFile + "\\" + GFileNameWSOutput);
				writeSub2.WriteLine(msg2);
				writeSub2.Close();
				factory.Dispose();
			}
		}
		#endregion
	}
}
