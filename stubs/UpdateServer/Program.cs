// Stand-in for the vendor's update server, which can't be had: a small HTTP server on this
// machine that answers the program's update check (AutoUpdater.UpdateChecker) from a folder of
// update packages.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    /// <summary>
    /// Usage: UpdateServer.exe port folder. A package in the folder is named
    /// "software id_version.extension" (SearchEngine_COMET_1.3.zip); its release notes, if any,
    /// lie beside it as "software id_version.txt". Requests:
    /// GET /latest?id=software id: the newest version of the id, the download URL of its package
    /// and the release notes, one after the other on their own lines; 404 when the folder holds
    /// no package of the id.
    /// GET /download/file name: the file's bytes.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: UpdateServer.exe port folder");
                return;
            }
            start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Serving the update packages in " + args[1] + " on http://localhost:" + args[0] + "/ (Ctrl+C stops)");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts answering on a worker thread; stopping the listener ends it.
        /// </summary>
        public static HttpListener start(int port, string folder)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Thread thread = new Thread(() => serve(listener, folder));
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void serve(HttpListener listener, string folder)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                try
                {
                    answer(context.Request, context.Response, folder);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(context.Request.Url + ": " + e.Message);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void answer(HttpListenerRequest request, HttpListenerResponse response, string folder)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string[] files = Directory.GetFiles(folder);
            if (path == "/latest")
            {
                string id = request.QueryString["id"] ?? "";
                string package = files.Where(f => getVersion(f, id) != null).OrderBy(f => getVersion(f, id)).LastOrDefault();
                if (package == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                string notesFile = Path.ChangeExtension(package, ".txt");
                string notes = File.Exists(notesFile) ? File.ReadAllText(notesFile) : "";
                string url = request.Url.GetLeftPart(UriPartial.Authority) + "/download/" + Uri.EscapeDataString(Path.GetFileName(package));
                string version = Path.GetFileNameWithoutExtension(package).Substring(id.Length + 1);
                write(response, Encoding.UTF8.GetBytes(version + "\n" + url + "\n" + notes));
            }
            else if (path.StartsWith("/download/"))
            {
                string file = files.FirstOrDefault(f => Path.GetFileName(f) == path.Substring("/download/".Length));
                if (file == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                write(response, File.ReadAllBytes(file));
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        /// <summary>
        /// The version of a package file of the id; null for other files and release notes.
        /// </summary>
        private static Version getVersion(string file, string id)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Version version;
            if (Path.GetExtension(file) == ".txt" || !name.StartsWith(id + "_") || !Version.TryParse(name.Substring(id.Length + 1), out version))
            {
                return null;
            }
            return version;
        }

        private static void write(HttpListenerResponse response, byte[] bytes)
        {
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
