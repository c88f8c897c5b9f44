// Stands in for the SAP web services (SOAP over RFC function modules ZHR_WS_*) that SAP.ImportSchedulesToWS,
// ImportAbsencesFromWS, ExportToWSAllocation (src/track.application/Logic/ImportExport/SAP.WebService.cs), ExportToWS, ExportToWSExtraHours and
// ExportToWSCostCenterAllocation (src/track.application/Logic/ImportExport/SAP.PelbevoExport.cs) call.
// The URL is the caller's argument: here {BaseUrl}sap/bc/srt/rfc/sap/<service>, see Url(operation).
// Each call POSTs a SOAP envelope (1.2 for the two listings, 1.1 for the exports) whose Body holds urn:<operation>;
// the caller's NetworkCredential goes as HTTP Basic once a 401 challenges it.
// Listings are answered with <item> rows from the stand-in's own data; every call is kept (Received), exports
// are answered with an empty <operation>Response. Unknown path: 404; not POST: 405; no or wrong credentials: 401;
// not a SOAP envelope calling the path's operation: 500 with a SOAP fault.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace track.stubs
{
    /// <summary>A row of ZhrWsListagemHorarios: work schedule rule (Schkz) and its text (Rtext).</summary>
    public record SapSchedule(string Schkz, string Rtext);

    /// <summary>A row of ZhrWsListagemAusencias: grouping (Moabw), absence type (Subty), validity (Begda..Endda), text (Atext).</summary>
    public record SapAbsence(string Moabw, string Subty, DateTime Begda, DateTime Endda, string Atext);

    /// <summary>A call the stand-in took: operation, Basic login, raw body, and the fields of each posted &lt;item&gt;.</summary>
    public record SapRequest(string Operation, string Login, string Body, IReadOnlyList<IReadOnlyDictionary<string, string>> Items);

    public class SapWebServiceStub : HttpStub
    {
        private const string ServicePath = "sap/bc/srt/rfc/sap/";
        private static readonly XNamespace Urn = "urn:sap-com:document:sap:soap:functions:mc-style";
        private static readonly XNamespace Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Soap12 = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>The operations the code calls, each served at its own path.</summary>
        public static readonly string[] Operations =
        {
            "ZhrWsListagemHorarios", "ZhrWsListagemAusencias", "ZhrWsSubDeslocacao",
            "ZhrWsFaltas", "ZhrWsHorasextra", "ZhrWsAfetacaocustos"
        };

        private readonly object _sync = new object();
        private readonly List<SapSchedule> _schedules = new List<SapSchedule>();
        private readonly List<SapAbsence> _absences = new List<SapAbsence>();
        private readonly List<SapRequest> _received = new List<SapRequest>();
        private string _login;
        private string _password;

        /// <summary>Serves on the port (0: a free one); with a login, only that login and password are let in.</summary>
        public static SapWebServiceStub Start(int port = 0, string login = null, string password = null)
        {
            var stub = new SapWebServiceStub { _login = login, _password = password };
            stub.Listen(port);
            return stub;
        }

        /// <summary>The URL of an operation's service, e.g. Url("ZhrWsFaltas") = {BaseUrl}sap/bc/srt/rfc/sap/zhr_ws_faltas.</summary>
        public string Url(string operation)
        {
            return BaseUrl + ServicePath + Regex.Replace(operation, "(?<!^)([A-Z])", "_$1").ToLowerInvariant();
        }

        public void AddSchedule(string schkz, string rtext)
        {
            lock (_sync) _schedules.Add(new SapSchedule(schkz, rtext));
        }

        public void AddAbsence(string moabw, string subty, DateTime begda, DateTime endda, string atext)
        {
            lock (_sync) _absences.Add(new SapAbsence(moabw, subty, begda, endda, atext));
        }

        /// <summary>The calls taken so far, oldest first.</summary>
        public IReadOnlyList<SapRequest> Received
        {
            get { lock (_sync) return _received.ToList(); }
        }

        /// <summary>JSON: {"login", "password", "schedules": [{Schkz, Rtext}], "absences": [{Moabw, Subty, Begda, Endda, Atext}]}.</summary>
        public override void Load(string file)
        {
            var data = JsonConvert.DeserializeObject<SapData>(File.ReadAllText(file));
            lock (_sync)
            {
                _login = data.Login;
                _password = data.Password;
                _schedules.AddRange(data.Schedules ?? new List<SapSchedule>());
                _absences.AddRange(data.Absences ?? new List<SapAbsence>());
            }
        }

        protected override void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string operation = Operations.FirstOrDefault(o => new Uri(Url(o)).AbsolutePath == request.Url.AbsolutePath);
            if (operation == null)
            {
                Reply(response, 404, "text/plain", "No service at " + request.Url.AbsolutePath);
                return;
            }
            if (request.HttpMethod != "POST")
            {
                Reply(response, 405, "text/plain", "POST only");
                return;
            }

            // Basic credentials; none or wrong ones get the challenge the caller's NetworkCredential answers
            string[] basic = null;
            string auth = request.Headers["Authorization"];
            if (auth != null && auth.StartsWith("Basic "))
            {
                basic = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':', 2);
            }
            // With no login set, any Basic credentials pass, unlike a real SAP server, which
            // checks them against its users.
            if (basic == null || (_login != null && (basic[0] != _login || basic[1] != _password)))
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"SAP NetWeaver Application Server\"");
                Reply(response, 401, "text/plain", "Unauthorized");
                return;
            }

            string body = ReadBody(request);
            XDocument doc;
            try
            {
                doc = XDocument.Parse(body);
            }
            catch (XmlException)
            {
                doc = null;
            }
            XNamespace env = doc?.Root?.Name.Namespace;
            bool soap = doc != null && doc.Root.Name.LocalName == "Envelope" && (env == Soap11 || env == Soap12);
            XElement call = soap ? doc.Root.Element(env + "Body")?.Elements().FirstOrDefault() : null;
            if (call == null || call.Name != Urn + operation)
            {
                Fault(response, soap ? env : Soap11, $"Expected a SOAP envelope calling {operation}");
                return;
            }

            XElement rows = null;
            lock (_sync)
            {
                _received.Add(new SapRequest(operation, basic[0], body, call.Descendants("item")
                    .Select(i => (IReadOnlyDictionary<string, string>)i.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value))
                    .ToList()));

                if (operation == "ZhrWsListagemHorarios")
                {
                    rows = new XElement("EtHorarios", _schedules.Select(s => new XElement("item",
                        new XElement("Schkz", s.Schkz), new XElement("Rtext", s.Rtext))));
                }
                else if (operation == "ZhrWsListagemAusencias")
                {
                    rows = new XElement("EtAusencias", _absences.Select(a => new XElement("item",
                        new XElement("Moabw", a.Moabw), new XElement("Subty", a.Subty),
                        new XElement("Begda", a.Begda.ToString("yyyy-MM-dd")), new XElement("Endda", a.Endda.ToString("yyyy-MM-dd")),
                        new XElement("Atext", a.Atext))));
                }
            }

            var result = new XElement(Urn + (operation + "Response"), new XAttribute(XNamespace.Xmlns + "n0", Urn.NamespaceName), rows);
            Reply(response, 200, ContentType(env), Envelope(env, result));
        }

        private static void Fault(HttpListenerResponse response, XNamespace env, string reason)
        {
            XElement fault = env == Soap12
                ? new XElement(env + "Fault",
                    new XElement(env + "Code", new XElement(env + "Value", "soap-env:Sender")),
                    new XElement(env + "Reason", new XElement(env + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)))
                : new XElement(env + "Fault", new XElement("faultcode", "soap-env:Client"), new XElement("faultstring", reason));
            Reply(response, 500, ContentType(env), Envelope(env, fault));
        }

        private static string Envelope(XNamespace env, XElement content)
        {
            return new XElement(env + "Envelope", new XAttribute(XNamespace.Xmlns + "soap-env", env.NamespaceName),
                new XElement(env + "Header"), new XElement(env + "Body", content)).ToString(SaveOptions.DisableFormatting);
        }

        private static string ContentType(XNamespace env)
        {
            return env == Soap12 ? "application/soap+xml; charset=utf-8" : "text/xml; charset=utf-8";
        }

        private class SapData
        {
            public string Login { get; set; }
            public string Password { get; set; }
            public List<SapSchedule> Schedules { get; set; }
            public List<SapAbsence> Absences { get; set; }
        }
    }
}
