// Stand-in for the client program that asks SoftUpdateService for an update: sends its arguments
// as one line to the pipe "AlvorioSoftUpdateName" and prints the reply line (none: the service
// ended the connection without a reply).
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;

namespace PipeClient
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var pipe = new NamedPipeClientStream(".", "AlvorioSoftUpdateName", PipeDirection.InOut))
            {
                pipe.Connect(10000);
                var writer = new StreamWriter(pipe);
                writer.WriteLine(string.Join(" ", args.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a)));
                writer.Flush();
                Console.WriteLine(new StreamReader(pipe).ReadLine() ?? "(no reply)");
            }
        }
    }
}
