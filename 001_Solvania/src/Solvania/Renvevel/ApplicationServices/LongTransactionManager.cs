/*
 * Exposes a native long-transaction manager as a managed object whose five events cannot be used.
 * Every add and remove accessor throws a NotImplementedYet exception, so subscribing or
 * unsubscribing fails at once. GetImpObj reads the native pointer straight from the wrapped
 * handle, and this wrapper's DeleteUnmanagedObject frees nothing.
 */
using System;
using Solvania.Renvevel.Colors;
using Solvania.Renvevel.Geometry;
using Solvania.Renvevel.Internal;
using Solvania.Renvevel.Runtime;
using Solvania.Renvevel.Windows;
using Exception = Solvania.Renvevel.Runtime.Exception;

namespace Solvania.Renvevel.ApplicationServices
{
    [WrapperAttribute("AcApLongTransactionManager")]
    public sealed class LongTransactionManager : RXObject
    {
        private LongTransactionManager(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        /// <summary>
        /// Reinterprets the wrapped handle as the native manager pointer with no check, so a zero
        /// handle yields a null pointer.
        /// </summary>
        internal unsafe GcApLongTransactionManager* GetImpObj()
        {
            IntPtr unmanagedObject = UnmanagedObject;
            void* result = (void*)(unmanagedObject);
            // Keeps this wrapper alive until the raw pointer has been taken, so finalization
            // cannot run in between.
            GC.KeepAlive(this);
            return (GcApLongTransactionManager*)result;
        }

        /// <summary>
        /// This override is empty, so disposing the wrapper leaves the native manager in place.
        /// </summary>
        protected sealed override void DeleteUnmanagedObject()
        {
        }

        /// <summary>
        /// aborted event
        /// </summary>
        public event LongTransactionEventHandler Aborted
        {
            // Because add throws, any += on this event fails where the subscription is written,
            // not later when the event would fire.
            add
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
            remove
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
        }

        /// <summary>
        /// checked in event
        /// </summary>
        public event LongTransactionEventHandler CheckedIn
        {
            add
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
            remove
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
        }


        /// <summary>
        /// Long transaction checking in event
        /// </summary>
        public event LongTransactionEventHandler CheckingIn
        {
            add
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
            remove
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
        }


        /// <summary>
        /// Long transaction  checked out event
        /// </summary>
        public event LongTransactionEventHandler CheckedOut
        {
            add
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
            remove
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
        }


        /// <summary>
        /// Long transaction checking out  event
        /// </summary>
        public event CheckingOutEventHandler CheckingOut
        {
            // CheckingOut uses its own handler type but throws the same way as the other four
            // events.
            add
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
            remove
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
        }
    }
}
