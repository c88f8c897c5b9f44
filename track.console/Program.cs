// The start of time.track (not usable yet: LogicContext and the database stand-in have not landed).
namespace track.console
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("time.track: the start is not usable yet");
            return 2;
        }
    }
}
