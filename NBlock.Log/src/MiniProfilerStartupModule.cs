/*
 * Starts a MiniProfiler session at the beginning of each request from the local machine and stops
 * it at the end of every request. Stopping hands the finished profile to the configured storage.
 */
using System;
using System.Web;
using StackExchange.Profiling;

namespace NBlock.Log
{
    public class MiniProfilerStartupModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += (sender, e) =>
            {
               
                var request = ((HttpApplication)sender).Request;

               if (request.IsLocal)
                  {
                      MiniProfiler.Start(ProfileLevel.Info);
                  }
            };
            context.EndRequest += delegate(object sender, EventArgs e) { MiniProfiler.Stop(); };
        }

        public void Dispose()
        {
        }
    }
}
