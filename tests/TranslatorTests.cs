/*
 * Runs xUnit checks on the static Translator, using phrase files that each check writes into its
 * own new temporary folder. The constructor creates that folder and the "ak_" prefix. Write,
 * Context and Message build the TS/context/message markup of a phrase file. Each check loads a
 * table through the Translator constructor or SetFile, then checks Language, the thread culture or
 * the results of Translate. Dispose deletes the folder, and xUnit builds a fresh instance for each
 * check, so no two checks share files.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Xunit;

namespace ObvaRa.Tests
{
    // The phrase table and Language are static, so every test lives in this one class and they
    // run one after another.
    public class TranslatorTests : IDisposable
    {
        private readonly string dir;
        private readonly string prefix;

        public TranslatorTests()
            {
                dir = Directory.CreateTempSubdirectory( "obvara" ).FullName;
                // The prefix is the folder path plus the start of a file name; the checks expect
                // the language code and ".tsl" to be added to it, so "ru" reads dir/ak_ru.tsl.
                prefix = Path.Combine( dir, "ak_" );
            }

        // Writes a phrase file into the test's folder and gives its path.
        private string Write( string name, params string[] contexts )
            {
                string fn = Path.Combine( dir, name );
                // With no contexts the file is just "<TS></TS>", which is enough where only the
                // file names matter.
                File.WriteAllText( fn, "<TS>" + string.Concat( contexts ) + "</TS>" );
                return fn;
            }

        private static string Context( string name, params string[] messages )
            {
                // Names, sources and translations go in unescaped, so a test string containing "<"
                // or "&" would change the markup.
                return "<context><name>" + name + "</name>" + string.Concat( messages ) + "</context>";
            }

        private static string Message( string source, string translation )
            {
                return "<message><source>" + source + "</source><translation>" + translation + "</translation></message>";
            }

        public void Dispose()
            {
                // The recursive delete also removes every phrase file written into the folder.
                Directory.Delete( dir, true );
            }

        [Fact]
        public void Constructor_LoadsLanguageFileAndSetsCulture()
            {
                Write( "ak_ru.tsl", Context( "Main", Message( "File", "Файл" ) ) );
                new Translator( prefix, "ru" );
                Assert.Equal( "ru", Translator.Language );
                // The two-letter code "ru" is expected to become the full culture name "ru-RU" on
                // the current thread.
                Assert.Equal( "ru-RU", Thread.CurrentThread.CurrentCulture.Name );
                Assert.Equal( "Файл", Translator.Translate( "Main", "File" ) );
            }

        [Fact]
        public void Constructor_TakesLanguageFromLang()
            {
                Write( "ak_uk.tsl", Context( "Main", Message( "File", "Файл uk" ) ) );
                string old = Environment.GetEnvironmentVariable( "LANG" );
                Environment.SetEnvironmentVariable( "LANG", "uk" );
                try
                {
                    new Translator( prefix );
                }
                finally
                {
                    // LANG is restored in finally so that later checks see the original value even
                    // if the constructor throws.
                    Environment.SetEnvironmentVariable( "LANG", old );
                }
                Assert.Equal( "uk", Translator.Language );
                Assert.Equal( "uk-UA", Thread.CurrentThread.CurrentCulture.Name );
                Assert.Equal( "Файл uk", Translator.Translate( "Main", "File" ) );
            }

        [Fact]
        public void Translate_LooksUpTextWithinItsContext()
            {
                // The same source "Open" sits in two contexts with different translations, so a
                // lookup must use both context and text.
                Write( "ak_ru.tsl", Context( "Main", Message( "Open", "Открыть" ) ), Context( "Door", Message( "Open", "Открыта" ) ) );
                new Translator( prefix, "ru" );
                Assert.Equal( "Открыть", Translator.Translate( "Main", "Open" ) );
                Assert.Equal( "Открыта", Translator.Translate( "Door", "Open" ) );
            }

        [Fact]
        public void SetFile_ReplacesTheTable()
            {
                Write( "ak_ru.tsl", Context( "Main", Message( "File", "Файл" ) ) );
                string other = Write( "other.tsl", Context( "Main", Message( "Exit", "Выход" ) ) );
                Translator t = new Translator( prefix, "ru" );
                t.SetFile( other );
                Assert.Equal( "Выход", Translator.Translate( "Main", "Exit" ) );
                // "File" came only from the first file and now comes back untranslated, so SetFile
                // replaces the table rather than adding to it.
                Assert.Equal( "File", Translator.Translate( "Main", "File" ) );
            }

        [Fact]
        public void GetLangList_ListsOnlyPhraseFiles()
            {
                // This check runs before any file is written, so an empty folder must give an
                // empty list.
                Assert.Empty( Translator.GetLangList( dir ) );
                Write( "ak_en.tsl" );
                Write( "ak_ru.tsl" );
                Write( "notes.txt" );
                // Only the two ak_ files are expected in the list, even though xx_fr.tsl also ends
                // in .tsl.
                Write( "xx_fr.tsl" );
                ArrayList list = Translator.GetLangList( dir );
                // Sorting makes the comparison independent of the order in which the files are
                // listed.
                list.Sort();
                Assert.Equal( new object[] { Path.Combine( dir, "ak_en.tsl" ), Path.Combine( dir, "ak_ru.tsl" ) }, list.ToArray() );
            }

        [Fact]
        public void Translate_GivesTextBackWhenUnknownOrEmpty()
            {
                // "Edit" has an empty translation, which should count as having no translation at
                // all.
                Write( "ak_ru.tsl", Context( "Main", Message( "File", "Файл" ), Message( "Edit", "" ) ) );
                new Translator( prefix, "ru" );
                Assert.Equal( "File", Translator.Translate( "Other", "File" ) );
                Assert.Equal( "Help", Translator.Translate( "Main", "Help" ) );
                Assert.Equal( "Edit", Translator.Translate( "Main", "Edit" ) );
            }

        [Fact]
        public void Load_SkipsShortMessageAndMergesRepeatedContext()
            {
                // The first message has no translation element and should be skipped. The second
                // "Main" context should merge into the first: the first "File" is kept and "Exit"
                // is added.
                Write( "ak_ru.tsl",
                    Context( "Main", "<message><source>Bad</source></message>", Message( "File", "Файл" ) ),
                    Context( "Main", Message( "File", "Второй" ), Message( "Exit", "Выход" ) ) );
                new Translator( prefix, "ru" );
                Assert.Equal( "Bad", Translator.Translate( "Main", "Bad" ) );
                Assert.Equal( "Файл", Translator.Translate( "Main", "File" ) );
                Assert.Equal( "Выход", Translator.Translate( "Main", "Exit" ) );
            }

        [Fact]
        public void Constructor_FallsBackToEnglishThenToNothing()
            {
                Write( "ak_en.tsl", Context( "Main", Message( "File", "File…" ) ) );
                // There is no ak_de.tsl, so the English file is expected to load while Language
                // still reports "de".
                new Translator( prefix, "de" );
                Assert.Equal( "de", Translator.Language );
                Assert.Equal( "File…", Translator.Translate( "Main", "File" ) );
                // Neither a "de" file nor an English file exists here, so the table from the
                // earlier load should be dropped, leaving nothing to translate.
                new Translator( Path.Combine( dir, "none_" ), "de" );
                Assert.Equal( "File", Translator.Translate( "Main", "File" ) );
            }

        [Fact]
        public void SetFile_MissingFileLeavesNoPhrases()
            {
                Write( "ak_ru.tsl", Context( "Main", Message( "File", "Файл" ) ) );
                Translator t = new Translator( prefix, "ru" );
                // A file that does not exist is expected to empty the table instead of keeping the
                // "ru" phrases.
                t.SetFile( Path.Combine( dir, "missing.tsl" ) );
                Assert.Equal( "File", Translator.Translate( "Main", "File" ) );
            }
    }
}
