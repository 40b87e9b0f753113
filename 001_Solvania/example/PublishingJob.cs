/*
 * Follow a publish that the host runs through the Publisher's events, and keep a
 * setting in a configuration section over a registry key.
 */
using System;
using System.Collections.Generic;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Publishing;

internal static class PublishingJob
{
    internal static void Run()
    {
        // The map turns each layout id that AddLayout returns back into its name, so BeginSheet
        // can print the name found under PlotLayoutId.OldIdPtr; an id missing from the map makes
        // that lookup throw inside the handler.
        var names = new Dictionary<IntPtr, string>();
        // The plot enums are cast to int because AddLayout takes plain integers.
        names[PublishHost.AddLayout("A-101", (int)PlotRotation.Degrees090, (int)PlotPaperUnit.Millimeters, (int)PlotType.Layout, 2)] = "A-101";
        names[PublishHost.AddLayout("A-102", (int)PlotRotation.Degrees000, (int)PlotPaperUnit.Inches, (int)PlotType.Extents, 1)] = "A-102";

        var publisher = new Publisher();
        BeginPublishingSheetEventHandler beginPublishingSheet = (s, e) => Console.WriteLine("BeginPublishingSheet: " + e.SheetName);
        BeginSheetEventHandler beginSheet = (s, e) =>
            Console.WriteLine("BeginSheet: " + names[e.PlotLayoutId.OldIdPtr] + ", " + e.PlotType + ", " + e.PlotRotation + ", " + e.PlotPaperUnit);
        EndEntityEventHandler endEntity = (s, e) => Console.WriteLine("EndEntity: " + e.UniqueEntityId);
        EndPublishEventHandler endPublish = (s, e) => Console.WriteLine("EndPublish: cancelled " + e.IsCancelled);
        CancelledOrFailedPublishingEventHandler failed = (s, e) => Console.WriteLine("CancelledOrFailedPublishing: cancelled " + e.IsCancelled);
        // All five handlers are attached before the first publish, so each of the three runs below
        // reports through them.
        publisher.BeginPublishingSheet += beginPublishingSheet;
        publisher.BeginSheet += beginSheet;
        publisher.EndEntity += endEntity;
        publisher.EndPublish += endPublish;
        publisher.CancelledOrFailedPublishing += failed;

        Console.WriteLine("Publishing A-101, A-102:");
        Console.WriteLine("Ended: " + PublishHost.Publish(false, "A-101", "A-102"));
        Console.WriteLine("Publishing A-101, B-999:");
        // B-999 was never added with AddLayout, so this run names a sheet the host has no layout
        // for.
        Console.WriteLine("Ended: " + PublishHost.Publish(false, "A-101", "B-999"));
        EndSheetEventHandler cancel = (s, e) => PublishHost.Cancel();
        // The cancelling handler is attached only for the third run, and calls Cancel as the first
        // sheet ends.
        publisher.EndSheet += cancel;
        Console.WriteLine("Publishing A-101, A-102, the user cancelling after the first sheet:");
        Console.WriteLine("Ended: " + PublishHost.Publish(true, "A-101", "A-102"));
        // Once every handler is removed, the last publish prints only the value Publish returns.
        publisher.EndSheet -= cancel;
        publisher.BeginPublishingSheet -= beginPublishingSheet;
        publisher.BeginSheet -= beginSheet;
        publisher.EndEntity -= endEntity;
        publisher.EndPublish -= endPublish;
        publisher.CancelledOrFailedPublishing -= failed;
        Console.WriteLine("Handlers removed; publishing A-102 reports nothing:");
        Console.WriteLine("Ended: " + PublishHost.Publish(false, "A-102"));

        const string key = @"Software\Solvania\Example\Publishing";
        // Opening with readOnly false creates the key when it is missing, so this section can
        // always be written.
        using (IConfigurationSection section = ConfigurationSectionOnRegistry.Open(key, false))
        {
            section.WriteProperty("LastSheet", "A-102");
            Console.WriteLine("Written and read back: " + section.ReadProperty("LastSheet", "(none)"));
            // "Missing" is never written, so the registry query fails and ReadProperty returns the
            // default "(none)".
            Console.WriteLine("Missing value: " + section.ReadProperty("Missing", "(none)"));
        }
        // Open returns null for a read-only section over a key that does not exist; the first
        // section created the key, so this one opens.
        using (IConfigurationSection section = ConfigurationSectionOnRegistry.Open(key, true))
        {
            Console.WriteLine("Read-only section reads: " + section.ReadProperty("LastSheet", "(none)"));
            try
            {
                // A read-only section refuses the write with ErrorStatus.IsReading, so LastSheet
                // keeps the value A-102.
                section.WriteProperty("LastSheet", "B-999");
            }
            catch (Solvania.Renvevel.Runtime.Exception e)
            {
                Console.WriteLine("Read-only section refuses the write: " + e.ErrorStatus);
            }
        }
    }
}
