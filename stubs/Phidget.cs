// Stand-in for the Phidget interface kit's COM interop (PHIDGET.PhidgetInterfaceKitClass): a device,
// not rebuilt. It invents no readings: it raises the sensor changes it is given, either by a test's
// call to ChangeSensor or, when the kit is opened, from PHIDGET_SENSORS ("index=value" pairs, e.g. "0=0 1=300").
using System;

namespace PHIDGET
{
    public delegate void SensorChangeEventHandler(int Index, int SensorValue);

    public class PhidgetInterfaceKitClass
    {
        public event SensorChangeEventHandler OnSensorChange;

        public void Open()
        {
            string readings = Environment.GetEnvironmentVariable("PHIDGET_SENSORS");
            if (readings == null)
                return;
            foreach (string pair in readings.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                ChangeSensor(int.Parse(parts[0]), int.Parse(parts[1]));
            }
        }

        public void ChangeSensor(int Index, int SensorValue)
        {
            if (OnSensorChange != null)
                OnSensorChange(Index, SensorValue);
        }
    }
}
