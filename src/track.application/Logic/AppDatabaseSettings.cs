namespace track.application.Logic
{
    /// <summary>
    /// Represents decoded content of <c>AppDatabase.txt</c> used to store
    /// the database connection string locally.
    /// </summary>
    public class AppDatabaseSettings
    {
        /// <summary>
        /// Database connection string (e.g. <c>Server=... Port=... Database=...</c>).
        /// </summary>
        public string ConnectionString { get; set; } = string.Empty;

        /// <summary>
        /// True when cloud services must be used (third segment of AppDatabase.txt).
        /// </summary>
        public bool UseCloud { get; set; }

        /// <summary>
        /// Language culture code of the application, example: "pt-PT" or "en".
        /// Empty string means the language could not be determined.
        /// </summary>
        public string Language { get; set; } = string.Empty;

        /// <summary>
        /// Country code derived from <see cref="Language"/>.
        /// For example, "pt-PT" → "PT", "en" → "en" (defaults to PT when no language is set).
        /// </summary>
        public string CountryCode
        {
            // Computed on every read, so it always follows the current Language.
            get
            {
                if (string.IsNullOrWhiteSpace(Language))
                {
                    return "PT";
                }
                var parts = Language.Split('-');
                // Only the second segment is used and its case is kept: "pt-PT" gives "PT", "en"
                // gives "en", "zh-Hant-TW" gives "Hant".
                return parts.Length > 1 ? parts[1] : parts[0];
            }
        }
    }
}
