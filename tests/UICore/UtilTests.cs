/*
 * Tests two UI helpers: RelayCommandSet, which hands out one shared command per name, and
 * UIMessenger, which routes messages to actions registered per sender and per message type. The
 * command test shows that lookup ignores case and surrounding spaces until Clear empties the set.
 * The messenger tests show three things: a second registration for the same sender and type
 * replaces the first, and registrations made without a sender only get sends made without one.
 * Delivery follows the message's runtime type, and Unregister removes one sender's actions only.
 */
using System;
using System.ComponentModel;
using JalsaLia.UI.Core.Util;
using Xunit;

namespace JalsaLia.Tests.UICore
{
    public class UtilTests
    {
        [Fact]
        public void RelayCommandSetSharesCommandsByCanonicalName()
        {
            var set = new RelayCommandSet();
            object got = null;
            var cmd = set.GetCommand("Save", p => got = p, p => p != null);
            // The command made by the first call comes back, so the delegates passed here are
            // ignored and the checks below still run the first call's delegates.
            Assert.Same(cmd, set.GetCommand(" save ", p => { }));

            cmd.Execute("x");
            Assert.Equal("x", got);
            Assert.True(cmd.CanExecute(1));
            Assert.False(cmd.CanExecute(null));
            // With no canExecute delegate given, CanExecute is true, even for null.
            Assert.True(set.GetCommand("Other", p => { }).CanExecute(null));

            set.Clear();
            Assert.NotSame(cmd, set.GetCommand("Save", p => { }));
            Assert.Throws<ArgumentNullException>(() => set.GetCommand("none", null));
        }

        class Sender : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
        }

        class Base { }
        class Derived : Base { }

        [Fact]
        public void UIMessengerDeliversBySenderAndExactType()
        {
            var m = new UIMessenger();
            var a = new Sender();
            var b = new Sender();
            string gotA = null, gotB = null, gotNull = null;

            m.Register<string>(a, s => gotA = "old " + s);
            m.Register<string>(a, s => gotA = s);       // replaces the earlier action
            m.Register<string>(b, s => gotB = s);
            // A registration without a sender is not reached by Send(a, ...), only by the
            // sender-less Send.
            m.Register<string>(s => gotNull = s);

            m.Send(a, "to a");
            Assert.Equal("to a", gotA);
            Assert.Null(gotB);
            Assert.Null(gotNull);
            m.Send("to null");
            Assert.Equal("to null", gotNull);

            Base gotBase = null;
            m.Register<Base>(a, o => gotBase = o);
            // Dispatch follows the object's runtime type, Derived, so the Base registration is
            // skipped even with an explicit Base type argument.
            m.Send<Base>(a, new Derived());
            Assert.Null(gotBase);

            // Removes every registration of a, while b's registration keeps working.
            m.Unregister(a);
            m.Send(a, "gone");
            Assert.Equal("to a", gotA);
            m.Send(b, "still");
            Assert.Equal("still", gotB);
        }

        [Fact]
        public void UIMessengerSendsDerivedMessageThroughBaseTypedVariable()
        {
            var m = new UIMessenger();
            var a = new Sender();
            Derived got = null;
            m.Register<Derived>(a, o => got = o);
            Base message = new Derived();
            // The variable is typed Base but holds a Derived, and the Derived handler receives it.
            m.Send(a, message);
            Assert.Same(message, got);
        }
    }
}
