using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Admin.Service.IService;

namespace Admin.Service
{
    public class ApiService : IApiService
    {
        private readonly HttpClient _httpClient;

        // The HttpClient's BaseAddress is the backend API's address, the setting ApiBaseUrl.
        public ApiService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<T> GetAsync<T>(string endpoint) => _httpClient.GetFromJsonAsync<T>(endpoint);
    }
}
