// Stand-in for the vendor's update and bug-report server. Its data folder holds
// <product>/<scope>/<version>/<file> ("public" is every user's scope) and the bug reports it
// stores under bug-reports/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    public class Server : IDisposable
    {
        const string PublicScope = "public";
        readonly HttpListener m_Listener = new HttpListener();
        readonly string m_strDataFolder;

        public Server(int nPort, string strDataFolder)
        {
            m_strDataFolder = Path.GetFullPath(strDataFolder);
            m_Listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
        }

        public void Start()
        {
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "UpdateServer" }.Start();
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext Context;
                try
                {
                    Context = m_Listener.GetContext();
                }
                catch (Exception Error) when (Error is HttpListenerException || Error is ObjectDisposedException || Error is InvalidOperationException)
                {
                    return;
                }

                try
                {
                    Answer(Context);
                }
                catch (HttpListenerException)
                {
                    // The client went away before the answer was sent.
                }
                catch (Exception Error) when (Error is IOException || Error is FormatException || Error is ArgumentException || Error is UnauthorizedAccessException)
                {
                    Reply(Context, 400, Error.Message);
                }
            }
        }

        void Answer(HttpListenerContext Context)
        {
            string strPath = Context.Request.Url.AbsolutePath;
            if (strPath == "/update")
            {
                var Query = Context.Request.QueryString;
                AnswerUpdateCheck(Context, Query["product"], Query["scope"]);
            }
            else if (strPath.StartsWith("/download/") && Context.Request.HttpMethod == "GET")
            {
                string strFile = Path.GetFullPath(Path.Combine(m_strDataFolder, Uri.UnescapeDataString(strPath.Substring("/download/".Length))));
                if (!strFile.StartsWith(m_strDataFolder + Path.DirectorySeparatorChar) || !File.Exists(strFile))
                {
                    Reply(Context, 404, "No such file");
                    return;
                }
                byte[] Content = File.ReadAllBytes(strFile);
                Context.Response.ContentType = "application/octet-stream";
                Context.Response.OutputStream.Write(Content, 0, Content.Length);
                Context.Response.Close();
            }
            else if (strPath == "/bug-report" && Context.Request.HttpMethod == "POST")
            {
                string strReport;
                using (var Reader = new StreamReader(Context.Request.InputStream, Encoding.UTF8))
                {
                    strReport = Reader.ReadToEnd();
                }
                string strFolder = Path.Combine(m_strDataFolder, "bug-reports");
                Directory.CreateDirectory(strFolder);
                File.WriteAllText(Path.Combine(strFolder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt"), strReport);
                Reply(Context, 200, "Stored");
            }
            else
            {
                Reply(Context, 404, "Not found");
            }
        }

        /// <summary>
        /// The newest version of the product in the public scope or the asked one.
        /// </summary>
        void AnswerUpdateCheck(HttpListenerContext Context, string strProduct, string strScope)
        {
            var Newest = new[] { PublicScope, strScope }
                .Where(x => !string.IsNullOrEmpty(x) && x.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !string.IsNullOrEmpty(strProduct) && strProduct.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                .Select(x => new DirectoryInfo(Path.Combine(m_strDataFolder, strProduct, x)))
                .Where(x => x.Exists)
                .SelectMany(x => x.GetDirectories())
                .Select(x => new { Folder = x, Version = Version.TryParse(x.Name, out Version Parsed) ? Parsed : null, File = x.GetFiles().FirstOrDefault() })
                .Where(x => x.Version != null && x.File != null)
                .OrderByDescending(x => x.Version)
                .FirstOrDefault();
            if (Newest == null)
            {
                Reply(Context, 404, "No versions of " + strProduct);
                return;
            }

            string strUrl = "download/" + string.Join("/", Newest.File.FullName.Substring(m_strDataFolder.Length + 1).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
            Context.Response.ContentType = "text/xml";
            Reply(Context, 200, string.Format("<update product=\"{0}\" version=\"{1}\" file=\"{2}\" url=\"{3}\" />",
                SecurityElement.Escape(strProduct), Newest.Version, SecurityElement.Escape(Newest.File.Name), SecurityElement.Escape(strUrl)));
        }

        static void Reply(HttpListenerContext Context, int nStatus, string strText)
        {
            byte[] Content = Encoding.UTF8.GetBytes(strText);
            Context.Response.StatusCode = nStatus;
            Context.Response.OutputStream.Write(Content, 0, Content.Length);
            Context.Response.Close();
        }
    }
}
