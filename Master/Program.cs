using Master;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddMaster(builder.Configuration);

var app = builder.Build();
app.Logger.LogInformation("Master is up");
await app.RunAsync();
