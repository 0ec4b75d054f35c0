/*
 * Routes a message to one registered action, chosen by the message's runtime type and the sender
 * it was registered with. Default is the single shared instance, and all registrations without a
 * sender share one null-sender slot per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace JalsaLia.UI.Core.Util
{
    public class UIMessenger
    {
        public static UIMessenger Default
        {
            get
            {
                return _instance;
            }
        }

        private static UIMessenger _instance = new UIMessenger();

        private List<ActionInfo> _list = new List<ActionInfo>();

        public void Register<T>(Action<T> action)
        {
            Register(null, action);
        }

        public void Register<T>(INotifyPropertyChanged sender, Action<T> action)
        {
            // A null action is ignored and leaves any earlier registration in place.
            if (action == null) return;

            //同じSenderで同じメッセージ型が登録されている場合は古いものを除去
            _list.RemoveAll(o => o.sender == sender && o.MessageType == typeof(T));

            ActionInfo info = new ActionInfo();
            info.MessageType = typeof(T);
            info.sender = sender;
            info.action = action;

            _list.Add(info);
        }

        public void Unregister()
        {
            Unregister(null);
        }

        public void Unregister(INotifyPropertyChanged sender)
        {
            // Removes every type registered for that sender; Unregister() clears only the
            // null-sender entries.
            _list.RemoveAll(info => info.sender == sender);
        }

        public void Send<T>(T message)
        {
            Send(null, message);
        }

        public void Send<T>(INotifyPropertyChanged sender, T message)
        {
            // Matching uses message.GetType(), so a null message throws, and an object-typed
            // message holding a string reaches an Action<string> handler.
            var infos = _list.Where(o => o.sender == sender && o.MessageType == message.GetType());
            if (infos.Count() == 0) return;

            // Register keeps one entry per sender and type, so at most one action runs.
            ActionInfo info = infos.First();

            if (info == null) return;

            // An action for a derived type, sent through a base-typed T, is not an Action<T>.
            Action<T> action = info.action as Action<T>;
            if (action != null) action.Invoke(message);
            else info.action.DynamicInvoke(message);
        }

        private class ActionInfo
        {
            public Type MessageType { get; set; }
            public INotifyPropertyChanged sender { get; set; }
            public System.Delegate action { get; set; }
        }

    }
}
