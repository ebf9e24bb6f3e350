/*
 * Fetches all dish variants by passing the relative endpoint ChiTietMonAn to IApiService, which
 * reads the JSON answer into a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using API.Models.DTO;
using Admin.Service.IService;

namespace Admin.Service
{
    public class ChiTietMonAnService : IChiTietMonAnService
    {
        private readonly IApiService _apiService;

        public ChiTietMonAnService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public Task<List<ChiTietMonAnDTO>> GetAll() => _apiService.GetAsync<List<ChiTietMonAnDTO>>("ChiTietMonAn");
    }
}
