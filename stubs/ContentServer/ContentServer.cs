// Stand-in for the exam-content server that DataService names: the product list
// (https://trainer.example/app/produkte_v1.json) and the SOAP service
// (https://www.trainer.example/WebService/Soap/index.php: getUpdateTimes, getPruefung).
// A small HTTP server on 127.0.0.1 that answers from its own exam-set data (ContentServer.Daten.cs).
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace Heilpraktiker.Stubs;

public sealed partial class ContentServer : IDisposable
{
	public class FrageDaten
	{
		public int Id { get; set; }
		public string Fragetext { get; set; } = "";
		/// <summary>Numbered statements 1..n (attribute nr), appended by the app to the question text.</summary>
		public List<string> KombiAntworten { get; set; } = new();
		public string KommentierteAntwort { get; set; } = "";
		/// <summary>Bit nr-1 set = answer nr is right.</summary>
		public int RichtigeAntwort { get; set; }
		/// <summary>Answers numbered 1..n (attribute nr).</summary>
		public List<string> Antworten { get; set; } = new();
	}

	public class PruefungsDaten
	{
		public string Titel { get; set; } = "";
		public List<FrageDaten> Fragen { get; set; } = new();
	}

	private static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
	private static readonly XNamespace Mns = "urn:jalrera";

	private readonly HttpListener listener = new();

	public string BaseUrl { get; }
	public string ProduktlisteUrl => BaseUrl + "app/produkte_v1.json";
	public string WebServiceUrl => BaseUrl + "WebService/Soap/index.php";

	private ContentServer(int port)
	{
		BaseUrl = $"http://127.0.0.1:{port}/";
		listener.Prefixes.Add(BaseUrl);
	}

	public static ContentServer Start()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		var server = new ContentServer(port);
		server.listener.Start();
		Task.Run(server.Loop);
		return server;
	}

	private async Task Loop()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception) when (!listener.IsListening)
			{
				return;
			}
			catch (HttpListenerException)
			{
				continue;
			}
			try
			{
				Handle(context);
			}
			catch (Exception)
			{
				context.Response.StatusCode = 500;
			}
			finally
			{
				context.Response.Close();
			}
		}
	}

	private void Handle(HttpListenerContext context)
	{
		var request = context.Request;
		string path = request.Url!.AbsolutePath;
		string? antwort = null, contentType = "text/xml; charset=utf-8";

		if (request.HttpMethod == "GET" && path == "/app/produkte_v1.json")
		{
			antwort = JsonSerializer.Serialize(ProduktIds);
			contentType = "application/json; charset=utf-8";
		}
		else if (request.HttpMethod == "POST" && path == "/WebService/Soap/index.php")
		{
			using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
			var methode = XDocument.Parse(reader.ReadToEnd()).Descendants(Env + "Body").Elements().FirstOrDefault();
			if (methode?.Name.LocalName == "getUpdateTimes")
			{
				antwort = Soap("getUpdateTimesResponse", new XElement("Result",
					methode.Descendants("ShopId").Select(s => s.Value)
						.Where(UpdateTimes.ContainsKey)
						.Select(s => new XElement("UpdateTime", new XAttribute("shopId", s), new XAttribute("timestamp", UpdateTimes[s])))));
			}
			else if (methode?.Name.LocalName == "getPruefung")
			{
				string id = methode.Descendants("id").FirstOrDefault()?.Value ?? "";
				Pruefungen.TryGetValue(id, out var p);
				antwort = Soap("getPruefungResponse", new XElement("Result",
					new XElement("Titel", p?.Titel ?? ""),
					(p?.Fragen ?? new()).Select(f => new XElement("Frage",
						new XElement("id", f.Id),
						new XElement("Fragetext", f.Fragetext),
						f.KombiAntworten.Select((k, i) => new XElement("KombiAntworten", new XAttribute("nr", i + 1), k)),
						new XElement("KommentierteAntwort", f.KommentierteAntwort),
						new XElement("RichtigeAntwort", f.RichtigeAntwort),
						f.Antworten.Select((a, i) => new XElement("Antworten", new XAttribute("nr", i + 1), a))))));
			}
		}

		if (antwort == null)
		{
			context.Response.StatusCode = 404;
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(antwort);
		context.Response.ContentType = contentType;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes);
	}

	private static string Soap(string antwortName, XElement result) =>
		"<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
		new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", Env),
			new XElement(Env + "Body",
				new XElement(Mns + antwortName, new XAttribute(XNamespace.Xmlns + "ns1", Mns), result)))
			.ToString(SaveOptions.DisableFormatting);

	public void Dispose()
	{
		if (listener.IsListening)
		{
			listener.Stop();
		}
		listener.Close();
	}
}
