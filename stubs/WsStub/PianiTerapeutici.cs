// Server sostitutivo: piani terapeutici AIFA. Il piano trasmesso riceve un protocollo ed è tenuto in memoria.
using System;
using System.Collections.Generic;
using Vpt = WsLib.wsVisualizzazionePianoTerapeuticoAifa;

namespace WsStub
{
    public class PianoTenuto
    {
        public string Protocollo, Argomento, CfMedico, NomeFile, DataInserimento, Stato;
        public byte[] Documento;
    }

    public static class Piani
    {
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
}
