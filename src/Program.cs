/*
 * Starts the self-hosted web server on the URL given as the first argument, or on localhost port
 * 8080, then blocks the main thread forever.
 */
using Nancy.Hosting.Self;
using System;
using System.Threading;

namespace Melmedex.EngineeringData
{
    class Program
    {
        static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://localhost:8080/";

            new NancyHost(new Uri(url)).Start();
            Console.WriteLine("Listening on " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
