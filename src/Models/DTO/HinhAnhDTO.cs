namespace API.Models.DTO
{
    /// <summary>
    /// An image of a dish variant.
    /// </summary>
    public class HinhAnhDTO
    {
        public string DuongDan { get; set; }
    }
}
