/*
 * Take the host's current document, lock it, follow the commands typed at the
 * host's command line through its events, run a callback in the application context, and reach
 * the long-transaction manager.
 */
using System;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.Runtime;

/// <summary>
/// Runs its steps strictly in order on one host document and returns that document, which Program
/// then hands to EditorJob.Run.
/// </summary>
internal static class DocumentJob
{
    internal static Document Run()
    {
        // Create wraps the host's pointer with autoDelete false, so the wrapper never releases the
        // host's document.
        Document doc = Document.Create(Host.CurrentDocument());
        Console.WriteLine("Document database: " + (doc.Database != null) + ", graphics manager: " + (doc.GraphicsManager != null));
        using (doc.LockDocument())
        {
            Console.WriteLine("Locked: " + doc.LockMode(true));
            try
            {
                // A read lock is asked for while the first lock is still held; LockDocument passes
                // the host's status to Interop.Check, and a refusal arrives as the Runtime
                // exception caught below.
                doc.LockDocument(DocumentLockMode.Read, null, null, false);
            }
            catch (Solvania.Renvevel.Runtime.Exception e)
            {
                Console.WriteLine("Second lock refused: " + e.ErrorStatus);
            }
        }
        Console.WriteLine("Unlocked: " + doc.LockMode(true));

        Host.Commands["HELLO"] = () => Console.WriteLine("Hello from the HELLO command");
        CommandEventHandler willStart = (s, e) => Console.WriteLine("CommandWillStart: " + e.GlobalCommandName);
        CommandEventHandler ended = (s, e) => Console.WriteLine("CommandEnded: " + e.GlobalCommandName);
        UnknownCommandEventHandler unknown = (s, e) => Console.WriteLine("UnknownCommand: " + e.GlobalCommandName);
        // The three handlers stay attached only around RunCommand and are removed right after it,
        // so later commands run without them.
        doc.CommandWillStart += willStart;
        doc.CommandEnded += ended;
        doc.UnknownCommand += unknown;
        Console.WriteLine("Type a command (HELLO is known):");
        Host.RunCommand(Host.CurrentDocument());
        doc.CommandWillStart -= willStart;
        doc.CommandEnded -= ended;
        doc.UnknownCommand -= unknown;

        // ExecuteInApplicationContext packs the callback and "its user data" behind a GCHandle;
        // ApplicationContextCallback frees that handle before it calls the lambda with the user
        // data as its argument.
        DocumentCollection.ExecuteInApplicationContext(data => Console.WriteLine("Application context callback with " + data), "its user data");

        var manager = (LongTransactionManager)DisposableWrapper.Create(typeof(LongTransactionManager), Host.LongTransactionManager(), false);
        try
        {
            // The try reports the error status instead of ending the run if the manager refuses
            // the subscription.
            manager.CheckedOut += (s, e) => { };
        }
        catch (Solvania.Renvevel.Runtime.Exception e)
        {
            Console.WriteLine("LongTransactionManager.CheckedOut: " + e.ErrorStatus);
        }
        return doc;
    }
}
