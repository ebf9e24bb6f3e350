using System.Threading.Tasks;

namespace Admin.Service.IService
{
    public interface IApiService
    {
        /// <summary>
        /// GETs an endpoint of the backend API, relative to ApiBaseUrl, and reads its JSON into T.
        /// </summary>
        Task<T> GetAsync<T>(string endpoint);
    }
}
