using System.Collections.Generic;
using EldeLio.Utils;

namespace ZalveRix.Obnolia2
{
	/// <summary>
	/// Rules for choosing the corrective action offered when a reading is off standard.
	/// </summary>
	public static class Obnolia2OperationalRules
	{
		/// <summary>
		/// Returns one or more status action options you can present to the user for when they
		/// enter an off standard temperature.
		/// Equipment: Moved Product, Service Call, Defrost Cycle, Missing/Broken Thermometer.
		/// Menu item: Increase or Decrease Temperature (when too cold/hot), Insufficient Product,
		/// Throw Away, Restocked.
		/// </summary>
		/// <returns>
		/// List of status action codes.
		/// </returns>
		public static int[] GetAvailableOffStandardActions(
			float temperatureC, // Specified in Celsius degrees.
			bool isCelsius, // Which unit to operate measurement in.			
			IObnolia2LookItem lookItem)
		{
			List<int> actions = new List<int>();
			
			// Equipment always gets the same four choices, whatever the temperature.
			if (lookItem.IsEquipment)
			{
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionMP);
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionSC);
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionDF);
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionXTH);
			}
			else
			{
				TemperatureUtils.EThermalState current = Obnolia2Common.GetHoldingThermalState(
					temperatureC,
					isCelsius,
					lookItem);
				// Only the direction that applies is offered: IT when too cold, DT when too hot,
				// and neither when on standard.
				if (current == TemperatureUtils.EThermalState.TooCold)
				{
					actions.Add(Obnolia2TemperatureReading.StatusCodeActionIT);
				}
				else if (current == TemperatureUtils.EThermalState.TooHot)
				{
					actions.Add(Obnolia2TemperatureReading.StatusCodeActionDT);
				}
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionIP);
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionTA);
				actions.Add(Obnolia2TemperatureReading.StatusCodeActionR);
			}
			return actions.ToArray();
		}

		/// <summary>
		/// Returns the default status action code for an off standard temperature, based on the
		/// item's holding profile, its danger temperature range and the previous reading.
		/// </summary>
		public static int GetDefaultOffStandardAction(
			float temperatureC, // Specified in Celsius degrees.
			bool isCelsius, // Which unit to operate measurement in.
			IObnolia2LookItem lookItem,
			int previousReadingThermalCode,
			bool any12hTooCold)
		{
			int action = Obnolia2TemperatureReading.StatusCodeOnStandard;
			
			TemperatureUtils.EThermalState holdingState = Obnolia2Common.GetHoldingThermalState(
				temperatureC,
				isCelsius,
				lookItem);
			// Anything not too cold or too hot needs no action.
			if (holdingState != TemperatureUtils.EThermalState.TooCold && holdingState != TemperatureUtils.EThermalState.TooHot)
			{
				return Obnolia2TemperatureReading.StatusCodeOnStandard;
			}
			// An unknown previous reading (int.MaxValue) counts as off standard here.
			bool prevNotOffStandard = previousReadingThermalCode == 0;
			bool tooHot = holdingState == TemperatureUtils.EThermalState.TooHot;
			Obnolia2HoldingProfile.ECode profileCode = lookItem.GetHoldingProfileCode();
			// The Fahrenheit value is only used when isCelsius is false; the danger range is
			// checked in the caller's unit.
			float tempF = TemperatureUtils.ToFahrenheit(temperatureC);
			bool isDangerTemp;
			if (isCelsius)
			{
				isDangerTemp = TemperatureUtils.CheckTemperatureInRange(
					temperatureC,
					lookItem.GetMinDangerTemperature(true),
					lookItem.GetMaxDangerTemperature(true));
			}
			else
			{
				isDangerTemp = TemperatureUtils.CheckTemperatureInRange(
					tempF,
					lookItem.GetMinDangerTemperature(false),
					lookItem.GetMaxDangerTemperature(false));
			}
			switch (profileCode)
			{
				case Obnolia2HoldingProfile.ECode.H2:
				case Obnolia2HoldingProfile.ECode.H2xH4:
				case Obnolia2HoldingProfile.ECode.H4:
					// For these short-hold profiles, too cold gives no action. Too hot gives a
					// first warning (MP or IB) after an on-standard reading, otherwise TA.
					if (tooHot)
					{
						if (lookItem.IsEquipment)
						{
							action = prevNotOffStandard ? Obnolia2TemperatureReading.StatusCodeActionMP : Obnolia2TemperatureReading.StatusCodeActionTA;
						}
						else
						{
							action = prevNotOffStandard ? Obnolia2TemperatureReading.StatusCodeActionIB : Obnolia2TemperatureReading.StatusCodeActionTA;
						}
					}
					else
					{
						action = Obnolia2TemperatureReading.StatusCodeOnStandard;
					}
					break;
				case Obnolia2HoldingProfile.ECode.H12:
				case Obnolia2HoldingProfile.ECode.H24:
					// Too hot always gives DT. Too cold depends on reheating, the danger range and
					// the previous reading.
					if (tooHot)
					{
						action = Obnolia2TemperatureReading.StatusCodeActionDT;
					}
					else if (lookItem.IsReheatingAllowed)
					{
						if (isDangerTemp)
						{
							action = prevNotOffStandard ? Obnolia2TemperatureReading.StatusCodeActionRH : Obnolia2TemperatureReading.StatusCodeActionTA;
						}
						else
						{
							action = Obnolia2TemperatureReading.StatusCodeActionIT;
						}
					}
					else
					{
						if (isDangerTemp)
						{
							action = Obnolia2TemperatureReading.StatusCodeActionTA;
						}
						else if (prevNotOffStandard)
						{
							// For H12 only, any too-cold reading in the too-cold list turns a
							// first too-cold into TA instead of IT.
							if (profileCode == Obnolia2HoldingProfile.ECode.H12)
							{
								if (any12hTooCold)
								{
									action = Obnolia2TemperatureReading.StatusCodeActionTA;
								}
								else
								{
									action = Obnolia2TemperatureReading.StatusCodeActionIT;
								}
							}
							else
							{
								action = Obnolia2TemperatureReading.StatusCodeActionIT;
							}
						}
						else
						{
							action = Obnolia2TemperatureReading.StatusCodeActionTA;
						}
					}
					break;
				case Obnolia2HoldingProfile.ECode.Other:
				default:
				// Other, FAC and any unlisted code share this branch. Too-cold equipment gets SC
				// before the danger check.
				case Obnolia2HoldingProfile.ECode.FAC: // Special case: EQUIPMENT TOO COLD / FRIDGES
					if ((lookItem.IsEquipment) && (holdingState == TemperatureUtils.EThermalState.TooCold))
					{
						action = Obnolia2TemperatureReading.StatusCodeActionSC;
					}
					else if (isDangerTemp)
					{
						action = Obnolia2TemperatureReading.StatusCodeActionTA;
					}
					else
					{
						action = tooHot ? Obnolia2TemperatureReading.StatusCodeActionDT : Obnolia2TemperatureReading.StatusCodeActionIT;
					}
					break;
			}
			
			return action;
		}
	}
}
