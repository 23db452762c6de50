// Stand-in for the GSM gateway device (see Gateway.cs). Usage:
//   dotnet run --project stubs/GatewayStub -- [port=5038] [user=admin] [secret=admin] [spans=2]
// Each line typed on standard input, "<span> <sender> <text>", arrives at the logged-in clients
// as a received SMS.
using System;
using System.Threading;

namespace GatewayStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5038;
            string user = args.Length > 1 ? args[1] : "admin";
            string secret = args.Length > 2 ? args[2] : "admin";
            int spans = args.Length > 3 ? int.Parse(args[3]) : 2;

            var gateway = new Gateway(port, user, secret, spans, Console.Out);
            gateway.Start();
            Console.WriteLine("Gateway stand-in on 127.0.0.1:" + gateway.Port + ", user " + user + ", " + spans + " spans");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3) gateway.Deliver(parts[0], parts[1], parts[2]);
                else Console.WriteLine("Type: <span> <sender> <text>");
            }
            // Without standard input it serves until it is stopped.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
