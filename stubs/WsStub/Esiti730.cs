// Server sostitutivo: dettaglio errori, ricevuta PDF, resoconto mensile e interrogazione puntuale degli invii 730 tenuti.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using De = WsLib.wsDettaglioErrori730;
using Rp = WsLib.wsRicevutaPdf730;
using Rm = WsLib.wsReportMensile730;
using Ip = WsLib.wsInterrogazionePuntuale730;

namespace WsStub
{
    public class DettaglioErrori730 : De.DettaglioErrori730
    {
        public De.datiOutput DettaglioErrori(De.datiInput richiesta)
        {
            lock (Invio730.Invii)
            {
                Invio730Tenuto invio = Invio730.Cerca(richiesta.protocollo);
                if (invio == null)
                    return new De.datiOutput { esitoChiamata = "1", esitiNegativi = new[] { new De.esitoNegativo { codice = "E02", descrizione = "Protocollo '" + richiesta.protocollo + "' non presente" } } };
                StringBuilder csv = new StringBuilder("Protocollo;Riga;Contenuto;Errore\r\n");
                for (int i = 0; i < invio.Righe.Length; i++)
                    if (!Invio730.RigaValida(invio.Righe[i])) csv.Append(invio.Protocollo + ";" + (i + 1) + ";" + invio.Righe[i].Replace(';', ',') + ";" + Invio730.ErroreRiga(invio.Righe[i]) + "\r\n");
                return new De.datiOutput { esitoChiamata = "0", esitiPositivi = new De.esitoPositivo { dettagliEsito = new De.dettaglioEsito { csv = ServerSostitutivo.Zip("Errori_" + invio.Protocollo + ".csv", csv.ToString()) } } };
            }
        }
    }

    public class RicevutaPdf730 : Rp.RicevutaPdf730
    {
        public Rp.datiOutput RicevutaPdf(Rp.datiInput richiesta)
        {
            lock (Invio730.Invii)
            {
                Invio730Tenuto invio = Invio730.Cerca(richiesta.protocollo);
                if (invio == null)
                    return new Rp.datiOutput { esitoChiamata = "1", esitiNegativi = new[] { new Rp.esitoNegativo { codice = "E02", descrizione = "Protocollo '" + richiesta.protocollo + "' non presente" } } };
                int accolte = invio.Righe.Count(Invio730.RigaValida);
                string testo = "Ricevuta protocollo " + invio.Protocollo + " file " + invio.NomeFile + " del " + invio.DataInvio + ": inviati " + invio.Righe.Length + ", accolti " + accolte + ", errori " + (invio.Righe.Length - accolte);
                return new Rp.datiOutput { esitoChiamata = "0", esitiPositivi = new Rp.esitoPositivo { dettagliEsito = new Rp.dettaglioEsito { pdf = ServerSostitutivo.Pdf(testo) } } };
            }
        }
    }

    public class ReportMensile730 : Rm.ReportMensile730p
    {
        public Rm.reportMensileResponse ReportMensile(Rm.reportMensileRequest richiesta)
        {
            string annoMese = new string((richiesta.annoMese ?? "").Where(char.IsDigit).ToArray());
            if (annoMese.Length != 6)
                return new Rm.reportMensileResponse { esitoChiamata = "1", fileCSV = new byte[0], listaMessaggi = new[] { new Rm.MessaggioType { codice = "E04", descrizione = "AnnoMese '" + richiesta.annoMese + "' non valido", tipo = "E" } } };
            string mese = annoMese.Substring(0, 4) + "-" + annoMese.Substring(4);
            StringBuilder csv = new StringBuilder("Protocollo;NomeFile;DataInvio;Inviati;Accolti;Errori\r\n");
            int invii = 0;
            lock (Invio730.Invii)
            {
                foreach (Invio730Tenuto invio in Invio730.Invii.Values.Where(i => i.DataInvio.StartsWith(mese)))
                {
                    int accolte = invio.Righe.Count(Invio730.RigaValida);
                    csv.Append(string.Join(";", invio.Protocollo, invio.NomeFile, invio.DataInvio, invio.Righe.Length, accolte, invio.Righe.Length - accolte) + "\r\n");
                    invii++;
                }
            }
            return new Rm.reportMensileResponse
            {
                esitoChiamata = "0",
                fileCSV = ServerSostitutivo.Zip("ReportMensile730_" + annoMese + ".csv", csv.ToString()),
                listaMessaggi = new[] { new Rm.MessaggioType { codice = "000", descrizione = invii + " invii in " + mese, tipo = "I" } }
            };
        }
    }

    public class InterrogazionePuntuale730 : Ip.InterrogazionePuntuale730p
    {
        public Ip.interrogazionePuntualeResponse InterrogazionePuntuale(Ip.interrogazionePuntualeRequest richiesta)
        {
            Ip.IdDocumentoFiscaleType id = richiesta.idDocumentoFiscale;
            lock (Invio730.Invii)
            {
                foreach (Invio730Tenuto invio in Invio730.Invii.Values)
                    foreach (string riga in invio.Righe.Where(Invio730.RigaValida))
                    {
                        string[] campi = riga.Split(';');
                        if (campi[0] != id.pIva || DateTime.Parse(campi[1]).Date != id.dataEmissione.Date || int.Parse(campi[2]) != id.numDocumentoFiscale.dispositivo || campi[3] != id.numDocumentoFiscale.numDocumento) continue;
                        return new Ip.interrogazionePuntualeResponse
                        {
                            esitoChiamata = "0",
                            documentoFiscale = new Ip.DocumentoFiscaleType
                            {
                                idDocumentoFiscale = string.Join("-", campi[0], campi[1], campi[2], campi[3]), dataPagamento = DateTime.Parse(campi[1]),
                                totaliVociSpesa = new[] { new Ip.VoceSpesaType { tipoSpesa = campi[5], importo = Archivio.Importo(campi[6]) } },
                                totaliVociSpesaRimborsate = new Ip.VoceSpesaType[0], protocollo = invio.Protocollo, nomeFile = invio.NomeFile,
                                dataInvio = DateTime.ParseExact(invio.DataInvio, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), tipoInvio = "I"
                            }
                        };
                    }
            }
            return new Ip.interrogazionePuntualeResponse
            {
                esitoChiamata = "1",
                documentoFiscale = new Ip.DocumentoFiscaleType { listaErroriDocumento = new[] { new Ip.MessaggioType { codice = "E03", descrizione = "Documento " + id.pIva + " " + id.numDocumentoFiscale.numDocumento + " non presente", tipo = "E" } } }
            };
        }
    }
}
