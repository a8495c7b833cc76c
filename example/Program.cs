using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// The start: loads the game's scene on the engine stand-in and plays it with the commands read
    /// from standard input, one a line, until the input ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] _args)
        {
            bool editor = false;
            bool offline = false;
            int seed = 0;
            string data = Path.Combine(Path.GetTempPath(), "cannonrun-" + Guid.NewGuid().ToString("N"));

            for (int i = 0; i < _args.Length; i++)
            {
                switch (_args[i])
                {
                    case "--editor":
                        editor = true;
                        break;
                    case "--offline":
                        offline = true;
                        break;
                    case "--data":
                        data = _args[++i];
                        break;
                    case "--seed":
                        seed = int.Parse(_args[++i]);
                        break;
                    default:
                        Console.Error.WriteLine("usage: [--editor] [--data DIR] [--seed N] [--offline] < commands");
                        return 2;
                }
            }

            var session = new Session(data, seed, editor, offline);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = session.Execute(line);
                if (output.Length > 0)
                {
                    Console.Write(output);
                }
                if (session.Quit)
                {
                    break;
                }
            }
            return 0;
        }
    }
}
