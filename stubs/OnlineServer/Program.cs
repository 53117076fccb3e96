// Plain stand-in for the telematics (Online) server, which can't be had here. Built on the
// project's own ServerSocket (001) and the Online packet classes (003), which assemble and parse
// every packet; all it sends is computed from the data folder.
//
// Start:  mono OnlineServer.exe --port P --login L --password W --data DIR
//         (listens on 127.0.0.1:P and accepts the credentials L/W; runs until killed)
// In-process:  Server s = OnlineServer.Program.Start(args); ... s.Stop();
//
// Data folder: one file per tracker, DIR/<tracker id>.txt, the id being the tracker's 4-character
// short id (e.g. 0001.txt). One item per line; '#' starts a comment:
//   record <server packet id> <hex>   a record the server holds (the 64-byte record, 128 hex digits)
//   online <server packet id> <hex>   the same, and it is pushed online after login
//   answer <hex>                      the A1 frame the tracker gives to its next command (in turn)
//   answer error                      its next command fails (answer code 1, no frame)
// The last packet id the server holds is the largest id over all files (0 when there is none).
// A query (tracker, from, to) gets the tracker's records with from <= id <= to. A command with no
// answer left gets an empty answer (code 0) as a plain delivery receipt. After login the online
// records (one PacketInfo per tracker) are pushed once the client has sent nothing for 1 s, and
// again after each such pause until the client acknowledges them with PacketAckExCl.
using System;
using System.Threading;

namespace OnlineServer
{
    /// <summary>
    /// Console start of the stand-in server: reads the command line and runs the server.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                Start(args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine("Usage: mono OnlineServer.exe --port P --login L --password W --data DIR");
                return 1;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Starts the server with the given command line and returns it running.
        /// </summary>
        public static Server Start(string[] args)
        {
            string port = null, login = null, password = null, data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = args[i + 1]; break;
                    case "--login": login = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            if (port == null || login == null || password == null || data == null)
                throw new ArgumentException("--port, --login, --password and --data are required.");
            return new Server(int.Parse(port), login, password, data);
        }
    }
}
