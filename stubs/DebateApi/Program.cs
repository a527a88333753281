// Stand-in for the debate API, as a program: listens on 127.0.0.1 (port from the first argument, else 5080) until killed.
using DebateApi;

var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using var server = new DebateApiServer();
server.Start(port);
Console.WriteLine($"Debate API stand-in listening on 127.0.0.1:{server.Port}");
await Task.Delay(Timeout.Infinite);
