/*
 * Holds the car's readings as static state: light level, three temperatures and two voltages. Each
 * property setter stores the value first and then raises the matching static event with a null
 * sender, so handlers that read the property back see the new value. Temperature and voltage
 * setters share helpers that tag the event with a sensor label such as "Cabin" or "Main", so one
 * handler serves every sensor of that kind. Events fire on every set, even when the value is
 * unchanged, and run on whichever thread did the setting.
 */
namespace Mobilus
{
	using System;

	public delegate void EnvironmentLightLevelChangeEventHandler(object sender, LightLevelChangedEventArgs e);
	public delegate void EnvironmentTemperatureChangeEventHandler(object sender, TempChangedEventArgs e);
	public delegate void EnvironmentVoltageChangeEventHandler(object sender, VoltageChangedEventArgs e);

	//The car's cabin readings (set from the Phidget sensors); setting one raises its event
	public class Environment
	{
		/// <summary>
		/// Starts at 1000, the daytime end of the range, so code that reads it before any sensor
		/// reports sees full light; the temperature and voltage readings start at zero.
		/// </summary>
		private static int ambientLightLevel = 1000;
		private static int cabinTemperature, bootTemperature, outsideTemperature;
		private static double mainVoltage, auxillaryVoltage;

		public static event EnvironmentLightLevelChangeEventHandler OnLightLevelChange;
		public static event EnvironmentTemperatureChangeEventHandler OnTemperatureChange;
		public static event EnvironmentVoltageChangeEventHandler OnVoltageChange;

		//0 (night) to 1000 (day)
		public static int AmbientLightLevel
		{
			get { return ambientLightLevel; }
			set
			{
				ambientLightLevel = value;
				// The null check skips raising the event when no handler has subscribed.
				if (OnLightLevelChange != null) OnLightLevelChange(null, new LightLevelChangedEventArgs(value));
			}
		}

		public static int CabinTemperature
		{
			get { return cabinTemperature; }
			set { cabinTemperature = value; TemperatureChanged("Cabin", value); }
		}

		public static int BootTemperature
		{
			get { return bootTemperature; }
			set { bootTemperature = value; TemperatureChanged("Boot", value); }
		}

		public static int OutsideTemperature
		{
			get { return outsideTemperature; }
			set { outsideTemperature = value; TemperatureChanged("Outside", value); }
		}

		public static double MainVoltage
		{
			get { return mainVoltage; }
			set { mainVoltage = value; VoltageChanged("Main", value); }
		}

		public static double AuxillaryVoltage
		{
			get { return auxillaryVoltage; }
			set { auxillaryVoltage = value; VoltageChanged("Auxillary", value); }
		}

		/// <summary>
		/// Builds the event args with the sensor's label. For example, setting BootTemperature to
		/// 12 raises OnTemperatureChange with Sensor "Boot" and Temperature 12.
		/// </summary>
		private static void TemperatureChanged(string Sensor, int Temperature)
		{
			if (OnTemperatureChange != null) OnTemperatureChange(null, new TempChangedEventArgs(Sensor, Temperature));
		}

		private static void VoltageChanged(string Sensor, double Voltage)
		{
			if (OnVoltageChange != null) OnVoltageChange(null, new VoltageChangedEventArgs(Sensor, Voltage));
		}
	}

	public class LightLevelChangedEventArgs : EventArgs
	{
		public int LightLevel;
		public LightLevelChangedEventArgs(int LightLevel) { this.LightLevel = LightLevel; }
	}

	public class TempChangedEventArgs : EventArgs
	{
		public string Sensor;
		public int Temperature;
		public TempChangedEventArgs(string Sensor, int Temperature) { this.Sensor = Sensor; this.Temperature = Temperature; }
	}

	public class VoltageChangedEventArgs : EventArgs
	{
		public string Sensor;
		public double Voltage;
		public VoltageChangedEventArgs(string Sensor, double Voltage) { this.Sensor = Sensor; this.Voltage = Voltage; }
	}
}
