/*
 * Runs the library against a local HTTP sidecar so tests can check the exact requests it sends.
 * SidecarFixture starts one DaprSidecar per test class on a free loopback port. Each
 * SidecarTestBase instance clears the sidecar's recorded answers and requests, then builds a
 * service provider the way an application would, with a DaprClient aimed at that port, an
 * in-memory cache and a logger that records messages. Tests preset replies with Answer, resolve a
 * client through Resolve and check each call with Expect.
 */
using BelteLin.Caching.Abstractions;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Dapr.Stubs;
using Dapr.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    /// <summary>
    /// One sidecar stand-in per test class, on a free loopback port.
    /// </summary>
    public sealed class SidecarFixture : IDisposable
    {
        public SidecarFixture()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is stopped right
            // after so the sidecar can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Sidecar = new DaprSidecar(port);
            Sidecar.Start();
        }

        public DaprSidecar Sidecar { get; }

        public void Dispose() => Sidecar.Dispose();
    }

    /// <summary>
    /// Registers the library as an application does, over a DaprClient that calls the stand-in.
    /// </summary>
    public abstract class SidecarTestBase : IClassFixture<SidecarFixture>
    {
        /// <summary>
        /// This is the default Authorization value that Expect checks for; tests pass null for
        /// calls that must send no header.
        /// </summary>
        protected const string Token = "Bearer abc";
        /// <summary>
        /// Web defaults give camelCase property names; Expect serializes expected request bodies
        /// with them before comparing them with the body the sidecar recorded.
        /// </summary>
        private static readonly JsonSerializerOptions WebJson = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        protected SidecarTestBase(SidecarFixture fixture)
        {
            Sidecar = fixture.Sidecar;
            // xUnit builds a new test class instance for each test while the fixture is shared
            // across the class, so answers and requests left by an earlier test are dropped here.
            Sidecar.Answers.Clear();
            Sidecar.Requests.Clear();
        }

        protected DaprSidecar Sidecar { get; }

        protected InMemoryRedisCachingProvider Cache { get; } = new InMemoryRedisCachingProvider();

        protected ConcurrentQueue<(LogLevel Level, string Message)> Logs { get; } = new ConcurrentQueue<(LogLevel, string)>();

        protected IServiceCollection Services()
        {
            var services = new ServiceCollection();
            services.AddLogging(logging => logging.AddProvider(new CapturingLoggerProvider(Logs)));
            services.AddHttpContextAccessor();
            // The client sends its service invocations over HTTP to the sidecar's loopback port.
            services.AddSingleton(new DaprClientBuilder().UseHttpEndpoint($"http://127.0.0.1:{Sidecar.Port}").Build());
            services.AddSingleton<IRedisCachingProvider>(Cache);
            return services;
        }

        protected static IConfiguration Configuration(params (string Key, string Value)[] settings)
        {
            // With no settings the result is an empty configuration, which is what BuildProvider
            // passes to AddDaprRPC.
            return new ConfigurationBuilder()
                .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string>(s.Key, s.Value)))
                .Build();
        }

        /// <summary>
        /// A client or the tenant store, resolved from a provider built with AddDaprRPC.
        /// </summary>
        protected T Resolve<T>()
        {
            // The provider is built once per test instance, so every resolve within a test,
            // including IHttpContextAccessor, comes from the same provider and shares its
            // singletons.
            _provider ??= BuildProvider();
            return _provider.GetRequiredService<T>();
        }

        private ServiceProvider _provider;

        private ServiceProvider BuildProvider()
        {
            IServiceCollection services = Services();
            services.AddDaprRPC(Configuration());
            return services.BuildServiceProvider();
        }

        protected void Answer(string key, object dataContext)
        {
            // Replies for key with a success envelope holding error code "0" and the given data,
            // serialized with default options so the data keeps its own property names.
            Sidecar.Answers[key] = JsonSerializer.Serialize(new { errorCode = new { code = "0" }, dataContext });
        }

        /// <summary>
        /// Answers key with dataContext, makes the call and checks that it sent one request with
        /// that key, Authorization header and JSON body, and returned dataContext.
        /// </summary>
        protected async Task Expect<T>(string key, object dataContext, Func<Task<ResponseBag<T>>> call, object body = null, string authorization = Token)
        {
            Answer(key, dataContext);
            // Only requests recorded after this point count, so earlier calls in the same test
            // don't disturb the single-request check.
            int before = Sidecar.Requests.Count;
            ResponseBag<T> bag = await call();
            SidecarRequest request = Assert.Single(Sidecar.Requests.Skip(before));
            Assert.Equal(key, request.Key);
            Assert.Equal(authorization, request.Authorization);
            // A call made with no body must send an empty one.
            Assert.Equal(body == null ? "" : JsonSerializer.Serialize(body, WebJson), request.Body);
            Assert.Equal("0", bag.ErrorCode.Code);
            // Comparing serialized forms lets the returned type differ from the answered one, as
            // long as both produce the same JSON.
            Assert.Equal(JsonSerializer.Serialize(dataContext), JsonSerializer.Serialize(bag.DataContext));
        }

        private sealed class CapturingLoggerProvider : ILoggerProvider, ILogger
        {
            private readonly ConcurrentQueue<(LogLevel, string)> _logs;

            public CapturingLoggerProvider(ConcurrentQueue<(LogLevel, string)> logs)
            {
                _logs = logs;
            }

            /// <summary>
            /// Every category gets this same instance, so all messages land in one queue.
            /// </summary>
            public ILogger CreateLogger(string categoryName) => this;

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // The message is formatted at once, and every level is recorded since IsEnabled
                // always returns true.
                _logs.Enqueue((logLevel, formatter(state, exception)));
            }

            public void Dispose()
            {
            }
        }
    }
}
