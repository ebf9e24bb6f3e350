using System;
using Admin.Components;
using Admin.Service;
using Admin.Service.IService;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
// Blazor's scripts are served from the build's static web assets in every environment, not only Development.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
// ApiService calls the backend API at the address of the setting ApiBaseUrl.
builder.Services.AddHttpClient<IApiService, ApiService>(client => client.BaseAddress = new Uri(builder.Configuration["ApiBaseUrl"]));
builder.Services.AddScoped<IChiTietMonAnService, ChiTietMonAnService>();

var app = builder.Build();

app.UseStaticFiles();
app.UseAntiforgery();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
