/*
 * Starts the application by passing the command-line arguments to SingleInstanceApplication.Run.
 */
namespace HostScanner
{
    using System;

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            new SingleInstanceApplication().Run(args);
        }
    }
}
