// Stand-in for Google's sign-in library (Google.Apis.Auth, Google.Apis.Core): no network access.
// Sign-in asks no one and answers a credential for the local user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Util.Store;
using Newtonsoft.Json;

namespace Google.Apis.Auth.OAuth2
{
    /// <summary>The client id and secret of an "installed" or "web" section of a client-secrets file.</summary>
    public class ClientSecrets
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }
    }

    /// <summary>A client-secrets JSON file: {"installed": {"client_id": ..., "client_secret": ...}} or "web".</summary>
    public class GoogleClientSecrets
    {
        [JsonProperty("installed")]
        private ClientSecrets Installed { get; set; }

        [JsonProperty("web")]
        private ClientSecrets Web { get; set; }

        public ClientSecrets Secrets
        {
            get
            {
                if (Installed == null && Web == null)
                    throw new InvalidOperationException("At least one client secrets (Installed or Web) should be set");
                return Installed ?? Web;
            }
        }

        /// <summary>Reads the file; text that is not JSON of this shape throws as Newtonsoft.Json does.</summary>
        public static GoogleClientSecrets FromStream(Stream stream)
        {
            using (var reader = new JsonTextReader(new StreamReader(stream)))
                return JsonSerializer.CreateDefault().Deserialize<GoogleClientSecrets>(reader);
        }
    }

    public class UserCredential
    {
    }

    public static class GoogleWebAuthorizationBroker
    {
        public static Task<UserCredential> AuthorizeAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes, string user, CancellationToken taskCancellationToken, FileDataStore dataStore)
        {
            taskCancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new UserCredential());
        }
    }
}

namespace Google.Apis.Util.Store
{
    /// <summary>The folder where the real library caches tokens; it is made as the real one does.</summary>
    public class FileDataStore
    {
        public FileDataStore(string folder, bool fullPath = false)
        {
            Directory.CreateDirectory(fullPath ? folder : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder));
        }
    }
}
