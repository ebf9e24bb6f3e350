// A stand-in for the backend API, another program of the product that is not here. It answers
// GET api/MonAn and GET api/ChiTietMonAn with the records of data.json, read on each request.
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();

string dataFile = Path.Combine(app.Environment.ContentRootPath, "data.json");
IResult Records(string name) => Results.Text(JsonNode.Parse(File.ReadAllText(dataFile))[name].ToJsonString(), "application/json");

app.MapGet("api/MonAn", () => Records("MonAn"));
app.MapGet("api/ChiTietMonAn", () => Records("ChiTietMonAn"));

app.Run();
