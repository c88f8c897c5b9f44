using track.application.Logic;
using Xunit;

namespace track.tests
{
    // Job A5: the database settings file, written with Globals.Encode, read back by AppDatabaseReader.
    public class SettingsFileTests
    {
        // A folder with its key file; the keys are read again from it
        private static (string dir, byte[] key) KeyFolder()
        {
            var dir = Directory.CreateTempSubdirectory("track-settings").FullName;
            // A seeded Random gives the same key on every run. The file name is the one the keys
            // are read from in the folder.
            var key = new byte[256];
            new Random(7).NextBytes(key);
            File.WriteAllBytes(Path.Combine(dir, "BrandingItens.dll"), key);
            // Keys is static. Clearing it makes the next call read this folder's file and not keys
            // left from before.
            EncryptDecryptFiles.Keys = null;
            return (dir, key);
        }

        [Fact]
        public void AppDatabaseReader_ReadsBackWhatGlobalsEncodeWrote()
        {
            var (dir, _) = KeyFolder();

            // Fields are split on "|": the second is the connection string, the third UseCloud and
            // the last the language.
            var encoded = Globals.Encode("0|Server=db;Database=track|True|M|pt-PT", dir);
            Assert.NotEqual("", encoded);
            File.WriteAllText(Path.Combine(dir, "AppDatabase.txt"), encoded);

            var settings = AppDatabaseReader.Read(dir);

            Assert.Equal("Server=db;Database=track", settings.ConnectionString);
            Assert.True(settings.UseCloud);
            Assert.Equal("pt-PT", settings.Language);
            // A folder that does not exist gives null instead of throwing.
            Assert.Null(AppDatabaseReader.Read(Path.Combine(dir, "missing", "deeper")));
        }

        // The start calls a static method with no object built (the constructor would make random keys)
        [Fact]
        public void Start_DecodesWithTheFoldersKeys()
        {
            var (dir, key) = KeyFolder();
            var encoded = Globals.Encode("Server=db", dir);
            // Cleared again after Encode, so Main has to load the keys from the folder it is
            // given.
            EncryptDecryptFiles.Keys = null;

            Assert.Equal(0, track.console.Program.Main(new[] { "--data", TestStart.DataFile(), "EncryptDecryptFiles.Decode", $"\"{encoded}\"", $"\"{dir}\"" }));
            Assert.Equal(key, EncryptDecryptFiles.Keys);
        }
    }
}
