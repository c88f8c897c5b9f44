// Entry of the stand-ins: `dotnet run --project stubs -- <sap|ai-login> <port> [data.json]` serves one until killed.
namespace track.stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3 || (args[0] != "sap" && args[0] != "ai-login")
                || !int.TryParse(args[1], out int port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: track.stubs <sap|ai-login> <port> [data.json]");
                return 2;
            }

            HttpStub stub = args[0] == "sap" ? SapWebServiceStub.Start(port) : AiLoginStub.Start(port);
            if (args.Length == 3)
            {
                stub.Load(args[2]);
            }

            Console.WriteLine($"{args[0]} stand-in serving at {stub.BaseUrl}");
            if (stub is SapWebServiceStub sap)
            {
                Console.WriteLine(string.Join(Environment.NewLine, SapWebServiceStub.Operations.Select(o => $"  {o}: {sap.Url(o)}")));
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
