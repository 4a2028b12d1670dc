using System.Collections.Generic;
using Prinonor.Common.Collection;

namespace Prinonor.Common.MvvmCross.Collections
{
    /// <summary>
    /// A batch collection for view models: a whole new content reaches the view as one change.
    /// </summary>
    public class MvxBatchObservableCollection<T> : BatchObservableCollection<T>
    {
        public void ReplaceWith(IEnumerable<T> items)
        {
            SafeAccess(() =>
            {
                Clear();
                AddRange(items);
            });
        }
    }
}
