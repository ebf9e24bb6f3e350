using System.Collections.Generic;

namespace API.Models.DTO
{
    /// <summary>
    /// A variant of a dish, as the backend API sends it, plus the quantity being ordered.
    /// </summary>
    public class ChiTietMonAnDTO
    {
        public int MonAnId { get; set; }
        public string Ten { get; set; }
        public string KichCo { get; set; }
        public string NguyenLieu { get; set; }
        public string LoaiVi { get; set; }
        public decimal Gia { get; set; }
        // The stock count.
        public int Soluong { get; set; }
        public bool TrangThai { get; set; }
        public List<HinhAnhDTO> DanhSachAnh { get; set; }

        // The quantity being ordered. It is not sent by the API and starts at 1.
        public int SoLuongDat { get; set; } = 1;
    }
}
