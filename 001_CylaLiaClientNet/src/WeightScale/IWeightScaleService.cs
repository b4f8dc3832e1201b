/*
 * Declares weight scale control codes fixed at 0 to 3, a handler type taking a scale id and a
 * measurement, two events of that type, device listing, disconnect, tare, zero, a stable-weight
 * request, read start and stop, and a Connected flag.
 */
using System.Collections.Generic;
using System;

namespace CylaLia.Client.Net.WeightScale
{
    public enum ControlInstructions
    {
        StartContinous = 0,
        StopContinous = 1,
        Tare = 2,
        Zero = 3,
    }

    public delegate void WeightMeasurmentReaded(string scaleId, WeightMeasurement e);

    public interface IWeightScaleService
    {
        event WeightMeasurmentReaded WeightReaded;

        event WeightMeasurmentReaded WeightStableReaded;

        List<WeightDefinition> GetDevices();

        void Disconnect();

        void Tare();

        void Zero();

        void GetStableWeight();

        Boolean Connected { get; set; }

        void StartRead();

        void StopRead();
    }
}
