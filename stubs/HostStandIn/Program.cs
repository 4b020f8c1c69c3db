// Stand-in for the host program (a meeting client), which can't be had here. It connects to the
// app's pipe as the host does, sends each line of standard input as one message (UTF-16 text
// ending in '\0') and prints every message that the app writes back. The host's licence check
// always refuses here: a line with the Pro message is never sent.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace HostStandIn
{
    class Program
    {
        static void Main()
        {
            using var pipe = new NamedPipeClientStream(".", "psexecsvc", PipeDirection.InOut);
            pipe.Connect();
            Console.WriteLine("connected to psexecsvc");
            new Thread(() => PrintReplies(pipe)) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Contains(" Pro: "))
                {
                    Console.WriteLine("refused: no Pro licence here, not sent: " + line);
                    continue;
                }
                byte[] bytes = Encoding.Unicode.GetBytes(line + '\0');
                pipe.Write(bytes, 0, bytes.Length);
                pipe.Flush();
                // On Linux the pipe is a byte stream: the pause keeps each message a read of its own.
                Thread.Sleep(300);
            }
            Thread.Sleep(1000);
        }

        static void PrintReplies(Stream pipe)
        {
            var reader = new StreamReader(pipe, Encoding.Unicode);
            var message = new StringBuilder();
            int c;
            while ((c = reader.Read()) != -1)
            {
                if (c == '\0')
                {
                    Console.WriteLine("app: " + message);
                    message.Clear();
                }
                else
                {
                    message.Append((char)c);
                }
            }
        }
    }
}
