/*
 * Carries publishing state from native reactors to managed add-ins, and keeps each native reactor
 * event subscribed only while a managed handler is attached. The three event-argument classes each
 * pair a raw address of a native reactor-info block with plot details captured at construction,
 * and expose them through read-only properties. Publisher holds one delegate field per event. Its
 * add accessors register the matching native event when the first handler arrives, its remove
 * accessors unregister it when the last one leaves, and its Fire methods invoke whatever handlers
 * are attached. ProfileEventArgs carries a profile name, and ConfigurationSectionOnRegistry owns
 * an open registry key handle that it closes once, on Close or Dispose.
 */
namespace Solvania.Renvevel.Publishing {
  /// <summary>
  /// Passed to InitPublishOptionsDialog handlers through FireInitPublishOptionsDialog. Instances
  /// are built only inside this assembly, because both constructors are internal, so handlers can
  /// only read them.
  /// </summary>
  public class PublishUIEventArgs: System.EventArgs {
    private Solvania.Renvevel.PlottingServices.DsdData m_dsddata;

    private bool m_jobwillpublishinbackground;

    /// <summary>
    /// COM interface pointer-to-pointer handed in by the native caller. The class stores it as
    /// given and does not add or release references on it.
    /// </summary>
    private unsafe IUnknown** m_pUnk;

    /// <summary>
    /// Address of the native reactor-info block, which GetImpObj reinterprets as a typed pointer.
    /// Nothing in this class frees it.
    /// </summary>
    private System.IntPtr m_pPublishUIReactorInfo;

    /// <summary>
    /// Reads the stored address and casts it to the native type. GC.KeepAlive(this) comes after the
    /// read, so this wrapper cannot be collected while the pointer is being taken from it.
    /// </summary>
    private unsafe GcPublishUIReactorInfo* GetImpObj() {
      var impObj = m_pPublishUIReactorInfo.ToPointer();
      System.GC.KeepAlive(this);
      return ((GcPublishUIReactorInfo*)impObj);
    }

    /// <summary>
    /// Leaves every field at its default: null pointers, null DsdData and false for the background
    /// flag.
    /// </summary>
    internal PublishUIEventArgs() {
    }

    /// <summary>
    /// MarshalAs U1 makes the flag cross the native boundary as a single byte, with 0 read as false
    /// and any nonzero value as true.
    /// </summary>
    internal unsafe PublishUIEventArgs(IUnknown** pUnk, Solvania.Renvevel.PlottingServices.DsdData dsddata, System.IntPtr publishUIReactorInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool jobwillpublishinbackground) {
      m_pUnk = pUnk;
      m_dsddata = dsddata;
      m_pPublishUIReactorInfo = publishUIReactorInfo;
      m_jobwillpublishinbackground = jobwillpublishinbackground;
    }

    public void WritePrivateSection(string sectionName, System.Collections.IDictionaryEnumerator data) {
    }

    public bool JobWillPublishInBackground {
      // Returned as one byte, matching the U1 marshaling on the constructor parameter.
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return (m_jobwillpublishinbackground);
      }
    }

    public Solvania.Renvevel.PlottingServices.DsdData DsdData {
      get {
        return (m_dsddata);
      }
    }

    public unsafe IUnknown** IUnknown {
      get {
        throw new Solvania.Renvevel.Runtime.Exception(Solvania.Renvevel.Runtime.ErrorStatus.NotImplementedYet);
      }
    }
  }

  /// <summary>
  /// Argument passed through FireBeginSheet and FireEndSheet. It pairs the native sheet
  /// reactor-info address with the sheet's plot settings, database and logger.
  /// </summary>
  public class PublishSheetEventArgs: System.EventArgs {
    private Solvania.Renvevel.DatabaseServices.PlotRotation m_plotrotation;

    private Solvania.Renvevel.DatabaseServices.PlotPaperUnit m_plotpaperunit;

    private Solvania.Renvevel.PlottingServices.PlotLogger m_plotlogger;

    private Solvania.Renvevel.DatabaseServices.PlotType m_plottype;

    private Solvania.Renvevel.DatabaseServices.Database m_database;

    private Solvania.Renvevel.DatabaseServices.ObjectId m_plotlayoutid;

    private Solvania.Renvevel.PlottingServices.DsdData m_dsddata;

    private System.IntPtr m_pDMMSheetReactorInfo;

    /// <summary>
    /// Same pattern as in PublishUIEventArgs: cast the stored address and keep this object alive
    /// until the read is done.
    /// </summary>
    private unsafe GcDMMSheetReactorInfo* GetImpObj() {
      var impObj = m_pDMMSheetReactorInfo.ToPointer();
      System.GC.KeepAlive(this);
      return ((GcDMMSheetReactorInfo*)impObj);
    }

    internal PublishSheetEventArgs() {
    }

    /// <summary>
    /// Stores each argument unchanged and validates none of them, so a null database or logger
    /// passes straight through to the properties.
    /// </summary>
    internal PublishSheetEventArgs(System.IntPtr dmmSheetReactorInfo, Solvania.Renvevel.DatabaseServices.PlotRotation plotrotation, Solvania.Renvevel.DatabaseServices.PlotPaperUnit plotpaperunit, Solvania.Renvevel.PlottingServices.PlotLogger plotlogger, Solvania.Renvevel.DatabaseServices.PlotType plottype, Solvania.Renvevel.DatabaseServices.Database database, Solvania.Renvevel.DatabaseServices.ObjectId plotlayoutid) {
      m_pDMMSheetReactorInfo = dmmSheetReactorInfo;
      m_plotrotation = plotrotation;
      m_plotpaperunit = plotpaperunit;
      m_plotlogger = plotlogger;
      m_plottype = plottype;
      m_database = database;
      m_plotlayoutid = plotlayoutid;
    }

    public void AddPagePropertyRange(EPlotProperty[] properties) {
      throw new Solvania.Renvevel.Runtime.Exception(Solvania.Renvevel.Runtime.ErrorStatus.NotImplementedYet);
    }

    public void AddPageResourceRange(EPlotResource[] resources) {
      throw new Solvania.Renvevel.Runtime.Exception(Solvania.Renvevel.Runtime.ErrorStatus.NotImplementedYet);
    }

    public Solvania.Renvevel.DatabaseServices.PlotPaperUnit PlotPaperUnit {
      get {
        return (m_plotpaperunit);
      }
    }

    public Solvania.Renvevel.DatabaseServices.PlotRotation PlotRotation {
      get {
        return (m_plotrotation);
      }
    }

    public Solvania.Renvevel.DatabaseServices.PlotType PlotType {
      get {
        return (m_plottype);
      }
    }

    public Solvania.Renvevel.DatabaseServices.ObjectId PlotLayoutId {
      get {
        return (m_plotlayoutid);
      }
    }

    public Solvania.Renvevel.DatabaseServices.Database Database {
      get {
        return (m_database);
      }
    }

    public Solvania.Renvevel.PlottingServices.PlotLogger PlotLogger {
      get {
        return (m_plotlogger);
      }
    }
  }

  /// <summary>
  /// Argument for BeginEntity and EndEntity, dispatched through FireBeginEntity and FireEndEntity.
  /// </summary>
  public class PublishEntityEventArgs: System.EventArgs {
    private Solvania.Renvevel.DatabaseServices.Entity m_entity;

    private Solvania.Renvevel.PlottingServices.PlotLogger m_plotlogger;

    /// <summary>
    /// Cancellation state as reported at construction. Nothing in this class changes it, so every
    /// handler of one event sees the same value.
    /// </summary>
    private bool m_iscancelled;

    private string m_uniqueentityid;

    private Solvania.Renvevel.DatabaseServices.ObjectId m_effectiveblocklayerid;

    private System.IntPtr m_pDMMEntityReactorInfo;

    private unsafe GcDMMEntityReactorInfo* GetImpObj() {
      var impObj = m_pDMMEntityReactorInfo.ToPointer();
      System.GC.KeepAlive(this);
      return ((GcDMMEntityReactorInfo*)impObj);
    }

    internal PublishEntityEventArgs() {
    }

    /// <summary>
    /// iscancelled is marshaled as one byte, like the other bool parameters in this file.
    /// </summary>
    internal PublishEntityEventArgs(System.IntPtr dmmEntityReactorInfo, Solvania.Renvevel.DatabaseServices.Entity entity, Solvania.Renvevel.PlottingServices.PlotLogger plotlogger, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool iscancelled, string uniqueentityid, Solvania.Renvevel.DatabaseServices.ObjectId effectiveblocklayerid) {
      m_pDMMEntityReactorInfo = dmmEntityReactorInfo;
      m_entity = entity;
      m_plotlogger = plotlogger;
      m_iscancelled = iscancelled;
      m_uniqueentityid = uniqueentityid;
      m_effectiveblocklayerid = effectiveblocklayerid;
    }

    public Solvania.Renvevel.DatabaseServices.ObjectId EffectiveBlockLayerId {
      get {
        return (m_effectiveblocklayerid);
      }
    }

    public Solvania.Renvevel.DatabaseServices.Entity Entity {
      get {
        return (m_entity);
      }
    }

    public string UniqueEntityId {
      get {
        return (m_uniqueentityid);
      }
    }

    public bool IsCancelled {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return (m_iscancelled);
      }
    }

    public Solvania.Renvevel.PlottingServices.PlotLogger PlotLogger {
      get {
        return (m_plotlogger);
      }
    }
  }
}

namespace Solvania.Renvevel.Publishing {
  public sealed partial class Publisher: System.MarshalByRefObject {
    /// <summary>
    /// Native reactor pointers, one for each event group: the publish events, the options-dialog
    /// event and the sheet and entity metadata events.
    /// </summary>
    private unsafe MgPublishReactor* m_publishReactor;

    private unsafe MgPublishUIReactor* m_publishUIReactor;

    private unsafe MgDwfMetadataManagerReactor* m_dwfMetadataManagerReactor;

    /// <summary>
    /// One multicast delegate per event, null while no handler is attached. The accessors test that
    /// null state to decide whether to register or unregister with the native reactor.
    /// </summary>
    private AboutToBeginBackgroundPublishingEventHandler m_pAboutToBeginBackgroundPublishingEvent;

    private AboutToBeginPublishingEventHandler m_pAboutToBeginPublishingEvent;

    private BeginPublishingSheetEventHandler m_pBeginPublishingSheetEvent;

    private BeginAggregationEventHandler m_pBeginAggregationEvent;

    private AboutToEndPublishingEventHandler m_pAboutToEndPublishingEvent;

    private AboutToMoveFileEventHandler m_pAboutToMoveFileEvent;

    private EndPublishEventHandler m_pEndPublishEvent;

    private CancelledOrFailedPublishingEventHandler m_pCancelledOrFailedPublishingEvent;

    private InitPublishOptionsDialogEventHandler m_pInitPublishOptionsDialogEvent;

    private BeginSheetEventHandler m_pBeginSheetEvent;

    private BeginEntityEventHandler m_pBeginEntityEvent;

    private EndEntityEventHandler m_pEndEntityEvent;

    private EndSheetEventHandler m_pEndSheetEvent;

    internal Publisher() {
    }

    internal static unsafe void loadPublish(HINSTANCE__** hInst) {
    }

    public int PublishDsd(string dsdFile, Solvania.Renvevel.PlottingServices.PlotProgressDialog plotProgressDialog) {
      throw new Solvania.Renvevel.Runtime.Exception(Solvania.Renvevel.Runtime.ErrorStatus.NotImplementedYet);
    }

    /// <summary>
    /// Each Fire method invokes its handlers synchronously on the caller's thread, in subscription
    /// order, with this Publisher as sender. With no handler attached it does nothing. An exception
    /// thrown by one handler propagates out and skips the handlers after it.
    /// </summary>
    public void FireAboutToBeginBackgroundPublishing(AboutToBeginBackgroundPublishingEventArgs e) {
      if (m_pAboutToBeginBackgroundPublishingEvent is not null) {
        m_pAboutToBeginBackgroundPublishingEvent(this, e);
      }
    }

    public void FireAboutToBeginPublishing(AboutToBeginPublishingEventArgs e) {
      if (m_pAboutToBeginPublishingEvent is not null) {
        m_pAboutToBeginPublishingEvent(this, e);
      }
    }

    public void FireBeginPublishingSheet(BeginPublishingSheetEventArgs e) {
      if (m_pBeginPublishingSheetEvent is not null) {
        m_pBeginPublishingSheetEvent(this, e);
      }
    }

    public void FireBeginAggregation(BeginAggregationEventArgs e) {
      if (m_pBeginAggregationEvent is not null) {
        m_pBeginAggregationEvent(this, e);
      }
    }

    /// <summary>
    /// AboutToEndPublishing, AboutToMoveFile, EndPublish and CancelledOrFailedPublishing all share
    /// PublishEventArgs as their argument type.
    /// </summary>
    public void FireAboutToEndPublishing(PublishEventArgs e) {
      if (m_pAboutToEndPublishingEvent is not null) {
        m_pAboutToEndPublishingEvent(this, e);
      }
    }

    public void FireAboutToMoveFile(PublishEventArgs e) {
      if (m_pAboutToMoveFileEvent is not null) {
        m_pAboutToMoveFileEvent(this, e);
      }
    }

    public void FireEndPublish(PublishEventArgs e) {
      if (m_pEndPublishEvent is not null) {
        m_pEndPublishEvent(this, e);
      }
    }

    public void FireCancelledOrFailedPublishing(PublishEventArgs e) {
      if (m_pCancelledOrFailedPublishingEvent is not null) {
        m_pCancelledOrFailedPublishingEvent(this, e);
      }
    }

    public void FireInitPublishOptionsDialog(PublishUIEventArgs e) {
      if (m_pInitPublishOptionsDialogEvent is not null) {
        m_pInitPublishOptionsDialogEvent(this, e);
      }
    }

    public void FireBeginSheet(PublishSheetEventArgs e) {
      if (m_pBeginSheetEvent is not null) {
        m_pBeginSheetEvent(this, e);
      }
    }

    /// <summary>
    /// BeginEntity and EndEntity share PublishEntityEventArgs, just as BeginSheet and EndSheet
    /// share PublishSheetEventArgs.
    /// </summary>
    public void FireBeginEntity(PublishEntityEventArgs e) {
      if (m_pBeginEntityEvent is not null) {
        m_pBeginEntityEvent(this, e);
      }
    }

    public void FireEndEntity(PublishEntityEventArgs e) {
      if (m_pEndEntityEvent is not null) {
        m_pEndEntityEvent(this, e);
      }
    }

    public void FireEndSheet(PublishSheetEventArgs e) {
      if (m_pEndSheetEvent is not null) {
        m_pEndSheetEvent(this, e);
      }
    }

    /// <summary>
    /// Lazy native subscription: event 16 is registered with the metadata reactor only when the
    /// first handler arrives, before that handler is combined in. It is released when
    /// Delegate.Remove leaves the list empty. Example: adding A and then B registers once; removing
    /// A keeps the registration; removing B makes the list null and unregisters.
    /// </summary>
    public event EndSheetEventHandler EndSheet {
      add {
        if (m_pEndSheetEvent is null) {
          addDwfMetadataManagerReactorEvent(16);
        }
        // Delegate.Combine builds a new invocation list instead of changing the old one, so a Fire
        // call already invoking the previous list is unaffected.
        m_pEndSheetEvent = (EndSheetEventHandler)System.Delegate.Combine(m_pEndSheetEvent, value);;
        // Keeps this Publisher reachable until both the native registration and the field update
        // have completed.
        System.GC.KeepAlive(this);
      }

      remove {
        // Removing a handler that was never added returns the list unchanged. Only an empty result
        // triggers unregistration.
        var handler = (EndSheetEventHandler)System.Delegate.Remove(m_pEndSheetEvent, value);
        m_pEndSheetEvent = handler;
        if (handler is null) {
          removeDwfMetadataManagerReactorEvent(16);
        }
      }
    }

    public event EndEntityEventHandler EndEntity {
      add {
        if (m_pEndEntityEvent is null) {
          addDwfMetadataManagerReactorEvent(4);
        }
        m_pEndEntityEvent = (EndEntityEventHandler)System.Delegate.Combine(m_pEndEntityEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (EndEntityEventHandler)System.Delegate.Remove(m_pEndEntityEvent, value);
        m_pEndEntityEvent = handler;
        if (handler is null) {
          removeDwfMetadataManagerReactorEvent(4);
        }
      }
    }

    public event BeginEntityEventHandler BeginEntity {
      add {
        if (m_pBeginEntityEvent is null) {
          addDwfMetadataManagerReactorEvent(2);
        }
        m_pBeginEntityEvent = (BeginEntityEventHandler)System.Delegate.Combine(m_pBeginEntityEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (BeginEntityEventHandler)System.Delegate.Remove(m_pBeginEntityEvent, value);
        m_pBeginEntityEvent = handler;
        if (handler is null) {
          removeDwfMetadataManagerReactorEvent(2);
        }
      }
    }

    public event BeginSheetEventHandler BeginSheet {
      add {
        if (m_pBeginSheetEvent is null) {
          addDwfMetadataManagerReactorEvent(8);
        }
        m_pBeginSheetEvent = (BeginSheetEventHandler)System.Delegate.Combine(m_pBeginSheetEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (BeginSheetEventHandler)System.Delegate.Remove(m_pBeginSheetEvent, value);
        m_pBeginSheetEvent = handler;
        if (handler is null) {
          removeDwfMetadataManagerReactorEvent(8);
        }
      }
    }

    /// <summary>
    /// This event goes to the UI reactor, so its value 2 is separate from the 2 used by BeginEntity
    /// and by AboutToBeginBackgroundPublishing, which go to other reactors.
    /// </summary>
    public event InitPublishOptionsDialogEventHandler InitPublishOptionsDialog {
      add {
        if (m_pInitPublishOptionsDialogEvent is null) {
          addPublishUIEvent(2);
        }
        m_pInitPublishOptionsDialogEvent = (InitPublishOptionsDialogEventHandler)System.Delegate.Combine(m_pInitPublishOptionsDialogEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (InitPublishOptionsDialogEventHandler)System.Delegate.Remove(m_pInitPublishOptionsDialogEvent, value);
        m_pInitPublishOptionsDialogEvent = handler;
        if (handler is null) {
          removePublishUIEvent(2);
        }
      }
    }

    /// <summary>
    /// The publish-reactor events each pass a different value, from 2 doubling per event up to 256,
    /// to addPublishEvent and the same value to removePublishEvent. A new event in this group needs
    /// a value not already used here.
    /// </summary>
    public event CancelledOrFailedPublishingEventHandler CancelledOrFailedPublishing {
      add {
        if (m_pCancelledOrFailedPublishingEvent is null) {
          addPublishEvent(256);
        }
        m_pCancelledOrFailedPublishingEvent = (CancelledOrFailedPublishingEventHandler)System.Delegate.Combine(m_pCancelledOrFailedPublishingEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (CancelledOrFailedPublishingEventHandler)System.Delegate.Remove(m_pCancelledOrFailedPublishingEvent, value);
        m_pCancelledOrFailedPublishingEvent = handler;
        if (handler is null) {
          removePublishEvent(256);
        }
      }
    }

    public event EndPublishEventHandler EndPublish {
      add {
        if (m_pEndPublishEvent is null) {
          addPublishEvent(128);
        }
        m_pEndPublishEvent = (EndPublishEventHandler)System.Delegate.Combine(m_pEndPublishEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (EndPublishEventHandler)System.Delegate.Remove(m_pEndPublishEvent, value);
        m_pEndPublishEvent = handler;
        if (handler is null) {
          removePublishEvent(128);
        }
      }
    }

    public event AboutToMoveFileEventHandler AboutToMoveFile {
      add {
        if (m_pAboutToMoveFileEvent is null) {
          addPublishEvent(64);
        }
        m_pAboutToMoveFileEvent = (AboutToMoveFileEventHandler)System.Delegate.Combine(m_pAboutToMoveFileEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (AboutToMoveFileEventHandler)System.Delegate.Remove(m_pAboutToMoveFileEvent, value);
        m_pAboutToMoveFileEvent = handler;
        if (handler is null) {
          removePublishEvent(64);
        }
      }
    }

    public event AboutToEndPublishingEventHandler AboutToEndPublishing {
      add {
        if (m_pAboutToEndPublishingEvent is null) {
          addPublishEvent(32);
        }
        m_pAboutToEndPublishingEvent = (AboutToEndPublishingEventHandler)System.Delegate.Combine(m_pAboutToEndPublishingEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (AboutToEndPublishingEventHandler)System.Delegate.Remove(m_pAboutToEndPublishingEvent, value);
        m_pAboutToEndPublishingEvent = handler;
        if (handler is null) {
          removePublishEvent(32);
        }
      }
    }

    public event BeginAggregationEventHandler BeginAggregation {
      add {
        if (m_pBeginAggregationEvent is null) {
          addPublishEvent(16);
        }
        m_pBeginAggregationEvent = (BeginAggregationEventHandler)System.Delegate.Combine(m_pBeginAggregationEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (BeginAggregationEventHandler)System.Delegate.Remove(m_pBeginAggregationEvent, value);
        m_pBeginAggregationEvent = handler;
        if (handler is null) {
          removePublishEvent(16);
        }
      }
    }

    public event BeginPublishingSheetEventHandler BeginPublishingSheet {
      add {
        if (m_pBeginPublishingSheetEvent is null) {
          addPublishEvent(8);
        }
        m_pBeginPublishingSheetEvent = (BeginPublishingSheetEventHandler)System.Delegate.Combine(m_pBeginPublishingSheetEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (BeginPublishingSheetEventHandler)System.Delegate.Remove(m_pBeginPublishingSheetEvent, value);
        m_pBeginPublishingSheetEvent = handler;
        if (handler is null) {
          removePublishEvent(8);
        }
      }
    }

    public event AboutToBeginPublishingEventHandler AboutToBeginPublishing {
      add {
        if (m_pAboutToBeginPublishingEvent is null) {
          addPublishEvent(4);
        }
        m_pAboutToBeginPublishingEvent = (AboutToBeginPublishingEventHandler)System.Delegate.Combine(m_pAboutToBeginPublishingEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (AboutToBeginPublishingEventHandler)System.Delegate.Remove(m_pAboutToBeginPublishingEvent, value);
        m_pAboutToBeginPublishingEvent = handler;
        if (handler is null) {
          removePublishEvent(4);
        }
      }
    }

    public event AboutToBeginBackgroundPublishingEventHandler AboutToBeginBackgroundPublishing {
      add {
        if (m_pAboutToBeginBackgroundPublishingEvent is null) {
          addPublishEvent(2);
        }
        m_pAboutToBeginBackgroundPublishingEvent = (AboutToBeginBackgroundPublishingEventHandler)System.Delegate.Combine(m_pAboutToBeginBackgroundPublishingEvent, value);;
        System.GC.KeepAlive(this);
      }

      remove {
        var handler = (AboutToBeginBackgroundPublishingEventHandler)System.Delegate.Remove(m_pAboutToBeginBackgroundPublishingEvent, value);
        m_pAboutToBeginBackgroundPublishingEvent = handler;
        if (handler is null) {
          removePublishEvent(2);
        }
      }
    }
  }
}

namespace Solvania.Renvevel.ApplicationServices {
  /// <summary>
  /// Immutable carrier for a profile name, which is stored as given, including null.
  /// </summary>
  public sealed class ProfileEventArgs: System.EventArgs {
    private string m_profileName;

    internal ProfileEventArgs(string profileName) {
      m_profileName = profileName;
    }

    public string ProfileName {
      get {
        return (m_profileName);
      }
    }
  }
}

namespace Solvania.Renvevel.ApplicationServices {
  /// <summary>
  /// Owns one open registry key handle. Close and both Dispose paths close it through RegCloseKey
  /// and then null the field, so whichever runs first does the closing and later calls find null
  /// and skip it.
  /// </summary>
  internal partial class ConfigurationSectionOnRegistry : IConfigurationSection {
    private unsafe HKEY__* m_hKey;

    /// <summary>
    /// Fixed at construction. throwIfReadOnly turns it into an IsReading error for any caller that
    /// would write.
    /// </summary>
    private bool m_readOnly;

    /// <summary>
    /// Guard for write operations: throws a runtime exception with status IsReading when the
    /// section was opened read-only, and returns without effect otherwise.
    /// </summary>
    private void throwIfReadOnly() {
      if (m_readOnly) {
        throw new Solvania.Renvevel.Runtime.Exception(Solvania.Renvevel.Runtime.ErrorStatus.IsReading);
      }
    }

    private void DisposeCore() {
      ReleaseKey();
    }

    /// <summary>
    /// Copies the handle to a local before testing it, closes it, then clears the field so that a
    /// repeated call does nothing.
    /// </summary>
    private unsafe void ReleaseKey() {
      var key = m_hKey;
      if (key != null) {
        NativeMethods.RegCloseKey(key);
        m_hKey = null;
      }
      // Holds this object reachable until the native close has returned.
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Takes ownership of a key that is already open. Nothing here opens or duplicates it, so the
    /// caller must not close the same handle as well.
    /// </summary>
    public unsafe ConfigurationSectionOnRegistry(HKEY__* hKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool readOnly) {
      m_hKey = hKey;
      m_readOnly = readOnly;
    }

    /// <summary>
    /// Performs the same close as ReleaseKey. After Close, Dispose finds the field null and does
    /// not close the key again.
    /// </summary>
    public virtual unsafe void Close() {
      var key = m_hKey;
      if (key != null) {
        NativeMethods.RegCloseKey(key);
      }
      m_hKey = null;
    }

    public virtual bool IsReadOnly {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return (m_readOnly);
      }
    }

    /// <summary>
    /// Both branches end in ReleaseKey, with disposing true by way of DisposeCore and otherwise
    /// directly. Closing a native handle does not depend on other managed objects still being
    /// usable.
    /// </summary>
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
      if (disposing) {
        DisposeCore();
      }
      else {
        ReleaseKey();
      }
    }

    /// <summary>
    /// Standard dispose pattern: release the key, then call SuppressFinalize so the runtime does
    /// not run a finalizer for this object. KeepAlive keeps it reachable through both calls.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
      System.GC.KeepAlive(this);
    }
  }
}
