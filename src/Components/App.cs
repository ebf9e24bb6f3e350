/*
 * Renders the whole HTML document from code. The head carries the stylesheet and a base href of
 * "/". The body holds a Router, which looks up the page for the current URL among this assembly's
 * routed components and renders it in interactive server mode. The Blazor and sweetalert2 scripts
 * follow the router.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace Admin.Components
{
    /// <summary>
    /// The root component. It writes the document and routes to the pages, each rendered
    /// interactively on the server.
    /// </summary>
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are literals tied to each call site. The renderer diffs by them, so
            // they must stay constant and unique within this method.
            builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n");
            builder.OpenElement(1, "html");
            builder.AddAttribute(2, "lang", "vi");
            builder.AddMarkupContent(3, "<head><meta charset=\"utf-8\" /><base href=\"/\" /><title>Admin</title><link rel=\"stylesheet\" href=\"app.css\" /></head>");
            builder.OpenElement(4, "body");
            builder.OpenComponent<Router>(5);
            builder.AddAttribute(6, "AppAssembly", typeof(App).Assembly);
            builder.AddAttribute(7, "Found", (RenderFragment<RouteData>)(routeData => page =>
            {
                page.OpenComponent(8, routeData.PageType);
                // The render mode is attached to the routed page component, not to App itself. The
                // document shell therefore stays static and only the page becomes interactive.
                page.AddComponentRenderMode(RenderMode.InteractiveServer);
                page.CloseComponent();
            }));
            builder.CloseComponent();
            // blazor.web.js starts the server connection for interactive pages. sweetalert2
            // provides the Swal global that pages call through JS interop.
            builder.AddMarkupContent(9, "<script src=\"_framework/blazor.web.js\"></script><script src=\"lib/sweetalert2.all.min.js\"></script>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
