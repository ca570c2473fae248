using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvvaZo.Speedy.Tests
{
    /// <summary>
    /// Points HOME at a fresh folder with a Documents folder, where the databases go.
    /// </summary>
    internal static class TestHome
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            var home = Path.Combine(Path.GetTempPath(), "speedy-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }
}
