/*
 * Mirrors a questionnaire subtree into a flat observable collection: leading items, the group
 * itself, its descendants filtered by a predicate, then trailing items. Connect fills the
 * collection and subscribes to the group's change event; since entries bubble changes through
 * their parents, a change below the group reruns the sync in Group_OnContentChanged. Collection
 * changes run inside Collection.SafeAccess, and Dispose or a new Connect unsubscribes and clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Collection;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.View
{
    public class QuestionnaireView : IDisposable
    {
        private IQuestionnaireEntry _group;
        private IEnumerable<IQuestionnaireEntry> _preItems;
        private IEnumerable<IQuestionnaireEntry> _postItems;
        
        public QuestionnaireView(BatchObservableCollection<IQuestionnaireEntry> collection, Func<IQuestionnaireEntry, bool> showViewTypes)
        {
            Collection = collection;
            // Without a predicate every descendant is shown.
            ShowViewTypesDecider = showViewTypes ?? ShowViewTypes;
        }

        private bool ShowViewTypes(IQuestionnaireEntry entry)
        {
            return true;
        }

        public BatchObservableCollection<IQuestionnaireEntry> Collection { get; }
        public Func<IQuestionnaireEntry, bool> ShowViewTypesDecider { get; }

        public void Connect(IQuestionnaireEntry group, IEnumerable<IQuestionnaireEntry> preItems = null, IEnumerable<IQuestionnaireEntry> postItems = null)
        {
            Collection.SafeAccess(() =>
            {
                // Drop the old subscription and contents before adopting the new group; a null
                // group adds nothing and subscribes to nothing.
                ClearRegistration();
                _group = group;
                _preItems = preItems ?? Enumerable.Empty<IQuestionnaireEntry>();
                _postItems = postItems ?? Enumerable.Empty<IQuestionnaireEntry>();
                if (_group != null)
                {
                    Collection.AddRange(GetContent());
                    _group.OnContentChanged += Group_OnContentChanged;
                }
            });
        }

        private IEnumerable<IQuestionnaireEntry> GetContent()
        {
            // The group itself is always included; only its descendants pass through
            // ShowViewTypesDecider.
            return _preItems.Concat(new[] { _group }).Concat(_group.Iterate().Where(ShowViewTypesDecider)).Concat(_postItems);
        }

        private void ClearRegistration()
        {
            // With no connected group nothing is unsubscribed and Collection is left untouched.
            if (_group != null)
            {
                _group.OnContentChanged -= Group_OnContentChanged;
                Collection.Clear();
                _group = null;
                _preItems = null;
                _postItems = null;
            }
        }

        public void Dispose()
        {
            Collection.SafeAccess(ClearRegistration);
        }

        private void Group_OnContentChanged(object sender, EventArgs e)
        {
            Collection.SafeAccess(() =>
            {
                var newList = GetContent().ToList();
                int topNewFound;
                // Pass one runs backwards so indexes stay valid, dropping items absent from the
                // new content.
                for (var topExistingIndex = Collection.Count; --topExistingIndex >= 0;)
                {
                    var question = Collection[topExistingIndex];
                    if (!newList.Contains(question))
                    {
                        Collection.RemoveAt(topExistingIndex);
                    }
                }

                // Reorder & add new
                for (topNewFound = 0; topNewFound < Math.Min(Collection.Count, newList.Count); topNewFound++)
                {
                    // Pass two walks both lists in step; where they differ the new item is
                    // inserted, shifting the existing one down, and the bound is re-read as
                    // Collection grows. E.g. existing [A,B], new [B,A]: inserting B gives [B,A,B],
                    // index 1 matches, and the loop stops at 2.
                    var existing = Collection[topNewFound];
                    var @new = newList[topNewFound];
                    if (!ReferenceEquals(existing, @new))
                    {
                        Collection.Insert(topNewFound, @new);
                    }
                }

                // Pass three trims items at and beyond topNewFound, such as the trailing B above.
                for (var topExistingIndex = Collection.Count; --topExistingIndex >= topNewFound;)
                {
                    Collection.RemoveAt(topExistingIndex);
                }

                // Pass four appends new items that lie beyond the collection's end.
                for (var bottomNewFound = topNewFound; bottomNewFound < newList.Count; bottomNewFound++)
                {
                    Collection.Add(newList[bottomNewFound]);
                }
            });
        }

        public int IndexOf(IQuestionnaireEntry question)
        {
            return Collection.IndexOf(question);
        }
    }
}
