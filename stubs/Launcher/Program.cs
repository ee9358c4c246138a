// The phone stand-in's launcher: starts the Android head's launcher activity as Android would, with
// the intent extras given on the command line (such as article_id=ID), then reads one command a line
// from standard input and prints the screen after each.
using System;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var output = Console.Out;
            var phone = new Phone.Phone();
            var activity = Phone.Phone.LauncherActivity(typeof(IndustryReferences.Droid.MainActivity).Assembly);
            output.Write(phone.Start(activity, args));
            string line;
            while (!phone.HasQuit && (line = Console.ReadLine()) != null)
            {
                output.WriteLine("> " + line);
                output.Write(phone.Send(line));
            }
            if (!phone.HasQuit)
                output.Write(phone.Send("quit"));
        }
    }
}
