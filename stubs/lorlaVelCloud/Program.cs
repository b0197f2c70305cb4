// Stands in for the lorlaVel cloud services. Start: dotnet lorlaVelCloud.dll --urls http://127.0.0.1:PORT
// One singleton state object per area and one Map line per route file.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSingleton<LoggerState>();
builder.Services.AddSingleton<KeyState>();
builder.Services.AddSingleton<LoyaltyState>();
builder.Services.AddSingleton<GridState>();
builder.Services.AddSingleton<PaymentLedger>();
var app = builder.Build();
Discovery.MapDiscovery(app);
LoggerRoutes.MapLogger(app);
Provisioning.MapProvisioning(app);
LoyaltyRoutes.MapLoyalty(app);
PosPages.MapPosPages(app);
PaymentEngineRoutes.MapPaymentEngine(app);
GridRoutes.MapGrid(app);
app.Run();
