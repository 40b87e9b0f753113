/*
 * Event data that carries the long transaction an event refers to. The transaction given to the
 * constructor is stored once and returned unchanged by the read-only Transaction property.
 */
using System;
using Solvania.Renvevel.Colors;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Geometry;
using Solvania.Renvevel.Internal;
using Solvania.Renvevel.Runtime;
using Solvania.Renvevel.Windows;

namespace Solvania.Renvevel.ApplicationServices;


public sealed class LongTransactionEventArgs : EventArgs
    {
        private LongTransaction mLongTransaction;

        public LongTransactionEventArgs(LongTransaction longTrans)
        {
            // There is no null check, so a null transaction is stored and later returned as null.
            mLongTransaction = longTrans;
        }

        /// <summary>
        ///Gets transaction object.
        /// </summary>
        public LongTransaction Transaction
        {
            get { return mLongTransaction; }
        }
    }
