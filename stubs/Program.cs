// Entry of the stand-ins: `dotnet run --project stubs -- <name> <port>` serves one of them.
namespace track.stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("usage: track.stubs <stand-in> <port> (no stand-in is served yet)");
            return 2;
        }
    }
}
