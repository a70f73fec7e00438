using System.Collections.Generic;
using Enterprise.Framework.Core.Config;
using Enterprise.Framework.Core.Context;
using Enterprise.Framework.Core.Initialization;
using Xunit;

namespace Enterprise.Framework.Tests
{
    public class InitLog { public static List<string> Calls = new List<string>(); }
    public class FirstInit : IInitialization { public void Init() { InitLog.Calls.Add("First"); } }
    public class SecondInit : IInitialization { public void Init() { InitLog.Calls.Add("Second"); } }
    public class NotAnInit { public NotAnInit() { InitLog.Calls.Add("NotAnInit created"); } }

    public class CoreTests
    {
        [Fact]
        public void InitSystem_runs_configured_initializations_in_file_order()
        {
            InitLog.Calls.Clear();
            InitializationHelper.InitSystem();
            Assert.Equal(new[] { "Second", "NotAnInit created", "First" }, InitLog.Calls);
        }

        [Fact]
        public void FrameContext_stores_replaces_and_removes_items_per_thread()
        {
            IContext context = FrameContextManager.GetFrameContext();
            Assert.Same(context, FrameContextManager.GetFrameContext());
            context.PutItem("k", 1);
            context.PutItem("k", 2);
            Assert.True(context.Contains("k"));
            Assert.Equal(2, context.GetItem("k"));
            context.Remove("k");
            Assert.False(context.Contains("k"));
            Assert.Null(context.GetItem("k"));

            IContext other = null;
            var thread = new System.Threading.Thread(() => other = FrameContextManager.GetFrameContext());
            thread.Start();
            thread.Join();
            Assert.NotSame(context, other);
        }

        [Fact]
        public void ImplementSection_is_read_from_configuration()
        {
            var info = FrameImplementConfigReader.ImplementClass["IContext"];
            Assert.Equal("Enterprise.Framework.Core.Context.DefaultContext", info.TypeName);
            Assert.Equal("Enterprise.Framework.Core", info.AssemblyName);
        }
    }
}
