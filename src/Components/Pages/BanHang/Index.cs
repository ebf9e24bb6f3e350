/*
 * Keeps an in-memory order for the sales page. The button sets a flag that renders ProductSelect
 * with Visible true. ProductSelect reports a chosen variant through OnAddProduct, and AddProduct
 * appends a line that the table shows on the next render. OnClose clears the flag again. The order
 * lives only in this component instance, so it is gone once the instance is disposed.
 */
using System.Collections.Generic;
using API.Models.DTO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Admin.Components.Pages.BanHang
{
    /// <summary>
    /// The sales page. It opens the product pop-up and lists what the pop-up adds to the current
    /// order.
    /// </summary>
    [Route("/")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Passed to ProductSelect as Visible on every render. Only the button and the OnClose
        /// callback change it.
        /// </summary>
        private bool showProductSelect;

        // Each line keeps the variant as it was when Thêm was pressed.
        private readonly List<(string Ten, string LoaiVi, int SoLuong, decimal ThanhTien)> order = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "add-btn");
            // An EventCallback created with this as receiver re-renders this component after the
            // lambda runs, which pushes Visible true down to ProductSelect.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showProductSelect = true));
            builder.AddContent(3, "Chọn món");
            builder.CloseElement();

            builder.OpenElement(4, "table");
            builder.AddAttribute(5, "class", "order-list");
            builder.AddMarkupContent(6, "<tr><th>Món</th><th>Loại Vị</th><th>Số lượng</th><th>Thành tiền</th></tr>");
            // Sequence numbers 7 to 15 repeat for every row, and rows are matched by position.
            // Since lines are only appended, earlier rows keep their place.
            foreach (var line in order)
            {
                builder.OpenElement(7, "tr");
                builder.OpenElement(8, "td");
                builder.AddContent(9, line.Ten);
                builder.CloseElement();
                builder.OpenElement(10, "td");
                builder.AddContent(11, line.LoaiVi);
                builder.CloseElement();
                builder.OpenElement(12, "td");
                builder.AddContent(13, line.SoLuong);
                builder.CloseElement();
                builder.OpenElement(14, "td");
                // N0 formats with group separators and no decimals in the current culture. For
                // example, 60000 under the invariant culture shows as "60,000 VND".
                builder.AddContent(15, $"{line.ThanhTien:N0} VND");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<ProductSelect>(16);
            builder.AddAttribute(17, "Visible", showProductSelect);
            builder.AddAttribute(18, "OnAddProduct", EventCallback.Factory.Create<ChiTietMonAnDTO>(this, AddProduct));
            builder.AddAttribute(19, "OnClose", EventCallback.Factory.Create(this, () => showProductSelect = false));
            builder.CloseComponent();
        }

        private void AddProduct(ChiTietMonAnDTO item)
        {
            // The line total is price times quantity, fixed at add time. For example, Gia 30000
            // with SoLuongDat 2 stores 60000. Adding the same variant again appends a second line
            // rather than merging.
            order.Add((item.Ten, item.LoaiVi, item.SoLuongDat, item.Gia * item.SoLuongDat));
        }
    }
}
