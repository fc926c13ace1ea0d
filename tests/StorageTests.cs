using System;
using WCF.OS;
using Xunit;

namespace Tests
{
    public class StorageTests
    {
        [Fact]
        public void StartupPathIsThePlainFolderOfTheLibrary()
        {
            // The tests run from shadow copies; the application base is the folder that holds WCF.dll.
            string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            Assert.Equal(folder, Storage.StartupPath);
            Assert.Equal(folder + "/", Storage.StartupPathWithSeparator);
        }
    }
}
