// Starts the Dapr sidecar stand-in (DaprSidecar) for the example: the port from DAPR_HTTP_PORT
// (3500 when unset, as DaprClientBuilder reads it), the answers from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace BelteLin.RPC.Dapr.Stubs
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs -- answers.json: the file is an object from
        /// "{VERB} {appId}/{path with query}" to the JSON that the stand-in replies with.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs -- <answers.json>");
                Environment.Exit(2);
            }
            string portText = Environment.GetEnvironmentVariable("DAPR_HTTP_PORT");
            int port = string.IsNullOrEmpty(portText) ? 3500 : int.Parse(portText);
            var answers = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(args[0]));

            using var sidecar = new DaprSidecar(port);
            foreach (var answer in answers)
            {
                sidecar.Answers[answer.Key] = answer.Value.GetRawText();
            }
            sidecar.Received += (request, status) =>
                Console.WriteLine($"{status} {request.Key} Authorization: {request.Authorization ?? "(none)"} Body: {request.Body}");
            sidecar.Start();
            Console.WriteLine($"Dapr sidecar stand-in on http://127.0.0.1:{port}/ with {answers.Count} answers; Ctrl+C stops it.");

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.Wait();
        }
    }
}
