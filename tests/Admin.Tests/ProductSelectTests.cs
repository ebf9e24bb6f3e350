/*
 * Each test renders ProductSelect with the production ApiService and ChiTietMonAnService over a
 * fake HTTP handler. It drives the component through DOM events and checks the markup, the
 * callbacks recorded in events and added, and the Swal.fire calls recorded by bUnit's JS interop.
 * Tests needing other data pass their own JSON to RenderSelect. Services must be registered before
 * rendering, so each test calls RenderSelect once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using API.Models.DTO;
using Admin.Components.Pages.BanHang;
using Admin.Service;
using Admin.Service.IService;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// ProductSelect with the real services, registered as Program.cs registers them. Their
    /// HttpClient is answered by ApiHandler with the JSON that each test gives.
    /// </summary>
    public class ProductSelectTests : BunitContext
    {
        /// <summary>
        /// Dish 1 is active and dish 2 is inactive. No dish 9 exists, so a variant pointing at 9
        /// has no dish.
        /// </summary>
        private const string MonAn = """[{ "Id": 1, "TrangThai": true }, { "Id": 2, "TrangThai": false }]""";

        // Bún chả comes first so that the options must be sorted. The last four match the first
        // filters but are left out: no stock, an inactive variant, an inactive dish, a missing dish.
        private const string ChiTietMonAn = """
            [
              { "MonAnId": 1, "Ten": "Bún chả", "KichCo": "Nhỏ", "NguyenLieu": "Bún", "LoaiVi": "Ngọt", "Gia": 35000, "Soluong": 4, "TrangThai": true, "DanhSachAnh": [] },
              { "MonAnId": 1, "Ten": "Phở bò", "KichCo": "Lớn", "NguyenLieu": "Bánh phở", "LoaiVi": "Cay", "Gia": 30000, "Soluong": 2, "TrangThai": true, "DanhSachAnh": [{ "DuongDan": "pho.jpg" }] },
              { "MonAnId": 1, "Ten": "Phở gà", "KichCo": "Lớn", "NguyenLieu": "Bánh phở", "LoaiVi": "Cay", "Gia": 25000, "Soluong": 5, "TrangThai": true },
              { "MonAnId": 1, "Ten": "Cơm", "KichCo": " ", "LoaiVi": "", "Gia": 20000, "Soluong": 3, "TrangThai": true },
              { "MonAnId": 1, "Ten": "Hết hàng", "KichCo": "Lớn", "NguyenLieu": "Bánh phở", "LoaiVi": "Cay", "Soluong": 0, "TrangThai": true },
              { "MonAnId": 1, "Ten": "Ngừng bán", "KichCo": "Lớn", "NguyenLieu": "Bánh phở", "LoaiVi": "Cay", "Soluong": 9, "TrangThai": false },
              { "MonAnId": 2, "Ten": "Món đã tắt", "KichCo": "Lớn", "NguyenLieu": "Bánh phở", "LoaiVi": "Cay", "Soluong": 9, "TrangThai": true },
              { "MonAnId": 9, "Ten": "Không có món", "KichCo": "Lớn", "NguyenLieu": "Bánh phở", "LoaiVi": "Cay", "Soluong": 9, "TrangThai": true }
            ]
            """;

        /// <summary>
        /// Expected both when filters match nothing and when either list from the API is null.
        /// </summary>
        private const string EmptyNotice = "Không có sản phẩm nào phù hợp.";

        /// <summary>
        /// Callbacks are recorded as strings so a test can check that add comes before close.
        /// </summary>
        private readonly List<string> events = new();
        private readonly List<ChiTietMonAnDTO> added = new();

        public ProductSelectTests()
        {
            // Prices are formatted per the current culture. Fixing the invariant culture makes
            // 30000 render as "30,000" on any machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // bUnit's JS interop is strict by default, so an unplanned Swal.fire would throw. This
            // setup lets toasts succeed and records them for ToastTitles.
            JSInterop.SetupVoid("Swal.fire").SetVoidResult();
        }

        private IRenderedComponent<ProductSelect> RenderSelect(string chiTietMonAn = ChiTietMonAn, string monAn = MonAn, bool visible = true)
        {
            // The trailing slash on the base address makes ChiTietMonAn resolve to
            // /api/ChiTietMonAn, the path ApiHandler matches. Without it, the last segment would
            // be replaced.
            Services.AddHttpClient<IApiService, ApiService>(client => client.BaseAddress = new Uri("http://api.test/api/"))
                .ConfigurePrimaryHttpMessageHandler(() => new ApiHandler(monAn, chiTietMonAn));
            Services.AddScoped<IChiTietMonAnService, ChiTietMonAnService>();
            return Render<ProductSelect>(ps => ps
                .Add(p => p.Visible, visible)
                .Add(p => p.OnAddProduct, item => { events.Add("add"); added.Add(item); })
                .Add(p => p.OnClose, () => events.Add("close")));
        }

        /// <summary>
        /// Titles come back in render order, so one assertion checks both which variants show and
        /// how they are sorted.
        /// </summary>
        private static string[] Titles(IRenderedComponent<ProductSelect> cut) =>
            cut.FindAll(".product-title").Select(e => e.TextContent).ToArray();

        // Find and click run in one dispatch, so that no render comes between them. ChangeQty is
        // async void and can leave a render pending.
        private static void ClickQty(IRenderedComponent<ProductSelect> cut, string name, string sign) =>
            cut.InvokeAsync(() => cut.FindAll(".product-select-item").Single(i => i.QuerySelector("img").GetAttribute("alt") == name)
                .QuerySelectorAll(".order-qty button").Single(b => b.TextContent == sign).Click()).GetAwaiter().GetResult();

        /// <summary>
        /// The argument's type isn't known here, so title is read by reflection. Toasts come back
        /// in call order.
        /// </summary>
        private string[] ToastTitles() =>
            JSInterop.Invocations["Swal.fire"].Select(i => (string)i.Arguments[0].GetType().GetProperty("title").GetValue(i.Arguments[0])).ToArray();

        [Fact]
        public void Open_ShowsOfferedVariantsUnderTheirDishName()
        {
            var cut = RenderSelect();

            // The four left-out variants match the first filters, so they would show as titles.
            Assert.Equal(new[] { "Phở bò", "Phở gà" }, Titles(cut));
            // Find takes the first item, Phở bò at 30000 with quantity 1, so its total equals its
            // price.
            var item = cut.Find(".product-select-item");
            Assert.Equal("Cay", item.QuerySelector(".order-size strong").TextContent);
            Assert.Equal("30,000 VND", item.QuerySelector(".order-price strong").TextContent);
            Assert.Equal("1", item.QuerySelector("input").GetAttribute("value"));
            Assert.Equal("30,000 VND", item.QuerySelector(".order-total").TextContent);
            // A variant without an image gets an empty src.
            Assert.Equal(new[] { "pho.jpg", "" }, cut.FindAll("img").Select(i => i.GetAttribute("src")).ToArray());
        }

        [Fact]
        public void FilterAndSearch_NarrowTheList()
        {
            var cut = RenderSelect();

            // The search ignores case: "GÀ" matches Phở gà.
            cut.Find(".filter-input").Input("GÀ");
            Assert.Equal(new[] { "Phở gà" }, Titles(cut));

            // Selects are size, ingredient and flavor, in that order. Size Nhỏ combined with the
            // "GÀ" search leaves nothing.
            cut.FindAll("select")[0].Change("Nhỏ");
            Assert.Empty(Titles(cut));
            Assert.Equal(EmptyNotice, cut.Find(".empty-notice").TextContent);

            // Bún chả was hidden only by the initial selections. With the search cleared and its
            // own values picked, it shows alone.
            cut.Find(".filter-input").Input("");
            cut.FindAll("select")[1].Change("Bún");
            cut.FindAll("select")[2].Change("Ngọt");
            Assert.Equal(new[] { "Bún chả" }, Titles(cut));
        }

        [Fact]
        public void PlusAndMinus_ChangeQuantityAndLineTotal()
        {
            var cut = RenderSelect();

            // Phở gà sorts second, hence index 1 below. 25000 × 3 gives 75,000.
            ClickQty(cut, "Phở gà", "+");
            ClickQty(cut, "Phở gà", "+");
            Assert.Equal("3", cut.FindAll(".order-qty input")[1].GetAttribute("value"));
            Assert.Equal("75,000 VND", cut.FindAll(".order-total")[1].TextContent);

            // 25000 × 2 gives 50,000. Staying within 1 and the stock of 5 raises no toast.
            ClickQty(cut, "Phở gà", "-");
            Assert.Equal("2", cut.FindAll(".order-qty input")[1].GetAttribute("value"));
            Assert.Equal("50,000 VND", cut.FindAll(".order-total")[1].TextContent);
            JSInterop.VerifyNotInvoke("Swal.fire");
        }

        [Fact]
        public void Add_HandsVariantWithQuantityThenCloses()
        {
            var cut = RenderSelect();

            ClickQty(cut, "Phở bò", "+");
            // Runs through InvokeAsync for the same single-dispatch reason as ClickQty. Index 0 is
            // Phở bò's button.
            cut.InvokeAsync(() => cut.FindAll(".add-btn")[0].Click()).GetAwaiter().GetResult();

            // OnAddProduct fires before OnClose and carries SoLuongDat already raised to 2.
            Assert.Equal(new[] { "add", "close" }, events);
            Assert.Equal("Phở bò", added.Single().Ten);
            Assert.Equal(2, added.Single().SoLuongDat);
        }

        [Fact]
        public void Close_ClosesWithoutAdding()
        {
            var cut = RenderSelect();

            cut.Find(".close-customer-select").Click();

            Assert.Equal(new[] { "close" }, events);
        }

        /// <summary>
        /// A JSON body of null makes GetFromJsonAsync return null. Either null list is expected to
        /// show the empty notice.
        /// </summary>
        [Theory]
        [InlineData("null", MonAn)]
        [InlineData(ChiTietMonAn, "null")]
        public void NullListFromApi_ShowsEmptyNotice(string chiTietMonAn, string monAn)
        {
            var cut = RenderSelect(chiTietMonAn, monAn);

            Assert.Empty(cut.FindAll(".product-select-item"));
            Assert.Equal(EmptyNotice, cut.Find(".empty-notice").TextContent);
        }

        [Fact]
        public void FilterOptions_AreDistinctSortedWithoutBlanks_AndStartOnTheFirst()
        {
            var cut = RenderSelect();

            var selects = cut.FindAll("select");
            Assert.Equal(new[] { "Lớn", "Nhỏ" }, selects[0].QuerySelectorAll("option").Select(o => o.TextContent).ToArray());
            Assert.Equal(new[] { "Bánh phở", "Bún" }, selects[1].QuerySelectorAll("option").Select(o => o.TextContent).ToArray());
            Assert.Equal(new[] { "Cay", "Ngọt" }, selects[2].QuerySelectorAll("option").Select(o => o.TextContent).ToArray());
            // Each select starts on its first sorted option, which is why only Lớn, Bánh phở and
            // Cay variants show on open. Cơm's blank size, empty flavor and missing ingredient
            // never become options.
            Assert.Equal(new[] { "Lớn", "Bánh phở", "Cay" }, selects.Select(s => s.GetAttribute("value")).ToArray());
        }

        [Fact]
        public void Search_LeavesOutVariantWithoutName()
        {
            // These variants have no size, ingredient or flavor, and both still show. The nameless
            // one must drop out of the search rather than match.
            var cut = RenderSelect("""
                [{ "MonAnId": 1, "Ten": "Phở bò", "Soluong": 1, "TrangThai": true },
                 { "MonAnId": 1, "Soluong": 1, "TrangThai": true }]
                """);
            Assert.Equal(2, cut.FindAll(".product-select-item").Count);

            cut.Find(".filter-input").Input("p");

            Assert.Equal(new[] { "Phở bò" }, Titles(cut));
        }

        [Fact]
        public void QuantityBounds_GiveTheirToast_AndKeepTheQuantity()
        {
            var cut = RenderSelect();

            // Minus at 1 keeps 1 and gives the lower-bound toast. Phở bò has stock 2, so the
            // second plus hits the upper bound.
            ClickQty(cut, "Phở bò", "-");
            Assert.Equal("1", cut.Find(".order-qty input").GetAttribute("value"));

            ClickQty(cut, "Phở bò", "+");
            ClickQty(cut, "Phở bò", "+");
            Assert.Equal("2", cut.Find(".order-qty input").GetAttribute("value"));
            Assert.Equal(new[] { "Không thể giảm dưới 1", "Số lượng tối đa đã đạt" }, ToastTitles());
        }

        [Fact]
        public void Hidden_RendersNothing_UntilVisible()
        {
            // While hidden, the component renders no markup at all.
            var cut = RenderSelect(visible: false);
            Assert.Equal("", cut.Markup);

            // Only Visible changes, and the same data then shows.
            cut.Render(ps => ps.Add(p => p.Visible, true));

            Assert.Equal(new[] { "Phở bò", "Phở gà" }, Titles(cut));
        }

        /// <summary>
        /// Matches on path only. Any other path throws, so an unexpected request fails the test.
        /// </summary>
        private sealed class ApiHandler : HttpMessageHandler
        {
            private readonly string monAn;
            private readonly string chiTietMonAn;

            public ApiHandler(string monAn, string chiTietMonAn)
            {
                this.monAn = monAn;
                this.chiTietMonAn = chiTietMonAn;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                string json = request.RequestUri.AbsolutePath switch
                {
                    "/api/MonAn" => monAn,
                    "/api/ChiTietMonAn" => chiTietMonAn,
                    _ => throw new InvalidOperationException(request.RequestUri.ToString())
                };
                // Each known path answers 200 with the JSON the test gave, including a literal
                // null.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
            }
        }
    }
}
