/*
 * Defines the data contracts that Json.NET fills from the service's JSON, together with helpers
 * that interpret them. Menu items implement IObnolia2LookItem, exposing holding and danger bounds
 * from their profile in the chosen scale; the off-standard rules read these bounds. Temperature
 * log entries keep a readings list whose helpers write and read only the first reading. Status and
 * thermal state are stored as text, and Obnolia2TemperatureReading converts between integer codes
 * and that text through parallel arrays. Tasks classify their actionStatus string into not
 * started, started or completed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EldeLio.Utils;

namespace ZalveRix.Obnolia2
{
	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /look/_api/v3/menu-item
	/// </summary>
	public class Obnolia2LookMenuItem
		: IObnolia2LookItem
	{
		// Prop.
		public long id { get; set; }
		
		// Prop.
		public bool hotItem { get; set; }

		// Prop.
		public bool canBeReheated { get; set; }
		
		// Prop.
		public long? deletedDateTime { get; set; }
		
		// Prop.
		public string name { get; set; }
		
		// Prop.
		public string code { get; set; }
		
		// Prop.
		public Obnolia2HoldingProfile holdingProfile { get; set; }
	
		// Prop.
		public List<Obnolia2MenuItemCategory> tempLogCategories { get; set; }
	
		// Prop.
		public Obnolia2MenuGroup menuGroup { get; set; }
		
		// Prop.
		public long? parentId { get; set; }
	
		// Prop.
		public List<Obnolia2MenuItemCategory> cookOutCategories { get; set; }
		
		public List<Obnolia2MenuItemCategory> holdingCategories { get; set; }
		
		/// <summary>
		/// Returns the trimmed name, or an empty string when name is null, empty or whitespace, so
		/// callers never get null; for example, "  Fries " gives "Fries".
		/// </summary>
		public string GetName()
		{
			if (!string.IsNullOrWhiteSpace(name))
			{
				return name.Trim();
			}
			return string.Empty;
		}

		/// <summary>
		/// Always false, so the off-standard rules offer menu items the temperature and product
		/// actions rather than the equipment set of moved product, service call, defrost cycle and
		/// missing thermometer.
		/// </summary>
		public bool IsEquipment => false;
		
		/// <summary>
		/// Read by the default-action rules for H12 and H24 profiles. There, a too-cold reading
		/// inside the danger range leads to reheat if the previous reading was on standard and to
		/// throw away if not; outside the danger range it leads to increase temperature.
		/// </summary>
		public bool IsReheatingAllowed => canBeReheated;
		
		public Obnolia2HoldingProfile GetHoldingProfile()
		{
			return holdingProfile;
		}
		
		/// <summary>
		/// A missing profile reports Other, so the rules take their default branch instead of
		/// dereferencing null.
		/// </summary>
		public Obnolia2HoldingProfile.ECode GetHoldingProfileCode()
		{
			if (holdingProfile == null)
			{
				return Obnolia2HoldingProfile.ECode.Other;
			}
			return holdingProfile.GetCode();
		}
		
		/// <summary>
		/// Picks the Celsius or Fahrenheit field of the holding range. The result is null when the
		/// profile, its holding range or the field is missing; otherwise the double is narrowed to
		/// float, for example 36.0 becomes 36f.
		/// </summary>
		public float? GetMinHoldingTemperature(bool isCelsius)
		{
			double? temperature = null;
			Obnolia2HoldingProfile profile = GetHoldingProfile();
			if (profile != null)
			{
				temperature = isCelsius ? profile.holdingTemperature?.minTemperatureC : profile.holdingTemperature?.minTemperatureF;
			}
			if (temperature == null)
			{
				return null;
			}
			return (float) temperature;
		}		
		
		/// <summary>
		/// Uses the same lookup as the minimum, for the upper bound of the holding range.
		/// </summary>
		public float? GetMaxHoldingTemperature(bool isCelsius)
		{
			double? temperature = null;
			Obnolia2HoldingProfile profile = GetHoldingProfile();
			if (profile != null)
			{
				temperature = isCelsius ? profile.holdingTemperature?.maxTemperatureC : profile.holdingTemperature?.maxTemperatureF;
			}
			if (temperature == null)
			{
				return null;
			}
			return (float) temperature;
		}				
		
		/// <summary>
		/// Gets the danger range's lower bound the same way. GetDefaultOffStandardAction passes it,
		/// with the maximum, to a range check that sets isDangerTemp in the scale the user chose.
		/// </summary>
		public float? GetMinDangerTemperature(bool isCelsius)
		{
			double? temperature = null;
			Obnolia2HoldingProfile profile = GetHoldingProfile();
			if (profile != null)
			{
				temperature = isCelsius ? profile.dangerTemperature?.minTemperatureC : profile.dangerTemperature?.minTemperatureF;
			}
			if (temperature == null)
			{
				return null;
			}
			return (float) temperature;
		}		
		
		/// <summary>
		/// Gets the danger range's upper bound; null means no bound was found, and this method does
		/// not decide how a null bound is treated.
		/// </summary>
		public float? GetMaxDangerTemperature(bool isCelsius)
		{
			double? temperature = null;
			Obnolia2HoldingProfile profile = GetHoldingProfile();
			if (profile != null)
			{
				temperature = isCelsius ? profile.dangerTemperature?.maxTemperatureC : profile.dangerTemperature?.maxTemperatureF;
			}
			if (temperature == null)
			{
				return null;
			}
			return (float) temperature;
		}				
	}
	
	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /look/_api/v3/task?criteria...equipmentId=...
	///
	/// Do not be confused with:
	/// ZalveRix.Obnolia2.Obnolia2Task
	/// </summary>
	public class Obnolia2LookTask
	{
		// Prop.
		public string typeCd { get; set; }		
		
		// Prop.
		public bool mandatory { get; set; }
	
		// Prop.
		public string category { get; set; }
	
		// Prop.
		public string priority { get; set; }
	
		// Prop.
		public string owner { get; set; }
	
		// Prop.
		public int competencyLevel { get; set; }

		// Prop.
		public string description { get; set; }
		
		// Prop.
		public bool scheduled { get; set; }
		
		// Prop.
		public Obnolia2LookTaskAction action { get; set; }
	}

	/// <summary>
	/// Nested under Obnolia2LookTask.action; temperatureLogCategory is a plain int, so a missing
	/// key parses as 0.
	/// </summary>
	public class Obnolia2LookTaskAction
	{
		// Prop.
		public string action { get; set; }
		
		// Prop.
		public int temperatureLogCategory { get; set; }
	}
	
	/// <summary>
	/// Created to parse JSON returned by 
	/// GET /look/_api/v2/task/menu/group
	/// </summary>
	public class Obnolia2MenuGroup
	{
		// Prop.
		public long id { get; set; }
		
		// Prop.
		public long? deletedDateTime { get; set; }
		
		// Prop.
		public string name { get; set; }
		
		// Prop.
		public int seq { get; set; }
	}
	
	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /look/_api/v2/task/menu
	/// </summary>
	public class Obnolia2MenuItemCategory
	{
		// Prop.
		public long id { get; set; }
		
		// Prop.
		public string name { get; set; }
		
		// Prop.
		public long? minimumVisitGap { get; set; }  
	}
	
	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /rest/_api/v2/look/action
	/// </summary>
	public class Obnolia2RoutineAction
	{
		// Cd. [e.g. "LOOK_TEMPERATURE"]
		public string cd { get; set; }
		
		// Prop.
		public string name { get; set; }
		
		// Cd. [e.g. "COMPLETE"]
		public string statusCd { get; set; }
	}
	
	/// <summary>
	/// Created to parse JSON returned by:
	/// GET .../look/_api/v2/task?...userId=...
	/// </summary>
	public class Obnolia2Task
	{
		/// <summary>
		/// The Is* checks compare these strings with actionStatus exactly and case-sensitively; an
		/// unknown or null status makes all three checks false.
		/// </summary>
		public const string LogStatusComplete = "COMPLETE";
		public const string LogStatusInProgress = "INPROGRESS";
		public const string LogStatusPartiallyComplete = "PARTIALLY_COMPLETE";
		public const string LogStatusNotStarted = "NOT_STARTED";
		public const string LogStatusAutoClosed = "AUTO_CLOSED";
		
		// Prop.
		public long id { get; set; }
		
		// Prop.
		public int timeInt { get; set; }
	
		// Prop.
		public int task { get; set; }
		
		// Prop.
		public long dueDateTime { get; set; }

		// Prop.
		public long scheduledDateTime { get; set; }
	
		// Prop.
		public string actionStatus { get; set; }
	
		/*
		 * [{ "cd":"LOOK_TEMPERATURE", "name":"Record Freezer Temperatures", "statusCd":"COMPLETE" }]
		 */
		// Prop.
		public Obnolia2RoutineAction action { get; set; }
		
		public bool readOnly { get; set; }
		
		public bool IsNotStarted()
		{
			return LogStatusNotStarted == actionStatus;
		}

		/// <summary>
		/// AUTO_CLOSED counts as completed as well as COMPLETE.
		/// </summary>
		public bool IsCompleted()
		{
			return LogStatusComplete == actionStatus || LogStatusAutoClosed == actionStatus;
		}

		/// <summary>
		/// Both in-progress states count as started. Because the three checks test distinct
		/// strings, IsNotStarted, IsStarted and IsCompleted never hold at the same time.
		/// </summary>
		public bool IsStarted()
		{
			return LogStatusInProgress == actionStatus || LogStatusPartiallyComplete == actionStatus;
		}

		public bool IsDue(DateTime localTime)
		{
			// Both ends are inclusive, so a time that converts to exactly scheduledDateTime or
			// dueDateTime is due; if dueDateTime is before scheduledDateTime, no time is due.
			long localMillis = Obnolia2Common.LocalTimeToObnolia2Millis(localTime);
			return localMillis >= scheduledDateTime && localMillis <= dueDateTime;
		}
	}

	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /look/_api/v2/log/temperature?criteria...&equalTo_criteria_task_id=<id>&equalTo_criteria_completeBy_id=<userId>
	/// </summary>
	public class Obnolia2TemperatureLog
	{
		// Prop.
		public long id { get; set; }
		
		// Prop.
		public string status { get; set; }

		// Prop.
		public int logCategory { get; set; }

		// Prop.
		public long? completedDateTime { get; set; }
		
		// Prop.
		public long? completedUserId { get; set; }
		
		// Prop.
		public bool backDated { get; set; }
		
		// Prop.
		public long completeBy { get; set; }
		
		// Prop.
		public long routineTask { get; set; }

		// Prop.
		public int varianceMinutes { get; set; }
		
		// Prop.
		public bool approved { get; set; }		
	
		// Prop.
		public int totalUnsatisfactoryEntriesCount { get; set; }	
		
		public bool IsCategoryEquipment()
		{
			// Compares exactly with one fixed category id; any other value, including 0 when the
			// key is missing, is not equipment.
			return (logCategory == 103);
		}
	}

	/// <summary>
	/// Created to parse JSON returned:
	/// GET /look/_api/v2/log-entry?criteria...&equalTo_criteria_log_id=<log id>&equalTo_criteria_menuItem_id=<menu item id>
	/// </summary>
	public class Obnolia2TemperatureLogEntry
		: IObnolia2LogEntry
	{
		public Obnolia2TemperatureLogEntry()
		{
			className = "frameworks.log.data.MenuItemTemperatureLogEntry";
			readings = new List<Obnolia2TemperatureReading>();
		}

		// Prop. e.g. "@class":"frameworks.log.data.MenuTemperatureEntry",  [MenuItemTemperatureLogEntry]
		[JsonProperty("@class")]
		public string className { get; set; }	
		
	    // Prop.
		public long id { get; set; }

		// Prop.
		public List<Obnolia2TemperatureReading> readings { get; set; }
		
		// Prop.
		public long menuItem { get; set; }
		
		// Prop.
		public int tray { get; set; }
		
		// Prop.
		public int actionItemCount { get; set; }

		public int GetTray()
		{
			return tray;
		}

		/// <summary>
		/// Entries of this type always report not automated.
		/// </summary>
		public bool IsAutomated()
		{
			return false;
		}
	
		public bool HasReading()
		{
			// The null-conditional makes a null list compare as false instead of throwing, so
			// entries without readings never match in the off-standard lookups.
			return readings?.Count > 0;
		}

		/// <summary>
		/// Looks only at the first reading. A null or empty list returns false, so ToggleEmpty on a
		/// fresh entry marks it empty.
		/// </summary>
		public bool IsEmpty()
		{
			if (readings == null || readings.Count == 0)
			{
				return false;
			}
			return readings[0].IsEmpty();
		}
		
		/// <summary>
		/// Flips between a single EMPTY reading and no readings. An entry holding a temperature
		/// counts as not empty, so toggling it replaces the temperature with an EMPTY reading.
		/// </summary>
		public void ToggleEmpty()
		{
			if (IsEmpty())
			{
				ClearReadings();
			}
			else
			{
				SetEmpty();
			}
		}

		/// <summary>
		/// Leaves the entry with no readings, which HasReading reports as false.
		/// </summary>
		public void ClearReadings()
		{
			readings.Clear();
		}
		
		/// <summary>
		/// Replaces any readings with one EMPTY marker: status "EMPTY" from code 0, thermal state
		/// OK, and 0 degrees in CENTIGRADE. The null check covers a list set to null after
		/// construction.
		/// </summary>
		public void SetEmpty()
		{
			if (readings == null)
			{
				readings = new List<Obnolia2TemperatureReading>();
			}
			readings.Clear();
			readings.Add(new Obnolia2TemperatureReading()
			{
				readingIdx = 0,
				status = Obnolia2TemperatureReading.GetStatusText(0),
				thermalState = Obnolia2TemperatureReading.ThermalStateOk,
				usrTemperature = 0.0f,
				usrTemperatureScale = Obnolia2TemperatureReading.UnitCelsius,
			});
		}
		
		/// <summary>
		/// Always leaves exactly one reading at index 0 and turns the codes into text. For example,
		/// (38, false, 5, 1) stores 38 FAHRENHEIT with status THROW_AWAY and thermal state TOO_HOT.
		/// A status code outside 0 to 12 stores an empty status.
		/// </summary>
		public void SetTemperature(float temperature, bool isCelsius, int statusActionCode, int thermalStateCode)
		{
			if (readings == null)
			{
				readings = new List<Obnolia2TemperatureReading>();
			}
			readings.Clear();
			readings.Add(new Obnolia2TemperatureReading()
			{
				readingIdx = 0,
				status = Obnolia2TemperatureReading.GetStatusText(statusActionCode),
				thermalState = Obnolia2TemperatureReading.GetThermalStateText(thermalStateCode),
				usrTemperature = temperature,
				usrTemperatureScale = Obnolia2TemperatureReading.GetTemperatureUnitText(isCelsius),
			});
		}		
	}

	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /look/_api/v3/log-search?criteria...&equalTo_criteria_logCategory_id=<log category>...
	/// </summary>
	public class Obnolia2TemperatureLogStatus
	{
		// Prop.
		public long? id { get; set; }
	
		// Prop.
		public string status { get; set; }
		
		// Prop.
		public int logCategory { get; set; }

		// Prop.
		public long completedDateTime { get; set; }
		
		// Prop.
		public long completedUserId { get; set; }
		
		// Prop.
		public bool backDated { get; set; }
		
		// Prop.
		public long completeBy { get; set; }
		
		// Prop.
		public long routineTask { get; set; }

		// Prop.
		public bool approved { get; set; }
		
		// Prop.
		public string logStatus { get; set; }
  
	    // Prop.
		public int logId { get; set; }

		// Prop.
		public long completedDatetime { get; set; }
		
		// Prop.
		public int lookLogId { get; set; }
		
		// Prop.
		public int varianceMinutes { get; set; }
		
		// Prop.
		public long scheduledDatetime { get; set; }
		
		// Prop.
		public int issuesCount { get; set; }

		// Prop.
		public int totalUnsatisfactoryEntriesCount { get; set; }		
	}

	/// <summary>
	/// Created to parse some of the JSON returned by:
	/// GET /look/_api/v2/log/temperature?criteria...&equalTo_criteria_task_id=<id>&equalTo_criteria_completeBy_id=<userId>
	/// and parse from JSON string into one log entry reading inside a Obnolia2TemperatureLogEntry.
	/// 
	/// See also Obnolia2TemperatureLog.
	/// </summary>
	public class Obnolia2TemperatureReading
	{
		/// <summary>
		/// These are the stored values of usrTemperatureScale. IsCelsius ignores case, and any
		/// other text, null included, counts as not Celsius.
		/// </summary>
		public const string UnitCelsius = "CENTIGRADE";
		public const string UnitFahrenheit = "FAHRENHEIT";
		
		/// <summary>
		/// These are the stored values of thermalState; GetThermalStateCode maps them to -1, +1 and
		/// 0.
		/// </summary>
		public const string ThermalStateOk = "OK";
		public const string ThermalStateTooCold = "TOO_COLD";
		public const string ThermalStateTooHot = "TOO_HOT";
		
		/// <summary>
		/// Each code is the index of its entry in StatusAbbr and StatusText, so both arrays must
		/// keep this order and length; for example, code 5 gives "TA" and "THROW_AWAY".
		/// </summary>
		public const int StatusCodeEmpty = 0;
		public const int StatusCodeOnStandard = 1;		
		public const int StatusCodeActionIT = 2;
		public const int StatusCodeActionDT = 3;
		public const int StatusCodeActionIP = 4;
		public const int StatusCodeActionTA = 5;
		public const int StatusCodeActionR = 6;
		public const int StatusCodeActionIB = 7;
		public const int StatusCodeActionRH = 8;
		public const int StatusCodeActionMP = 9;
		public const int StatusCodeActionSC = 10;
		public const int StatusCodeActionDF = 11;
		public const int StatusCodeActionXTH = 12;
		
		/// <summary>
		/// These bound the lookup loops. Actions run from 2 to 12, so codes 0 and 1 are not
		/// actions; a new code past 12 needs StatusCodeLastAction moved and both arrays extended.
		/// </summary>
		public const int StatusCodeFirstAction = StatusCodeActionIT;
		public const int StatusCodeLastAction = StatusCodeActionXTH;

		/// <summary>
		/// Abbreviations indexed by status code, 13 entries for codes 0 to 12.
		/// </summary>
		public static readonly string[] StatusAbbr =
		{
			"EM", "OK", "IT", "DT", "IP", "TA", "R", "IB", "RH", "MP", "SC", "DF", "XTH"
		};
		
		/// <summary>
		/// Status text as written to the status property, indexed the same way as StatusAbbr.
		/// </summary>
		public static readonly string[] StatusText =
		{
			"EMPTY", "ON_STANDARD", "INCREASE_TEMPERATURE", "DECREASE_TEMPERATURE", "INSUFFICIENT_PRODUCT", "THROW_AWAY",
			"RESTOCKED", "ICE_BATH", "REHEAT", "MOVED_PRODUCT", "SERVICE_CALL", "DEFROST_CYCLE", "MISSING_BROKEN_THERMOMETER"
		};

		// Prop.
		public long readingIdx { get; set; }

		// Prop. [UnitCelsius or UnitFahrenheit]
		public string usrTemperatureScale { get; set; }
		
		// Prop.
		public float usrTemperature { get; set; }
		
		// Prop. [OK, EMPTY, IP, IT, RH, R, DT, etc...]
		public string status { get; set; }
		
		// Prop. [ThermalStateOk, ThermalStateTooCold, ThermalStateTooHot]
		public string thermalState { get; set; }
		
		public bool IsEmpty()
		{
			// Matches "EMPTY" with case ignored; a null status is not empty.
			return StatusText[StatusCodeEmpty].Equals(status, StringComparison.InvariantCultureIgnoreCase);
		}
		
		public bool IsCelsius()
		{
			return UnitCelsius.Equals(usrTemperatureScale, StringComparison.InvariantCultureIgnoreCase);
		}
		
		public static string GetTemperatureUnitText(bool isCelsius)
		{
			return isCelsius ? UnitCelsius : UnitFahrenheit;
		}

		public float GetTemperature()
		{
			// Empty readings report 0 whatever usrTemperature holds.
			if (IsEmpty())
			{
				return 0.0f;
			}
			return usrTemperature;
		}
		
		public string GetStatusAbbreviation()
		{
			// Looks up status text across all codes with case ignored; for example, "throw_away"
			// gives "TA", and unknown text gives an empty string.
			for (int i = StatusCodeEmpty; i <= StatusCodeLastAction; i++)
			{
				if (StatusText[i].Equals(status, StringComparison.InvariantCultureIgnoreCase))
				{
					return StatusAbbr[i];
				}
			}
			return string.Empty;
		}

		public string GetActionAbbreviation()
		{
			// Does the same lookup restricted to action codes 2 to 12, so "ON_STANDARD" or "EMPTY"
			// give an empty string instead of "OK" or "EM".
			for (int i = StatusCodeFirstAction; i <= StatusCodeLastAction; i++)
			{
				if (StatusText[i].Equals(status, StringComparison.InvariantCultureIgnoreCase))
				{
					return StatusAbbr[i];
				}
			}
			return string.Empty;
		}

		public static string GetStatusAbbreviation(int code)
		{
			// The range check makes codes such as -1 or 13 return an empty string instead of
			// throwing on the array index.
			if (code >= StatusCodeEmpty && code <= StatusCodeLastAction)
			{
				return StatusAbbr[code];
			}
			return string.Empty;
		}
		
		public static string GetStatusText(int code)
		{
			// Uses the same range check into StatusText; SetTemperature and SetEmpty build their
			// status from this.
			if (code >= StatusCodeEmpty && code <= StatusCodeLastAction)
			{
				return StatusText[code];
			}
			return string.Empty;
		}

		public string GetThermalStateText()
		{
			return thermalState;
		}

		public int GetThermalStateCode()
		{
			// Maps text to a sign code: TOO_COLD gives -1, TOO_HOT gives +1, and anything else
			// gives 0, including OK, null or unknown text; matching ignores case.
			if (ThermalStateTooCold.Equals(thermalState, StringComparison.InvariantCultureIgnoreCase))
			{
				return -1;
			}
			if (ThermalStateTooHot.Equals(thermalState, StringComparison.InvariantCultureIgnoreCase))
			{
				return +1;
			}
			return 0;
		}
		
		public static string GetThermalStateText(int state)
		{
			// Works by sign only, so any negative value gives TOO_COLD and any positive value
			// gives TOO_HOT; for example, 3 maps to TOO_HOT.
			if (state < 0)
			{
				return ThermalStateTooCold;
			}
			if (state > 0)
			{
				return ThermalStateTooHot;
			}
			return ThermalStateOk;
		}		
	}

	/// <summary>
	/// Created to parse JSON returned by:
	/// GET /look/_api/v3/user?criteria...
	/// </summary>
	public class Obnolia2UserProfile
	{
		// Prop.
		public long id { get; set; }
		
		// Prop.
		public string username { get; set; }
		
		// Prop.
		public string statusCd { get; set; }
		
		// Prop.
		public string email { get; set; } 
		
		// Prop.
		public string nameFirst { get; set; }
		
		// Prop.
		public string nameLast { get; set; }
		
		// Prop.
		public long homeLocation { get; set; }
		
		// Prop.
		public List<long> locations { get; set; }
	}
}
