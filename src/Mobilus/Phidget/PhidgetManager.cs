/*
 * Opens an interface kit when constructed and copies each sensor change into a field of
 * Environment, converting the raw reading according to its input index.
 */
using System;
using Mobilus.Helper;
using PHIDGET;

namespace Mobilus.Phidget
{
	public class PhidgetManager
	{
        public static PhidgetManager Current;
        private PhidgetInterfaceKitClass IKs;

        public PhidgetManager() {
            IKs = new PhidgetInterfaceKitClass();
            IKs.OnSensorChange += new SensorChangeEventHandler(IKs_OnSensorChange);
            IKs.Open();
        }


        private void IKs_OnSensorChange(int Index, int SensorValue) {
    
            switch(Index) {
                case (0): Environment.AmbientLightLevel = SensorValue; break;
                // Integer arithmetic truncates: 302 gives (302-200)/4 = 25. Inputs 6 and 7 use
                // (value-500)*0.06, so 700 gives 12.0. Other indices are only logged.
                case (1): Environment.CabinTemperature = (SensorValue-200)/4; break;
                case (2): Environment.BootTemperature = (SensorValue-200)/4; break;
                case (3): Environment.OutsideTemperature = (SensorValue-200)/4;break;
                case (6): Environment.MainVoltage = (SensorValue - 500) * 0.06; break;
                case (7): Environment.AuxillaryVoltage = (SensorValue - 500) * 0.06; break;
            }

            Log.Verbose("PhidgetSensor Change Event;" + Index + " Value; " + SensorValue);

        }

	}
}
