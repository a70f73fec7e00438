/*
 * Tests configured initialization and the frame context. InitSystem is expected to run the
 * initializations named in configuration in the order they appear there, recording each into the
 * shared InitLog list. ThreadFrameContext is the IContext that App.config names; it keeps one
 * dictionary per thread, while the framework is expected to create only one instance of it. The
 * default context is tested in a separate AppDomain whose configuration names no implementation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Enterprise.Framework.Core.Context;
using Enterprise.Framework.Core.Initialization;
using Xunit;

namespace Enterprise.Framework.Tests
{
    /// <summary>
    /// Static and shared by every test, so the test clears it before running the initializations.
    /// </summary>
    public class InitLog { public static List<string> Calls = new List<string>(); }
    public class FirstInit : IInitialization { public void Init() { InitLog.Calls.Add("First"); } }
    public class SecondInit : IInitialization { public void Init() { InitLog.Calls.Add("Second"); } }
    /// <summary>
    /// A configured class that is no IInitialization is still expected to be constructed, which the
    /// log records though it has no Init.
    /// </summary>
    public class NotAnInit { public NotAnInit() { InitLog.Calls.Add("NotAnInit created"); } }

    /// <summary>
    /// The application's own frame context, named in App.config: one store per thread.
    /// </summary>
    public class ThreadFrameContext : IContext
    {
        public static int Created;
        /// <summary>
        /// A ThreadStatic field with an initializer would be set only on the first thread, so Items
        /// creates each thread's dictionary on first use.
        /// </summary>
        [ThreadStatic] private static Dictionary<string, object> _Items;
        private static Dictionary<string, object> Items { get { return _Items ?? (_Items = new Dictionary<string, object>()); } }

        /// <summary>
        /// Interlocked, since the framework may construct the context on any thread.
        /// </summary>
        public ThreadFrameContext() { Interlocked.Increment(ref Created); }
        public bool Contains(string key) { return Items.ContainsKey(key); }
        public object GetItem(string key) { object value; Items.TryGetValue(key, out value); return value; }
        public void PutItem(string key, object value) { Items[key] = value; }
        public void Remove(string key) { Items.Remove(key); }
    }

    public class CoreTests
    {
        [Fact]
        public void InitSystem_runs_configured_initializations_in_file_order()
        {
            InitLog.Calls.Clear();
            InitializationHelper.InitSystem();
            // File order, not class name order: Second, then NotAnInit's constructor, then First.
            Assert.Equal(new[] { "Second", "NotAnInit created", "First" }, InitLog.Calls);
        }

        [Fact]
        public void Default_frame_context_stores_replaces_and_removes_items_per_thread()
        {
            // The default context serves an application whose configuration names no IContext.
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = "none.config" };
            // "none.config" gives the new domain a configuration without the Implement section;
            // the domain is unloaded in finally even if an assertion fails.
            var domain = AppDomain.CreateDomain("no Enterprise.Implement", null, setup);
            // DoCallBack gets a static method, so no test instance has to cross the domain
            // boundary.
            try { domain.DoCallBack(DefaultContextWorks); }
            finally { AppDomain.Unload(domain); }
        }

        static void DefaultContextWorks()
        {
            IContext context = FrameContextManager.GetFrameContext();
            Assert.Equal("DefaultContext", context.GetType().Name);
            Assert.Same(context, FrameContextManager.GetFrameContext());
            context.PutItem("k", 1);
            context.PutItem("k", 2);
            Assert.True(context.Contains("k"));
            Assert.Equal(2, context.GetItem("k"));
            context.Remove("k");
            Assert.False(context.Contains("k"));
            Assert.Null(context.GetItem("k"));

            IContext other = null;
            var thread = new Thread(() => other = FrameContextManager.GetFrameContext());
            thread.Start();
            thread.Join();
            // The default context is one instance per thread: the same on repeated calls here,
            // another one on a new thread.
            Assert.NotSame(context, other);
        }

        [Fact]
        public void Frame_context_is_the_IContext_that_the_Implement_section_names_created_once()
        {
            IContext context = FrameContextManager.GetFrameContext();
            Assert.IsType<ThreadFrameContext>(context);
            IContext other = null;
            var thread = new Thread(() => other = FrameContextManager.GetFrameContext());
            thread.Start();
            thread.Join();
            // Unlike the default, the configured context is one shared instance on every thread;
            // ThreadFrameContext itself keeps the items apart per thread.
            Assert.Same(context, other);
            Assert.Equal(1, ThreadFrameContext.Created);
        }
    }
}
