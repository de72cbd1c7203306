//Stand-in for the key system's licence server, which can't be had here.
//It serves the program's info and refuses every licence request: it holds no accounts and grants nothing.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);

app.MapPost("/", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    string type = form["type"];

    //The program's info, from --Version and --Freemode
    if (type == "start")
    {
        return Results.Json(new { result = "success", version = app.Configuration["Version"] ?? "1.0", freemode = app.Configuration["Freemode"] ?? "Disabled" });
    }

    //Login, register, redeem and log are always refused
    return Results.Json(new { result = "refused", message = $"The licence server refused {type} for {form["username"]}." });
});

app.Run();
