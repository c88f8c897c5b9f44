using track.application.Logic;
using Xunit;

namespace track.tests
{
    // Job A5: the database settings file, written with Globals.Encode, read back by AppDatabaseReader.
    public class SettingsFileTests
    {
        [Fact]
        public void AppDatabaseReader_ReadsBackWhatGlobalsEncodeWrote()
        {
            var dir = Directory.CreateTempSubdirectory("track-settings").FullName;
            var key = new byte[256];
            new Random(7).NextBytes(key);
            File.WriteAllBytes(Path.Combine(dir, "BrandingItens.dll"), key);
            EncryptDecryptFiles.Keys = null;

            var encoded = Globals.Encode("0|Server=db;Database=track|True|M|pt-PT", dir);
            Assert.NotEqual("", encoded);
            File.WriteAllText(Path.Combine(dir, "AppDatabase.txt"), encoded);

            var settings = AppDatabaseReader.Read(dir);

            Assert.Equal("Server=db;Database=track", settings.ConnectionString);
            Assert.True(settings.UseCloud);
            Assert.Equal("pt-PT", settings.Language);
            Assert.Null(AppDatabaseReader.Read(Path.Combine(dir, "missing", "deeper")));
        }
    }
}
