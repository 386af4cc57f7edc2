// Stand-in for the QLRS device's configuration port, not the radio itself: it reads what
// the configurator sends (stdin) and answers (stdout) as the device does on its serial line.
// It takes commands only after the magic key %QLRS_CFG%0; {ParSetInt NAME VALUE} and
// {ParSetStr NAME VALUE} store a value, {ParGetAll} answers them all, one line each, and
// {ParSave} writes them, in the same lines, to the file named by the first argument,
// from which it starts the next time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QlrsDevice
{
    static class Program
    {
        const string magicKey = "%QLRS_CFG%0";
        static readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        static void Main(string[] args)
        {
            string file = args[0];
            Stream output = Console.OpenStandardOutput();
            if (File.Exists(file))
                Execute(File.ReadAllText(file), output, file);

            Stream input = Console.OpenStandardInput();
            byte[] buffer = new byte[1024];
            string received = "";
            bool configMode = false;
            int count;
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                received += Encoding.ASCII.GetString(buffer, 0, count);
                if (!configMode)
                {
                    int key = received.IndexOf(magicKey);
                    if (key < 0)
                    {
                        //keep only what may be the start of a key
                        received = received.Substring(Math.Max(0, received.Length - magicKey.Length));
                        continue;
                    }
                    configMode = true;
                    received = received.Substring(key + magicKey.Length);
                }
                received = Execute(received, output, file);
            }
        }

        //runs each whole {...} command in text, returns what follows the last one
        static string Execute(string text, Stream output, string file)
        {
            int end;
            while ((end = text.IndexOf('}')) >= 0)
            {
                int start = text.LastIndexOf('{', end);
                if (start >= 0)
                    Command(text.Substring(start + 1, end - start - 1), output, file);
                text = text.Substring(end + 1);
            }
            return text;
        }

        static void Command(string cmd, Stream output, string file)
        {
            string[] words = cmd.Split(' ');
            if ((words[0] == "ParSetInt" || words[0] == "ParSetStr") && words.Length > 2)
            {
                settings[words[1]] = "{" + cmd + "}\r\n";
            }
            else if (cmd == "ParGetAll")
            {
                byte[] answer = Encoding.ASCII.GetBytes(string.Concat(settings.Values));
                output.Write(answer, 0, answer.Length);
                output.Flush();
            }
            else if (cmd == "ParSave")
            {
                File.WriteAllText(file, string.Concat(settings.Values));
            }
        }
    }
}
