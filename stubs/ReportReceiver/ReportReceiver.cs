// Stands in for the report service the game sends its reports to (none exists here): an HTTP
// receiver on 127.0.0.1 that stores the body of each POST as a file in a folder.
using System;
using System.IO;
using System.Net;
using System.Threading;

public class ReportReceiver {

    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;
    private int count;

    /// <summary>
    /// Listens on http://127.0.0.1:port/ and writes the reports into folder (made when missing).
    /// </summary>
    public static ReportReceiver Start(int port, string folder) {
        ReportReceiver receiver = new ReportReceiver(folder);
        Directory.CreateDirectory(folder);
        receiver.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        receiver.listener.Start();
        new Thread(receiver.Serve) { IsBackground = true }.Start();
        return receiver;
    }

    private ReportReceiver(string folder) {
        this.folder = folder;
    }

    public void Stop() {
        listener.Close();
    }

    private void Serve() {
        try {
            while (true) {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream)) {
                    count++;
                    string file = Path.Combine(folder, "report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + count + ".txt");
                    File.WriteAllText(file, reader.ReadToEnd());
                    Console.WriteLine("report stored: " + file);
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        } catch (HttpListenerException) {
            // Stop closed the listener.
        } catch (ObjectDisposedException) {
        }
    }

    /// <summary>
    /// dotnet run --project stubs/ReportReceiver -- port folder; stops at Enter or end of input.
    /// </summary>
    public static void Main(string[] args) {
        int port = int.Parse(args[0]);
        string folder = args[1];
        ReportReceiver receiver = Start(port, folder);
        Console.WriteLine("Receiving reports on http://127.0.0.1:" + port + "/, storing them in " + Path.GetFullPath(folder));
        Console.ReadLine();
        receiver.Stop();
    }
}
