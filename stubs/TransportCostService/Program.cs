// Stand-in for the carriers' transport-cost web service that RbRequestTransportCostsForm posts to
// (POST /api/tcc/v1/calculation). It listens on 127.0.0.1 only (port from the first argument,
// default 5912), reads the RequestTransportCosts JSON and answers ResponseData with one row
// [docEntry, carrier code, carrier name, cost] per carrier in tariffs.csv that serves the request's
// country, the cost computed from the request's weight, loading metres, volume and tail lift.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TransportCostService
{
    /// <summary>
    /// The transport-cost service: one request at a time, one console line per request.
    /// </summary>
    public static class Program
    {
        #region Constants

        private const string CALCULATION_PATH = "/api/tcc/v1/calculation";
        private const int DEFAULT_PORT = 5912;

        #endregion

        #region Data contracts

        /// <summary>
        /// The request body, with the data member names the form's RequestTransportCosts writes.
        /// </summary>
        [DataContract]
        public class Request
        {
            /// <summary>Country of the delivery address.</summary>
            [DataMember]
            public string CountryCode;

            /// <summary>Postal code of the delivery address.</summary>
            [DataMember]
            public string PostalCode;

            /// <summary>City of the delivery address.</summary>
            [DataMember]
            public string City;

            /// <summary>Loading metres.</summary>
            [DataMember]
            public double Loadmeter;

            /// <summary>Weight in kg.</summary>
            [DataMember]
            public double Weight;

            /// <summary>Volume in m3.</summary>
            [DataMember]
            public double Volume;

            /// <summary>Whether a tail lift is needed.</summary>
            [DataMember]
            public bool Laadklep;
        }

        /// <summary>
        /// The response body, as the form's ResponseData reads it.
        /// </summary>
        [DataContract]
        public class Response
        {
            /// <summary>One row per carrier: docEntry, carrier code, carrier name, cost.</summary>
            [DataMember]
            public List<object[]> data;

            /// <summary>What was computed.</summary>
            [DataMember]
            public string logtext;
        }

        /// <summary>
        /// One line of the tariff file: a carrier's rates for one country.
        /// </summary>
        private class Tariff
        {
            public string Carrier;
            public string Name;
            public string Country;
            public decimal Base;
            public decimal PerKg;
            public decimal PerLdm;
            public decimal PerM3;
            public decimal TailLift;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the tariff file and answers requests until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_PORT;
            List<Tariff> tariffs = ReadTariffs(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tariffs.csv"));
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                Console.WriteLine($"Transport-cost service on http://127.0.0.1:{port}{CALCULATION_PATH} ({tariffs.Count} tariffs)");
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    try
                    {
                        Answer(context, tariffs);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}: {ex.Message}");
                        context.Response.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Reads tariffs.csv: a header line, then Carrier,Name,Country,Base,PerKg,PerLdm,PerM3,TailLift
        /// with amounts in invariant culture.
        /// </summary>
        private static List<Tariff> ReadTariffs(string path)
        {
            return File.ReadAllLines(path).Skip(1).Where(line => line.Trim().Length > 0).Select(line =>
            {
                string[] f = line.Split(',');
                return new Tariff
                {
                    Carrier = f[0].Trim(),
                    Name = f[1].Trim(),
                    Country = f[2].Trim(),
                    Base = decimal.Parse(f[3], CultureInfo.InvariantCulture),
                    PerKg = decimal.Parse(f[4], CultureInfo.InvariantCulture),
                    PerLdm = decimal.Parse(f[5], CultureInfo.InvariantCulture),
                    PerM3 = decimal.Parse(f[6], CultureInfo.InvariantCulture),
                    TailLift = decimal.Parse(f[7], CultureInfo.InvariantCulture)
                };
            }).ToList();
        }

        private static void Answer(HttpListenerContext context, List<Tariff> tariffs)
        {
            HttpListenerResponse httpResponse = context.Response;
            httpResponse.KeepAlive = false;
            string line = $"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}";
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != CALCULATION_PATH)
            {
                httpResponse.StatusCode = 404;
                httpResponse.Close();
                Console.WriteLine($"{line}: 404 not found");
                return;
            }

            Request request = null;
            string error = "no request";
            try
            {
                request = new DataContractJsonSerializer(typeof(Request)).ReadObject(context.Request.InputStream) as Request;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (request == null)
            {
                httpResponse.StatusCode = 400;
                httpResponse.Close();
                Console.WriteLine($"{line}: 400 {error}");
                return;
            }

            Response response = new Response { data = new List<object[]>() };
            List<string> costs = new List<string>();
            foreach (Tariff tariff in tariffs.Where(t => string.Equals(t.Country, request.CountryCode, StringComparison.OrdinalIgnoreCase)))
            {
                decimal cost = tariff.Base + tariff.PerKg * (decimal)request.Weight + tariff.PerLdm * (decimal)request.Loadmeter
                    + tariff.PerM3 * (decimal)request.Volume + (request.Laadklep ? tariff.TailLift : 0m);
                cost = Math.Round(cost, 2, MidpointRounding.AwayFromZero);
                // The request names no transport order, so the DocEntry column is always 0.
                response.data.Add(new object[] { 0, tariff.Carrier, tariff.Name, cost });
                costs.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00}", tariff.Carrier, cost));
            }
            response.logtext = string.Format(CultureInfo.InvariantCulture,
                "{0} {1} {2}: {3} kg, {4} ldm, {5} m3, {6}: {7}",
                request.CountryCode, request.PostalCode, request.City, request.Weight, request.Loadmeter, request.Volume,
                request.Laadklep ? "tail lift" : "no tail lift",
                costs.Count > 0 ? string.Join(", ", costs) : "no carrier serves this country");

            httpResponse.ContentType = "application/json; charset=utf-8";
            MemoryStream body = new MemoryStream();
            new DataContractJsonSerializer(typeof(Response)).WriteObject(body, response);
            httpResponse.ContentLength64 = body.Length;
            httpResponse.OutputStream.Write(body.ToArray(), 0, (int)body.Length);
            httpResponse.Close();
            Console.WriteLine($"{line}: 200 {response.logtext}");
        }

        #endregion
    }
}
