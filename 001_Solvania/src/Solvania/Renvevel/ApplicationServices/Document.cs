/*
 * Wraps a native document pointer and turns its notifications into .NET events. Each public event
 * keeps its handlers in one of the internal delegate fields. Its add accessor passes a distinct
 * power-of-two value to reactorAddRef, and its remove accessor passes the same value to
 * reactorRelease once the field becomes null. The internal Fire methods invoke the matching field
 * with this document as sender and do nothing when it is null. The editor, graphics manager and
 * user data table are each created on first access and cached in private fields for the wrapper's
 * lifetime.
 */
#pragma warning disable 1591, 1592

using Solvania.Renvevel.Collections;

namespace Solvania.Renvevel.ApplicationServices {
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Solvania.Renvevel.Runtime;

using Solvania.Renvevel.Internal;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.EditorInput;
using Solvania.Renvevel.GraphicsSystem;

using GcDb;
using GcDbApplicationServices;

using IntPtr = System.IntPtr;

[Wrapper("AcApDocument")]
public sealed partial class Document : DisposableWrapper
{
  /// <summary>
  /// Releases the native document through gcrxRelease, using the pointer from GetImpObj; KeepAlive
  /// keeps this wrapper reachable until that call has returned.
  /// </summary>
  unsafe protected sealed override void DeleteUnmanagedObject()
  {
    Module1.gcrxRelease((GcRxObject*)GetImpObj());
    GC.KeepAlive(this);
  }

  /// <summary>
  /// Reads the native handle and casts it to the document type. KeepAlive after the read stops the
  /// wrapper from being collected, and its native object released, before the handle has been
  /// fetched.
  /// </summary>
  internal unsafe GcApDocument* GetImpObj()
  {
    IntPtr retval = UnmanagedObject;
    GC.KeepAlive(this);
    return (GcApDocument*)retval.ToPointer();
  }
  
  /// <summary>
  /// One delegate per public event below, null while it has no handlers. The event accessors update
  /// these fields and the Fire methods read them.
  /// </summary>
  internal CommandEventHandler m_pCommandFailedEvent=null;
  internal CommandEventHandler m_pCommandCancelledEvent=null;
  internal CommandEventHandler m_pCommandEndedEvent=null;
  internal EventHandler m_pCloseAbortedEvent=null;
  internal EventHandler m_pLispCancelledEvent=null;
  internal DocumentBeginCloseEventHandler m_pBeginDocumentCloseEvent=null;
  internal EventHandler m_pCloseWillStartEvent=null;
  internal EventHandler m_pLispEndedEvent=null;
  internal UnknownCommandEventHandler m_pUnknownCommandEvent=null;
  internal EventHandler m_pViewChangedEvent=null;
  internal LispWillStartEventHandler m_pLispWillStartEvent=null;
  internal CommandEventHandler m_pCommandWillStartEvent=null;
  internal EventHandler m_pImpliedSelectionChangedEvent=null;
  internal DrawingOpenEventHandler m_pBeginDwgOpenEvent=null;
  internal DrawingOpenEventHandler m_pEndDwgOpenEvent=null;
  internal LayoutSwitchedEventHandler m_pLayoutSwitchedEvent=null;
  internal LayoutSwitchingEventHandler m_pLayoutSwitchingEvent=null;
  internal ModelessOperationEventHandler m_pModelessOperationWillStartEvent=null;
  internal ModelessOperationEventHandler m_pModelessOperationEndedEvent=null;
  /// <summary>
  /// Caches filled lazily by the Editor, GraphicsManager and UserData getters; each stays null
  /// until its first access.
  /// </summary>
  private Solvania.Renvevel.EditorInput.Editor m_editor=null;
  private Manager m_gsManager=null;
  private Hashtable m_userData=null;

  #region editorReactor
  internal unsafe CDocumentReactor* m_editorReactor;
  /// <summary>
  /// Invokes the CommandFailed handlers with this document as sender; with no subscribers the field
  /// is null and nothing runs. Every Fire method below follows the same pattern for its own field.
  /// </summary>
  internal void FireCommandFailed(CommandEventArgs  e)
  {
      if (m_pCommandFailedEvent != null)
          m_pCommandFailedEvent(this, e);
  }

  internal void FireCommandCancelled(CommandEventArgs  e)
  {
      if (m_pCommandCancelledEvent != null)
          m_pCommandCancelledEvent(this, e);
  }

  internal void FireCommandEnded(CommandEventArgs  e)
  {
      if (m_pCommandEndedEvent != null)
          m_pCommandEndedEvent(this, e);
  }

  internal void FireCommandWillStart(CommandEventArgs  e)
  {
      if (m_pCommandWillStartEvent != null)
          m_pCommandWillStartEvent(this, e);
  }

  internal void FireUnknownCommand(UnknownCommandEventArgs  e)
  {
      if (m_pUnknownCommandEvent != null)
          m_pUnknownCommandEvent(this, e);
  }

  internal void FireViewChanged(EventArgs  e)
  {
      if (m_pViewChangedEvent != null)
          m_pViewChangedEvent(this, e);
  }

  internal void FireLispCancelled(EventArgs  e)
  {
      if (m_pLispCancelledEvent != null)
          m_pLispCancelledEvent(this, e);
  }

  internal void FireLispWillStart(LispWillStartEventArgs  e)
  {
      if (m_pLispWillStartEvent != null)
          m_pLispWillStartEvent(this, e);
  }

  internal void FireLispEnded(EventArgs  e)
  {
      if (m_pLispEndedEvent != null)
          m_pLispEndedEvent(this, e);
  }

  /// <summary>
  /// The arguments object is handed to every BeginDocumentClose handler unchanged, so all handlers
  /// see the same instance.
  /// </summary>
  internal void FireBeginDocumentClose(DocumentBeginCloseEventArgs  e)
  {
      if (m_pBeginDocumentCloseEvent != null)
          m_pBeginDocumentCloseEvent(this, e);
  }

  internal void FireCloseAborted(EventArgs  e)
  {
      if (m_pCloseAbortedEvent != null)
          m_pCloseAbortedEvent(this, e);
  }

  internal void FireCloseWillStart(EventArgs  e)
  {
      if (m_pCloseWillStartEvent != null)
          m_pCloseWillStartEvent(this, e);
  }

  internal void FireImpliedSelectionChanged(EventArgs  e)
  {
    if (m_pImpliedSelectionChangedEvent != null)
      m_pImpliedSelectionChangedEvent(this, e);
  }

  /// <summary>
  /// Begin and end of a drawing open use separate fields, so a handler added to BeginDwgOpen is not
  /// called from FireEndDwgOpen.
  /// </summary>
  internal void FireBeginDwgOpen(DrawingOpenEventArgs  e)
  {
        if (m_pBeginDwgOpenEvent != null)
          m_pBeginDwgOpenEvent(this, e);
  }

  internal void FireEndDwgOpen(DrawingOpenEventArgs  e)
  {
        if (m_pEndDwgOpenEvent != null)
          m_pEndDwgOpenEvent(this, e);
  }

  /// <summary>
  /// LayoutSwitched and LayoutSwitching keep separate handler lists and argument types, so each
  /// must be subscribed on its own.
  /// </summary>
  internal void FireLayoutSwitched(LayoutSwitchedEventArgs  e)
  {
    if (m_pLayoutSwitchedEvent != null)
      m_pLayoutSwitchedEvent(this, e);
  }

  internal void FireLayoutSwitching(LayoutSwitchingEventArgs  e)
  {
    if (m_pLayoutSwitchingEvent != null)
      m_pLayoutSwitchingEvent(this, e);
  }
  /// <summary>
  /// The will-start and ended notifications for modeless operations share one argument type but use
  /// two fields.
  /// </summary>
  internal void FireModelessOperationWillStart(ModelessOperationEventArgs  e)
  {
      if (m_pModelessOperationWillStartEvent != null)
          m_pModelessOperationWillStartEvent(this, e);
  }

  internal void FireModelessOperationEnded(ModelessOperationEventArgs  e)
  {
      if (m_pModelessOperationEndedEvent != null)
          m_pModelessOperationEndedEvent(this, e);
  }
  #endregion

#region Manual Code
  /// <summary>
  /// Creates document managed wrapper.
  /// </summary>
  /// <param name="unmanagedPointer">
  /// unmanaged GcApDocument pointer.
  /// </param>
  /// <returns>
  /// Reference to created Document managed wrapper.
  /// </returns>
  /// <remarks>
  /// This is an advanced method.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public static unsafe Document Create(IntPtr unmanagedPointer)
  {
      // Casts the raw handle to a native document pointer, forwards it to the typed-pointer
      // overload of Create and returns that overload's result.
      return Create((GcApDocument*)unmanagedPointer.ToPointer());
  }

  public DocumentLock LockDocument()
  {
      // Shorthand for a write lock: passes DocumentLockMode.Write, two nulls and true to the
      // four-argument overload and returns the lock it gives back.
      return LockDocument(DocumentLockMode.Write, null, null, true);
  }

  public DocumentLockMode LockMode()
  {
      // Forwards to the LockMode overload with false and returns its result.
      return LockMode(false);
  }

  /// <summary>
  /// Each subscription calls reactorAddRef with 4096, so adding three handlers makes three calls.
  /// The remover calls reactorRelease with 4096 only when the list is empty afterwards, which also
  /// happens when removing from a list that was already empty.
  /// </summary>
  public event EventHandler ImpliedSelectionChanged
  {
      add
      {
          m_pImpliedSelectionChangedEvent += value;
          this.reactorAddRef(4096L);
      }
      remove
      {
          m_pImpliedSelectionChangedEvent -= value;
          if (null == m_pImpliedSelectionChangedEvent)
            this.reactorRelease(4096L);
      }
  }

  /// <summary>
  /// Same add and remove pattern, with the value 2048. Every event here has its own power of two,
  /// from 2 up to 524288, so no two events pass the same value.
  /// </summary>
  public event EventHandler CloseWillStart
  {
      add
      {
          m_pCloseWillStartEvent += value;
          this.reactorAddRef(2048L);
      }
      remove
      {
          m_pCloseWillStartEvent -= value;
          if (null == m_pCloseWillStartEvent)
            this.reactorRelease(2048L);
      }
  }

  public event EventHandler CloseAborted
  {
      add
      {
          m_pCloseAbortedEvent += value;
          this.reactorAddRef(1024L);
      }
      remove
      {
          m_pCloseAbortedEvent -= value;
          if (null == m_pCloseAbortedEvent)
            this.reactorRelease(1024L);
      }
  }

  /// <summary>
  /// Handlers receive DocumentBeginCloseEventArgs through FireBeginDocumentClose; the reactor value
  /// for this event is 256.
  /// </summary>
  public event DocumentBeginCloseEventHandler BeginDocumentClose
  {
      add
      {
          m_pBeginDocumentCloseEvent += value;
          this.reactorAddRef(256L);
      }
      remove
      {
          m_pBeginDocumentCloseEvent -= value;
          if (null == m_pBeginDocumentCloseEvent)
            this.reactorRelease(256L);
      }
  }

  /// <summary>
  /// The two drawing-open events use neighbouring values, 8192 and 16384, but are counted
  /// separately.
  /// </summary>
  public event DrawingOpenEventHandler BeginDwgOpen
  {
    add
    {
      m_pBeginDwgOpenEvent += value;
      this.reactorAddRef(8192L);
    }
    remove
    {
      m_pBeginDwgOpenEvent -= value;
      if (null == m_pBeginDwgOpenEvent)
        this.reactorRelease(8192L);
    }
  }

  public event DrawingOpenEventHandler EndDwgOpen
  {
    add
    {
      m_pEndDwgOpenEvent += value;
      this.reactorAddRef(16384L);
    }
    remove
    {
      m_pEndDwgOpenEvent -= value;
      if (null == m_pEndDwgOpenEvent)
        this.reactorRelease(16384L);
    }
  }

  /// <summary>
  /// The three Lisp events use 64, 128 and 512. These values are not adjacent, because 256 belongs
  /// to BeginDocumentClose.
  /// </summary>
  public event EventHandler LispCancelled
  {
      add
      {
          m_pLispCancelledEvent += value;
          this.reactorAddRef(64L);
      }
      remove
      {
          m_pLispCancelledEvent -= value;
          if (null == m_pLispCancelledEvent)
            this.reactorRelease(64L);
      }
  }

  public event EventHandler LispEnded
  {
      add
      {
          m_pLispEndedEvent += value;
          this.reactorAddRef(512L);
      }
      remove
      {
          m_pLispEndedEvent -= value;
          if (null == m_pLispEndedEvent)
            this.reactorRelease(512L);
      }
  }

  public event LispWillStartEventHandler LispWillStart
  {
      add
      {
          m_pLispWillStartEvent += value;
          this.reactorAddRef(128L);
      }
      remove
      {
          m_pLispWillStartEvent -= value;
          if (null == m_pLispWillStartEvent)
            this.reactorRelease(128L);
      }
  }

  /// <summary>
  /// The command events use the lowest values, 2, 4, 8, 16 and 32. No event in this class uses 1.
  /// </summary>
  public event CommandEventHandler CommandFailed
  {
      add
      {
          m_pCommandFailedEvent += value;
          this.reactorAddRef(2L);
      }
      remove
      {
          m_pCommandFailedEvent -= value;
          if (null == m_pCommandFailedEvent)
            this.reactorRelease(2L);
      }
  }

  public event CommandEventHandler CommandCancelled
  {
      add
      {
          m_pCommandCancelledEvent += value;
          this.reactorAddRef(4L);
      }
      remove
      {
          m_pCommandCancelledEvent -= value;
          if (null == m_pCommandCancelledEvent)
            this.reactorRelease(4L);
      }
  }

  public event CommandEventHandler CommandEnded
  {
      add
      {
          m_pCommandEndedEvent += value;
          this.reactorAddRef(8L);
      }
      remove
      {
          m_pCommandEndedEvent -= value;
          if (null == m_pCommandEndedEvent)
            this.reactorRelease(8L);
      }
  }

  public event CommandEventHandler CommandWillStart
  {
      add
      {
          m_pCommandWillStartEvent += value;
          this.reactorAddRef(16L);
      }
      remove
      {
          m_pCommandWillStartEvent -= value;
          if (null == m_pCommandWillStartEvent)
            this.reactorRelease(16L);
      }
  }

  public event UnknownCommandEventHandler UnknownCommand
  {
      add
      {
          m_pUnknownCommandEvent += value;
          this.reactorAddRef(32L);
      }
      remove
      {
          m_pUnknownCommandEvent -= value;
          if (null == m_pUnknownCommandEvent)
            this.reactorRelease(32L);
      }
  }

  /// <summary>
  /// ViewChanged uses 32768 and has no arguments beyond EventArgs.
  /// </summary>
  public event EventHandler ViewChanged
  {
      add
      {
          m_pViewChangedEvent += value;
          this.reactorAddRef(32768L);
      }
      remove
      {
          m_pViewChangedEvent -= value;
          if (null == m_pViewChangedEvent)
            this.reactorRelease(32768L);
      }
  }

  /// <summary>
  /// The layout events use 65536 and 131072. Their removers test the field with the operands
  /// swapped, with the same effect as the other removers.
  /// </summary>
  public event LayoutSwitchedEventHandler LayoutSwitched
  {
    add
    {
      m_pLayoutSwitchedEvent += value;
      this.reactorAddRef(65536L);
    }
    remove
    {
      m_pLayoutSwitchedEvent -= value;
      if (m_pLayoutSwitchedEvent == null)
        this.reactorRelease(65536L);
    }
  }

  public event LayoutSwitchingEventHandler LayoutSwitching
  {
    add
    {
      m_pLayoutSwitchingEvent += value;
      this.reactorAddRef(131072L);
    }
    remove
    {
      m_pLayoutSwitchingEvent -= value;
      if (m_pLayoutSwitchingEvent == null)
        this.reactorRelease(131072L);
    }
  }

  /// <summary>
  /// The modeless operation events hold the two highest values, 262144 and 524288.
  /// </summary>
  public event ModelessOperationEventHandler ModelessOperationWillStart
  {
      add
      {
          m_pModelessOperationWillStartEvent += value;
          this.reactorAddRef(262144L);
      }
      remove
      {
          m_pModelessOperationWillStartEvent -= value;
          if (null == m_pModelessOperationWillStartEvent)
              this.reactorRelease(262144L);
      }
  }

  public event ModelessOperationEventHandler ModelessOperationEnded
  {
      add
      {
          m_pModelessOperationEndedEvent += value;
          this.reactorAddRef(524288L);
      }
      remove
      {
          m_pModelessOperationEndedEvent -= value;
          if (null == m_pModelessOperationEndedEvent)
              this.reactorRelease(524288L);
      }
  }

  /// <summary>
  /// GraphicsManager of the document
  /// </summary>
  public unsafe Manager GraphicsManager
  {
    get
    {
      // The native graphics manager is fetched only on the first read, by calling gcgsGetGsManager
      // with 0 and wrapping the returned pointer in a Manager. Later reads return that same cached
      // wrapper.
      if (m_gsManager == null)
      {
        IntPtr val = new IntPtr((void*)Module1.gcgsGetGsManager(0));
        m_gsManager = new Manager(val);
      }
      GC.KeepAlive(this);
      return m_gsManager;

    }
  }

  /// <summary>
  /// UserData of the document
  /// </summary>
  public Hashtable UserData
  {
    get
    {
      // Created empty on first read and never replaced afterwards, so entries stored by one caller
      // stay visible to every later reader of this document's UserData.
      if (m_userData == null)
        m_userData = new Hashtable();

      return m_userData;
    }
  }

  /// <summary>
  /// Returns the database of a document.
  /// </summary>
  public Database Database
  {
      get
      {
          // Each read calls TryGetDatabase again, because no database reference is cached on the
          // document.
          return TryGetDatabase();
      }
  }
#endregion Manual Code

  public EditorInput.Editor Editor
  {
      get
      {
          // The Editor is built once, with this document passed in. Its Disposed event is wired to
          // CommandContextDisposed at that moment, so the handler is attached once per cached
          // editor.
          if (null == m_editor)
          {
              m_editor = new EditorInput.Editor(this);
              m_editor.Disposed += CommandContextDisposed;
          }

          return m_editor;
      }
  }
}
}
#pragma warning restore 1591, 1592
