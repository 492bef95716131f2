using System;
using System.Reflection;
using ProteomicsTools.Molecule;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Tests.ProgramStart", "Tests")]

namespace Tests
{
    /// <summary>
    /// The test run starts as the program does: the singleton that the program builds on its one
    /// thread at start is built before the test collections run side by side, so that no two of
    /// them build it at once. The other singletons are built by each test on its own folders.
    /// </summary>
    public class ProgramStart : XunitTestFramework
    {
        public ProgramStart(IMessageSink messageSink) : base(messageSink)
        {
            CommonFragmentLossTypesFactory.buildInstance();
        }

        /// <summary>
        /// Sets a singleton of the program back to unbuilt, as a new process finds it: the
        /// program's buildInstance keeps the first instance, so a test that builds one on its own
        /// folders would otherwise read the one an earlier test built on others.
        /// </summary>
        public static void unbuild(Type singleton)
        {
            singleton.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
