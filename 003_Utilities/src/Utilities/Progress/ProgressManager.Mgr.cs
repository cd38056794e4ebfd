/*
 * Gives each thread its own ProgressManager, created on first access and bound to that thread.
 */
using System;
using System.Threading;

namespace Utilities.Progress
{
    public static class Progress
    {
        #region Static Mgr and Referencing

        #region FIELD: Static Mgr (mgr)

        /// <summary>
        /// Because the field is ThreadStatic, each thread sees its own copy, and it starts as null.
        /// </summary>
        [ThreadStatic]
        private static ProgressManager mgr;

        #endregion
        #region PROPERTY: Static Mgr

        public static ProgressManager Mgr
        {
            get { return mgr ?? (mgr = new ProgressManager(Thread.CurrentThread)); }
        }

        #endregion

        #endregion
    }
}
