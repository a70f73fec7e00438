/*
 * Tests the framework's object containers: four layer containers, each expected to accept only
 * classes that carry its layer's marker interface, and DefaultObjectContainer, which accepts any
 * type. Every resolved object is expected to be intercepted, writing a Trace entry with its
 * class's full name and method name, and the routine that reads that entry in each case shows an
 * exception is logged yet still reaches the caller. The greeters differ only in their marker
 * interface and in the word they return, so each result shows which class was resolved.
 */
using System;
using System.Diagnostics;
using System.IO;
using Enterprise.Framework.Core.Container;
using Enterprise.Framework.Frame.Architecture;
using Enterprise.Framework.Frame.Container;
using Xunit;

namespace Enterprise.Framework.Tests
{
    public interface IGreeter { string Greet(string name); }

    public class FacadeGreeter : IGreeter, IApplicationFacadeObject
    {
        public virtual string Greet(string name) { return "facade " + name; }
        public virtual void Fail() { throw new InvalidOperationException("boom"); }
    }
    public class QueryGreeter : IGreeter, IApplicationQueryObject { public virtual string Greet(string name) { return "query " + name; } }
    public class DomainQueryGreeter : IGreeter, IDomainQueryObject { public virtual string Greet(string name) { return "domain query " + name; } }
    public class DomainServiceGreeter : IGreeter, IDomainServiceObject { public virtual string Greet(string name) { return "domain service " + name; } }
    public class PlainGreeter : IGreeter { public virtual string Greet(string name) { return "plain " + name; } }

    public class Politeness { public string Word = "dear"; }
    public class PoliteGreeter : IGreeter
    {
        private readonly Politeness _Politeness;
        public PoliteGreeter(Politeness politeness) { _Politeness = politeness; }
        public virtual string Greet(string name) { return _Politeness.Word + " " + name; }
    }

    public class ContainerTests
    {
        /// <summary>
        /// Adds a listener to the process-wide Trace.Listeners for the action alone and removes it
        /// in finally, even if the action throws, so later tests never write into this writer.
        /// </summary>
        static string Traced(Action action)
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try { action(); }
            finally { Trace.Listeners.Remove(listener); }
            return writer.ToString();
        }

        /// <summary>
        /// Registers TGreeter for IGreeter, resolves it, and expects both the greeting text and a
        /// Trace entry naming TGreeter.Greet.
        /// </summary>
        static void RegistersResolvesAndIntercepts<TGreeter>(IObjectContainer container, string expected) where TGreeter : class, IGreeter
        {
            container.RegisterType<IGreeter, TGreeter>();
            var greeter = container.Resolve<IGreeter>();
            // IsAssignableFrom rather than IsType, so a generated subclass of TGreeter also
            // passes.
            Assert.IsAssignableFrom<TGreeter>(greeter);
            string log = Traced(() => Assert.Equal(expected, greeter.Greet("x")));
            Assert.Contains(typeof(TGreeter).FullName + ".Greet", log);
        }

        [Fact]
        public void Layer_containers_accept_their_layer_and_intercept_it()
        {
            // Repeated reads of CurrentContainer give one instance, and the query and service
            // layers do not share a container.
            Assert.Same(ApplicationFacadeObjectContainer.CurrentContainer, ApplicationFacadeObjectContainer.CurrentContainer);
            Assert.IsType<DomainQueryObjectContainer>(DomainQueryObjectContainer.CurrentContainer);
            Assert.NotSame(ApplicationQueryObjectContainer.CurrentContainer, DomainServiceObjectContainer.CurrentContainer);

            RegistersResolvesAndIntercepts<FacadeGreeter>(ApplicationFacadeObjectContainer.CurrentContainer, "facade x");
            RegistersResolvesAndIntercepts<QueryGreeter>(ApplicationQueryObjectContainer.CurrentContainer, "query x");
            RegistersResolvesAndIntercepts<DomainQueryGreeter>(DomainQueryObjectContainer.CurrentContainer, "domain query x");
            RegistersResolvesAndIntercepts<DomainServiceGreeter>(DomainServiceObjectContainer.CurrentContainer, "domain service x");
        }

        [Fact]
        public void Layer_container_refuses_a_type_outside_its_layer()
        {
            // A class outside the layer gives a plain Exception with this fixed message, not a
            // subclass, since Assert.Throws matches the exact type.
            var error = Assert.Throws<Exception>(() => DomainServiceObjectContainer.CurrentContainer.RegisterType<IGreeter, FacadeGreeter>());
            Assert.Equal("类型不正确", error.Message);
            // The named self-registration form is refused as well, since PlainGreeter has no layer
            // marker.
            Assert.Throws<Exception>(() => ApplicationFacadeObjectContainer.CurrentContainer.RegisterType<PlainGreeter>("plain"));
        }

        [Fact]
        public void Trace_log_records_the_exception_and_the_caller_still_gets_it()
        {
            var container = new DefaultObjectContainer();
            container.RegisterType<FacadeGreeter>();
            var greeter = container.Resolve<FacadeGreeter>();
            // The trace must hold both the method name and the exception text, while the caller
            // still gets the original InvalidOperationException.
            string log = Traced(() => Assert.Equal("boom", Assert.Throws<InvalidOperationException>(() => greeter.Fail()).Message));
            Assert.Contains(typeof(FacadeGreeter).FullName + ".Fail", log);
            Assert.Contains("boom", log);
        }

        [Fact]
        public void DefaultContainer_accepts_any_type_injects_constructors_and_resolves_by_name()
        {
            var container = new DefaultObjectContainer();
            // Politeness is never registered, so "dear x" shows the container built PoliteGreeter
            // by filling its constructor argument.
            RegistersResolvesAndIntercepts<PoliteGreeter>(container, "dear x");

            container.RegisterType<IGreeter, PlainGreeter>("plain");
            container.RegisterType<IGreeter, QueryGreeter>("query");
            Assert.Equal("plain y", container.Resolve<IGreeter>("plain").Greet("y"));
            Assert.Equal("query y", container.Resolve<IGreeter>("query").Greet("y"));
            // The two named registrations leave the unnamed one, PoliteGreeter, in place.
            Assert.Equal("dear y", container.Resolve<IGreeter>().Greet("y"));
        }
    }
}
