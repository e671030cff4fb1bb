/*
 * Keeps the local exam store in step with a downloaded product list, the prices and titles from
 * AppStoreService, and a SOAP service that supplies update times and exam content.
 * UpdatePruefungen fetches the shop ids, rewrites each stored Pruefung's price, free and bought
 * flags, then downloads exams that are new or older than the server's time, keeps the user's
 * answers and saves them. Each saved change raises PruefungChanged, and the full-version tier on
 * offer is worked out again from the prices of bought exams and reported through
 * VollversionPreisChanged. The single shared instance also holds a set of claimed exam ids that
 * callers take and release through Monitor.
 */
using de.brirotor.Heilpraktiker.Common;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using SQLite;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;

namespace de.brirotor.Heilpraktiker.Model
{
	public class DataService
	{
		/// <summary>
		/// Exam ids currently claimed; the list itself is the monitor object, it is only touched
		/// under its lock, and every change pulses all waiters.
		/// </summary>
		private readonly List<int> lockedPruefungsIds = new List<int>();

		private static PruefungenDatabase? database;
		/// <summary>
		/// Shop ids from the last successful download of the product list; null until one succeeds,
		/// and kept from an earlier call when offline.
		/// </summary>
		private IList<string>? shopIds;
		/// <summary>
		/// Maps a tier number (the last three digits of a full-version product id, e.g. "...030"
		/// gives 30) to its price string and product id.
		/// </summary>
		private Dictionary<int, (string, string)>? vollversionsIds;
		/// <summary>
		/// Key of the full-version tier on offer; -1 once the full version is bought, null when no
		/// tiers are known.
		/// </summary>
		private int? currentVollversion;
		private static DataService? instance;

		internal string? FreeShopId { get; private set; }

		/// <summary>
		/// Address of the product list; the start and the tests may point it at another server.
		/// </summary>
		public static string ProduktlisteUrl { get; set; } = "https://trainer.example/app/produkte_v1.json";

		/// <summary>
		/// Address of the SOAP service that answers getUpdateTimes and getPruefung.
		/// </summary>
		public static string WebServiceUrl { get; set; } = "https://www.trainer.example/WebService/Soap/index.php";

		/// <summary>
		/// Creates the SQLite-backed store in the app's local data folder on first access and
		/// returns the same instance afterwards.
		/// </summary>
		internal static PruefungenDatabase Database
		{
			get
			{
				if (database == null)
				{
					database = new PruefungenDatabase(Path.Combine
						(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
						"PruefungenSQLite.db3"));
				}
				return database;
			}
		}

		public static DataService Instance => instance ?? (instance = new DataService());

		private DataService()
		{
		}

		/// <summary>
		/// Exams with a null IsGekauft are left out; UpdatePruefungen sets null for stored exams
		/// the shop no longer offers.
		/// </summary>
		public IReadOnlyList<Pruefung> GetPruefungen() => Database.GetAllPruefungen().Where(p => p.IsGekauft != null).ToList();

		/// <summary>
		/// Returns null when the id is unknown or the exam is filtered out by GetPruefungen.
		/// </summary>
		public IPruefung? GetBearbeitungsPruefung(int id)
		{
			Pruefung pruefung = GetPruefungen().FirstOrDefault(p => p.Id == id);
			if (pruefung != null)
			{
				return new BearbeitungsPruefung(pruefung);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Null when no tier is chosen or the key is not in the dictionary, as with -1 after the
		/// full version is bought.
		/// </summary>
		public string? CurrentVollversionPreisString =>
			currentVollversion != null 
			&& vollversionsIds?.TryGetValue(currentVollversion.Value, out (string, string) vId) == true
				? vId.Item1 : null;

		public event EventHandler<PruefungChangedEventArgs> PruefungChanged;
		public event EventHandler<VollversionPreisChangedEventArgs> VollversionPreisChanged;

		/// <summary>
		/// Blocks until no other caller holds the id, then claims it; Monitor.Wait releases the
		/// lock while waiting.
		/// </summary>
		public void LockPruefungsId(int id)
		{
			lock (lockedPruefungsIds)
			{
				while (lockedPruefungsIds.Contains(id))
				{
					Monitor.Wait(lockedPruefungsIds);
				}
				lockedPruefungsIds.Add(id);
				// Wakes callers in UnlockPruefungsId that wait for this id to appear.
				Monitor.PulseAll(lockedPruefungsIds);
			}
		}

		public bool TryLockPruefungsId(int id)
		{
			lock (lockedPruefungsIds)
			{
				if (lockedPruefungsIds.Contains(id))
				{
					return false;
				}
				lockedPruefungsIds.Add(id);
				Monitor.PulseAll(lockedPruefungsIds);
				return true;
			}
		}

		/// <summary>
		/// Id 0 is ignored; otherwise this waits until the id has been claimed, so an unlock that
		/// runs before its lock still pairs with it.
		/// </summary>
		public void UnlockPruefungsId(int id)
		{
			if (id == 0)
			{
				return;
			}
			lock (lockedPruefungsIds)
			{
				while (!lockedPruefungsIds.Contains(id))
				{
					Monitor.Wait(lockedPruefungsIds);
				}
				lockedPruefungsIds.Remove(id);
				Monitor.PulseAll(lockedPruefungsIds);
			}
		}

		/// <summary>
		/// Non-blocking form: false for id 0 or an id nobody holds.
		/// </summary>
		public bool TryUnlockPruefungsId(int id)
		{
			if (id == 0)
			{
				return false;
			}
			lock (lockedPruefungsIds)
			{
				if (!lockedPruefungsIds.Contains(id))
				{
					return false;
				}
				lockedPruefungsIds.Remove(id);
				Monitor.PulseAll(lockedPruefungsIds);
				return true;
			}
		}

		/// <summary>
		/// A full-version product unlocks everything; any other id marks its exam bought once,
		/// saves it and notifies.
		/// </summary>
		public void PruefungGekauft(string shopId)
		{
			if (shopId.StartsWith(AppStoreService.VollversionPrefix))
			{
				VollversionFreischalten();
				return;
			}

			if (Database.GetPruefung(shopId) is Pruefung p)
			{
				if (p.IsGekauft != true)
				{
					p.IsGekauft = true;
					Database.SaveItem(p);
                    PruefungChanged?.Invoke(this, new PruefungChangedEventArgs(p));
                }
			}
			// The bought total has grown, so the cheaper full-version tier is chosen again.
			UpdateVollversionPreis();
		}

		public async Task UpdatePruefungen()
		{
			using (var client = new HttpClient())
			{
				// Only with internet access is the list fetched, with no-cache so a stale copy is
				// not served.
				if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
				{
					client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue() { NoCache = true };
					var shopIdsJson = await client.GetStringAsync(new Uri(ProduktlisteUrl));
					shopIds = JsonConvert.DeserializeObject<List<string>>(shopIdsJson);

					FreeShopId = shopIds.FirstOrDefault(); // erste ist der Einstieg
				}
			}

			if (shopIds != null)
			{

				// Maps shop id to (local numeric price, price string, title or null). A null
				// result counts as empty, so every stored exam that is not yet bought is cleared
				// as unoffered.
				Dictionary<string, (double, string, string)> produkte = await AppStoreService.Instance.GetVerfuegbarePruefungen(shopIds) ?? new();
				var pruefungen = Database.GetAllPruefungen();

				foreach (var pruefung in pruefungen)
				{
					bool update = false;
					// Offered exam: the fields are always overwritten, but update only decides
					// whether it is saved and an event is raised.
					if (produkte.TryGetValue(pruefung.ShopId, out var produkt))
					{
						if (pruefung.Preis != produkt.Item2
							|| pruefung.LocalPreis != produkt.Item1
							|| pruefung.IsGekauft == null
							|| pruefung.Titel != produkt.Item3 && produkt.Item3 != null)
						{
							update = true;
						}

						pruefung.Preis = produkt.Item2;
						pruefung.LocalPreis = produkt.Item1;

						if (FreeShopId != null && pruefung.IsKostenlos != (pruefung.ShopId == FreeShopId))
						{
							pruefung.IsKostenlos = pruefung.ShopId == FreeShopId;
							update = true;
						}

						// An exam seen for the first time in the shop becomes offered but not
						// bought.
						pruefung.IsGekauft ??= false;

						pruefung.Titel = produkt.Item3 ?? pruefung.Titel;
					}
					else
					{
						// Not offered and not bought: reset to unoffered; bought exams keep their
						// state.
						if (pruefung.IsGekauft != true)
						{
							// Checks the old values before the reset below, so an exam already
							// unoffered is not saved again.
							if (pruefung.Preis != "" || pruefung.IsGekauft == false || pruefung.IsGekauft == null && pruefung.IsKostenlos)
							{
								update = true;
							}
							pruefung.Preis = "";
							pruefung.IsKostenlos = false;
							if (FreeShopId != null && pruefung.IsKostenlos != (pruefung.ShopId == FreeShopId))
							{
								pruefung.IsKostenlos = pruefung.ShopId == FreeShopId;
								update = true;
							}
							pruefung.IsGekauft = null;
						}
					}

					if (update)
					{
						Database.SaveItem(pruefung);
                        PruefungChanged?.Invoke(this, new PruefungChangedEventArgs(pruefung));
                    }
				}

				// A null answer counts as empty, and then only exams missing locally are
				// downloaded.
				var updateTimes = await GetUpdateTimes(shopIds) ?? new();

				foreach (var produkt in produkte)
				{
					var pruefung = pruefungen.FirstOrDefault(p => p.ShopId == produkt.Key);
					// Downloads when the exam is not stored yet or the server time is newer than
					// the stored one; an exam with no server time is not fetched again.
					if (pruefung == null || updateTimes.TryGetValue(pruefung.ShopId, out var changedOn) && pruefung.UpdateTime < changedOn)
					{
						// A failed download leaves UpdateTime unchanged, so the next call tries
						// again.
						Pruefung? pr = await DownloadPruefung(produkt.Key);
						if (pr == null)
						{
							continue;
						}
						// A bought exam stays bought, and after a full-version purchase every
						// downloaded exam counts as bought.
						if (pruefung?.IsGekauft == true || UserSettings.VollversionGekauft)
						{
							pr.IsGekauft = true;
						}
						else
						{
							if (produkte.TryGetValue(pr.ShopId, out var p))
							{
								pr.Preis = p.Item2;
								pr.LocalPreis = p.Item1;
								if (FreeShopId != null)
								{
									pr.IsKostenlos = pr.ShopId == FreeShopId;
								}
								pr.IsGekauft = false;
								pr.Titel = p.Item3 ?? pr.Titel;
							}
							else
							{
								pr.Preis = "";
								pr.IsKostenlos = false;
								pr.IsGekauft = null;
							}
						}
						// Carries progress over, matched by question id and answer number;
						// questions new in the download start blank.
						if (pruefung != null)
						{
							foreach (Frage toFrage in pr.Fragen)
							{
								if (pruefung.Fragen.FirstOrDefault(f => f.Id == toFrage.Id) is Frage frage)
								{
									toFrage.IsBeantwortet = frage.IsBeantwortet;
									foreach (Antwort toAntwort in toFrage.Antworten)
									{
										if (frage.Antworten.FirstOrDefault(a => a.Nr == toAntwort.Nr && a.FrageId == toFrage.Id) is Antwort antwort)
										{
											toAntwort.IsGewaehlt = antwort.IsGewaehlt;
										}
									}
								}
							}
							pr.Dauer = pruefung.Dauer;
						}
						// -1 when the server sent no time, so any later timestamp is newer and
						// triggers a download.
						pr.UpdateTime = updateTimes.GetValueOrDefault(pr.ShopId, -1);
						Database.SaveItem(pr);
                        PruefungChanged?.Invoke(this, new PruefungChangedEventArgs(pr));
                    }
                }

                // Aktuelle Vollversion ermitteln
                produkte = await AppStoreService.Instance.GetVerfuegbarePruefungen(Enumerable.Range(1, 12).Select(i => $"{AppStoreService.VollversionPrefix}{i * 10:d3}").ToList()) ?? new();
				// The query asks for twelve tiers with suffixes 010 to 120 (i*10 padded to three
				// digits); the key is those digits parsed, e.g. "...120" gives 120.
				vollversionsIds = produkte?.ToDictionary(p => int.Parse(p.Key.Substring(p.Key.Length - 3)), p => (p.Value.Item2, p.Key));
				UpdateVollversionPreis();
            }
		}

		/// <summary>
		/// Picks the largest tier key strictly below 130 minus the summed LocalPreis of bought
		/// exams (never below 0). Example: bought 45.5 gives a cap of 84.5 and tier 80. With a cap
		/// of 10 or less no tier matches, LastOrDefault yields key 0, which is not in the
		/// dictionary, and no event is raised.
		/// </summary>
		private void UpdateVollversionPreis()
		{
			if (UserSettings.VollversionGekauft)
			{
				currentVollversion = -1;
				VollversionPreisChanged?.Invoke(this, new VollversionPreisChangedEventArgs(null));
				return;
			}

			var gekauftValue = Database.GetAllPruefungen().Where(p => p.IsGekauft.GetValueOrDefault()).Aggregate(0.0, (s, p) => s + p.LocalPreis);
			var maxPrice = Math.Max(0, 130.0 - gekauftValue);

			currentVollversion = vollversionsIds?.Any() == true ? vollversionsIds.OrderBy(p => p.Key).Where(p => p.Key < maxPrice).LastOrDefault().Key : null;
			if (currentVollversion != null && vollversionsIds.TryGetValue(currentVollversion.Value, out var vId))
			{
				VollversionPreisChanged?.Invoke(this, new VollversionPreisChangedEventArgs(vId.Item1));
			}
		}

		/// <summary>
		/// False when no tier is on offer or the store purchase fails; on success the full version
		/// is unlocked.
		/// </summary>
		public async Task<bool> KaufeVollversionAsync()
		{
			(string, string) vId = default;
			bool success = currentVollversion != null && vollversionsIds.TryGetValue(currentVollversion.Value, out vId);
			if (success)
			{
				success = await AppStoreService.Instance.KaufePruefung(vId.Item2);
			}
			if (success)
			{
				VollversionFreischalten();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only exams with IsGekauft false change; unoffered ones are already left out by
		/// GetPruefungen.
		/// </summary>
		private void VollversionFreischalten()
		{
			UserSettings.VollversionGekauft = true;
			foreach (Pruefung pruefung in GetPruefungen())
			{
				if (pruefung.IsGekauft == false)
				{
					pruefung.IsGekauft = true;
					Database.SaveItem(pruefung);
                    PruefungChanged?.Invoke(this, new PruefungChangedEventArgs(pruefung));
                }
			}
			VollversionPreisChanged?.Invoke(this, new VollversionPreisChangedEventArgs(null));
		}

		/// <summary>
		/// Posts a getUpdateTimes envelope with one ShopId element per id and reads every
		/// UpdateTime element's shopId and timestamp attributes. Non-numeric timestamps are
		/// skipped, a repeated shopId makes Add throw, and errors here reach UpdatePruefungen.
		/// </summary>
		private async Task<Dictionary<string, long>> GetUpdateTimes(IEnumerable<string> shopIds)
		{
			string xml = @$"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no""?><SOAP-ENV:Envelope xmlns:SOAP-ENV=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:tns=""http://www.trainer.example/WebService/Soap"" xmlns:soap=""http://schemas.xmlsoap.org/wsdl/soap/"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soapenc=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" ><SOAP-ENV:Body><mns:getUpdateTimes xmlns:mns=""urn:jalrera"" SOAP-ENV:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/""><ShopIds xsi:type=""tns:ShopIds"">{shopIds.Aggregate("", (res, s) => res + $"<ShopId xsi:type=\"xsd:string\">{s}</ShopId>")}</ShopIds></mns:getUpdateTimes></SOAP-ENV:Body></SOAP-ENV:Envelope>";

			string url = WebServiceUrl;
			string soapAction = @"https://www.trainer.example/WebService/Soap/service.wsdl";

			HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, url);
			httpRequestMessage.Headers.Add("SOAPAction", soapAction);
			httpRequestMessage.Content = new StringContent(xml, Encoding.UTF8, "text/xml");
			using (HttpResponseMessage response = await Http.HttpClient.SendAsync(httpRequestMessage))
			{
				string responseData = await response.Content.ReadAsStringAsync();

				var doc = new XmlDocument();
				doc.LoadXml(responseData);

				var rootNode = doc.DocumentElement.SelectSingleNode("//Result");

				var updateTimeNodes = rootNode.SelectNodes("//UpdateTime");

				if (updateTimeNodes.Count == 0)
				{
					return new();
				}

				var times = new Dictionary<string, long>();

				foreach (XmlNode updateTimeNode in updateTimeNodes)
				{
					if (long.TryParse(updateTimeNode.Attributes["timestamp"].InnerText, out long time))
					{
						times.Add(updateTimeNode.Attributes["shopId"].InnerText, time);
					}
				}
				return times;
			}
		}

		/// <summary>
		/// Posts getPruefung for one shop id and builds an unsaved Pruefung from the reply. Any
		/// exception, a reply without questions, a question without answers or a non-numeric id,
		/// answer number or RichtigeAntwort gives null.
		/// </summary>
		private async Task<Pruefung?> DownloadPruefung(string shopId)
		{
			var xml = @$"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no""?><SOAP-ENV:Envelope xmlns:SOAP-ENV=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:tns=""http://www.trainer.example/WebService/Soap"" xmlns:soap=""http://schemas.xmlsoap.org/wsdl/soap/"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soapenc=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" ><SOAP-ENV:Body><mns:getPruefung xmlns:mns=""urn:jalrera"" SOAP-ENV:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/""><id xsi:type=""xsd:string"">{shopId}</id><programm xsi:type=""xsd:string"">asd</programm></mns:getPruefung></SOAP-ENV:Body></SOAP-ENV:Envelope>";
			string url = WebServiceUrl;
			string soapAction = @"https://www.trainer.example/WebService/Soap/service.wsdl";

			HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, url);
			httpRequestMessage.Headers.Add("SOAPAction", soapAction);
			httpRequestMessage.Content = new StringContent(xml, Encoding.UTF8, "text/xml");
			using (HttpResponseMessage response = await Http.HttpClient.SendAsync(httpRequestMessage))
			{
				try
				{
					string responseData = await response.Content.ReadAsStringAsync();

					var doc = new XmlDocument();
					doc.LoadXml(responseData);

					var rootNode = doc.DocumentElement.SelectSingleNode("//Result");

					Pruefung p = new Pruefung()
					{
						ShopId = shopId,
						Titel = rootNode.SelectSingleNode("Titel").InnerText,
						Preis = "",
						IsKostenlos = false,
					};

					// The // path searches the whole reply, not only below Result.
					var fragenNodes = rootNode.SelectNodes("//Frage");

					if (fragenNodes.Count == 0)
					{
						return null;
					}

					var fragen = new List<Frage>();

					foreach (XmlNode frageNode in fragenNodes)
					{
						Frage f = new Frage();

						if(!int.TryParse(frageNode.SelectSingleNode("id").InnerText, out int id)) { return null; }
						f.Id = id;

						f.FrageText = frageNode.SelectSingleNode("Fragetext").InnerText;

						// Combination options are appended to the question text as lines of the
						// form "<br/>nr) text".
						foreach (XmlElement combnode in frageNode.SelectNodes("KombiAntworten"))
						{
							f.FrageText += @"<br/>" + combnode.GetAttribute("nr") + ") "
							     + combnode.InnerText;
						}

						f.AntwortText = frageNode.SelectSingleNode("KommentierteAntwort").InnerText;

						if (!int.TryParse(frageNode.SelectSingleNode("RichtigeAntwort").InnerText, out int antwortInt)) { return null; }

						XmlNodeList antwortenNodes = frageNode.SelectNodes("Antworten");
						if (antwortenNodes.Count == 0)
						{
							return null;
						}

						var antworten = new List<Antwort>();

						foreach (XmlNode antwortNode in antwortenNodes)
						{
							Antwort a = new Antwort() { Text = antwortNode.InnerText };

							if (!int.TryParse(antwortNode.Attributes["nr"].InnerText, out int nr)) { return null; }
							a.Nr = nr;

							// RichtigeAntwort is a bit mask in which answer n is correct when bit
							// n-1 is set; e.g. 5 (binary 101) marks answers 1 and 3.
							a.IsRichtig = (antwortInt & (int)Math.Pow(2, nr - 1)) != 0;

							antworten.Add(a);
						}

						f.Antworten = antworten;

						fragen.Add(f);
					}

					p.Fragen = fragen;

					return p;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}
	}
}
