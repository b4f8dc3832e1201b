using CylaLia.Client.Net.Settings;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// Client of the weight scale service at WMSSettings.WeightScaleServiceAdress. Requests,
    /// relative to that address:
    /// GET scales gives [{"ID","Name"}];
    /// GET scales/{id}/weight gives {"NetWeight","GrossWeight","UoM"}, and with ?stable=true the
    /// service answers once the reading is stable;
    /// POST scales/{id}/control/{n} sends a ControlInstructions value as its number.
    /// The address and the chosen scale (WeightScaleSettings) are read at each request.
    /// </summary>
    public class WeightScaleHttpService : IWeightScaleService
    {
        private static Logger log = LogManager.GetLogger("WeightScaleService");
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(3);
        private const int ReadIntervalMs = 500;

        private CancellationTokenSource readCancellation;

        public event WeightMeasurmentReaded WeightReaded;

        public event WeightMeasurmentReaded WeightStableReaded;

        /// <summary>
        /// Reading asks the service for its scales and waits at most 3 seconds. It is false, and
        /// never throws, when no address is set or nothing answers. Setting false disconnects.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    using var timeout = new CancellationTokenSource(ConnectTimeout);
                    using var response = client.GetAsync(GetUri("scales"), timeout.Token).GetAwaiter().GetResult();
                    return response.IsSuccessStatusCode;
                }
                catch (Exception ex)
                {
                    log.Warn("Weight scale service not reachable: " + ex.Message);
                    return false;
                }
            }
            set
            {
                if (!value)
                {
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Throws when no address is set or the service fails, so callers can show the error.
        /// </summary>
        public List<WeightDefinition> GetDevices()
        {
            return client.GetFromJsonAsync<List<WeightDefinition>>(GetUri("scales"), jsonOptions).GetAwaiter().GetResult()
                ?? new List<WeightDefinition>();
        }

        public void Disconnect()
        {
            StopRead();
        }

        public void Tare()
        {
            SendInstruction(ControlInstructions.Tare);
        }

        public void Zero()
        {
            SendInstruction(ControlInstructions.Zero);
        }

        public void GetStableWeight()
        {
            var scaleId = GetScaleId();
            if (scaleId == null)
            {
                return;
            }
            _ = Task.Run(async () =>
            {
                try
                {
                    var measurement = await client.GetFromJsonAsync<WeightMeasurement>(GetScaleUri(scaleId, "weight?stable=true"), jsonOptions);
                    if (measurement != null)
                    {
                        WeightStableReaded?.Invoke(scaleId, measurement);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Reading a stable weight failed");
                }
            });
        }

        /// <summary>
        /// Polls the chosen scale every half second on a pool thread until StopRead. A second
        /// call replaces the running poll.
        /// </summary>
        public void StartRead()
        {
            StopRead();
            var scaleId = GetScaleId();
            if (scaleId == null)
            {
                return;
            }
            var cancellation = new CancellationTokenSource();
            readCancellation = cancellation;
            _ = Task.Run(() => ReadLoop(scaleId, cancellation.Token));
        }

        public void StopRead()
        {
            readCancellation?.Cancel();
            readCancellation = null;
        }

        /// <summary>
        /// A failed reading is logged once until a reading succeeds again, and polling goes on.
        /// </summary>
        private async Task ReadLoop(string scaleId, CancellationToken token)
        {
            string lastError = null;
            try
            {
                while (true)
                {
                    try
                    {
                        var measurement = await client.GetFromJsonAsync<WeightMeasurement>(GetScaleUri(scaleId, "weight"), jsonOptions, token);
                        lastError = null;
                        if (measurement != null && !token.IsCancellationRequested)
                        {
                            WeightReaded?.Invoke(scaleId, measurement);
                        }
                    }
                    catch (Exception ex) when (!token.IsCancellationRequested)
                    {
                        if (ex.Message != lastError)
                        {
                            log.Error(ex, "Reading weight scale " + scaleId + " failed");
                            lastError = ex.Message;
                        }
                    }
                    await Task.Delay(ReadIntervalMs, token);
                }
            }
            catch (OperationCanceledException)
            {
                // StopRead ended the poll.
            }
        }

        private void SendInstruction(ControlInstructions instruction)
        {
            var scaleId = GetScaleId();
            if (scaleId == null)
            {
                return;
            }
            _ = Task.Run(async () =>
            {
                try
                {
                    using var response = await client.PostAsync(GetScaleUri(scaleId, $"control/{(int)instruction}"), null);
                    response.EnsureSuccessStatusCode();
                }
                catch (Exception ex)
                {
                    log.Error(ex, $"Weight scale {instruction} failed");
                }
            });
        }

        /// <summary>
        /// The chosen scale's id; null, with a warning, when none is chosen.
        /// </summary>
        private static string GetScaleId()
        {
            var scaleId = WeightScaleSettings.Manager.WeightScaleId;
            if (string.IsNullOrEmpty(scaleId))
            {
                log.Warn("No weight scale chosen");
                return null;
            }
            return scaleId;
        }

        private static Uri GetScaleUri(string scaleId, string relativePath)
        {
            return GetUri($"scales/{Uri.EscapeDataString(scaleId)}/{relativePath}");
        }

        private static Uri GetUri(string relativePath)
        {
            var address = Locator.Current.GetService<WMSSettings>()?.WeightScaleServiceAdress;
            if (string.IsNullOrEmpty(address))
            {
                throw new InvalidOperationException("The weight scale service address is not set.");
            }
            return new Uri(new Uri(address.TrimEnd('/') + "/"), relativePath);
        }
    }
}
