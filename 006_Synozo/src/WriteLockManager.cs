using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Threading;
using Utilities;
using Utilities.Progress;

namespace Synozo
{
    /// <summary>
    /// This is a single main thread only locking object.
    /// it is used to lock out the Version stuff while Synozo is doing other things
    /// </summary>
    public class WriteLockManager
    {
        /// <summary>
        /// Default singleton event for all events
        /// </summary>
        public static WriteLockManager Default = new WriteLockManager();

        private readonly object syncHandle = new object();

        /// <summary>
        /// locks on this object
        /// </summary>
        private readonly List<WeakReference> locks = new List<WeakReference>();

        /// <summary>
        /// change listeners are described here
        /// </summary>
        private readonly List<ChangeListener> listeners = new List<ChangeListener>();

        /// <summary>
        /// Attempts to obtain a lock, retrying for a few seconds.
        /// </summary>
        /// <param name="scope">Specification of the locked resource</param>
        /// <param name="requester">The requesting class</param>
        /// <returns>If a lock can be obtained, a WriteLock, otherwise null</returns>
        public WriteLock ObtainLockWithRetries(WriteScope scope, string requester)
        {
            // The first attempt plus 19 retries makes 20 attempts in total. With a 400 ms sleep
            // between them, the caller waits about 7.6 seconds before getting null.
            int retries = 0;
            while (true)
            {
                WriteLock rtn = ObtainLock(scope, requester);
                if (rtn != null)
                    return rtn;
                if (retries == 19)
                {
                    Trace.TraceInformation("Failed to obtain lock on {0}.", scope);
                    return null;
                }
                Trace.TraceInformation("Waiting for lock on {0}.", scope);
                // Pump events so that user interface won't freeze
                Application.DoEvents();
                // Gives places where we are waiting a chance to get the lock
                Thread.Sleep(400);
                retries++;
            }
        }

        /// <summary>
        /// Obtains a lock on the supplied scope
        /// </summary>
        /// <param name="scope">Specification of the locked resource</param>
        /// <returns>A write lock</returns>
        public WriteLock ObtainLock(WriteScope scope)
        {
            return ObtainLock(scope, "");
        }

        /// <summary>
        /// Obtains a lock on the supplied scope
        /// </summary>
        /// <param name="scope">Specification of the locked resource</param>
        /// <param name="requester">An identifier of the requester</param>
        /// <returns>A SimpleWriteLock</returns>
        public WriteLock ObtainLock(WriteScope scope, string requester)
        {
            // Only the main UI thread may call this. Lock holders are asked to give up their locks
            // through event handlers, and the retry loop pumps Windows messages, so both depend on
            // running on that thread.
            Trace.Assert(ProgressUtils.OnMainUiThread);
            // An empty requester adds nothing to the trace text, and any other value reads as " by
            // X".
            if (requester != "") requester = " by " + requester;
            string start = "Lock requested" + requester + ": " + scope + ";";
            SimpleWriteLock alock;
            bool foundIt;
            // The scan starts over after every release because that release removed an entry from
            // the list and may have changed which locks still conflict. The loop ends only after a
            // full pass finds no live overlapping lock.
            do
            {
                foundIt = false;
                List<WeakReference> localLocks;
                lock (syncHandle)
                {
                    // Make a local copy of the lock list while we have it protected
                    localLocks = new List<WeakReference>(locks);
                }
                foreach (WeakReference wr in localLocks)
                {
                    alock = wr.Target as SimpleWriteLock;
                    // Locks that were collected or released are dropped from the list here as they
                    // are found.
                    if (alock == null || !(alock.Active))
                    {
                        lock (syncHandle)
                        {
                            locks.Remove(wr);
                        }
                    }
                    else if (scope.Contains(alock.Scope) || alock.Scope.Contains(scope))
                    {
                        start += " Lock held: " + alock.Scope;
                        // we can't create a write lock here, without first releasing the existing lock(s)
                        // because mine would not be quite a subset of theirs. Therefore, we need to echo
                        // something like what is in VersionInfo.IsLocked, and try to get them to release
                        // the lock.
                        if (!alock.RequestLock())
                        {
                            // lock is still active. Therefore we can't create a write lock.
                            Trace.TraceInformation("{0}; Lock was not released", start);
                            return null;
                        }
                        Trace.TraceInformation("{0}; Lock was released", start);
                        // The request header is traced only once, with the first release, and
                        // later messages carry just the held scope.
                        start = "";
                        alock.Release();
                        // this means they gave it up for us! now we can make a proper smaller lock...
                        foundIt = true;
                    }
                }
            } while (foundIt);
            // The new lock is added only after no live lock overlaps its scope.
            alock = new SimpleWriteLock(this, scope);
            lock (syncHandle)
            {
                locks.Add(new WeakReference(alock));
            }
            return alock;
        }

        /// <summary>
        /// Sets the type of scope match that will cause a change listener to be triggered.
        /// </summary>
        public enum ListenerScopeTypes
        {
            /// <summary>
            /// Listen if there is any overlap in changes
            /// </summary>
            Overlaps,
            /// <summary>
            /// Listen if the listener contains the change.
            /// </summary>
            Contains
        }

        public void AddChangeListener(ChangeListenerDelegate listener, bool weakRef, 
            WriteScope scope, ListenerScopeTypes listenerScopeType)
        {
            AddPriorityChangeListener(listener, weakRef, scope, listenerScopeType, 0);
        }

        public void AddPriorityChangeListener(ChangeListenerDelegate listener, bool weakRef, 
            WriteScope scope, ListenerScopeTypes listenerScopeType, int priority)
        {
            lock (syncHandle)
            {
                listeners.Add(new ChangeListener(listener, weakRef, scope, listenerScopeType, priority));
                // Listeners whose weak target has died or been disposed are pruned whenever a
                // listener is added.
                listeners.RemoveAll(l => l.Listener == null);
            }
        }

        public void RemoveChangeListener(ChangeListenerDelegate listener)
        {
            lock (syncHandle)
            {
                // A weak listener matches when it has the same target and the same method, so an
                // equal but newly built delegate still removes it.
                listeners.RemoveAll(l => l.IsMatchingListener(listener));
                listeners.RemoveAll(l => l.Listener == null);
            }
        }

        /// <summary>
        /// The listener is held weakly so that the form can still be collected. FormClosed and
        /// Disposed both unregister it because a form can be disposed without ever being closed.
        /// </summary>
        public void AddFormChangeListener(Form form, ChangeListenerDelegate listener)
        {
            // when the form closes, we want to stop listening
            form.FormClosed += (sender, e) => RemoveChangeListener(listener);
            // in case it's terminated without closing
            form.Disposed += (sender, e) => RemoveChangeListener(listener);
            // add the listener
            AddChangeListener(listener, true, new WriteScope(new string[0]), ListenerScopeTypes.Overlaps);
        }

        /// <summary>
        /// Notifies all of the change listeners of the specific scope that something has
        /// changed.
        /// </summary>
        /// <param name="lck"></param>
        /// <param name="writeScope"></param>
        private void NotifyChangeListeners(SimpleWriteLock lck, WriteScope writeScope)
        {
            // order the listeners by priority, higher priorities go first
            List<ChangeListener> listenersByPriority = listeners.OrderBy(cl => -cl.Priority).ToList();
            foreach (ChangeListener listener in listenersByPriority)
            {
                // An Overlaps listener fires on any shared area. A Contains listener fires only
                // when the listener's scope covers the lock's whole scope.
                if ((listener.ListenerScopeType == ListenerScopeTypes.Overlaps &&
                    listener.Scope.Overlaps(lck.Scope)) ||
                    (listener.ListenerScopeType == ListenerScopeTypes.Contains &&
                    listener.Scope.Contains(lck.Scope)))
                {
                    ChangeListenerDelegate del = listener.Listener;
                    if (del != null)
                        del(lck, writeScope);
                }
            }
        }

        private class ChangeListener
        {
            private readonly ChangeListenerDelegate strongListener;
            private readonly WeakReference weakListenerTarget;
            private readonly MethodInfo weakListenerMethod;
            public readonly int Priority;

            public readonly WriteScope Scope;
            public readonly ListenerScopeTypes ListenerScopeType;

            public ChangeListener(ChangeListenerDelegate listener, bool weakRef, WriteScope scope, ListenerScopeTypes listenerScopeType, int priority)
            {
                Scope = scope;
                ListenerScopeType = listenerScopeType;
                Priority = priority;
                if (weakRef)
                {
                    // A static delegate has no target, and would be collected immediately.
                    if (listener.Target == null)
                        throw new ArgumentException("Weak reference on static delegate");
                    // Only the target and the MethodInfo are kept. Holding the delegate itself
                    // would keep its target alive.
                    weakListenerTarget = new WeakReference(listener.Target);
                    weakListenerMethod = listener.Method;
                }
                else
                    strongListener = listener;
            }

            public ChangeListenerDelegate Listener
            {
                get
                {
                    if (strongListener != null)
                        return strongListener;
                    // Each read yields a fresh wrapper delegate, or null once the target is gone.
                    // Callers must test for null before invoking.
                    object target = weakListenerTarget.Target;
                    // A weak reference is dead if either it's not there or the target was a
                    // control that was disposed.
                    if (target == null || (target is Control && ((Control)target).IsDisposed))
                        return null;
                    return (l, s) =>
                    {
                        // Disposal is checked again when the wrapper is called, because the
                        // control may be disposed after the wrapper was handed out.
                        if (!(target is Control) || !((Control)target).IsDisposed)
                            weakListenerMethod.Invoke(target, new object[] { l, s });
                    };
                }
            }

            public bool IsMatchingListener(ChangeListenerDelegate otherListener)
            {
                if (otherListener == null)
                    return false;
                if (strongListener != null && strongListener.Equals(otherListener))
                    return true;
                if (weakListenerTarget != null && Equals(otherListener.Target,
                    weakListenerTarget.Target))
                {
                    return Equals(otherListener.Method, weakListenerMethod);
                }
                return false;
            }
        }

        private class SimpleWriteLock : WriteLock
        {
            private readonly WriteLockManager manager;
            private readonly WriteScope scope;
            private event CancelEventHandler lockRequested;
            /// <summary>
            /// Will this lock allow changes.  It is set to false when a lock says give it back!
            /// </summary>
            private bool active;

            public SimpleWriteLock(WriteLockManager manager, WriteScope scope)
            {
                this.manager = manager;
                this.scope = scope;
                active = true;
            }

            public void NotifyChange()
            {
                manager.NotifyChangeListeners(this, scope);
            }

            public void NotifyChange(WriteScope writeScope)
            {
                // A lock may announce changes only within its own scope. A narrower scope is
                // allowed, but anything wider throws.
                if (!scope.Contains(writeScope))
                    throw new ArgumentException("Scope is outside of lock");
                manager.NotifyChangeListeners(this, writeScope);
            }

            public void Release()
            {
                lock (manager.syncHandle)
                {
                    // The lock is marked inactive under the shared handle, so ObtainLock treats it
                    // as free even if its weak entry has not been pruned yet.
                    active = false;
                    manager.locks.RemoveAll(wr => wr.Target == this);
                }
            }

            public event CancelEventHandler LockRequested
            {
                // The accessors are synchronized on the lock instance, because the
                // compiler-generated ones are replaced by these explicit ones.
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { lockRequested += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { lockRequested -= value; }
            }

            public bool RequestLock()
            {
                CancelEventArgs e = new CancelEventArgs();
                // With no handlers subscribed, Cancel stays false, so an unwatched lock is always
                // given up.
                if (lockRequested != null)
                    lockRequested(this, e);
                return !(e.Cancel);
            }

            public WriteScope Scope
            {
                get { return scope; }
            }

            public bool Active
            {
                get { return active; }
            }
        }
    }
}
