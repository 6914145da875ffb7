/*
 * Loads translations from XML .tsl files into one static two-level Hashtable, keyed first by
 * context name and then by source text, and answers lookups from it. Constructing a Translator
 * picks a language, sets the current thread's culture, resolves a file from a base path plus the
 * language code and parses it. Translate then reads that shared table. Because the table and
 * language are static, each new instance or SetFile call replaces what every caller sees.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ObvaRa
{
    public class Translator
    {
        /// <summary>
        /// Maps a context name to a Hashtable of source text to translated text. It stays null
        /// until the first Init or SetFile call.
        /// </summary>
        private static Hashtable translator;
        /// <summary>
        /// Takes the language from the LANG environment variable; when it is unset, Init falls back
        /// to the thread culture.
        /// </summary>
        public Translator( string filename )
            {
                Init( filename, Environment.GetEnvironmentVariable( "LANG" ) );

            }
        public Translator( string filename, string _lang )
            {
                Init( filename, _lang );
            }

        public static string Language
            {
                get { return s_lang; }
            }

        /// <summary>
        /// Перевод текста.
        /// </summary>
        /// <param name="context">Контекст перевода.</param>
        /// <param name="text">Текст для перевода.</param>
        /// <returns>Переведённый текст.</returns>
        public static string Translate( string context, string text )
            {
                // A missing table, context or entry, or an empty translation, each falls back to
                // returning the text unchanged.
                if( translator == null )
                    return text;
                Hashtable temp = (Hashtable) translator[context];
                if( temp == null )
                    return text;
                string ret = (string) temp[text];
                if( ret == null )
                    return text;
                if( ret.Length == 0 )
                    return text;
                return ret;
            }

        /// <summary>
        /// Установить перевод по файлу.
        /// </summary>
        /// <param name="file">Имя файла.</param>
        public void SetFile( string file )
            {
                // Discards the current table before loading. The file name is used as given, with
                // no language suffix, and s_lang and the culture stay as they were. A failed load
                // is swallowed and leaves the table empty.
                if( translator != null )
                {
                    translator.Clear();
                    translator = null;
                }
                translator = new Hashtable();
                try
                {
                    Init( file );
                }
                catch( Exception ex )
                { }
            }

        /// <summary>
        /// Создаёт путь к файлу с переводом.
        /// </summary>
        /// <param name="filename">Имя файла.</param>
        /// <returns>Путь к файлу.</returns>
        private static string AssignFile( string filename, string _lang )
            {
                // For base "base" and language "uk" this tries "baseuk.tsl", then "baseen.tsl". An
                // empty result tells Init to load nothing.
                string fn = filename + _lang + ".tsl";
                if( !File.Exists( fn ) )
                {
                    fn = filename + "en.tsl";
                    if( !File.Exists( fn ) )
                        return String.Empty;
                }
                return fn;
            }
        private static void Init( string filename )
            {
                XmlTextReader reader = new XmlTextReader( filename );
                // Resolvers are cleared on both the reader and the document, so no external
                // resources are resolved while loading.
                reader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    doc.Load( reader );
                }
                finally
                {
                    reader.Close();
                }
                // Each root child is one context. Its "name" child registers the current table
                // under that name, or switches to the table already registered for it, so repeated
                // contexts in the file merge.
                foreach( XmlNode nodeCont in doc.DocumentElement.ChildNodes )
                {
                    Hashtable temp = new Hashtable();
                    foreach( XmlNode node in nodeCont.ChildNodes )
                    {
                        try
                        {
                            if( node.Name == "name" )
                            {
                                if( !translator.Contains( node.InnerText ) )
                                    translator.Add( node.InnerText, temp );
                                else
                                    temp = translator[node.InnerText] as Hashtable;
                            }
                            else
                                if( node.Name == "message" )
                                {
                                    // A message's first child is the source text and its second
                                    // the translation; a duplicate source keeps its earlier
                                    // translation. A message lacking those children throws, and
                                    // the empty catch skips it.
                                    if( temp.Contains( node.ChildNodes[0].InnerText ) )
                                        continue;
                                    temp.Add( node.ChildNodes[0].InnerText, node.ChildNodes[1].InnerText );
                                }
                        }
                        catch( Exception ex )
                        { }
                    }
                }
            }
        private static string s_lang = "en";
        private static string s_region = "US";
        private void Init( string filename, string _lang )
            {
                // s_region starts as the language code and is replaced only for en, uk and ru. Any
                // other code is kept as its own region, so "de" becomes culture "de-de".
                s_lang = _lang;
                s_region = _lang;
                switch( s_region )
                {
                    case "en":
                        s_region = "US";
                        break;
                    case "uk":
                        s_region = "UA";
                        break;
                    case "ru":
                        s_region = "RU";
                        break;
                }
                // Clearing the existing table means a new Translator replaces translations loaded
                // by any earlier one.
                if( translator == null )
                    translator = new Hashtable();
                else
                    translator.Clear();
                // An empty code is replaced by the thread culture's two-letter name, and the
                // culture itself is left unchanged.
                if( s_lang == null || s_lang.Length == 0 )
                    s_lang = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
                else if( s_lang.Length == 2 )
                {
                    try
                    {
                        // For example, "uk" becomes culture "uk-UA". An unknown culture throws and
                        // is ignored, leaving the previous culture in place.
                        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( s_lang + "-" + s_region );
                    }
                    catch( Exception ep )
                    { }
                }
                else
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( s_lang );
                    }
                    catch( Exception ep )
                    { }
                }
                // The file name uses s_lang after any fallback to the thread culture.
                string fn = AssignFile( filename, s_lang );
                if( fn.Length == 0 )
                    return;
                try
                {
                    Init( fn );
                }
                catch( Exception ex )
                { }
            }

        /// <summary>
        /// Collects the paths of files in path that match ak_??.tsl; it neither opens them nor
        /// extracts their language codes.
        /// </summary>
        public static ArrayList GetLangList( string path )
            {
                ArrayList list = new ArrayList();
                IEnumerator<string> iterator = Directory.EnumerateFiles( path, "ak_??.tsl" ).GetEnumerator();
                // MoveNext's result ends the loop: after the last file Current still holds its path.
                while( iterator.MoveNext() )
                    list.Add( iterator.Current );
                return list;
            }

    }
}
