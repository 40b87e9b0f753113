/*
 * Exposes one document's command line to managed plug-ins. The view, space, regen and
 * command-version methods call Module1 routines and then GC.KeepAlive(this). The Get* prompt
 * methods turn a bare message into an options object and then pass it on. Point, corner, string,
 * keyword, integer, double, distance and angle prompts go to DoPrompt; drags and file names use
 * the options object's own DoIt. Each public event keeps a private delegate field. Subscribing
 * registers that event's input-context kind through addInputContextEvent, the last unsubscribe
 * deregisters it, and internal Fire methods raise the event. The nested CommandResult is an
 * awaitable whose Callback resumes the awaiting code and reports OK or Cancel back as an int.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Solvania.Renvevel.Geometry;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.Runtime;
using System.Runtime.CompilerServices;

namespace Solvania.Renvevel.EditorInput
{
    [Wrapper("AcEditor")]
    public sealed partial class Editor: MarshalByRefObject
    {
        /// <summary>
        /// The doubled backslash is the C# escape, so this constant is a one-character string
        /// holding a single backslash.
        /// </summary>
        public const string PauseToken = "\\";

        // Members
        internal unsafe Editor(Document doc)
        {
            // The editor is bound to this one Document, and the Document property hands back the
            // same reference.
            mApDoc = doc;
            // The point-filter, point-monitor and input-context-reactor pointers all start null;
            // the constructor allocates none of them.
            mpPointFilter = null;
            mpPointMonitor = null;
            mpContextReactor = null;
        }

        // Methods
        public int GetViewportNumber(System.Windows.Point point)
        { 
            // Each WPF coordinate is narrowed by an int cast, which truncates toward zero. A point
            // at (120.8, 45.2) is sent as (120, 45), and -0.7 becomes 0. The native result is
            // returned unchanged.
            int ret = Module1.gcedGetWinNum(( int ) point.X, ( int ) point.Y);
            // KeepAlive after the native call keeps this Editor reachable until that call has
            // returned, so the collector cannot reclaim it mid-call even though no field is read
            // afterwards; the same reason applies to every KeepAlive in this class.
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// SwitchToModelSpace and SwitchToPaperSpace form a pair. Each takes no arguments, calls
        /// one Module1 routine and returns nothing, so no status reaches the caller.
        /// </summary>
        public void SwitchToModelSpace()
        { 
            Module1.gcedMspace();
            GC.KeepAlive(this);
        }

        public void SwitchToPaperSpace()
        { 
            Module1.gcedPspace();
            GC.KeepAlive(this);
        }

        public unsafe ViewTableRecord GetCurrentView()
        { 
            unsafe
            {
                // The native routine returns a typed view-record pointer, which is converted to
                // IntPtr because the wrapper factory takes an untyped handle.
                GcDbViewTableRecord* hOut=Module1.gcedGetCurrentView();
                IntPtr Out=new IntPtr(hOut);
                // The factory receives the target type, the handle and true; the explicit cast
                // throws InvalidCastException if the object it builds is not a ViewTableRecord.
                ViewTableRecord ret = (ViewTableRecord) DisposableWrapper.Create(typeof(ViewTableRecord), Out, true);
                GC.KeepAlive(this);
                return ret;
            }
        }

        public void Regen()
        { 
            // Calls gcedPostRegenAll with no arguments and returns nothing to the caller.
            Module1.gcedPostRegenAll();
            GC.KeepAlive(this);
        }

        public unsafe void UpdateScreen()
        { 
            unsafe
            {
                // The two literal arguments are passed as they stand; changing either changes what
                // the native redraw is asked to do.
                Module1.gcedRedraw(0,1);
            }
            GC.KeepAlive(this);
        }

        public void UpdateTiledViewportsInDatabase()
        { 
            // UpdateTiledViewportsInDatabase and UpdateTiledViewportsFromDatabase call
            // mirror-named Module1 routines, one for each direction between the tiled viewports
            // and the viewport table records.
            Module1.gcedVports2VportTableRecords();
            GC.KeepAlive(this);
        }

        public void UpdateTiledViewportsFromDatabase()
        { 
            Module1.gcedVportTableRecords2Vports();
            GC.KeepAlive(this);
        }

        public int InitCommandVersion(int nVersion)
        { 
            // The requested version is narrowed by a byte cast, so in the default unchecked
            // context only its low 8 bits reach native code. For example, 3 stays 3, 300 becomes
            // 44 and -1 becomes 255. The byte that comes back is widened to int, so the result is
            // always in 0 to 255.
            byte ret = Module1.gcedInitCommandVersion(( byte ) nVersion);
            GC.KeepAlive(this);
            return ret;
        }

        public int GetCommandVersion()
        { 
            // Widened from a byte, so the value returned lies in 0 to 255.
            byte ret = Module1.gcedGetCommandVersion();
            GC.KeepAlive(this);
            return ret;
        }

        public void PostCommandPrompt()
        { 
            // Calls gcedPostCommandPrompt with no arguments; nothing is returned or checked.
            Module1.gcedPostCommandPrompt();
            GC.KeepAlive(this);
        }

        // User Input
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            // DoPrompt handles the point, corner, string, keyword, integer, double, distance and
            // angle prompts. Here its result is narrowed with an explicit cast, which throws
            // InvalidCastException if it is not a PromptPointResult.
            return (PromptPointResult)DoPrompt(options);
        }
        public PromptPointResult GetPoint(string message)
        {
            // Each message-only overload wraps the message in a fresh options object, with every
            // other setting at its default, and defers to the options overload. Both entry points
            // therefore run the same prompt code.
            return GetPoint(new PromptPointOptions(message));
        }

        public PromptPointResult GetCorner(PromptCornerOptions options)
        {
            // Corner prompts come back as the same PromptPointResult type as point prompts, so
            // callers read both the same way.
            return (PromptPointResult)DoPrompt(options);
        }
        public PromptPointResult GetCorner(string message, Point3d basePoint)
        {
            // A corner prompt always carries a base point, so unlike GetPoint the short form needs
            // one as well as the message.
            return GetCorner(new PromptCornerOptions(message, basePoint));
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            // Unlike the numeric prompts, no cast is applied here; whatever PromptResult DoPrompt
            // gives back is passed through as is.
            return DoPrompt(options);
        }
        public PromptResult GetString(string message)
        {
            return GetString(new PromptStringOptions(message));
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            // As with strings, keyword prompts return the base PromptResult without a cast.
            return DoPrompt(options);
        }
        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            PromptKeywordOptions options = new PromptKeywordOptions(message);
            // Keywords are added in array order, one Add per element. An empty params list leaves
            // the options with no keywords. An explicit null array makes the Length read throw
            // NullReferenceException before any prompt appears.
            for (int i = 0; i < globalKeywords.Length; i++)
            {
                options.Keywords.Add(globalKeywords[i]);
            }
            GC.KeepAlive(this);
            return GetKeywords(options);
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            // The cast throws InvalidCastException if DoPrompt returns anything other than a
            // PromptIntegerResult.
            return (PromptIntegerResult)DoPrompt(options);
        }
        public PromptIntegerResult GetInteger(string message)
        {
            return GetInteger(new PromptIntegerOptions(message));
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            // GetDouble, GetDistance and GetAngle all return PromptDoubleResult, so the three
            // differ only in the options type handed to DoPrompt.
            return (PromptDoubleResult)DoPrompt(options);
        }
        public PromptDoubleResult GetDouble(string message)
        {
            return GetDouble(new PromptDoubleOptions(message));
        }

        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            // Same cast as GetDouble; only PromptDistanceOptions sets this prompt apart.
            return (PromptDoubleResult)DoPrompt(options);
        }
        public PromptDoubleResult GetDistance(string message)
        {
            return GetDistance(new PromptDistanceOptions(message));
        }

        public PromptDoubleResult GetAngle(PromptAngleOptions options)
        {
            // Same cast as GetDouble; only PromptAngleOptions sets this prompt apart.
            return (PromptDoubleResult)DoPrompt(options);
        }
        public PromptDoubleResult GetAngle(string message)
        {
            return GetAngle(new PromptAngleOptions(message));
        }

        public PromptPointResult Drag(SelectionSet selection, string message, DragCallback callback)
        {
            // Packs the selection, message and callback into one PromptDragOptions so that the
            // options overload does the work.
            PromptDragOptions	options = new PromptDragOptions(selection, message, callback);
            return Drag(options);
        }

        public PromptPointResult Drag(PromptDragOptions options)
        {
            // Drags bypass DoPrompt: the options object runs the prompt itself through DoIt. Its
            // result is cast to PromptPointResult, throwing InvalidCastException for any other
            // result type.
            PromptPointResult result = (PromptPointResult)options.DoIt();
            GC.KeepAlive(this);
            return result;
        }

        internal EditorUserInteraction StartUserInteraction(Control modalForm)
        {
            // The Windows Forms overload is internal, so plug-ins can reach only the WPF window
            // and raw window-handle overloads. Each overload returns a new EditorUserInteraction
            // tied to this editor and the given window.
            return new EditorUserInteraction(this, modalForm);
        }

        public EditorUserInteraction StartUserInteraction(IntPtr hwnd)
        {
            return new EditorUserInteraction(this, hwnd);
        }

        public EditorUserInteraction StartUserInteraction(System.Windows.Window window)
        {
            return new EditorUserInteraction(this, window);
        }

        // File management methods
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options)
        {
            // File prompts, like drags, run through the options object's own DoIt, which already
            // yields a PromptFileNameResult, so no cast is needed.
            PromptFileNameResult pr = options.DoIt();
            GC.KeepAlive(this);
            return pr;
        }
        public PromptFileNameResult GetFileNameForOpen(string message)
        {
            // The open and save short forms differ only in building PromptOpenFileOptions or
            // PromptSaveFileOptions from the message.
            PromptOpenFileOptions options = new PromptOpenFileOptions(message);
            return GetFileNameForOpen(options);
        }

        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options)
        {
            PromptFileNameResult pr = options.DoIt();
            GC.KeepAlive(this);
            return pr;
        }
        public PromptFileNameResult GetFileNameForSave(string message)
        {
            PromptSaveFileOptions options = new PromptSaveFileOptions(message);
            return GetFileNameForSave(options);
        }

        // Implied Selection
        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            // The id array is first turned into a SelectionSet by SelectionSet.FromObjectIds; the
            // SelectionSet overload then does the actual work.
            SelectionSet objects = SelectionSet.FromObjectIds(selectedObjects);
            SetImpliedSelection(objects);
        }

        // Object Selection
        public PromptEntityResult GetEntity(string message)
        {
            // The entity and nested-entity short forms build their options from the message and
            // defer to the options overloads, which return distinct result types.
            PromptEntityOptions options = new PromptEntityOptions(message);
            return GetEntity(options);
        }

        public PromptNestedEntityResult GetNestedEntity(string message)
        {
            PromptNestedEntityOptions options = new PromptNestedEntityOptions(message);
            return GetNestedEntity(options);
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1,
                                                              Point3d pt2,
                                                              SelectionFilter filter)
        {
            // The three-argument form supplies false as the last argument of the four-argument
            // overload. The two-argument form adds a null filter on top of that, so both shortcuts
            // end in the same full overload.
            return SelectCrossingWindow(pt1, pt2, filter, false);
        }
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1,
                                                              Point3d pt2)
        {
            return SelectCrossingWindow(pt1, pt2, null);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon)
        {
            // A null filter is supplied so that the call lands on the overload that also takes a
            // SelectionFilter. SelectFence, SelectWindow and SelectWindowPolygon below follow the
            // same rule.
            return SelectCrossingPolygon(polygon, null);
        }

        public PromptSelectionResult SelectFence(Point3dCollection fence)
        {
            return SelectFence(fence, null);
        }

        public PromptSelectionResult SelectWindow(Point3d pt1,
                                                          Point3d pt2)
        {
            return SelectWindow(pt1, pt2, null);
        }

        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon)
        {
            return SelectWindowPolygon(polygon, null);
        }

        public void ApplyCurDwgLayerTableChanges()
        {
            // The native status is cast to int and handed to Interop.Check before KeepAlive runs,
            // so an exception raised by Check leaves this method before KeepAlive is reached.
            Interop.Check((int)Module1.applyCurDwgLayerTableChanges());
            GC.KeepAlive(this);
        }

        public bool MouseHasMoved
        { 
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public bool IsDragging
        { 
            // MarshalAs U1 makes the bool travel as a single byte when this getter is called
            // across the native boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The native routine reports an int flag; any nonzero value, not only 1, is taken
                // as dragging.
                int ret = Module1.gcedIsDragging();
                GC.KeepAlive(this);
                return ret != 0;
            }
        }

        public Document Document
        { 
            get
            {
                // Returns the document passed to the constructor.
                return mApDoc;
            }
        }

        // Event Support
        EventHandler m_pEnteringQuiescentStateEvent = null;
        /// <summary>
        /// Every event below follows one scheme. On every subscription, not only the first, add
        /// combines the handler into the private field and calls addInputContextEvent with this
        /// event's input-context kind. Remove calls removeInputContextEvent only when the field
        /// becomes null, that is, when the last handler is gone. Example: adding two handlers makes
        /// two add calls; removing one keeps the registration, and removing the second deregisters
        /// it.
        /// </summary>
        public event EventHandler EnteringQuiescentState
        {
            add
            {
                m_pEnteringQuiescentStateEvent = (EventHandler)Delegate.Combine(m_pEnteringQuiescentStateEvent, value);
                addInputContextEvent((long)GsInputContextTypes.enteredQuiescentState);
            }
            remove
            {
                m_pEnteringQuiescentStateEvent = (EventHandler)Delegate.Remove(m_pEnteringQuiescentStateEvent, value);
                // Delegate.Remove of a handler that was never added leaves the field unchanged, so
                // unsubscribing from an event with no handlers still calls
                // removeInputContextEvent.
                if (null == m_pEnteringQuiescentStateEvent)
                    removeInputContextEvent((long)GsInputContextTypes.enteredQuiescentState);
            }
        }
        /// <summary>
        /// Each Fire method raises its event only when a handler is attached. The editor is the
        /// sender, and every handler in the list receives the same args object in subscription
        /// order.
        /// </summary>
        internal void FireEnteringQuiescentState(System.EventArgs args)
        {
            if (null != m_pEnteringQuiescentStateEvent)
                m_pEnteringQuiescentStateEvent(this, args);
        }

        /// <summary>
        /// Entering and leaving the quiescent state use distinct input-context kinds, so each event
        /// registers and deregisters on its own.
        /// </summary>
        EventHandler m_pLeavingQuiescentStateEvent = null;
        public event EventHandler LeavingQuiescentState
        {
            add
            {
                m_pLeavingQuiescentStateEvent = (EventHandler)Delegate.Combine(m_pLeavingQuiescentStateEvent, value);
                addInputContextEvent((long)GsInputContextTypes.leavingQuiescentState);
            }
            remove
            {
                m_pLeavingQuiescentStateEvent = (EventHandler)Delegate.Remove(m_pLeavingQuiescentStateEvent, value);
                if (null == m_pLeavingQuiescentStateEvent)
                    removeInputContextEvent((long)GsInputContextTypes.leavingQuiescentState);
            }
        }
        internal void FireLeavingQuiescentState(System.EventArgs args)
        {
            if (null != m_pLeavingQuiescentStateEvent)
                m_pLeavingQuiescentStateEvent(this, args);
        }

        /// <summary>
        /// PromptingForPoint and PromptingForCorner share the PromptPointOptionsEventHandler type,
        /// and PromptedForPoint and PromptedForCorner share PromptPointResultEventHandler. Each
        /// pair is told apart only by its field and the input-context kind passed to add and
        /// remove.
        /// </summary>
        PromptPointOptionsEventHandler m_pPromptingForPointEvent = null;
        public event PromptPointOptionsEventHandler PromptingForPoint
        {
            add
            {
                m_pPromptingForPointEvent = (PromptPointOptionsEventHandler)Delegate.Combine(m_pPromptingForPointEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getPoint);
            }
            remove
            {
                m_pPromptingForPointEvent = (PromptPointOptionsEventHandler)Delegate.Remove(m_pPromptingForPointEvent, value);
                if (null == m_pPromptingForPointEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getPoint);
            }
        }
        internal void FirePromptingForPoint(PromptPointOptionsEventArgs args)
        {
            if (null != m_pPromptingForPointEvent)
                m_pPromptingForPointEvent(this, args);
        }

        /// <summary>
        /// The Prompting events pass options-typed args and register a get kind; the Prompted
        /// events pass result-typed args and register the matching got kind.
        /// </summary>
        PromptPointResultEventHandler m_pPromptedForPointEvent = null;
        public event PromptPointResultEventHandler PromptedForPoint
        {
            add
            {
                m_pPromptedForPointEvent = (PromptPointResultEventHandler)Delegate.Combine(m_pPromptedForPointEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotPoint);
            }
            remove
            {
                m_pPromptedForPointEvent = (PromptPointResultEventHandler)Delegate.Remove(m_pPromptedForPointEvent, value);
                if (null == m_pPromptedForPointEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotPoint);
            }
        }
        internal void FirePromptedForPoint(PromptPointResultEventArgs args)
        {
            if (null != m_pPromptedForPointEvent)
                m_pPromptedForPointEvent(this, args);
        }

        PromptPointOptionsEventHandler m_pPromptingForCornerEvent = null;
        public event PromptPointOptionsEventHandler PromptingForCorner
        {
            add
            {
                m_pPromptingForCornerEvent = (PromptPointOptionsEventHandler)Delegate.Combine(m_pPromptingForCornerEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getCorner);
            }
            remove
            {
                m_pPromptingForCornerEvent = (PromptPointOptionsEventHandler)Delegate.Remove(m_pPromptingForCornerEvent, value);
                if (null == m_pPromptingForCornerEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getCorner);
            }
        }
        /// <summary>
        /// FirePromptingForCorner reads only the corner field, so handlers attached to
        /// PromptingForPoint are not invoked by it.
        /// </summary>
        internal void FirePromptingForCorner(PromptPointOptionsEventArgs args)
        {
            if (null != m_pPromptingForCornerEvent)
                m_pPromptingForCornerEvent(this, args);
        }

        PromptPointResultEventHandler m_pPromptedForCornerEvent = null;
        public event PromptPointResultEventHandler PromptedForCorner
        {
            add
            {
                m_pPromptedForCornerEvent = (PromptPointResultEventHandler)Delegate.Combine(m_pPromptedForCornerEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotCorner);
            }
            remove
            {
                m_pPromptedForCornerEvent = (PromptPointResultEventHandler)Delegate.Remove(m_pPromptedForCornerEvent, value);
                if (null == m_pPromptedForCornerEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotCorner);
            }
        }
        internal void FirePromptedForCorner(PromptPointResultEventArgs args)
        {
            if (null != m_pPromptedForCornerEvent)
                m_pPromptedForCornerEvent(this, args);
        }

        /// <summary>
        /// String prompting has its own options handler type, but its result side shares
        /// PromptStringResultEventHandler with PromptedForKeyword.
        /// </summary>
        PromptStringOptionsEventHandler m_pPromptingForStringEvent = null;
        public event PromptStringOptionsEventHandler PromptingForString
        {
            add
            {
                m_pPromptingForStringEvent = (PromptStringOptionsEventHandler)Delegate.Combine(m_pPromptingForStringEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getString);
            }
            remove
            {
                m_pPromptingForStringEvent = (PromptStringOptionsEventHandler)Delegate.Remove(m_pPromptingForStringEvent, value);
                if (null == m_pPromptingForStringEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getString);
            }
        }
        internal void FirePromptingForString(PromptStringOptionsEventArgs args)
        {
            if (null != m_pPromptingForStringEvent)
                m_pPromptingForStringEvent(this, args);
        }

        /// <summary>
        /// Same handler type as PromptedForKeyword; the gotString kind keeps the two registrations
        /// apart.
        /// </summary>
        PromptStringResultEventHandler m_pPromptedForStringEvent = null;
        public event PromptStringResultEventHandler PromptedForString
        {
            add
            {
                m_pPromptedForStringEvent = (PromptStringResultEventHandler)Delegate.Combine(m_pPromptedForStringEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotString);
            }
            remove
            {
                m_pPromptedForStringEvent = (PromptStringResultEventHandler)Delegate.Remove(m_pPromptedForStringEvent, value);
                if (null == m_pPromptedForStringEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotString);
            }
        }
        internal void FirePromptedForString(PromptStringResultEventArgs args)
        {
            if (null != m_pPromptedForStringEvent)
                m_pPromptedForStringEvent(this, args);
        }

        /// <summary>
        /// Keyword prompting registers getKeyword, separate from getString, even though both
        /// prompts return the base PromptResult.
        /// </summary>
        PromptKeywordOptionsEventHandler m_pPromptingForKeywordEvent = null;
        public event PromptKeywordOptionsEventHandler PromptingForKeyword
        {
            add
            {
                m_pPromptingForKeywordEvent = (PromptKeywordOptionsEventHandler)Delegate.Combine(m_pPromptingForKeywordEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getKeyword);
            }
            remove
            {
                m_pPromptingForKeywordEvent = (PromptKeywordOptionsEventHandler)Delegate.Remove(m_pPromptingForKeywordEvent, value);
                if (null == m_pPromptingForKeywordEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getKeyword);
            }
        }
        internal void FirePromptingForKeyword(PromptKeywordOptionsEventArgs args)
        {
            if (null != m_pPromptingForKeywordEvent)
                m_pPromptingForKeywordEvent(this, args);
        }

        /// <summary>
        /// Same handler type as PromptedForString; only the gotKeyword kind and this field separate
        /// keyword results from string results.
        /// </summary>
        PromptStringResultEventHandler m_pPromptedForKeywordEvent = null;
        public event PromptStringResultEventHandler PromptedForKeyword
        {
            add
            {
                m_pPromptedForKeywordEvent = (PromptStringResultEventHandler)Delegate.Combine(m_pPromptedForKeywordEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotKeyword);
            }
            remove
            {
                m_pPromptedForKeywordEvent = (PromptStringResultEventHandler)Delegate.Remove(m_pPromptedForKeywordEvent, value);
                if (null == m_pPromptedForKeywordEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotKeyword);
            }
        }
        internal void FirePromptedForKeyword(PromptStringResultEventArgs args)
        {
            if (null != m_pPromptedForKeywordEvent)
                m_pPromptedForKeywordEvent(this, args);
        }

        /// <summary>
        /// Integer prompts have their own options and result handler types, matching GetInteger's
        /// PromptIntegerResult.
        /// </summary>
        PromptIntegerOptionsEventHandler m_pPromptingForIntegerEvent = null;
        public event PromptIntegerOptionsEventHandler PromptingForInteger
        {
            add
            {
                m_pPromptingForIntegerEvent = (PromptIntegerOptionsEventHandler)Delegate.Combine(m_pPromptingForIntegerEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getInteger);
            }
            remove
            {
                m_pPromptingForIntegerEvent = (PromptIntegerOptionsEventHandler)Delegate.Remove(m_pPromptingForIntegerEvent, value);
                if (null == m_pPromptingForIntegerEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getInteger);
            }
        }
        internal void FirePromptingForInteger(PromptIntegerOptionsEventArgs args)
        {
            if (null != m_pPromptingForIntegerEvent)
                m_pPromptingForIntegerEvent(this, args);
        }

        /// <summary>
        /// Registers gotInteger; handlers receive PromptIntegerResultEventArgs rather than the
        /// double-based args used by the other numeric prompts.
        /// </summary>
        PromptIntegerResultEventHandler m_pPromptedForIntegerEvent = null;
        public event PromptIntegerResultEventHandler PromptedForInteger
        {
            add
            {
                m_pPromptedForIntegerEvent = (PromptIntegerResultEventHandler)Delegate.Combine(m_pPromptedForIntegerEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotInteger);
            }
            remove
            {
                m_pPromptedForIntegerEvent = (PromptIntegerResultEventHandler)Delegate.Remove(m_pPromptedForIntegerEvent, value);
                if (null == m_pPromptedForIntegerEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotInteger);
            }
        }
        internal void FirePromptedForInteger(PromptIntegerResultEventArgs args)
        {
            if (null != m_pPromptedForIntegerEvent)
                m_pPromptedForIntegerEvent(this, args);
        }

        PromptDoubleOptionsEventHandler m_pPromptingForDoubleEvent = null;
        public event PromptDoubleOptionsEventHandler PromptingForDouble
        {
            add
            {
                m_pPromptingForDoubleEvent = (PromptDoubleOptionsEventHandler)Delegate.Combine(m_pPromptingForDoubleEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getDouble);
            }
            remove
            {
                m_pPromptingForDoubleEvent = (PromptDoubleOptionsEventHandler)Delegate.Remove(m_pPromptingForDoubleEvent, value);
                if (null == m_pPromptingForDoubleEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getDouble);
            }
        }
        internal void FirePromptingForDouble(PromptDoubleOptionsEventArgs args)
        {
            if (null != m_pPromptingForDoubleEvent)
                m_pPromptingForDoubleEvent(this, args);
        }

        /// <summary>
        /// PromptedForDouble, PromptedForDistance and PromptedForAngle all use
        /// PromptDoubleResultEventHandler, in line with the shared PromptDoubleResult returned by
        /// GetDouble, GetDistance and GetAngle.
        /// </summary>
        PromptDoubleResultEventHandler m_pPromptedForDoubleEvent = null;
        public event PromptDoubleResultEventHandler PromptedForDouble
        {
            add
            {
                m_pPromptedForDoubleEvent = (PromptDoubleResultEventHandler)Delegate.Combine(m_pPromptedForDoubleEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotDouble);
            }
            remove
            {
                m_pPromptedForDoubleEvent = (PromptDoubleResultEventHandler)Delegate.Remove(m_pPromptedForDoubleEvent, value);
                if (null == m_pPromptedForDoubleEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotDouble);
            }
        }
        internal void FirePromptedForDouble(PromptDoubleResultEventArgs args)
        {
            if (null != m_pPromptedForDoubleEvent)
                m_pPromptedForDoubleEvent(this, args);
        }

        /// <summary>
        /// Distance prompting has its own options handler type, although its result event shares
        /// the double handler type.
        /// </summary>
        PromptDistanceOptionsEventHandler m_pPromptingForDistanceEvent = null;
        public event PromptDistanceOptionsEventHandler PromptingForDistance
        {
            add
            {
                m_pPromptingForDistanceEvent = (PromptDistanceOptionsEventHandler)Delegate.Combine(m_pPromptingForDistanceEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getDistance);
            }
            remove
            {
                m_pPromptingForDistanceEvent = (PromptDistanceOptionsEventHandler)Delegate.Remove(m_pPromptingForDistanceEvent, value);
                if (null == m_pPromptingForDistanceEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getDistance);
            }
        }
        internal void FirePromptingForDistance(PromptDistanceOptionsEventArgs args)
        {
            if (null != m_pPromptingForDistanceEvent)
                m_pPromptingForDistanceEvent(this, args);
        }

        /// <summary>
        /// Registers gotDistance, so a distance result is raised only to this field's handlers even
        /// though the args type matches PromptedForDouble.
        /// </summary>
        PromptDoubleResultEventHandler m_pPromptedForDistanceEvent = null;
        public event PromptDoubleResultEventHandler PromptedForDistance
        {
            add
            {
                m_pPromptedForDistanceEvent = (PromptDoubleResultEventHandler)Delegate.Combine(m_pPromptedForDistanceEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotDistance);
            }
            remove
            {
                m_pPromptedForDistanceEvent = (PromptDoubleResultEventHandler)Delegate.Remove(m_pPromptedForDistanceEvent, value);
                if (null == m_pPromptedForDistanceEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotDistance);
            }
        }
        internal void FirePromptedForDistance(PromptDoubleResultEventArgs args)
        {
            if (null != m_pPromptedForDistanceEvent)
                m_pPromptedForDistanceEvent(this, args);
        }

        /// <summary>
        /// Angle prompting likewise has its own options handler type and registers getAngle.
        /// </summary>
        PromptAngleOptionsEventHandler m_pPromptingForAngleEvent = null;
        public event PromptAngleOptionsEventHandler PromptingForAngle
        {
            add
            {
                m_pPromptingForAngleEvent = (PromptAngleOptionsEventHandler)Delegate.Combine(m_pPromptingForAngleEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getAngle);
            }
            remove
            {
                m_pPromptingForAngleEvent = (PromptAngleOptionsEventHandler)Delegate.Remove(m_pPromptingForAngleEvent, value);
                if (null == m_pPromptingForAngleEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getAngle);
            }
        }
        internal void FirePromptingForAngle(PromptAngleOptionsEventArgs args)
        {
            if (null != m_pPromptingForAngleEvent)
                m_pPromptingForAngleEvent(this, args);
        }

        /// <summary>
        /// Registers gotAngle; the args type is shared with the double and distance result events.
        /// </summary>
        PromptDoubleResultEventHandler m_pPromptedForAngleEvent = null;
        public event PromptDoubleResultEventHandler PromptedForAngle
        {
            add
            {
                m_pPromptedForAngleEvent = (PromptDoubleResultEventHandler)Delegate.Combine(m_pPromptedForAngleEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotAngle);
            }
            remove
            {
                m_pPromptedForAngleEvent = (PromptDoubleResultEventHandler)Delegate.Remove(m_pPromptedForAngleEvent, value);
                if (null == m_pPromptedForAngleEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotAngle);
            }
        }
        internal void FirePromptedForAngle(PromptDoubleResultEventArgs args)
        {
            if (null != m_pPromptedForAngleEvent)
                m_pPromptedForAngleEvent(this, args);
        }

        /// <summary>
        /// Dragging registers the sampler kind and DraggingEnded registers completeSampler, so a
        /// plug-in can subscribe to one without the other.
        /// </summary>
        DraggingEventHandler m_pDraggingEvent = null;
        public event DraggingEventHandler Dragging
        {
            add
            {
                m_pDraggingEvent = (DraggingEventHandler)Delegate.Combine(m_pDraggingEvent, value);
                addInputContextEvent((long)GsInputContextTypes.sampler);
            }
            remove
            {
                m_pDraggingEvent = (DraggingEventHandler)Delegate.Remove(m_pDraggingEvent, value);
                if (null == m_pDraggingEvent)
                    removeInputContextEvent((long)GsInputContextTypes.sampler);
            }
        }
        internal void FireDragging(DraggingEventArgs args)
        {
            if (null != m_pDraggingEvent)
                m_pDraggingEvent(this, args);
        }

        /// <summary>
        /// Deregisters completeSampler only when its last handler leaves; Dragging's sampler
        /// registration is unaffected.
        /// </summary>
        DraggingEndedEventHandler m_pDraggingEndedEvent = null;
        public event DraggingEndedEventHandler DraggingEnded
        {
            add
            {
                m_pDraggingEndedEvent = (DraggingEndedEventHandler)Delegate.Combine(m_pDraggingEndedEvent, value);
                addInputContextEvent((long)GsInputContextTypes.completeSampler);
            }
            remove
            {
                m_pDraggingEndedEvent = (DraggingEndedEventHandler)Delegate.Remove(m_pDraggingEndedEvent, value);
                if (null == m_pDraggingEndedEvent)
                    removeInputContextEvent((long)GsInputContextTypes.completeSampler);
            }
        }
        internal void FireDraggingEnded(DraggingEndedEventArgs args)
        {
            if (null != m_pDraggingEndedEvent)
                m_pDraggingEndedEvent(this, args);
        }

        /// <summary>
        /// Entity and nested-entity events use separate kinds, in line with the separate GetEntity
        /// and GetNestedEntity prompts and their distinct result types.
        /// </summary>
        PromptEntityOptionsEventHandler m_pPromptingForEntityEvent = null;
        public event PromptEntityOptionsEventHandler PromptingForEntity
        {
            add
            {
                m_pPromptingForEntityEvent = (PromptEntityOptionsEventHandler)Delegate.Combine(m_pPromptingForEntityEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getEntity);
            }
            remove
            {
                m_pPromptingForEntityEvent = (PromptEntityOptionsEventHandler)Delegate.Remove(m_pPromptingForEntityEvent, value);
                if (null == m_pPromptingForEntityEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getEntity);
            }
        }
        internal void FirePromptingForEntity(PromptEntityOptionsEventArgs args)
        {
            if (null != m_pPromptingForEntityEvent)
                m_pPromptingForEntityEvent(this, args);
        }

        PromptEntityResultEventHandler m_pPromptedForEntityEvent = null;
        public event PromptEntityResultEventHandler PromptedForEntity
        {
            add
            {
                m_pPromptedForEntityEvent = (PromptEntityResultEventHandler)Delegate.Combine(m_pPromptedForEntityEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotEntity);
            }
            remove
            {
                m_pPromptedForEntityEvent = (PromptEntityResultEventHandler)Delegate.Remove(m_pPromptedForEntityEvent, value);
                if (null == m_pPromptedForEntityEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotEntity);
            }
        }
        internal void FirePromptedForEntity(PromptEntityResultEventArgs args)
        {
            if (null != m_pPromptedForEntityEvent)
                m_pPromptedForEntityEvent(this, args);
        }

        /// <summary>
        /// Registers getNestedEntity, independent of getEntity, so subscribing here adds no handler
        /// to PromptingForEntity.
        /// </summary>
        PromptNestedEntityOptionsEventHandler m_pPromptingForNestedEntityEvent = null;
        public event PromptNestedEntityOptionsEventHandler PromptingForNestedEntity
        {
            add
            {
                m_pPromptingForNestedEntityEvent = (PromptNestedEntityOptionsEventHandler)Delegate.Combine(m_pPromptingForNestedEntityEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getNestedEntity);
            }
            remove
            {
                m_pPromptingForNestedEntityEvent = (PromptNestedEntityOptionsEventHandler)Delegate.Remove(m_pPromptingForNestedEntityEvent, value);
                if (null == m_pPromptingForNestedEntityEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getNestedEntity);
            }
        }
        internal void FirePromptingForNestedEntity(PromptNestedEntityOptionsEventArgs args)
        {
            if (null != m_pPromptingForNestedEntityEvent)
                m_pPromptingForNestedEntityEvent(this, args);
        }

        PromptNestedEntityResultEventHandler m_pPromptedForNestedEntityEvent = null;
        public event PromptNestedEntityResultEventHandler PromptedForNestedEntity
        {
            add
            {
                m_pPromptedForNestedEntityEvent = (PromptNestedEntityResultEventHandler)Delegate.Combine(m_pPromptedForNestedEntityEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotNestedEntity);
            }
            remove
            {
                m_pPromptedForNestedEntityEvent = (PromptNestedEntityResultEventHandler)Delegate.Remove(m_pPromptedForNestedEntityEvent, value);
                if (null == m_pPromptedForNestedEntityEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotNestedEntity);
            }
        }
        internal void FirePromptedForNestedEntity(PromptNestedEntityResultEventArgs args)
        {
            if (null != m_pPromptedForNestedEntityEvent)
                m_pPromptedForNestedEntityEvent(this, args);
        }

        /// <summary>
        /// PromptForEntityEnding registers endingEntityPrompt, a kind distinct from getEntity and
        /// gotEntity, so it is subscribed and deregistered on its own.
        /// </summary>
        PromptForEntityEndingEventHandler m_pPromptForEntityEndingEvent = null;
        public event PromptForEntityEndingEventHandler PromptForEntityEnding
        {
            add
            {
                m_pPromptForEntityEndingEvent = (PromptForEntityEndingEventHandler)Delegate.Combine(m_pPromptForEntityEndingEvent, value);
                addInputContextEvent((long)GsInputContextTypes.endingEntityPrompt);
            }
            remove
            {
                m_pPromptForEntityEndingEvent = (PromptForEntityEndingEventHandler)Delegate.Remove(m_pPromptForEntityEndingEvent, value);
                if (null == m_pPromptForEntityEndingEvent)
                    removeInputContextEvent((long)GsInputContextTypes.endingEntityPrompt);
            }
        }
        internal void FirePromptForEntityEnding(PromptForEntityEndingEventArgs args)
        {
            if (null != m_pPromptForEntityEndingEvent)
                m_pPromptForEntityEndingEvent(this, args);
        }

        /// <summary>
        /// Selection prompting registers getSelection; PromptedForSelection and
        /// PromptForSelectionEnding each register their own kinds.
        /// </summary>
        PromptSelectionOptionsEventHandler m_pPromptingForSelectionEvent = null;
        public event PromptSelectionOptionsEventHandler PromptingForSelection
        {
            add
            {
                m_pPromptingForSelectionEvent = (PromptSelectionOptionsEventHandler)Delegate.Combine(m_pPromptingForSelectionEvent, value);
                addInputContextEvent((long)GsInputContextTypes.getSelection);
            }
            remove
            {
                m_pPromptingForSelectionEvent = (PromptSelectionOptionsEventHandler)Delegate.Remove(m_pPromptingForSelectionEvent, value);
                if (null == m_pPromptingForSelectionEvent)
                    removeInputContextEvent((long)GsInputContextTypes.getSelection);
            }
        }
        internal void FirePromptingForSelection(PromptSelectionOptionsEventArgs args)
        {
            if (null != m_pPromptingForSelectionEvent)
                m_pPromptingForSelectionEvent(this, args);
        }

        PromptSelectionResultEventHandler m_pPromptedForSelectionEvent = null;
        public event PromptSelectionResultEventHandler PromptedForSelection
        {
            add
            {
                m_pPromptedForSelectionEvent = (PromptSelectionResultEventHandler)Delegate.Combine(m_pPromptedForSelectionEvent, value);
                addInputContextEvent((long)GsInputContextTypes.gotSelection);
            }
            remove
            {
                m_pPromptedForSelectionEvent = (PromptSelectionResultEventHandler)Delegate.Remove(m_pPromptedForSelectionEvent, value);
                if (null == m_pPromptedForSelectionEvent)
                    removeInputContextEvent((long)GsInputContextTypes.gotSelection);
            }
        }
        internal void FirePromptedForSelection(PromptSelectionResultEventArgs args)
        {
            if (null != m_pPromptedForSelectionEvent)
                m_pPromptedForSelectionEvent(this, args);
        }

        /// <summary>
        /// Registers endingSelectionPrompt, separate from the get and got selection kinds, in line
        /// with PromptForEntityEnding.
        /// </summary>
        PromptForSelectionEndingEventHandler m_pPromptForSelectionEndingEvent = null;
        public event PromptForSelectionEndingEventHandler PromptForSelectionEnding
        {
            add
            {
                m_pPromptForSelectionEndingEvent = (PromptForSelectionEndingEventHandler)Delegate.Combine(m_pPromptForSelectionEndingEvent, value);
                addInputContextEvent((long)GsInputContextTypes.endingSelectionPrompt);
            }
            remove
            {
                m_pPromptForSelectionEndingEvent = (PromptForSelectionEndingEventHandler)Delegate.Remove(m_pPromptForSelectionEndingEvent, value);
                if (null == m_pPromptForSelectionEndingEvent)
                    removeInputContextEvent((long)GsInputContextTypes.endingSelectionPrompt);
            }
        }
        internal void FirePromptForSelectionEnding(PromptForSelectionEndingEventArgs args)
        {
            if (null != m_pPromptForSelectionEndingEvent)
                m_pPromptForSelectionEndingEvent(this, args);
        }

        /// <summary>
        /// SelectionAdded and SelectionRemoved register the selectionAdded and selectionRemoved
        /// kinds respectively and keep independent handler lists.
        /// </summary>
        SelectionAddedEventHandler m_pSelectionAddedEvent = null;
        public event SelectionAddedEventHandler SelectionAdded
        {
            add
            {
                m_pSelectionAddedEvent = (SelectionAddedEventHandler)Delegate.Combine(m_pSelectionAddedEvent, value);
                addInputContextEvent((long)GsInputContextTypes.selectionAdded);
            }
            remove
            {
                m_pSelectionAddedEvent = (SelectionAddedEventHandler)Delegate.Remove(m_pSelectionAddedEvent, value);
                if (null == m_pSelectionAddedEvent)
                    removeInputContextEvent((long)GsInputContextTypes.selectionAdded);
            }
        }
        internal void FireSelectionAdded(SelectionAddedEventArgs args)
        {
            if (null != m_pSelectionAddedEvent)
                m_pSelectionAddedEvent(this, args);
        }

        SelectionRemovedEventHandler m_pSelectionRemovedEvent = null;
        public event SelectionRemovedEventHandler SelectionRemoved
        {
            add
            {
                m_pSelectionRemovedEvent = (SelectionRemovedEventHandler)Delegate.Combine(m_pSelectionRemovedEvent, value);
                addInputContextEvent((long)GsInputContextTypes.selectionRemoved);
            }
            remove
            {
                m_pSelectionRemovedEvent = (SelectionRemovedEventHandler)Delegate.Remove(m_pSelectionRemovedEvent, value);
                if (null == m_pSelectionRemovedEvent)
                    removeInputContextEvent((long)GsInputContextTypes.selectionRemoved);
            }
        }
        internal void FireSelectionRemoved(SelectionRemovedEventArgs args)
        {
            if (null != m_pSelectionRemovedEvent)
                m_pSelectionRemovedEvent(this, args);
        }

        /// <summary>
        /// Rollover registers its own rollover kind and follows the same add and remove scheme as
        /// the other events.
        /// </summary>
        RolloverEventHandler m_pRolloverEvent = null;
        public event RolloverEventHandler Rollover
        {
            add
            {
                m_pRolloverEvent = (RolloverEventHandler)Delegate.Combine(m_pRolloverEvent, value);
                addInputContextEvent((long)GsInputContextTypes.rollover);
            }
            remove
            {
                m_pRolloverEvent = (RolloverEventHandler)Delegate.Remove(m_pRolloverEvent, value);
                if (null == m_pRolloverEvent)
                    removeInputContextEvent((long)GsInputContextTypes.rollover);
            }
        }
        internal void FireRollover(RolloverEventArgs args)
        {
            if (null != m_pRolloverEvent)
                m_pRolloverEvent(this, args);
        }

        // Fields
        Document mApDoc;
        /// <summary>
        /// The constructor sets these three native pointers to null.
        /// </summary>
        unsafe GcMgPointFilter* mpPointFilter;
        unsafe GcMgPointMonitor* mpPointMonitor;
        unsafe GcMgInputContextReactor* mpContextReactor;
        /// <summary>
        /// An awaitable: GetAwaiter returns the object itself, so awaiting a CommandResult uses its
        /// own IsCompleted, OnCompleted and GetResult. It starts not completed, so the await stores
        /// its continuation through OnCompleted. Callback later marks completion and runs that
        /// continuation, and the resumed code first calls GetResult.
        /// </summary>
        public sealed class CommandResult : INotifyCompletion
        {
            internal CommandResult()
            { 
                // Starting false makes an await always suspend and register its continuation
                // instead of carrying on synchronously.
                m_completed = false;
            }

            /// <summary>
            /// Returns a PromptStatus as an int: OK when the continuation ran without throwing,
            /// Cancel when it threw. The continuation runs the awaiting method until its next
            /// suspension, so an exception in that stretch is caught here rather than reaching
            /// whoever invoked Callback.
            /// </summary>
            internal int Callback()
            {
                // None is only a starting value; both the try and the catch path overwrite it.
                PromptStatus prompt = PromptStatus.None;
                try
                {
                    // The flag is set before the continuation runs so that IsCompleted already
                    // reads true inside the resumed code; it stays true even if the continuation
                    // throws.
                    m_completed = true;
                    m_continuation();
                    // OK is reached only after the continuation has returned normally.
                    prompt = PromptStatus.OK;
                }
                catch (System.Exception e)
                {
                    // The exception is passed to UnhandledExceptionFilter.CerOrShowExceptionDialog
                    // and not rethrown; the invoker learns of it only through the Cancel status.
                    UnhandledExceptionFilter.CerOrShowExceptionDialog(e);
                    prompt = PromptStatus.Cancel;
                }
                GC.KeepAlive(this);
                return (int)prompt;
            }

            public CommandResult GetAwaiter()
            { 
                return this;
            }

            /// <summary>
            /// Runs when the awaiting code resumes. If gcedCmdCWasCancelled reports a cancelled
            /// command, UserBreak is handed to Interop.ThrowExceptionForErrorStatus, so the
            /// await expression sees whatever that raises. Otherwise it returns with no value.
            /// </summary>
            public void GetResult()
            { 
                if (Module1.gcedCmdCWasCancelled())
                    Interop.ThrowExceptionForErrorStatus((int)ErrorStatus.UserBreak);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Only one continuation is kept; a second call replaces the first, so one
            /// CommandResult serves a single await.
            /// </summary>
            public void OnCompleted(Action continuation)
            { 
                m_continuation = continuation;
            }

            /// <summary>
            /// Reports the flag that Callback sets; it stays false until Callback has run.
            /// </summary>
            public bool IsCompleted
            { 
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return m_completed;
                }
            }

            /// <summary>
            /// Holds the continuation given to OnCompleted; Callback invokes it directly.
            /// </summary>
            Action m_continuation;
            bool m_completed;
        }
    }
}
