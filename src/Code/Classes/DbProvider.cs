/*
 * Stores the one current language and its translations in a local SQLite file, opening and
 * disposing a connection for each call. SaveLanguage empties both tables and writes the given
 * language as their only content. LoadLanguage reads that language back with its translations
 * rebuilt, or returns null when nothing was saved. Each method creates any missing table first, so
 * either can run on a fresh install.
 */
using SellerApp.Code.Model;
using System;
using System.IO;
using System.Linq;
using SQLite;

namespace SellerApp.Code.Classes
{
    public static class DbProvider
    {
        public const string DatabaseFilename = "MSA.db3";

        /// <summary>
        /// Create lets the first connection make the file when it does not exist yet.
        /// </summary>
        public const SQLiteOpenFlags Flags =
            SQLiteOpenFlags.ReadWrite |
            SQLiteOpenFlags.Create |
            SQLiteOpenFlags.SharedCache;

        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);

        public static void SaveLanguage(Language lang)
        {
            using (var conn = new SQLiteConnection(DatabasePath, Flags))
            {
                conn.CreateTable<Language>();
                // Emptying the table first leaves a single row, which LoadLanguage reads with
                // First.
                conn.DeleteAll<Language>();
                conn.Insert(lang);

                conn.CreateTable<Translation>();
                conn.DeleteAll<Translation>();
                conn.InsertAll(lang.Translations.ToTranslationList());
            }
        }

        public static Language LoadLanguage()
        {
            using (var conn = new SQLiteConnection(DatabasePath, Flags))
            {
                conn.CreateTable<Language>();
                var languages = conn.Table<Language>().ToList();
                if (languages.Any())
                {
                    conn.CreateTable<Translation>();
                    var translations = conn.Table<Translation>().ToList();

                    var language = languages.First();
                    language.Translations = translations.ToStringDictionary();
                    return language;
                }
            }

            return null;
        }
    }
}
