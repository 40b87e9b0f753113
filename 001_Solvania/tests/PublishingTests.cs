/*
 * Tests the Publisher events and the configuration section stored in the registry. The publish
 * tests add layouts through PublishHost, attach handlers, run PublishHost.Publish and check both
 * the events raised and the counts of reactors that PublishHost holds. The registry tests work
 * under a fresh HKCU key from NewKey and delete it in finally, so each run starts without the key.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.Publishing;
using Solvania.Renvevel.Runtime;
using Xunit;

public class PublishingTests
{
    [Fact]
    public void HandlersSeeTheSheetsAndStatusOfAPublish()
    {
        // BeginSheet must fire once per requested layout, in request order. EndPublish must report
        // that the publish was not cancelled.
        IntPtr first = PublishHost.AddLayout("T-1", 1, 1, 5, 2), second = PublishHost.AddLayout("T-2", 0, 0, 1, 0);
        var publisher = new Publisher();
        var sheets = new List<IntPtr>();
        var entities = new List<string>();
        PublishEventArgs end = null;
        publisher.BeginSheet += (s, e) => sheets.Add(e.PlotLayoutId.OldIdPtr);
        publisher.BeginEntity += (s, e) => entities.Add(e.UniqueEntityId);
        publisher.EndPublish += (s, e) => end = e;
        Assert.True(PublishHost.Publish(false, "T-1", "T-2"));
        Assert.Equal(new[] { first, second }, sheets);
        Assert.Equal(new[] { "T-1/1", "T-1/2" }, entities);
        Assert.False(end.IsCancelled);
    }

    [Fact]
    public void ReactorIsRegisteredOnlyWhileAHandlerIsAttached()
    {
        PublishHost.AddLayout("T-3", 0, 0, 0, 0);
        var publisher = new Publisher();
        int before = PublishHost.s_publishReactors.Count, calls = 0;
        EndPublishEventHandler a = (s, e) => calls++, b = (s, e) => calls += 10;
        // Removing a handler that was never attached changes nothing. Four handlers across two
        // events share one reactor. After a is removed, only b runs and calls becomes 10. After b
        // is removed, calls stays 10, but the reactor stays while AboutToMoveFile still has a
        // handler. Removing a new lambda instance does not match the attached one, so the count
        // does not change.
        publisher.EndPublish -= a;
        publisher.EndPublish += a;
        publisher.EndPublish += b;
        publisher.AboutToMoveFile += (s, e) => { };
        Assert.Equal(before + 1, PublishHost.s_publishReactors.Count);
        publisher.EndPublish -= a;
        PublishHost.Publish(false, "T-3");
        Assert.Equal(10, calls);
        publisher.EndPublish -= b;
        PublishHost.Publish(false, "T-3");
        Assert.Equal(10, calls);
        Assert.Equal(before + 1, PublishHost.s_publishReactors.Count);
        publisher.AboutToMoveFile -= (s, e) => { };
        Assert.Equal(before + 1, PublishHost.s_publishReactors.Count);
    }

    [Fact]
    public void LastRemoveUnregistersTheReactor()
    {
        var publisher = new Publisher();
        int before = PublishHost.s_dmmReactors.Count;
        BeginSheetEventHandler handler = (s, e) => { };
        // BeginSheet and EndSheet share one reactor, which remains while the EndSheet handler is
        // attached. For single, removing its only handler must drop the UI reactor count by one.
        publisher.BeginSheet += handler;
        publisher.EndSheet += (s, e) => { };
        Assert.Equal(before + 1, PublishHost.s_dmmReactors.Count);
        publisher.BeginSheet -= handler;
        Assert.Equal(before + 1, PublishHost.s_dmmReactors.Count);
        var single = new Publisher();
        InitPublishOptionsDialogEventHandler init = (s, e) => { };
        single.InitPublishOptionsDialog += init;
        int ui = PublishHost.s_publishUIReactors.Count;
        single.InitPublishOptionsDialog -= init;
        Assert.Equal(ui - 1, PublishHost.s_publishUIReactors.Count);
    }

    [Fact]
    public void AMissingSheetFailsThePublish()
    {
        PublishHost.AddLayout("T-4", 0, 0, 0, 0);
        var publisher = new Publisher();
        bool ended = false;
        PublishEventArgs failed = null;
        publisher.EndPublish += (s, e) => ended = true;
        publisher.CancelledOrFailedPublishing += (s, e) => failed = e;
        // A missing layout makes Publish return false. EndPublish is not raised, and
        // CancelledOrFailedPublishing reports a failure rather than a cancellation.
        Assert.False(PublishHost.Publish(false, "T-4", "T-missing"));
        Assert.False(ended);
        Assert.False(failed.IsCancelled);
    }

    [Fact]
    public void AHandlersExceptionDoesNotStopThePublish()
    {
        PublishHost.AddLayout("T-5", 0, 0, 0, 0);
        var publisher = new Publisher();
        bool ended = false, background = false;
        // The BeginSheet handler throws, but Publish still returns true and EndPublish still runs.
        // The true passed to Publish reaches the options-dialog args as
        // JobWillPublishInBackground.
        publisher.InitPublishOptionsDialog += (s, e) => background = e.JobWillPublishInBackground;
        publisher.BeginSheet += (s, e) => throw new InvalidOperationException("handler fault");
        publisher.EndPublish += (s, e) => ended = true;
        Assert.True(PublishHost.Publish(true, "T-5"));
        Assert.True(ended);
        Assert.True(background);
    }

    private static string NewKey()
    {
        // A new GUID per call gives each test its own key, so values from another test or an
        // earlier run cannot be read back.
        return @"Software\Solvania\Tests\" + Guid.NewGuid().ToString("N");
    }

    [Fact]
    public void ASectionReadsBackWhatWasWritten()
    {
        string key = NewKey();
        try
        {
            // A writable open creates the key. A missing property returns the supplied default. A
            // later read-only open must see the value written before.
            using (IConfigurationSection section = ConfigurationSectionOnRegistry.Open(key, false))
            {
                section.WriteProperty("Sheets", 3);
                Assert.Equal(3, section.ReadProperty("Sheets", 0));
                Assert.Equal("none", section.ReadProperty("Missing", "none"));
            }
            using (IConfigurationSection section = ConfigurationSectionOnRegistry.Open(key, true))
                Assert.Equal(3, section.ReadProperty("Sheets", 0));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }

    [Fact]
    public void AReadOnlySectionRefusesToWrite()
    {
        string key = NewKey();
        // A read-only open of a key that does not exist returns null. The writable open then
        // creates the key, so the next read-only open succeeds, but a write on it throws
        // IsReading.
        Assert.Null(ConfigurationSectionOnRegistry.Open(key, true));
        try
        {
            ConfigurationSectionOnRegistry.Open(key, false).Close();
            var section = ConfigurationSectionOnRegistry.Open(key, true);
            Assert.True(section.IsReadOnly);
            var e = Assert.Throws<Solvania.Renvevel.Runtime.Exception>(() => section.WriteProperty("Sheets", 1));
            Assert.Equal(ErrorStatus.IsReading, e.ErrorStatus);
            section.Dispose();
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }

    [Fact]
    public void CloseReleasesTheKeyOnce()
    {
        string key = NewKey();
        try
        {
            var section = ConfigurationSectionOnRegistry.Open(key, false);
            section.WriteProperty("Sheets", 2);
            // After Close, reads fall back to the default 0. A second Close and a Dispose must not
            // throw.
            section.Close();
            Assert.Equal(0, section.ReadProperty("Sheets", 0));
            section.Close();
            section.Dispose();
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }
}
