// Stand-in for the phone that runs an app: "PhoneHost <app assembly>" starts the app, prints its
// page, then reads one command a line from standard input and prints the page after each.
using System;
using System.IO;
using System.Reflection;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PhoneHost <app assembly>");
                return 2;
            }

            var phone = Phone.Start(Assembly.LoadFrom(Path.GetFullPath(args[0])));
            Console.Write(phone.Screen());
            string command;
            while (phone.IsRunning && (command = Console.ReadLine()) != null)
            {
                if (command.Trim().Length > 0)
                {
                    Console.WriteLine("> " + command);
                    Console.Write(phone.Execute(command));
                }
            }

            return 0;
        }
    }
}
