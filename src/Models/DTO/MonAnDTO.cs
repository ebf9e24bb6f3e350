namespace API.Models.DTO
{
    /// <summary>
    /// A dish. Its variants point at it through ChiTietMonAnDTO.MonAnId.
    /// </summary>
    public class MonAnDTO
    {
        public int Id { get; set; }
        public bool TrangThai { get; set; }
    }
}
