/*
 * The example plug-in: it runs each job of the library on the CAD host stand-in in stubs/, with
 * the user's answers to the host's prompts read from standard input.
 */
using System;
using Solvania.Renvevel.ApplicationServices;

internal static class Program
{
    private static void Main()
    {
        InteropJob.Run();
        Document doc = DocumentJob.Run();
        EditorJob.Run(doc);
        RecentDocumentsJob.Run();
        PublishingJob.Run();
    }
}
