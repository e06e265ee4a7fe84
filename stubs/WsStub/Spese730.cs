// Server sostitutivo: invio telematico del file delle spese sanitarie 730 (MTOM) ed esito degli invii.
// Il ServiceHost di Mono non legge le richieste MTOM: questo punto di accesso legge da sé il corpo multipart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Esito = WsLib.wsEsitoInvioDatiSpesa730;

namespace WsStub
{
    public class Invio730Tenuto
    {
        public string Protocollo, NomeFile, Cf, DataInvio;
        public string[] Righe;
    }

    public static class Invio730
    {
        public static readonly Dictionary<string, Invio730Tenuto> Invii = new Dictionary<string, Invio730Tenuto>();
        private static HttpListener ascoltatore;

        public static void Avvia(Uri indirizzoBase)
        {
            ascoltatore = new HttpListener();
            ascoltatore.Prefixes.Add("http://*:" + indirizzoBase.Port + "/" + WsLib.wsInvioTelematicoSpeseSanitarie730.InvioTelematicoSS730pMtomClient.Percorso + "/");
            ascoltatore.Start();
            ascoltatore.BeginGetContext(Ricevi, ascoltatore);
        }

        /// <summary>
        /// Il documento XML della richiesta: la parte radice del corpo multipart (MTOM), o il corpo intero.
        /// Da 768 byte il client manda il documento in una parte binaria a sé, nominata da &lt;xop:Include href="cid:..."&gt;:
        /// al suo posto si mettono i byte di quella parte in base64, come se fossero venuti in linea.
        /// </summary>
        private static XmlDocument Leggi(byte[] corpo, string tipo)
        {
            // Latin-1 dà un carattere a ogni byte: le parti binarie restano intatte.
            Encoding latino = Encoding.GetEncoding(28591);
            string testo = latino.GetString(corpo);
            int inizio = testo.IndexOf("<s:Envelope", StringComparison.Ordinal);
            if (inizio < 0) inizio = testo.IndexOf("<", StringComparison.Ordinal);
            int fine = testo.IndexOf("Envelope>", inizio, StringComparison.Ordinal) + "Envelope>".Length;
            XmlDocument documento = new XmlDocument();
            documento.LoadXml(Encoding.UTF8.GetString(latino.GetBytes(testo.Substring(inizio, fine - inizio))));
            string confine = "\r\n--" + Regex.Match(tipo ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            foreach (XmlElement inclusione in documento.GetElementsByTagName("Include", "http://www.w3.org/2004/08/xop/include").Cast<XmlElement>().ToList())
            {
                int parte = testo.IndexOf("<" + Uri.UnescapeDataString(inclusione.GetAttribute("href").Substring("cid:".Length)) + ">", fine, StringComparison.Ordinal);
                int dati = testo.IndexOf("\r\n\r\n", parte, StringComparison.Ordinal) + 4;
                inclusione.ParentNode.InnerText = Convert.ToBase64String(latino.GetBytes(testo.Substring(dati, testo.IndexOf(confine, dati, StringComparison.Ordinal) - dati)));
            }
            return documento;
        }

        private static string Valore(XmlDocument richiesta, string nome)
        {
            XmlNodeList nodi = richiesta.GetElementsByTagName(nome, "*");
            return nodi.Count > 0 ? nodi[0].InnerText : "";
        }

        private static string Risposta(XmlDocument richiesta)
        {
            byte[] documento = Convert.FromBase64String(Valore(richiesta, "documento"));
            string nomeFile = Valore(richiesta, "nomeFileAllegato");
            string pin = ServerSostitutivo.Decifra(Valore(richiesta, "pincodeInvianteCifrato"));
            Dictionary<string, string> campi = new Dictionary<string, string>();
            string codice = "000", descrizione = "File accolto", protocollo = "", errore = "";
            if (documento.Length == 0 || pin.Length != 10)
            {
                codice = "E01"; errore = "1"; descrizione = documento.Length == 0 ? "File vuoto" : "Pincode inviante non valido";
            }
            else
            {
                lock (Invii)
                {
                    protocollo = DateTime.Now.ToString("yyMMdd") + (Invii.Count + 1).ToString("D11");
                    Invii[protocollo] = new Invio730Tenuto
                    {
                        Protocollo = protocollo, NomeFile = nomeFile, Cf = Valore(richiesta, "cfProprietario"), DataInvio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        Righe = Encoding.UTF8.GetString(documento).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                    };
                }
            }
            // Membri in ordine alfabetico, come li serializza il client.
            campi["codiceEsito"] = codice; campi["dataAccoglienza"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); campi["descrizioneEsito"] = descrizione;
            campi["dimensioneFileAllegato"] = documento.Length.ToString(); campi["idErrore"] = errore; campi["nomeFileAllegato"] = nomeFile; campi["protocollo"] = protocollo;
            StringBuilder xml = new StringBuilder("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><inviaFileMtomResponse xmlns=\"http://ejb.invioTelematicoSS730p.sanita.finanze.it/\">");
            xml.Append("<inviaFileMtomResult xmlns:a=\"http://schemas.datacontract.org/2004/07/WsLib.wsInvioTelematicoSpeseSanitarie730\">");
            foreach (var campo in campi) xml.Append("<a:" + campo.Key + ">" + System.Security.SecurityElement.Escape(campo.Value) + "</a:" + campo.Key + ">");
            xml.Append("</inviaFileMtomResult></inviaFileMtomResponse></s:Body></s:Envelope>");
            return xml.ToString();
        }

        /// <summary>Il motivo per cui una riga del file (pIva;dataEmissione;dispositivo;numDocumento;cfCittadino;tipoSpesa;importo) non è accolta, o null.</summary>
        public static string ErroreRiga(string riga)
        {
            string[] campi = riga.Split(';');
            DateTime data;
            int dispositivo;
            if (campi.Length != 7) return "attesi 7 campi";
            if (!DateTime.TryParse(campi[1], out data) || !int.TryParse(campi[2], out dispositivo)) return "data o dispositivo non validi";
            if (campi[4].Trim().Length != 16) return "codice fiscale non valido";
            return Archivio.Importo(campi[6]) > 0 ? null : "importo non valido";
        }

        public static bool RigaValida(string riga)
        {
            return ErroreRiga(riga) == null;
        }

        public static Invio730Tenuto Cerca(string protocollo)
        {
            Invio730Tenuto invio;
            return Invii.TryGetValue((protocollo ?? "").Trim(), out invio) ? invio : null;
        }

        public static void Ferma()
        {
            if (ascoltatore != null) ascoltatore.Close();
            ascoltatore = null;
        }

        private static void Ricevi(IAsyncResult esito)
        {
            HttpListener corrente = (HttpListener)esito.AsyncState;
            HttpListenerContext contesto;
            try { contesto = corrente.EndGetContext(esito); corrente.BeginGetContext(Ricevi, corrente); }
            catch (Exception) { return; }
            byte[] corpo;
            using (MemoryStream memoria = new MemoryStream()) { contesto.Request.InputStream.CopyTo(memoria); corpo = memoria.ToArray(); }
            string risposta;
            try { risposta = Risposta(Leggi(corpo, contesto.Request.ContentType)); }
            catch (Exception errore) { risposta = null; contesto.Response.StatusCode = 500; Console.Error.WriteLine(errore); }
            if (risposta != null)
            {
                // Risposta MTOM: una sola parte radice application/xop+xml.
                byte[] uscita = Encoding.UTF8.GetBytes("--confine730\r\nContent-ID: <radice>\r\nContent-Transfer-Encoding: 8bit\r\n"
                    + "Content-Type: application/xop+xml;charset=utf-8;type=\"text/xml\"\r\n\r\n" + risposta + "\r\n--confine730--\r\n");
                contesto.Response.ContentType = "multipart/related; type=\"application/xop+xml\"; boundary=\"confine730\"; start=\"<radice>\"; start-info=\"text/xml\"";
                contesto.Response.OutputStream.Write(uscita, 0, uscita.Length);
            }
            contesto.Response.Close();
        }
    }
}

namespace WsStub
{
    public class EsitoSpese730 : Esito.EsitoInvioDatiSpesa730
    {
        public Esito.datiOutput EsitoInvii(Esito.datiInput richiesta)
        {
            lock (Invio730.Invii)
            {
                var trovati = Invio730.Invii.Values.Where(i => (string.IsNullOrEmpty(richiesta.protocollo) || i.Protocollo == richiesta.protocollo.Trim())
                    && Prescritti.NelPeriodo(i.DataInvio, richiesta.dataInizio, richiesta.dataFine)).ToList();
                if (trovati.Count == 0)
                    return new Esito.datiOutput { esitoChiamata = "1", descrizioneEsito = "Nessun invio trovato", esitiNegativi = new[] { new Esito.esitoNegativo { codice = "E01", descrizione = "Protocollo '" + richiesta.protocollo + "' non presente" } } };
                return new Esito.datiOutput
                {
                    esitoChiamata = "0",
                    descrizioneEsito = trovati.Count + " invii",
                    esitiPositivi = trovati.Select(i => new Esito.esitoPositivo
                    {
                        protocollo = i.Protocollo, dataInvio = i.DataInvio, stato = "ELABORATO", descrizione = i.NomeFile,
                        nInviati = i.Righe.Length.ToString(), nAccolti = i.Righe.Count(Invio730.RigaValida).ToString(), nWarnings = "0",
                        nErrori = i.Righe.Count(r => !Invio730.RigaValida(r)).ToString()
                    }).ToArray()
                };
            }
        }
    }
}
