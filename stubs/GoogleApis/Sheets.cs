// Stand-in for Google's Sheets library (Google.Apis.Sheets.v4): no network access.
// Each spreadsheet is the file <id>.json in the folder named by the environment variable
// GOOGLE_SHEETS_DIR (default: GoogleSheets under the temp folder), holding the title and the
// cells row by row and the rows frozen at the top: {"Title": "...", "Values": [["A1", "B1"], ["A2", "B2"]], "FrozenRowCount": 1}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Sheets.v4.Data;
using Newtonsoft.Json;

namespace Google.Apis.Services
{
    public abstract class BaseClientService
    {
        public class Initializer
        {
            public UserCredential HttpClientInitializer { get; set; }

            public string ApplicationName { get; set; }
        }
    }
}

namespace Google.Apis.Sheets.v4
{
    public class SheetsService : BaseClientService
    {
        public SheetsService(Initializer initializer)
        {
            // The initializer's credential and application name are ignored here, while the real
            // service uses them to authorize its requests; this stub reads and writes local files
            // instead.
            string folder = Environment.GetEnvironmentVariable("GOOGLE_SHEETS_DIR");
            Spreadsheets = new SpreadsheetsResource(string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "GoogleSheets") : folder);
        }

        public SpreadsheetsResource Spreadsheets { get; }

        public static class Scope
        {
            public const string Spreadsheets = "https://www.googleapis.com/auth/spreadsheets";
        }
    }

    public class SpreadsheetsResource
    {
        private readonly string folder;

        internal SpreadsheetsResource(string folder)
        {
            this.folder = folder;
            Values = new ValuesResource(folder);
        }

        public ValuesResource Values { get; }

        public CreateRequest Create(Spreadsheet body)
        {
            return new CreateRequest(folder, body);
        }

        public BatchUpdateRequest BatchUpdate(BatchUpdateSpreadsheetRequest body, string spreadsheetId)
        {
            return new BatchUpdateRequest(Path.Combine(folder, spreadsheetId + ".json"), body);
        }

        /// <summary>The file's content.</summary>
        internal class SheetFile
        {
            public string Title { get; set; }

            public List<List<object>> Values { get; set; } = new List<List<object>>();

            public int FrozenRowCount { get; set; }
        }

        public class BatchUpdateRequest
        {
            private readonly string path;
            private readonly BatchUpdateSpreadsheetRequest body;

            internal BatchUpdateRequest(string path, BatchUpdateSpreadsheetRequest body)
            {
                this.path = path;
                this.body = body;
            }

            /// <summary>Applies the requests in order; of them only the frozen row count of the sheet's grid is kept.</summary>
            public Task ExecuteAsync()
            {
                var sheet = JsonConvert.DeserializeObject<SheetFile>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                foreach (Request request in body.Requests)
                {
                    int? frozen = request.UpdateSheetProperties?.Properties?.GridProperties?.FrozenRowCount;
                    if (frozen != null && (request.UpdateSheetProperties.Fields ?? "").Contains("gridProperties.frozenRowCount"))
                        sheet.FrozenRowCount = frozen.Value;
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(sheet, Formatting.Indented));
                return Task.CompletedTask;
            }
        }

        public class CreateRequest
        {
            private readonly string folder;
            private readonly Spreadsheet body;

            internal CreateRequest(string folder, Spreadsheet body)
            {
                this.folder = folder;
                this.body = body;
            }

            public Task<Spreadsheet> ExecuteAsync()
            {
                // The id is a new GUID in hex and the URL is the file URI of the local file, where
                // the real service gives a Google-assigned id and a docs.google.com address; of
                // the body only the title is kept.
                string id = Guid.NewGuid().ToString("N");
                string path = Path.Combine(folder, id + ".json");
                Directory.CreateDirectory(folder);
                File.WriteAllText(path, JsonConvert.SerializeObject(new SheetFile { Title = body.Properties?.Title }, Formatting.Indented));
                return Task.FromResult(new Spreadsheet { Properties = body.Properties, SpreadsheetId = id, SpreadsheetUrl = new Uri(Path.GetFullPath(path)).AbsoluteUri });
            }
        }

        public class ValuesResource
        {
            private readonly string folder;

            internal ValuesResource(string folder)
            {
                this.folder = folder;
            }

            public UpdateRequest Update(ValueRange body, string spreadsheetId, string range)
            {
                return new UpdateRequest(Path.Combine(folder, spreadsheetId + ".json"), body, range);
            }

            public class UpdateRequest
            {
                private readonly string path;
                private readonly ValueRange body;
                private readonly string range;

                internal UpdateRequest(string path, ValueRange body, string range)
                {
                    this.path = path;
                    this.body = body;
                    this.range = range;
                }

                public enum ValueInputOptionEnum
                {
                    USERENTERED,
                }

                public ValueInputOptionEnum? ValueInputOption { get; set; }

                /// <summary>Writes the values from the range's first cell ("B3", "Sheet1!B3:D9") on, in place;
                /// other cells keep their values, and a null value leaves its cell as it is, as in Sheets.
                /// The text is kept as given.</summary>
                public Task ExecuteAsync()
                {
                    if (ValueInputOption == null)
                        throw new InvalidOperationException("'valueInputOption' is required but not specified");
                    // Only the range's first cell is read and its end is ignored, so values beyond
                    // it are still written, where the real API rejects values that fall outside
                    // the given range.
                    Match start = Regex.Match(range, @"^(?:.*!)?([A-Za-z]+)([0-9]+)");
                    if (!start.Success)
                        throw new ArgumentException("Unable to parse range: " + range);
                    int firstColumn = 0;
                    foreach (char letter in start.Groups[1].Value.ToUpperInvariant())
                        firstColumn = firstColumn * 26 + letter - 'A' + 1;
                    firstColumn--;
                    int firstRow = int.Parse(start.Groups[2].Value) - 1;
                    // An id with no file throws FileNotFoundException here, where the real service
                    // answers with a not-found error from the API.
                    var sheet = JsonConvert.DeserializeObject<SheetFile>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    for (int r = 0; r < body.Values.Count; r++)
                    {
                        while (sheet.Values.Count <= firstRow + r)
                            sheet.Values.Add(new List<object>());
                        List<object> cells = sheet.Values[firstRow + r];
                        for (int c = 0; c < body.Values[r].Count; c++)
                        {
                            while (cells.Count <= firstColumn + c)
                                cells.Add("");
                            if (body.Values[r][c] != null)
                                cells[firstColumn + c] = body.Values[r][c];
                        }
                    }
                    File.WriteAllText(path, JsonConvert.SerializeObject(sheet, Formatting.Indented));
                    return Task.CompletedTask;
                }
            }
        }
    }
}

namespace Google.Apis.Sheets.v4.Data
{
    public class Spreadsheet
    {
        public SpreadsheetProperties Properties { get; set; }

        public string SpreadsheetId { get; set; }

        public string SpreadsheetUrl { get; set; }
    }

    public class SpreadsheetProperties
    {
        public string Title { get; set; }
    }

    public class ValueRange
    {
        public IList<IList<object>> Values { get; set; }
    }

    public class BatchUpdateSpreadsheetRequest
    {
        public IList<Request> Requests { get; set; }
    }

    public class Request
    {
        public UpdateSheetPropertiesRequest UpdateSheetProperties { get; set; }
    }

    public class UpdateSheetPropertiesRequest
    {
        public SheetProperties Properties { get; set; }

        public string Fields { get; set; }
    }

    public class SheetProperties
    {
        public GridProperties GridProperties { get; set; }
    }

    public class GridProperties
    {
        public int? FrozenRowCount { get; set; }
    }
}
