using System;
using SearchEngineProcessLayer;

namespace SearchEngineProcessLayer
{
    static class Program
    {

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Runs the spectral-library search test and waits for a key so the console stays open.
            TestClasses.SearchingWithTornetoSpeclib.Search();

            Console.WriteLine("Press any key to quit!");
            Console.ReadKey();
        }
    }
}
