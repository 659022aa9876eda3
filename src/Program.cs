/*
 * Builds the web host with buffered request bodies, WebSockets and controllers, serves the live
 * feed at /live.json, and hands each send or group request that the server raises on to the
 * radios.
 */
using ALVOTO.ZENMERA.TetraConnector.Radio;
using ALVOTO.ZENMERA.TetraConnector.TetraControl;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton<ILogger>(services => services.GetRequiredService<ILoggerFactory>().CreateLogger("TetraControl"));
builder.Services.AddSingleton<TetraControlServer>();
builder.Services.AddControllers();

var app = builder.Build();
// The actions read the body themselves, after MVC's form value providers have read it once.
app.Use((context, next) =>
{
	context.Request.EnableBuffering();
	return next();
});
app.UseWebSockets();
app.MapControllers();

var server = app.Services.GetRequiredService<TetraControlServer>();
app.Map("/live.json", server.AcceptAsync);
var radios = new TetraRadios(app.Services.GetRequiredService<ILogger<TetraRadios>>(), server);
// The server raises its events with ?.Invoke, so a request made while no handler is attached is
// dropped; these subscriptions must come before app.Run.
server.SendMessageRequested += (_, message) => radios.SendMessage(message);
server.ChangeGroupRequested += (_, request) => radios.ChangeGroup(request);

app.Run();
