using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DORVOLIO.API
{
    /// <summary>
    /// Calls the web APIs that the till uses.
    /// </summary>
    public class AppResService
    {
        private readonly HttpClient _client;

        public AppResService(HttpClient client)
        {
            _client = client ?? new HttpClient();
        }

        /// <summary>
        /// Sends data with the method and its content type, the token in the named header, and
        /// returns the answer's text.
        /// </summary>
        public async Task<string> fetch(string url, string data, string method, string contentType, string tokenHeader, string token)
        {
            using var request = new HttpRequestMessage(new HttpMethod(method), url)
            {
                Content = new StringContent(data ?? "", Encoding.UTF8, contentType)
            };
            request.Headers.TryAddWithoutValidation(tokenHeader, token);
            using var response = await _client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }
    }
}
