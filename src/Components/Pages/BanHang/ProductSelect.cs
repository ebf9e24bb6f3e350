/*
 * Shows a modal list of orderable dish variants, grouped by dish name and narrowed by three
 * dropdown filters and a name search. The user adjusts a quantity per row and adds one variant to
 * the order through the parent's callbacks. OnInitializedAsync loads the data once: it fetches the
 * dish list, keeps only in-stock, active variants whose dish is also active, and builds the
 * dropdown options from those variants. Each render then re-applies IsMatchAllFilters to the
 * current selections. ChangeQty edits SoLuongDat on the shared DTO instance, and that same
 * instance is handed to OnAddProduct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using API.Models.DTO;
using Admin.Service.IService;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Admin.Components.Pages.BanHang
{
    /// <summary>
    /// Rendered only while the parent sets Visible to true, and closed only through the parent's
    /// handling of OnClose.
    /// </summary>
    public class ProductSelect : ComponentBase
    {
        /// <summary>
        /// Used only to call the page's global Swal.fire function, which shows toast messages from
        /// ChangeQty.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private IChiTietMonAnService GetChiTietMonAnService { get; set; }
        /// <summary>
        /// Supplies the dish list fetched from the "MonAn" endpoint. That list decides which
        /// variants are eligible.
        /// </summary>
        [Inject] private IApiService apiService { get; set; }

        /// <summary>
        /// Parent dishes. These are read only during initialization, to check that a variant's dish
        /// is active.
        /// </summary>
        private List<MonAnDTO> allProducts = new();
        /// <summary>
        /// Variants that passed the stock and active checks at load time. Every row in the list is
        /// drawn from these.
        /// </summary>
        private List<ChiTietMonAnDTO> Products = new();
        private string selectedDongGoi = string.Empty;
        private List<string> allDongGoi = new();

        /// <summary>
        /// An empty selection disables that filter. Initialization preselects the first option of
        /// each list, so filters are active from the first render.
        /// </summary>
        private string selectedKichCo = string.Empty;
        private string selectedNguyenLieu = string.Empty;
        private string selectedLoaiVi = string.Empty;
        /// <summary>
        /// Bound through oninput, so the list is filtered again on every keystroke rather than on
        /// blur.
        /// </summary>
        private string searchText = string.Empty;

        private List<string> allKichCo = new();
        private List<string> allNguyenLieu = new();
        private List<string> allLoaiVi = new();

        /// <summary>
        /// When false, nothing is rendered, but the component still exists and has already loaded
        /// its data.
        /// </summary>
        [Parameter] public bool Visible { get; set; }

        /// <summary>
        /// Receives the variant object itself, carrying the quantity the user chose in SoLuongDat.
        /// </summary>
        [Parameter] public EventCallback<ChiTietMonAnDTO> OnAddProduct { get; set; }

        [Parameter] public EventCallback OnClose { get; set; }

        /// <summary>
        /// Builds the markup by hand. Sequence numbers are fixed per source position, and rows
        /// produced in loops reuse the same numbers, which the renderer's diff relies on.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
            {
                return;
            }

            builder.AddMarkupContent(0, "<div class=\"customer-select-overlay\"></div>\r\n    ");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "product-select-box");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "product-select-list");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "filter-group");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "filter-item");
            builder.AddMarkupContent(9, "<label class=\"filter-label\">Kích Cỡ:</label>\r\n                    ");
            builder.OpenElement(10, "select");
            builder.AddAttribute(11, "class", "filter-select");
            builder.AddAttribute(12, "value", BindConverter.FormatValue(selectedKichCo));
            // The binder assigns the chosen string to selectedKichCo. The re-render that follows
            // the event then applies the new filter.
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, value => { selectedKichCo = value; }, selectedKichCo));
            // Marks the onchange binding as the one that updates "value", so the renderer keeps
            // the select element's DOM value in sync with the field.
            builder.SetUpdatesAttributeName("value");
            foreach (var kc in allKichCo)
            {
                builder.OpenElement(14, "option");
                builder.AddAttribute(15, "value", kc);
                builder.AddContent(16, kc);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n\r\n                ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "filter-item");
            builder.AddMarkupContent(20, "<label class=\"filter-label\">Nguyên Liệu:</label>\r\n                    ");
            builder.OpenElement(21, "select");
            builder.AddAttribute(22, "class", "filter-select");
            builder.AddAttribute(23, "value", BindConverter.FormatValue(selectedNguyenLieu));
            builder.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder(this, value => { selectedNguyenLieu = value; }, selectedNguyenLieu));
            builder.SetUpdatesAttributeName("value");
            foreach (var nl in allNguyenLieu)
            {
                builder.OpenElement(25, "option");
                builder.AddAttribute(26, "value", nl);
                builder.AddContent(27, nl);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n\r\n                ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "filter-item");
            builder.AddMarkupContent(31, "<label class=\"filter-label\">Loại Vị:</label>\r\n                    ");
            builder.OpenElement(32, "select");
            builder.AddAttribute(33, "class", "filter-select");
            builder.AddAttribute(34, "value", BindConverter.FormatValue(selectedLoaiVi));
            builder.AddAttribute(35, "onchange", EventCallback.Factory.CreateBinder(this, value => { selectedLoaiVi = value; }, selectedLoaiVi));
            builder.SetUpdatesAttributeName("value");
            foreach (var lv in allLoaiVi)
            {
                builder.OpenElement(36, "option");
                builder.AddAttribute(37, "value", lv);
                builder.AddContent(38, lv);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(39, "\r\n\r\n                ");

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "filter-item");
            builder.AddMarkupContent(42, "<label class=\"filter-label\">Tìm Kiếm:</label>\r\n                    ");
            builder.OpenElement(43, "input");
            builder.AddAttribute(44, "type", "text");
            builder.AddAttribute(45, "placeholder", "Nhập tên món ăn...");
            builder.AddAttribute(46, "class", "filter-input");
            builder.AddAttribute(47, "value", BindConverter.FormatValue(searchText));
            // Same binding pattern as the dropdowns, but on oninput so typing filters immediately.
            builder.AddAttribute(48, "oninput", EventCallback.Factory.CreateBinder(this, value => { searchText = value; }, searchText));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The filter runs twice, once here to decide whether anything matches and once for
            // grouping, and both runs read the current selection fields.
            if (Products.Where(p => IsMatchAllFilters(p)).Any())
            {
                // Groups keep the order in which names first appear in Products. For variants
                // named A, B, A, the result is group A with two rows, then group B with one.
                foreach (var group in Products.Where(p => IsMatchAllFilters(p)).GroupBy(p => p.Ten))
                {
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "product-group");
                    builder.OpenElement(51, "h4");
                    builder.AddAttribute(52, "class", "product-title");
                    builder.AddContent(53, group.Key);
                    builder.CloseElement();
                    foreach (var product in group)
                    {
                        builder.OpenElement(54, "div");
                        builder.AddAttribute(55, "class", "product-select-item");
                        builder.OpenElement(56, "img");
                        // Uses the path of the first image. An empty src is used when the image
                        // list is null or empty or the path is null.
                        builder.AddAttribute(57, "src", product.DanhSachAnh?.FirstOrDefault()?.DuongDan ?? "");
                        builder.AddAttribute(58, "class", "order-img");
                        builder.AddAttribute(59, "alt", product.Ten);
                        builder.CloseElement();
                        builder.AddMarkupContent(60, "\r\n                                ");

                        builder.OpenElement(61, "div");
                        builder.AddAttribute(62, "class", "item-info");
                        builder.OpenElement(63, "div");
                        builder.AddAttribute(64, "class", "order-size");
                        builder.AddMarkupContent(65, "Thể Loại: ");
                        builder.OpenElement(66, "strong");
                        builder.AddContent(67, product.LoaiVi);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(68, "\r\n                                    ");
                        builder.OpenElement(69, "div");
                        builder.AddAttribute(70, "class", "order-price");
                        builder.AddMarkupContent(71, "Giá: ");
                        builder.OpenElement(72, "strong");
                        builder.AddContent(73, FormatMoney(product.Gia));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(74, "\r\n                                ");

                        builder.OpenElement(75, "div");
                        builder.AddAttribute(76, "class", "order-qty");
                        builder.OpenElement(77, "button");
                        // Each loop iteration has its own product variable, so every button
                        // changes the quantity of its own row.
                        builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeQty(product, -1)));
                        builder.AddContent(79, "-");
                        builder.CloseElement();
                        builder.AddMarkupContent(80, "\r\n                                    ");
                        builder.OpenElement(81, "input");
                        builder.AddAttribute(82, "type", "number");
                        // Read-only display: the quantity changes only through the minus and plus
                        // buttons.
                        builder.AddAttribute(83, "value", product.SoLuongDat);
                        builder.AddAttribute(84, "readonly");
                        builder.CloseElement();
                        builder.AddMarkupContent(85, "\r\n                                    ");
                        builder.OpenElement(86, "button");
                        builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeQty(product, 1)));
                        builder.AddContent(88, "+");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(89, "\r\n                                ");

                        builder.OpenElement(90, "div");
                        builder.AddAttribute(91, "class", "order-total");
                        // Line total is price times chosen quantity. For example, 45000 × 3 =
                        // 135000, shown as "135,000 VND" under a culture with comma grouping.
                        builder.AddContent(92, FormatMoney(product.Gia * product.SoLuongDat));
                        builder.CloseElement();
                        builder.AddMarkupContent(93, "\r\n                                ");

                        builder.OpenElement(94, "button");
                        builder.AddAttribute(95, "class", "add-btn");
                        builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddToOrder(product)));
                        builder.AddMarkupContent(97, "Thêm");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            else
            {
                // Also shown when no variants loaded at all, since the earlier Any check is then
                // false.
                builder.AddMarkupContent(98, "<div class=\"empty-notice\">Không có sản phẩm nào phù hợp.</div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(99, "\r\n        ");

            builder.OpenElement(100, "button");
            builder.AddAttribute(101, "class", "close-customer-select");
            // Only raises OnClose; actually hiding the box depends on the parent changing Visible.
            builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(103, "Đóng");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once per component instance, whether or not it is visible. The two fetches run one
        /// after the other, and the filter lists depend on both.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // A null response becomes an empty list, which then excludes every variant in the next
            // step.
            var monAnList = await apiService.GetAsync<List<MonAnDTO>>("MonAn");
            allProducts = monAnList ?? new List<MonAnDTO>();

            var chiTietMonAnList = await GetChiTietMonAnService.GetAll();
            // A variant is kept only if it has stock of at least 1, is itself active, and has an
            // active dish with a matching Id. A null detail list yields an empty Products.
            Products = chiTietMonAnList
                        ?.Where(p =>
                            p.Soluong >= 1 &&
                            p.TrangThai == true &&
                            allProducts.FirstOrDefault(m => m.Id == p.MonAnId && m.TrangThai == true) != null)
                        .ToList() ?? new List<ChiTietMonAnDTO>();

            // Options are the distinct non-blank values present in Products, sorted with the
            // default string comparison, so only combinations that exist can be picked.
            allKichCo = Products.Select(p => p.KichCo).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().OrderBy(s => s).ToList();
            allNguyenLieu = Products.Select(p => p.NguyenLieu).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().OrderBy(s => s).ToList();
            allLoaiVi = Products.Select(p => p.LoaiVi).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().OrderBy(s => s).ToList();

            // The first sorted value becomes the initial filter. For example, with sizes ["L",
            // "M"], only L variants show until the user changes it. An empty list leaves "", which
            // disables that filter.
            selectedKichCo = allKichCo.FirstOrDefault() ?? "";
            selectedNguyenLieu = allNguyenLieu.FirstOrDefault() ?? "";
            selectedLoaiVi = allLoaiVi.FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Triggered from button lambdas that do not return its task, so StateHasChanged is called
        /// explicitly after a successful change.
        /// </summary>
        private async void ChangeQty(ChiTietMonAnDTO product, int delta)
        {
            // Lower bound is 1. With SoLuongDat = 1 and delta = -1, the toast shows and the
            // quantity stays 1.
            if (delta < 0 && product.SoLuongDat <= 1)
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    toast = true,
                    position = "top-end",
                    icon = "info",
                    title = "Không thể giảm dưới 1",
                    showConfirmButton = false,
                    timer = 2000
                });
                return;
            }

            // Upper bound is the stock in Soluong. With Soluong = 5 and SoLuongDat = 5, pressing
            // plus shows the toast and nothing changes.
            if (delta > 0 && product.SoLuongDat >= product.Soluong)
            {
                await JS.InvokeVoidAsync("Swal.fire", new
                {
                    toast = true,
                    position = "top-end",
                    icon = "info",
                    title = "Số lượng tối đa đã đạt",
                    showConfirmButton = false,
                    timer = 2000
                });
                return;
            }

            product.SoLuongDat += delta;
            // Every loaded variant has Soluong of at least 1, so the range [1, Soluong] passed to
            // Math.Clamp is valid.
            product.SoLuongDat = Math.Clamp(product.SoLuongDat, 1, product.Soluong);
            StateHasChanged();
        }

        /// <summary>
        /// The parent receives the item first and only then the close request, so it can record the
        /// item before hiding the box.
        /// </summary>
        private async Task AddToOrder(ChiTietMonAnDTO item)
        {
            await OnAddProduct.InvokeAsync(item);
            await OnClose.InvokeAsync();
        }

        private void Close() => OnClose.InvokeAsync();

        /// <summary>
        /// N0 rounds to a whole number and inserts the current culture's group separators. For
        /// example, 45000 becomes "45,000 VND" in en-US.
        /// </summary>
        private string FormatMoney(decimal amount)
        {
            return $"{amount:N0} VND";
        }

        /// <summary>
        /// A variant must pass all four tests. Each dropdown test passes when its selection is
        /// blank and otherwise needs exact equality. The search test is a case-insensitive
        /// substring match on Ten. For example, "pho" matches "Phở Bò" only if the characters
        /// compare equal, and a null Ten fails any non-blank search.
        /// </summary>
        private bool IsMatchAllFilters(ChiTietMonAnDTO p)
        {
            bool matchKichCo = string.IsNullOrWhiteSpace(selectedKichCo) || p.KichCo == selectedKichCo;
            bool matchNguyenLieu = string.IsNullOrWhiteSpace(selectedNguyenLieu) || p.NguyenLieu == selectedNguyenLieu;
            bool matchLoaiVi = string.IsNullOrWhiteSpace(selectedLoaiVi) || p.LoaiVi == selectedLoaiVi;
            bool matchSearch = string.IsNullOrWhiteSpace(searchText) || (p.Ten?.Contains(searchText, StringComparison.OrdinalIgnoreCase) ?? false);

            return matchKichCo && matchNguyenLieu && matchLoaiVi && matchSearch;
        }
    }
}
