using System;
using System.Collections.Generic;

namespace Utilities.UndoRedo
{
    /// <summary>
    /// Provides undo/redo infrastructure for a data item.
    /// </summary>
    public abstract class ItemChangeWatcher<T> : IDisposable
        where T : ICloneable, IEquatable<T>
    {
        /// <summary>
        /// Wrap edits in a using block: the constructor snapshots the items, and Dispose records
        /// whatever changed since.
        /// </summary>
        readonly UndoRedoStack stack;
        readonly string description;
        readonly List<T> itemOriginalState = new List<T>();
        readonly List<T> itemsToWatch = new List<T>();

        protected abstract UndoRedoChange CreateChange(T originalState, T newState);

        protected ItemChangeWatcher(UndoRedoStack stack, string description, IEnumerable<T> itemsToWatch)
        {
            this.stack = stack;
            this.description = description;
            foreach (T item in itemsToWatch)
            {
                this.itemsToWatch.Add(item);
                // A clone is kept, since the watched item itself is edited in place and would
                // otherwise match its own snapshot.
                itemOriginalState.Add((T)item.Clone());
            }
        }

        /// <summary>
        /// Creates a undo/redo entry from the original item/new item pair.
        /// </summary>
        public void Dispose()
        {
            List<UndoRedoChange> itemChanges = new List<UndoRedoChange>();
            for (int i = 0; i < itemsToWatch.Count; ++i)
            {
                T originalState = itemOriginalState[i];
                T newState = itemsToWatch[i];
                // Unchanged items, and items whose CreateChange returns null, are left out of the
                // entry.
                if (!originalState.Equals(newState))
                {
                    UndoRedoChange change = CreateChange(originalState, newState);
                    if (change != null)
                        itemChanges.Add(change);
                }
            }
            // Nothing is pushed when no item changed, so an empty using block leaves the history
            // untouched.
            if (itemChanges.Count > 0)
            {
                stack.AddChange(new MultiItemChange(itemChanges.ToArray(), description));
            }
        }
    }

    /// <summary>
    /// Wraps multiple undo/redo changes into one.
    /// </summary>
    public sealed class MultiItemChange : UndoRedoChange
    {
        readonly UndoRedoChange[] itemChanges;

        /// <summary>
        /// Gets an array containing all changes in this MultiItemChange.
        /// </summary>
        public IEnumerable<UndoRedoChange> AllChanges
        {
            get { return itemChanges; }
        }

        /// <summary>
        /// Creates a new MultiItemChange instance.
        /// </summary>
        /// <param name="itemChanges">The changes to wrap.</param>
        /// <param name="description">Description for this change.</param>
        public MultiItemChange(UndoRedoChange[] itemChanges, string description)
        {
            this.itemChanges = itemChanges;
            this.Description = description;
        }

        public void Undo()
        {
            // Undo runs the parts last to first, so each part is undone on the state it left;
            // Redo runs them in the order given.
            for (var i = itemChanges.Length - 1; i >= 0; i--)
            {
                itemChanges[i].Undo();
            }
        }

        public void Redo()
        {
            foreach (var itemChange in itemChanges)
            {
                itemChange.Redo();
            }
        }

        public string Description
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Represents an undo/redo stack.
    /// </summary>
    public sealed class UndoRedoStack
    {
        /// <summary>
        /// Gets raised whenever the undo or redo stack changes.
        /// </summary>
        public event EventHandler Modified;

        /// <summary>
        /// Gets if there is at least one change to undo.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return undoStack.Count > 0;
            }
        }

        /// <summary>
        /// Gets if there is at least one change to redo.
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return redoStack.Count > 0;
            }
        }

        /// <summary>
        /// Gets a description of the lastest undoable change.
        /// </summary>
        public string UndoDescription
        {
            get
            {
                if (CanUndo)
                    return undoStack.Peek().Description;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a description of the latest redoable change.
        /// </summary>
        public string RedoDescription
        {
            get
            {
                if (CanRedo)
                    return redoStack.Peek().Description;
                return string.Empty;
            }
        }

        readonly Stack<UndoRedoChange> undoStack = new Stack<UndoRedoChange>();
        readonly Stack<UndoRedoChange> redoStack = new Stack<UndoRedoChange>();

        /// <summary>
        /// Adds a change to the undo stack.
        /// </summary>
        public void AddChange(UndoRedoChange change)
        {
            if (change == null)
                throw new ArgumentNullException("change");
            // The same change object may appear only once across both stacks; otherwise undo and
            // redo would act on it twice.
            if (undoStack.Contains(change) || redoStack.Contains(change))
                throw new ArgumentException("The specified change is already on the undo/redo stack", "change");

            undoStack.Push(change);
            // A new change makes the redo history invalid, so it is dropped.
            redoStack.Clear();
            OnModified();
        }

        public void Undo()
        {
            if (!CanUndo)
                throw new InvalidOperationException("Can't undo when there is nothing to undo");

            // The change moves to the redo stack only after its Undo returns; if Undo throws, it
            // is lost from both stacks.
            var change = undoStack.Pop();
            change.Undo();
            redoStack.Push(change);
            OnModified();
            if (ChangeUndone != null)
                ChangeUndone(change);
        }

        public delegate void ChangeUndoneRedoneDelegate(UndoRedoChange change);
        /// <summary>
        /// Invoked if a change was undone.
        /// </summary>
        public event ChangeUndoneRedoneDelegate ChangeUndone;

        public void Redo()
        {
            if (!CanRedo)
                throw new InvalidOperationException("Can't redo when there is nothing to redo");

            var change = redoStack.Pop();
            change.Redo();
            undoStack.Push(change);
            OnModified();
            if (ChangeRedone != null)
                ChangeRedone(change);
        }
        
        /// <summary>
        /// Invoked if a change was redone.
        /// </summary>
        public event ChangeUndoneRedoneDelegate ChangeRedone;

        /// <summary>
        /// Clears the complete undo stack.
        /// </summary>
        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
            OnModified();
        }

        private void OnModified()
        {
            if (Modified != null)
            {
                Modified(this, EventArgs.Empty);
            }
        }
    }
}
