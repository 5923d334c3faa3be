// Stand-in for the phone's unit test runner (not served by any registry): the test page runs the
// test classes of the app's assembly in-process through MSTest, and shows each result and a
// closing line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Testing.Platform.Builder;
using Microsoft.Testing.Platform.Extensions.Messages;
using Microsoft.Testing.Platform.Extensions.TestHost;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Microsoft.Silverlight.Testing
{
    /// <summary>A test page that the phone's Back key can navigate within.</summary>
    public interface IMobileTestPage
    {
        /// <summary>Goes back within the page; false when there is nothing to go back to.</summary>
        bool NavigateBack();
    }

    public static class UnitTestSystem
    {
        /// <summary>
        /// Runs the tests of the running app's assembly and returns the page showing their results.
        /// </summary>
        public static UIElement CreateTestPage()
        {
            var results = new StackPanel();
            var consumer = new ResultConsumer(results);
            var builder = TestApplication.CreateBuilderAsync(new[] { "--no-banner", "--no-progress", "--no-ansi" }).GetAwaiter().GetResult();
            builder.AddMSTest(() => new[] { Application.Current.GetType().Assembly });
            builder.TestHost.AddDataConsumer(x => consumer);
            using (var testApplication = builder.BuildAsync().GetAwaiter().GetResult())
            {
                testApplication.RunAsync().GetAwaiter().GetResult();
            }

            results.Children.Add(new TextBlock { Text = string.Format("{0} passed, {1} failed", consumer.Passed, consumer.Failed) });
            return new TestPage { Content = results };
        }

        private class TestPage : UserControl, IMobileTestPage
        {
            public bool NavigateBack()
            {
                return false;
            }
        }

        /// <summary>Adds a line to the page for each test that ends.</summary>
        private class ResultConsumer : IDataConsumer
        {
            private readonly StackPanel results;

            public ResultConsumer(StackPanel results)
            {
                this.results = results;
            }

            public int Passed { get; private set; }

            public int Failed { get; private set; }

            public Type[] DataTypesConsumed
            {
                get { return new[] { typeof(TestNodeUpdateMessage) }; }
            }

            public string Uid
            {
                get { return "SilverlightTestPage"; }
            }

            public string Version
            {
                get { return "1.0"; }
            }

            public string DisplayName
            {
                get { return "Test page"; }
            }

            public string Description
            {
                get { return "Shows each test's result on the test page."; }
            }

            public Task<bool> IsEnabledAsync()
            {
                return Task.FromResult(true);
            }

            public Task ConsumeAsync(IDataProducer dataProducer, IData value, CancellationToken cancellationToken)
            {
                var node = ((TestNodeUpdateMessage)value).TestNode;
                var state = node.Properties.SingleOrDefault<TestNodeStateProperty>();
                string line = null;
                lock (results)
                {
                    if (state is PassedTestNodeStateProperty)
                    {
                        Passed++;
                        line = "Passed " + node.DisplayName;
                    }
                    else if (state is FailedTestNodeStateProperty || state is ErrorTestNodeStateProperty || state is TimeoutTestNodeStateProperty)
                    {
                        Failed++;
                        line = "Failed " + node.DisplayName + ": " + state.Explanation;
                    }

                    if (line != null)
                    {
                        results.Children.Add(new TextBlock { Text = line });
                    }
                }

                return Task.CompletedTask;
            }
        }
    }
}
