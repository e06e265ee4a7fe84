using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// Ospita il server sostitutivo sulla porta di App.config per tutti i test e mette il certificato CNS sostitutivo
    /// (con la sua chiave privata) nell'archivio "My" dell'utente di Mono, come dice il README.
    /// </summary>
    public class ServerOspitato : IDisposable
    {
        public const string SerialeCNS = "5A17C0DE";

        public ServerOspitato()
        {
            foreach (string azione in new[] { "-add -c", "-importKey" })
                using (Process certmgr = Process.Start(new ProcessStartInfo("certmgr", azione + " -p cns My CNS.pfx") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory }))
                {
                    certmgr.StandardOutput.ReadToEnd();
                    certmgr.WaitForExit();
                }
            WsStub.ServerSostitutivo.Avvia(8732);
        }

        public void Dispose() { WsStub.ServerSostitutivo.Ferma(); }
    }

    [CollectionDefinition("Servizi")]
    public class Servizi : ICollectionFixture<ServerOspitato> { }

    /// <summary>Scrive WsLibInput.ini in una cartella nuova, esegue il servizio dietro il controllo della licenza e legge WsLibOutput.ini.</summary>
    public static class Esecuzione
    {
        public static string Cartella()
        {
            string cartella = Path.Combine(Path.GetTempPath(), "wslib-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(cartella);
            return cartella;
        }

        public static string Esegui(int codice, params string[] righe)
        {
            return EseguiIn(Cartella(), codice, righe);
        }

        public static string EseguiIn(string cartella, int codice, params string[] righe)
        {
            return EseguiCome("utente", "password", cartella, codice, righe);
        }

        /// <summary>Come EseguiIn, con un file della cartella lasciato aperto da un'esecuzione precedente.</summary>
        public static string EseguiConAperto(string file, string cartella, int codice, params string[] righe)
        {
            using (File.Open(Path.Combine(cartella, file), FileMode.Open, FileAccess.Read, FileShare.None))
                return EseguiIn(cartella, codice, righe);
        }

        public static string EseguiCome(string utente, string password, string cartella, int codice, params string[] righe)
        {
            File.WriteAllLines(Path.Combine(cartella, "WsLibInput.ini"), righe);
            Program.LeggiArgomenti(new[] { codice.ToString(), cartella, utente, password });
            Program.Smista();
            string uscita = Path.Combine(cartella, "WsLibOutput.ini");
            return File.Exists(uscita) ? File.ReadAllText(uscita) : null;
        }
    }
}
