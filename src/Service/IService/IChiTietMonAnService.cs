/*
 * Supplies the full list of dish variants from the backend.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using API.Models.DTO;

namespace Admin.Service.IService
{
    public interface IChiTietMonAnService
    {
        Task<List<ChiTietMonAnDTO>> GetAll();
    }
}
