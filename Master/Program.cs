/*
 * Builds the master app, awaits its service initialization, logs readiness, then runs it until
 * shutdown.
 */
using Master;

var app = MasterStartup.BuildMaster(args);
await app.Services.InitializeMasterAsync();
app.Logger.LogInformation("Master is up");
await app.RunAsync();
