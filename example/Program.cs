using System;
using System.IO;
using ObvaRa;

// Usage: dotnet run --project example -- PREFIX LANG CONTEXT TEXT...
// Loads PREFIX+LANG+".tsl" (else PREFIX+"en.tsl"), then prints the language, the phrase files
// in PREFIX's folder and each TEXT with its translation.
class Program
{
    static void Main( string[] args )
        {
            new Translator( args[0], args[1] );
            Console.WriteLine( "Language: " + Translator.Language );
            foreach( string file in Translator.GetLangList( Path.GetDirectoryName( Path.GetFullPath( args[0] ) ) ) )
                Console.WriteLine( "File: " + file );
            for( int i = 3; i < args.Length; i++ )
                Console.WriteLine( args[i] + " -> " + Translator.Translate( args[2], args[i] ) );
        }
}
