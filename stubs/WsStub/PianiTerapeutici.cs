// Server sostitutivo: piani terapeutici AIFA. Il piano trasmesso riceve un protocollo ed è tenuto in memoria.
using System;
using System.Collections.Generic;
using System.Linq;
using Vpt = WsLib.wsVisualizzazionePianoTerapeuticoAifa;
using Apt = WsLib.wsAnnullamentoPianoTerapeuticoAifa;
using Tpt = WsLib.wsTrasmissionePianiTerapeuticiAifa;
using Ept = WsLib.wsElencoProtocolliPianiTerapeutici;

namespace WsStub
{
    public class PianoTenuto
    {
        public string Protocollo, Argomento, CfMedico, NomeFile, DataInserimento, Stato;
        public byte[] Documento;
    }

    public static class Piani
    {
        /// <summary>
        /// Plans are kept only in this process's memory and are lost when the server stops, unlike
        /// the remote service, which keeps them.
        /// </summary>
        public static readonly Dictionary<string, PianoTenuto> Tenuti = new Dictionary<string, PianoTenuto>();

        public static string Transazione()
        {
            return "TR" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }
    }

    public class VisualizzazionePianoTerapeuticoAifa : Vpt.visualizzazionePianoTerapeuticoAifaPT
    {
        public Vpt.VisualizzazionePianoTerapeuticoAifaRicevuta visualizzazionePianoTerapeuticoAifa(Vpt.VisualizzazionePianoTerapeuticoAifaRichiesta richiesta)
        {
            Vpt.VisualizzazionePianoTerapeuticoAifaRicevuta risposta = new Vpt.VisualizzazionePianoTerapeuticoAifaRicevuta { protocolloTransazione = Piani.Transazione(), timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            lock (Piani.Tenuti)
            {
                PianoTenuto piano;
                if (!Piani.Tenuti.TryGetValue((richiesta.numProtocollo ?? "").Trim(), out piano))
                {
                    risposta.codEsito = "9999";
                    risposta.elencoErrori = new[] { new Vpt.ErroreRicetta { codEsito = "6010", esito = "Piano terapeutico '" + richiesta.numProtocollo + "' non presente", tipoErrore = "E" } };
                    return risposta;
                }
                risposta.codEsito = "0000";
                risposta.documento = ServerSostitutivo.Zip(piano.NomeFile, piano.Documento);
                risposta.elencoComunicazioni = new[] { new Vpt.Comunicazione { codice = "0000", messaggio = "Piano " + piano.Protocollo + " (" + piano.Argomento + ") stato " + piano.Stato } };
            }
            return risposta;
        }
    }

    public class TrasmissionePianiTerapeuticiAifa : Tpt.trasmissionePianiTerapeuticiAifaPT
    {
        public Tpt.TrasmissionePianiTerapeuticiAifaRicevuta trasmissionePianiTerapeuticiAifa(Tpt.TrasmissionePianiTerapeuticiAifaRichiesta richiesta)
        {
            Tpt.TrasmissionePianiTerapeuticiAifaRicevuta risposta = new Tpt.TrasmissionePianiTerapeuticiAifaRicevuta { protocolloTransazione = Piani.Transazione(), timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            if (richiesta.documento == null || richiesta.documento.Length == 0 || string.IsNullOrEmpty(richiesta.argomento))
            {
                risposta.codEsito = "9999";
                risposta.elencoErrori = new[] { new Tpt.ErroreRicetta { codEsito = "6030", esito = string.IsNullOrEmpty(richiesta.argomento) ? "Argomento mancante" : "Piano vuoto", tipoErrore = "E" } };
                return risposta;
            }
            lock (Piani.Tenuti)
            {
                PianoTenuto piano = new PianoTenuto
                {
                    Protocollo = "PT" + DateTime.Now.ToString("yyyyMMdd") + (Piani.Tenuti.Count + 1).ToString("D6"), Argomento = richiesta.argomento, CfMedico = richiesta.cfMedico,
                    NomeFile = richiesta.nomeFileAllegato, DataInserimento = risposta.timestamp, Stato = "VALIDO", Documento = richiesta.documento
                };
                Piani.Tenuti[piano.Protocollo] = piano;
                risposta.numProtocollo = piano.Protocollo;
                risposta.dataInserimento = piano.DataInserimento;
                risposta.pdf = ServerSostitutivo.Pdf("Piano terapeutico " + piano.Protocollo + " argomento " + piano.Argomento + " medico " + piano.CfMedico + " file " + piano.NomeFile + " (" + piano.Documento.Length + " byte)");
            }
            risposta.codEsito = "0000";
            return risposta;
        }
    }

    public class AnnullamentoPianoTerapeuticoAifa : Apt.annullamentoPianoTerapeuticoAifaPT
    {
        public Apt.AnnullamentoPianoTerapeuticoAifaRicevuta annullamentoPianoTerapeuticoAifa(Apt.AnnullamentoPianoTerapeuticoAifaRichiesta richiesta)
        {
            Apt.AnnullamentoPianoTerapeuticoAifaRicevuta risposta = new Apt.AnnullamentoPianoTerapeuticoAifaRicevuta { protocolloTransazione = Piani.Transazione(), timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            lock (Piani.Tenuti)
            {
                PianoTenuto piano;
                if (!Piani.Tenuti.TryGetValue((richiesta.numProtocollo ?? "").Trim(), out piano) || piano.Stato == "ANNULLATO")
                {
                    risposta.codEsito = "9999";
                    risposta.elencoErrori = new[] { new Apt.ErroreRicetta { codEsito = "6010", esito = "Piano terapeutico '" + richiesta.numProtocollo + "' non presente o già annullato", tipoErrore = "E" } };
                    return risposta;
                }
                piano.Stato = "ANNULLATO";
                risposta.elencoComunicazioni = new[] { new Apt.Comunicazione { codice = "0000", messaggio = "Piano " + piano.Protocollo + " annullato" } };
            }
            risposta.codEsito = "0000";
            return risposta;
        }
    }

    public class ElencoProtocolliPianiTerapeutici : Ept.elencoProtocolliPianiTerapeuticiPT
    {
        public Ept.ElencoProtocolliPianiTerapeuticiRicevuta elencoProtocolliPianiTerapeutici(Ept.ElencoProtocolliPianiTerapeuticiRichiesta richiesta)
        {
            Ept.ElencoProtocolliPianiTerapeuticiRicevuta risposta = new Ept.ElencoProtocolliPianiTerapeuticiRicevuta { protocolloTransazione = Piani.Transazione(), timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            lock (Piani.Tenuti)
            {
                var trovati = Piani.Tenuti.Values.Where(p => p.CfMedico == richiesta.cfMedico && (string.IsNullOrEmpty(richiesta.argomento) || p.Argomento == richiesta.argomento)
                    && Prescritti.NelPeriodo(p.DataInserimento, richiesta.dataInizioPeriodo, richiesta.dataFinePeriodo)).ToList();
                if (trovati.Count == 0)
                {
                    risposta.codEsito = "9999";
                    risposta.elencoErrori = new[] { new Ept.ErroreRicetta { codEsito = "6020", esito = "Nessun piano terapeutico nel periodo", tipoErrore = "E" } };
                    return risposta;
                }
                risposta.codEsito = "0000";
                risposta.listaProtocolliPT = trovati.Select(p => new Ept.protocolloPTType
                {
                    numProtocollo = p.Protocollo, dataInizioValidita = p.DataInserimento.Substring(0, 10),
                    dataFineValidita = DateTime.Parse(p.DataInserimento.Substring(0, 10)).AddYears(1).ToString("yyyy-MM-dd"), argomento = p.Argomento, stato = p.Stato
                }).ToArray();
            }
            return risposta;
        }
    }
}
