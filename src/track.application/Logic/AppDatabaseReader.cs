using System;
using System.IO;
using track.infrastructure.logging;

namespace track.application.Logic
{
    /// <summary>
    /// Reads AppDatabase.txt (encoded connection settings) from the filesystem.
    /// </summary>
    public static class AppDatabaseReader
    {
        /// <summary>
        /// Reads AppDatabase.txt from the given directory.
        /// Returns null when the file does not exist or cannot be decoded.
        /// </summary>
        /// <param name="basePath">Directory that contains the application (EXE folder)</param>
        public static AppDatabaseSettings Read(string basePath)
        {
            // Adds a separator only when missing, so "C:\app" and "C:\app\" both give
            // "C:\app\AppDatabase.txt".
            string pathWithSeparator = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            string fileName = pathWithSeparator + "AppDatabase.txt";

            if (!File.Exists(fileName))
            {
                // Fallback: Some environments place AppDatabase.txt one level above
                var parentDir = Directory.GetParent(basePath.TrimEnd(Path.DirectorySeparatorChar))?.FullName ?? string.Empty;
                // Trimming first matters because GetParent of a path ending in a separator returns
                // that folder itself. For a root path, fileName keeps the first candidate.
                if (!string.IsNullOrEmpty(parentDir))
                {
                    fileName = Path.Combine(parentDir, "AppDatabase.txt");
                }
            }

            if (!File.Exists(fileName))
            {
                return null;
            }

            // The key directory stays basePath even when the file was found in the parent folder.
            return ReadFromFile(fileName, basePath);
        }

        /// <summary>
        /// Reads and decodes an AppDatabase.txt located directly at <paramref name="filePath"/>.
        /// </summary>
        public static AppDatabaseSettings ReadFromFile(string filePath, string keyDirectory = null)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            if (string.IsNullOrEmpty(keyDirectory))
            {
                keyDirectory = Path.GetDirectoryName(filePath);
            }

            // Ensure trailing separator
            if (!keyDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                keyDirectory += Path.DirectorySeparatorChar;
            }

            try
            {
                string content = File.ReadAllText(filePath);
                if (string.IsNullOrWhiteSpace(content))
                {
                    return null;
                }

                string decoded = Globals.Decode(content, keyDirectory);
                // Segments 0 and 3 are ignored, and missing segments default to empty or false. A
                // third segment other than True/False throws, so the read returns null.
                string[] parts = decoded.Split('|');

                // Expected format: 0|Server=...|True/False|<Marker>|Language
                return new AppDatabaseSettings
                {
                    ConnectionString = parts.Length > 1 ? parts[1] : string.Empty,
                    UseCloud = parts.Length > 2 && Convert.ToBoolean(parts[2]),
                    Language = parts.Length > 4 ? parts[4] : string.Empty,
                };
            }
            catch (Exception ex)
            {
                // Any read, decode or parse failure yields null, the same as a missing file.
                AppLog.Log.Error("Error reading AppDatabase.txt", ex);
                return null;
            }
        }
    }
}
