/*
 * Extends ObservableCollection so that changes made inside SafeAccess are held back. While the
 * batch depth is above zero, the overrides swallow per-item notifications and record that
 * something changed. When the outermost access ends, Count, the indexer and one Reset are
 * announced together. Nested SafeAccess calls share the same lock and depth counter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Prinonor.Common.Collection
{
    /// <summary>
    /// An observable list whose batches (AddRange, SafeAccess) reach observers as one Reset
    /// instead of one event per item.
    /// </summary>
    public class BatchObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Counts nested SafeAccess calls; notifications pass through only when it is zero.
        /// </summary>
        private int _batchDepth;
        /// <summary>
        /// Set by a suppressed collection change, so a batch that changed nothing raises no events.
        /// </summary>
        private bool _changedInBatch;

        public BatchObservableCollection()
        {
        }

        public BatchObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Runs the action under the collection's lock; the changes it makes are reported once
        /// when the outermost access ends.
        /// </summary>
        public void SafeAccess(Action action)
        {
            lock (_lock)
            {
                _batchDepth++;
                try
                {
                    action();
                }
                finally
                {
                    // Done in finally, so a throwing action still ends the batch and reports the
                    // changes it made before throwing.
                    _batchDepth--;
                    if (_batchDepth == 0 && _changedInBatch)
                    {
                        _changedInBatch = false;
                        // Calls base directly and so bypasses this class's overrides.
                        base.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
                        base.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
                        // Reset tells observers to reread the whole list; for example, AddRange of
                        // 3 items gives one Reset instead of three Add events.
                        base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            SafeAccess(() =>
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            });
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_batchDepth > 0)
            {
                _changedInBatch = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_batchDepth > 0)
            {
                return;
            }
            base.OnPropertyChanged(e);
        }
    }
}
