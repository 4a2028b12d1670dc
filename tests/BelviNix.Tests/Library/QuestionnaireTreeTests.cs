/*
 * Checks the questionnaire entry tree. Content-changed events raised by a leaf climb through the
 * groups to the root, and a deferral taken on an inner group holds them back until it is disposed.
 * A second test connects a view to a group and expects a flat collection, framed by fixed entries
 * before and after it, to follow inserts, removals and a filter. After the view is disposed, the
 * collection no longer follows the group.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Collection;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.View;
using Xunit;

namespace BelviNix.Tests.Library
{
    public class QuestionnaireTreeTests
    {
        /// <summary>
        /// A plain entry subclass whose only purpose is to let the view filter tell it apart by
        /// type.
        /// </summary>
        private class Hidden : QuestionnaireEntry
        {
            public Hidden(IQuestionnaireEntry parent) : base(parent)
            {
            }
        }

        [Fact]
        public void ChangeEventsBubbleToTheRootAndDeferralHoldsThemBack()
        {
            var root = new QuestionnaireGroup(null);
            var inner = new QuestionnaireGroup(root);
            root.Add(inner);
            var leaf = new QuestionnaireEntry(inner);
            inner.Add(leaf);
            var rootEvents = 0;
            root.OnContentChanged += (s, e) => rootEvents++;

            leaf.TriggerChangedEvent();
            Assert.Equal(1, rootEvents);

            // While the deferral is held, two leaf changes reach the root as nothing; disposing it
            // releases them as a single event, so the count goes from 1 to 2, not to 3.
            var deferral = inner.DeferEvents();
            leaf.TriggerChangedEvent();
            leaf.TriggerChangedEvent();
            Assert.Equal(1, rootEvents);
            deferral.Dispose();
            Assert.Equal(2, rootEvents);
        }

        [Fact]
        public void ViewFollowsTheGroup()
        {
            var root = new QuestionnaireGroup(null);
            var a = new QuestionnaireEntry(root);
            var hidden = new Hidden(root);
            root.AddRange(new IQuestionnaireEntry[] { a, hidden });
            var pre = new QuestionnaireEntry(null);
            var post = new QuestionnaireEntry(null);
            var collection = new BatchObservableCollection<IQuestionnaireEntry>();
            var resets = 0;
            collection.CollectionChanged += (s, e) => resets++;
            // The predicate hides Hidden entries, and the view writes its flattened entries into
            // the collection it is given.
            var view = new QuestionnaireView(collection, e => !(e is Hidden));

            // Connect flattens the tree as pre, the group itself, its visible children, then post.
            view.Connect(root, new[] { pre }, new[] { post });
            Assert.Equal(new IQuestionnaireEntry[] { pre, root, a, post }, collection);

            var sub = new QuestionnaireGroup(root);
            var b = new QuestionnaireEntry(sub);
            sub.Add(b);
            var before = resets;
            // Inserting a subgroup at 0 adds both the subgroup and its child b in one batch, so
            // the collection raises a single change rather than one per entry.
            root.Insert(0, sub);
            Assert.Equal(new IQuestionnaireEntry[] { pre, root, sub, b, a, post }, collection);
            Assert.Equal(before + 1, resets);

            // Index 1 of root is now a, because sub sits at 0.
            root.RemoveAt(1);
            Assert.Equal(new IQuestionnaireEntry[] { pre, root, sub, b, post }, collection);

            // Disposing the view empties the collection and unhooks it from root, so later
            // additions are no longer mirrored.
            view.Dispose();
            Assert.Empty(collection);
            root.Add(new QuestionnaireEntry(root));
            Assert.Empty(collection);
        }
    }
}
