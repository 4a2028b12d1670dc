// Stand-in for the MvvmCross Messenger plugin (not served by NuGet here): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Logging;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>
    /// Disposing the token ends the subscription. The token holds the delivery action, so a
    /// subscription made with MvxReference.Weak lasts as long as the token is referenced.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        private int _disposed;

        internal MvxSubscriptionToken(Action unsubscribe, Action<object> deliveryAction)
        {
            _unsubscribe = unsubscribe;
            DeliveryAction = deliveryAction;
        }

        internal Action<object> DeliveryAction { get; }

        public void Dispose()
        {
            if (System.Threading.Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _unsubscribe();
            }
        }
    }

    public interface IMvxMessenger
    {
        /// <summary>
        /// Subscribe and SubscribeOnMainThread default to MvxReference.Strong in this stub, and
        /// MvvmCross defaults to Weak. Here, a subscriber that omits the argument and drops its
        /// token keeps receiving messages until the token is disposed. In MvvmCross, such a
        /// subscription would lapse once the token is collected. These methods also take no tag
        /// argument.
        /// </summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Strong) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Strong) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Delivers a message to the subscribers of its exact runtime type: Subscribe and
    /// SubscribeOnMainThread (there is no UI thread here) on the publishing thread, so exceptions
    /// reach the publisher.
    /// </summary>
    public class MvxMessenger : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Strong) where TMessage : MvxMessage
            => Add(deliveryAction, reference);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Strong) where TMessage : MvxMessage
            => Add(deliveryAction, reference);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage => subscriptionToken?.Dispose();

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            foreach (var action in Live(message.GetType()))
            {
                action(message);
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference)
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }
            var subscription = new Subscription();
            var token = new MvxSubscriptionToken(() => Remove(typeof(TMessage), subscription), m => deliveryAction((TMessage)m));
            subscription.Strong = reference == MvxReference.Strong ? token : null;
            subscription.Weak = new WeakReference<MvxSubscriptionToken>(token);
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                }
                list.Add(subscription);
            }
            return token;
        }

        private void Remove(Type messageType, Subscription subscription)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var list))
                {
                    list.Remove(subscription);
                }
            }
        }

        /// <summary>
        /// The subscriptions whose token is still alive (dropping those collected), with their actions.
        /// </summary>
        private List<Action<object>> Live(Type messageType)
        {
            var live = new List<Action<object>>();
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var list))
                {
                    list.RemoveAll(s => !s.Weak.TryGetTarget(out _));
                    live.AddRange(list.Select(s => s.Weak.TryGetTarget(out var token) ? token.DeliveryAction : null).Where(a => a != null));
                }
            }
            return live;
        }

        private class Subscription
        {
            public MvxSubscriptionToken Strong;
            public WeakReference<MvxSubscriptionToken> Weak;
        }
    }
}
